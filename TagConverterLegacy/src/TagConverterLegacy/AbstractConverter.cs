/*
 * Provides the shared Windows Forms front end for tag converters: it gathers the connection name,
 * cycle, output format and type, destination folder and comment language, then drives one
 * conversion per click of the start button. Do_btStart_Click checks the source and destination,
 * names the output files in TestTargetFilePaths, and opens the streams in CreateTagStreams. It
 * then calls the virtual StartConversion, which derived converters override along with
 * TagConverter, IsMyFileType and GetHelpSite, and closes the streams afterwards. For the TIA
 * Portal formats it turns the temporary CSV files into xlsx files with OOXmlConverter and deletes
 * them. Progress appears as rows in a grid through WriteAction, which can also copy each row to a
 * log writer, while log() forwards message keys to LogTarget. The start button is enabled only
 * while both the caller's flag from EnableStart and the configuration check in CheckConfigForStart
 * are true.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Reflection;
using System.Collections.Specialized;
using System.Security;
using System.Threading;
using TagConverterDll.Interfaces;
using ModbusPlugin.Resources;

#endregion

namespace TagConverterLegacy
{
    /// <summary>
    /// Common base class for converters.
    /// </summary>
    public class AbstractConverter : System.Windows.Forms.UserControl, IInfoOutput
    {
        #region Member declaration

        /// <summary>
        /// Culture names of the selectable comment languages, filled in the constructor; the combo
        /// shows their display names, and comboCommentLang_SelectedIndexChanged maps a display name
        /// back to an entry here.
        /// </summary>
        private List<string> commentLangsShort;
        /// <summary>
        /// Culture name of the chosen comment language, handed to OOXmlConverter.CommentLang; it
        /// stays empty until the user picks a language in the combo.
        /// </summary>
        private string shortLang = "";
        protected System.Windows.Forms.GroupBox groupBox5;
        protected System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView listBoxAction;
        public ComboBox comboCommentLang;
        public CheckBox checkComment;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DataGridViewImageColumn Severity;
        private System.Windows.Forms.DataGridViewTextBoxColumn Message;
        private System.Windows.Forms.DataGridViewTextBoxColumn Date;
        private System.Windows.Forms.DataGridViewTextBoxColumn Time;
        public System.Windows.Forms.TextBox textConnection;
        protected System.Windows.Forms.Label label3;
        public System.Windows.Forms.ComboBox comboCycle;
        protected System.Windows.Forms.Label label2;
        public System.Windows.Forms.ComboBox comboConnection;
        /// <summary>
        /// Kept in step with outputFormatComboBox: the OutputFormat setter writes the combo text
        /// and the combo handler reads it back into this field.
        /// </summary>
        internal OutputFormats outputFormat = OutputFormats.TIAPortalV11;
        internal OutputTypes outputType = OutputTypes.HMITagsforPanels;
        private System.Windows.Forms.Label labelAcqMode;
        protected System.Windows.Forms.ComboBox comboMode;
        /// <summary>
        /// Cleared at the start of every conversion, so entries never carry over from one run to
        /// the next.
        /// </summary>
        internal StringDictionary sdItemDic = new StringDictionary();

        #region Icons
        /// <summary>
        /// Icons are loaded lazily by LoadIcons on the first WriteAction and released in Dispose; a
        /// field stays null if its resource stream is not found.
        /// </summary>
        internal Icon iconNone;
        internal Icon iconError;
        internal Icon iconInfo;
        internal Icon iconSuccess;
        internal Icon iconWarning;
        #endregion

        protected System.Windows.Forms.GroupBox groupBox2;
        public System.Windows.Forms.TextBox textDestination;
        protected System.Windows.Forms.Button btChooseDest;
        protected System.Windows.Forms.FolderBrowserDialog folderBrowserDialogDest;
        protected System.Windows.Forms.GroupBox groupBox3;
        protected System.Windows.Forms.Button button1;
        protected System.Windows.Forms.Button btStart;
        /// <summary>
        /// Set from outside through EnableStart when a usable source is present.
        /// </summary>
        private bool bStartOK1 = false;
        /// <summary>
        /// Set by CheckConfigForStart from the output format, output type and connection type;
        /// btStart is enabled only when this flag and bStartOK1 are both true.
        /// </summary>
        private bool bStartOK2 = false;
        protected System.Windows.Forms.GroupBox groupBox4;
        protected System.Windows.Forms.ComboBox outputFormatComboBox;
        protected System.Windows.Forms.ComboBox OutputTypeCombo;

        // file names
        public string SrcFileName;
        /// <summary>
        /// Taken from textDestination at each start; TestTargetFilePaths and the folder chooser
        /// make it end with a backslash before file names are appended.
        /// </summary>
        private string DestPath;

        // more generics
        internal string ConnectionName;
        /// <summary>
        /// Copied from comboCycle's text at each start, so it holds the visible, resource-provided
        /// cycle string.
        /// </summary>
        internal string SelectedCycle;
        /// <summary>
        /// Source type passed in by the caller through SetSrcType.
        /// </summary>
        internal string strSelSourceType;

        // file streams
        string ConnFileName;
        /// <summary>
        /// For WinCC flexible these are CSV paths in the destination folder; for the TIA Portal
        /// formats TagFileName and ErrTagFileName are temporary files that are deleted after the
        /// xlsx conversion.
        /// </summary>
        string TagFileName;
        string ErrTagFileName;
        string LogFileName;
        /// <summary>
        /// Target of the xlsx conversion; TestTargetFilePaths only clears it, for WinCC flexible,
        /// so the TIA Portal path relies on a value assigned from outside.
        /// </summary>
        public string xlsxTagFileName;      // excel dateien anstatt csv-dateien
        public string xlsxErrTagFileName;   // excel dateien anstatt csv-dateien
        /// <summary>
        /// Opened by CreateTagStreams only for sources that are not .XML or .L5X, and closed and
        /// set to null after each conversion.
        /// </summary>
        internal TextReader InputSR;
        internal TextWriter ConnWR;
        internal TextWriter TagWR;
        internal TextWriter ErrTagWR;
        /// <summary>
        /// Never opened in this class; WriteAction copies rows to it while it is non-null, and
        /// Do_btStart_Click closes and clears it at the end of a run.
        /// </summary>
        internal TextWriter LogWR;
        /// <summary>
        /// Reset to null at the start of each run; after a successful conversion its ConvertedTags
        /// and UnsupportedTags counts are reported if it has been set.
        /// </summary>
        internal ITagConverter tagConverter;

        /// <summary>
        /// Static, so one switch covers every converter instance; WriteAction drops rows at debug
        /// levels while it is false.
        /// </summary>
        static bool ShowDebug = false;
        /// <summary>
        /// log() calls this without a null check, so it has to be assigned before Do_btStart_Click
        /// runs.
        /// </summary>
        public ILogTarget LogTarget;

        // resource flags
        private bool bLoadingCommentLangs = false;

        // designer components
        private System.ComponentModel.Container components;

        // localization helpers
        // for Control properties
        private System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AbstractConverter));
        // for global strings
        private System.ComponentModel.ComponentResourceManager GlobalRes = 
            new ComponentResourceManager(typeof(ModbusPlugin.Resources.GlobalResources));
        #endregion

        #region Some simple implementations

        /// <summary>
        /// Set the name of the connection and updates the name textbox.
        /// 
        /// This method is usually called by the main window to add the connection name from the
        /// connection file.
        /// </summary>
        /// <param name="strConn">Name of Connection</param>
        public void SetConnectionName(string strConn)
        {
            // The chained assignment updates the field and the text box at once;
            // TestTargetFilePaths later reads the text box again, so user edits there take
            // precedence.
            textConnection.Text = ConnectionName = strConn;
        }

        /// <summary>
        /// This method sets whether the start button is actually enabled or not.
        /// 
        /// This method is usually called by the Main window when a valid source is present in
        /// the source path box.
        /// </summary>
        /// <param name="bEna">true to enable start button, false to dissable</param>
        public void EnableStart(bool bEna)
        {
            // The start button needs both flags; for example, EnableStart(true) leaves the button
            // disabled while CheckConfigForStart has set bStartOK2 to false.
            bStartOK1 = bEna;
            btStart.Enabled = bStartOK1 && bStartOK2;
        }

        /// <summary>
        /// Sets the name of the source file.
        /// 
        /// This method is usually called by the Main window when a source file name
        /// is retrieved from a config file.
        /// </summary>
        /// <param name="strFile">Source [inout] file name with path</param>
        public void SetSrcFile(string strFile)
        {
            SrcFileName = strFile;
        }

        /// <summary>
        /// Returns whether the comments are to be ignored (comment check box not checked).
        /// </summary>
        /// <returns>boolean determining whether to ignore comments</returns>
        public bool IgnoreComments()
        {
            // Inverts the check box: a checked box means comments are included, so this returns
            // false.
            return !checkComment.Checked;
        }

        /// <summary>
        /// Gets the selected language of the comments.
        /// </summary>
        /// <returns>Language of the comments</returns>
        public string CommentsLanguage()
        {
            // Returns the display name shown in the combo, not a culture name; the culture name is
            // kept in shortLang.
            return comboCommentLang.Text;
        }

        /// <summary>
        /// Sets the source type.
        /// 
        /// This method is usually called by the main window when a source is specified
        /// in a config file.
        /// </summary>
        /// <param name="strType">Source type</param>
        public void SetSrcType(string strType)
        {
            strSelSourceType = strType;
        }

        /// <summary>
        /// This method returns, whether debug ouput should be generated.
        /// </summary>
        /// <returns>true, wenn Debug anzuzeigen ist, sonst false</returns>
        public static bool GetDebug()
        {
            return AbstractConverter.ShowDebug;
        }

        /// <summary>
        /// This method (un)sets debug ouput to the control.
        /// </summary>
        /// <param name="bVal">true to enable debug output, false to disable</param>
        public static void SetDebug(bool bVal)
        {
            AbstractConverter.ShowDebug = bVal;
        }

        /// <summary>
        /// Default c'tor
        /// </summary>
        protected AbstractConverter()
        {
            // Must run first, because every following statement uses controls that it creates.
            InitializeComponent();
            
            #region actual language settings
            // The order of this list sets the order of the display names added to the combo, but
            // the combo is sorted, so the shown order follows the display names.
            commentLangsShort = new List<string>();
            commentLangsShort.Add("de-DE");
            commentLangsShort.Add("en-US");
            commentLangsShort.Add("en-GB");
            commentLangsShort.Add("fr-FR");
            commentLangsShort.Add("it-IT");
            commentLangsShort.Add("es-ES");
            // Fills comboCommentLang with display names built from the list above.
            reloadCommentLangCombo();
            #endregion
            
            // Preselects the sixth of the eight cycle entries loaded from resources.
            comboCycle.SelectedIndex = 5;
            // Setting the text of a drop-down list selects the matching item, which raises the
            // format combo's SelectedIndexChanged handler and, through it, CheckConfigForStart.
            outputFormatComboBox.Text = OutputFormatsTypeConverter.TypeToString(OutputFormat);
            OutputTypeCombo.Text = OutputTypesTypeConverter.TypeToString(OutputType);
            // Selecting index 0 right after setting the text makes the first type entry the
            // visible choice, whatever the text assignment matched.
            OutputTypeCombo.SelectedIndex = 0;
            comboMode.SelectedIndex = 0;
        }

        /// <summary>
        /// Releases the components, icons and open streams.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (iconError != null)
                {
                    iconError.Dispose();
                }
                if (iconWarning != null)
                {
                    iconWarning.Dispose();
                }
                if (iconSuccess != null)
                {
                    iconSuccess.Dispose();
                }
                if (iconInfo != null)
                {
                    iconInfo.Dispose();
                }
                if (iconNone != null)
                {
                    iconNone.Dispose();
                }
                // Do_btStart_Click normally closes and clears these writers and the reader; this
                // covers any that are still open when the control is disposed.
                if (LogWR != null)
                {
                    LogWR.Dispose();
                }
                if (ConnWR != null)
                {
                    ConnWR.Dispose();
                }
                if (ErrTagWR != null)
                {
                    ErrTagWR.Dispose();
                }
                if (TagWR != null)
                {
                    TagWR.Dispose();
                }
                if (InputSR != null)
                {
                    InputSR.Dispose();
                }
            }
            // The base call disposes the child controls and the control's own handle.
            base.Dispose(disposing);
        }


        #region Component Designer Generated Code

        /// <summary>
        /// Metoden DesignerSupport (nicht mit dem Code-Editor ändern) enthalten.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AbstractConverter));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.textConnection = new System.Windows.Forms.TextBox();
            this.comboConnection = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.comboCycle = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btChooseDest = new System.Windows.Forms.Button();
            this.textDestination = new System.Windows.Forms.TextBox();
            this.folderBrowserDialogDest = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.listBoxAction = new System.Windows.Forms.DataGridView();
            this.Severity = new System.Windows.Forms.DataGridViewImageColumn();
            this.Message = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Date = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Time = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btStart = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.OutputTypeCombo = new System.Windows.Forms.ComboBox();
            this.outputFormatComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.comboCommentLang = new System.Windows.Forms.ComboBox();
            this.checkComment = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.labelAcqMode = new System.Windows.Forms.Label();
            this.comboMode = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxAction)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textConnection
            // 
            resources.ApplyResources(this.textConnection, "textConnection");
            this.textConnection.BackColor = System.Drawing.Color.WhiteSmoke;
            this.textConnection.Name = "textConnection";
            // 
            // comboConnection
            // 
            resources.ApplyResources(this.comboConnection, "comboConnection");
            this.comboConnection.BackColor = System.Drawing.Color.WhiteSmoke;
            this.comboConnection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboConnection.Name = "comboConnection";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboCycle
            // 
            resources.ApplyResources(this.comboCycle, "comboCycle");
            this.comboCycle.BackColor = System.Drawing.Color.WhiteSmoke;
            this.comboCycle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCycle.Items.AddRange(new object[] {
            resources.GetString("comboCycle.Items"),
            resources.GetString("comboCycle.Items1"),
            resources.GetString("comboCycle.Items2"),
            resources.GetString("comboCycle.Items3"),
            resources.GetString("comboCycle.Items4"),
            resources.GetString("comboCycle.Items5"),
            resources.GetString("comboCycle.Items6"),
            resources.GetString("comboCycle.Items7")});
            this.comboCycle.Name = "comboCycle";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.btChooseDest);
            this.groupBox2.Controls.Add(this.textDestination);
            this.groupBox2.ForeColor = System.Drawing.Color.Black;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btChooseDest
            // 
            resources.ApplyResources(this.btChooseDest, "btChooseDest");
            this.btChooseDest.Name = "btChooseDest";
            this.btChooseDest.Click += new System.EventHandler(this.btChooseDest_Click);
            // 
            // textDestination
            // 
            resources.ApplyResources(this.textDestination, "textDestination");
            this.textDestination.BackColor = System.Drawing.Color.WhiteSmoke;
            this.textDestination.Name = "textDestination";
            // 
            // folderBrowserDialogDest
            // 
            resources.ApplyResources(this.folderBrowserDialogDest, "folderBrowserDialogDest");
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.listBoxAction);
            this.groupBox3.ForeColor = System.Drawing.Color.Black;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // listBoxAction
            // 
            resources.ApplyResources(this.listBoxAction, "listBoxAction");
            this.listBoxAction.AllowUserToAddRows = false;
            this.listBoxAction.AllowUserToDeleteRows = false;
            this.listBoxAction.AllowUserToResizeRows = false;
            this.listBoxAction.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.listBoxAction.BackgroundColor = System.Drawing.Color.Gainsboro;
            this.listBoxAction.CausesValidation = false;
            this.listBoxAction.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.listBoxAction.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Severity,
            this.Message,
            this.Date,
            this.Time});
            this.listBoxAction.GridColor = System.Drawing.Color.LightGray;
            this.listBoxAction.MultiSelect = false;
            this.listBoxAction.Name = "listBoxAction";
            this.listBoxAction.ReadOnly = true;
            this.listBoxAction.RowHeadersVisible = false;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.listBoxAction.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.listBoxAction.RowTemplate.ReadOnly = true;
            this.listBoxAction.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.listBoxAction.ShowCellErrors = false;
            this.listBoxAction.ShowEditingIcon = false;
            this.listBoxAction.ShowRowErrors = false;
            // 
            // Severity
            // 
            this.Severity.Description = "Severity";
            this.Severity.Frozen = true;
            resources.ApplyResources(this.Severity, "Severity");
            this.Severity.Name = "Severity";
            this.Severity.ReadOnly = true;
            this.Severity.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Message
            // 
            this.Message.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.Message, "Message");
            this.Message.Name = "Message";
            this.Message.ReadOnly = true;
            // 
            // Date
            // 
            resources.ApplyResources(this.Date, "Date");
            this.Date.Name = "Date";
            this.Date.ReadOnly = true;
            // 
            // Time
            // 
            resources.ApplyResources(this.Time, "Time");
            this.Time.Name = "Time";
            this.Time.ReadOnly = true;
            // 
            // btStart
            // 
            resources.ApplyResources(this.btStart, "btStart");
            this.btStart.BackColor = System.Drawing.Color.Gainsboro;
            this.btStart.Name = "btStart";
            this.btStart.UseVisualStyleBackColor = false;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            this.btStart.MouseEnter += new System.EventHandler(this.btStart_MouseEnter);
            this.btStart.MouseLeave += new System.EventHandler(this.btStart_MouseLeave);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.OutputTypeCombo);
            this.groupBox4.Controls.Add(this.outputFormatComboBox);
            this.groupBox4.ForeColor = System.Drawing.Color.Black;
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // OutputTypeCombo
            // 
            resources.ApplyResources(this.OutputTypeCombo, "OutputTypeCombo");
            this.OutputTypeCombo.BackColor = System.Drawing.Color.WhiteSmoke;
            this.OutputTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OutputTypeCombo.Items.AddRange(new object[] {
            resources.GetString("OutputTypeCombo.Items"),
            resources.GetString("OutputTypeCombo.Items1")});
            this.OutputTypeCombo.Name = "OutputTypeCombo";
            this.OutputTypeCombo.SelectedIndexChanged += new System.EventHandler(this.OutputTypeCombo_SelectedIndexChanged);
            this.OutputTypeCombo.ChangeUICues += new System.Windows.Forms.UICuesEventHandler(this.OutputTypeCombo_ChangeUICues);
            // 
            // outputFormatComboBox
            // 
            resources.ApplyResources(this.outputFormatComboBox, "outputFormatComboBox");
            this.outputFormatComboBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.outputFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.outputFormatComboBox.Items.AddRange(new object[] {
            resources.GetString("outputFormatComboBox.Items"),
            resources.GetString("outputFormatComboBox.Items1")});
            this.outputFormatComboBox.Name = "outputFormatComboBox";
            this.outputFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.outputFormatComboBox_SelectedIndexChanged);
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.comboCommentLang);
            this.groupBox5.Controls.Add(this.checkComment);
            this.groupBox5.Controls.Add(this.label4);
            this.groupBox5.Controls.Add(this.label1);
            this.groupBox5.Controls.Add(this.textConnection);
            this.groupBox5.Controls.Add(this.label3);
            this.groupBox5.Controls.Add(this.comboCycle);
            this.groupBox5.Controls.Add(this.labelAcqMode);
            this.groupBox5.Controls.Add(this.label2);
            this.groupBox5.Controls.Add(this.comboConnection);
            this.groupBox5.Controls.Add(this.comboMode);
            this.groupBox5.ForeColor = System.Drawing.Color.Black;
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // comboCommentLang
            // 
            resources.ApplyResources(this.comboCommentLang, "comboCommentLang");
            this.comboCommentLang.FormattingEnabled = true;
            this.comboCommentLang.Name = "comboCommentLang";
            this.comboCommentLang.Sorted = true;
            this.comboCommentLang.SelectedIndexChanged += new System.EventHandler(this.comboCommentLang_SelectedIndexChanged);
            // 
            // checkComment
            // 
            resources.ApplyResources(this.checkComment, "checkComment");
            this.checkComment.Checked = true;
            this.checkComment.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkComment.Name = "checkComment";
            this.checkComment.CheckedChanged += new System.EventHandler(this.checkComment_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // labelAcqMode
            // 
            resources.ApplyResources(this.labelAcqMode, "labelAcqMode");
            this.labelAcqMode.Name = "labelAcqMode";
            // 
            // comboMode
            // 
            resources.ApplyResources(this.comboMode, "comboMode");
            this.comboMode.BackColor = System.Drawing.Color.WhiteSmoke;
            this.comboMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboMode.Items.AddRange(new object[] {
            resources.GetString("comboMode.Items"),
            resources.GetString("comboMode.Items1"),
            resources.GetString("comboMode.Items2")});
            this.comboMode.Name = "comboMode";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.BackColor = System.Drawing.Color.Gainsboro;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.MouseEnter += new System.EventHandler(this.button1_MouseEnter);
            this.button1.MouseLeave += new System.EventHandler(this.button1_MouseLeave);
            // 
            // AbstractConverter
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.btStart);
            this.Name = "AbstractConverter";
            resources.ApplyResources(this, "$this");
            this.VisibleChanged += new System.EventHandler(this.Abstract_VC);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listBoxAction)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);


        }
        #endregion

        #endregion

        /// <summary>
        /// Read/write destination path
        /// </summary>
        public string DestinationPath
        {
            // Plain access to DestPath with no backslash normalisation; Do_btStart_Click
            // overwrites the field from textDestination anyway.
            get
            {
                return DestPath;
            }
            set
            {
                DestPath = value;
            }
        }

        /// <summary>
        /// Read/write source path
        /// </summary>
        public string SourceFileName
        {
            // Same storage as SetSrcFile, so both routes set the file that Do_btStart_Click
            // checks.
            get
            {
                return SrcFileName;
            }
            set
            {
                SrcFileName = value;
            }
        }

        /// <summary>
        /// Output target format; setting it also updates the combo, whose handler then re-runs the
        /// start check.
        /// </summary>
        public OutputFormats OutputFormat
        {
            get
            {
                return this.outputFormat;
            }

            set
            {
                outputFormat = value;
                // Writing the combo text fires outputFormatComboBox_SelectedIndexChanged, which
                // parses the text back into outputFormat and calls CheckConfigForStart.
                outputFormatComboBox.Text = OutputFormatsTypeConverter.TypeToString(value);
            }
        }

        /// <summary>
        /// Output target type; unlike OutputFormat, setting it leaves OutputTypeCombo untouched.
        /// </summary>
        public OutputTypes OutputType
        {
            get
            {
                return outputType;
            }
            set
            {
                // Only the field changes; the combo text is written separately in the constructor
                // and in Localize.
                outputType = value;
            }
        }

        /// <summary>
        /// Shows the stored destination path in the destination text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Abstract_VC(object sender, EventArgs e)
        {
            // Every visibility change resets the text box to the stored DestPath, so an unsaved
            // edit in the box is replaced.
            textDestination.Text = DestPath;
        }


        /// <summary>
        /// Lets the user choose the destination folder.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btChooseDest_Click(object sender, System.EventArgs e)
        {
            try {
                // The dialog opens at the path currently in the text box.
                folderBrowserDialogDest.SelectedPath = textDestination.Text;
                // The dialog result is not checked; the selected path is read back whether the
                // user confirms or cancels.
                folderBrowserDialogDest.ShowDialog(this);
                DestPath = folderBrowserDialogDest.SelectedPath;
                // An empty path is left alone; otherwise a trailing backslash is added, for
                // example "C:\Out" becomes "C:\Out\".
                if (DestPath.Length != 0)
                    if (!DestPath.EndsWith("\\"))
                        DestPath += "\\";
                textDestination.Text = DestPath;
            }
            catch (System.InvalidOperationException ExIO)
            {
                // CheckException shows a message only for a SecurityException; for any other
                // exception the handler simply returns.
                if (CheckException(ExIO))
                    return;
            }
        }

        /// <summary>
        /// Starts help file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btHelp_Click(object sender, System.EventArgs e)
        {

            // Each caught exception is stored here so that a single message box reports whichever
            // one occurred.
            Exception ExLast = null;
            try
            {
                string strHelpFile = "HelpFiulePath";
                FileInfo fiHelpFile = new FileInfo(strHelpFile);
                if (fiHelpFile.Exists)
                {
                    // The help topic comes from GetHelpSite, which derived converters override;
                    // the base returns an empty string.
                    Help.ShowHelp(this, strHelpFile, GetHelpSite());
                }
                else
                {
                    // Uses the parent form's title as the caption, so it relies on the control
                    // being placed on a form.
                    MessageBox.Show(GlobalRes.GetString("NoHelpFile"),
                        this.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (ArgumentException ExArg)
            {
                ExLast = ExArg;
            }
            catch (UnauthorizedAccessException ExUnauth)
            {
                ExLast = ExUnauth;
            }
            catch (PathTooLongException ExLongPath)
            {
                ExLast = ExLongPath;
            }
            catch (SecurityException ExSecurity)
            {
                ExLast = ExSecurity;
            }
            catch (System.NotSupportedException ExNotSupp)
            {
                ExLast = ExNotSupp;
            }
            if (ExLast != null)
            {
                MessageBox.Show(ExLast.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Starts conversion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btStart_Click(object sender, EventArgs e)
        {
            // Delegates to the public method so that a caller can start a conversion without a
            // click.
            Do_btStart_Click(sender, e);
        }

        /// <summary>
        /// check if everything necessary is entered in the
        /// UI to start - to make the start button work
        /// </summary>
        private void CheckConfigForStart()
        {
            // Starts from "allowed" and clears the flag only for the one combination that cannot
            // be produced.
            bStartOK2 = true;

            // Only TIA Portal V11 and V11 SP1 with SCADA output are restricted: there, the
            // Allen-Bradley DF1 and Modicon MODBUS connection types disable starting.
            if (OutputFormat == OutputFormats.TIAPortalV11 || OutputFormat == OutputFormats.TIAPortalV11SP1)
            {
                if (OutputType == OutputTypes.HMITagsforSCADA)
                {
                    // TagConverter is virtual and null in this base class, so this check depends
                    // on a derived class supplying a converter.
                    if ((TagConverter.ConnectionType == ConnectionTypes.Allen_Bradley_DF1) ||
                        (TagConverter.ConnectionType == ConnectionTypes.Modicon_MODBUS))
                    {
                        bStartOK2 = false;
                    }
                }
            }

            // Combines this check with the caller's flag set through EnableStart.
            btStart.Enabled = bStartOK1 && bStartOK2;
        }

        /// <summary>
        /// Checks everything and fails if something is missing
        /// Creates filestreams if everything seems valid
        /// calls StartConversion
        /// stream is closed after conversion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Do_btStart_Click(object sender, System.EventArgs e)
        {
            // Clears the previous run's grid rows and lookup entries, so each run's messages and
            // state start empty.
            listBoxAction.Rows.Clear();
            log("S7Log_ConversionStarted", null, 0);
            sdItemDic.Clear();
            // Cleared so that counts reported at the end come only from a converter assigned
            // during this run.
            tagConverter = null;
            //No localization
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");

            // The destination comes from the text box, not from DestinationPath, so whatever the
            // box shows at the click is what is used.
            DestPath = textDestination.Text;
            // A null or empty source name stops the run with an error row before any file access.
            if (SrcFileName == null || SrcFileName.Length == 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.SrcFnameMissing);
                return;
            }
            // Only the exceptions the FileInfo constructor is expected to throw are caught and
            // collected into ExLast.
            FileInfo fiSrc = null;
            Exception ExLast = null;
            try
            {
                fiSrc = new FileInfo(SrcFileName);
            }
            catch (ArgumentException Ex)
            {
                ExLast = Ex;
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExLast = Ex;
            }
            catch (PathTooLongException Ex)
            {
                ExLast = Ex;
            }
            catch (SecurityException Ex)
            {
                ExLast = Ex;
            }
            catch (System.NotSupportedException Ex)
            {
                ExLast = Ex;
            }

            if (ExLast != null)
            {
                // A SecurityException has already been shown in a message box by CheckException,
                // so only other exceptions are logged, at level 3.
                if (!CheckException(ExLast))
                    log(ExLast.Message, 3);
                return;
            }
            // Exists is false both for a missing file and for a path that cannot be checked.
            if (!fiSrc.Exists)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.SrcFileNotFound);
                return;
            }
            // An empty destination box stops the run; the text box never returns null, so Length
            // is safe here.
            if (DestPath.Length == 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.OutPathMissing);
                return;
            }
            DirectoryInfo diDest = null;
            try
            {
                diDest = new DirectoryInfo(DestPath);
            }
            catch (ArgumentException Ex)
            {
                ExLast = Ex;
            }
            catch (PathTooLongException Ex)
            {
                ExLast = Ex;
            }
            catch (SecurityException Ex)
            {
                ExLast = Ex;
            }
            // ExLast is still null at this point, because any earlier exception already returned,
            // so a non-null value here comes only from the DirectoryInfo constructor.
            if (ExLast != null)
            {
                // The error goes both to LogTarget and to the grid, prefixed with the destination
                // label.
                log(ExLast.Message, 3);
                WriteAction(SeverityLevels.Error, GlobalResources.OutPath + ": " + ExLast.Message);
                return;
            }

            // A path that is well formed but not present on disk stops the run here, before any
            // output file is opened.
            if (!diDest.Exists)
            {
                log("S7Log_OutputDirectoryNotFound", DestPath, 3);
                WriteAction(SeverityLevels.Error, GlobalResources.OutDirNotFound);
                return;
            }
            // The cycle is taken as displayed text, so it depends on the resource strings of the
            // current UI language.
            SelectedCycle = comboCycle.Text;
            // Parses the format from the combo text rather than trusting the field, in case the
            // two differ.
            this.outputFormat = OutputFormatsTypeConverter.StringToType(outputFormatComboBox.Text);
            // The type is read before TestTargetFilePaths, which names the log file from it.
            OutputType = OutputTypesTypeConverter.StringToType(OutputTypeCombo.Text);
            // Returns false only when the connection name is empty; in that case it has already
            // written an error row.
            bool bRetVal = TestTargetFilePaths(OutputFormat);
            if (!bRetVal)
            {
                log("S7Log_OutputDirectoryNotFound", "xlsx", 3);
                return;
            }
            // NONE in either combo ends the run silently; no stream has been opened at this point,
            // so nothing needs closing.
            if (outputFormat == OutputFormats.NONE || outputType == OutputTypes.NONE)
                return;
            // Only WinCC flexible gets a separate connection file; the TIA Portal formats write
            // tags only.
            if (outputFormat == OutputFormats.WinCCflexibleV1x)
            {
                CreateConnectionFile();
            }
            // Short-circuit: StartConversion runs only if all streams opened, and the base
            // StartConversion returns false, so a derived class must override it for success.
            bool bRetVal1 = CreateTagStreams() && StartConversion(fiSrc);

            // The writers and the reader are closed and cleared whether the conversion succeeded
            // or not, which also flushes the tag files before the xlsx step reads them.
            if (TagWR != null)
            {
                TagWR.Close();
                TagWR = null;
            }
            if (ErrTagWR != null)
            {
                ErrTagWR.Close();
                ErrTagWR = null;
            }
            if (InputSR != null)
            {
                InputSR.Close();
                InputSR = null;
            }

            if (bRetVal1)
            {
                int iConverted = 0;
                if (tagConverter != null)
                {
                    // Counts are available only when the derived converter assigned tagConverter
                    // during StartConversion; otherwise both stay 0.
                    iConverted = tagConverter.ConvertedTags;
                    log("S7Log_ConvertedTags", iConverted.ToString(), 0);
                }
                int iUnsup = 0;
                if (tagConverter != null)
                {
                    iUnsup = tagConverter.UnsupportedTags;
                    log("S7Log_UnsupportedTags",iUnsup.ToString(), 1);
                }
                // For WinCC flexible the result is reported in the grid: a converted count and, if
                // any tags were unsupported, a warning naming the CSV that lists them.
                if (OutputFormat == OutputFormats.WinCCflexibleV1x)
                {
                    WriteAction(SeverityLevels.Info, iConverted + " " + ModbusPlugin.Resources.GlobalResources.nTagsConverted);
                    if (iUnsup > 0 && OutputFormat == OutputFormats.WinCCflexibleV1x)
                    {
                        WriteAction(SeverityLevels.Warning, iUnsup + " " + ModbusPlugin.Resources.GlobalResources.nTagsUnsupported + " " + ModbusPlugin.Resources.GlobalResources.See + " " + ErrTagFileName);
                    }
                }

                // convert .csv to .xlsx files for TIA portal V11
                if (OutputFormat == OutputFormats.TIAPortalV11 || OutputFormat == OutputFormats.TIAPortalV11SP1)
                {
                    // SCADA output for DF1 or MODBUS yields only a warning here and no xlsx files,
                    // matching the rule in CheckConfigForStart.
                    if (OutputType == OutputTypes.HMITagsforSCADA &&
                        ((TagConverter.ConnectionType == ConnectionTypes.Allen_Bradley_DF1) ||
                        (TagConverter.ConnectionType == ConnectionTypes.Modicon_MODBUS)))
                    {
                        WriteAction(SeverityLevels.Warning, GlobalResources.PanelOutputOnly);
                    }
                    else
                    {
                        // A new converter per run takes the comment language culture name chosen
                        // in the combo.
                        OOXmlConverter ooXmlCvrt = new OOXmlConverter();
                        ooXmlCvrt.CommentLang = this.shortLang;
                        bool bAppend = false;
                        // Both the tag file and the unsupported-tags file are converted, each
                        // overwriting its target since bAppend is false; the second file is
                        // converted even when no tag was unsupported.
                        bool bOk = ooXmlCvrt.CreateOOXml(TagFileName, xlsxTagFileName, TagConverter.ConnectionType, OutputFormat, OutputType, bAppend);
                        bool bErrOk = ooXmlCvrt.CreateOOXml(ErrTagFileName, xlsxErrTagFileName, TagConverter.ConnectionType, OutputFormat, OutputType, bAppend);
                        if (!bOk)
                        {
                            log("writing excel file failed", 3);
                        }
                        // The warning is logged only if the unsupported-tags file was written and
                        // at least one tag was unsupported, for example iUnsup = 3.
                        if (bErrOk && iUnsup > 0)
                        {
                            log("S7_LogThereWereUnsupportedTags", null, 2);
                        }
                    }
                    // delete temp files after conversion
                    #region temporary files
                    try
                    {
                        // The temporary CSV files are deleted in both TIA Portal branches,
                        // including the warning-only one; a failed delete is ignored and leaves
                        // the file in place.
                        File.Delete(TagFileName);
                    }
                    catch (System.ArgumentException)
                    {
                        // ignore
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        // ignore
                    }
                    catch (System.IO.IOException)
                    {
                        // ignore
                    }
                    catch (System.NotSupportedException)
                    {
                        // ignore
                    }
                    try
                    {
                        File.Delete(ErrTagFileName);
                    }
                    catch (System.ArgumentException)
                    {
                        // ignore
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        // ignore
                    }
                    catch (System.IO.IOException)
                    {
                        // ignore
                    }
                    catch (System.NotSupportedException)
                    {
                        // ignore
                    }
                    #endregion temporary files
                    // The finish message is logged only for the TIA Portal formats.
                    log("S7Log_ConversionFinished", null, 0);
                }
            }
            else
            {
                // Reached when the streams could not be opened or StartConversion returned false.
                log("Conversion failed", 3);
            }
            // The log writer is closed at the very end, so rows written during the xlsx step are
            // still copied to it.
            if (LogWR != null)
            {
                LogWR.Close();
                LogWR = null;
            }
        }

        #region Event handlers
        /// <summary>
        /// Called when the selection of the output format changes 
        /// (e.g. WINCC flexible or TIA portal).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void outputFormatComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Keeps the field in step with the user's choice and re-evaluates whether the start
            // button can be enabled.
            outputFormat = OutputFormatsTypeConverter.StringToType(outputFormatComboBox.Text);
            CheckConfigForStart();
        }



        #endregion


        #region UI and Logging
        /// <summary>
        /// Adds one row to the grid and, when LogWR is open, one line to the log; rows at DebugInfo
        /// or any higher enum value are dropped unless debugging is switched on, while for example
        /// a Warning always passes.
        /// </summary>
        public void WriteAction(SeverityLevels level, string Action)
        {
            if (ShowDebug == false
                && level >= SeverityLevels.DebugInfo)
                return;

            // Cheap after the first call, since LoadIcons only loads icons whose fields are still
            // null.
            LoadIcons();
            
            // Columns are severity text, message, date and time; the first cell later receives the
            // icon in the grid, while row[0] keeps text for the log line.
            string[] row = {"", "", "",""};
            int idx = 1;
            // A blank or whitespace-only action adds an empty spacer row with the none icon and
            // writes an empty log line.
            if (Action.Trim().Length == 0)
            {
                idx = listBoxAction.Rows.Add(row);
                listBoxAction.Rows[idx].Cells[0].Value = iconNone;
            }
            else
            {
                DateTime time = DateTime.Now;
                row[1] = Action;
                // Short date ("d") and long time ("T") follow the thread's current culture, which
                // is German during a conversion.
                row[2] = time.Date.ToString("d");
                row[3] = time.ToString("T");
                idx = listBoxAction.Rows.Add(row);
                // The icon is set on the grid cell after the row is added; the row[0] assignments
                // below do not reach the grid, because the row has already been added, and are
                // only used for the log line.
                switch (level)
                {
                    case SeverityLevels.None:
                        listBoxAction.Rows[idx].Cells[0].Value = iconNone;
                        row[0] = "";
                        break;
                    case SeverityLevels.Success:
                        listBoxAction.Rows[idx].Cells[0].Value = iconSuccess;
                        row[0] = GlobalResources.Success;
                        break;
                    case SeverityLevels.Error:
                    // Error, Abort and DebugError share the error icon; any level not listed here
                    // falls to the info icon.
                    case SeverityLevels.Abort:
                    case SeverityLevels.DebugError:
                        listBoxAction.Rows[idx].Cells[0].Value = iconError;
                        row[0] = GlobalResources.Error;
                        break;
                    case SeverityLevels.Warning:
                    case SeverityLevels.DebugWarning:
                        listBoxAction.Rows[idx].Cells[0].Value = iconWarning;
                        row[0] = GlobalResources.Warning;
                        break;
                    default:
                        row[0] = GlobalResources.Info;
                        listBoxAction.Rows[idx].Cells[0].Value = iconInfo;
                        break;
                }
                // Setting the current cell scrolls the new row into view; clearing it right after
                // removes the visible selection.
                listBoxAction.CurrentCell = listBoxAction.Rows[idx].Cells[1];

                listBoxAction.CurrentCell = null;
                // Processes pending window messages so that the grid repaints during a long
                // conversion on the UI thread; input events such as clicks are processed here too.
                Application.DoEvents();
            }

            if (LogWR != null)
            {
                try
                {
                    if (Action.Trim().Length == 0)
                    {
                        LogWR.WriteLine("");
                    }
                    else
                    {
                        // The log line has the form "<date> <time> - Error:\tmessage",
                        // tab-separated before the message.
                        string time_col = row[2] + " " + row[3];
                        string log_out_line = time_col + " - " + row[0] + ":\t" + row[1];
                        LogWR.WriteLine(log_out_line);
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Only a writer that has already been disposed is tolerated; the failure goes
                    // to Trace and the row stays in the grid.
                    Trace.WriteLine("Could not write to log file.");
                }
            }
            return;
        }






        /// <summary>
        /// Loads all required icon bitmaps
        /// </summary>
        private void LoadIcons()
        {
            // Note: this is a pretty awkward way of retrieving icons from resources 
            if (iconNone == null)
            {
                // Icons are read from resources embedded in the assembly of the runtime type; a
                // null stream leaves the field null, so loading is tried again on the next call.
                Stream iconStream = this.GetType().Assembly.GetManifestResourceStream("TagConverter.None.ico");
                if (iconStream != null)
                {
                    // Picks the 16 by 16 image from the icon file to fit the grid's row height.
                    iconNone = new Icon(iconStream, new System.Drawing.Size(16, 16));
                }
            }
            if (iconError == null)
            {
                Stream iconStream = this.GetType().Assembly.GetManifestResourceStream("TagConverter.ICO_PE_InfoError.ico");
                if (iconStream != null)
                {
                    iconError = new Icon(iconStream, new System.Drawing.Size(16, 16));
                }
            }
            if (iconInfo == null)
            {
                Stream iconStream = this.GetType().Assembly.GetManifestResourceStream("TagConverter.ICO_PE_InfoInformation.ico");
                if (iconStream != null)
                {
                    iconInfo = new Icon(iconStream, new System.Drawing.Size(16, 16));
                }
            }
            if (iconSuccess == null)
            {
                Stream iconStream = this.GetType().Assembly.GetManifestResourceStream("TagConverter.ICO_PE_InfoSuccess.ico");
                if (iconStream != null)
                {
                    iconSuccess = new Icon(iconStream, new System.Drawing.Size(16, 16));
                }
            }
            if (iconWarning == null)
            {
                Stream iconStream = this.GetType().Assembly.GetManifestResourceStream("TagConverter.ICO_PE_InfoWarning.ico");
                if (iconStream != null)
                {
                    iconWarning = new Icon(iconStream, new System.Drawing.Size(16, 16));
                }
            }
        }

        /// <summary>
        /// Gives error messages by passing a ConverterStates parameter.
        /// </summary>
        /// <param name="state">State of the converter</param>
        public void WriteError(ConverterStates state)
        {
            // ConverterStates is tested as a set of bit flags: each set flag adds its own error
            // row, in the order listed, so ConnectionNameMissing | SelectedCycleMissing produces
            // two rows.
            if ((state & ConverterStates.ConnectionTypeInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrConnTypeInvalid);
            }
            if ((state & ConverterStates.OutputFormatInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrOutFmtInvalid);
            }
            if ((state & ConverterStates.InputFormatInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrInFmtInvalid);
            }
            if ((state & ConverterStates.InitializationInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrInitInvalid);
            }
            if ((state & ConverterStates.InputStreamInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrInputStream);
            }
            if ((state & ConverterStates.ConnectionOutputStreamInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrConnOutputStream);
            }
            if ((state & ConverterStates.TagOutputStreamInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrTagOutputStream);
            }
            if ((state & ConverterStates.UnsupportedTagOutputStreamInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrUTagOutputStream);
            }
            if ((state & ConverterStates.AdressFormatInvalid) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrAddrFmtInvalid);
            }
            if ((state & ConverterStates.ConnectionNameMissing) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrNoConnName);
            }
            if ((state & ConverterStates.SelectedCycleMissing) != 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrNoCycle);
            }
        }
        #endregion

        #region Virtual functions

        /// <summary>
        /// Virtual funtion called by btStart_click. Starts conversion.
        /// 
        /// Note: should maybe be converted to abstract method
        /// </summary>
        /// <param name="fi">FileInfo object of source file.</param>
        /// <returns>conversion success</returns>
        protected virtual bool StartConversion(FileInfo fi)
        {
            // Base implementation reports failure, which makes Do_btStart_Click log "Conversion
            // failed" unless a derived class overrides it.
            return false;
        }

        /// <summary>
        /// Virtual funtion called by main window for determining which converter form the given input file.
        /// 
        /// Note: should maybe be converted to abstract method
        /// </summary>
        /// <param name="strFileName">Source file name.</param>
        /// <returns></returns>
        public virtual bool IsMyFileType(string strFileName)
        {
            // Base implementation claims no file type, so only derived converters are ever picked
            // for a given input file.
            return false;
        }

        /// <summary>
        /// Virtual funtion called by main window for the location th help file,
        /// as it is differently for the different converters.
        /// </summary>
        protected virtual string GetHelpSite()
        {
            // An empty topic makes Help.ShowHelp open the help file without a specific page.
            return "";
        }

        /// <summary>
        /// Virtual funtion for retrieval of the converter object.
        /// 
        /// Is needed atm because the ITagConverter object lives in the base class.
        /// (which should be changend)
        /// </summary>
        protected virtual ITagConverter TagConverter
        { 
            get 
	        { 
		        // Base returns null; CheckConfigForStart, CreateConnectionFile and the xlsx step
		        // dereference this property, so derived classes supply the converter here.
		        return null;
	        } 
        }

        /// <summary>
        /// Virtual function for getting the ResX name of the converter.
        /// 
        /// (Needed for testing purpose & code generation)
        /// 
        /// IMPORTANT: Should never be called if class was correctly derived
        /// </summary>
        protected virtual string ResXName
        {
            get
            {
                // Base returns null; a derived class supplies its resource name.
                return null;
            }
        }

        /// <summary>
        /// DEBUG ONLY
        /// 
        /// Creates a ResX file with the resource (=file content of the src file)
        /// as byte array.
        /// </summary>
        /// <param name="CONVERTERNAME"></param>
        protected virtual void CreateTestResX(string CONVERTERNAME)
        {
            // Walks up from the source file's folder until the last name taken is "Sources": for
            // X\Sources\Conv\sub\file, the loop ends with root = X, the folder that contains
            // Sources.
            string root = Path.GetDirectoryName(this.SourceFileName);
            string rootfolder = root;
            while (rootfolder != "Sources")
            {
                rootfolder = Path.GetFileName(root);
                DirectoryInfo parentDir = Directory.GetParent(root);
                root = parentDir.FullName;
            }

            string[] targetFolders =  Directory.GetDirectories(root, "Targets", SearchOption.TopDirectoryOnly);
            // Takes the first match; the Targets and Sources folders must both sit directly under
            // root, and each needs a subfolder named after the converter, or indexing [0] fails.
            string targetFolder = targetFolders[0];

            string[] sourceFolders = Directory.GetDirectories(root, "Sources", SearchOption.TopDirectoryOnly);
            string sourceFolder = sourceFolders[0];

            string[] sourceSubFolders = Directory.GetDirectories(sourceFolder, CONVERTERNAME, SearchOption.TopDirectoryOnly);
            string sourceSubFolder = sourceSubFolders[0];

            string[] targetSubFolders = Directory.GetDirectories(targetFolder, CONVERTERNAME, SearchOption.TopDirectoryOnly);
            string targetSubFolder = targetSubFolders[0];

            // Every file below the converter's source folder is included, but only target files
            // whose names match *Tags.* or *Unsupported.* are included.
            string[] sourceSubSubFiles = Directory.GetFiles(sourceSubFolder, "*.*", SearchOption.AllDirectories);

            string[] targetSubSubFiles1 = Directory.GetFiles(targetSubFolder, "*Tags.*", SearchOption.AllDirectories);
            string[] targetSubSubFiles2 = Directory.GetFiles(targetSubFolder, "*Unsupported.*", SearchOption.AllDirectories);

            List<String> targetSubSubFiles = new List<string>(targetSubSubFiles1.Length + targetSubSubFiles2.Length);
            targetSubSubFiles.AddRange(targetSubSubFiles1);
            targetSubSubFiles.AddRange(targetSubSubFiles2);


            // Writes to the temp directory, e.g. TC_XTagConverter.resx for CONVERTERNAME "X",
            // replacing any earlier file of that name.
            string tempPath = Path.Combine(Path.GetTempPath(), "TC_" + CONVERTERNAME + "TagConverter.resx");
            ResXResourceWriter resourceWriter = new ResXResourceWriter(tempPath);
            foreach (String source in sourceSubSubFiles)
            {
                // The key is the path relative to Sources with separators replaced:
                // X\Sources\Conv\a\in.csv becomes "Sources_Conv_a_in.csv", and the file bytes are
                // stored under it.
                string key = source.Remove(0, sourceFolder.Length + 1);
                key = key.Replace(Path.DirectorySeparatorChar, '_');
                key = "Sources"+'_' + key;
                resourceWriter.AddResource(key, File.ReadAllBytes(source));
            }

            foreach (String target in targetSubSubFiles)
            {
                // Target keys are built the same way relative to Targets, so sources and targets
                // cannot collide thanks to their prefixes.
                string key = target.Remove(0, targetFolder.Length + 1);
                key = key.Replace(Path.DirectorySeparatorChar, '_');
                key = "Targets"+'_'+key;
                resourceWriter.AddResource(key, File.ReadAllBytes(target));
            }

            if (resourceWriter != null)
            {
                // Generate writes the collected resources to the file before Close releases it.
                resourceWriter.Generate();
                resourceWriter.Close();
            }
        }

        #endregion

        /// <summary>
        /// Checks an exception if it is security relevant
        /// and sets the error text if true
        /// </summary>
        /// <param name="E">Exception</param>
        /// <returns>true if the exception is a security exception, else false</returns>
        private bool CheckException(Exception E)
        {
            bool b = false;
            // Only a SecurityException is shown to the user and reported as handled; callers deal
            // with every other exception themselves.
            if (E is SecurityException)
            {
                MessageBox.Show(GlobalRes.GetString("SecurityFail"),
                        this.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                b = true;
            }
            return b;
        }

        /// <summary>
        /// Determines the output file names based on connection name and output format
        /// </summary>
        /// <returns>false if no connection name is given, else true</returns>
        private bool TestTargetFilePaths(OutputFormats outputFormat)
        {
            // All names are cleared first, so a format not handled below leaves them empty.
            ConnFileName = TagFileName = ErrTagFileName = String.Empty;

            // Reads the connection name again from the text box, so the text box wins over any
            // value set earlier through SetConnectionName.
            ConnectionName = textConnection.Text;
            // enable connection names with whitespace, until name is made valid!!!
            ConnectionName = ConnectionName.Replace("\\", "");

            // An empty name, including one that consisted only of backslashes, aborts the run.
            if (ConnectionName.Length == 0)
            {
                WriteAction(SeverityLevels.Error, GlobalResources.ErrNoConnName);
                return false;
            }

            // Guarantees the separator before the names are appended, e.g. "C:\Out" becomes
            // "C:\Out\".
            if (!DestPath.EndsWith("\\"))
                DestPath += "\\";
            string sOT = "";
            // The suffix comes from the outputType field, which Do_btStart_Click has just set from
            // the combo, not from a parameter.
            switch (outputType)
            {
                case OutputTypes.HMITagsforPanels:
                    sOT = "_PanelRTAdv";
                    break;
                case OutputTypes.HMITagsforSCADA:
                    sOT = "_RTProf";
                    break;
                default:
                    sOT = "";
                    break;
            }
            string sOF = "";
            switch (outputFormat)
            {
                // WinCC flexible writes three CSV files next to the log: for connection "Line1"
                // the tags go to "<dest>\Line1_Tags.csv" and unsupported ones to
                // "<dest>\Line1_Unsupported.csv".
                case OutputFormats.WinCCflexibleV1x:
                    // example file name: DestPath\Connectionname_Connection.csv
                    ConnFileName = DestPath + ConnectionName + "_Connection.csv";
                    TagFileName = DestPath + ConnectionName + "_Tags.csv";
                    ErrTagFileName = DestPath + ConnectionName + "_Unsupported.csv";
                    LogFileName = DestPath + ConnectionName + sOT + ".log";
                    // The xlsx targets are cleared because WinCC flexible output stays in CSV
                    // form.
                    xlsxTagFileName = string.Empty;
                    xlsxErrTagFileName = string.Empty;
                    break;
                case OutputFormats.TIAPortalV11:
                case OutputFormats.TIAPortalV11SP1:
                    // For example, TIA Portal V11 SP1 with SCADA output and connection "Line1"
                    // gives the log name "<dest>\Line1_RTProf_V11SP1.log".
                    sOF = (outputFormat == OutputFormats.TIAPortalV11SP1) ? "_V11SP1" : "_V11";
                    // GetTempFileName creates an empty file and returns its path; CreateTagStreams
                    // then overwrites it, and Do_btStart_Click deletes it after the xlsx
                    // conversion.
                    TagFileName = System.IO.Path.GetTempFileName();
                    ErrTagFileName = System.IO.Path.GetTempFileName();
                    LogFileName = DestPath + ConnectionName + sOT + sOF + ".log";
                    break;
            }
            return true;
        }

        /// <summary>
        /// Create file streams.
        /// </summary>
        /// <returns>true if stream could be created, else false</returns>
        private bool CreateTagStreams()
        {
            // Returns true only when both output writers were created; the input reader is
            // optional.
            bool bOK = false;

            Exception ExLast = null;

            // open input file stream
            try
            {
                FileInfo fiSrc = new FileInfo(SrcFileName);
                // .XML and .L5X sources are not opened here, so InputSR stays null for them after
                // the previous run's cleanup.
                if (!(fiSrc.Extension.ToUpperInvariant().Equals(".XML") ||
                    fiSrc.Extension.ToUpperInvariant().Equals(".L5X")))
                {
                    FileStream fsIn = new FileStream(SrcFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (fiSrc.Extension.ToUpperInvariant().Equals(".DIF"))
                    {
                        // .DIF files are decoded with code page 858; every other text source uses
                        // Encoding.Default, the system's default code page.
                        InputSR = new StreamReader(fsIn, Encoding.GetEncoding(858));
                    }
                    else
                    {
                        InputSR = new StreamReader(fsIn, Encoding.Default);
                    }
                }
            }
            catch (System.IO.IOException Ex)
            {
                ExLast = Ex;
            }
            catch (ArgumentException Ex)
            {
                ExLast = Ex;
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExLast = Ex;
            }
            catch (SecurityException Ex)
            {
                ExLast = Ex;
            }
            catch (System.NotSupportedException Ex)
            {
                ExLast = Ex;
            }
            if (ExLast != null)
            {
                // A failure to open the input is shown in a message box and as an error row, and
                // no output file is created.
                MessageBox.Show(ExLast.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                WriteAction(SeverityLevels.Error, GlobalResources.failOpenInput);
                return false;
            }
            
            // open output file streams
            ExLast = null;
            try
            {
                // FileMode.Create truncates existing files, so results of a previous run with the
                // same names are overwritten.
                FileStream Tfs = new FileStream(TagFileName, FileMode.Create, FileAccess.Write);
                TagWR = new StreamWriter(Tfs);
                // If this second open fails, TagWR is already open; Do_btStart_Click closes it
                // because it is non-null.
                FileStream Etfs = new FileStream(ErrTagFileName, FileMode.Create, FileAccess.Write);
                ErrTagWR = new StreamWriter(Etfs);
                bOK = true;
            }
            catch (System.IO.IOException Ex)
            {
                ExLast = Ex;
            }
            catch (ArgumentException Ex)
            {
                ExLast = Ex;
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExLast = Ex;
            }
            catch (SecurityException Ex)
            {
                ExLast = Ex;
            }
            catch (System.NotSupportedException Ex)
            {
                ExLast = Ex;
            }
            if (ExLast != null)
            {
                // Shows the exception text, then reports the tag-file failure in the grid.
                MessageBox.Show(ExLast.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                bOK = false;
                WriteAction(SeverityLevels.Error, GlobalResources.failCreateTagFile);
            }
            return bOK;
        }

        /// <summary>
        /// Create connection file for WinCC flexible.
        /// </summary>
        /// <returns>true if file creation was successful, else false</returns>
        private bool CreateConnectionFile()
        {
            // Sets up the shared converter for WinCC flexible, then writes the connection file
            // only if the converter reports OK for connection output.
            bool bOK = false;

            Exception ExLast = null;
            try
            {
                WriteAction(SeverityLevels.Info, GlobalResources.infoCreateConnFile + " " + ConnFileName);
                FileStream Cfs = new FileStream(ConnFileName, FileMode.Create, FileAccess.Write);
                ConnWR = new StreamWriter(Cfs);
                // The converter gets the connection writer, format, name and connection type
                // before its readiness is queried, since CanCreateConnectionOutput is read after
                // these assignments.
                TagConverter.ConnectionOutputStream = ConnWR;
                TagConverter.OutputFormat = OutputFormats.WinCCflexibleV1x;
                TagConverter.ConnectionName = this.ConnectionName;
                // The connection type is parsed from comboConnection's text at the time of the
                // start.
                TagConverter.ConnectionType = ConnectionTypesTypeConverter.StringToType(comboConnection.Text);

                if (TagConverter.CanCreateConnectionOutput == ConverterStates.OK)
                {
                    TagConverter.CreateConnectionOutput(SrcFileName);
                    bOK = true;
                }
                else
                {
                    bOK = false;
                    // Lists every flagged reason as its own error row through WriteError.
                    WriteError(TagConverter.CanCreateConnectionOutput);
                }
                // The file is closed here in both branches, while ConnWR itself is left assigned.
                ConnWR.Close();
                Cfs.Close();
            }
            catch (System.IO.IOException Ex)
            {
                ExLast = Ex;
            }
            catch (ArgumentException Ex)
            {
                ExLast = Ex;
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExLast = Ex;
            }
            catch (SecurityException Ex)
            {
                ExLast = Ex;
            }
            catch (System.NotSupportedException Ex)
            {
                ExLast = Ex;
            }
            // Any caught exception turns into a single error row naming the connection file.
            if (ExLast != null)
            {
                bOK = false;
                WriteAction(SeverityLevels.Error, GlobalResources.failCreateConnFile + " " + ConnFileName + "!");
            }
            return bOK;
        }

        /// <summary>
        /// Exit application if button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Ends the whole application, not just this control.
            Application.Exit();
        }

        /// <summary>
        /// Actions when mouse over start button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btStart_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Actions when mouse leaves start button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btStart_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Actions when mouse over exit button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Actions when mouse leaves exit button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Event handler, called when state of checkbox changed.
        /// 
        /// Makes the language selection for the comments visible and 
        /// invisible accodingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkComment_CheckedChanged(object sender, EventArgs e)
        {
            // The language combo and its label are shown only while comments are enabled.
            if (checkComment.Checked)
            {
                comboCommentLang.Visible = true;
                label4.Visible = true;
            }
            else
            {
                comboCommentLang.Visible = false;
                label4.Visible = false;
            }
        }

        /// <summary>
        /// Event handler, called when comment language selection in the combobox changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboCommentLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores the selection changes caused while reloadCommentLangCombo refills the list.
            if (bLoadingCommentLangs)
                return;

            // Compares display names because the combo holds only display names.
            string currLang = this.CommentsLanguage();

            // Maps the shown display name back to its culture name, e.g. the display name of
            // "fr-FR" sets shortLang to "fr-FR"; with no match shortLang keeps its previous value.
            foreach (String commentLang in commentLangsShort)
            {
                String displayName = getLangDisplayName(commentLang);
                if (currLang == displayName)
                {
                    shortLang = commentLang;
                    break;
                }
            }
        }

        /// <summary>
        /// Writes a message to the log file.
        /// </summary>
        /// <param name="MessageIndex"></param>
        /// <param name="Param"></param>
        /// <param name="Level"></param>
        private void log(string MessageIndex, string Param, int Level)
        {
            // Forwards a message key, an optional parameter and a level; the run uses 0 for
            // progress, 1 for unsupported counts, 2 for warnings and 3 for errors.
            LogTarget.Log(MessageIndex, Param, Level);
        }

        /// <summary>
        /// Writes a message to the log file.
        /// </summary>
        /// <param name="MessageIndex"></param>
        /// <param name="Level"></param>
        private void log(string MessageIndex, int Level)
        {
            // Overload without a parameter, used for failures and fixed texts.
            LogTarget.Log(MessageIndex, Level);
        }

        /// <summary>
        /// Reloads the language item of the combobox for the comments corresponding
        /// to the languages initialize in the constructor.
        /// </summary>
        private void reloadCommentLangCombo()
        {
            // The flag is raised only while the items are cleared and added, and lowered before
            // the text is set, so a real selection still reaches the handler.
            bLoadingCommentLangs = true;
            String curLang = "";
            string selectString = "";
            comboCommentLang.Items.Clear();
            foreach (String commentLang in commentLangsShort)
            {
                String displayName = this.getLangDisplayName(commentLang);
                comboCommentLang.Items.Add(displayName);
                // An item is preselected only if one of the culture names equals curLang.
                if (commentLang == curLang)
                {
                    selectString = displayName;
                }
            }
            bLoadingCommentLangs = false;
            if (!String.IsNullOrEmpty(selectString))
            {
                comboCommentLang.Text = selectString;
            }
        }

        /// <summary>
        /// Gets the long name of the language comment from the short name.
        /// </summary>
        /// <param name="strShortLang">Language short name (e.g. de-DE)</param>
        /// <returns>Long (=original) language name</returns>
        private string getLangDisplayName(string strShortLang)
        {
            // "??" is the fallback text; the CultureInfo constructor throws for a name that is not
            // recognised.
            string retString = "??";
            System.Globalization.CultureInfo info = new System.Globalization.CultureInfo(strShortLang);
            if (info != null)
            {
                // DisplayName depends on the installed .NET UI language, so the same culture name
                // can give different texts on different systems.
                retString = info.DisplayName;
            }
            return retString;
        }

        /// <summary>
        /// Action for when the output type combo box has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OutputTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Does nothing while TagConverter is null, which is the case in this base class.
            if (TagConverter != null)
            {
                {
                    string newSelValue = OutputTypeCombo.Text;
                    if (!String.IsNullOrEmpty(newSelValue))
                    {
                        // An empty text, as while the items are being reloaded, is skipped.
                        this.OutputType = OutputTypesTypeConverter.StringToType(newSelValue);
                        // The connection type is synced from its combo before CheckConfigForStart
                        // evaluates the DF1 and MODBUS rule.
                        TagConverter.ConnectionType = ConnectionTypesTypeConverter.StringToType(comboConnection.Text);
                        CheckConfigForStart();
                    }
                }
            }
        }

        private void OutputTypeCombo_ChangeUICues(object sender, UICuesEventArgs e)
        {
            // Re-runs the start check whenever the combo's focus or keyboard cues change.
            CheckConfigForStart();
        }
        #region localization functions

        /// <summary>
        /// Work in progress...
        /// 
        /// Should do the needed localization for languages except english.
        /// </summary>
        public virtual void Localize()
        {
            //
            // In accordance with the C# recommendations I am using a resource manager
            // for the individual .rec items. 
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AbstractConverter));


            // Re-applies resources for the current UI culture; for each combo with items, the
            // selected index is saved, the items are reloaded, and the index is restored, because
            // clearing the items drops the selection.
            resources.ApplyResources(this.label1, "label1");
            resources.ApplyResources(this.comboConnection, "comboConnection");
            resources.ApplyResources(this.label2, "label2");
            resources.ApplyResources(this.label3, "label3");
            int iSelectedIndex = this.comboCycle.SelectedIndex;
            resources.ApplyResources(this.comboCycle, "comboCycle");
            this.comboCycle.Items.Clear();
            this.comboCycle.Items.AddRange(new object[] {
            resources.GetString("comboCycle.Items"),
            resources.GetString("comboCycle.Items1"),
            resources.GetString("comboCycle.Items2"),
            resources.GetString("comboCycle.Items3"),
            resources.GetString("comboCycle.Items4"),
            resources.GetString("comboCycle.Items5"),
            resources.GetString("comboCycle.Items6"),
            resources.GetString("comboCycle.Items7")});
            // Restores the index saved before the reload, so the same cycle position stays
            // selected in the new language.
            this.comboCycle.SelectedIndex = iSelectedIndex;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            resources.ApplyResources(this.btChooseDest, "btChooseDest");
            resources.ApplyResources(this.folderBrowserDialogDest, "folderBrowserDialogDest");
            resources.ApplyResources(this.groupBox3, "groupBox3");
            resources.ApplyResources(this.listBoxAction, "listBoxAction");
            resources.ApplyResources(this.Severity, "Severity");
            resources.ApplyResources(this.Message, "Message");
            resources.ApplyResources(this.Date, "Date");
            resources.ApplyResources(this.Time, "Time");
            resources.ApplyResources(this.btStart, "btStart");
            resources.ApplyResources(this.groupBox4, "groupBox4");
            iSelectedIndex = OutputTypeCombo.SelectedIndex;
            resources.ApplyResources(this.OutputTypeCombo, "OutputTypeCombo");
            this.OutputTypeCombo.Items.Clear();
            this.OutputTypeCombo.Items.AddRange(new object[] {
            resources.GetString("OutputTypeCombo.Items"),
            resources.GetString("OutputTypeCombo.Items1")});
            this.OutputTypeCombo.SelectedIndex = iSelectedIndex;
            iSelectedIndex = outputFormatComboBox.SelectedIndex;
            // Here the items are cleared before ApplyResources, while the other combos apply
            // resources first; in both orders the saved index is restored afterwards.
            outputFormatComboBox.Items.Clear();
            resources.ApplyResources(this.outputFormatComboBox, "outputFormatComboBox");
            this.outputFormatComboBox.Items.AddRange(new object[] {
            resources.GetString("outputFormatComboBox.Items"),
            resources.GetString("outputFormatComboBox.Items1")});
            this.outputFormatComboBox.SelectedIndex = iSelectedIndex;
            resources.ApplyResources(this.groupBox5, "groupBox5");
            resources.ApplyResources(this.comboCommentLang, "comboCommentLang");
            resources.ApplyResources(this.checkComment, "checkComment");
            resources.ApplyResources(this.label4, "label4");
            resources.ApplyResources(this.labelAcqMode, "labelAcqMode");
            iSelectedIndex = this.comboMode.SelectedIndex;
            resources.ApplyResources(this.comboMode, "comboMode");
            this.comboMode.Items.Clear();
            this.comboMode.Items.AddRange(new object[] {
            resources.GetString("comboMode.Items"),
            resources.GetString("comboMode.Items1"),
            resources.GetString("comboMode.Items2")});
            this.comboMode.SelectedIndex = iSelectedIndex;
            resources.ApplyResources(this.button1, "button1");
            // Rebuilds the comment language names, which are display names that depend on the UI
            // culture.
            this.reloadCommentLangCombo();
            // Rewrites the format and type combos from the stored fields, so their text matches
            // the current enum values after the item lists were replaced.
            outputFormatComboBox.Text = OutputFormatsTypeConverter.TypeToString(OutputFormat);
            OutputTypeCombo.Text = OutputTypesTypeConverter.TypeToString(OutputType);
        }
        #endregion
    }
}
