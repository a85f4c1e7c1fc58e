/*
 * Keeps one static table that maps caption text to translated text, loaded from an XML file.
 * GetLangString returns the mapped text, or the input unchanged when there is no entry.
 * SetControlText applies this lookup to a control whose content is a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;


namespace DrateNo.Utility.Language
{
    public class Translate
    {
        public static Dictionary<string, string> LangString
        {
            get { return lang; }
        }

        public static void SetWindowLang(Window window)
        {
        }

        public static void SetControlText(ContentControl control)
        {
            System.Diagnostics.Debug.Assert(control != null);

            // The caption is the lookup key; with no matching entry the caption stays.
            if (control.Content is string)
                control.Content = GetLangString((string)control.Content);
        }

        public static void LoadLang(string file)
        {
            // A missing file leaves the current table as it is.
            if (!System.IO.File.Exists(file))
                return;

            // The old entries are dropped before reading, so an XmlException thrown partway
            // through leaves only the entries read so far.
            lang.Clear();

            using (XmlReader reader = XmlReader.Create(file))
            {
                string name = null;
                while (reader.Read())
                {
                    // An element's name is the key and its text the value; a repeated name
                    // overwrites the earlier entry.
                    if (reader.NodeType == XmlNodeType.Element)
                        name = reader.Name;
                    else if (reader.NodeType == XmlNodeType.Text)
                        lang[name] = reader.Value;
                }

                reader.Close();
            }

            // Shows the number of entries loaded.
            MessageWindow.Show(lang.Count.ToString());
        }

        public static string GetLangString(string text)
        {
            if (lang.Keys.Contains(text))
                return lang[text];
            else
                return text;
        }

        /// <summary>
        /// Static, so a single table is shared by every caller in the process.
        /// </summary>
        static Dictionary<string, string> lang = new Dictionary<string, string>();
    }
}
