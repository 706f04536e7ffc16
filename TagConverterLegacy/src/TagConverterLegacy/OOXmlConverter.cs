using System;
using System.Collections.Generic;
using System.IO;
using TagConverterDll;

namespace TagConverterLegacy
{
    /// <summary>
    /// Turns the 20-column tag lines that TagConverterBase.CreateTagOutputLine writes into a TIA
    /// Portal HMI tag workbook, through TagConverterDll.XlsxOutput ("Hmi Tags" sheet, one row per
    /// line). The list separator has already been removed from every field, so a plain split on it
    /// gives the columns back.
    /// </summary>
    public class OOXmlConverter
    {
        /// <summary>
        /// Culture code of the comment column, e.g. "de-DE" gives "Comment[de-DE]". Empty means no
        /// language was chosen, and the workbook then has no comment column.
        /// </summary>
        public string CommentLang { get; set; }

        public OOXmlConverter()
        {
        }

        /// <summary>
        /// Writes xlsxFile from csvFile. Returns false when the list cannot be read or the workbook
        /// cannot be written.
        /// </summary>
        public bool CreateOOXml(string csvFile, string xlsxFile, ConnectionTypes connectionType, OutputFormats outputFormat, OutputTypes outputType, bool append)
        {
            XlsxOutput output = new XlsxOutput();
            try
            {
                string[] lines = File.ReadAllLines(csvFile);
                bool keepComments = !String.IsNullOrEmpty(CommentLang);
                output.CreateOutputBook(xlsxFile, CommentLang, keepComments, false);
                int index = 0;
                foreach (string line in lines)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    string[] fields = line.Split(new string[] { Utils.ListSeparator }, StringSplitOptions.None);
                    // Name, Connection, DataType, Address (and Comment), the header order of the book;
                    // an array count above 1 (column 6) makes the type "Array [0..n-1] of type"
                    int arrayCount;
                    string dataType = fields.Length > 3 ? fields[3] : "";
                    if (fields.Length > 5 && int.TryParse(fields[5], out arrayCount) && arrayCount > 1)
                        dataType = String.Format("Array [0..{0}] of {1}", arrayCount - 1, dataType);
                    List<string> row = new List<string>();
                    row.Add(fields[0]);
                    row.Add(fields.Length > 1 ? fields[1] : "");
                    row.Add(dataType);
                    row.Add(fields.Length > 2 ? fields[2] : "");
                    if (keepComments)
                    {
                        row.Add(fields.Length > 19 ? fields[19] : "");
                    }
                    output.AppendRow(row, index++);
                }
                bool saved = output.Save();
                output.CleanNSAndClose();
                return saved;
            }
            catch (Exception)
            {
                output.CleanNSAndClose();
                return false;
            }
        }
    }
}
