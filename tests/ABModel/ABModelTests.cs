/*
 * Loads the Line1.L5X export from testdata and checks the model it gives: project and controller
 * identity, the fault and power-up tables, the tasks and their tables, tags with their members and
 * types, the alias map, and ids that come out the same on a second load. A file that is not an
 * export must give null rather than throw. The last test runs OOXmlConverter on pipe-separated
 * rows. It checks the "Hmi Tags" sheet it writes, row by row, and the list of rows that could not
 * be converted.
 */
using System;
using System.IO;
using System.Linq;
using AllenbradelyConverter;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace TagConverter.Tests.ABModel
{
    public class ABModelTests
    {
        /// <summary>
        /// Resolved against the test binary's folder, so the testdata file has to be copied to the
        /// output directory.
        /// </summary>
        private static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", "ABModel", "data", "Line1.L5X");

        [Fact]
        public void L5xExportGivesTablesTasksSymbolsAndStableIds()
        {
            IProject project = IProject.GetABProject(Sample);

            // Ids are compared as exact strings, so any change to how ids are formed fails here
            // first.
            Assert.Equal("%1", project.UniqueId);
            Assert.Equal(20.01, project.FileVersionNo);
            Assert.Equal(IProject.ABControllerType.eABControlLogix, project.EControllerType);
            IControllers controller = project.Controllers;
            Assert.Equal("Line1", controller.ControllerName);
            Assert.Equal("FaultHandler", controller.ControllerFault.SymbolTableName);
            Assert.Equal("Program:PowerUp.PowerLossCount", controller.ControllerpowerUp.Symbol.Single().Address);
            Assert.Equal("MainProgram", project.Tasks.MainTask.SymbolTableName);
            // Unscheduled programs are kept apart from MainTask and from the general tasks checked
            // on the next line.
            Assert.Equal(new[] { "Spare" }, project.Tasks.Unscheduled.Select(t => t.SymbolTableName));
            Assert.Equal("Program:Dosing.Dose", project.Tasks.TaskGeneral.Single().Symbol.Single().Address);

            ISymbol[] tags = controller.ControllerMain.Symbol.ToArray();
            // The expected array fixes the order, so the model has to keep the tags in this order.
            Assert.Equal(new[] { "StartPB", "Recipe", "Levels", "Pump", "Delay", "Start", "PumpSpeed" }, tags.Select(s => s.Name));
            Assert.Equal("Start push button", tags[0].Comment);
            // A String tag gets no members, while the array tag below gets one member per element.
            Assert.Null(tags[1].Subsymbol);
            Assert.Equal("String", tags[1].DataType.Id);
            Assert.Equal("Array [0..2] of DInt", tags[2].DataType.ToString());
            // Bounds 0..2 give three elements, and each element's address is the tag name followed
            // by its index.
            Assert.Equal(new[] { "Levels[0]", "Levels[1]", "Levels[2]" }, tags[2].Subsymbol.Select(s => s.Address));
            // The whole array is not exportable, but a structure member such as Pump.Speed is.
            Assert.False(tags[2].IsExportable);
            // tags[3] is Pump; its second member is named with the parent prefix.
            ISymbol speed = tags[3].Subsymbol[1];
            Assert.Equal("Pump.Speed", speed.Name);
            Assert.Equal("Real", speed.DataType.Id);
            Assert.Equal("Pump speed", speed.Comment);
            Assert.True(speed.IsExportable);
            // Delay expands to five members, in this order of types.
            Assert.Equal(new[] { "DInt", "DInt", "Bool", "Bool", "Bool" }, tags[4].Subsymbol.Select(s => s.DataType.Id));
            // Only an alias of a whole tag goes into the map; the alias of a member still gets
            // the member's type.
            Assert.Equal("StartPB", project.AlliasTags.Single(a => a.Key == "Start").Value);
            Assert.False(project.AlliasTags.ContainsKey("PumpSpeed"));
            Assert.Equal("Real", project.SymbolTags["PumpSpeed"].DataType.Id);

            // The same file gives the same ids on reload, so saved selections match again.
            string ids = string.Join(",", project.SymbolTags.Values.Select(s => s.UniqueId));
            // The second call parses the file afresh, and the joined string compares the ids and
            // their order in one check.
            Assert.Equal(ids, string.Join(",", IProject.GetABProject(Sample).SymbolTags.Values.Select(s => s.UniqueId)));
        }

        [Fact]
        public void UnreadableFileGivesNull()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "Line1 : not an export");
            try
            {
                // A text file that is not an export must give null here, not an exception; the
                // temp file is removed either way.
                Assert.Null(IProject.GetABProject(file));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void RowsBecomeHmiTagsWorkbookAndBadRowsAreListed()
        {
            string rows = Path.GetTempFileName();
            // Named after the rows file, so the finally block can delete both.
            string xlsx = rows + ".xlsx";
            // Fields are name|connection|address|type|length|comment|last. In Table, the 9 in the
            // last field becomes the bound in "Array [0..9] of DInt". Long's 129-character address
            // is the row the test expects to fail.
            File.WriteAllLines(rows, new[]
            {
                "StartPB|PLC_1|StartPB|Bool||Start push button|",
                "Recipe|PLC_1|Recipe|String|82||",
                "Table|PLC_1|Table|DInt|||9",
                "Long|PLC_1|" + new string('A', 129) + "|DInt|||",
            });
            try
            {
                OOXmlConverter converter = new OOXmlConverter(OutputFormats.TIAPortalV13SP1, OutputTypes.AllenBradleyEIP, ConnectionTypes.Allen_Bradley_EIP_C_Logix, IProject.ABControllerType.eABControlLogix);
                // Shows up in the header as Comment[de-DE].
                converter.CommentLanguage = "de-DE";
                Assert.True(converter.CreateOOXml(rows, xlsx, ConnectionTypes.Allen_Bradley_EIP_C_Logix, OutputFormats.TIAPortalV13SP1, OutputTypes.AllenBradleyEIP, false, IProject.ABControllerType.eABControlLogix));

                // Counts all four input rows, the failed one included. The sheet also has four
                // rows, but those are the header and the three converted rows.
                Assert.Equal(4, converter.GetConverterRowCount());
                // Failed entries keep the pipe format, so field 0 is the tag name.
                Assert.Equal("Long", converter.GetListFailedConversion().Single().Split('|')[0]);
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(xlsx, false))
                {
                    Sheet sheet = document.WorkbookPart.Workbook.Descendants<Sheet>().Single();
                    Assert.Equal("Hmi Tags", sheet.Name.Value);
                    Row[] sheetRows = ((WorksheetPart)document.WorkbookPart.GetPartById(sheet.Id)).Worksheet.Descendants<Row>().ToArray();
                    Func<int, string> cells = i => string.Join(";", sheetRows[i].Elements<Cell>().Select(c => c.CellReference.Value + "=" + c.CellValue.Text));
                    Assert.Equal("A1=Name;B1=Connection;C1=DataType;D1=Length;E1=Address;F1=Comment[de-DE]", cells(0));
                    // Empty input fields write no cell; StartPB has no length, so D2 is absent.
                    Assert.Equal("A2=StartPB;B2=PLC_1;C2=Bool;E2=StartPB;F2=Start push button", cells(1));
                    Assert.Equal("A3=Recipe;B3=PLC_1;C3=String;D3=82;E3=Recipe", cells(2));
                    Assert.Equal("A4=Table;B4=PLC_1;C4=Array [0..9] of DInt;E4=Table", cells(3));
                    // Long is not written to the sheet.
                    Assert.Equal(4, sheetRows.Length);
                }
            }
            finally { File.Delete(rows); File.Delete(xlsx); }
        }
    }
}
