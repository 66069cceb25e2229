using System;
using System.Collections.Generic;
using System.Linq;

namespace Rennorel.I18n
{
    /// <summary>
    /// Hold localization messages table
    /// </summary>
    public class LocalizationTable : Dictionary<string, Dictionary<string, string>>
    {
        List<LocalizationFile> addedFiles = new List<LocalizationFile>();
        /// <summary>
        /// Add resource file to table
        /// </summary>
        /// <param name="file"></param>
        public void AddFile(LocalizationFile file)
        {
            // The file is kept so that SaveFiles can write merged messages back to it.
            addedFiles.Add(file);
            foreach (KeyValuePair<string, string> trans in file.Translates)
            {
                if (!ContainsKey(trans.Key))
                {
                    Add(trans.Key, new Dictionary<string, string>());
                }
                // Cultures are stored lowercased, so GetText must be given a lowercase culture. A
                // later file with the same id and culture overwrites an earlier one.
                base[trans.Key][file.Culture.ToLowerInvariant()] = trans.Value;
            }
        }
        /// <summary>
        /// Try find resulting text in resource
        /// </summary>
        /// <param name="key">Text for translation</param>
        /// <param name="culture">Culture to use for translation</param>
        /// <returns></returns>
        public string GetText(string key, string culture)
        {
            if (!ContainsKey(key))
            {
                return key;
            }
            var langs = base[key];
            if (langs.ContainsKey(culture))
            {
                return langs[culture];
            }
            // Falls back to the base language, e.g. "ru-ru" tries "ru". If neither is found, the
            // key itself is returned.
            var cultureName = culture.Split('-')[0];
            if (langs.ContainsKey(cultureName))
            {
                return langs[cultureName];
            }
            return key;
        }
        /// <summary>
        /// All cultures in the table
        /// </summary>
        public List<string> Cultures
        {
            get
            {
                // Names keep their file name casing, with one entry per added file, so two files
                // for the same culture give a repeated name.
                return (from i in addedFiles
                        select i.Culture).ToList();
            }
        }
        /// <summary>
        /// Save all tranlation messages to files
        /// </summary>
        public void SaveFiles()
        {
            // Every file receives every message id in the table. Where a file's culture has no
            // text, the id itself is written as the text.
            foreach (LocalizationFile file in addedFiles)
            {
                //Можно и linq, но я сделал по старинке
                foreach (var msg in this)
                {
                    if (!file.Translates.ContainsKey(msg.Key))
                    {
                        file.Translates.Add(msg.Key, String.Empty);
                    }
                    if (msg.Value.ContainsKey(file.Culture.ToLowerInvariant()))
                    {
                        file.Translates[msg.Key] = msg.Value[file.Culture.ToLowerInvariant()];
                    }
                    else
                    {
                        file.Translates[msg.Key] = msg.Key;
                    }
                }
                file.Save();
            }
        }

    }
}
