/*
 * Runs the conversion for .L5K files from this form. It creates one ABL5KTagConverter on first use
 * and keeps it for later runs. StartConversion hands that converter the form's settings and
 * streams, asks whether it can convert, and only then converts. A failed readiness check or a
 * failed conversion is reported through the base class's reporting methods.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

namespace TagConverterLegacy
{
	/// <summary>
	/// Zusammenfassung für ABL5K.
	/// </summary>
	public class ABL5k : AbstractConverter
	{
        #region Initialisierung
        /// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the designer layout, then preselects the first connection entry, which is the
		/// only item the designer adds to that list.
		/// </summary>
		public ABL5k()
		{
			//
			// Erforderlich für die Windows Form-Designer-Unterstützung
			//
			InitializeComponent();

			this.comboConnection.SelectedIndex = 0;
		}
        #endregion //Initialisierung

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf mit dem Code-Editor nicht geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ABL5k));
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
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(204)), ((System.Byte)(204)));
            this.Name = "ABL5k";
            this.Load += new System.EventHandler(this.ABL5K_Load);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion //Vom Windows Form-Designer generierter Code

        #region Hilfsfunktionen

        /// <summary>
        /// Return an additional string for the url of the application online help
        /// </summary>
        /// <returns></returns>
        protected override string GetHelpSite()
        {
            // A fixed relative help path returned to the base class; it is not built from any
            // state.
            return ("5853045899\\5858855051e.htm");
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
            // Only a .L5K extension sets a known format, in any letter case because of the
            // upper-casing. Any other extension leaves UNKNOWN, and the readiness check below
            // decides what happens next.
            switch (strInputFormat)
            {
                case ".L5K":
                    InputFormat = InputFormats.L5K;
                    break;
            }
            //
            // TAG-Konvertierung vorbereiten
            //
            this.TagConverter.ConvertedTags = 0;
            // The counters are reset because the same converter instance is reused across runs.
            // Every setting and stream must be handed over before CanConvertTags is read, since
            // that check works on these values.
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
            // Dateien verarbeiten
            // 
            error = this.TagConverter.CanConvertTags;
            // Readiness comes back as a flag value. Anything other than FullyFunctional goes to
            // WriteError, nothing is converted, and the method returns false.
            if (error == ConverterStates.FullyFunctional)
            {
                ok = this.TagConverter.ConvertTags();
                // Only a failed conversion is reported, as a bad source file; success writes no
                // message here.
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
                // The converter is created lazily on first access and stored in the base field, so
                // every later call, IsMyFileType included, works on the same ABL5KTagConverter.
                if (this.tagConverter == null)
                {
                    this.tagConverter = new ABL5KTagConverter();
                }
                return this.tagConverter;
            }
        }
        #endregion //Grundfunktionen

        #region Spezielle Dateifunktionen
        public override bool IsMyFileType(string strFileName)
        {
            // The cast always holds, because the getter only ever creates an ABL5KTagConverter.
            return (this.TagConverter as ABL5KTagConverter).IsMyFileType(strFileName);
        }
        #endregion //Spezielle Dateifunktionen

        #region Lokalisierung
        protected override string ResXName
        {
            get
            {
                return "ABL5K";
            }
        }
        #endregion //Lokalisierung

        #region Nicht verwendete Funktionen
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal, while base disposal runs
			// in both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private void ABL5K_Load(object sender, System.EventArgs e)
        {
        }
        #endregion //Nicht verwendete Funktionen
    }
}
