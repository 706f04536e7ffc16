using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", "Legacy", "data");

        private class NoLog : ILogTarget
        {
            public void Log(string Message, int Level) { }
            public void Log(string MessageIdentifier, string Params, int Level) { }
        }

        /// <summary>Converts sample with the front end into a new folder; returns the folder.</summary>
        private static string Convert(AbstractConverter frontEnd, string sample, OutputFormats format)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            using (frontEnd)
            {
                frontEnd.LogTarget = new NoLog();
                frontEnd.SetSrcFile(Path.Combine(Data, sample));
                frontEnd.SetConnectionName("PLC_1");
                frontEnd.textDestination.Text = dir;
                frontEnd.OutputFormat = format;
                frontEnd.xlsxTagFileName = Path.Combine(dir, "PLC_1_Tags.xlsx");
                frontEnd.xlsxErrTagFileName = Path.Combine(dir, "PLC_1_Unsupported.xlsx");
                frontEnd.Do_btStart_Click(null, EventArgs.Empty);
            }
            return dir;
        }

        private static string[] Lines(string dir, string file)
        {
            return File.ReadAllLines(Path.Combine(dir, "PLC_1_" + file));
        }

        [Fact]
        public void ModbusListToWinCCflexibleFiles()
        {
            string dir = Convert(new Modbus(), "Modbus.txt", OutputFormats.WinCCflexibleV1x);
            Assert.StartsWith("PLC_1,Modicon MODBUS TCP/IP,", Lines(dir, "Connection.csv").Single());
            string[] tags = Lines(dir, "Tags.csv");
            Assert.Equal(5, tags.Length);
            Assert.StartsWith("Pump1_Speed,PLC_1,4x40012,+/-Int,,,,1 s,", tags[0]);
            Assert.EndsWith(",Pump 1 speed setpoint", tags[0]);
            Assert.StartsWith("Pump1_Speed_1,PLC_1,4x41000,+/-Double,", tags[4]);
            Assert.StartsWith("Bad_Type,", Lines(dir, "Unsupported.csv").Single());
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
            Assert.Contains("Modicon MODBUS TCP/IP", unsupported[0]);
        }

        [Fact]
        public void L5KExportToWinCCflexibleFiles()
        {
            string dir = Convert(new ABL5k(), "Sample.L5K", OutputFormats.WinCCflexibleV1x);
            string[] tags = Lines(dir, "Tags.csv");
            Assert.Equal(7, tags.Length);
            Assert.Contains(tags, t => t.StartsWith("MainProgram\\Msg,PLC_1,MainProgram:Msg,String,82,"));
            Assert.Equal(3, Lines(dir, "Unsupported.csv").Length);
        }

        /// <summary>
        /// The plug-in's tab page for source, with the conversion file PLC_1.cov in dir.
        /// </summary>
        private static ITCPlugin OpenPage(string source, string dir)
        {
            IPluginInfo plugin = TagConverterDll.Application.Instance.Plugins.PluginInfos
                .Single(p => p.ConverterInfos.Any(c => c.Id == new Guid("3C1E6A52-7B0D-4F4B-9E2A-5A0C1D7E9B42")));
            Configuration configuration = new Configuration();
            Assert.True(configuration.New(new ConfigurationInfo { Name = "PLC_1", FileName = "PLC_1.cov", FilePath = dir, SourcePath = source, PluginInfo = plugin, ConverterInfo = plugin.ConverterInfos[0] }));
            TagConverterDll.Application.Instance.Configuration = configuration;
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
            Assert.False(File.Exists(Path.Combine(dir, "PLC_1_Tags.csv")));
            using (SpreadsheetDocument book = SpreadsheetDocument.Open(Path.Combine(dir, "PLC_1_Tags.xlsx"), false))
            {
                Sheet sheet = book.WorkbookPart.Workbook.Descendants<Sheet>().Single();
                Assert.Equal("Hmi Tags", sheet.Name.Value);
                SheetData rows = ((WorksheetPart)book.WorkbookPart.GetPartById(sheet.Id)).Worksheet.GetFirstChild<SheetData>();
                Assert.Equal(1 + 7, rows.Elements<Row>().Count());
                Assert.Equal(new[] { "CONTROLLERTAGS\\Level", "PLC_1", "Real", "Level" },
                    rows.Elements<Row>().ElementAt(1).Elements<Cell>().Select(c => c.InnerText));
                Assert.Equal("Array [0..9] of DInt", rows.Elements<Row>().ElementAt(5).Elements<Cell>().ElementAt(2).InnerText);
            }
            Assert.True(File.Exists(Path.Combine(dir, "PLC_1_Unsupported.xlsx")));
        }

        [Fact]
        public void ABAsciiExportTypesAddressesAndSkipsStatus()
        {
            string dir = Convert(new AB(), "AB.CSV", OutputFormats.WinCCflexibleV1x);
            Assert.Equal(new[] { "Setpoint,PLC_1,N7:0,Int", "Pump_Run,PLC_1,B3:0/5,Bool", "Flow,PLC_1,F8:1,Real", "Delay_Acc,PLC_1,T4:0.ACC,Int" },
                Lines(dir, "Tags.csv").Select(t => string.Join(",", t.Split(',').Take(4))));
            Assert.EndsWith(",Pump 1 \"speed\" setpoint", Lines(dir, "Tags.csv")[0]);
            string[] unsupported = Lines(dir, "Unsupported.csv");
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
            MessageLogged logged = (l, e) => log.Add(e.Message.Text);
            TagConverterDll.Application.Instance.MessageLog.OnMessageLogged += logged;
            string other = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".s7p");
            File.WriteAllText(other, "x");
            var expected = new[] { "Modbus.txt:Modbus", "Telemecanique.txt:Telemecanique", "Sample.L5K:ABL5k", "Sample.L5X:ABL5x", "AB.CSV:AB", other + ":" };
            foreach (string pair in expected)
            {
                string source = pair.Substring(0, pair.LastIndexOf(':'));
                ITCPlugin page = OpenPage(Path.Combine(Data, source), Data);
                Assert.Equal(pair, source + ":" + string.Join("", page.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.GetType().Name)));
                page.Dispose();
            }
            TagConverterDll.Application.Instance.Configuration = null;
            TagConverterDll.Application.Instance.MessageLog.OnMessageLogged -= logged;
            Assert.Equal("Filename provided does not match expected export file type. " + other, log.Last());
            File.Delete(other);
        }
    }
}
