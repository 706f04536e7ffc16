/*
 * Tests the tag writers that OutFactory.GetOutFormat picks by file extension. Write configures one
 * writer, adds schema and header from OutFactory.SchemaData, appends the rows with their indexes
 * and saves, returning the path and the PROGRESS_TYPE. The tests read the files back with the Open
 * XML SDK or LINQ to XML. The xlsx writer gets five columns per row and the xml writer four; an
 * extension with no writer gives null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TagConverterDll;
using TagConverterDll.Interfaces;
using Xunit;

namespace TagConverter.Tests.Core
{
    public class OutputTests
    {
        /// <summary>
        /// Columns are name, connection, data type, address and comment, matching the xlsx header
        /// row; T2 has an empty comment.
        /// </summary>
        private static readonly List<string>[] Rows =
        {
            new List<string> { "T1", "PLC_1", "Bool", "%I0.0", "first" },
            new List<string> { "T2", "PLC_1", "Int", "%MW2", "" },
            new List<string> { "T3", "PLC_1", "Real", "%MD4", "third" },
        };

        /// <summary>
        /// Sets the output name and options, passes the same schema to AddSchema and AddHeader,
        /// then appends rows with their zero-based index before SaveFile reports the outcome.
        /// </summary>
        private static string Write(string extension, List<string>[] rows, out PROGRESS_TYPE result)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            GenerateFile output = OutFactory.GetOutFormat(extension);
            output.OutputFileName = file;
            output.KeepComments = true;
            output.LangID = "en-US";
            output.AddSchema(OutFactory.SchemaData);
            output.AddHeader(OutFactory.SchemaData);
            for (int i = 0; i < rows.Length; i++)
                output.AppendRow(rows[i], i);
            result = output.SaveFile();
            return file;
        }

        [Fact]
        public void XlsxHasHeaderRowAndOneTagPerRow()
        {
            PROGRESS_TYPE result;
            string file = Write(".xlsx", Rows, out result);
            try
            {
                Assert.Equal(PROGRESS_TYPE.CAP_SAVE_XLSL, result);
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(file, false))
                {
                    Sheet sheet = document.WorkbookPart.Workbook.Descendants<Sheet>().Single();
                    Assert.Equal("Hmi Tags", sheet.Name.Value);
                    WorksheetPart part = (WorksheetPart)document.WorkbookPart.GetPartById(sheet.Id);
                    Row[] rows = part.Worksheet.Descendants<Row>().ToArray();
                    // Row 0 is the header; the comment column carries LangID in brackets, here
                    // en-US.
                    Assert.Equal(new[] { "Name", "Connection", "DataType", "Address", "Comment[en-US]" }, rows[0].Elements<Cell>().Select(c => c.CellValue.Text));
                    // One header row plus three tag rows gives four.
                    Assert.Equal(4, rows.Length);
                    // T2, with its empty comment, gets only the four cells A3 to D3, so no cell is
                    // written for an empty value.
                    Assert.Equal(new[] { "A3", "B3", "C3", "D3" }, rows[2].Elements<Cell>().Select(c => c.CellReference.Value));
                    Assert.Equal("%MD4", rows[3].Elements<Cell>().ElementAt(3).CellValue.Text);
                    // CleanNSAndClose wrote the sheet without namespace prefixes.
                    using (StreamReader reader = new StreamReader(part.GetStream()))
                        Assert.Contains("<worksheet xmlns=", reader.ReadToEnd());
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void XmlHasOneElementPerTagNamedBySchema()
        {
            PROGRESS_TYPE result;
            // The XML writer receives rows without the connection column: the Where drops index 1,
            // leaving name, type, address and comment.
            string file = Write(".xml", Rows.Select(r => r.Where((v, i) => i != 1).ToList()).ToArray(), out result);
            try
            {
                Assert.Equal(PROGRESS_TYPE.CAP_SAVE_XML, result);
                XElement[] tags = XDocument.Load(file, LoadOptions.PreserveWhitespace).Root.Elements().ToArray();
                Assert.Equal(3, tags.Length);
                Assert.Equal(new[] { "T2", "Int", "%MW2", "" }, tags[1].Elements().Select(e => e.Value));
                // The element names come from the schema and differ from the xlsx header texts.
                Assert.Equal(new[] { "name", "type", "addr", "remark" }, tags[0].Elements().Select(e => e.Name.LocalName));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void UnknownExtensionGivesNull()
        {
            // .csv has no writer, so GetOutFormat returns null instead of throwing.
            Assert.Null(OutFactory.GetOutFormat(".csv"));
        }
    }
}
