/*
 * Adds a status checkbox and a connection-type choice to the AbstractConverter form, then runs a
 * lazily created ABTagConverter on a chosen file. StartConversion maps the file extension to an
 * input format and copies counters, options and streams from the form onto the converter. It asks
 * CanConvertTags for a state and converts only when that state is PossibleConvert, reporting an
 * error otherwise. IsMyFileType and StartConversion both use the same converter instance returned
 * by TagConverter.
 */
using System.ComponentModel;
using System.IO;
using ModbusPlugin.Resources;

namespace TagConverterLegacy
{
    /// <summary>
    /// ASCII Converter class
    /// </summary>
    public class AB : AbstractConverter
    {
        public System.Windows.Forms.CheckBox checkStatus;
        private System.ComponentModel.Container components;

        public AB()
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            // InitializeComponent adds a resource item to the connection list, so index 0 is
            // valid; StartConversion later reads comboConnection.Text to pick the connection type.
            comboConnection.SelectedIndex = 0;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose; base.Dispose runs in
            // both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new
                          System.ComponentModel.ComponentResourceManager(typeof(AB));
            this.checkStatus = new System.Windows.Forms.CheckBox();
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.checkStatus);
            this.groupBox5.Controls.SetChildIndex(this.comboCycle, 0);
            this.groupBox5.Controls.SetChildIndex(this.checkComment, 0);
            this.groupBox5.Controls.SetChildIndex(this.comboCommentLang, 0);
            this.groupBox5.Controls.SetChildIndex(this.comboConnection, 0);
            this.groupBox5.Controls.SetChildIndex(this.label2, 0);
            this.groupBox5.Controls.SetChildIndex(this.comboMode, 0);
            this.groupBox5.Controls.SetChildIndex(this.label3, 0);
            this.groupBox5.Controls.SetChildIndex(this.textConnection, 0);
            this.groupBox5.Controls.SetChildIndex(this.label1, 0);
            this.groupBox5.Controls.SetChildIndex(this.checkStatus, 0);
            // 
            // comboConnection
            // 
            resources.ApplyResources(this.comboConnection, "comboConnection");
            this.comboConnection.Items.AddRange(new object[] {
            resources.GetString("comboConnection.Items")});
            // 
            // textDestination
            // 
            resources.ApplyResources(this.textDestination, "textDestination");
            // 
            // checkStatus
            // 
            resources.ApplyResources(this.checkStatus, "checkStatus");
            this.checkStatus.Checked = true;
            this.checkStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkStatus.Name = "checkStatus";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.Name = "AB";
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region HelpSite

        protected override string GetHelpSite()
        {
            return "5853045899\\5858855051e.htm";
        }

        #endregion HelpSite

        #region Conversion

        /// <summary>
        /// Start the conversion process
        /// </summary>
        /// <returns>true on success</returns>
        protected override bool StartConversion(FileInfo fi)
        {
            bool bResult = false;

            InputFormats inputFormat = InputFormats.UNKNOWN;
            // The extension is upper-cased, so ".csv" and ".CSV" both map to CSV; any other
            // extension leaves the format UNKNOWN.
            switch (fi.Extension.ToUpperInvariant())
            {
                case ".TXT":
                    inputFormat = InputFormats.TXT;
                    break;
                case ".EAS":
                    inputFormat = InputFormats.EAS;
                    break;
                case ".CSV":
                    inputFormat = InputFormats.CSV;
                    break;
            }

            // Counters are reset on every run so the totals cover only the current file.
            TagConverter.ConvertedTags = 0;
            TagConverter.UnsupportedTags = 0;
            TagConverter.ConnectionName = this.ConnectionName;
            TagConverter.SelectedCycle = this.SelectedCycle;
            TagConverter.Info = this;

            TagConverter.InputFormat = inputFormat;
            TagConverter.OutputFormat = this.OutputFormat;
            TagConverter.OutputType = this.OutputType;

            TagConverter.InputStream = this.InputSR;
            TagConverter.TagsOutputStream = this.TagWR;
            TagConverter.UnsupportedTagsOutputStream = ErrTagWR;

            (TagConverter as ABTagConverter).IgnoreStatusTags = this.checkStatus.Checked;

            (TagConverter as ABTagConverter).ConnectionType = ConnectionTypesTypeConverter.StringToType(this.comboConnection.Text);

            // The state is read only after every property above is set; any state other than
            // PossibleConvert goes to WriteError, and the method returns false without converting.
            ConverterStates state = TagConverter.CanConvertTags;
            if (state == ConverterStates.PossibleConvert)
            {
                bResult = TagConverter.ConvertTags();
                // A false result from ConvertTags is logged as a bad source file error, and that
                // false is returned.
                if (!bResult)
                {
                    WriteAction(SeverityLevels.Error, GlobalResources.BadSourceFile);
                }
            }
            else
            {
                WriteError(state);
            }

            return bResult;
        }
        protected override ITagConverter TagConverter
        {
            get
            {
                // The converter is created once and kept in tagConverter, so the status and
                // connection settings apply to the same instance that IsMyFileType uses.
                if (tagConverter == null)
                {
                    tagConverter = new ABTagConverter();
                }

                return tagConverter;
            }
        }

        public override bool IsMyFileType(string strFileName)
        {
            return (this.TagConverter as ABTagConverter).IsMyFileType(strFileName);
        }

        #endregion Conversion
        #region ResXName

        protected override string ResXName
        {
            get
            {
                return "AB";
            }
        }

        #endregion ResXName

        public override void Localize()
        {
            // checkStatus is declared only in this class, so its resources are reapplied here
            // after base.Localize.
            base.Localize();

            ComponentResourceManager resources =
                new ComponentResourceManager(typeof(AB));

            resources.ApplyResources(this.checkStatus, "checkStatus");
        }

    }
}
