/*
 * Runs the conversion for Modbus register text files from this form. It adds an address-format
 * list to the shared settings group. StartConversion copies the form's settings, streams,
 * connection type and address format onto one lazily created ModbusTagConverter, checks that the
 * converter is ready, and then converts. Localize rebuilds the address-format list in the current
 * culture and keeps the user's choice.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Resources;
using System.Drawing;

namespace TagConverterLegacy
{
	/// <summary>
    /// Schnittstelle von der abgeleiteten Klasse Modbus
	/// zur übergeordneten Klasse AbstractConverter
    /// , hauptsächlich um adressFormatPattern zu belegen
	/// </summary>
	public class Modbus : AbstractConverter
	{
		#region Initialisierung

        /// <summary>
		/// Drop down list box of all possible Adress format patterns
		/// </summary>
        public ComboBox comboAddressFormat;

        /// <summary>
        /// Titel path of the address format pattern list box
        /// </summary>
        private Label labelAF;

        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Modbus()
		{
			InitializeComponent();
            // Preselects the second connection entry and the first address format; the designer
            // adds two items to each list.
            if (this.comboConnection.Items.Count > 0) this.comboConnection.SelectedIndex = 1;
            this.comboAddressFormat.SelectedIndex = 0;
		}
		#endregion //Initialisierung

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Modbus));
            this.comboAddressFormat = new System.Windows.Forms.ComboBox();
            this.labelAF = new System.Windows.Forms.Label();
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.comboAddressFormat);
            this.groupBox5.Controls.Add(this.labelAF);
            this.groupBox5.Controls.SetChildIndex(this.comboCycle, 0);
            this.groupBox5.Controls.SetChildIndex(this.checkComment, 0);
            this.groupBox5.Controls.SetChildIndex(this.comboCommentLang, 0);
            this.groupBox5.Controls.SetChildIndex(this.labelAF, 0);
            this.groupBox5.Controls.SetChildIndex(this.comboAddressFormat, 0);
            this.groupBox5.Controls.SetChildIndex(this.label2, 0);
            this.groupBox5.Controls.SetChildIndex(this.comboConnection, 0);
            this.groupBox5.Controls.SetChildIndex(this.label3, 0);
            this.groupBox5.Controls.SetChildIndex(this.textConnection, 0);
            this.groupBox5.Controls.SetChildIndex(this.label1, 0);
            this.groupBox5.Controls.SetChildIndex(this.comboMode, 0);
            // 
            // textConnection
            // 
            resources.ApplyResources(this.textConnection, "textConnection");
            // 
            // comboConnection
            // 
            this.comboConnection.Items.AddRange(new object[] {
            resources.GetString("comboConnection.Items"),
            resources.GetString("comboConnection.Items1")});
            // 
            // textDestination
            // 
            resources.ApplyResources(this.textDestination, "textDestination");
            // 
            // comboAddressFormat
            // 
            resources.ApplyResources(this.comboAddressFormat, "comboAddressFormat");
            this.comboAddressFormat.BackColor = System.Drawing.Color.WhiteSmoke;
            this.comboAddressFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAddressFormat.Items.AddRange(new object[] {
            resources.GetString("comboAddressFormat.Items"),
            resources.GetString("comboAddressFormat.Items1")});
            this.comboAddressFormat.Name = "comboAddressFormat";
            // 
            // labelAF
            // 
            resources.ApplyResources(this.labelAF, "labelAF");
            this.labelAF.Name = "labelAF";
            // 
            // Modbus
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "Modbus";
            this.Load += new System.EventHandler(this.Modbus_Load);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion //Vom Windows Form-Designer generierter Code
        private void Modbus_Load(object sender, EventArgs e)
        {
        }

        #region Hilfsfunktionen
        /// <summary>
        /// Return an additional string for the url of the application online help
        /// </summary>
        /// <returns></returns>
        protected override string GetHelpSite()
        {
            // A fixed relative help path returned to the base class; it is not built from any
            // state.
            return ("5853045899\\5859129227e.htm");
        }
        #endregion //Hilfsfunktionen

        #region Grundfunktionen
        /// <summary>
        /// startet die Ausfhrung der Grundfunktionen
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        protected override bool StartConversion(FileInfo fi)
        {
            bool ok = false;
            InputFormats InputFormat = InputFormats.UNKNOWN;
            ConverterStates error;
            //
            // Dateityp festlegen
            //
            string strInputFormat = fi.Extension.ToUpperInvariant();
            // Only a .TXT extension, in any letter case, gives the TXT format. Any other extension
            // stays UNKNOWN, and the converter's readiness check then flags InputFormatInvalid.
            switch (strInputFormat)
            {
                case ".TXT":
                    InputFormat = InputFormats.TXT;
                    break;
            }
            //
            // TAG-Konvertierung vorbereiten
            //
            this.TagConverter.ConvertedTags = 0;
            // The counters are cleared because the converter instance is reused for every file.
            this.TagConverter.UnsupportedTags = 0;
            this.TagConverter.ConnectionName = this.ConnectionName;
            this.TagConverter.SelectedCycle = this.SelectedCycle;
            this.TagConverter.Info = this;
            this.TagConverter.InputFormat = InputFormat;
            this.TagConverter.OutputFormat = OutputFormat;
            this.TagConverter.OutputType = OutputType;
            this.TagConverter.InputStream = this.InputSR;
            this.TagConverter.TagsOutputStream = this.TagWR;
            this.TagConverter.UnsupportedTagsOutputStream = this.ErrTagWR;
            //
            // Modbus-spezifische Parameter speichern
            //
            ModbusTagConverter mbTagConverter = this.TagConverter as ModbusTagConverter;
            // The Modbus settings are converted from the text shown in each combo box. They must
            // be assigned before CanConvertTags, because the Modbus readiness check tests both the
            // connection type and the address pattern, and the pattern starts as UNKNOWN.
            mbTagConverter.ConnectionType = ConnectionTypesTypeConverter.StringToType(this.comboConnection.Text);
            mbTagConverter.AdressFormatPattern = AdressFormatPatternsTypeConverter.StringToType(this.comboAddressFormat.Text);
            //
            // Dateien verarbeiten
            // 
            error = this.TagConverter.CanConvertTags;
            // Any flag other than FullyFunctional is reported through WriteError, and no
            // conversion is attempted.
            if (error == ConverterStates.FullyFunctional)
            {
                ok = this.TagConverter.ConvertTags();
                if (ok)
                {
                    //
                    // Abschlussmeldung OK
                    //
                }
                else
                {
                    //
                    // Fehler aufgetreten
                    //
                    //
                    // Dateiinhalt ist fehlerhaft
                    //
                    WriteAction(SeverityLevels.Error, ModbusPlugin.Resources.GlobalResources.BadSourceFile);
                }
            }
            else
            {
                //
                // Parameter stimmen überhaupt nicht
                //
                this.WriteError(error);
            }
            return ok;
        }

        protected override ITagConverter TagConverter
        {
            get
            {
                // The converter is created lazily and reused afterwards. The Modbus-specific cast
                // in StartConversion relies on this getter always creating a ModbusTagConverter.
                if (this.tagConverter == null)
                {
                    this.tagConverter = new ModbusTagConverter();
                }
                return this.tagConverter;
            }
        }
        #endregion //Grundfunktionen

        #region Spezielle Dateifunktionen
        public override bool IsMyFileType(string strFileName)
        {
            // Delegates the check to the converter, which reads the file's first non-blank line.
            return (this.TagConverter as ModbusTagConverter).IsMyFileType(strFileName);
        }
        #endregion //Spezielle Dateifunktionen

        #region Lokalisierung

        protected override string ResXName
        {
            get
            {
                return "MODBUS";
            }
        }
        
        public override void Localize()
        {
            base.Localize();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Modbus));
            // The selected index is saved before the list is rebuilt in the new culture and
            // restored afterwards. Clearing the list first keeps the old-language items from
            // remaining next to the new ones.
            int iAF = this.comboAddressFormat.SelectedIndex;
            resources.ApplyResources(this.comboAddressFormat, "comboAddressFormat");
            this.comboAddressFormat.Items.Clear();
            this.comboAddressFormat.Items.AddRange(new object[] {
            resources.GetString("comboAddressFormat.Items"),
            resources.GetString("comboAddressFormat.Items1")});
            this.comboAddressFormat.SelectedIndex = iAF;
            resources.ApplyResources(this.labelAF, "labelAF");
        }

        #endregion //Lokalisierung
    }
}
