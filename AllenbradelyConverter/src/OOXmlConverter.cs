using System;
using System.Collections.Generic;
using System.IO;
using TagConverterDll;

namespace AllenbradelyConverter
{
    /// <summary>
    /// Target format of the tag workbook.
    /// </summary>
    public enum OutputFormats
    {
        TIAPortalV13SP1
    }

    /// <summary>
    /// Driver the HMI connection uses for the controller.
    /// </summary>
    public enum OutputTypes
    {
        AllenBradleyEIP,
        AllenBradleyControlLogixEIP
    }

    /// <summary>
    /// Kind of the HMI connection.
    /// </summary>
    public enum ConnectionTypes
    {
        Allen_Bradley_EIP_C_Logix
    }

    /// <summary>
    /// Turns the '|'-separated rows of AllenBradleyProgressDlg into the "Hmi Tags" workbook of the
    /// TIA Portal tag import. A row is name|connection|address|type|length|[comment|]arrayEnd:
    /// 7 fields carry a comment (more when the comment holds '|'), 6 do not.
    /// </summary>
    public class OOXmlConverter
    {
        /// <summary>
        /// Longest tag name or address the HMI takes.
        /// </summary>
        private const int MaxTagLength = 128;

        private string commentLanguage = "en-US";
        private List<string> failedRows = new List<string>();
        private long rowCount;

        /// <summary>
        /// The format, driver and controller type do not change the sheet: each row names its own
        /// connection.
        /// </summary>
        public OOXmlConverter(OutputFormats outputFormat, OutputTypes outputType, ConnectionTypes connectionType, IProject.ABControllerType controllerType)
        {
        }

        /// <summary>
        /// Culture code of the comments, written as the header Comment[code].
        /// </summary>
        public string CommentLanguage
        {
            get { return commentLanguage; }
            set { commentLanguage = value; }
        }

        /// <summary>
        /// Writes xlsxFile anew from the rows in tagFile (append is not supported: the workbook is
        /// always created). Rows the HMI cannot take (fewer than 6 fields, no name, address or name
        /// longer than 128 characters, array end not a number) are not written but kept for
        /// GetListFailedConversion. The data type is not checked: AllenBradleyProgressDlg has
        /// already put the tags of types the HMI cannot take into its unsupported rows, and writes
        /// them through this method too (UnSupportedDataTypes.xlsx). Returns false when the files
        /// cannot be read or written.
        /// </summary>
        public bool CreateOOXml(string tagFile, string xlsxFile, ConnectionTypes connectionType, OutputFormats outputFormat, OutputTypes outputType, bool append, IProject.ABControllerType controllerType)
        {
            failedRows.Clear();
            rowCount = 0;
            try
            {
                string[] lines = File.ReadAllLines(tagFile);
                bool keepComments = Array.Exists(lines, l => l.Split('|').Length >= 7);
                List<string> header = new List<string> { "Name", "Connection", "DataType", "Length", "Address" };
                if (keepComments)
                    header.Add("Comment");

                XlsxOutput output = new XlsxOutput();
                output.OutputFileName = xlsxFile;
                output.KeepComments = keepComments;
                output.LangID = commentLanguage;
                output.AddSchema(header);
                output.AddHeader(header);
                rowCount = 1;

                foreach (string line in lines)
                {
                    if (line.Length == 0)
                        continue;
                    List<string> cells = GetCells(line.Split('|'), keepComments);
                    if (cells == null)
                    {
                        failedRows.Add(line);
                        continue;
                    }
                    output.AppendRow(cells, (int)rowCount - 1);
                    rowCount++;
                }
                output.SaveFile();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The cells of one row in header order, or null when the HMI cannot take the row. An
        /// array end n turns the type T into "Array [0..n] of T".
        /// </summary>
        private static List<string> GetCells(string[] fields, bool keepComments)
        {
            if (fields.Length < 6)
                return null;
            string name = fields[0], address = fields[2], type = fields[3];
            string arrayEnd = fields[fields.Length - 1];
            int end;
            if (name.Length == 0 || address.Length == 0 || name.Length > MaxTagLength || address.Length > MaxTagLength)
                return null;
            if (arrayEnd.Length > 0)
            {
                if (!int.TryParse(arrayEnd, out end) || end < 0)
                    return null;
                type = string.Format("Array [0..{0}] of {1}", end, type);
            }
            List<string> cells = new List<string> { name, fields[1], type, fields[4], address };
            if (keepComments)
                cells.Add(string.Join("|", fields, 5, fields.Length - 6));
            return cells;
        }

        /// <summary>
        /// The raw rows of the last CreateOOXml that were not written.
        /// </summary>
        public List<string> GetListFailedConversion()
        {
            return new List<string>(failedRows);
        }

        /// <summary>
        /// The rows of the last CreateOOXml written to the sheet, the header row included.
        /// </summary>
        public long GetConverterRowCount()
        {
            return rowCount;
        }
    }
}
