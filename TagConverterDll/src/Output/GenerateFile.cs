using System.Collections.Generic;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    /// <summary>
    /// Base of the output writers that OutFactory returns. Set OutputFileName (and KeepComments,
    /// LangID, CreateSymbols) first, then AddSchema, AddHeader, AppendRow per tag, SaveFile.
    /// </summary>
    public abstract class GenerateFile
    {
        protected List<string> m_Schema;
        protected string m_OutputfileName;

        public string OutputFileName
        {
            get { return m_OutputfileName; }
            set { m_OutputfileName = value; }
        }

        /// <summary>
        /// Adds a "Symbols" sheet to the workbook (xlsx only).
        /// </summary>
        public bool CreateSymbols { get; set; }
        /// <summary>
        /// Writes the comment column header as Comment[LangID] (xlsx only).
        /// </summary>
        public bool KeepComments { get; set; }
        /// <summary>
        /// Culture code of the comments, e.g. "fr-FR".
        /// </summary>
        public string LangID { get; set; }

        public abstract void AddSchema(List<string> schema);
        public abstract void AddHeader(List<string> headerList);
        public abstract void AppendRow(List<string> rowContent, int index);
        public abstract PROGRESS_TYPE SaveFile();
    }
}
