/*
 * Writes tag lists into an Excel workbook through the Excel helper class. AddHeader, or
 * CreateOutputBook for callers outside the GenerateFile flow, creates the workbook with an "Hmi
 * Tags" sheet and an optional "Symbols" sheet, and writes the header labels on row 1. AppendRow
 * and CreateRow then place each data list on the row below its zero-based index. SaveFile saves
 * the tag sheet, strips namespaces from every part, closes the document and reports a failed save
 * as an IOException. Document, HmiTagSheet and the cached sheetData are shared by all these steps,
 * so a workbook must be created before any row is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.VariantTypes;
using DocumentFormat.OpenXml.ExtendedProperties;
using TagConverterDll.Interfaces;


namespace TagConverterDll
{
    /// <summary>
    /// Overrides the GenerateFile members and reads the output file name, language id and option
    /// flags from the base class. CreateOutputBook refuses to run when a workbook already exists,
    /// while AddHeader creates a new one without that check.
    /// </summary>
    public class XlsxOutput : GenerateFile
    {
        #region Properties

        /// <summary>
        /// Digits for ConvertColumnIndex, where index 0 gives A and 25 gives Z.
        /// </summary>
        private static string s_ColumnChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Looked up on the first CreateRow call and reused for every later row; passed to
        /// SetCellValue so it does not have to search the sheet again.
        /// </summary>
        private SheetData sheetData;

        #region Excel Members

        /// <summary>
        /// Null until a workbook is created; CreateOutputBook uses this as its guard, and Save and
        /// CleanNSAndClose do nothing while it is null.
        /// </summary>
        private SpreadsheetDocument Document { get; set; }
        /// <summary>
        /// Receives all headers and rows; the optional Symbols sheet is created but not kept.
        /// </summary>
        private Worksheet HmiTagSheet { get; set; } 

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes the fixed header set used by CreateOutputBook, with the language id inside the
        /// comment label, for example "Comment[fr-FR]".
        /// </summary>
        private void WriteHeadersTags(Worksheet theSheet, string StringLangID, bool keepComments)
        {
            List<string> HeaderList = new List<string>();

            HeaderList.Add("Name");
            HeaderList.Add("Connection");
            HeaderList.Add("DataType");
            HeaderList.Add("Address");
            
            if (keepComments)
            {
                HeaderList.Add("Comment[" + StringLangID + "]"); //example: "Comment[fr-FR]" 
            }

            uint uHeaderCounter = 1;

            foreach (string header in HeaderList)
            {
                // Fixed labels fill row 1, columns 1 to 4, or to 5 when the comment column is
                // kept.
                Excel.SetCellValue(Document, theSheet,               null,         uHeaderCounter, 1,            header,             false, false);

                uHeaderCounter++;
            }
        }

        #endregion

        #region GenerateFile Members

        /// <summary>
        /// Stores the list in the base field m_Schema; no method of this class reads it back.
        /// </summary>
        public override void AddSchema(List<string> schema)
        {
            m_Schema = schema;
        }

        /// <summary>
        /// Example: headerList ["Name", "Comment"] with KeepComments true and LangID "fr-FR" writes
        /// "Name" in column 1 and "Comment[fr-FR]" in column 2.
        /// </summary>
        public override void AddHeader(List<string> headerList)
        {
            Document        = Excel.CreateWorkbook(m_OutputfileName);
            HmiTagSheet     = Excel.AddWorksheet(Document, "Hmi Tags");

            if (CreateSymbols)
            {
                Excel.AddWorksheet(Document, "Symbols");
            }

            uint uHeaderCounter = 1;

            foreach (string header in headerList)
            {
                string ColumnName = header;
                if (KeepComments == true)
                {
                    // Only a label that is exactly "Comment" is renamed; "Comments" or "comment"
                    // is written unchanged.
                    if (header == "Comment")
                    {
                        ColumnName = header.Replace("Comment", "Comment[" + LangID + "]");
                    }
                }

                // Header labels go along row 1 starting at column 1, one label per column, in the
                // order of headerList.
                Excel.SetCellValue(Document, HmiTagSheet, null, uHeaderCounter, 1, ColumnName, false, false);

                uHeaderCounter++;
            }
        }

        /// <summary>
        /// index is the zero-based data row number, so index 0 becomes sheet row 2.
        /// </summary>
        public override void AppendRow(List<string> rowContent, int index)
        {
            CreateRow(rowContent, index);
        }

        public override TagConverterDll.Interfaces.PROGRESS_TYPE SaveFile()
        {
            // Save must come before CleanNSAndClose, because the document is closed there and
            // cannot be saved afterwards; the document is closed even when the save fails.
            bool saved = Save();
            CleanNSAndClose();

            // A sheet that could not be saved fails the conversion, as a failed xml save does.
            if (!saved)
                throw new System.IO.IOException("Unable to save " + m_OutputfileName);
            // Tells the caller which progress caption belongs to this step.
            return PROGRESS_TYPE.CAP_SAVE_XLSL;
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Creates no workbook; AddHeader or CreateOutputBook must run before rows are appended.
        /// </summary>
        public XlsxOutput()
        {
        }

        /// <summary>
        /// External Function: Create a Output Book which alreadyiinitialised with required Columns
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="langID"></param>
        /// <param name="keepComments"></param>
        /// <param name="createSymbols"></param>
        /// <returns></returns>
        public bool CreateOutputBook(string filePath, string langID, bool keepComments, bool createSymbols)
        {
            // Leaves an existing workbook untouched and reports false.
            if (Document != null)
                return false;

            Document = Excel.CreateWorkbook(filePath);
            HmiTagSheet = Excel.AddWorksheet(Document, "Hmi Tags");

            if (createSymbols)
            {
                Excel.AddWorksheet(Document, "Symbols");
            }

            WriteHeadersTags(HmiTagSheet, langID, keepComments);

            return true;
        }

        #region CreateWorkbookStyles

        /// <summary>
        /// Builds a stylesheet with one font, one fill, one border and three cell formats. Format
        /// indices 1 and 2 apply the built-in number formats 49 (text) and 22 (date and time), both
        /// with wrapped text, and the stylesheet is registered under the relationship id "rId2".
        /// </summary>
        private void CreateWorkbookStyles()
        {
            Stylesheet Style = new Stylesheet();

            // The Stylesheet is attached to the part while still empty; the elements appended
            // later land in that same object tree.
            Document.WorkbookPart.AddNewPart<WorkbookStylesPart>("rId2").Stylesheet = Style;

            Font font0 = new Font();
            font0.Append(new FontSize() { Val = 11D });
            font0.Append(new FontName() { Val = "Calibri" });

            Fonts fonts1 = new Fonts();     // Font collection
            fonts1.Append(font0);
            Style.Append(fonts1);

            Fill fill0 = new Fill();
            fill0.Append(new PatternFill() { PatternType = PatternValues.None });

            Fills fills1 = new Fills();     // Background collection
            fills1.Append(fill0);
            Style.Append(fills1);

            Border border0 = new Border();
            border0.Append(new LeftBorder());
            border0.Append(new RightBorder());
            border0.Append(new TopBorder());
            border0.Append(new BottomBorder());
            border0.Append(new DiagonalBorder());

            Borders borders1 = new Borders();       // Border Styles
            borders1.Append(border0);
            Style.Append(borders1);

            CellStyleFormats cellStyleFormats1 = new CellStyleFormats();
            CellFormat cellStyleFormat0 = new CellFormat() { NumberFormatId = 0U, FontId = 0U };
            cellStyleFormats1.Append(cellStyleFormat0);
            Style.Append(cellStyleFormats1);

            // Cell format list
            CellFormats cellFormats1 = new CellFormats();
            // empty one for index 0, seems to be required
            cellFormats1.Append(new CellFormat() { NumberFormatId = 0U, FontId = 0U, FillId = 0U, BorderId = 0U, FormatId = 0U, ApplyAlignment = true });
            // cell format 1
            CellFormat cellFormat0 = new CellFormat() { NumberFormatId = 49U, FontId = 0U, FillId = 0U, BorderId = 0U, FormatId = 0U, ApplyNumberFormat = true };
            Alignment cellAlignment1 = new Alignment() { WrapText = true };
            cellFormat0.Append(cellAlignment1);
            cellFormats1.Append(cellFormat0);
            
            // cell format 2
            CellFormat cellFormat1 = new CellFormat() { NumberFormatId = 22U, FontId = 0U, FillId = 0U, BorderId = 0U, FormatId = 0U, ApplyNumberFormat = true };
            Alignment cellAlignment2 = new Alignment() { WrapText = true };
            cellFormat1.Append(cellAlignment2);
            cellFormats1.Append(cellFormat1);

            // add to stylesheet
            Style.Append(cellFormats1);
        }
        #endregion

        #region CreateSharedStringTable

        /// <summary>
        /// Adds a shared string table with two entries: index 0 is "Name" and index 1 is "&lt;No
        /// Value&gt;".
        /// </summary>
        private void CreateSharedStringTable()
        {
            // "rId3" is also used by CreateExtendedFileProperties, but that call adds its part to
            // the package rather than to the WorkbookPart, so each parent has only one "rId3".
            SharedStringTablePart sp = Document.WorkbookPart.AddNewPart<SharedStringTablePart>("rId3");

            sp.SharedStringTable = new SharedStringTable();

            SharedStringItem item =  new SharedStringItem();
            Run sharedRun      = new Run();
            sharedRun.Append(new DocumentFormat.OpenXml.Spreadsheet.Text() { Text = "Name" });
            item.Append(sharedRun);
            
            sp.SharedStringTable.Append(item);
            
            item = new SharedStringItem();
            sharedRun = new Run();
            sharedRun.Append(new DocumentFormat.OpenXml.Spreadsheet.Text() { Text = "<No Value>" });
            item.Append(sharedRun);
            sp.SharedStringTable.Append(item);
        }

        #endregion

        #region CreateCustomFileProperties

        /// <summary>
        /// Adds a custom document property "TIA_Version" with the string value "1.1"; ids of custom
        /// properties in this part start at 2.
        /// </summary>
        private void CreateCustomFileProperties()
        {
            DocumentFormat.OpenXml.Packaging.CustomFilePropertiesPart CustomFilePropertiesPart = Document.AddNewPart<DocumentFormat.OpenXml.Packaging.CustomFilePropertiesPart>();

            CustomFilePropertiesPart.Properties = new DocumentFormat.OpenXml.CustomProperties.Properties();
            CustomFilePropertiesPart.Properties.AddNamespaceDeclaration("vt", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");

            CustomDocumentProperty customDocumentProperty = new CustomDocumentProperty() { FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}", PropertyId = 2, Name = "TIA_Version" };

            customDocumentProperty.Append( new VTLPWSTR() { Text = "1.1" } );

            CustomFilePropertiesPart.Properties.Append( customDocumentProperty );
        }

        #endregion

        #region CreateExtendedFileProperties

        /// <summary>
        /// Creates an extended properties part that holds only the vt namespace declaration.
        /// </summary>
        private void CreateExtendedFileProperties()
        {
            DocumentFormat.OpenXml.Packaging.ExtendedFilePropertiesPart ExtendedFilePropertiesPart = Document.AddNewPart<DocumentFormat.OpenXml.Packaging.ExtendedFilePropertiesPart>("rId3");

            ExtendedFilePropertiesPart.Properties = new DocumentFormat.OpenXml.ExtendedProperties.Properties();
            ExtendedFilePropertiesPart.Properties.AddNamespaceDeclaration("vt", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");

        }

        #endregion

        #region CreateColumns

        /// <summary>
        /// Converts a zero-based column index into letters in bijective base 26. Example: 26 gives
        /// mod 0, so prefix "A" and index (26-0)/26-1 = 0, which yields "AA"; 701 gives prefix "Z"
        /// and index 25, which yields "ZZ". A negative index makes the final lookup throw.
        /// </summary>
        private static string ConvertColumnIndex(int index)
        {
            string prefix = string.Empty;
            while (index / 26 > 0)
            {
                int mod = index % 26;
                prefix = s_ColumnChars[mod] + prefix;
                index = ((index - mod) / 26) - 1;
            }
            return s_ColumnChars[index] + prefix;

        }
        #region CreateColumns - 2nd Version (Lookup Table & Count)
        /// <summary>
        /// so def die Spaltennamen
        /// </summary>
        /// <param name="columns"></param>
        private void CreateColumns(XlsxColumn[] columns)
        {
            // create this to store the 'header' withthe columns name
            Row headerRow = new Row() { RowIndex = 1 };
            // The header row is appended as a child of the worksheet element.
            HmiTagSheet.Append(headerRow);

            Cell cell;

            for (int i = 0; i < columns.Length; i++)
            {
                // Writes the letters back into the caller's array, so the third column gets Id "C"
                // and its header cell "C1".
                columns[i].Id = ConvertColumnIndex(i);

                cell = new Cell()
                {
                    CellReference = columns[i].Id + "1",
                    CellValue = new CellValue(columns[i].Text),
                    DataType = CellValues.String
                };
                // Inserting at position i keeps the cells in column order.
                headerRow.InsertAt<Cell>(cell, i);
            }
        }
        #endregion
        #endregion

        #region CreateRows

        public void CreateRows(XlsxColumn[] columns, XlsxRow[] rows)
        {
        }

        public void CreateRow(List<string> Items, int index)
        {
            // Each list becomes one spreadsheet row (SetCellValue takes column, then row): index 0
            // goes to row 2, index 1 to row 3, so row 1 stays free for the header labels.
            uint uiRow = (uint)(index + 2);
            // Items run along the row from column 1, so the first item sits under the first header
            // label.
            uint uiColumn = 1;

            // The first call needs HmiTagSheet to exist, so a workbook must already be created.
            if (sheetData == null)
            {
                sheetData = HmiTagSheet.GetFirstChild<SheetData>();
            }

            foreach (string item in Items)
            {
                // Empty items write no cell, but the column counter still advances so later items
                // stay under their own header.
                if (item != string.Empty)
                {
                    // Example: Items ["Tag1", "", "Int"] with index 0 write "Tag1" in column 1 and
                    // "Int" in column 3 of row 2.
                    Excel.SetCellValue(Document, HmiTagSheet, sheetData, uiColumn, uiRow, item, false, false);
                }
                uiColumn++;
            }
        }

        #endregion

        #region SaveOutput

        /// <summary>
        /// Returns false when the document, its workbook part or its workbook is missing. Only the
        /// Hmi Tags worksheet is saved here, and any exception during that save becomes false,
        /// which SaveFile turns into an IOException.
        /// </summary>
        public bool Save()
        {
            if (Document != null)
            {
                if (Document.WorkbookPart != null)
                {
                    if (Document.WorkbookPart.Workbook != null)
                    {

                        try
                        {
                            HmiTagSheet.Save();

                            return true;
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region CleanNamespaceAndClose

        /// <summary>
        /// Function to remove namespaces from the document parts and close the document
        /// </summary>
        public void CleanNSAndClose()
        {
            if (Document != null)
            {
                // Namespaces are stripped while the parts are still open, before Close writes the
                // package out.
                recStripNamespaces(Document);
                Document.Close();
                Excel.ClearCaches();
            }
        }

        /// <summary>
        /// Walks depth-first through every part reachable from the container. Each part's XML is
        /// loaded as an XDocument, its namespaces are removed, and the result is written back
        /// before the walk moves into that part's own child parts.
        /// </summary>
        private void recStripNamespaces(OpenXmlPartContainer Container)
        {
            foreach (IdPartPair idpp in Container.Parts)
            {
                XDocument xDoc = idpp.OpenXmlPart.GetXDocument();
                xDoc.StripNamespace();
                idpp.OpenXmlPart.PutXDocument();
                recStripNamespaces(idpp.OpenXmlPart);
                Excel.ClearCaches();
            }
        }

        #endregion

        #endregion
    }
}
