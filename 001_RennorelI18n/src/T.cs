using System.Collections.Generic;

namespace Rennorel.I18n
{
    /// <summary>
    /// Short names for the Translator members
    /// </summary>
    public static class T
    {
        /// <summary>
        /// Translate the string. <seealso cref="Translator.Translate"/>
        /// </summary>
        /// <param name="text">String to translate</param>
        /// <returns>Translated version of string. depends on localization settings</returns>
        public static string _(string text)
        {
            return Translator.Translate(text);
        }
        /// <summary>
        /// Get all localizations names which are in table. <seealso cref="Translator.Cultures"/>
        /// </summary>
        public static List<string> Cultures
        {
            get
            {
                return Translator.Cultures;
            }
        }
    }
}
