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
        private string[] m_Languages = new string[] { };
        private string m_Language = s_ActualLanguageString;

        public LanguageService(string name) {
            Name = name;
            lock (s_Instances) {
                s_Instances.RemoveAll(r => !r.IsAlive);
                s_Instances.Add(new WeakReference(this));
            }
        }

        /// <summary>
        /// Names the user of this instance, e.g. "SimaticProgressDialog".
        /// </summary>
        public string Name { get; private set; }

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
        /// "\\Plugins\\SimaticS7.lang"). languages lists the offered languages separated by ';';
        /// a missing file leaves the table empty, so the identifiers are shown.
        /// </summary>
        public void ReadInLanguages(string relPath, char separator, string actualLanguage, string languages) {
            m_Language = actualLanguage;
            m_Languages = languages.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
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
        /// shared change), or in the first offered language when the
        /// table lacks the current one; the id itself when there is no text.
        /// </summary>
        public string GetLanguageStringByIdentifier(string id) {
            Dictionary<string, string> texts;
            if (!m_Texts.TryGetValue(m_Language ?? "", out texts) && m_Languages.Length > 0)
                m_Texts.TryGetValue(m_Languages[0], out texts);
            string text;
            if (texts != null && id != null && texts.TryGetValue(id, out text))
                return text;
            return id;
        }
    }
}
