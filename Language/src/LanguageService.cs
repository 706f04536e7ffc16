using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Language {
    /// <summary>
    /// Localized texts by identifier, read from a .lang table (LanguageDataBaseConnection). The
    /// current language is shared by all instances; setting it raises LanguageChanged on each.
    /// </summary>
    public class LanguageService {
        private static string s_ActualLanguageString = "English (United States)";
        private static readonly List<WeakReference> s_Instances = new List<WeakReference>();

        private Dictionary<string, Dictionary<string, string>> m_Texts = new Dictionary<string, Dictionary<string, string>>();
        private string m_Language = s_ActualLanguageString;

        public LanguageService(string name) {
            lock (s_Instances) {
                s_Instances.RemoveAll(r => !r.IsAlive);
                s_Instances.Add(new WeakReference(this));
            }
        }

        /// <summary>
        /// The current language, e.g. "English (United States)", the same for every instance.
        /// </summary>
        public string ActualLanguageString {
            get { return s_ActualLanguageString; }
            set {
                if (value == s_ActualLanguageString)
                    return;
                s_ActualLanguageString = value;
                List<LanguageService> instances;
                lock (s_Instances) {
                    instances = s_Instances.Select(r => r.Target as LanguageService).Where(s => s != null).ToList();
                }
                foreach (LanguageService service in instances) {
                    service.m_Language = value;
                    PropertyChangedEventHandler handler = service.LanguageChanged;
                    if (handler != null)
                        handler(service, new PropertyChangedEventArgs("ActualLanguageString"));
                }
            }
        }

        public event PropertyChangedEventHandler LanguageChanged;

        /// <summary>
        /// Reads the table at the application's base directory + relPath (e.g.
        /// "\\Plugins\\SimaticS7.lang"); the table's header line names its languages, the callers
        /// also pass them in languages. A missing file leaves the table empty, so the identifiers are shown.
        /// </summary>
        public void ReadInLanguages(string relPath, char separator, string actualLanguage, string languages) {
            m_Language = actualLanguage;
            string path = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + relPath;
            try {
                m_Texts = LanguageDataBaseConnection.ReadLanguageCSV(path, separator);
            }
            catch (IOException) {
                m_Texts = new Dictionary<string, Dictionary<string, string>>();
            }
        }

        /// <summary>
        /// The text of id in the current language (the one passed to ReadInLanguages, then each
        /// shared change), or in the table's first language (English) when the current one lacks
        /// it; the id itself when there is no text.
        /// </summary>
        public string GetLanguageStringByIdentifier(string id) {
            Dictionary<string, string> texts;
            string text;
            if (id != null && ((m_Texts.TryGetValue(m_Language ?? "", out texts) && texts.TryGetValue(id, out text))
                || (m_Texts.Count > 0 && m_Texts.Values.First().TryGetValue(id, out text))))
                return text;
            return id;
        }
    }
}
