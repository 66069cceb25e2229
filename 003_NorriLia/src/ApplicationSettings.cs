using System;
using System.IO;
using System.Xml.Linq;

namespace NorriLia
{
    /// <summary>
    /// User settings kept in settings.xml in the user's application data folder (NorriLia).
    /// Every change is written at once, so a restart sees it.
    /// </summary>
    public static class ApplicationSettings
    {
        private static readonly string path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NorriLia", "settings.xml");

        private static string language = "en-US";
        private static string lastUsername = string.Empty;
        private static string apiUrl = "http://127.0.0.1:5080";

        static ApplicationSettings()
        {
            if (File.Exists(path))
            {
                var root = XDocument.Load(path).Root;
                language = (string)root.Element("Language") ?? language;
                lastUsername = (string)root.Element("LastUsername") ?? lastUsername;
                apiUrl = (string)root.Element("ApiUrl") ?? apiUrl;
            }
        }

        /// <summary>
        /// Culture name of the user interface texts, e.g. "ru-ru".
        /// </summary>
        public static string Language
        {
            get { return language; }
            set { language = value; Save(); }
        }

        public static string LastUsername
        {
            get { return lastUsername; }
            set { lastUsername = value; Save(); }
        }

        /// <summary>
        /// The web service address; it is changed by editing the settings file.
        /// </summary>
        public static string ApiUrl
        {
            get { return apiUrl; }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XDocument(new XElement("settings",
                new XElement("Language", language),
                new XElement("LastUsername", lastUsername),
                new XElement("ApiUrl", apiUrl))).Save(path);
        }
    }
}
