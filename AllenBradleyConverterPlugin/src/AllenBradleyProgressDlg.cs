/*
 * Shows a progress dialog while the checked tags of a controller project are collected, written to
 * temporary pipe-delimited files and turned into a spreadsheet output file by OOXmlConverter. The
 * constructor loads localized texts and opens two temporary writers. The Load handler deals with
 * an existing output file, builds the SymbolInfo array from the checked nodes of the NodeManager
 * tree through GetSymbolInfo, sizes the progress bar and starts a worker thread. ThreadProc turns
 * each symbol into a row with GetSymbolRow, runs the converter, logs results to the parent through
 * Invoke and closes the form on the UI thread. FormClosed then saves XlsxOutput and closes and
 * deletes both temporary files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AllenbradelyConverter;
using Language;
using TagConverterDll;
using TagConverterDll.Interfaces;
using TagConverterPlugin;

namespace AllenBradleyConverterPlugin
{
    /// <summary>
    /// This dialog shows to the user the progress of plugin conversion.
    /// </summary>
    internal class AllenBradleyProgressDlg : System.Windows.Forms.Form
    {
        #region designer
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblConversionProgress;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so within this class it stays null and
            // only the base dispose runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every control sets UseWaitCursor, and ControlBox is false, so the user has no close
        /// button while converting. The texts set here are replaced by SetLanguageBindings right
        /// after the constructor calls this method. The Load and FormClosed handlers wired at the
        /// end drive the whole conversion and cleanup.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllenBradleyProgressDlg));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblConversionProgress = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(12, 8);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(602, 32);
            this.progressBar1.TabIndex = 0;
            this.progressBar1.UseWaitCursor = true;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel2.Controls.Add(this.progressBar1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 97);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(618, 47);
            this.panel2.TabIndex = 2;
            this.panel2.UseWaitCursor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(152, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 18);
            this.label1.TabIndex = 5;
            this.label1.Text = "Converting...";
            this.label1.UseWaitCursor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(38, 20);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(84, 75);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.UseWaitCursor = true;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(152, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(127, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Please wait...";
            this.label3.UseWaitCursor = true;
            // 
            // lblConversionProgress
            // 
            this.lblConversionProgress.Location = new System.Drawing.Point(152, 60);
            this.lblConversionProgress.Name = "lblConversionProgress";
            this.lblConversionProgress.Size = new System.Drawing.Size(462, 22);
            this.lblConversionProgress.TabIndex = 8;
            this.lblConversionProgress.Text = "Creating conversion template ";
            this.lblConversionProgress.UseWaitCursor = true;
            // 
            // AllenBradleyProgressDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(618, 144);
            this.ControlBox = false;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblConversionProgress);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AllenBradleyProgressDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Converting...";
            this.UseWaitCursor = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AllenBradleyProgressDlg_FormClosed);
            this.Load += new System.EventHandler(this.AllenBradleyProgressDlg_Load);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion designer

        #region variables
        /// <summary>
        /// Holds the plugin passed to the constructor; logToParent casts it to ILogTarget to send
        /// log lines, while centering uses Owner instead.
        /// </summary>
        private System.Windows.Forms.Control theParent;

        /// <summary>
        /// Gets or sets the output file.
        /// </summary>
        /// <value>
        /// The output file.
        /// </value>
        public string OutputFile { get; set; }

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>
        /// The project.
        /// </value>
        public AllenbradelyConverter.IProject Project { get; set; }
        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        public AllenBradleySettings Settings { get; set; }

        /// <summary>
        /// Public language property; the dialog's own texts come from myLangaugeService, not from
        /// this property.
        /// </summary>
        public ILanguage Language { get; set; }

        /// <summary>
        /// These six strings hold "???" only until SetLanguageBindings runs in the constructor;
        /// after that they hold localized message box and caption texts.
        /// </summary>
        string msgBoxText = "???";
        string msgBoxCaption = "???";
        string captConvDB = "???";
        string captConv = "???";
        string captConv2 = "???";
        string captSave = "???";
        /// <summary>
        /// Set by the Load handler and then read by the worker thread; its length is also the
        /// progress bar maximum.
        /// </summary>
        SymbolInfo[] Symbolinfo { get; set; }
        /// <summary>
        /// Created at the start of Load, before any early close, so FormClosed finds it and saves
        /// it on every close.
        /// </summary>
        XlsxOutput Output { get; set; }
        /// <summary>
        /// Worker running ThreadProc; it ends by closing the form through Invoke.
        /// </summary>
        Thread Thread { get; set; }

        /// <summary>
        /// Reads the application's message log on each access rather than caching it.
        /// </summary>
        private IMessageLog MessageLog
        {
            get
            {
                return TagConverterDll.Application.Instance.MessageLog;
            }
        }

        /// <summary>
        /// Restarts the bar at zero before setting the new upper bound.
        /// </summary>
        private void setProgressMax(int max)
        {
            progressBar1.Value = 0;
            progressBar1.Maximum = max;          
        }

        /// <summary>
        /// Temporary file that receives the rows of exportable symbols; it is the input of the
        /// first CreateOOXml call.
        /// </summary>
        string TagFileName;

        /// <summary>
        /// Temporary file that receives the rows of non-exportable symbols; it feeds the optional
        /// second workbook.
        /// </summary>
        string UnsupportedTagFileName;

        internal TextWriter TagWR;

        internal TextWriter UnsupportedTagWR;

        /// <summary>
        /// Set to true the first time GetSymbolRow sees a tag name twice, and never reset for the
        /// life of the dialog.
        /// </summary>
        private bool hasCollision = false;

        /// <summary>
        /// Gets the has collision.
        /// </summary>
        /// <value>
        /// The has collision.
        /// </value>
        public bool HasCollision { get { return hasCollision; } }
        #endregion variables

        /// <summary>
        /// Stays "???" until GetSymbolInfo reads the connection setting; it becomes the second
        /// column of every row.
        /// </summary>
        string ConnectionName = "???";    
        /// <summary>
        /// Maps each tag name to "controller.name" of its first occurrence, so later duplicates can
        /// be reported against it.
        /// </summary>
        private Dictionary<string, string> CollisionList = new Dictionary<string,string>();
        LanguageService myLangaugeService = new LanguageService("AllenBradleyTabPage");
        private string commentLanguage;
        /// <summary>
        /// Set through EControllerType and passed to both CreateOOXml calls and the converter
        /// constructor.
        /// </summary>
        private AllenbradelyConverter.IProject.ABControllerType eControllerType;

        #region constructor
        /// <summary>
        /// InitializeComponent must come before SetLanguageBindings, which writes to the labels it
        /// creates.
        /// </summary>
        public AllenBradleyProgressDlg(TagConverterDll.ITCPlugin Parent)
        {
            this.theParent = Parent;
            InitializeComponent();

            // Loads the plugin's language file with ';' as separator for the current language, so
            // later identifier lookups return text in that language.
            myLangaugeService.ReadInLanguages("\\Plugins\\AllenBradley.lang", ';', myLangaugeService.ActualLanguageString, "English (United States);Deutsch (Deutschland);Español (España);Italiano (Italia);Français (France);简体中文 (中国)");
            // Re-applies all texts whenever the language changes, including the captions the
            // worker reads.
            myLangaugeService.LanguageChanged += new System.ComponentModel.PropertyChangedEventHandler(MainForm_LanguageChanged);
            SetLanguageBindings();

            // GetTempFileName creates an empty file, and FileMode.Create opens it again truncated.
            // Both writers stay open until ThreadProc closes them, or the FormClosed handler when
            // Load closes early; that handler deletes both files.
            TagFileName = System.IO.Path.GetTempFileName();
            TagWR = new StreamWriter(new FileStream(TagFileName, FileMode.Create, FileAccess.Write));

            UnsupportedTagFileName = System.IO.Path.GetTempFileName();
            UnsupportedTagWR = new StreamWriter(new FileStream(UnsupportedTagFileName, FileMode.Create, FileAccess.Write));

            // Starts empty; GetSymbolInfo appends each table name it visits, and ThreadProc logs
            // them all.
            lConversionTableNames = new List<string>();
        }
        #endregion constructor
        static void centerDialog(Control parent, Form dlg)
        {
            // Load passes this.Owner as parent, so the dialog must be shown with an owner; a null
            // owner would throw on parent.Width. Integer division rounds half-sizes down.
            Point center = new Point();

            int parentWidth = parent.Width;      //width of the owner
            int parentHeight = parent.Height;   //height of the owner
            int dlgWidth = dlg.Width;            //width of the dialog
            int dlgHeight = dlg.Height;         //height of the dialog

            // Centred over the owner. Example: an owner of 1000 x 700 at (100, 50) and a dialog
            // of 600 x 180 give Location (300, 310).
            center.X = parent.Left + parentWidth / 2 - dlgWidth / 2;
            center.Y = parent.Top + parentHeight / 2 - dlgHeight / 2;

            dlg.Location = center;
        }

        /// <summary>
        /// Runs on the UI thread: resolves an existing output file, collects symbols, checks the
        /// tag limit and only then starts the worker. Each failure path closes the form and returns
        /// before a thread exists.
        /// </summary>
        private void AllenBradleyProgressDlg_Load(object sender, EventArgs e)
        {
            centerDialog(this.Owner, this);
            
            this.Output = new XlsxOutput();

            // If the output file already exists the user must confirm overwriting; Cancel closes
            // the dialog without converting.
            if (System.IO.File.Exists(OutputFile))
            {
                string msgText = myLangaugeService.GetLanguageStringByIdentifier("AB_Overwrite");
                string outputFileName = System.IO.Path.GetFileName(OutputFile);
                string msgCaption = outputFileName + myLangaugeService.GetLanguageStringByIdentifier("AB_AlreadyExists");
                if (MessageBox.Show(msgText, msgCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.OK)
                {
                    // FileNotFoundException and FileLoadException derive from IOException, so they
                    // must be caught first; the IOException catch handles any other IO error on
                    // delete. Each path shows the localized error, closes and returns.
                    try {
                       File.Delete(OutputFile);
                    } catch (System.IO.FileNotFoundException Ex) {
                       MessageBox.Show(msgBoxText, msgBoxCaption,MessageBoxButtons.OK, MessageBoxIcon.Error);
                       this.Close();
                       Console.WriteLine("Exception: " + Ex.ToString());
                       return;

                      }catch (System.IO.FileLoadException Ex) {
                       MessageBox.Show(msgBoxText, msgBoxCaption,MessageBoxButtons.OK, MessageBoxIcon.Error);
                       this.Close();
                       Console.WriteLine("Exception: " + Ex.ToString());
                       return;

                      }catch (System.IO.IOException Ex) {
                       MessageBox.Show(msgBoxText, msgBoxCaption,MessageBoxButtons.OK, MessageBoxIcon.Error);
                       this.Close();
                       Console.WriteLine("Exception: " + Ex.ToString());
                       return;
                      }

                }
                else
                {
                    this.Close();
                    return;
                }
            }

            // GetSymbolInfo may return early once more than 8192 tags are gathered, so the length
            // check below is where that limit is enforced.
            Symbolinfo = this.GetSymbolInfo();

            if (Symbolinfo != null)
            {
                // Example: 8193 checked leaves give Length 8193, which exceeds 8192, so the dialog
                // reports the limit and closes; exactly 8192 passes.
                if (Symbolinfo.Length > 8192)
                {
                    MessageBox.Show("HmiPanel supports maximum number of 8192 tags only", "Too Many Tags selected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }
            }
            else {
                // Null means GetSymbolInfo found no tags in any table, or hit a null reference in
                // the main task. It has already shown its message.
                this.Close();
                return;
            }

            // One step per symbol: ThreadProc calls PerformStep once for each entry of Symbolinfo,
            // so the bar is full when its display loop ends.
            progressBar1.Minimum = 0;
            progressBar1.Maximum = Symbolinfo.Length;
            progressBar1.Value = 0;
            progressBar1.Step = 1;

            // An empty array still reaches here (for example when Settings fail to load), and the
            // worker then runs with zero rows.
            Thread = new Thread(new ThreadStart(ThreadProc));

            Thread.Start();
        }

        List<string> lConversionTableNames;

        /// <summary>
        /// Recursively descends through Subsymbol collections; only leaves, whose Subsymbol is
        /// null, become SymbolInfo entries. Every leaf, however deep, is looked up by UniqueId in
        /// the same table node, and only checked or partially checked nodes are kept. Returns the
        /// number of leaves added, e.g. a structure with one checked member and a nested structure
        /// with two checked of three members returns 3.
        /// </summary>
        private long AddSubSymbolInfoToSymbolInfo(ISymbol Symbols,SymbolTableNode symnode,List<SymbolInfo> symbolinfo, ControllerNode cnrnode) {

            long symbolTotalCount = 0;

            foreach (ISymbol subsymbol in Symbols.Subsymbol)
            {
                if (subsymbol.Subsymbol != null)
                {
                    symbolTotalCount += AddSubSymbolInfoToSymbolInfo(subsymbol, symnode, symbolinfo,cnrnode);

                }
                else
                {
                    // A leaf with no node in the table, or with any other state, is skipped and
                    // not counted.
                    CheckNode n = symnode.Nodes.Lookup<SymbolTableNode>(subsymbol.UniqueId, new SymbolTableNode());
                    if (n != null)
                    {
                        if (n.State == (int)CheckNode.CheckState.CHECKED || n.State == (int)CheckNode.CheckState.PARTIAL_CHECKED)
                        {
                            symbolinfo.Add(new SymbolInfo(subsymbol, n, new ControllerInfo(Project.Controllers,cnrnode)));
                            symbolTotalCount++;
                        }
                    }
                }

            }


            return symbolTotalCount;
        }

        /// <summary>
        /// Visits tables in a fixed order: controller main, fault and power-up, then the main task,
        /// each unscheduled task and each general task, appending to one list. Returns null only
        /// when the task tables yield no tag at all or a null reference occurs in the main task; it
        /// returns an empty array when Project or Settings is null, Manager.Load fails, or no PLC
        /// or task node is found.
        /// </summary>
        private SymbolInfo[] GetSymbolInfo()
        {
            List<SymbolInfo> symbolinfo = new List<SymbolInfo>();
            // The counter starts at 1, so tags added equal symbolTotalCount - 1; "> 8193" means
            // more than 8192 were added. Example: after 8193 adds the counter is 8194 and the
            // method returns early.
            long symbolTotalCount = 1;

            if (this.Project != null && this.Settings != null)
            {
                NodeManager Manager = new NodeManager();

                // Reads the Value attribute of the Connection entry, falling back to an empty
                // string.
                ConnectionName = Settings["Settings"]["Connection"].GetAttribute("Value", String.Empty);

                if (Manager.Load(Settings))
                {
                    // Root PLC node looked up by a fixed key; without it nothing is collected and
                    // an empty array is returned.
                    PLCNode PLCnode = Manager.Nodes.Lookup("%0") as PLCNode;

                    if (PLCnode != null)
                    {

                        // When this node is missing the controller tables are skipped, but task
                        // tables are still scanned and their SymbolInfo entries then carry a null
                        // ControllerNode.
                        ControllerNode cnrnode = PLCnode.Nodes.Lookup<ControllerNode>(Project.Controllers.UniqueId, new ControllerNode());
                        if (cnrnode != null)
                        {
                            if (Project.Controllers.ControllerMain != null) {

                                // The table name is recorded before its node is checked, so tables
                                // without a node still appear in the conversion log.
                                lConversionTableNames.Add(Project.Controllers.ControllerMain.SymbolTableName);
                                SymbolTableNode symnode = cnrnode.Nodes.Lookup<SymbolTableNode>(Project.Controllers.ControllerMain.UniqueId, new SymbolTableNode());
                                if (symnode != null)
                                {

                                    #region Controller Tags


                                    foreach (ISymbol subsymbol in Project.Controllers.ControllerMain.Symbol)
                                    {
                                        if (subsymbol.Subsymbol != null)
                                        {
                                            symbolTotalCount += AddSubSymbolInfoToSymbolInfo(subsymbol, symnode, symbolinfo, cnrnode);
                                        }
                                        else
                                        {
                                            CheckNode n = symnode.Nodes.Lookup<SymbolTableNode>(subsymbol.UniqueId, new SymbolTableNode());
                                            if (n != null)
                                            {
                                                if (n.State == (int)CheckNode.CheckState.CHECKED || n.State == (int)CheckNode.CheckState.PARTIAL_CHECKED)
                                                {
                                                    symbolinfo.Add(new SymbolInfo(subsymbol, n, new ControllerInfo(Project.Controllers, cnrnode)));
                                                    symbolTotalCount++;
                                                }
                                            }
                                        }

                                    }

                                    // The limit is checked only after a whole table is read, so
                                    // one table can push the list well past 8192 before this
                                    // returns; Load rejects the result.
                                    if (symbolTotalCount > 8193)
                                    {
                                        return symbolinfo.ToArray();
                                    }

                                    #endregion
                                }
                            }

                            #region Fault handler

                            // Fault and power-up tables are read even when there is no main
                            // controller table.
                            if (Project.Controllers.ControllerFault != null)
                            {
                                
                                SymbolTableNode symFaultnode = cnrnode.Nodes.Lookup<SymbolTableNode>(Project.Controllers.ControllerFault.UniqueId, new SymbolTableNode());
                                lConversionTableNames.Add(Project.Controllers.ControllerFault.SymbolTableName);
                                

                                if (symFaultnode != null)
                                {


                                    foreach (ISymbol subsymbol in Project.Controllers.ControllerFault.Symbol)
                                    {
                                        if (subsymbol.Subsymbol != null)
                                        {
                                            symbolTotalCount += AddSubSymbolInfoToSymbolInfo(subsymbol, symFaultnode, symbolinfo, cnrnode);

                                        }
                                        else
                                        {
                                            CheckNode n = symFaultnode.Nodes.Lookup<SymbolTableNode>(subsymbol.UniqueId, new SymbolTableNode());
                                            if (n != null)
                                            {
                                                if (n.State == (int)CheckNode.CheckState.CHECKED || n.State == (int)CheckNode.CheckState.PARTIAL_CHECKED)
                                                {
                                                    symbolinfo.Add(new SymbolInfo(subsymbol, n, new ControllerInfo(Project.Controllers, cnrnode)));
                                                    symbolTotalCount++;
                                                }
                                            }
                                        }

                                    }

                                    if (symbolTotalCount > 8193)
                                    {
                                        return symbolinfo.ToArray();
                                    }

                                }
                            }

                            #endregion
                            #region Powerup handler

                            // Same per-leaf rules as the main controller table, against the
                            // power-up table's own node.
                            if (Project.Controllers.ControllerpowerUp != null)
                            {

                                SymbolTableNode symPowerupnode = cnrnode.Nodes.Lookup<SymbolTableNode>(Project.Controllers.ControllerpowerUp.UniqueId, new SymbolTableNode());
                                lConversionTableNames.Add(Project.Controllers.ControllerpowerUp.SymbolTableName);


                                if (symPowerupnode != null)
                                {



                                    foreach (ISymbol subsymbol in Project.Controllers.ControllerpowerUp.Symbol)
                                    {
                                        if (subsymbol.Subsymbol != null)
                                        {
                                           symbolTotalCount += AddSubSymbolInfoToSymbolInfo(subsymbol, symPowerupnode, symbolinfo, cnrnode);

                                        }
                                        else
                                        {
                                            CheckNode n = symPowerupnode.Nodes.Lookup<SymbolTableNode>(subsymbol.UniqueId, new SymbolTableNode());
                                            if (n != null)
                                            {
                                                if (n.State == (int)CheckNode.CheckState.CHECKED || n.State == (int)CheckNode.CheckState.PARTIAL_CHECKED)
                                                {
                                                    symbolinfo.Add(new SymbolInfo(subsymbol, n, new ControllerInfo(Project.Controllers, cnrnode)));
                                                    symbolTotalCount++;
                                                }
                                            }
                                        }

                                    }
                                    if (symbolTotalCount > 8193)
                                    {
                                        return symbolinfo.ToArray();
                                    }

                                }
                            }

                            #endregion
                        }

                        #region Task

                        // Looked up independently of the controller node; if absent, no task table
                        // is read and the "no tags" check below is skipped.
                        TaskNode TaskNode = PLCnode.Nodes.Lookup<TaskNode>(Project.Tasks.UniqueId, new TaskNode());
                        if (TaskNode != null)
                        {

                            #region Main Task

                            // Only the main task is inside this try; any null reference there ends
                            // collection with null.
                            try
                            {

                                // A main task without UniqueId is skipped like a missing one,
                                // leaving its name out of the table list.
                                if (Project.Tasks.MainTask != null && Project.Tasks.MainTask.UniqueId != null)
                                {

                                    SymbolTableNode symMainTasknode = TaskNode.Nodes.Lookup<SymbolTableNode>(Project.Tasks.MainTask.UniqueId, new SymbolTableNode());
                                    lConversionTableNames.Add(Project.Tasks.MainTask.SymbolTableName);
                                    
                                    if (symMainTasknode != null)
                                    {

                                        foreach (ISymbol subsymbol in Project.Tasks.MainTask.Symbol)
                                        {
                                            if (subsymbol.Subsymbol != null)
                                            {
                                               symbolTotalCount += AddSubSymbolInfoToSymbolInfo(subsymbol, symMainTasknode, symbolinfo, cnrnode);

                                            }
                                            else
                                            {
                                                CheckNode n = symMainTasknode.Nodes.Lookup<SymbolTableNode>(subsymbol.UniqueId, new SymbolTableNode());
                                                if (n != null)
                                                {
                                                    if (n.State == (int)CheckNode.CheckState.CHECKED || n.State == (int)CheckNode.CheckState.PARTIAL_CHECKED)
                                                    {
                                                        symbolinfo.Add(new SymbolInfo(subsymbol, n, new ControllerInfo(Project.Controllers, cnrnode)));
                                                        symbolTotalCount++;
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    // Unlike the other tables, this check runs even when the main
                                    // task had no node.
                                    if (symbolTotalCount > 8193)
                                    {
                                        return symbolinfo.ToArray();
                                    }
                                    
                                    
                                }
                            }
                            catch (NullReferenceException E)
                            {
                                // Any null reference inside this block is reported as having no
                                // tags to convert. A missing MainTask is skipped above.
                                MessageBox.Show("Error message: No HMI tags are available to convert");
                                this.Close();
                                Console.WriteLine("Exception: " + E.ToString());
                                return null;

                            }
                            #endregion

                            #region Unscheduled

                            // Each unscheduled table gets its own node lookup and its name
                            // recorded; the limit check runs only for tables that had a node.
                            if (Project.Tasks.Unscheduled != null) {

                                foreach (ISymbolTable unschedule in Project.Tasks.Unscheduled)
                                {

                                    SymbolTableNode symunscheduled = TaskNode.Nodes.Lookup<SymbolTableNode>(unschedule.UniqueId, new SymbolTableNode());
                                    lConversionTableNames.Add(unschedule.SymbolTableName);

                                    if (symunscheduled != null)
                                    {
                                        foreach (ISymbol subsymbol in unschedule.Symbol)
                                        {
                                            if (subsymbol.Subsymbol != null)
                                            {
                                                symbolTotalCount += AddSubSymbolInfoToSymbolInfo(subsymbol, symunscheduled, symbolinfo, cnrnode);

                                            }
                                            else
                                            {
                                                CheckNode n = symunscheduled.Nodes.Lookup<SymbolTableNode>(subsymbol.UniqueId, new SymbolTableNode());
                                                if (n != null)
                                                {
                                                    if (n.State == (int)CheckNode.CheckState.CHECKED || n.State == (int)CheckNode.CheckState.PARTIAL_CHECKED)
                                                    {
                                                        symbolinfo.Add(new SymbolInfo(subsymbol, n, new ControllerInfo(Project.Controllers, cnrnode)));
                                                        symbolTotalCount++;
                                                    }
                                                }
                                            }

                                        }


                                        if (symbolTotalCount > 8193)
                                        {
                                            return symbolinfo.ToArray();
                                        }
                                    }


                                }
                            }
                            #endregion

                            #region Task General

                            // General tasks follow the same per-table pattern as the unscheduled
                            // ones.
                            if (Project.Tasks.TaskGeneral != null) {

                                foreach (ISymbolTable taskGen in Project.Tasks.TaskGeneral)
                                {

                                    SymbolTableNode symTask = TaskNode.Nodes.Lookup<SymbolTableNode>(taskGen.UniqueId, new SymbolTableNode());
                                    lConversionTableNames.Add(taskGen.SymbolTableName);
                                    
                                    if (symTask != null)
                                    {
                                        foreach (ISymbol subsymbol in taskGen.Symbol)
                                        {
                                            if (subsymbol.Subsymbol != null)
                                            {
                                                symbolTotalCount += AddSubSymbolInfoToSymbolInfo(subsymbol, symTask, symbolinfo, cnrnode);

                                            }
                                            else
                                            {
                                                CheckNode n = symTask.Nodes.Lookup<SymbolTableNode>(subsymbol.UniqueId, new SymbolTableNode());
                                                if (n != null)
                                                {
                                                    if (n.State == (int)CheckNode.CheckState.CHECKED || n.State == (int)CheckNode.CheckState.PARTIAL_CHECKED)
                                                    {
                                                        symbolinfo.Add(new SymbolInfo(subsymbol, n, new ControllerInfo(Project.Controllers, cnrnode)));
                                                        symbolTotalCount++;
                                                    }
                                                }
                                            }

                                        }

                                        if (symbolTotalCount > 8193)
                                        {
                                            return symbolinfo.ToArray();
                                        }
                                    }
                                }
                            }

                            #endregion

                            // If the counter is still at its start value, no tag was found in any
                            // table. The null return tells the Load handler to stop.
                            if (symbolTotalCount == 1)
                            {
                                MessageBox.Show("Error message: No HMI tags are available to convert");
                                this.Close();
                                return null;
                            }
                        }
                        #endregion
                    }
                }
            }
            // Reached after all tables, or directly when an earlier lookup failed, in which case
            // the list may be empty.
            return symbolinfo.ToArray();
        }
        
        #region ThreadProc
        
        /// <summary>
        /// Called from the worker; BeginInvoke queues the step on the UI thread without blocking,
        /// in order with the queued caption updates.
        /// </summary>
        private void PerformStep()
        {
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                progressBar1.PerformStep();
            });

            if (this.InvokeRequired)
            {
                this.BeginInvoke(invoker);
            }
            else
            {
                invoker.Invoke();
            }
        }

        /// <summary>
        /// Logs to parent.
        /// </summary>
        /// <param name="MessageIdentifier">The identifier of the localized message.</param>
        /// <param name="Params">The texts appended to the message.</param>
        /// <param name="Level">The log level.</param>
        private void logToParent(string MessageIdentifier, List<string> Params,int Level)
        {
            // The localized text is followed by each parameter with no separator, so callers pass
            // ": " themselves. Example: "ABLog_ConvertedTags" with [": 42"] yields the localized
            // text followed by ": 42".
            StringBuilder localizedMessage = new StringBuilder(myLangaugeService.GetLanguageStringByIdentifier(MessageIdentifier));

            if (Params != null)
            {
                foreach (string sParam in Params)
                {
                    localizedMessage.Append(sParam);
                }
            }
            
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                (theParent as TagConverterDll.Interfaces.ILogTarget).Log(localizedMessage.ToString(),Level);
            });
            
            // Invoke blocks the worker until the parent has logged the line, so log lines keep the
            // worker's order.
            this.Invoke(new MethodInvoker(invoker.Invoke));
        }

        /// <summary>
        /// Touches a control, so it must run on the UI thread; InvokeProgressBarMessage ensures
        /// that.
        /// </summary>
        private void setCaption(String Caption)
        {
            lblConversionProgress.Text = Caption;
        }
        
        /// <summary>
        /// Runs off the UI thread. First pass writes one row per symbol to the exportable or
        /// unsupported file; after both writers close, the converter builds OutputFile from the tag
        /// file. A second pass only animates the bar and caption, then counts and unsupported tags
        /// are logged, an extra workbook is written if needed, and the form is closed.
        /// </summary>
        private void ThreadProc() 
        {
            
            int symbolConvertedCount = 0;
            logToParent("ABLog_ConversionStarted", null, 0);
           
            this.InvokeProgressBarMessage(captConvDB);


            long symbolNotConvertedCount = 0;

            // The progress bar does not move during this pass; it advances only in the display
            // loop further down.
            for (int i = 0; i < Symbolinfo.Length; i++)
            {
                SymbolInfo info = Symbolinfo[i];
                List<string> row = GetSymbolRow(Symbolinfo[i]);
                if (row != null && row.Count > 0)
                {
                    string rowStr = String.Empty;
                    foreach (string field in row)
                    {
                        // Joins the fields with '|' and strips the trailing separator; the row has
                        // at least one field here. A row is
                        // name|connection|address|type|length|dimension, with a comment field
                        // before the dimension when KeepComments is set.
                        rowStr = rowStr + field + "|";
                    }
                    rowStr = rowStr.Substring(0, rowStr.Length - 1);

                    // IsExportable decides the target file; non-exportable rows are counted and
                    // later added to the unsupported total.
                    if (info.Symbol.IsExportable)
                    {
                        this.TagWR.WriteLine(rowStr);
                        symbolConvertedCount++;
                    }
                    else {
                        symbolNotConvertedCount++;
                        this.UnsupportedTagWR.WriteLine(rowStr);
                    }
                   
                }
                
            }

            // The writers must be closed so their data is flushed before the converter reads the
            // files.
            TagWR.Close();
            UnsupportedTagWR.Close();

            List<string> listUnsupported = new List<string>();

            // The output type comes from the project's controller type, while the converter
            // separately receives eControllerType set through EControllerType.
            OutputTypes outputType = Project.EControllerType == IProject.ABControllerType.eABControlLogix ? OutputTypes.AllenBradleyEIP : OutputTypes.AllenBradleyControlLogixEIP;


            OOXmlConverter converter = new OOXmlConverter(OutputFormats.TIAPortalV13SP1, outputType, ConnectionTypes.Allen_Bradley_EIP_C_Logix, eControllerType);
            converter.CommentLanguage = this.CommentLanguage;

            converter.CreateOOXml(this.TagFileName, this.OutputFile, ConnectionTypes.Allen_Bradley_EIP_C_Logix, OutputFormats.TIAPortalV13SP1, outputType, false, eControllerType);

            char[] delim = { '|' };

            // Logs every recorded table name, including tables that had no node or no checked
            // tags.
            foreach (string convTableName in lConversionTableNames)
            {
                logToParent("AB_CONVERTING2", new List<string>(new[] { (": " + convTableName) }), 0);
            }

            string symbolName = null;

            // Purely visual: each symbol steps the bar, shows its name and waits 10 ms, so 1000
            // symbols take at least about 10 seconds. TrimEnd removes every trailing '[' from the
            // displayed name.
            foreach (SymbolInfo symInfo in Symbolinfo)
            {   symbolName = symInfo.Symbol.SymbolName;
                this.PerformStep();
                if(symbolName.EndsWith("["))
                     symbolName= symbolName.TrimEnd(new []{'['});

                this.InvokeProgressBarMessage(captConv + " " + symbolName);
                System.Threading.Thread.Sleep(10);
            }

            listUnsupported = converter.GetListFailedConversion();

            // The logged converted count is one less than the converter's row count.
            long SymbolTotalCount = converter.GetConverterRowCount()-1;

            logToParent("ABLog_ConvertedTags", new List<string>(new[] { (": " + SymbolTotalCount.ToString()) }), 0);

            long unsupportedSymbolCount = 0;

            // Total unsupported = rows the converter reports as failed plus rows written to the
            // unsupported file.
            unsupportedSymbolCount = listUnsupported.Count + symbolNotConvertedCount;
            
            logToParent("ABLog_UnsupportedTags", new List<string>(new[] { (": " + unsupportedSymbolCount.ToString()) }), 0);

            foreach (string unSup in listUnsupported)
            {
                // Each failed entry is split on '|' and only its first field is logged, at level
                // 1.
                string[] rowElementsUnsup = unSup.Split(delim);
                logToParent("ABLog_UnsupportedTags", new List<string>(new[] { (": " + rowElementsUnsup[0]) }), 1);
            }
           
          
            // The extra workbook sits next to OutputFile, named UnSupportedDataTypes with the same
            // extension, e.g. out/tags.xlsx gives out/UnSupportedDataTypes.xlsx. It is built only
            // from the non-exportable rows file, not from the converter's failed rows.
            if (unsupportedSymbolCount > 0)
            {
                
               String UnsupTagOutputPath = Path.GetDirectoryName(this.OutputFile);
                String extension = Path.GetExtension(this.OutputFile);
                String outputFileUns = Path.Combine(UnsupTagOutputPath, "UnSupportedDataTypes" + extension);
                converter.CreateOOXml(this.UnsupportedTagFileName, outputFileUns, ConnectionTypes.Allen_Bradley_EIP_C_Logix, OutputFormats.TIAPortalV13SP1, outputType, false, eControllerType);
                logToParent("AB_UnsupportedFilePath", new List<string>(new[] { (": "+ outputFileUns) }), 1);
                
            }
		
            this.InvokeProgressBarMessage(captSave);
            // Holds the save caption on screen for 1.5 seconds before the final log and close.
            System.Threading.Thread.Sleep(1500);



            
            logToParent("ABLog_ConversionFinishedSucessfully", null, 0);
            // Close must run on the UI thread; Invoke marshals it there and triggers FormClosed,
            // which deletes the temporary files.
            this.Invoke(new MethodInvoker(this.Close));
        }
        #endregion ThreadProc
        
        /// <summary>
        /// Callable from any thread: it marshals with BeginInvoke when needed and updates the
        /// caption directly otherwise.
        /// </summary>
        public void InvokeProgressBarMessage(string strMessage)
        {
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                setCaption(strMessage);
            } );
            
        
            if (this.InvokeRequired) 
            {
                this.BeginInvoke(invoker);
            }
            else {
                invoker.Invoke();
            }
        }

        /// <summary>
        /// Fill in a list of strings for a certain symbol.
        /// </summary>
        /// <param name="symInfo">The symbol information.</param>
        /// <returns>List containing the elements of a row</returns>
        private List<string> GetSymbolRow(SymbolInfo symInfo)
        {
            // Returns an empty list when the symbol is null; ThreadProc then skips it.
            List<string> output = new List<string>();


            if (symInfo.Symbol != null)
            {
                
                String SymInfoStationName;
                // The controller name is only used in collision bookkeeping and messages, not in
                // the row itself.
                SymInfoStationName = symInfo.ModuleInfo.Station.ControllerName;



                string name = symInfo.Symbol.Name;
                // Spaces are removed from the address, e.g. "A B" becomes "AB".
                string address = symInfo.Symbol.Address.Replace(" ", "");



                // On a repeated name the first entry is kept, a level 2 message pairs it with the
                // new "controller.address", and the duplicate row is still emitted.
                if (CollisionList.ContainsKey(name) == true)
                {
                    hasCollision = true;
                    logToParent("ABLog_ConversionNamingCollision", new List<string>(new[] { ": " + CollisionList[name], " -> "+ SymInfoStationName + "." + address }), 2);
                }
                else
                {
                    CollisionList.Add(name, SymInfoStationName + "." + name);
                }


                output.Add(name);
                output.Add(this.ConnectionName);

                output.Add(address);
                
                string hmiTagName = name;

                // Alias tags take the data type of the end of their alias chain; other known tags
                // pass their type id through the alias map; anything else uses the symbol's own
                // type id.
                if (Project.AlliasTags.ContainsKey(hmiTagName))
                {
                    string rootTag = GetAlliasRootTag(hmiTagName);
        
                    string rootDataType = Project.SymbolTags[rootTag].DataType.Id;
                    output.Add(rootDataType);
                   

                }
                else if (Project.SymbolTags.ContainsKey(hmiTagName))
                {
                    string importTypeID = Project.SymbolTags[hmiTagName].DataType.Id;

                    importTypeID = GetAlliasRootTag(importTypeID);

                    output.Add(importTypeID);

                }
                else
                {
                    output.Add(symInfo.Symbol.DataType.Id);

                }

                //Length
                if (symInfo.Symbol.DataType.Id.Equals("String"))
                {
                    output.Add("82");
                }
                else
                {
                    output.Add(string.Empty);
                }

                // The comment field is present only when KeepComments is true, which shifts the
                // dimension field one position.
                if (this.KeepComments == true)
                {
                    output.Add(symInfo.Symbol.Comment);
                }
                if (symInfo.Symbol.DataType.IsArray == true)
                {

                    // For arrays only the first dimension's End value is written; non-arrays get
                    // an empty field.
                    output.Add(symInfo.Symbol.DataType.Dimensions[0].End.ToString());
                }
                else {
                    output.Add(string.Empty);
                }
            }
            else
            {

                Console.WriteLine("empty");
            }

            return output;
        }

        /// <summary>
        /// Must be set before the worker starts, as every row reads it.
        /// </summary>
        public bool KeepComments;

        /// <summary>
        /// Follows the alias map until reaching a name that is not a key, and returns that name.
        /// Example: aliases a→b and b→c turn "a" into "c"; a name that is not a key comes back
        /// unchanged.
        /// </summary>
        string GetAlliasRootTag(string tagName)
        {
            string current = tagName;

            string lastTag = tagName;

            while (Project.AlliasTags.ContainsKey(current))
            {
                lastTag = Project.AlliasTags[current];
                current = lastTag;
            }

            return lastTag;
        }

        /// <summary>
        /// Runs on every close, including early closes from Load and the worker's final Close.
        /// </summary>
        private void AllenBradleyProgressDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.Output != null)
            {
                // XlsxOutput is saved and closed whenever Load got far enough to create it.
                this.Output.Save();
                this.Output.CleanNSAndClose();
            }

            // The worker has closed the writers and read the files by now; after an early close
            // in Load they are still open.
            TagWR.Close();
            UnsupportedTagWR.Close();
            // Both temporary files are deleted after their writers are closed.
            File.Delete(TagFileName);
            File.Delete(UnsupportedTagFileName);
        }

        #region MultiLanguage Area
        /// <summary>
        /// Handles the LanguageChanged event of the MainForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        void MainForm_LanguageChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Refreshes all texts, including captions the worker reads next.
            SetLanguageBindings();
        }

        /// <summary>
        /// Sets the localized texts of the controls and of the captions used during the conversion.
        /// </summary>
        void SetLanguageBindings()
        {
            // The window title and first label share one identifier; the last six assignments
            // replace the "???" defaults used by message boxes and worker captions.
            this.Text = myLangaugeService.GetLanguageStringByIdentifier("AB_CONVERTING");
            label1.Text = myLangaugeService.GetLanguageStringByIdentifier("AB_CONVERTING");
            lblConversionProgress.Text = myLangaugeService.GetLanguageStringByIdentifier("AB_TEMPLATE");
            label3.Text = myLangaugeService.GetLanguageStringByIdentifier("AB_WAIT");
            msgBoxText = myLangaugeService.GetLanguageStringByIdentifier("AB_MSGBOXTEXT");
            msgBoxCaption = myLangaugeService.GetLanguageStringByIdentifier("AB_MSGBOXCAPTION");
            captConvDB = myLangaugeService.GetLanguageStringByIdentifier("AB_CAPTCONVDB");
            captConv = myLangaugeService.GetLanguageStringByIdentifier("AB_CAPTCONV");
            captConv2 = myLangaugeService.GetLanguageStringByIdentifier("AB_CAPTCONV2");
            captSave = myLangaugeService.GetLanguageStringByIdentifier("AB_CAPTSAVE");
        }

        /// <summary>
        /// Gets or sets the comment language.
        /// </summary>
        /// <value>
        /// The comment language.
        /// </value>
        public string CommentLanguage
        {
            get
            {
                // Copied onto the converter's CommentLanguage in ThreadProc before the conversion.
                return this.commentLanguage;
            }
            set
            {
                this.commentLanguage = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the EController Type (Faceplate).
        /// </summary>
        /// <value>
        /// The controller type.
        /// </value>
        public AllenbradelyConverter.IProject.ABControllerType EControllerType
        {
            get
            {
                // Backing value for the controller type passed to OOXmlConverter.
                return this.eControllerType;
            }
            set
            {
                this.eControllerType = value;
            }
        }
        #endregion     Multilanguage Area
        
        /// <summary>
        /// Pairs the project's controllers object with the controller node; GetSymbolInfo creates a
        /// new instance for each collected symbol, and GetSymbolRow reads Station.ControllerName
        /// from it.
        /// </summary>
        public class ControllerInfo
        {
            public ControllerInfo(IControllers station, ControllerNode node)
            {
                this.Station = station;
                this.Node = node;

            }

            public IControllers Station
            {
                get;
                private set;
            }

            public ControllerNode Node
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Groups a tasks object with its node and controller info; its values are fixed at
        /// construction.
        /// </summary>
        public class TaskInfo
        {
            public TaskInfo(ITasks module, TaskNode node, ControllerInfo stationinfo)
            {
                this.Module = module;
                this.Node = node;
                this.StationInfo = stationinfo;
            }

            public ITasks Module
            {
                get;
                private set;
            }

            public TaskNode Node
            {
                get;
                private set;
            }



            public ControllerInfo StationInfo
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// One collected leaf symbol with its checked node and controller info; ThreadProc reads
        /// Symbol for export and display, GetSymbolRow reads Symbol and ModuleInfo.
        /// </summary>
        public class SymbolInfo
        {
            public SymbolInfo(ISymbol symbol, CheckNode node, ControllerInfo moduleInfo)
            {
                this.Symbol = symbol;
                this.Node = node;
                this.ModuleInfo = moduleInfo;
            }

            public ISymbol Symbol
            {
                get;
                private set;
            }

            public CheckNode Node
            {
                get;
                private set;
            }

            public ControllerInfo ModuleInfo
            {
                get;
                private set;
            }
        }
    }
}
