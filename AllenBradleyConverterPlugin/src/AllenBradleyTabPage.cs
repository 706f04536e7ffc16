using System;
using System.IO;
using System.Windows.Forms;
using Language;
using TagConverterDll;
using TagConverterDll.Interfaces;
using TagConverterPlugin;

namespace AllenBradleyConverterPlugin
{
    /// <summary>
    /// The converter page of the main window: the tag selection of an L5X export (AllenBradleyFrm),
    /// the filter, and the output options. Its settings are kept in the .cov file.
    /// </summary>
    public class AllenBradleyTabPage : TagConverterDll.ITCPlugin, ILogTarget
    {
        private AllenBradleyFrm frm;
        private AllenBradleySettings settings;
        private TabControlConverterPlugin tabControl;
        private Label lblVersionMismatch;
        private TextBox txtFilter;
        private TextBox txtOutputFile;
        private TextBox txtConnection;
        private CheckBox chkKeepComments;
        private ComboBox cmbCommentLanguage;

        /// <summary>
        /// The texts of the plug-in (Plugins\AllenBradley.lang), e.g. the root node "AB_SIMATIC".
        /// </summary>
        public LanguageService MyLangaugeService { get; private set; }

        public AllenBradleyTabPage()
        {
            MyLangaugeService = new LanguageService("AllenBradleyTabPage");
            MyLangaugeService.ReadInLanguages("\\Plugins\\AllenBradley.lang", ';', MyLangaugeService.ActualLanguageString, "English (United States);Deutsch (Deutschland);Español (España);Italiano (Italia);Français (France);简体中文 (中国)");

            // The form calls back into this page on every check change, so its parent is set first.
            this.frm = new AllenBradleyFrm();
            this.frm.SetParent(this);
            this.frm.Dock = DockStyle.Fill;

            this.lblVersionMismatch = new Label { Dock = DockStyle.Fill, Visible = false, Padding = new Padding(8) };

            TabPage structurePage = new TabPage("Tags");
            structurePage.Controls.Add(this.frm);
            structurePage.Controls.Add(this.lblVersionMismatch);
            this.tabControl = new TabControlConverterPlugin { Dock = DockStyle.Fill };
            this.tabControl.TabPages.Add(structurePage);

            // Filter row.
            this.txtFilter = new TextBox { Width = 200 };
            Button btnFilter = new Button { Text = "Filter", AutoSize = true };
            btnFilter.Click += (s, e) => this.frm.FilterTags(this.txtFilter.Text);
            Button btnReset = new Button { Text = "Reset", AutoSize = true };
            btnReset.Click += (s, e) => { this.txtFilter.Text = string.Empty; this.frm.ResetFilterTags(); };
            FlowLayoutPanel filterPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
            filterPanel.Controls.AddRange(new Control[] { NewLabel("Filter:"), this.txtFilter, btnFilter, btnReset });

            // Output options.
            this.txtOutputFile = new TextBox { Width = 360 };
            this.txtOutputFile.TextChanged += (s, e) => this.IsModified = true;
            Button btnBrowse = new Button { Text = "...", Width = 30 };
            btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.txtConnection = new TextBox { Width = 140, Text = "HMI_Connection_1" };
            this.txtConnection.TextChanged += (s, e) => this.IsModified = true;
            this.chkKeepComments = new CheckBox { Text = "Keep comments", AutoSize = true, Checked = true };
            this.chkKeepComments.CheckedChanged += (s, e) => this.IsModified = true;
            this.cmbCommentLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 80 };
            this.cmbCommentLanguage.Items.AddRange(new object[] { "en-US", "de-DE", "es-ES", "it-IT", "fr-FR", "zh-CN" });
            this.cmbCommentLanguage.SelectedIndex = 0;
            this.cmbCommentLanguage.SelectedIndexChanged += (s, e) => this.IsModified = true;
            FlowLayoutPanel outputPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            outputPanel.Controls.AddRange(new Control[] { NewLabel("Output file (.xlsx):"), this.txtOutputFile, btnBrowse,
                NewLabel("Connection:"), this.txtConnection, this.chkKeepComments, NewLabel("Comment language:"), this.cmbCommentLanguage });

            this.Controls.Add(this.tabControl);
            this.Controls.Add(filterPanel);
            this.Controls.Add(outputPanel);
            this.Dock = DockStyle.Fill;
        }

        private static Label NewLabel(string text)
        {
            return new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left, Padding = new Padding(0, 6, 0, 0) };
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "TIA Portal tag workbook|*.xlsx", FileName = this.txtOutputFile.Text })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.txtOutputFile.Text = dlg.FileName;
                }
            }
        }

        /// <summary>
        /// Called by the form after every check change.
        /// </summary>
        public void validateConvert()
        {
            this.IsModified = true;
        }

        /// <summary>
        /// Shows the text in place of the tree (an export older than version 20).
        /// </summary>
        public void SetFileVersionMismatchText(string text)
        {
            this.lblVersionMismatch.Text = text;
            this.lblVersionMismatch.Visible = true;
            this.frm.Visible = false;
            this.Log(text, 2);
        }

        /// <summary>
        /// Loads the settings of the .cov file and shows the export named in it as a tree.
        /// </summary>
        public override bool Open(string fileName)
        {
            this.settings = new AllenBradleySettings();
            bool loaded = this.settings.Load(fileName);

            var output = this.settings["Settings"]["Output"];
            string outputFile = output.GetAttribute("File");
            if (string.IsNullOrEmpty(outputFile) && TagConverterDll.Application.Instance.Configuration != null)
            {
                outputFile = Path.ChangeExtension(TagConverterDll.Application.Instance.Configuration.SourcePath, ".xlsx");
            }
            this.txtOutputFile.Text = outputFile;
            this.chkKeepComments.Checked = output.GetAttribute("KeepComments", bool.TrueString) == bool.TrueString;
            if (this.cmbCommentLanguage.Items.Contains(output.GetAttribute("CommentLanguage")))
            {
                this.cmbCommentLanguage.SelectedItem = output.GetAttribute("CommentLanguage");
            }
            this.txtConnection.Text = this.settings["Settings"]["Connection"].GetAttribute("Value", this.txtConnection.Text);

            this.lblVersionMismatch.Visible = false;
            this.frm.Visible = true;
            this.frm.Settings = this.settings;
            this.frm.ClearListAndTreeViewSettings();
            this.frm.NodeManager = new NodeManager();
            this.frm.AllenBradleyDlg_Load();
            this.IsModified = false;
            return loaded;
        }

        /// <summary>
        /// Writes the check states and the output options into the .cov file.
        /// </summary>
        public override bool Save(string fileName)
        {
            if (this.settings == null)
            {
                return false;
            }
            this.StoreSettings();
            bool saved = this.settings.Save(fileName);
            if (saved)
            {
                this.IsModified = false;
            }
            return saved;
        }

        private void StoreSettings()
        {
            this.frm.Save();
            var output = this.settings["Settings"]["Output"];
            output.SetAttribute("File", this.txtOutputFile.Text);
            output.SetAttribute("KeepComments", this.chkKeepComments.Checked.ToString());
            output.SetAttribute("CommentLanguage", (string)this.cmbCommentLanguage.SelectedItem);
            this.settings["Settings"]["Connection"].SetAttribute("Value", this.txtConnection.Text);
        }

        /// <summary>
        /// Converts the checked tags to the output workbook through the progress dialog.
        /// </summary>
        public override bool Convert()
        {
            if (this.settings == null || this.frm.Project == null || this.frm.RoottreeNode == null)
            {
                return false;
            }

            // The dialog reads the check states from the settings, so the clicks are stored first.
            this.StoreSettings();
            string outputFile = this.txtOutputFile.Text;
            using (AllenBradleyProgressDlg dlg = new AllenBradleyProgressDlg(this))
            {
                dlg.Project = this.frm.Project;
                dlg.Settings = this.settings;
                dlg.OutputFile = outputFile;
                dlg.KeepComments = this.chkKeepComments.Checked;
                dlg.CommentLanguage = (string)this.cmbCommentLanguage.SelectedItem;
                dlg.EControllerType = this.frm.Project.EControllerType;
                dlg.ShowDialog(this.FindForm());
            }

            // Back from the conversion: the same tree node and rows are selected again.
            this.frm.SetCurrentTreeNode();
            this.frm.SetCurrentListviewNodes();
            return File.Exists(outputFile);
        }

        /// <summary>
        /// Level 0 is information, 1 and 2 are warnings (unsupported tags, name collisions), 3 an error.
        /// The main window's status text shows the message too.
        /// </summary>
        public void Log(string Message, int Level)
        {
            MessageStateEnum state = Level <= 0 ? MessageStateEnum.Information : (Level >= 3 ? MessageStateEnum.Error : MessageStateEnum.Warning);
            TagConverterDll.Application.Instance.MessageLog.Log(state, Message);
            IMainFormComm mainForm = this.FindForm() as IMainFormComm;
            if (mainForm != null)
                mainForm.StatusText = Message;
        }

        public void Log(string MessageIdentifier, string Params, int Level)
        {
            this.Log(this.MyLangaugeService.GetLanguageStringByIdentifier(MessageIdentifier) + Params, Level);
        }
    }
}
