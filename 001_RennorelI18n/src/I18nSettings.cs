namespace Rennorel.I18n
{
    /// <summary>
    /// Globally declared settings
    /// </summary>
    public static class I18nSettings
    {
        static I18nSettings()
        {
            // On by default, so an unset LocalizationFilesPath makes Translator return every text
            // unchanged instead of throwing.
            NoThrowsMode = true;
        }


        /// <summary>
        /// Path for all localization resource file
        /// </summary>
        public static string LocalizationFilesPath { get; set; }
        /// <summary>
        /// Culture to use for translations
        /// </summary>
        public static string LocalizationCulture { get; set; }
        /// <summary>
        /// Return same string that was passed in translation function in case of error
        /// </summary>
        public static bool NoThrowsMode { get; set; }
    }
}
