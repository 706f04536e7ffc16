/*
 * Windows Forms front end for .L5X sources: StartConversion maps the file extension to an input
 * format and copies the connection, cycle, output settings and streams onto a lazily created
 * ABL5XTagConverter. It then loads the source as an XmlDocument for that converter and converts
 * only when the converter's checks pass. Messages come back through this control, which is passed
 * in as Info; failed checks are reported through WriteError.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using ModbusPlugin.Resources;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;

namespace TagConverterLegacy
{
    /// <summary>
    /// L5X Converter class
    /// </summary>
    public class ABL5x : AbstractConverter
    {
        private System.ComponentModel.Container components;

        public ABL5x()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            // The resources add one connection item to the combo inside InitializeComponent, so
            // the items exist only after that call; index 0 selects that single entry.
            comboConnection.SelectedIndex = 0;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new
                          System.ComponentModel.ComponentResourceManager(typeof(ABL5x));
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // textConnection
            // 
            resources.ApplyResources(this.textConnection, "textConnection");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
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
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.Name = "ABL5x";
            this.Load += new System.EventHandler(this.ABL5X_Load);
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
            // The extension comparison ignores case, so "plant.l5x" gives ".L5X"; any other
            // extension leaves the format UNKNOWN.
            switch (fi.Extension.ToUpperInvariant())
            {
                case ".L5X":
                    inputFormat = InputFormats.L5X;
                    break;
            }

            // The converter instance is kept across runs by the TagConverter getter, so the
            // counters and settings are reset and re-copied on each conversion.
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
            TagConverter.UnsupportedTagsOutputStream = this.ErrTagWR;

            // The whole source is parsed into memory from SourceFileName; a malformed file makes
            // XmlDocument.Load throw, and nothing here catches it.
            XmlDocument doc = new XmlDocument();
            doc.Load(SourceFileName);
            (TagConverter as ABL5XTagConverter).InputXmlDoc = doc;

            ConverterStates state = TagConverter.CanConvertTags;
            // CanConvertTags returns flags, and PossibleConvert is 0, so any set flag means a
            // failed check; for example, 0x5 combines InputFormatInvalid and ConnectionTypeInvalid
            // and goes to WriteError.
            if (state == ConverterStates.PossibleConvert)
            {
                bResult = TagConverter.ConvertTags();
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
                // Created on first use; the casts in StartConversion and IsMyFileType expect the
                // instance to be an ABL5XTagConverter.
                if (tagConverter == null)
                {
                    tagConverter = new ABL5XTagConverter();
                }

                return tagConverter;
            }
        }

        public override bool IsMyFileType(string strFileName)
        {
            return (this.TagConverter as ABL5XTagConverter).IsMyFileType(strFileName);
        }

        #endregion Conversion
        #region ResXName

        protected override string ResXName
        {
            get
            {
                return "ABL5X";
            }
        }

        #endregion ResXName

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        private void ABL5X_Load(object sender, System.EventArgs e)
        {

        }
    }
}
