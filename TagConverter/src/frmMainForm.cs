using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Language;
using TagConverterDll;
using TagConverterDll.Interfaces;
using Application = TagConverterDll.Application;

namespace TagConverter
{
    /// <summary>
    /// The main window: lists the converters of the supported plug-ins, creates, opens, saves and
    /// closes conversion files (.cov), hosts the converter's tab page, runs its conversion and shows
    /// the message log.
    /// </summary>
    public class frmMainForm : Form, IMainFormComm
    {
        #region V a r i a b l e s

        /// <summary>
        /// The languages the plug-ins' dialogs offer (the same list they pass to ReadInLanguages).
        /// </summary>
        private const string Languages = "English (United States);Deutsch (Deutschland);Español (España);Italiano (Italia);Français (France);简体中文 (中国)";

        private const string CovFilter = "Conversion file (*.cov)|*.cov";

        private readonly LanguageService languageService = new LanguageService("MainForm");
        private readonly MenuStrip menuStrip = new MenuStrip();
        private readonly ToolStripMenuItem mnuSave, mnuSaveAs, mnuClose, mnuConvert, mnuLanguage;
        private readonly StatusStrip statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel lblStatus = new ToolStripStatusLabel();
        private readonly ListView lvConverters = new ListView { Name = "lvConverters", Dock = DockStyle.Left, Width = 280, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private readonly ListView lvLog = new ListView { Name = "lvLog", Dock = DockStyle.Bottom, Height = 150, View = View.Details, FullRowSelect = true };
        private readonly TabControl tabControl = new TabControl { Dock = DockStyle.Fill };
        private readonly TabPage tabPage = new TabPage(Resources.Resource.APPLICATION_TABPAGE);

        /// <summary>
        /// The tab page of the open configuration, or null.
        /// </summary>
        private ITCPlugin currentPage;

        #endregion

        #region C o n s t r u c t o r s

        public frmMainForm()
        {
            Text = Resources.Resource.APPLICATION_CAPTION;
            Icon = Resources.Resource.APPLICATION_CAPTION_ICON;
            ClientSize = new System.Drawing.Size(900, 600);
            // The window's own identifier texts (a converter's FileCaption).
            languageService.ReadInLanguages("\\Plugins\\TagConverter.lang", ';', languageService.ActualLanguageString, Languages);

            ToolStripMenuItem mnuFile = new ToolStripMenuItem("&File");
            mnuFile.DropDownItems.Add("&New...", null, (s, e) => NewClicked());
            mnuFile.DropDownItems.Add("&Open...", null, (s, e) => OpenClicked());
            mnuSave = (ToolStripMenuItem)mnuFile.DropDownItems.Add("&Save", null, (s, e) => SaveConfiguration(null));
            mnuSaveAs = (ToolStripMenuItem)mnuFile.DropDownItems.Add("Save &As...", null, (s, e) => SaveAsClicked());
            mnuClose = (ToolStripMenuItem)mnuFile.DropDownItems.Add("&Close", null, (s, e) => { if (ConfirmDiscard()) CloseConfiguration(); });
            mnuFile.DropDownItems.Add(new ToolStripSeparator());
            mnuFile.DropDownItems.Add("E&xit", null, (s, e) => Close());
            mnuConvert = new ToolStripMenuItem("&Convert", null, (s, e) => ConvertConfiguration());
            mnuLanguage = new ToolStripMenuItem("&Language");
            foreach (string language in Languages.Split(';'))
            {
                ToolStripMenuItem item = (ToolStripMenuItem)mnuLanguage.DropDownItems.Add(language, null, (s, e) => SetLanguage(((ToolStripItem)s).Text));
                item.Checked = language == languageService.ActualLanguageString;
            }
            menuStrip.Items.AddRange(new ToolStripItem[] { mnuFile, mnuConvert, mnuLanguage });
            MainMenuStrip = menuStrip;
            statusStrip.Items.Add(lblStatus);

            // Converters of the supported plug-ins. IsSupported is read once per plug-in, because a
            // plug-in may tell the user why it is not supported each time it is read.
            lvConverters.Columns.Add("Converter", 120);
            lvConverters.Columns.Add("Description", 150);
            lvConverters.SmallImageList = new ImageList();
            foreach (IPluginInfo pluginInfo in Application.Instance.Plugins.PluginInfos)
            {
                if (!pluginInfo.IsSupported)
                    continue;
                foreach (IConverterInfo converterInfo in pluginInfo.ConverterInfos)
                {
                    ListViewItem item = new ListViewItem(new[] { converterInfo.Name, converterInfo.Description });
                    if (converterInfo.Image != null)
                    {
                        lvConverters.SmallImageList.Images.Add(converterInfo.Image);
                        item.ImageIndex = lvConverters.SmallImageList.Images.Count - 1;
                    }
                    item.Tag = new KeyValuePair<IPluginInfo, IConverterInfo>(pluginInfo, converterInfo);
                    lvConverters.Items.Add(item);
                }
            }

            // Message log: severity icon, message, date, time.
            lvLog.SmallImageList = new ImageList();
            lvLog.SmallImageList.Images.Add(MessageStateEnum.Information.ToString(), Resources.Resource.LOG_INFO_ICON);
            lvLog.SmallImageList.Images.Add(MessageStateEnum.Success.ToString(), Resources.Resource.LOG_SUCCESS_ICON);
            lvLog.SmallImageList.Images.Add(MessageStateEnum.Warning.ToString(), Resources.Resource.LOG_WARNING_ICON);
            lvLog.SmallImageList.Images.Add(MessageStateEnum.Error.ToString(), Resources.Resource.LOG_ERROR_ICON);
            lvLog.Columns.Add("Severity", 100);
            lvLog.Columns.Add("Message", 550);
            lvLog.Columns.Add("Date", 100);
            lvLog.Columns.Add("Time", 100);
            // The log keeps no history to read back, so the window subscribes from the start.
            Application.Instance.MessageLog.OnMessageLogged += MessageLog_OnMessageLogged;
            Disposed += (s, e) => Application.Instance.MessageLog.OnMessageLogged -= MessageLog_OnMessageLogged;

            tabControl.TabPages.Add(tabPage);
            // Docking runs from the last added control to the first, so the fill control goes first.
            Controls.Add(tabControl);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(lvConverters);
            Controls.Add(new Splitter { Dock = DockStyle.Bottom });
            Controls.Add(lvLog);
            Controls.Add(statusStrip);
            Controls.Add(menuStrip);
            FormClosing += (s, e) => e.Cancel = !ConfirmDiscard();
            UpdateMenus();
        }

        #endregion

        #region P u b l i c  P r o p e r t i e s

        /// <summary>
        /// Text of the status bar.
        /// </summary>
        public string StatusText
        {
            get { return lblStatus.Text; }
            set { lblStatus.Text = value; }
        }

        /// <summary>
        /// Result of the last conversion.
        /// </summary>
        public bool IsConverstionSuccess { get; set; }

        #endregion

        #region C o n f i g u r a t i o n

        /// <summary>
        /// Creates the conversion file covPath for the converter and source project, then opens it.
        /// </summary>
        internal bool NewConfiguration(IPluginInfo pluginInfo, IConverterInfo converterInfo, string sourcePath, string covPath)
        {
            CloseConfiguration();
            ConfigurationInfo info = new ConfigurationInfo
            {
                Name = Path.GetFileNameWithoutExtension(covPath),
                FileName = Path.GetFileName(covPath),
                FilePath = Path.GetDirectoryName(covPath),
                SourcePath = sourcePath,
                PluginInfo = pluginInfo,
                ConverterInfo = converterInfo
            };
            // Save keeps what a file holds beside its header, so an overwritten .cov is removed
            // first and no settings of its former converter remain.
            File.Delete(covPath);
            Configuration configuration = new Configuration();
            if (!configuration.New(info) || !configuration.Save())
            {
                Application.Instance.MessageLog.Log(MessageStateEnum.Error, "Unable to create conversion file " + covPath);
                return false;
            }
            return OpenConfiguration(covPath);
        }

        /// <summary>
        /// Opens the conversion file and hosts its converter's tab page.
        /// </summary>
        internal bool OpenConfiguration(string covPath)
        {
            CloseConfiguration();
            Application.Instance.MessageLog.Clear();
            lvLog.Items.Clear();
            ITCPlugin page = new TagConverterCore().OpenCovFile(covPath);
            if (page == null)
            {
                CloseConfiguration();
                Application.Instance.MessageLog.Log(MessageStateEnum.Error, "Unable to open conversion file " + covPath);
                StatusText = "";
                return false;
            }
            currentPage = page;
            page.Dock = DockStyle.Fill;
            tabPage.Controls.Add(page);
            page.Language = languageService.ActualLanguageString;
            page.Open(covPath);
            Text = Resources.Resource.APPLICATION_CAPTION + " - " + Application.Instance.Configuration.Name;
            StatusText = covPath;
            UpdateMenus();
            return true;
        }

        /// <summary>
        /// Saves the page's settings and the configuration, to covPath (Save As) or to its own file (covPath null).
        /// </summary>
        internal bool SaveConfiguration(string covPath)
        {
            IConfiguration configuration = Application.Instance.Configuration;
            if (currentPage == null || configuration == null)
                return false;
            bool saved = covPath == null
                ? currentPage.Save(Path.Combine(configuration.FilePath, configuration.FileName)) && configuration.Save()
                : currentPage.Save(covPath) && configuration.SaveAs(covPath);
            if (saved)
                Text = Resources.Resource.APPLICATION_CAPTION + " - " + configuration.Name;
            StatusText = saved ? "Saved " + Path.Combine(configuration.FilePath, configuration.FileName) : "Unable to save the conversion file";
            return saved;
        }

        /// <summary>
        /// Removes the page and closes the configuration.
        /// </summary>
        internal void CloseConfiguration()
        {
            if (currentPage != null)
            {
                tabPage.Controls.Remove(currentPage);
                currentPage.Dispose();
                currentPage = null;
            }
            if (Application.Instance.Configuration != null)
            {
                Application.Instance.Configuration.Close();
                Application.Instance.Configuration = null;
            }
            Text = Resources.Resource.APPLICATION_CAPTION;
            UpdateMenus();
        }

        /// <summary>
        /// Runs the open configuration's conversion.
        /// </summary>
        private void ConvertConfiguration()
        {
            IConfiguration configuration = Application.Instance.Configuration;
            if (configuration == null || configuration.Converter == null)
                return;
            IsConverstionSuccess = configuration.Converter.Convert();
        }

        #endregion

        #region M e n u   H a n d l e r s

        private void NewClicked()
        {
            if (lvConverters.SelectedItems.Count == 0)
            {
                StatusText = "Select a converter in the list first.";
                return;
            }
            if (!ConfirmDiscard())
                return;
            KeyValuePair<IPluginInfo, IConverterInfo> selection = (KeyValuePair<IPluginInfo, IConverterInfo>)lvConverters.SelectedItems[0].Tag;
            using (OpenFileDialog source = new OpenFileDialog { Filter = selection.Value.Filter, Title = languageService.GetLanguageStringByIdentifier(selection.Value.FileCaption) })
            using (SaveFileDialog cov = new SaveFileDialog { Filter = CovFilter, Title = "New conversion file" })
            {
                if (source.ShowDialog(this) == DialogResult.OK && cov.ShowDialog(this) == DialogResult.OK)
                    NewConfiguration(selection.Key, selection.Value, source.FileName, cov.FileName);
            }
        }

        private void OpenClicked()
        {
            if (!ConfirmDiscard())
                return;
            using (OpenFileDialog cov = new OpenFileDialog { Filter = CovFilter })
            {
                if (cov.ShowDialog(this) == DialogResult.OK)
                    OpenConfiguration(cov.FileName);
            }
        }

        private void SaveAsClicked()
        {
            using (SaveFileDialog cov = new SaveFileDialog { Filter = CovFilter })
            {
                if (cov.ShowDialog(this) == DialogResult.OK)
                    SaveConfiguration(cov.FileName);
            }
        }

        /// <summary>
        /// Asks to save a modified configuration; false when the user cancels.
        /// </summary>
        private bool ConfirmDiscard()
        {
            IConfiguration configuration = Application.Instance.Configuration;
            if (currentPage == null || configuration == null || !(currentPage.IsModified || configuration.IsModified))
                return true;
            DialogResult answer = MessageBox.Show(this, "Save the changes to " + configuration.Name + "?", Text, MessageBoxButtons.YesNoCancel);
            return answer == DialogResult.No || (answer == DialogResult.Yes && SaveConfiguration(null));
        }

        /// <summary>
        /// Sets the language shared by all LanguageService users (the plug-ins' dialogs follow
        /// LanguageChanged) and the open page's language.
        /// </summary>
        private void SetLanguage(string language)
        {
            languageService.ActualLanguageString = language;
            foreach (ToolStripMenuItem item in mnuLanguage.DropDownItems)
                item.Checked = item.Text == language;
            if (currentPage != null)
                currentPage.Language = language;
        }

        private void UpdateMenus()
        {
            mnuSave.Enabled = mnuSaveAs.Enabled = mnuClose.Enabled = mnuConvert.Enabled = currentPage != null;
        }

        #endregion

        #region M e s s a g e   L o g

        /// <summary>
        /// Shows a logged message; the log raises this on the logging thread.
        /// </summary>
        private void MessageLog_OnMessageLogged(IMessageLog messageLog, MessageLogEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MessageLogged(MessageLog_OnMessageLogged), messageLog, e);
                return;
            }
            IMessage message = e.Message;
            ListViewItem item = new ListViewItem(new[] { message.State.ToString(), message.Text, message.DateTime.ToString("d"), message.DateTime.ToString("T") }, message.State.ToString());
            lvLog.Items.Add(item);
            item.EnsureVisible();
        }

        #endregion
    }
}
