using System.Collections.Generic;
using System.Xml;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    /// <summary>
    /// Writes the tags as XML: a root Tags with one Tag element per row, whose child elements
    /// are named by the schema (name, type, addr, remark) in order.
    /// </summary>
    public class XmlOutput : GenerateFile
    {
        private XmlDocument m_Document;

        public override void AddSchema(List<string> schema)
        {
            m_Schema = schema;
        }

        /// <summary>
        /// Starts a new document; XML has no header row.
        /// </summary>
        public override void AddHeader(List<string> headerList)
        {
            m_Document = new XmlDocument();
            m_Document.AppendChild(m_Document.CreateXmlDeclaration("1.0", "utf-8", null));
            m_Document.AppendChild(m_Document.CreateElement("Tags"));
        }

        /// <summary>
        /// Values beyond the schema are not written.
        /// </summary>
        public override void AppendRow(List<string> rowContent, int index)
        {
            XmlElement tag = m_Document.CreateElement("Tag");
            for (int i = 0; i < rowContent.Count && i < m_Schema.Count; i++)
            {
                XmlNode value = tag.AppendChild(m_Document.CreateElement(m_Schema[i]));
                // An empty value stays an empty element; an empty text node would be indented
                // and read back as white space.
                if (!string.IsNullOrEmpty(rowContent[i]))
                    value.InnerText = rowContent[i];
            }
            m_Document.DocumentElement.AppendChild(tag);
        }

        public override PROGRESS_TYPE SaveFile()
        {
            m_Document.Save(m_OutputfileName);
            return PROGRESS_TYPE.CAP_SAVE_XML;
        }
    }
}
