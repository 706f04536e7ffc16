using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TagConverterDll
{
    /// <summary>
    /// Workbook helpers on the Open XML SDK used by XlsxOutput.
    /// </summary>
    public static class Excel
    {
        // Rows of the last SheetData written to, by row index, so that a cell is found without
        // scanning the sheet.
        private static SheetData s_CachedSheetData;
        private static Dictionary<uint, Row> s_Rows = new Dictionary<uint, Row>();

        /// <summary>
        /// Creates the workbook file, without auto-save: parts are saved explicitly, so that the
        /// parts written back by CleanNSAndClose are not overwritten on Close.
        /// </summary>
        public static SpreadsheetDocument CreateWorkbook(string path)
        {
            SpreadsheetDocument document = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook, false);
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook(new Sheets());
            workbookPart.Workbook.Save();
            return document;
        }

        /// <summary>
        /// Adds a sheet with an empty SheetData, and saves it and the workbook.
        /// </summary>
        public static Worksheet AddWorksheet(SpreadsheetDocument document, string name)
        {
            WorkbookPart workbookPart = document.WorkbookPart;
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());
            worksheetPart.Worksheet.Save();

            Sheets sheets = workbookPart.Workbook.GetFirstChild<Sheets>();
            uint sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).DefaultIfEmpty(0U).Max() + 1;
            sheets.Append(new Sheet() { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId, Name = name });
            workbookPart.Workbook.Save();
            return worksheetPart.Worksheet;
        }

        /// <summary>
        /// Writes value as a string into the cell at columnIndex (1 is column A) and rowIndex
        /// (1-based); a new row or cell is appended, as the callers write rows and cells in
        /// ascending order. A null sheetData is taken from worksheet. The callers pass false for
        /// useSharedString and save: XlsxOutput saves the sheet itself.
        /// </summary>
        public static void SetCellValue(SpreadsheetDocument document, Worksheet worksheet, SheetData sheetData, uint columnIndex, uint rowIndex, string value, bool useSharedString, bool save)
        {
            if (sheetData == null)
                sheetData = worksheet.GetFirstChild<SheetData>();
            if (sheetData != s_CachedSheetData)
            {
                s_CachedSheetData = sheetData;
                s_Rows = sheetData.Elements<Row>().ToDictionary(r => r.RowIndex.Value);
            }

            Row row;
            if (!s_Rows.TryGetValue(rowIndex, out row))
            {
                row = new Row() { RowIndex = rowIndex };
                sheetData.Append(row);
                s_Rows[rowIndex] = row;
            }

            string reference = ColumnName(columnIndex) + rowIndex;
            Cell cell = row.Elements<Cell>().FirstOrDefault(c => c.CellReference.Value == reference);
            if (cell == null)
            {
                cell = new Cell() { CellReference = reference };
                row.Append(cell);
            }
            cell.CellValue = new CellValue(value);
            cell.DataType = CellValues.String;
        }

        /// <summary>
        /// Forgets the cached rows, so the next workbook starts clean.
        /// </summary>
        public static void ClearCaches()
        {
            s_CachedSheetData = null;
            s_Rows = new Dictionary<uint, Row>();
        }

        /// <summary>
        /// 1 gives "A", 26 "Z", 27 "AA".
        /// </summary>
        private static string ColumnName(uint columnIndex)
        {
            string name = string.Empty;
            while (columnIndex > 0)
            {
                columnIndex--;
                name = (char)('A' + columnIndex % 26) + name;
                columnIndex /= 26;
            }
            return name;
        }
    }

    /// <summary>
    /// XDocument access to the XML of a package part, used to write the parts back without
    /// namespace prefixes.
    /// </summary>
    public static class OpenXmlPartExtensions
    {
        /// <summary>
        /// The part's XML, loaded once and kept as an annotation of the part.
        /// </summary>
        public static XDocument GetXDocument(this OpenXmlPart part)
        {
            XDocument xDoc = part.Annotation<XDocument>();
            if (xDoc == null)
            {
                using (Stream stream = part.GetStream())
                {
                    if (stream.Length == 0)
                        xDoc = new XDocument();
                    else
                        using (XmlReader reader = XmlReader.Create(stream))
                            xDoc = XDocument.Load(reader);
                }
                part.AddAnnotation(xDoc);
            }
            return xDoc;
        }

        /// <summary>
        /// Writes the annotation of GetXDocument back into the part.
        /// </summary>
        public static void PutXDocument(this OpenXmlPart part)
        {
            XDocument xDoc = part.GetXDocument();
            if (xDoc.Root == null)
                return;
            using (Stream stream = part.GetStream(FileMode.Create, FileAccess.Write))
            using (XmlWriter writer = XmlWriter.Create(stream))
                xDoc.Save(writer);
        }

        /// <summary>
        /// Removes the prefixed declarations (xmlns:x) of the namespaces that elements are in, so
        /// the elements are written unprefixed in the default namespace. The namespaces stay;
        /// declarations used only by attributes (e.g. r:id) are kept.
        /// </summary>
        public static void StripNamespace(this XDocument xDoc)
        {
            HashSet<string> elementNamespaces = new HashSet<string>(xDoc.Descendants().Select(e => e.Name.NamespaceName));
            foreach (XElement element in xDoc.Descendants())
            {
                element.Attributes().Where(a => a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.Xmlns && elementNamespaces.Contains(a.Value)).Remove();
            }
        }
    }
}
