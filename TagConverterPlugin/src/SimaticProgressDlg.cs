/*
 * Runs the conversion of a project file into an output file and shows its progress to the user. On
 * load it copies the options into its SimaticPluginCore, checks the output path (length limits,
 * confirmation before overwriting), then calls ConvertCore, LoadData and ThreadStart in that
 * order. It sizes the progress bar from the core's BlockInfoLength before ThreadStart. The core
 * was given this dialog as its progress target and calls back the _Cbf methods, which marshal onto
 * the UI thread to step the bar, set the caption, log localized messages to the parent and finally
 * close the dialog and dispose the core. All visible texts come from a LanguageService and are
 * re-read whenever the language changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using TagConverterDll;
using System.Threading;
using System.IO;
using TagConverterDll.Interfaces;
using Language;
using System.ComponentModel;
using StreamWriter = System.IO.StreamWriter;
using XmlException = System.Xml.XmlException;

namespace TagConverterPlugin
{
    internal partial class SimaticProgressDlg : Form, IConvertionProgress
    {
        S7Classic.IProject m_project;
        private Control theParent;
        public SimaticPluginCore m_Corefunctions { get; set; }

        /// <summary>
        /// Read-only pass-through to the core, so it reflects the core's state at the moment it is
        /// read.
        /// </summary>
        public bool HasCollision
        {
            get
            {
                return m_Corefunctions.HasCollision;
            }
        }
        bool hasCollision;
        #region Attributes (MsgBox text and captions are language dependent)

        /// <summary>
        /// Placeholder text until SetLanguageBindings replaces each of these caption and message
        /// fields. It is called from the constructor and on every language change.
        /// </summary>
        string msgBoxText = "???";
        string msgBoxCaption = "???";
        string captConvDB = "???";
        string captConv = "???";
        string captConv2 = "???";
        string captWrite = "???";
        string captSaveXlsx = "???";
        string consRead = "???";
        string consWrite = "???";
        string cyclOp = "???";
        string captSaveXml = "???";
        /// <summary>
        /// Copied into the core only in the Load handler, so it must be set before the dialog is
        /// shown; later changes do not reach the core.
        /// </summary>
        public bool IncludeStationName;
        public bool KeepComments;
        private LanguageService myLangaugeService = new LanguageService("SimaticProgressDialog");

        #endregion

        /// <summary>
        /// The dialog is passed to SimaticPluginCore as its progress target. SetLanguageBindings
        /// has to run after InitializeComponent because it writes to the labels it creates.
        /// </summary>
        public SimaticProgressDlg(ITCPlugin Parent)
        {
            theParent = Parent;
            // configure UI
            InitializeComponent();
            m_Corefunctions = new SimaticPluginCore(this);

            // Loads the language table with ';' as the separator, for the current language and the
            // listed language names.
            myLangaugeService.ReadInLanguages("\\Plugins\\SimaticS7.lang", ';', myLangaugeService.ActualLanguageString,
                "English (United States);Deutsch (Deutschland);Español (España);Italiano (Italia);Français (France);简体中文 (中国)");
            myLangaugeService.LanguageChanged += MainForm_LanguageChanged;

            SetLanguageBindings();
        }

        /// <summary>
        /// This centers the dialog over the parent using integer halves. For example, a 800x600
        /// parent at (100, 50) and a 500x180 dialog give (250, 260).
        /// </summary>
        private static void centerDialog(Control parent, Form dlg)
        {
            System.Drawing.Point location = new System.Drawing.Point();

            Int32 parentWidth = parent.Width;
            Int32 parentHeight = parent.Height;

            Int32 childWidth = dlg.Width;
            Int32 childHeight = dlg.Height;

            location.X = parent.Left + parentWidth / 2 - childWidth / 2;
            location.Y = parent.Top + parentHeight / 2 - childHeight / 2;

            dlg.Location = location;
        }

        /// <summary>
        /// The Load handler reads OutputFile (including its Length) and ProjectFile, so both must
        /// be assigned before the dialog is shown.
        /// </summary>
        public string OutputFile { get; set; }
        public string ProjectFile { get; set; }
        public S7Classic.IProject Project
        {
            get
            {
                return m_project;
            }
            set
            {
                m_project = value;
            }
        }

        /// <summary>
        /// For individual selection of exported data structures
        /// </summary>
        public SimaticSettings Settings { get; set; }

        public ILanguage Language { get; set; }

        IMessageLog MessageLog
        {
            get
            {
                return TagConverterDll.Application.Instance.MessageLog;
            }
        }

        string CaptionSave { get; set; }

        /// <summary>
        /// Value is zeroed before the new Maximum is set, so a smaller maximum never leaves Value
        /// out of range.
        /// </summary>
        private void setProgressMax(int max)
        {
            this.progressBar1.Value = 0;
            this.progressBar1.Maximum = max;
        }

        private void SimaticProgressDlg_Load(object sender, EventArgs e)
        {
            // Uses Owner as the parent to center on, so the dialog needs an owner when it is
            // shown.
            centerDialog(this.Owner, this);
            m_Corefunctions.Language = this.Language;
            m_Corefunctions.IncludeStationName = IncludeStationName;
            m_Corefunctions.KeepComments = KeepComments;
            m_Corefunctions.Settings = Settings;
            // The one-character placeholder is used when the full name is 260 characters or
            // longer. In that case GetDirectoryName is skipped, and the directory test below still
            // has a string to measure.
            string directoryOfPath = " ";
            if (OutputFile.Length < 260)
            {
                directoryOfPath = Path.GetDirectoryName(OutputFile);
            }
            if (OutputFile.Length >= 260 || directoryOfPath.Length >= 248)
            {
                string sMessage = " Qualified file name must be less than 260 characters and Directory name must be less than 248 characters";
                string sCaption = "The Specified File Path too long";
                if (MessageBox.Show(sMessage, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error) == DialogResult.OK)
                {
                    Close();
                    return;
                }
            }
            // An existing output file is deleted only after the user confirms. Cancel, or a failed
            // delete, closes the dialog before any conversion starts.
            if (File.Exists(OutputFile))
            {
                string sMessage = myLangaugeService.GetLanguageStringByIdentifier("S7_FileAlreadyExist");
                string sCaption = myLangaugeService.GetLanguageStringByIdentifier("S7_CONVERT");
                if (MessageBox.Show(sMessage, sCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                {
                    try
                    {
                        File.Delete(OutputFile);
                    }
                    catch
                    {
                        MessageBox.Show(msgBoxText, msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                        return;
                    }
                }
                else
                {
                    Close();
                    return;
                }
            }
            // The core needs both paths from ConvertCore before LoadData can report its status.
            // Only an Okay status starts the work.
            m_Corefunctions.ConvertCore(ProjectFile, OutputFile);
            ERROR_CODE status = m_Corefunctions.LoadData();
            if (status == ERROR_CODE.Okay)
            {
                // One step per block: a core with 40 blocks gives a range of 0 to 40 advanced by
                // 1. The bar is sized before ThreadStart, so callbacks never step an unsized bar.
                progressBar1.Minimum = 0;
                progressBar1.Maximum  = m_Corefunctions.BlockInfoLength;
                progressBar1.Value = 0;
                progressBar1.Step = 1;
                m_Corefunctions.ThreadStart();
            }
            else if (status == ERROR_CODE.InvalidExtension)
            {
                MessageBox.Show("Invalid Output File Extension, Currently supported .xlsx and .xml", "Invalid extension", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
            else if (status == ERROR_CODE.InvalidDirectory)
            {
                string directory = Path.GetDirectoryName(OutputFile);
                string sMessage = directory + " is invalid output path";
                MessageBox.Show(sMessage, "Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
            else
            {
                // Any status not handled above closes the dialog without a message.
                Close();
            }
        }

        private XlsxColumn[] GetOutputColumns(ILanguage language)
        {
            // Fixed English column headers in this order; the language argument does not affect
            // them.
            return new XlsxColumn[] {new XlsxColumn("Name"),
                                     new XlsxColumn("Connection"),
                                     new XlsxColumn("DataType"),
                                     new XlsxColumn("Address"),
                                     new XlsxColumn("Start value"),
                                     new XlsxColumn("Comment"),
                                     new XlsxColumn("Acquisition mode"),
                                     new XlsxColumn("Acquisition cycle"),
                                     new XlsxColumn("Range Maximum Type"),
                                     new XlsxColumn("Range Maximum"),
                                     new XlsxColumn("Range Minimum Type"),
                                     new XlsxColumn("Range Minimum"),
                                     new XlsxColumn("Linear scaling"),
                                     new XlsxColumn("End value PLC"),
                                     new XlsxColumn("Start value PLC"),
                                     new XlsxColumn("End value HMI"),
                                     new XlsxColumn("Start value HMI")};
        }

        private void PerformStep()
        {
            this.progressBar1.PerformStep();
        }

        /// <summary>
        /// POST a message from the worker thread to be displayed on message log view
        /// </summary>
        public void LogToParent_Cbf(string MessageIdentifier, List<string> Params, int Level)
        {
            // The localized template is followed by each parameter, appended with no separator.
            // Identifier S7Log_ConversionConverting with parameter " Motor1" yields the template
            // text directly followed by " Motor1".
            StringBuilder localizedMessage = new StringBuilder(myLangaugeService.GetLanguageStringByIdentifier(MessageIdentifier));

            if (Params != null)
            {
                foreach (string param in Params)
                    localizedMessage.Append(param);
            }
            // Invoke blocks the calling thread until the parent has logged the text, so messages
            // reach the log in call order.
            MethodInvoker inv = () => (theParent as ILogTarget).Log(localizedMessage.ToString(), Level);
            this.Invoke(inv);
        }
        /// <summary>
        /// Sets the progress dialog caption
        /// </summary>
        /// <param name="Caption"> The new caption text</param>

        private void setCaption(string Caption)
        {
            lblConversionProgress.Text = Caption;
        }
        public void ClosePB_Cbf()
        {
            if (m_Corefunctions.Converted) LogToParent_Cbf("S7Log_ConversionFinishedSucessfully", null, 0);
            // Close runs on the UI thread and Invoke waits for it, so the form is closed before
            // the core is disposed. The success message (after a conversion that wrote its file)
            // is logged first, while the form can still marshal it.
            this.Invoke((MethodInvoker)delegate
            {
                this.Close();
            });
            m_Corefunctions.Dispose();
        }

        /// <summary>
        /// The maximum is Count divided by 10 in integer arithmetic: Count 25 gives 2, and any
        /// Count below 10 gives 0. BeginInvoke returns at once, so when the caller is on another
        /// thread the reset can take effect after it continues.
        /// </summary>
        public void ResetPB_Cbf(string Capt, int Count, int value = 0)
        {
            MethodInvoker action = delegate
            {
                progressBar1.Maximum = (Count/10);
                progressBar1.Value = 0;
            };

            if (this.InvokeRequired)
            {
                this.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Variable entries are also written to the parent's log with the entry name. Every call
        /// advances the bar twice, once before and once after the caption is queued.
        /// </summary>
        public void UpdatePBCaption_Cbf(PROGRESS_TYPE type, string name)
        {
            string sMessage = captConvDB;
            if(type == PROGRESS_TYPE.variable)
            {
                LogToParent_Cbf("S7Log_ConversionConverting",new List<string>{" "+name}, 0);
            }
            try
            {
                // If marshalling fails, the call returns before the caption is changed.
                this.Invoke((MethodInvoker)PerformStep);
            }
            catch
            {
                return;
            }
            // The delegate captures the variable sMessage rather than its current value, so it
            // displays the text assigned below, prefix plus name.
            MethodInvoker showProgress = delegate
            {
                setCaption(sMessage);
            };
            string stat = captConv;
            // Chooses the caption prefix for the progress type; any type not listed keeps
            // captConv.
            switch (type)
            {
                case PROGRESS_TYPE.variable:
                    stat = captConv;
                    break;
                case PROGRESS_TYPE.postprocessVarTags:
                    stat = captConv;
                    break;
                case PROGRESS_TYPE.exportTags:
                    stat = captWrite;
                    break;
                case PROGRESS_TYPE.CSV:
                    stat = CaptionSave;
                    break;
                case PROGRESS_TYPE.XML:
                    stat = captSaveXml;
                    break;
                case PROGRESS_TYPE.BMP:
                    stat = captSaveXlsx;
                    break;
                default:
                    break;
            }
            sMessage = stat + " " + name;
            if (this.InvokeRequired)
            {
                this.BeginInvoke(showProgress);
            }
            else
            {
                showProgress();
            }
            // A failure of this second step is ignored, and the caption update queued above still
            // stands.
            try{
                this.Invoke((MethodInvoker)PerformStep);
            }catch{}
        }
        private void SimaticProgressDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Re-applying the bindings also puts the template text back into the progress label,
        /// replacing any caption shown during a conversion.
        /// </summary>
        private void MainForm_LanguageChanged(object source, PropertyChangedEventArgs e)
        {
            SetLanguageBindings();
        }

        private void SetLanguageBindings()
        {
            // Window title and heading share the same identifier.
            this.Text = myLangaugeService.GetLanguageStringByIdentifier("S7_CONVERTING");
            label1.Text = myLangaugeService.GetLanguageStringByIdentifier("S7_CONVERTING");
            lblConversionProgress.Text = myLangaugeService.GetLanguageStringByIdentifier("S7_TEMPLATE");
            label3.Text = myLangaugeService.GetLanguageStringByIdentifier("S7_WAIT");

            msgBoxText = myLangaugeService.GetLanguageStringByIdentifier("S7_MSGBOXTEXT");
            msgBoxCaption = myLangaugeService.GetLanguageStringByIdentifier("S7_MSGBOXCAPTION");
            captConvDB = myLangaugeService.GetLanguageStringByIdentifier("S7_CAPTCONVDB");
            captConv = myLangaugeService.GetLanguageStringByIdentifier("S7_CAPTCONV");
            captConv2 = myLangaugeService.GetLanguageStringByIdentifier("S7_CAPTCONV2");
            captWrite = myLangaugeService.GetLanguageStringByIdentifier("S7_CAPTWRITE");
            captSaveXlsx = myLangaugeService.GetLanguageStringByIdentifier("S7_CAPTSAVEXLSX");
            consRead = myLangaugeService.GetLanguageStringByIdentifier("S7_CONSREAD");
            consWrite = myLangaugeService.GetLanguageStringByIdentifier("S7_CONSWRITE");
            captSaveXml = myLangaugeService.GetLanguageStringByIdentifier("S7_CAPTSAVEXML");
            cyclOp = myLangaugeService.GetLanguageStringByIdentifier("S7_CYCLOP");
        }


    }
}
