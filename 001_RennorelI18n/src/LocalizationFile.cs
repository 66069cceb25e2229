using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;

namespace Rennorel.I18n
{
    /// <summary>
    /// Works with localization resource file
    /// </summary>
    public class LocalizationFile
    {
        /// <summary>
        /// Culture name that the file is designed for
        /// </summary>
        public string Culture { get; private set; }
        /// <summary>
        /// Path to the source file. To read and write tranlated text
        /// </summary>
        string path;
        /// <summary>
        /// Hold all translated strings
        /// </summary>
        public Dictionary<string, string> Translates
        {
            // This is the live dictionary, so changes made through it are what Save writes.
            get { return translates; }
        }
        Dictionary<string, string> translates = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the LocalizationFile class
        /// </summary>
        /// <param name="path">Path to source file</param>
        /// <param name="dontRead">If true then the file will not be read after the object is created. You can read it manually after</param>
        public LocalizationFile(string path, bool dontRead)
        {
            // Culture is the second-to-last dot part of the file name, e.g. "messages.ru-RU.xml"
            // gives "ru-RU". A name with no dot fails here with an index error.
            string fileName = Path.GetFileName(path);
            string[] nameParts = fileName.Split('.');
            Culture = nameParts[nameParts.Length - 2];
            this.path = path;
            if (!dontRead)
            {
                Read();
            }
        }
        /// <summary>
        /// Initializes a new instance of the LocalizationFile class and read it
        /// </summary>
        /// <param name="path">Path to source file</param>
        public LocalizationFile(string path)
            : this(path, false)
        {
        }

        /// <summary>
        /// Read source file to the memory
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Throws when error occur while reading</exception>
        public void Read()
        {
            // Any failure is rethrown as InvalidOperationException, including a missing id or text
            // element, a missing root and a duplicate id. Reading twice into the same instance
            // hits the duplicate id check.
            try
            {
                XDocument doc = XDocument.Load(path);
                // Every child of the root counts as a message, whatever its element name.
                foreach (XElement msg in doc.Element("messages").Elements())
                {
                    Translates.Add(msg.Element("id").Value, msg.Element("text").Value);
                }
            }
            catch
            {
                throw new InvalidOperationException("Error while reading the localization xml file. "
                    + "Either it doesn't exist or it is not valid xml file. Try run the Rennorel.I18n.Parser first.");
            }
        }
        /// <summary>
        /// Save memory data to the source file
        /// </summary>
        public void Save()
        {
            // Rewrites the whole file from Translates, so entries not in memory are lost.
            XDocument doc = new XDocument();
            XElement messages = new XElement("messages");
            XElement node;
            XElement idElement, textElement;
            foreach (KeyValuePair<string, string> msg in Translates)
            {
                node = new XElement("msg");
                idElement = new XElement("id");
                textElement = new XElement("text");
                idElement.Value = msg.Key;
                textElement.Value = msg.Value;
                node.Add(idElement);
                node.Add(textElement);
                messages.Add(node);
            }
            doc.Add(messages);
            doc.Save(path);
        }
    }
}
