/*
 * Hosts a SIMATIC STEP 7 configuration as a converter plugin page. The constructor builds an
 * overview list, the structure tab (SimaticFrm) and an options panel. The ITCPlugin overrides move
 * data between that UI and one SimaticSettings object. Open loads the settings, fills the option
 * controls and hands the settings to SimaticFrm. Save and Convert return false while no settings
 * are loaded; otherwise they call SimaticFrm.Save first, then write the options to the file or
 * pass everything to SimaticProgressDlg. Option edits set IsModified, which Open and Save clear
 * once they succeed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Extension.Windows.Forms;
using Language;
using S7Classic;
using TagConverterDll;
using TagConverterDll.Interfaces;

using Resource = TagConverterPlugin.Resources.Resource;

namespace TagConverterPlugin
{
    /// <summary>
    /// The page the main window hosts for a SIMATIC STEP 7 configuration: the CPU overview and the
    /// project structure (SimaticFrm) on two tabs, the filter, the output file and the conversion
    /// options. The selection and the options are kept in the .cov (SimaticSettings).
    /// </summary>
    public class SimaticTabPage : ITCPlugin, ILogTarget
    {
        TabControlConverterPlugin tabControl;
        ListViewEx overviewListView;
        SimaticFrm simaticFrm;
        TextBox filterTextBox;
        TextBox outputTextBox;
        ComboBox languageComboBox;
        CheckBox keepCommentsCheckBox;
        CheckBox includeStationCheckBox;
        /// <summary>
        /// The identifier overload of Log takes its texts from this service, which the constructor
        /// fills from SimaticS7.lang before building any control.
        /// </summary>
        LanguageService myLanguageService = new LanguageService("SimaticTabPage");

        public SimaticTabPage()
        {
            myLanguageService.ReadInLanguages("\\Plugins\\SimaticS7.lang", ';', myLanguageService.ActualLanguageString,
                "English (United States);Deutsch (Deutschland);Español (España);Italiano (Italia);Français (France);简体中文 (中国)");

            // Overview page: one row per CPU, its check image the state of its module node. The
            // checks are changed on the structure page only.
            overviewListView = new ListViewEx();
            overviewListView.Name = "overviewListView";
            overviewListView.Dock = DockStyle.Fill;
            overviewListView.View = View.Details;
            overviewListView.FullRowSelect = true;
            overviewListView.Columns.Add("CPU", 400);
            // A check click is undone by handing back the old state, so the check images only show
            // what UpdateCpuView sets.
            overviewListView.OnCheckStateChanging += (sender, e) => e.NewState = e.OldState;

            simaticFrm = new SimaticFrm();
            simaticFrm.Dock = DockStyle.Fill;
            simaticFrm.SetParent(this);

            tabControl = new TabControlConverterPlugin();
            tabControl.Dock = DockStyle.Fill;
            TabPage overviewPage = new TabPage("Overview");
            overviewPage.Controls.Add(overviewListView);
            TabPage structurePage = new TabPage("Structure");
            structurePage.Controls.Add(simaticFrm);
            tabControl.TabPages.Add(overviewPage);
            tabControl.TabPages.Add(structurePage);
            // The structure tab is shown first; the overview only mirrors its check states.
            tabControl.SelectedTab = structurePage;

            Panel optionsPanel = new Panel();
            optionsPanel.Dock = DockStyle.Top;
            // 92 pixels hold the three rows placed at y 6, 34 and 62, each at most 24 pixels high.
            optionsPanel.Height = 92;

            filterTextBox = AddTextBox(optionsPanel, "filterTextBox", "Filter:", 6, 250);
            // Enter in the filter box does the same as the Filter button. The filter text is
            // neither saved nor hooked to the modified handler.
            filterTextBox.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Enter) simaticFrm.FilterTags(filterTextBox.Text); };
            AddButton(optionsPanel, 376, 5, Resource.ICON_PE_FILTER, "Filter", (sender, e) => simaticFrm.FilterTags(filterTextBox.Text));
            // Reset also empties the box, so a later Enter or Filter click does not bring the old
            // filter back.
            AddButton(optionsPanel, 404, 5, Resource.ICON_PE_FILTER_RESET, "Reset filter", (sender, e) => { filterTextBox.Text = string.Empty; simaticFrm.ResetFilterTags(); });

            outputTextBox = AddTextBox(optionsPanel, "outputTextBox", "Output file:", 34, 400);
            // AddTextBox places the output box at x 120 with width 400, so it ends at x 520 and
            // the browse button sits just to its right at 526.
            AddButton(optionsPanel, 526, 33, null, "...", (sender, e) => BrowseOutputFile());

            optionsPanel.Controls.Add(new Label { Text = "Comment language:", Location = new Point(6, 65), AutoSize = true });
            languageComboBox = new ComboBox { Name = "languageComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(120, 62), Width = 160 };
            foreach (ILanguage language in GetLanguages())
            {
                languageComboBox.Items.Add(language);
                // en-US is the default. If no language has that code, nothing is selected, and
                // Open may later pick the stored one.
                if (language.Code == "en-US")
                    languageComboBox.SelectedItem = language;
            }
            optionsPanel.Controls.Add(languageComboBox);
            keepCommentsCheckBox = new CheckBox { Name = "keepCommentsCheckBox", Text = "Keep comments", Checked = true, Location = new Point(300, 62), AutoSize = true };
            optionsPanel.Controls.Add(keepCommentsCheckBox);
            includeStationCheckBox = new CheckBox { Name = "includeStationCheckBox", Text = "Include station name", Location = new Point(420, 62), AutoSize = true };
            optionsPanel.Controls.Add(includeStationCheckBox);
            // A changed option marks the page modified, so the main window asks to save it.
            EventHandler modified = (sender, e) => IsModified = true;
            outputTextBox.TextChanged += modified;
            keepCommentsCheckBox.CheckedChanged += modified;
            includeStationCheckBox.CheckedChanged += modified;
            languageComboBox.SelectedIndexChanged += modified;

            // The Fill control is added before the Top panel because docking lays out later-added
            // controls first. The panel therefore takes its 92 pixels at the top and the tabs fill
            // the rest; in the other order the tabs would lie under the panel.
            Controls.Add(tabControl);
            Controls.Add(optionsPanel);
            Size = new Size(800, 600);
        }

        static TextBox AddTextBox(Panel panel, string name, string label, int y, int width)
        {
            // The label sits 3 pixels lower than its box so the texts line up. Every box starts at
            // x 120; for example, the filter box (y 6, width 250) spans x 120 to 370, leaving x
            // 376 for the first button.
            panel.Controls.Add(new Label { Text = label, Location = new Point(6, y + 3), AutoSize = true });
            TextBox textBox = new TextBox { Name = name, Location = new Point(120, y), Width = width };
            panel.Controls.Add(textBox);
            return textBox;
        }

        static void AddButton(Panel panel, int x, int y, Image image, string text, EventHandler click)
        {
            // Image buttons are 24 by 24 and show their text only as a tooltip. Text-only buttons
            // are 30 wide and show the text, as the "..." browse button does.
            Button button = new Button { Location = new Point(x, y), Size = new Size(image == null ? 30 : 24, 24) };
            if (image != null)
                new ToolTip().SetToolTip(button, text);
            else
                button.Text = text;
            button.Image = image;
            button.Click += click;
            panel.Controls.Add(button);
        }

        /// <summary>
        /// The comment languages: every class of this assembly marked [Language].
        /// </summary>
        static List<ILanguage> GetLanguages()
        {
            List<ILanguage> languages = new List<ILanguage>();
            foreach (Type type in typeof(SimaticTabPage).Assembly.GetTypes())
            {
                // IsDefined with inherit false counts only a [Language] declared on the class
                // itself. CreateInstance(type, true) also accepts a non-public parameterless
                // constructor. The list keeps the order of GetTypes, and the combo box shows the
                // languages in that order.
                if (!type.IsAbstract && typeof(ILanguage).IsAssignableFrom(type) && type.IsDefined(typeof(TagConverterPlugin.Language), false))
                    languages.Add((ILanguage)Activator.CreateInstance(type, true));
            }
            return languages;
        }

        /// <summary>
        /// Open creates this; while it is null, Save and Convert return false at once.
        /// </summary>
        SimaticSettings Settings { get; set; }

        /// <summary>
        /// Output file name; the project's folder and name with .xlsx until one is chosen.
        /// </summary>
        public string OutputFile
        {
            // The text box is the only store, so setting the property raises TextChanged and marks
            // the page modified.
            get { return outputTextBox.Text; }
            set { outputTextBox.Text = value; }
        }

        void BrowseOutputFile()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Excel workbook (*.xlsx)|*.xlsx|XML file (*.xml)|*.xml";
                dialog.OverwritePrompt = false;
                // The dialog starts from the current name, for example the .xlsx that Open derives
                // from the project path. No overwrite question is asked, and Cancel leaves
                // OutputFile unchanged.
                dialog.FileName = OutputFile;
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                    OutputFile = dialog.FileName;
            }
        }

        /// <summary>
        /// Fills the overview with one row per CPU ("Station [Module]") and its check state.
        /// </summary>
        internal void UpdateCpuView(IProject project, Node projectNode)
        {
            // BeginUpdate and EndUpdate keep the list from redrawing while all rows are rebuilt.
            overviewListView.BeginUpdate();
            overviewListView.Items.Clear();
            foreach (IStation station in project.Stations)
            {
                // Nodes are found by the API objects' UniqueId. If there is no project node or no
                // matching station node, every CPU row of that station gets state 0.
                Node stationNode = projectNode == null ? null : projectNode.Nodes.Lookup(station.UniqueId);
                foreach (IModule module in station.Modules)
                {
                    if (!module.IsCpu)
                        continue;
                    // A module node that is missing or is not a CheckNode also gives state 0. For
                    // example, station S1 with CPU module CPU1 becomes the row "S1 [CPU1]", with
                    // the node's State as its image index.
                    CheckNode moduleNode = stationNode == null ? null : stationNode.Nodes.Lookup(module.UniqueId) as CheckNode;
                    ListViewItemEx item = new ListViewItemEx();
                    item.Text = string.Format("{0} [{1}]", station.Name, module.Name);
                    item.StateImageIndex = moduleNode == null ? 0 : moduleNode.State;
                    overviewListView.Items.Add(item);
                }
            }
            overviewListView.EndUpdate();
        }

        /// <summary>
        /// Loads the selection and the options of the .cov and shows the project.
        /// </summary>
        public override bool Open(string fileName)
        {
            Settings = new SimaticSettings();
            if (!Settings.Load(fileName))
                return false;
            SimaticSettings.Node options = Settings["Settings"]["Options"];
            OutputFile = options.GetAttribute("OutputFile");
            // With no stored output file, the project path is reused with .xlsx, so Plant.s7p
            // becomes Plant.xlsx. With no source path the box stays empty, and Convert will ask
            // for a file.
            if (OutputFile.Length == 0 && !string.IsNullOrEmpty(TagConverterDll.Application.Instance.Configuration.SourcePath))
                OutputFile = Path.ChangeExtension(TagConverterDll.Application.Instance.Configuration.SourcePath, ".xlsx");
            // Save writes bool.ToString, "True" or "False". KeepComments is therefore on unless
            // the stored text is exactly "False", so a missing attribute keeps it on.
            // IncludeStationName is on only for exactly "True".
            keepCommentsCheckBox.Checked = options.GetAttribute("KeepComments") != bool.FalseString;
            includeStationCheckBox.Checked = options.GetAttribute("IncludeStationName") == bool.TrueString;
            // A stored code that matches no listed language leaves the current selection
            // unchanged.
            foreach (ILanguage language in languageComboBox.Items)
            {
                if (language.Code == options.GetAttribute("Language"))
                    languageComboBox.SelectedItem = language;
            }

            // The structure page is reset and given a new NodeManager and these settings before
            // SimaticDlg_Load is called.
            simaticFrm.ClearListAndTreeViewSettings();
            simaticFrm.NodeManager = new NodeManager();
            simaticFrm.Settings = Settings;
            simaticFrm.SimaticDlg_Load();
            IsModified = false;
            return true;
        }

        /// <summary>
        /// Writes the check states and the options into the .cov.
        /// </summary>
        public override bool Save(string fileName)
        {
            if (Settings == null)
                return false;
            // simaticFrm.Save runs before the options are set and before Settings.Save, so the
            // file gets the structure page's state along with the options.
            simaticFrm.Save();
            SimaticSettings.Node options = Settings["Settings"]["Options"];
            options.SetAttribute("OutputFile", OutputFile);
            options.SetAttribute("KeepComments", keepCommentsCheckBox.Checked.ToString());
            options.SetAttribute("IncludeStationName", includeStationCheckBox.Checked.ToString());
            // The language is stored as its code, or as an empty string when nothing is selected;
            // Open then keeps the current choice.
            options.SetAttribute("Language", languageComboBox.SelectedItem == null ? string.Empty : ((ILanguage)languageComboBox.SelectedItem).Code);
            // If the write fails, IsModified stays set and the page still counts as unsaved.
            if (!Settings.Save(fileName))
                return false;
            IsModified = false;
            return true;
        }

        /// <summary>
        /// Converts the current selection into the output file through the progress dialog.
        /// </summary>
        public override bool Convert()
        {
            if (Settings == null)
                return false;
            // With no output file the save dialog is offered. If it is cancelled the name is still
            // empty and nothing is converted.
            if (OutputFile.Length == 0)
                BrowseOutputFile();
            if (OutputFile.Length == 0)
                return false;
            // As in Save, the structure page stores its state into Settings first, but the .cov
            // itself is not written here.
            simaticFrm.Save();
            using (SimaticProgressDlg dialog = new SimaticProgressDlg(this))
            {
                dialog.OutputFile = OutputFile;
                dialog.ProjectFile = TagConverterDll.Application.Instance.Configuration.SourcePath;
                dialog.Settings = Settings;
                // The language is null when nothing is selected. Convert returns true once the
                // dialog closes, whatever happened inside it.
                dialog.Language = languageComboBox.SelectedItem as ILanguage;
                dialog.IncludeStationName = includeStationCheckBox.Checked;
                dialog.KeepComments = keepCommentsCheckBox.Checked;
                dialog.ShowDialog(FindForm());
            }
            return true;
        }

        #region ILogTarget

        /// <summary>
        /// Level is a MessageStateEnum value (0 information, 1 success, 2 warning, 3 error).
        /// </summary>
        public void Log(string Message, int Level)
        {
            // The message always goes to the application log. The status text is set only when the
            // page sits on a form that implements IMainFormComm.
            TagConverterDll.Application.Instance.MessageLog.Log((MessageStateEnum)Level, Message);
            IMainFormComm mainForm = FindForm() as IMainFormComm;
            if (mainForm != null)
                mainForm.StatusText = Message;
        }

        public void Log(string MessageIdentifier, string Params, int Level)
        {
            // Params is appended to the looked-up text with no separator, so the text itself must
            // end with any space or colon it needs.
            Log(myLanguageService.GetLanguageStringByIdentifier(MessageIdentifier) + Params, Level);
        }

        #endregion
    }
}
