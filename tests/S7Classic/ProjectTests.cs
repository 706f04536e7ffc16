/*
 * Checks the S7Classic reader on the sample .s7p project and on a small generated one. It walks
 * stations, modules, the offline program, its symbol table and data blocks, and compares them as
 * flattened text rows, so field order and nesting order both matter. Further tests cover how
 * initial values are formatted, a missing file, and how disposing the project or a relation array
 * releases what it holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using S7Classic;
using Xunit;

namespace TagConverter.Tests.S7Classic
{
    /// <summary>S7Classic reading a STEP 7 project through the stand-in of the automation API.</summary>
    public class ProjectTests
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(ProjectTests).Assembly.Location);
        /// <summary>
        /// Resolved from the test assembly's folder, one level up under stubs/S7Api.
        /// </summary>
        private static readonly string Sample = Path.Combine(Dir, "..", "stubs", "S7Api", "sample.s7p");

        /// <summary>
        /// Flattens depth-first, giving each variable's row and then the rows of its children, with
        /// a null Variables treated as empty. For example, the Pump row is followed by Pump.On and
        /// Pump.Current.
        /// </summary>
        private static IEnumerable<string> Rows(IEnumerable<IVariable> variables)
        {
            foreach (IVariable v in variables)
            {
                yield return string.Join("|", v.FullName, v.Section, v.DataType, v.Address, v.InitialValue, v.Comment);
                foreach (string row in Rows(v.Variables ?? new IVariable[0]))
                    yield return row;
            }
        }

        [Fact]
        public void OpenProject_ReadsStationModulesSymbolsAndDataBlocks()
        {
            using (IProject project = global::S7Classic.Project.OpenProject(Sample))
            {
                IStation station = Assert.Single(project.Stations);
                // The CPU module comes first and is the only one with an offline program; the
                // input module's is null.
                Assert.Equal(new[] { "CPU 315-2 DP:True", "DI16xDC24V:False" }, station.Modules.Select(m => m.Name + ":" + m.IsCpu));
                IOfflineProgram program = station.Modules[0].OfflineProgram;
                Assert.Null(station.Modules[1].OfflineProgram);

                Assert.Equal(new[] { "Motor_On|I 0.0|BOOL|Motor switched on", "Counter|MW 10|INT|Pieces counted",
                    "Tank|DB 10|DB 10|Tank data", "Valve|FB 1|FB 1|Valve control", "Valve_1|DB 11|FB 1|Valve 1 instance" },
                    program.SymbolTable.Symbols.Select(s => string.Join("|", s.Name, s.Address, s.DataType, s.Comment)));
                // Symbols[3] is Valve, whose data type text is "FB 1"; its Id must be DATATYPE.FB.
                Assert.Equal(DATATYPE.FB, program.SymbolTable.Symbols[3].DataType.Id);

                IBlockDB[] dbs = program.ProgramFolder.DBs;
                Assert.Equal(new[] { "DB10 (Tank) 0x00116103:0x0000000A", "DB11 (Valve_1) 0x00116103:0x0000000B" },
                    dbs.Select(db => string.Format("{0} ({1}) {2}", db.Name, db.Symbol, db.UniqueId)));
                // REAL initial values are expected in the current culture's "e" format, so the
                // expected text is built the same way instead of being written as a literal.
                string real15 = 1.5m.ToString("e"), real0 = 0m.ToString("e");
                Assert.Equal(new[] {
                    "Run|STATIC|BOOL|DB10.DBX 0.0|TRUE|tank in operation",
                    "Level|STATIC|INT|DB10.DBW 2|-5|level in cm",
                    "Setpoint|STATIC|REAL|DB10.DBD 4|" + real15 + "|",
                    "Label|STATIC|STRING[20]|DB10.DBX 8.0|'Tank 1'|",
                    "Mask|STATIC|WORD|DB10.DBW 30|W#16#FF00|",
                    "Filled|STATIC|DATE|DB10.DBW 32|D#2024-3-1|",
                    "Values|STATIC|ARRAY[1..5] OF INT|DB10.DBW 34|7|",
                    "Pump|STATIC|STRUCT|DB10.DBB 44||feed pump",
                    "Pump.On|STATIC|BOOL|DB10.DBX 44.0|FALSE|",
                    "Pump.Current|STATIC|REAL|DB10.DBD 46|" + real0 + "|",
                    "Motor|STATIC|UDT5|DB10.DBB 50||",
                    "Motor.Speed|STATIC|INT|DB10.DBW 50|1500|rpm",
                    "Motor.Fault|STATIC|BOOL|DB10.DBX 52.0|FALSE|" }, Rows(dbs[0].Variables));
                // Variables[6] is Values; ARRAY[1..5] gives one dimension with Begin 1 and End 5,
                // flattened to {1, 5}.
                Assert.Equal(new[] { 1, 5 }, dbs[0].Variables[6].DataType.Dimensions.SelectMany(d => new int[] { d.Begin, d.End }));

                // The instance DB holds the FB's IN, OUT and STAT variables (not its TEMP), at its own addresses.
                Assert.Equal(new[] {
                    "Open|INPUT|BOOL|DB11.DBX 0.0|FALSE|open command",
                    "Opened|OUTPUT|BOOL|DB11.DBX 2.0|FALSE|",
                    "Cycles|STATIC|DINT|DB11.DBD 4|L#0|" }, Rows(dbs[1].Variables));
            }
        }

        [Fact]
        public void InitialValue_ShowsHexDigitsLargeRealsAndS5TimeDurations()
        {
            // Fixed name in the temp folder; the finally block deletes it even when the assertion
            // fails.
            string path = Path.Combine(Path.GetTempPath(), "S7ClassicInitialValues.s7p");
            // One CPU module with one DB of five variables, so the test covers hex notation kept
            // as written, a large REAL and two S5TIME durations.
            File.WriteAllText(path, "<Project Name=\"P\"><Station Name=\"S\"><Module Name=\"CPU\" Cpu=\"true\"><Program Name=\"P\"><Blocks><DB Number=\"1\">"
                + "<Var Name=\"B\" Type=\"BYTE\" Initial=\"B#16#FF\"/><Var Name=\"D\" Type=\"DWORD\" Initial=\"DW#16#DEADBEEF\"/>"
                + "<Var Name=\"R\" Type=\"REAL\" Initial=\"1.0e30\"/><Var Name=\"T\" Type=\"S5TIME\" Initial=\"S5T#1500ms\"/>"
                + "<Var Name=\"L\" Type=\"S5TIME\" Initial=\"S5T#20000ms\"/></DB></Blocks></Program></Module></Station></Project>");
            try
            {
                using (IProject project = global::S7Classic.Project.OpenProject(path))
                    Assert.Equal(new[] { "B#16#FF", "DW#16#DEADBEEF", 1e30f.ToString("e"), "S5T#1500ms", "S5T#20000ms" },
                        project.Stations[0].Modules[0].OfflineProgram.ProgramFolder.DBs[0].Variables.Select(v => v.InitialValue));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RelationArray_DisposeReleasesTheHandle()
        {
            S7RelationArray array = new S7RelationArray();
            array.Dispose();
            // A second Dispose must not throw.
            array.Dispose();
            // After Dispose the handle reads back as 0.
            Assert.Equal(0, array.op_Implicit());
        }

        [Fact]
        public void OpenProject_MissingFile_GivesNull()
        {
            // A missing file yields null instead of an exception.
            Assert.Null(global::S7Classic.Project.OpenProject(Path.Combine(Dir, "missing.s7p")));
        }

        [Fact]
        public void Dispose_ReleasesEveryObjectOfTheProject()
        {
            // Not in a using block, because the test disposes the project itself and then uses a
            // module taken from it beforehand.
            IProject project = global::S7Classic.Project.OpenProject(Sample);
            IModule cpu = project.Stations[0].Modules[0];
            project.Dispose();
            // Disposing the project reaches its child objects, so reading a module's Name
            // afterwards throws ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => cpu.Name);
        }
    }
}
