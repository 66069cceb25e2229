using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;

namespace Rennorel.I18n
{
    /// <summary>
    /// Translate function class
    /// </summary>
    public static class Translator
    {
        static bool passThrough = false;
        /// <summary>
        /// To speed work up readed resources placed when it is firstly used
        /// </summary>
        static LocalizationTable table;

        /// <summary>
        /// Static constructor read resources for first time
        /// </summary>
        static Translator()
        {
            // Runs once, on first use of Translator. Settings changed after that do not reload the
            // files.
            table = new LocalizationTable();
            //Чтение всех локализаций
            if (I18nSettings.LocalizationFilesPath == null ||
                I18nSettings.LocalizationFilesPath == String.Empty)
            {
                // NoThrowsMode covers only an unset path. A bad file in the folder still throws,
                // and that throw surfaces as TypeInitializationException.
                if (I18nSettings.NoThrowsMode)
                {
                    passThrough = true;
                    return;
                }
                else
                {
                    throw new InvalidOperationException("You must fill the I18nSettings.LocalizationFilesPath property first.");
                }
            }
            // Every file in the folder is loaded, whatever its extension.
            foreach (string fileName in Directory.EnumerateFiles(I18nSettings.LocalizationFilesPath))
            {
                table.AddFile(new LocalizationFile(fileName));
            }
        }
        /// <summary>
        /// Translate the string
        /// </summary>
        /// <param name="text">String to translate</param>
        /// <returns>Translated version of string. depends on localization settings</returns>
        public static string Translate(string text)
        {
            if (passThrough)
            {
                return text;
            }
            if (text == null) { return null; }
            var culture = Thread.CurrentThread.CurrentUICulture;
            // A configured LocalizationCulture overrides the thread's UI culture. It is checked on
            // every call.
            if (String.IsNullOrWhiteSpace(I18nSettings.LocalizationCulture))
            {
                return table.GetText(text, culture.Name.ToLowerInvariant());
            }
            else
            {
                return table.GetText(text, I18nSettings.LocalizationCulture.ToLowerInvariant());
            }
        }
        /// <summary>
        /// Get all localizations names which are in table. <seealso cref="LocalizationTable.Cultures"/>
        /// </summary>
        public static List<string> Cultures
        {
            get 
            {
                return table.Cultures;
            }
        }
    }
}
