/*
 * Runs the legacy front ends and their converters on the samples and on inline text. Convert
 * drives a front end as its start button does, writing PLC_1_ csv files into a fresh temp folder
 * that Lines reads back. Run sets up a TagConverterBase directly with in-memory readers and
 * writers and cuts each written line down to its first four columns. OpenPage creates a
 * configuration through the installed plug-in and returns its tab page. The tests that use
 * OpenPage set Application.Instance.Configuration to null again when they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TagConverterDll;
using TagConverterDll.Interfaces;
using TagConverterLegacy;
using Xunit;

namespace TagConverter.Tests.Legacy
{
    /// <summary>
    /// The legacy front ends run as the plug-in's tab page runs them (Do_btStart_Click), on the
    /// hand-made samples in data/.
    /// </summary>
    public class LegacyTests
    {
        /// <summary>
        /// The samples are read from testdata/Legacy/data under the test assembly's folder,
        /// whatever the working directory is.
        /// </summary>
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", "Legacy", "data");

        /// <summary>
        /// Drops every log message, so the front ends run without a log view.
        /// </summary>
        private class NoLog : ILogTarget
        {
            public void Log(string Message, int Level) { }
            public void Log(string MessageIdentifier, string Params, int Level) { }
        }

        /// <summary>Converts sample with the front end into a new folder; returns the folder.</summary>
        private static string Convert(AbstractConverter frontEnd, string sample, OutputFormats format)
        {
            // A new random folder for each call keeps the output files of different tests apart.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The front end is disposed as soon as the start handler has returned.
            using (frontEnd)
            {
                frontEnd.LogTarget = new NoLog();
                frontEnd.SetSrcFile(Path.Combine(Data, sample));
                frontEnd.SetConnectionName("PLC_1");
                // The destination folder is taken from the front end's text box, as a user would
                // type it.
                frontEnd.textDestination.Text = dir;
                frontEnd.OutputFormat = format;
                frontEnd.xlsxTagFileName = Path.Combine(dir, "PLC_1_Tags.xlsx");
                frontEnd.xlsxErrTagFileName = Path.Combine(dir, "PLC_1_Unsupported.xlsx");
                // The handler is called directly with a null sender and reads all the settings
                // made above.
                frontEnd.Do_btStart_Click(null, EventArgs.Empty);
            }
            return dir;
        }

        private static string[] Lines(string dir, string file)
        {
            // Output files are named after the connection: PLC_1_ followed by their role, such as
            // Tags.csv or Connection.csv.
            return File.ReadAllLines(Path.Combine(dir, "PLC_1_" + file));
        }

        /// <summary>A tag list on a full disk: every write fails.</summary>
        private class FullDiskWriter : StringWriter
        {
            public override void Write(char value) { throw new IOException("disk full"); }
            public override void Write(string value) { throw new IOException("disk full"); }
        }

        /// <summary>
        /// Converts input with the converter as its front end does, for WinCC flexible panels;
        /// returns ConvertTags' result and the first four columns of the written lines.
        /// </summary>
        private static bool Run(TagConverterBase converter, InputFormats format, string input, out string[] tags, out string[] unsupported, TextWriter tagWriter = null)
        {
            // Unsupported tags always go to a fresh StringWriter; tags do as well unless the
            // caller passes a writer.
            StringWriter errWriter = new StringWriter();
            tagWriter = tagWriter ?? new StringWriter();
            converter.ConnectionName = "PLC_1";
            converter.SelectedCycle = "1 s";
            converter.InputFormat = format;
            converter.OutputFormat = OutputFormats.WinCCflexibleV1x;
            converter.OutputType = OutputTypes.HMITagsforPanels;
            // A null input leaves InputStream null, for the L5X converter, which reads the
            // XmlDocument set on it.
            converter.InputStream = input == null ? null : new StringReader(input);
            converter.TagsOutputStream = tagWriter;
            converter.UnsupportedTagsOutputStream = errWriter;
            // Every property above must be set for CanConvertTags to report Go; otherwise the test
            // fails before converting.
            Assert.Equal(ConverterStates.Go, converter.CanConvertTags);
            bool ok = converter.ConvertTags();
            // Splits the text into non-empty lines and keeps the first four comma-separated fields
            // of each, for example "Speed,PLC_1,4x40012,+/-Int".
            Func<TextWriter, string[]> columns = w => w.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => string.Join(",", l.Split(',').Take(4))).ToArray();
            // Nothing is read from the full-disk writer, so tags is null; the unsupported list is
            // still returned.
            tags = tagWriter is FullDiskWriter ? null : columns(tagWriter);
            unsupported = columns(errWriter);
            return ok;
        }

        [Fact]
        public void ModbusListToWinCCflexibleFiles()
        {
            string dir = Convert(new Modbus(), "Modbus.txt", OutputFormats.WinCCflexibleV1x);
            // The connection file holds a single line naming the connection and its protocol.
            Assert.StartsWith("PLC_1,Modicon MODBUS TCP/IP,", Lines(dir, "Connection.csv").Single());
            string[] tags = Lines(dir, "Tags.csv");
            Assert.Equal(5, tags.Length);
            // The cycle 1 s set on the front end appears in the eighth column, and the comment
            // comes last.
            Assert.StartsWith("Pump1_Speed,PLC_1,4x40012,+/-Int,,,,1 s,", tags[0]);
            Assert.EndsWith(",Pump 1 speed setpoint", tags[0]);
            Assert.StartsWith("Pump1_Speed_1,PLC_1,4x41000,+/-Double,", tags[4]);
            Assert.StartsWith("Bad_Type,", Lines(dir, "Unsupported.csv").Single());
        }

        [Fact]
        public void ModbusBadAddressIsUnsupportedAndAShortLineFailsTheRun()
        {
            string[] tags, unsupported;
            string good = "1;Speed;INT;40012;;speed\n";
            // Each line has six ';' fields, with name, type and address second to fourth and the
            // comment last. An address that fails the pattern, such as 4A012, or an empty one goes
            // to the unsupported list, and the run still succeeds.
            Assert.True(Run(new ModbusTagConverter { ConnectionType = ConnectionTypes.Modicon_MODBUS_TCPIP, AdressFormatPattern = AdressFormatPatterns.Modbus_x_0001_x_9999 },
                InputFormats.TXT, good + "2;Bad;INT;4A012;;text\n3;Empty;INT;;;text\n", out tags, out unsupported));
            // With the Modbus_x_0001_x_9999 pattern, address 40012 is written as 4x40012.
            Assert.Equal(new[] { "Speed,PLC_1,4x40012,+/-Int" }, tags);
            Assert.Equal(new[] { "Bad,PLC_1,4A012,+/-Int", "Empty,PLC_1,,+/-Int" }, unsupported);
            // A line without a separator, or one with only three fields, makes ConvertTags return
            // false even after a good line.
            foreach (string line in new[] { "no separator", "4;Short;INT" })
                Assert.False(Run(new ModbusTagConverter { ConnectionType = ConnectionTypes.Modicon_MODBUS_TCPIP, AdressFormatPattern = AdressFormatPatterns.Modbus_x_0001_x_9999 },
                    InputFormats.TXT, good + line + "\n", out tags, out unsupported));
        }

        [Fact]
        public void TelemecaniqueListToWinCCflexibleFiles()
        {
            string dir = Convert(new Telemecanique(), "Telemecanique.txt", OutputFormats.WinCCflexibleV1x);
            string[] tags = Lines(dir, "Tags.csv");
            Assert.Equal(new[] { "Motor_Speed", "Pump_On", "Total" }, tags.Select(t => t.Split(',')[0]));
            Assert.StartsWith("Motor_Speed,PLC_1,%MW100,+/-Int,", tags[0]);
            string[] unsupported = Lines(dir, "Unsupported.csv");
            Assert.Equal(new[] { "PL7_Word", "In_1" }, unsupported.Select(t => t.Split(',')[0]));
            // The unsupported rows name the connection type, here Modbus TCP/IP.
            Assert.Contains("Modicon MODBUS TCP/IP", unsupported[0]);
        }

        [Fact]
        public void TelemecaniqueAddressWithoutNumberIsUnsupportedAndScyConverts()
        {
            string[] tags, unsupported;
            // Tab-separated lines give name, address, type and then two quoted fields; %MW without
            // a number is refused as unsupported.
            Assert.True(Run(new TelemecaniqueTagConverter { ConnectionType = ConnectionTypes.Modicon_MODBUS_TCPIP }, InputFormats.TXT,
                "Speed\t%MW100\tINT\t\"speed\"\t\"0\"\nNoNumber\t%MW\tINT\t\"text\"\t\"0\"\n", out tags, out unsupported));
            Assert.Equal(new[] { "Speed,PLC_1,%MW100,+/-Int" }, tags);
            Assert.Equal(new[] { "NoNumber,PLC_1,%MW,+/-Int" }, unsupported);
            // The SCY input is a VAR_GLOBAL block of "Name AT address : type;" lines, read here
            // with the Uni-Telway connection.
            Assert.True(Run(new TelemecaniqueTagConverter { ConnectionType = ConnectionTypes.Telemecanique_Uni_Telway }, InputFormats.SCY,
                "VAR_GLOBAL\nSpeed AT %MW10 : INT;\nEND_VAR\n", out tags, out unsupported));
            Assert.Equal(new[] { "Speed,PLC_1,%MW10,+/-Int" }, tags);
        }

        [Fact]
        public void L5KExportToWinCCflexibleFiles()
        {
            string dir = Convert(new ABL5k(), "Sample.L5K", OutputFormats.WinCCflexibleV1x);
            string[] tags = Lines(dir, "Tags.csv");
            Assert.Equal(7, tags.Length);
            // A program tag is named Program\Tag, and its address is written Program:Tag.
            Assert.Contains(tags, t => t.StartsWith("MainProgram\\Msg,PLC_1,MainProgram:Msg,String,82,"));
            Assert.Equal(3, Lines(dir, "Unsupported.csv").Length);
        }

        [Fact]
        public void L5KProgramsStructureArraysAndAFailedWrite()
        {
            string[] tags, unsupported;
            // Two UDTs, where UDT_L holds an array of three UDT_M, two controller tags, and two
            // programs of which only the second has tags.
            string l5k = "CONTROLLER PLC (ProcessorType := \"1756-L61\")\n\tDATATYPE UDT_M (FamilyType := NoFamily)\n\t\tDINT Speed;\n\tEND_DATATYPE\n"
                + "\tDATATYPE UDT_L (FamilyType := NoFamily)\n\t\tUDT_M Drives[3];\n\tEND_DATATYPE\n\tTAG\n\t\tLine : UDT_L;\n\t\tMotors : UDT_M[2];\n\tEND_TAG\n"
                + "\tPROGRAM First (MainRoutineName := \"Main\")\n\tEND_PROGRAM\n\tPROGRAM Second (MainRoutineName := \"Main\")\n\t\tTAG\n\t\t\tCount : DINT;\n\t\tEND_TAG\n\tEND_PROGRAM\nEND_CONTROLLER\n";
            Assert.True(Run(new ABL5KTagConverter(), InputFormats.L5K, l5k, out tags, out unsupported));
            // Each array yields only its element 0, as in Line.Drives[0].Speed and
            // Motors[0].Speed. Names join the scope and member path with backslashes:
            // CONTROLLERTAGS for controller scope, the program name for program tags. The first
            // program adds nothing.
            Assert.Equal(new[] { "CONTROLLERTAGS\\Line\\Drives\\Speed,PLC_1,Line.Drives[0].Speed,DInt", "CONTROLLERTAGS\\Motors\\Speed,PLC_1,Motors[0].Speed,DInt",
                "Second\\Count,PLC_1,Second:Count,DInt" }, tags);
            // When the tag writer throws on every write, ConvertTags returns false instead of
            // passing the IOException out.
            Assert.False(Run(new ABL5KTagConverter(), InputFormats.L5K, File.ReadAllText(Path.Combine(Data, "Sample.L5K")), out tags, out unsupported, new FullDiskWriter()));
        }

        [Fact]
        public void L5XZeroDimensionsStructureArraysAndAFailedWrite()
        {
            string[] tags, unsupported;
            XmlDocument doc = new XmlDocument();
            // Dimension or Dimensions of 0 means a scalar, and Line, which has no Dimensions
            // attribute, is read the same way.
            doc.LoadXml("<RSLogix5000Content><Controller Name=\"PLC\"><DataTypes><DataType Name=\"UDT_M\"><Members><Member Name=\"Speed\" DataType=\"DINT\" Dimension=\"0\"/></Members></DataType>"
                + "<DataType Name=\"UDT_L\"><Members><Member Name=\"Drives\" DataType=\"UDT_M\" Dimension=\"3\"/></Members></DataType></DataTypes>"
                + "<Tags><Tag Name=\"Run\" TagType=\"Base\" DataType=\"BOOL\" Dimensions=\"0\"/><Tag Name=\"Line\" TagType=\"Base\" DataType=\"UDT_L\"/>"
                + "<Tag Name=\"Motors\" TagType=\"Base\" DataType=\"UDT_M\" Dimensions=\"2\"/></Tags></Controller></RSLogix5000Content>");
            // The L5X converter reads InputXmlDoc, so no input text is passed.
            Assert.True(Run(new ABL5XTagConverter { InputXmlDoc = doc }, InputFormats.L5X, null, out tags, out unsupported));
            Assert.Equal(new[] { "CONTROLLERTAGS\\Run,PLC_1,Run,Bool", "CONTROLLERTAGS\\Line\\Drives\\Speed,PLC_1,Line.Drives[0].Speed,DInt",
                "CONTROLLERTAGS\\Motors\\Speed,PLC_1,Motors[0].Speed,DInt" }, tags);
            // Every tag here is supported, so nothing reaches the unsupported list.
            Assert.Empty(unsupported);
            Assert.False(Run(new ABL5XTagConverter { InputXmlDoc = doc }, InputFormats.L5X, null, out tags, out unsupported, new FullDiskWriter()));
        }

        [Fact]
        public void ABLineEndingInADelimiterAndSpacesKeepsTheNextLine()
        {
            string[] tags, unsupported;
            // The first line ends in a comma and a space, and the following line must still be
            // read as its own row. File letter N gives Int and F gives Real.
            Assert.True(Run(new ABTagConverter(), InputFormats.CSV, "N7:0,Setpoint, \nF8:1,Flow,Flow rate\n", out tags, out unsupported));
            Assert.Equal(new[] { "Setpoint,PLC_1,N7:0,Int", "Flow,PLC_1,F8:1,Real" }, tags);
        }

        /// <summary>
        /// The plug-in's tab page for source, with the conversion file PLC_1.cov in dir.
        /// </summary>
        private static ITCPlugin OpenPage(string source, string dir)
        {
            // Single throws unless exactly one installed plug-in has a converter with this id.
            IPluginInfo plugin = TagConverterDll.Application.Instance.Plugins.PluginInfos
                .Single(p => p.ConverterInfos.Any(c => c.Id == new Guid("3C1E6A52-7B0D-4F4B-9E2A-5A0C1D7E9B42")));
            Configuration configuration = new Configuration();
            Assert.True(configuration.New(new ConfigurationInfo { Name = "PLC_1", FileName = "PLC_1.cov", FilePath = dir, SourcePath = source, PluginInfo = plugin, ConverterInfo = plugin.ConverterInfos[0] }));
            // This sets the application's shared configuration; callers set it back to null when
            // they are done.
            TagConverterDll.Application.Instance.Configuration = configuration;
            // The caller owns the returned page and disposes it.
            return configuration.Converter.TabPage;
        }

        [Fact]
        public void L5XExportToTIAPortalWorkbookThroughTheTabPage()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            using (ITCPlugin page = OpenPage(Path.Combine(Data, "Sample.L5X"), dir))
                Assert.True(page.Convert());
            TagConverterDll.Application.Instance.Configuration = null;
            // This path writes a TIA Portal workbook, so no csv tag file appears.
            Assert.False(File.Exists(Path.Combine(dir, "PLC_1_Tags.csv")));
            using (SpreadsheetDocument book = SpreadsheetDocument.Open(Path.Combine(dir, "PLC_1_Tags.xlsx"), false))
            {
                Sheet sheet = book.WorkbookPart.Workbook.Descendants<Sheet>().Single();
                Assert.Equal("Hmi Tags", sheet.Name.Value);
                SheetData rows = ((WorksheetPart)book.WorkbookPart.GetPartById(sheet.Id)).Worksheet.GetFirstChild<SheetData>();
                // One header row plus seven tags.
                Assert.Equal(1 + 7, rows.Elements<Row>().Count());
                Assert.Equal(new[] { "CONTROLLERTAGS\\Level", "PLC_1", "Real", "Level" },
                    rows.Elements<Row>().ElementAt(1).Elements<Cell>().Select(c => c.InnerText));
                // Row 5 holds the fifth tag, an array of ten DINT written as "Array [0..9] of
                // DInt".
                Assert.Equal("Array [0..9] of DInt", rows.Elements<Row>().ElementAt(5).Elements<Cell>().ElementAt(2).InnerText);
            }
            // Unsupported tags get a workbook of their own.
            Assert.True(File.Exists(Path.Combine(dir, "PLC_1_Unsupported.xlsx")));
        }

        [Fact]
        public void ABAsciiExportTypesAddressesAndSkipsStatus()
        {
            string dir = Convert(new AB(), "AB.CSV", OutputFormats.WinCCflexibleV1x);
            // With the status box left as it is, only four tags remain: B3:0/5 becomes Bool and
            // T4:0.ACC becomes Int.
            Assert.Equal(new[] { "Setpoint,PLC_1,N7:0,Int", "Pump_Run,PLC_1,B3:0/5,Bool", "Flow,PLC_1,F8:1,Real", "Delay_Acc,PLC_1,T4:0.ACC,Int" },
                Lines(dir, "Tags.csv").Select(t => string.Join(",", t.Split(',').Take(4))));
            // The quotes inside the comment are kept in the csv line.
            Assert.EndsWith(",Pump 1 \"speed\" setpoint", Lines(dir, "Tags.csv")[0]);
            string[] unsupported = Lines(dir, "Unsupported.csv");
            // Each unsupported row ends with its reason, which names the address in angle
            // brackets.
            Assert.Equal(3, unsupported.Length);
            Assert.StartsWith("Bad_File,PLC_1,Q9:0,", unsupported[0]);
            Assert.EndsWith("Invalid address type: <Q9:0>", unsupported[0]);
            Assert.EndsWith("Incorrect number of address elements. <N7>", unsupported[1]);
            Assert.EndsWith("Could not determine data type for address <T4:0.XYZ>", unsupported[2]);
        }

        [Fact]
        public void ABStatusAddressKeptWhenTheBoxIsCleared()
        {
            AB frontEnd = new AB();
            // With the box cleared, status addresses are kept, and First_Scan at S:1/15 becomes
            // the fifth tag, typed Bool.
            frontEnd.checkStatus.Checked = false;
            string dir = Convert(frontEnd, "AB.CSV", OutputFormats.WinCCflexibleV1x);
            Assert.Contains("First_Scan,PLC_1,S:1/15,Bool,", Lines(dir, "Tags.csv")[4]);
        }

        /// <summary>
        /// New with each sample through the plug-in: its tab page hosts the front end that takes
        /// the file; a file no front end takes is refused with the code's message.
        /// </summary>
        [Fact]
        public void TabPageHostsTheFrontEndOfTheSourceFile()
        {
            List<string> log = new List<string>();
            // Every logged message is collected, so the refusal text can be checked at the end.
            MessageLogged logged = (l, e) => log.Add(e.Message.Text);
            TagConverterDll.Application.Instance.MessageLog.OnMessageLogged += logged;
            // A throwaway .s7p file that none of the front ends takes.
            string other = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".s7p");
            File.WriteAllText(other, "x");
            // Each entry pairs a source with the type name of the control its page should host;
            // the last has nothing after ':' because that page hosts no control.
            var expected = new[] { "Modbus.txt:Modbus", "Telemecanique.txt:Telemecanique", "Sample.L5K:ABL5k", "Sample.L5X:ABL5x", "AB.CSV:AB", other + ":" };
            foreach (string pair in expected)
            {
                // Splitting at the last ':' keeps any colon inside the path of other. Path.Combine
                // then returns other unchanged because that path is rooted.
                string source = pair.Substring(0, pair.LastIndexOf(':'));
                ITCPlugin page = OpenPage(Path.Combine(Data, source), Data);
                Assert.Equal(pair, source + ":" + string.Join("", page.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.GetType().Name)));
                page.Dispose();
            }
            TagConverterDll.Application.Instance.Configuration = null;
            TagConverterDll.Application.Instance.MessageLog.OnMessageLogged -= logged;
            // The last message logged is the refusal for other, ending with its path.
            Assert.Equal("Filename provided does not match expected export file type. " + other, log.Last());
            File.Delete(other);
        }
    }
}
