using System;
using System.IO;
using System.Xml;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    /// <summary>
    /// The conversion file (.cov): one XML document with the root element Settings. The element
    /// TagConverter under it keeps the name, the plug-in id, the converter id and the source path;
    /// the converter's tab page keeps its own settings beside it in the same document
    /// (ITCPlugin.Open/Save through ConverterSettings), and Save leaves them untouched.
    /// </summary>
    public class Configuration : IConfiguration
    {
        private const string SettingsElement = "Settings";
        private const string HeaderElement = "TagConverter";

        private Guid m_PluginId;
        private Guid m_ConverterId;

        public Configuration()
        {
        }

        public string Name { get; private set; }
        public string FileName { get; private set; }
        public string FilePath { get; private set; }
        public string FileExtension { get { return ".cov"; } }
        public string SourcePath { get; set; }
        public IConverter Converter { get; private set; }
        public bool IsModified { get; set; }

        /// <summary>
        /// Takes the names and ids of a new configuration and creates its converter. Returns false
        /// when info is incomplete or the converter cannot be found. Nothing is written until Save.
        /// </summary>
        public bool New(IConfigurationInfo info)
        {
            if (info == null || info.PluginInfo == null || info.ConverterInfo == null)
                return false;
            Name = info.Name;
            FileName = info.FileName;
            FilePath = info.FilePath;
            SourcePath = info.SourcePath;
            m_PluginId = info.PluginInfo.Id;
            m_ConverterId = info.ConverterInfo.Id;
            Converter = LookupConverter();
            IsModified = true;
            return Converter != null;
        }

        /// <summary>
        /// Returns false when the file cannot be read or holds no TagConverter element. A
        /// plug-in that is not installed still opens, with Converter null.
        /// </summary>
        public bool Open(string fileName)
        {
            XmlDocument document = new XmlDocument();
            try
            {
                document.Load(fileName);
            }
            catch (Exception)
            {
                return false;
            }
            XmlElement header = document.SelectSingleNode(SettingsElement + "/" + HeaderElement) as XmlElement;
            if (header == null)
                return false;

            FileName = Path.GetFileName(fileName);
            FilePath = Path.GetDirectoryName(fileName);
            Name = header.HasAttribute("Name") ? header.GetAttribute("Name") : Path.GetFileNameWithoutExtension(fileName);
            SourcePath = header.GetAttribute("SourcePath");
            Guid.TryParse(header.GetAttribute("PluginId"), out m_PluginId);
            Guid.TryParse(header.GetAttribute("ConverterId"), out m_ConverterId);
            Converter = LookupConverter();
            IsModified = false;
            return true;
        }

        public bool Close()
        {
            Converter = null;
            return true;
        }

        /// <summary>
        /// Writes the TagConverter element into the file at FilePath\FileName, keeping the rest of
        /// an existing file. Returns false when the file cannot be written.
        /// </summary>
        public bool Save()
        {
            string file = Path.Combine(FilePath ?? "", FileName);
            XmlDocument document = new XmlDocument();
            if (File.Exists(file))
            {
                try
                {
                    document.Load(file);
                }
                catch (XmlException)
                {
                    document = new XmlDocument();
                }
            }
            XmlElement settings = document.DocumentElement;
            if (settings == null || settings.Name != SettingsElement)
            {
                document = new XmlDocument();
                settings = (XmlElement)document.AppendChild(document.CreateElement(SettingsElement));
            }
            XmlElement header = settings.SelectSingleNode(HeaderElement) as XmlElement;
            if (header == null)
                header = (XmlElement)settings.PrependChild(document.CreateElement(HeaderElement));
            header.SetAttribute("Name", Name ?? "");
            header.SetAttribute("PluginId", m_PluginId.ToString());
            header.SetAttribute("ConverterId", m_ConverterId.ToString());
            header.SetAttribute("SourcePath", SourcePath ?? "");
            try
            {
                document.Save(file);
            }
            catch (Exception)
            {
                return false;
            }
            IsModified = false;
            return true;
        }

        /// <summary>
        /// Saves under a new name. A new file starts as a copy of the current one, so the
        /// converter's settings go along when the tab page has not written them there already.
        /// </summary>
        public bool SaveAs(string fileName)
        {
            string current = Path.Combine(FilePath ?? "", FileName ?? "");
            try
            {
                if (!File.Exists(fileName) && File.Exists(current))
                    File.Copy(current, fileName);
            }
            catch (Exception)
            {
                return false;
            }
            FileName = Path.GetFileName(fileName);
            FilePath = Path.GetDirectoryName(fileName);
            Name = Path.GetFileNameWithoutExtension(fileName);
            return Save();
        }

        private IConverter LookupConverter()
        {
            IPlugin plugin;
            IConverter converter;
            if (Application.Instance.Plugins.Lookup(m_PluginId, out plugin) && plugin.Lookup(m_ConverterId, out converter))
                return converter;
            return null;
        }
    }
}
