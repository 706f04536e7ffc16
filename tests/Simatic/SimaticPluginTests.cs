/*
 * Tests the SIMATIC STEP 7 plug-in end to end on a private copy of the sample project. The
 * constructor copies sample.s7p into a fresh temp folder, and Dispose clears the application's
 * shared configuration and deletes that folder. Command-line tests start TagConverter.exe as a
 * child of the current host process and read its standard output. Output files are read back
 * either as XML Tag elements or as the Hmi Tags sheet of a workbook. Window tests show
 * frmMainForm, call its private methods by reflection, and click tree check boxes with synthesized
 * mouse events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using S7Classic;
using TagConverterDll;
using TagConverterDll.Interfaces;
using Xunit;

namespace TagConverter.Tests.Simatic
{
    /// <summary>
    /// The SIMATIC STEP 7 plug-in on the sample project of the STEP 7 stand-in: the command line
    /// run as a process, a saved selection, and the window's New, check, Save, Convert and Open.
    /// </summary>
    public class SimaticPluginTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "simatic-" + Guid.NewGuid().ToString("N"));
        private readonly string project;

        /// <summary>
        /// The leaves of DB10 in output order; the Pump struct and the Motor UDT appear only
        /// through their members.
        /// </summary>
        private static readonly string[] Tank = { "Tank.Run", "Tank.Level", "Tank.Setpoint", "Tank.Label", "Tank.Mask", "Tank.Filled",
            "Tank.Values", "Tank.Pump.On", "Tank.Pump.Current", "Tank.Motor.Speed", "Tank.Motor.Fault" };
        /// <summary>
        /// 11 DB10 leaves, 3 DB11 variables and 3 symbols make 17, the count the command line
        /// reports. The FB symbol Valve and the instance-DB symbol Valve_1 do not appear as tags of
        /// their own.
        /// </summary>
        private static readonly string[] AllTags = Tank.Concat(new[] { "Valve_1.Open", "Valve_1.Opened", "Valve_1.Cycles", "Motor_On", "Counter", "Tank" }).ToArray();

        public SimaticPluginTests()
        {
            Directory.CreateDirectory(dir);
            project = Path.Combine(dir, "sample.s7p");
            File.Copy(Path.Combine(Bin, "..", "stubs", "S7Api", "sample.s7p"), project);
        }

        public void Dispose()
        {
            // Configuration lives on the shared application instance; resetting it keeps tests
            // from seeing each other's configuration.
            TagConverterDll.Application.Instance.Configuration = null;
            Directory.Delete(dir, true);
        }

        private static string Run(string args)
        {
            // Runs the host executable with TagConverter.exe as its first argument and fixed
            // options in front of each test's arguments. Standard input is redirected but never
            // written to.
            ProcessStartInfo info = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + Path.Combine(Bin, "TagConverter.exe") + "\" -q -f S7 " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true, WorkingDirectory = Bin };
            using (Process process = Process.Start(info))
            {
                // Output is read to the end before waiting, so the child cannot block on a full
                // pipe. The wait then allows at most 60 seconds.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        /// <summary>
        /// The tag names of an output file: the first column of the Hmi Tags sheet, or the name elements.
        /// </summary>
        private static string[] Names(string file)
        {
            // Any file not ending in .xml is opened as a spreadsheet.
            if (file.EndsWith(".xml"))
                return XDocument.Load(file).Root.Elements("Tag").Select(t => (string)t.Element("name")).ToArray();
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(file, false))
            {
                Sheet sheet = doc.WorkbookPart.Workbook.Descendants<Sheet>().Single(s => s.Name == "Hmi Tags");
                // Skip(1) drops the header row, and each remaining row yields the text of its
                // first cell.
                return ((WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id)).Worksheet.Descendants<Row>().Skip(1)
                    .Select(r => r.Elements<Cell>().First().InnerText).ToArray();
            }
        }

        [Theory]
        [InlineData("out.xml")]
        [InlineData("out.xlsx")]
        public void CommandLineConvertsEveryTagOfTheProject(string output)
        {
            string file = Path.Combine(dir, output);
            // The file must hold every tag of AllTags in the same order.
            Assert.Contains("Converted tags: 17", Run("-p \"" + project + "\" -o \"" + file + "\""));
            Assert.Equal(AllTags, Names(file));
        }

        [Theory]
        [InlineData("out.txt", "Invalid Output File Extension")]
        [InlineData("missing/out.xml", "missing is invalid output directory")]
        public void CommandLineRejectsTheOutputFile(string output, string error)
        {
            Assert.Contains(error, Run("-p \"" + project + "\" -o \"" + Path.Combine(dir, output) + "\""));
            // No out.* file may exist anywhere under the folder, including the missing subfolder.
            Assert.Empty(Directory.GetFiles(dir, "out.*", SearchOption.AllDirectories));
        }

        /// <summary>
        /// A .cov holding a checked variable, a checked member of a mixed struct and a checked symbol,
        /// opened on the command line, converts just those, and the .cov stays.
        /// </summary>
        [Fact]
        public void SavedSelectionConvertsOnlyItsTags()
        {
            // Finds the plug-in by its converter's name, so the test does not depend on plug-in
            // order.
            IPluginInfo plugin = TagConverterDll.Application.Instance.Plugins.PluginInfos.Single(p => p.ConverterInfos.Any(c => c.Name == "SIMATIC STEP 7"));
            string cov = Path.Combine(dir, "sel.cov");
            Configuration configuration = new Configuration();
            // New and Save write sel.cov, which is then loaded again so a Configuration element
            // can be appended to its root.
            Assert.True(configuration.New(new ConfigurationInfo { Name = "sel", FileName = "sel.cov", FilePath = dir, SourcePath = project, PluginInfo = plugin, ConverterInfo = plugin.ConverterInfos[0] }));
            Assert.True(configuration.Save());

            XElement selection;
            using (IProject p = global::S7Classic.Project.OpenProject(project))
            {
                IStation station = p.Stations[0];
                IOfflineProgram program = station.Modules[0].OfflineProgram;
                IBlockDB db = program.ProgramFolder.DBs[0];
                // The selection mirrors the project hierarchy by UniqueId. State 1 marks a checked
                // node and 2 a node with only some descendants checked, matching the tree states
                // read back in the window test. Variables[1] is Level, Variables[7] is Pump with
                // Pump.On as its first member, and Symbols[1] is Counter.
                selection = new XElement("Project", new XAttribute("Id", p.UniqueId), new XElement("Station", new XAttribute("Id", station.UniqueId),
                    Node("Module", station.Modules[0].UniqueId, 2,
                        Node("ProgramFolder", program.ProgramFolder.UniqueId, 2, Node("BlockDB", db.UniqueId, 2,
                            Node("Variable", db.Variables[1].UniqueId, 1),
                            Node("Variable", db.Variables[7].UniqueId, 2, Node("Variable", db.Variables[7].Variables[0].UniqueId, 1)))),
                        Node("SymbolTable", program.SymbolTable.UniqueId, 2, Node("Symbol", program.SymbolTable.Symbols[1].UniqueId, 1)))));
            }
            XDocument document = XDocument.Load(cov);
            document.Root.Add(new XElement("Configuration", selection));
            document.Save(cov);

            string file = Path.Combine(dir, "sel.xml");
            Run("-c \"" + cov + "\" -p \"" + project + "\" -o \"" + file + "\"");
            // Only the three checked leaves are converted; Pump.Current, under the same partly
            // checked Pump, is left out.
            Assert.Equal(new[] { "Tank.Level", "Tank.Pump.On", "Counter" }, Names(file));
            // The run must not delete the configuration file it was given.
            Assert.True(File.Exists(cov));
        }

        /// <summary>
        /// The settings' indexer creates a name it does not find; beside an existing root it goes under the root.
        /// </summary>
        [Fact]
        public void SettingsCreateAMissingNodeUnderTheRoot()
        {
            // The Allen-Bradley plug-in links the same class, hence reflection on the SIMATIC assembly.
            object settings = Activator.CreateInstance(typeof(global::TagConverterPlugin.SimaticTabPage).Assembly.GetType("TagConverterPlugin.SimaticSettings"));
            // Reads the settings' "Item" indexer and then the XmlNode property of the node it
            // returns.
            Func<string, System.Xml.XmlNode> lookup = name =>
            {
                object node = settings.GetType().GetProperty("Item").GetValue(settings, new object[] { name });
                return (System.Xml.XmlNode)node.GetType().GetProperty("XmlNode").GetValue(node);
            };
            System.Xml.XmlNode root = lookup("Settings");
            // Options does not exist yet, so this lookup creates it; the next line shows it is
            // created under the root.
            System.Xml.XmlNode options = lookup("Options");
            Assert.Same(root, options.ParentNode);
            // A second lookup returns the same node instead of adding a duplicate.
            Assert.Same(options, lookup("Options"));
            Assert.Same(root, lookup("Settings"));
        }

        private static XElement Node(string name, string id, int state, params XElement[] children)
        {
            return new XElement(name, new XAttribute("Id", id), new XAttribute("State", state), children);
        }

        private static IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            // Pre-order: each node comes before its subtree, which gives the order the tree shows
            // when fully expanded.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        private static object Call(Form form, string method, params object[] args)
        {
            // Invokes a non-public instance method; an exception inside it reaches the test
            // wrapped in TargetInvocationException.
            return form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        }

        private static TreeNode Show(Form form, string node)
        {
            TreeView tree = (TreeView)form.Controls.Find("treeView", true).Single();
            // Expanding everything makes nested nodes visible, so Flatten finds them and their
            // Bounds are real.
            tree.ExpandAll();
            // Matching is by prefix, and Single needs the prefix to be unique, which is why tests
            // pass "DB10" rather than "DB1".
            tree.SelectedNode = Flatten(tree.Nodes).Single(n => n.Text.StartsWith(node));
            return tree.SelectedNode;
        }

        /// <summary>
        /// A click on the node's check box (mouse down and up on its state image).
        /// </summary>
        private static void ClickCheckBox(TreeNode node)
        {
            TreeView tree = node.TreeView;
            // Uses the vertical middle of the node's row.
            int y = node.Bounds.Y + node.Bounds.Height / 2;
            // Scans from the left edge to the start of the label for the first x whose hit test
            // lands on the check box. First throws if the node has no state image.
            int x = Enumerable.Range(0, node.Bounds.X).First(i => tree.HitTest(i, y).Location == TreeViewHitTestLocations.StateImage);
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            // Calls the protected Control handlers directly, so the tree's overrides run as they
            // would for a real click without any mouse input.
            foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(System.Windows.Forms.Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { click });
        }

        private static ListView ListOf(Form form)
        {
            return (ListView)form.Controls.Find("listView", true).Single();
        }

        /// <summary>
        /// A project the window cannot open (a missing file) logs why and leaves the page empty.
        /// </summary>
        [Fact]
        public void WindowLogsAProjectItCannotOpen()
        {
            List<string> log = new List<string>();
            // Collects message texts; the handler is removed in finally because the message log is
            // shared by every test.
            MessageLogged logged = (l, e) => log.Add(e.Message.Text);
            using (frmMainForm form = new frmMainForm())
            {
                form.Show();
                ListView converters = (ListView)form.Controls.Find("lvConverters", true).Single();
                KeyValuePair<IPluginInfo, IConverterInfo> selection = (KeyValuePair<IPluginInfo, IConverterInfo>)converters.Items.Cast<ListViewItem>().Single(i => i.Text == "SIMATIC STEP 7").Tag;
                TagConverterDll.Application.Instance.MessageLog.OnMessageLogged += logged;
                try
                {
                    // NewConfiguration still returns true for a missing project; the failure shows
                    // only in the log and in the empty tree.
                    Assert.True((bool)Call(form, "NewConfiguration", selection.Key, selection.Value, Path.Combine(dir, "missing.s7p"), Path.Combine(dir, "missing.cov")));
                }
                finally
                {
                    TagConverterDll.Application.Instance.MessageLog.OnMessageLogged -= logged;
                }
                Assert.Contains(log, m => m.StartsWith("Unable to open the STEP 7 project"));
                Assert.Empty(((TreeView)form.Controls.Find("treeView", true).Single()).Nodes);
                // Closes the configuration before the form is disposed at the end of the using
                // block.
                Call(form, "CloseConfiguration");
            }
        }

        [Fact]
        public void WindowNewCheckSaveConvertAndOpen()
        {
            string cov = Path.Combine(dir, "sample.cov");
            List<string> log = new List<string>();
            MessageLogged logged = (l, e) => log.Add(e.Message.Text);
            // Without the STEP 7 key (stubs/S7Api/setup.sh) the window would stop at the plug-in's message box.
            Assert.NotNull(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Siemens\AUTSW\STEP7", "Version", null));
            using (frmMainForm form = new frmMainForm())
            {
                form.Show();
                ListView converters = (ListView)form.Controls.Find("lvConverters", true).Single();
                ListViewItem simatic = converters.Items.Cast<ListViewItem>().Single(i => i.Text == "SIMATIC STEP 7");
                KeyValuePair<IPluginInfo, IConverterInfo> selection = (KeyValuePair<IPluginInfo, IConverterInfo>)simatic.Tag;
                Assert.True((bool)Call(form, "NewConfiguration", selection.Key, selection.Value, project, cov));

                TreeNode db10 = Show(form, "DB10");
                // Pre-order after expanding: station, Blocks, both DBs, then Symbols.
                Assert.Equal(new[] { "SIMATIC 300(1) [CPU 315-2 DP]", "Blocks", "DB10 (Tank)", "DB11 (Valve_1)", "Symbols" },
                    Flatten(db10.TreeView.Nodes).Select(n => n.Text));
                // Checks DB10 and therefore all its variables.
                ClickCheckBox(db10);
                Show(form, "Symbols");
                ListView list = ListOf(form);
                // Selects just Motor_On and Counter; the first context menu item then acts on that
                // selection, as the converted names below confirm.
                foreach (ListViewItem item in list.Items)
                    item.Selected = item.Text == "Motor_On" || item.Text == "Counter";
                list.ContextMenuStrip.Items[0].PerformClick();
                // The null is wrapped in an array so it arrives as one argument; a bare null would
                // make the params array itself null.
                Assert.True((bool)Call(form, "SaveConfiguration", new object[] { null }));

                TagConverterDll.Application.Instance.MessageLog.OnMessageLogged += logged;
                try
                {
                    form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "&Convert").PerformClick();
                }
                finally
                {
                    TagConverterDll.Application.Instance.MessageLog.OnMessageLogged -= logged;
                }
                // The DB10 leaves come first, then the two chosen symbols; DB11 and the Tank
                // symbol were not checked.
                Assert.Equal(Tank.Concat(new[] { "Motor_On", "Counter" }), Names(Path.Combine(dir, "sample.xlsx")));
                Assert.Contains("Conversion finished successfully.", log);

                Assert.True((bool)Call(form, "OpenConfiguration", cov));
                // In pre-order these are station, Blocks, DB10, DB11 and Symbols after reopening:
                // 1 is checked, 0 unchecked and 2 partly checked. Blocks is partly checked because
                // DB10 is checked and DB11 is not.
                Assert.Equal(new[] { 2, 2, 1, 0, 2 }, Flatten(Show(form, "Symbols").TreeView.Nodes).Select(n => n.StateImageIndex));
                // The symbol list shows Motor_On, Counter and Tank, with only the first two
                // checked.
                Assert.Equal(new[] { 1, 1, 0 }, ListOf(form).Items.Cast<ListViewItem>().Select(i => i.StateImageIndex));

                // A check change marks the configuration modified (the window then asks to save it).
                Assert.False(TagConverterDll.Application.Instance.Configuration.IsModified);
                ClickCheckBox(Show(form, "DB11"));
                Assert.True(TagConverterDll.Application.Instance.Configuration.IsModified);

                // An output that cannot be written (a folder) logs the failure and no finish.
                form.Controls.Find("outputTextBox", true).Single().Text = Directory.CreateDirectory(Path.Combine(dir, "folder.xlsx")).FullName;
                // Earlier messages are cleared so the assertions below see only this run.
                log.Clear();
                TagConverterDll.Application.Instance.MessageLog.OnMessageLogged += logged;
                try
                {
                    form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "&Convert").PerformClick();
                }
                finally
                {
                    TagConverterDll.Application.Instance.MessageLog.OnMessageLogged -= logged;
                }
                Assert.Contains(log, m => m.StartsWith("Conversion failed"));
                Assert.DoesNotContain("Conversion finished successfully.", log);
                // Closes the configuration before the form is disposed; the modified flag set
                // above is still on at this point.
                Call(form, "CloseConfiguration");
            }
        }
    }
}
