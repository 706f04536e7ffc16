/*
 * Each test gets a fresh temp folder holding a copy of Cell.L5X and a .cov made by
 * Configuration.New and Save. Dispose closes the forms, clears the shared Application
 * configuration and deletes the folder. The helpers drive the page only through its controls: they
 * find the tree and list by name, pick a table node, select rows and click the list's context
 * menu. CheckAndSave is the common setup for both tests. Every OpenPage then starts from the saved
 * file, so the asserts see only what Save persisted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Control = System.Windows.Forms.Control;
using TagConverterDll;
using TagConverterDll.Interfaces;
using Xunit;

namespace TagConverter.Tests.ABPlugin
{
    /// <summary>
    /// The Allen-Bradley plug-in as the main window drives it, reached through the program's
    /// plug-in loader: its page opens a .cov on an L5X export, tags checked in the list are kept by
    /// Save and Open, and Convert writes the checked tags through the progress dialog.
    /// </summary>
    public class AllenBradleyTabPageTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance its own folder; xUnit builds a new instance for every
        /// test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "abplugin-" + Guid.NewGuid().ToString("N"));
        private readonly string cov;
        private readonly List<Form> forms = new List<Form>();

        public AllenBradleyTabPageTests()
        {
            Directory.CreateDirectory(dir);
            string source = Path.Combine(dir, "Cell.L5X");
            // Searches testdata recursively and takes the first match; the copy keeps the
            // configuration's source inside the temp folder.
            File.Copy(Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata"), "Cell.L5X", SearchOption.AllDirectories)[0], source);
            // Single fails unless exactly one loaded plugin comes from that assembly.
            IPluginInfo plugin = TagConverterDll.Application.Instance.Plugins.PluginInfos.Single(p => p.GetType().Assembly.GetName().Name == "AllenBradleyConverterPlugin");
            ConfigurationInfo info = new ConfigurationInfo { Name = "Cell", FileName = "Cell.cov", FilePath = dir, SourcePath = source, PluginInfo = plugin, ConverterInfo = plugin.ConverterInfos[0] };
            Configuration config = new Configuration();
            // Both calls must succeed; the file lands at FilePath plus FileName, which is the path
            // stored in cov.
            Assert.True(config.New(info) && config.Save());
            cov = Path.Combine(dir, "Cell.cov");
        }

        public void Dispose()
        {
            forms.ForEach(f => f.Dispose());
            // Application.Instance is shared, and OpenPage sets this property, so it is cleared to
            // keep tests apart.
            TagConverterDll.Application.Instance.Configuration = null;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Opens the .cov as the window does and hosts the converter's page in a shown form.
        /// </summary>
        private ITCPlugin OpenPage()
        {
            // A new Configuration per call means a second OpenPage sees only the saved .cov, not
            // an earlier page's state.
            Configuration config = new Configuration();
            Assert.True(config.Open(cov));
            TagConverterDll.Application.Instance.Configuration = config;
            ITCPlugin page = config.Converter.TabPage;
            Form form = new Form { Width = 1000, Height = 700 };
            // Kept so Dispose can dispose the form and the page it hosts.
            forms.Add(form);
            form.Controls.Add(page);
            form.Show();
            Assert.True(page.Open(cov));
            return page;
        }

        private static ListView ShowTable(Control page, string table)
        {
            // Find searches child controls recursively by Name; Single requires exactly one match.
            TreeView tree = (TreeView)page.Controls.Find("treeView", true).Single();
            tree.ExpandAll();
            // Flatten walks the nested nodes to find the table. The list returned below is
            // expected to show that table once the node is selected.
            tree.SelectedNode = Flatten(tree.Nodes).Single(n => n.Text == table);
            return (ListView)page.Controls.Find("listView", true).Single();
        }

        private static IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        /// <summary>
        /// Selects the rows and uses the list's "Check All Selected" menu.
        /// </summary>
        private static void Check(ListView list, params string[] rows)
        {
            foreach (ListViewItem item in list.Items)
                item.Selected = rows.Contains(item.Text.Trim());
            // The first context-menu item is clicked in code and acts on the current selection.
            list.ContextMenuStrip.Items[0].PerformClick();
        }

        private static string[] Checked(ListView list)
        {
            // State image 1 is read as checked.
            return list.Items.Cast<ListViewItem>().Where(i => i.StateImageIndex == 1).Select(i => i.Text.Trim()).ToArray();
        }

        /// <summary>
        /// Checks a tag, a structure member, an unsupported tag and a general task's table, saves.
        /// </summary>
        private void CheckAndSave()
        {
            ITCPlugin page = OpenPage();
            // "Total" is the unsupported tag; the convert test expects it in the separate
            // workbook.
            Check(ShowTable(page, "Controller Tags"), "StartPB", "Pump.Speed", "Total");
            Check(ShowTable(page, "Dosing"), "Dose");
            Assert.True(page.Save(cov));
        }

        [Fact]
        public void SaveAndOpenKeepTheCheckedTags()
        {
            CheckAndSave();

            ITCPlugin page = OpenPage();
            // The expected order is the list's row order, not the order in which the tags were
            // checked.
            Assert.Equal(new[] { "StartPB", "Total", "Pump.Speed" }, Checked(ShowTable(page, "Controller Tags")));
            Assert.Equal(new[] { "Dose" }, Checked(ShowTable(page, "Dosing")));
            Assert.Empty(Checked(ShowTable(page, "MainProgram")));
        }

        [Fact]
        public void ConvertWritesTheSavedSelection()
        {
            CheckAndSave();
            List<string> log = new List<string>();
            // The handler is removed in finally because the message log belongs to the shared
            // Application instance.
            MessageLogged logged = (l, e) => log.Add(e.Message.Text);
            TagConverterDll.Application.Instance.MessageLog.OnMessageLogged += logged;
            try
            {
                Assert.True(OpenPage().Convert());
            }
            finally
            {
                TagConverterDll.Application.Instance.MessageLog.OnMessageLogged -= logged;
            }

            // The output workbook is named after the configuration Cell and holds the supported
            // checked tags from both tables.
            Assert.Equal(new[] { "StartPB", "Pump.Speed", "Dose" }, Names(Path.Combine(dir, "Cell.xlsx")));
            Assert.Equal(new[] { "Total" }, Names(Path.Combine(dir, "UnSupportedDataTypes.xlsx")));
            // 3 = StartPB, Pump.Speed and Dose; 1 = Total.
            Assert.Contains("Converted tags: 3", log);
            Assert.Contains("Unsupported tags: 1", log);
        }

        /// <summary>
        /// The tag names (first column) of the Hmi Tags sheet, without the header row.
        /// </summary>
        private static string[] Names(string xlsx)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(xlsx, false))
            {
                WorkbookPart book = doc.WorkbookPart;
                Sheet sheet = book.Workbook.Descendants<Sheet>().Single(s => s.Name == "Hmi Tags");
                SharedStringTablePart strings = book.SharedStringTablePart;
                // Skip(1) drops the header. A shared-string cell holds an index into the shared
                // string table, so its text is looked up there; other cells use their own text.
                return ((WorksheetPart)book.GetPartById(sheet.Id)).Worksheet.Descendants<Row>().Skip(1)
                    .Select(r => r.Elements<Cell>().First())
                    .Select(c => c.DataType != null && c.DataType.Value == CellValues.SharedString
                        ? strings.SharedStringTable.ElementAt(int.Parse(c.CellValue.Text)).InnerText : c.InnerText)
                    .ToArray();
            }
        }
    }
}
