/*
 * Windows Forms page for the Telemecanique converter, offering a single Modicon MODBUS TCP/IP
 * connection type. StartConversion copies the form's settings and streams into a lazily created
 * TelemecaniqueTagConverter, checks CanConvertTags, and only then runs ConvertTags. Check failures
 * go to WriteError, and a false result from the conversion is reported as a bad source file.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using TagConverterPlugin;

namespace TagConverterLegacy
{
	public class Telemecanique : TagConverterLegacy.AbstractConverter
	{
		private System.ComponentModel.Container components = null;

		public Telemecanique()
		{
			InitializeComponent();

			// The combo holds one entry and index 0 is selected, so its text names a connection
			// type when StartConversion parses it.
			this.comboConnection.Items.AddRange(new object[] {
                 ConnectionTypesTypeConverter.TypeToString(ConnectionTypes.Modicon_MODBUS_TCPIP)
             });

            this.comboConnection.SelectedIndex = 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void Telemecanique_Load(object sender, System.EventArgs e)
		{

		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Telemecanique));
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // Telemecanique
            // 
            this.Name = "Telemecanique";
            this.Load += new System.EventHandler(this.Telemecanique_Load);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion
        // HELPSITE Help
        protected override string GetHelpSite()
        {
            return "5853045899\\5859134603e.htm";
        }

        protected override bool StartConversion(System.IO.FileInfo fi)
        {
            bool result = false;

            InputFormats intype = InputFormats.UNKNOWN;

            // Only a .txt extension, in any letter case, maps to TXT input; any other extension
            // leaves UNKNOWN, which CanConvertTags reports as InputFormatInvalid.
            switch (fi.Extension.ToUpperInvariant())
            {
                case ".TXT":
                    intype = InputFormats.TXT;
                    break;
            }

            // Counters are zeroed before each run because the same cached converter instance
            // serves every conversion.
            TagConverter.ConvertedTags = 0;
            TagConverter.UnsupportedTags = 0;
            TagConverter.ConnectionName = ConnectionName;
            TagConverter.SelectedCycle = SelectedCycle;
            TagConverter.Info = this; // output routines to this form
            TagConverter.InputFormat = intype;
            TagConverter.OutputFormat = OutputFormat;
            TagConverter.OutputType = OutputType;
            TagConverter.InputStream = InputSR;
            TagConverter.TagsOutputStream = TagWR;
            TagConverter.UnsupportedTagsOutputStream = ErrTagWR;
            (TagConverter as TelemecaniqueTagConverter).ConnectionType = ConnectionTypesTypeConverter.StringToType(this.comboConnection.Text);

            ConverterStates converterState = TagConverter.CanConvertTags;
            if (converterState == ConverterStates.Go)
            {
                result = TagConverter.ConvertTags();
                if (!result)
                {
                    WriteAction(SeverityLevels.Error, ModbusPlugin.Resources.GlobalResources.BadSourceFile);
                }
            }
            else
            {
                WriteError(converterState);
            }

            return result;
        }

        /// <summary>
        /// Created on first access and kept in tagConverter, so settings from one run remain until
        /// StartConversion overwrites them.
        /// </summary>
        protected override ITagConverter TagConverter
        {
            get
            {
                if (tagConverter == null)
                {
                    tagConverter = new TelemecaniqueTagConverter();
                }

                return tagConverter;
            }
        }

        public override bool IsMyFileType(string strFileName)
        {
            return (TagConverter as TelemecaniqueTagConverter).IsMyFileType(strFileName);
        }

        protected override string ResXName
        {
            get { return "TELEMECANIQUE"; }
        }
    }

}
