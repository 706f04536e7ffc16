using System;
using System.Xml;

namespace TagConverterDll
{
    /// <summary>
    /// Base of a converter's settings: an XML document whose root is Settings, stored in the .cov
    /// file beside the TagConverter element that Configuration writes.
    /// </summary>
    public class ConverterSettings
    {
        public ConverterSettings()
        {
            Document = new XmlDocument();
        }

        public XmlDocument Document { get; private set; }

        /// <summary>
        /// Returns false when the file cannot be read.
        /// </summary>
        public bool Load(string fileName)
        {
            try
            {
                Document.Load(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when the file cannot be written.
        /// </summary>
        public bool Save(string fileName)
        {
            try
            {
                Document.Save(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
