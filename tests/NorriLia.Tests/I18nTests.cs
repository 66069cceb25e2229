/*
 * Checks the Rennorel.I18n translator against XML message files written into a temp folder. The
 * fixture writes a ru file and a de-DE file and points I18nSettings at them before T is first
 * used. The tests then pick a culture either through the setting or through the thread's UI
 * culture, list the cultures, merge ids across files with LocalizationTable and expect a malformed
 * file to throw. The folder and settings are shared by every test in the collection, so each test
 * that needs a culture sets it itself.
 */
using System;
using System.Globalization;
using System.IO;
using Rennorel.I18n;
using Xunit;

namespace NorriLia.Tests
{
    // Translator reads I18nSettings once, in its static constructor, so the folder must be ready
    // and the settings set before T is first used. Every test that goes through T shares this.
    public class I18nFixture : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "norrilia-i18n-" + Guid.NewGuid().ToString("N"));

        public I18nFixture()
        {
            Directory.CreateDirectory(Folder);
            // The ru file has both ids and the de-DE file has only "Open", so a fallback can be
            // told apart from a miss.
            I18nTests.WriteFile(Path.Combine(Folder, "messages.ru.xml"), ("Open", "Открыть"), ("Close", "Закрыть"));
            I18nTests.WriteFile(Path.Combine(Folder, "messages.de-DE.xml"), ("Open", "Öffnen"));
            I18nSettings.LocalizationFilesPath = Folder;
            // Null means no configured culture, which leaves the thread's UI culture to decide.
            I18nSettings.LocalizationCulture = null;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("I18n")]
    public class I18nCollection : ICollectionFixture<I18nFixture> { }

    [Collection("I18n")]
    public class I18nTests
    {
        /// <summary>
        /// Takes the fixture only so xUnit builds it, and with it the folder and settings, before
        /// these tests run.
        /// </summary>
        public I18nTests(I18nFixture fixture) { }

        /// <summary>
        /// Writes a messages root with one msg element per pair, each holding an id and a text. The
        /// strings go in as given, without escaping.
        /// </summary>
        internal static void WriteFile(string path, params (string id, string text)[] messages)
        {
            string xml = "<messages>";
            foreach (var m in messages)
                xml += "<msg><id>" + m.id + "</id><text>" + m.text + "</text></msg>";
            File.WriteAllText(path, xml + "</messages>");
        }

        [Fact]
        public void ConfiguredCultureTranslatesAndFallsBackToBaseLanguage()
        {
            I18nSettings.LocalizationCulture = "de-DE";
            Assert.Equal("Öffnen", T._("Open"));
            // No de-DE text for "Close" and no "de" file: the id comes back.
            Assert.Equal("Close", T._("Close"));

            // ru-RU has no file of its own, so messages.ru.xml answers.
            I18nSettings.LocalizationCulture = "ru-RU";
            // ru-RU falls back to messages.ru.xml. An id that no file has comes back unchanged.
            Assert.Equal("Открыть", T._("Open"));
            Assert.Equal("Not in any file", T._("Not in any file"));
        }

        [Fact]
        public void WithoutConfiguredCultureThreadUICultureDecides()
        {
            // Cleared so that a culture left set by another test doesn't decide.
            I18nSettings.LocalizationCulture = null;
            CultureInfo before = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Öffnen", T._("Open"));
                CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
                Assert.Equal("Закрыть", T._("Close"));
            }
            finally
            {
                // Restored in finally so a failing assert doesn't leave ru-RU on the test thread.
                CultureInfo.CurrentUICulture = before;
            }
        }

        [Fact]
        public void CulturesListsEveryFileWithItsNameCasing()
        {
            var cultures = T.Cultures;
            // Exactly the two fixture files count. Each culture is the part of the file name
            // between "messages." and ".xml", kept in its casing.
            Assert.Equal(2, cultures.Count);
            Assert.Contains("ru", cultures);
            Assert.Contains("de-DE", cultures);
        }

        [Fact]
        public void SaveFilesGivesEveryFileEveryId()
        {
            string folder = Path.Combine(Path.GetTempPath(), "norrilia-i18n-save-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                WriteFile(Path.Combine(folder, "messages.ru.xml"), ("Open", "Открыть"));
                WriteFile(Path.Combine(folder, "messages.en.xml"), ("Save", "Save it"));
                var table = new LocalizationTable();
                table.AddFile(new LocalizationFile(Path.Combine(folder, "messages.ru.xml")));
                table.AddFile(new LocalizationFile(Path.Combine(folder, "messages.en.xml")));

                // Each file gets the ids it lacks, with the id itself as the text; texts already
                // present stay.
                table.SaveFiles();

                var ru = new LocalizationFile(Path.Combine(folder, "messages.ru.xml")).Translates;
                var en = new LocalizationFile(Path.Combine(folder, "messages.en.xml")).Translates;
                Assert.Equal(2, ru.Count);
                Assert.Equal("Открыть", ru["Open"]);
                Assert.Equal("Save", ru["Save"]);
                Assert.Equal(2, en.Count);
                Assert.Equal("Open", en["Open"]);
                Assert.Equal("Save it", en["Save"]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void BrokenFileRaisesInvalidOperationException()
        {
            string path = Path.Combine(Path.GetTempPath(), "norrilia-broken-" + Guid.NewGuid().ToString("N") + ".ru.xml");
            // A message without its <text> element.
            File.WriteAllText(path, "<messages><msg><id>Open</id></msg></messages>");
            try
            {
                // A msg without a text makes the LocalizationFile constructor throw.
                Assert.Throws<InvalidOperationException>(() => new LocalizationFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
