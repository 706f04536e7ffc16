/*
 * Hosts a two-pane control: the tree shows an RSLogix5000 export's project, PLC, controller and
 * task routines, and the list shows the symbols of the selected routine, each with a three-way
 * check state. Every tree node and list item carries a CheckNode in its Tag, obtained from the
 * NodeManager by UniqueId. Check changes are written into those nodes and then mirrored back into
 * the StateImageIndex of the tree and list. AllenBradleyDlg_Load must run first: it loads saved
 * state from Settings, opens the project and builds the root and a PLC node whose children are
 * created on first expand. Selecting a routine loads its symbols; sort, filter and reset reuse the
 * table remembered at that point, and Save writes the state back to Settings.
 */
namespace AllenBradleyConverterPlugin
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.IO;
    using AllenbradelyConverter;
    using TagConverterDll;
    using TagConverterPlugin;

    /// <summary>
    /// User interface for selecting AllenBradley tag types.
    /// </summary>
    public partial class AllenBradleyFrm : UserControl
    {
        /// <summary>
        /// Gets or sets the parent AllenBradleyTabPage.
        /// </summary>
        public AllenBradleyTabPage ParentTab { get; set; }

        /// <summary>
        /// Gets or sets the matching ColumnsSymbols for the ListView.
        /// </summary>
        private ColumnHeader[] ColumnsSymbols { get; set; }

        /// <summary>
        /// Gets or sets the value of the filename.
        /// </summary>
        public string ProjectFile { get; set; }

        /// <summary>
        /// Gets or sets the control settings
        /// </summary>
        public AllenBradleySettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the value of project.
        /// </summary>
        public IProject Project { get; set; }

        /// <summary>
        /// Gets or sets checkbox states
        /// </summary>
        internal NodeManager NodeManager
        {
            get
            {
                return this.nodeManager;
            }

            set
            {
                this.nodeManager = value;
            }
        }

        /// <summary>
        /// Backing field of the NodeManager property. The constructor creates it and
        /// AllenBradleyDlg_Load fills it from Settings, after which all tree and list tags are
        /// drawn from it.
        /// </summary>
        private NodeManager nodeManager;
        /// <summary>
        /// The symbol table shown most recently through SaveAndLoadSymbols. SortSymbols, FilterTags
        /// and ResetFilterTags read it, so it is null until a routine has been displayed.
        /// </summary>
        private ISymbolTable currSymbolTable;
        /// <summary>
        /// Tree tag of the routine held in currSymbolTable; list items for its symbols are looked
        /// up below this node.
        /// </summary>
        private SymbolTableNode checkNodeSelected;
        /// <summary>
        /// Last node passed to treeView_AfterSelect, possibly null; SetCurrentTreeNode finds it
        /// again by its Text.
        /// </summary>
        private TreeNode treeNodeSelected;
        /// <summary>
        /// Indexes of the currently selected list items, kept free of duplicates by
        /// listView_ItemSelectionChanged and replayed by SetCurrentListviewNodes.
        /// </summary>
        private List<int> selectedNodeIndexes;
        /// <summary>
        /// Top tree node built in AllenBradleyDlg_Load; listView_OnCheckStateChanged copies the PLC
        /// node's state into it.
        /// </summary>
        private TreeNode roottreeNode;


        /// <summary>
        /// Initializes a new instance of the <see cref="AllenBradleyFrm"/> class.
        /// </summary>
        public AllenBradleyFrm()
        {
            // The designer controls must exist before the image lists and event handlers below are
            // attached to them.
            this.InitializeComponent();
            // The same four header objects are re-added after every listView.Clear, which removes
            // columns as well as items. Their order (Name, Datatype, Address, Comment) matches the
            // three subitems the symbol loaders add after the name.
            this.ColumnsSymbols = new ColumnHeader[4];
            this.ColumnsSymbols[0] = new ColumnHeader();
            this.ColumnsSymbols[0].Text = "Name";
            this.ColumnsSymbols[0].Width = 600;
            this.ColumnsSymbols[1] = new ColumnHeader();
            this.ColumnsSymbols[1].Text = "Datatype";
            this.ColumnsSymbols[1].Width = 100;
            this.ColumnsSymbols[2] = new ColumnHeader();
            this.ColumnsSymbols[2].Text = "Address";
            this.ColumnsSymbols[2].Width = 200;
            this.ColumnsSymbols[3] = new ColumnHeader();
            this.ColumnsSymbols[3].Text = "Comment";
            this.ColumnsSymbols[3].Width = 400;

            // Tree images are used by position: index 0 is set on the project and PLC nodes, and
            // index 4 marks a routine whose symbols failed to load in treeView_AfterSelect. The
            // order of these Add calls therefore must not change.
            this.treeView.ImageList = new ImageList();
            this.treeView.ImageList.ColorDepth = ColorDepth.Depth24Bit;
            this.treeView.ImageList.Images.Add(AllenBradleyConverterPlugin.Resources.Resource.ICON_DEVICE);
            this.treeView.ImageList.Images.Add(AllenBradleyConverterPlugin.Resources.Resource.ICON_BLOCK_FOLDER);
            this.treeView.ImageList.Images.Add(AllenBradleyConverterPlugin.Resources.Resource.ICON_SYMBOL_FOLDER);
            this.treeView.ImageList.Images.Add(AllenBradleyConverterPlugin.Resources.Resource.ICON_DATABLOCK);
            this.treeView.ImageList.Images.Add(AllenBradleyConverterPlugin.Resources.Resource.ICON_ERROR);
            // Every list item uses image 0 of this list.
            this.listView.SmallImageList = new ImageList();
            this.listView.SmallImageList.Images.Add(AllenBradleyConverterPlugin.Resources.Resource.ICON_TAG);

            this.nodeManager = new NodeManager();

            // The extended controls raise their own check events, and the handlers read the
            // three-way state from StateImageIndex.
            this.treeView.OnCheckStateChanged += new Extension.Windows.Forms.TreeViewEx.CheckStateChanged(this.treeView_OnCheckStateChanged);
            this.listView.OnCheckStateChanged += new Extension.Windows.Forms.ListViewEx.CheckStateChanged(this.listView_OnCheckStateChanged);
            this.selectedNodeIndexes = new List<int>();
            // Tooltips show the full, indented text that LoadSymbols and LoadVariables set on each
            // item.
            this.listView.ShowItemToolTips = true;
        }


        /// <summary>
        /// Sets the parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public void SetParent(AllenBradleyTabPage parent)
        {
            // ParentTab must be set before AllenBradleyDlg_Load and before any check change, since
            // both call into it.
            this.ParentTab = parent;
        }

        /// <summary>
        /// Writes the item's new state into its CheckNode and propagates it upward for top-level
        /// items. It then resynchronises the root tree node and asks the parent tab to revalidate.
        /// </summary>
        private void listView_OnCheckStateChanged(Extension.Windows.Forms.ListViewEx listViewEx, Extension.Windows.Forms.ListViewEx.CheckStateChangedEventArgs e)
        {
            if (e.Item != null)
            {
                if (e.Item.Tag != null)
                {
                    ((CheckNode)e.Item.Tag).State = e.Item.StateImageIndex;
                    if (e.Item.Parent == null) // only update tagsets (top level) and not parent tags
                    {    
                        // UpdateParentNodes changes only the model, so UpdateTreeView must follow
                        // to repaint the tree's state images from it.
                        this.UpdateParentNodes((Node)e.Item.Tag, e.Item.StateImageIndex);
                        this.UpdateTreeView();
                    }
                }
            }
            
            // The PLC node is stored under the fixed key "%0", as in AllenBradleyDlg_Load. The
            // project node and the root's image are set to match it; if no PLC node is found, the
            // root is left unchanged.
            PLCNode plcNode = this.nodeManager.Nodes.Lookup("%0") as PLCNode;
            if (plcNode != null)
            {
                ((ProjectNode)this.RoottreeNode.Tag).State = plcNode.State;
                this.RoottreeNode.StateImageIndex = plcNode.State;
            }

            ParentTab.validateConvert();
        }

        /// <summary>
        /// The root tree node for treeview.
        /// </summary>
        public TreeNode RoottreeNode
        {
            get
            {
                return this.roottreeNode;
            }

            set
            {
                this.roottreeNode = value;
            }
        }

        /// <summary>
        /// Initializes all required dialog controls.
        /// </summary>
        public void AllenBradleyDlg_Load()
        {           
            // ensure that loading for the settings is enabled
            this.NodeManager.Load(this.Settings);
            
            // setup all global control variables.
            this.ProjectFile = TagConverterDll.Application.Instance.Configuration.SourcePath;
            this.ProjectFile.ToUpperInvariant().TrimEnd();

            // Load the AB Export File and create a one node project tree
            this.Project = IProject.GetABProject(this.ProjectFile);
            
            // When GetABProject returns null, the tree stays empty.
            if (this.Project != null)
            {
               // Exports below file version 20.0 are rejected with a message through the parent
               // tab instead of building a tree; for example, version 19.5 takes the else branch.
               if (this.Project.FileVersionNo >= 20.0)
               {
                   // When the saved nodes hold no entry for this project's UniqueId, all saved
                   // check state is cleared before the tree is built from it.
                   if (this.NodeManager.Nodes.Lookup(this.Project.UniqueId) == null)
                   {
                       this.NodeManager.Nodes.Clear();
                   } 

                    // The project node's tag is keyed by the project's UniqueId and keeps the
                    // IProject as its Tag; the display text comes from the language service.
                    TreeNode projectNode = new TreeNode();
                    RoottreeNode = projectNode; 
                    this.treeView.Nodes.Add(projectNode);
                    projectNode.Text = ParentTab.MyLangaugeService.GetLanguageStringByIdentifier("AB_SIMATIC");
                    projectNode.Tag = this.NodeManager.Nodes.Lookup<ProjectNode>(this.Project.UniqueId, new ProjectNode());
                    projectNode.StateImageIndex = ((CheckNode)projectNode.Tag).State;
                    projectNode.ImageIndex = 0;
                    ((CheckNode)projectNode.Tag).Tag = this.Project;

                    // The PLC node always uses the key "%0", which listView_OnCheckStateChanged
                    // relies on to find it again.
                    TreeNode plcNode = new TreeNode();
                    projectNode.Nodes.Add(plcNode);
                    plcNode.Text = string.Format("{0} [{1}]", this.Project.Controllers.ControllerName, this.Project.Controllers.ControllerName);
                    plcNode.Tag = this.NodeManager.Nodes.Lookup<PLCNode>("%0", new PLCNode());
                    plcNode.StateImageIndex = ((CheckNode)plcNode.Tag).State;
                    plcNode.ImageIndex = 0;
                    ((CheckNode)plcNode.Tag).Tag = this.Project;
                    // The "Loading..." placeholder gives the node an expand button.
                    // treeView_BeforeExpand recognises it by this exact text and replaces it with
                    // the controller and task nodes.
                    plcNode.Nodes.Add("Loading...");
               }
               else
               {
                   string txt = "The given RSLogix5000 export files version is " + this.Project.FileVersionNo.ToString() + ". Please upgrade your project at least to version 20.00 or use the  <Third Party PLC>  template to convert this file.";
                   ParentTab.SetFileVersionMismatchText(txt);
               }
            }
        }
        /// <summary>
        /// Cleears the list and tree view settings.
        /// </summary>

        public void ClearListAndTreeViewSettings()
        {
            // Only items are cleared, so the list columns stay. RoottreeNode still refers to the
            // removed root until AllenBradleyDlg_Load runs again.
            this.listView.Items.Clear();
            this.treeView.Nodes.Clear();   
        }


        /// <summary>
        /// Forms closed event.
        /// </summary>


        private void AllenBradleyFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposes the loaded project and sets it to null, so a second close does nothing.
            if (this.Project != null)
            {
                this.Project.Dispose();
                this.Project = null;
            }
        }

        /// <summary>
        /// Copies the tree node's new state into its CheckNode and marks the configuration as
        /// modified. For routine nodes it also pushes the state down to every tag below the
        /// routine.
        /// </summary>
        private void treeView_OnCheckStateChanged(Extension.Windows.Forms.TreeViewEx treeViewEx, Extension.Windows.Forms.TreeViewEx.CheckStateEventArgs e)
        {
            if (e.Node != null)
            {
                if (e.Node.Tag != null)
                {
                    ((CheckNode)e.Node.Tag).State = e.Node.StateImageIndex;
                    TagConverterDll.Application.Instance.Configuration.IsModified = true;
                    if ((((CheckNode)e.Node.Tag).Tag is ISymbolTable))
                    {
                        // Only fully checked or unchecked states are pushed down; a partial state
                        // leaves the children as they were, since it only summarises them.
                        if (e.Node.StateImageIndex == (int)CheckNode.CheckState.UNCHECKED || e.Node.StateImageIndex == (int)CheckNode.CheckState.CHECKED)
                        {
                                // The children change in the model only; UpdateListView repaints
                                // them when this routine is the one on display.
                                this.UpdateChildNodes((CheckNode)e.Node.Tag, e.Node.StateImageIndex);

                                if (this.treeView.SelectedNode == e.Node)
                                {
                                    this.UpdateListView();
                                }
                        }
                    }
                    ParentTab.validateConvert();
                }
            }
        }

        /// <summary>
        /// Sets the state on every descendant, depth first. For example, a routine with two
        /// symbols, each having three members, updates all eight nodes.
        /// </summary>
        private void UpdateChildNodes(CheckNode checkNode, int state)
        {
            foreach (CheckNode childnode in checkNode.Nodes)
            {
                childnode.State = state;
                this.UpdateChildNodes(childnode, state);
            }
        }

        /// <summary>
        /// Repaints each list item from its CheckNode's state, so every item in the list must carry
        /// a CheckNode Tag, as all loaders here ensure.
        /// </summary>
        private void UpdateListView()
        {
            this.listView.BeginUpdate();
            foreach (ListViewItem item in this.listView.Items)
            {
                item.StateImageIndex = ((CheckNode)item.Tag).State;
            }

            this.listView.EndUpdate();
        }

        /// <summary>
        /// Builds the PLC node's children on first expand, replacing the placeholder added in
        /// AllenBradleyDlg_Load. Other nodes, and PLC nodes already expanded, are left as they are.
        /// </summary>
        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                if (e.Node != null)
                {
                    if (e.Node.Tag != null)
                    {
                        // A node counts as unexpanded only when its single child is the
                        // placeholder. After removal this check fails, so later expansions do
                        // nothing.
                        if ((e.Node.Nodes.Count == 1) && (e.Node.Nodes[0].Text.Equals("Loading...")))
                        {
                            // The placeholder is removed before building. If an exception below
                            // stops the build, the node keeps only the children added so far and
                            // is not rebuilt on the next expand.
                            e.Node.Nodes.RemoveAt(0);
                            if (e.Node.Tag is PLCNode)
                            {
                                if (e.Node.Tag != null)
                                {
                                    // The controller node groups the main routine and, when
                                    // present, the fault and power-up routines. Each node's tag is
                                    // looked up under its parent's tag by UniqueId and keeps the
                                    // routine as Tag, so treeView_AfterSelect can load its
                                    // symbols.
                                    IControllers controller = ((IProject)((CheckNode)e.Node.Tag).Tag).Controllers;
                                    TreeNode controllerNode = new TreeNode(controller.ControllerName);
                                    controllerNode.Tag = ((Node)e.Node.Tag).Nodes.Lookup<ControllerNode>(controller.UniqueId, new ControllerNode());
                                    controllerNode.StateImageIndex = ((CheckNode)controllerNode.Tag).State;
                                    ((CheckNode)controllerNode.Tag).Tag = controller;

                                    TreeNode controllerMainNode = new TreeNode(controller.ControllerMain.SymbolTableName);
                                    controllerMainNode.Tag = ((Node)controllerNode.Tag).Nodes.Lookup<SymbolTableNode>(controller.ControllerMain.UniqueId, new SymbolTableNode());
                                    controllerMainNode.StateImageIndex = ((CheckNode)controllerMainNode.Tag).State;
                                    ((CheckNode)controllerMainNode.Tag).Tag = controller.ControllerMain;
                                    controllerNode.Nodes.Add(controllerMainNode);

                                    if (controller.ControllerFault != null)
                                    {
                                        TreeNode controllerFaultNode = new TreeNode(controller.ControllerFault.SymbolTableName);
                                        controllerFaultNode.Tag = ((Node)controllerNode.Tag).Nodes.Lookup<SymbolTableNode>(controller.ControllerFault.UniqueId, new SymbolTableNode());
                                        controllerFaultNode.StateImageIndex = ((CheckNode)controllerFaultNode.Tag).State;
                                        ((CheckNode)controllerFaultNode.Tag).Tag = controller.ControllerFault;
                                        controllerNode.Nodes.Add(controllerFaultNode);
                                    }

                                    if (controller.ControllerpowerUp != null)
                                    {
                                        TreeNode controllerpowerUpNode = new TreeNode(controller.ControllerpowerUp.SymbolTableName);
                                        controllerpowerUpNode.Tag = ((Node)controllerNode.Tag).Nodes.Lookup<SymbolTableNode>(controller.ControllerpowerUp.UniqueId, new SymbolTableNode());
                                        ((CheckNode)controllerpowerUpNode.Tag).Tag = controller.ControllerpowerUp;
                                        controllerpowerUpNode.StateImageIndex = ((CheckNode)controllerpowerUpNode.Tag).State;
                                        controllerNode.Nodes.Add(controllerpowerUpNode);
                                    }

                                    e.Node.Nodes.Add(controllerNode);
                               }

                                // The task node is always labelled "MainTask". Nodes from the
                                // Unscheduled and TaskGeneral tables are added only when the task
                                // has a main task, in the order of those collections.
                                if (((IProject)((CheckNode)e.Node.Tag).Tag).Tasks != null)
                                {
                                    ITasks task = ((IProject)((CheckNode)e.Node.Tag).Tag).Tasks;
                                    TreeNode taskNode = new TreeNode("MainTask");
                                    taskNode.Tag = ((Node)e.Node.Tag).Nodes.Lookup<TaskNode>(task.UniqueId, new TaskNode());
                                    taskNode.StateImageIndex = ((CheckNode)taskNode.Tag).State;
                                    ((CheckNode)taskNode.Tag).Tag = task;

                                    if (task.MainTask != null)
                                    {
                                        TreeNode mainTaskNode = new TreeNode(task.MainTask.SymbolTableName);
                                        mainTaskNode.Tag = ((Node)taskNode.Tag).Nodes.Lookup<SymbolTableNode>(task.MainTask.UniqueId, new SymbolTableNode());
                                        mainTaskNode.StateImageIndex = ((CheckNode)mainTaskNode.Tag).State;
                                        ((CheckNode)mainTaskNode.Tag).Tag = task.MainTask;
                                        taskNode.Nodes.Add(mainTaskNode);

                                        if (task.Unscheduled!=null)
                                        {
                                            foreach (AllenbradelyConverter.ISymbolTable st in task.Unscheduled)
                                            {
                                                TreeNode unscheduledtNode = new TreeNode(st.SymbolTableName);
                                                unscheduledtNode.Tag = ((Node)taskNode.Tag).Nodes.Lookup<SymbolTableNode>(st.UniqueId, new SymbolTableNode());
                                                ((CheckNode)unscheduledtNode.Tag).Tag = st;
                                                unscheduledtNode.StateImageIndex = ((CheckNode)unscheduledtNode.Tag).State;
                                                taskNode.Nodes.Add(unscheduledtNode);
                                            }
                                        }

                                        foreach (AllenbradelyConverter.ISymbolTable st in task.TaskGeneral)
                                        {
                                            TreeNode taskProgramTaskNode = new TreeNode(st.SymbolTableName);
                                            taskProgramTaskNode.Tag = ((Node)taskNode.Tag).Nodes.Lookup<SymbolTableNode>(st.UniqueId, new SymbolTableNode());
                                            ((CheckNode)taskProgramTaskNode.Tag).Tag = st;
                                            taskProgramTaskNode.StateImageIndex = ((CheckNode)taskProgramTaskNode.Tag).State;
                                            taskNode.Nodes.Add(taskProgramTaskNode);
                                        }
                                    }

                                    e.Node.Nodes.Add(taskNode);
                                }
                            }
                        }
                    }
                }
            }
            catch (KeyNotFoundException ex)
            {
                // Lookup and parse failures are only written to the console, and the tree keeps
                // whatever was built before the failure.
                Console.WriteLine(ex.ToString());
            }
            catch (FormatException ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // Restores the cursor on every path, including when an exception leaves the
                // handler.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows the symbols of the selected routine. ListView.Clear removes columns too, and they
        /// are re-added only when a routine is loaded, so any other selection leaves an empty list
        /// without headers.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            this.listView.BeginUpdate();
            this.listView.Clear();
            
            if (e.Node != null)
            {
                if (e.Node.Tag != null)
                {
                    if (((CheckNode)e.Node.Tag).Tag is ISymbolTable)
                    {
                        try
                        {
                            // Routines already marked NOT_AVAILABLE are not loaded again, so a
                            // routine that failed once stays empty on later selections.
                            if (((CheckNode)e.Node.Tag).State != (int)CheckNode.CheckState.NOT_AVAILABLE)
                            {
                                this.listView.Columns.AddRange(this.ColumnsSymbols);
                                this.SaveAndLoadSymbols((ISymbolTable)((CheckNode)e.Node.Tag).Tag, (SymbolTableNode)e.Node.Tag);
                            }
                        }
                        catch (Exception)
                        {
                            // Any load failure turns the node into an error node. Its children are
                            // dropped, image 4 is shown, and the NOT_AVAILABLE state is set in
                            // both the model and the tree.
                            e.Node.Nodes.Clear();
                            e.Node.ImageIndex = 4;   // error image
                            e.Node.SelectedImageIndex = 4;
                            ((CheckNode)e.Node.Tag).State = (int)CheckNode.CheckState.NOT_AVAILABLE;
                            e.Node.StateImageIndex = (int)CheckNode.CheckState.NOT_AVAILABLE;

                        }
                    }
                }
            }
            // Recorded even when nothing was loaded, so SetCurrentTreeNode can restore the same
            // selection later.
            treeNodeSelected = e.Node;
            this.listView.EndUpdate();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Load the list of variables into the ListView.
        /// </summary>
        /// <remarks>A recursive function to access the list of variables.</remarks>
        private void LoadVariables(IVariable[] variables, CheckNode checkNode, Extension.Windows.Forms.ListViewItemEx parent)
        {
            // Adds each supported variable as a list row and recurses into its members, so a
            // structure appears as its row followed directly by its members. The nested
            // BeginUpdate calls of the recursion are balanced by matching EndUpdate calls.
            this.listView.BeginUpdate();
            
            foreach (IVariable it in variables)
            {
                // An unsupported variable is skipped together with all its members.
                if (IsSupportedVariable(it) == true)
                {
                    Extension.Windows.Forms.ListViewItemEx item = new Extension.Windows.Forms.ListViewItemEx();
                    this.listView.Items.Add(item);
                    item.Parent = parent;

                    // Top-level rows get level 0; a member of a member gets level 2 and is
                    // prefixed with eight spaces.
                    int level = 0;
                    if (parent != null)
                    {
                        parent.Items.Add(item);
                        level = parent.Level + 1;
                    }

                    item.Text = this.StructurePadding(level) + it.Name;
                    // Member nodes are looked up under the parent row's node, because the
                    // recursion passes the item's tag as checkNode.
                    item.Tag = checkNode.Nodes.Lookup<VariableNode>(it.UniqueId, new VariableNode());
                    item.StateImageIndex = ((CheckNode)item.Tag).State;
                    item.ImageIndex = 0;
                    ((CheckNode)item.Tag).Tag = it;
                    item.SubItems.Add(it.Section.ToString());
                    item.SubItems.Add(it.DataType.ToString());
                    item.SubItems.Add(it.Address);
                    item.SubItems.Add(it.InitialValue);
                    item.SubItems.Add(it.Comment);
                    item.ToolTipText = item.Text;

                    IVariable[] subVariables = it.Variables;
                    if (subVariables != null)
                    {
                        this.LoadVariables(subVariables, (CheckNode)item.Tag, item);
                    }
                }
            }

            this.listView.EndUpdate();
        }

        /// <summary>
        /// Accepts any non-array variable and any array with exactly one dimension; a
        /// two-dimensional array, for example, returns false.
        /// </summary>
        private bool IsSupportedVariable(IVariable variable)
        {
            if (variable.DataType.IsArray == true)
            {
                if (variable.DataType.Dimensions.Count != 1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns four spaces per level: level 3 gives 12 spaces, and level 0 or below gives an
        /// empty string.
        /// </summary>
        private string StructurePadding(int level)
        {
            string returnString = string.Empty;
            for (int i = 0; i < level; i++)
            {
                returnString += "    ";
            }

            return returnString;
        }

        /// <summary>
        /// Adds a top-level symbol that has subsymbols, followed by its members, each indented by
        /// eight spaces and linked to its row through Parent and Items. Rows at every depth take
        /// their tags from the routine node passed in, not from the row above.
        /// </summary>
        private void LoadSubSymbols(ISymbol subsymbols, SymbolTableNode checkNode)
        {
            Extension.Windows.Forms.ListViewItemEx item = new Extension.Windows.Forms.ListViewItemEx();
            this.listView.Items.Add(item);

            item.Text = subsymbols.Name;
            item.Tag = checkNode.Nodes.Lookup<SymbolTableNode>(subsymbols.UniqueId, new SymbolTableNode());
            item.StateImageIndex = ((SymbolTableNode)item.Tag).State;
            item.ImageIndex = 0;
            ((SymbolTableNode)item.Tag).Tag = subsymbols;
            // The data type shown prefers the project's tag entry of the same name and falls back
            // to the symbol's own type id; both pass through StripBlanks.
            if (Project.SymbolTags.ContainsKey(subsymbols.Name) == true)
            {
                string type = Project.SymbolTags[subsymbols.Name].DataType.ToString();
                item.SubItems.Add(StripBlanks(type));
            }
            else
            {
                item.SubItems.Add(StripBlanks(subsymbols.DataType.Id));
            }
            item.SubItems.Add(StripBlanks(subsymbols.Address));
            item.SubItems.Add(subsymbols.Comment);

            foreach (ISymbol it in subsymbols.Subsymbol)
            {
                Extension.Windows.Forms.ListViewItemEx it_item = new Extension.Windows.Forms.ListViewItemEx();
                // Setting Parent marks the row as a member, so listView_OnCheckStateChanged does
                // not propagate its check state to parent nodes.
                it_item.Parent = item;
                item.Items.Add(it_item);
                this.listView.Items.Add(it_item);

                it_item.Text = "        " + it.Name;
                it_item.Tag = checkNode.Nodes.Lookup<SymbolTableNode>(it.UniqueId, new SymbolTableNode());
                it_item.StateImageIndex = ((SymbolTableNode)it_item.Tag).State;
                it_item.ImageIndex = 0;

                ((SymbolTableNode)it_item.Tag).Tag = it;
                if (this.Project.SymbolTags.ContainsKey(it.Name) == true)
                {
                    string type = Project.SymbolTags[it.Name].DataType.ToString();
                    it_item.SubItems.Add(this.StripBlanks(type));
                }
                else
                {
                    it_item.SubItems.Add(this.StripBlanks(it.DataType.Id));
                }

                it_item.SubItems.Add(this.StripBlanks(it.Address));
                it_item.SubItems.Add(it.Comment);

                // Members with their own subsymbols have those added by LoadSubSymbols4Arrays
                // directly below this row.
                if (it.Subsymbol != null)
                {
                    this.LoadSubSymbols4Arrays(it, checkNode, it_item);
                }
            }
        }

        /// <summary>
        /// Recursively adds the subsymbols of an already listed member below its row, in
        /// depth-first order. Every depth uses the same eight-space indent, so deeper nesting shows
        /// only through the Parent links.
        /// </summary>
        private void LoadSubSymbols4Arrays(ISymbol symbols, SymbolTableNode checkNode, Extension.Windows.Forms.ListViewItemEx listViewItemEx)
        {
            foreach (ISymbol it in symbols.Subsymbol)
            {
                Extension.Windows.Forms.ListViewItemEx it_item = new Extension.Windows.Forms.ListViewItemEx();

                it_item.Parent = listViewItemEx;
                listViewItemEx.Items.Add(it_item);
                this.listView.Items.Add(it_item);

                it_item.Text = "        " + it.Name;
                it_item.Tag = checkNode.Nodes.Lookup<SymbolTableNode>(it.UniqueId, new SymbolTableNode());
                it_item.StateImageIndex = ((SymbolTableNode)it_item.Tag).State;
                it_item.ImageIndex = 0;
                ((SymbolTableNode)it_item.Tag).Tag = it;
                if (this.Project.SymbolTags.ContainsKey(it.Name) == true)
                {
                    string type = Project.SymbolTags[it.Name].DataType.ToString();
                    it_item.SubItems.Add(this.StripBlanks(type));
                }
                else
                {
                    it_item.SubItems.Add(this.StripBlanks(it.DataType.Id));
                }

                it_item.SubItems.Add(this.StripBlanks(it.Address));
                it_item.SubItems.Add(it.Comment);

                if (it.Subsymbol != null)
                {
                    this.LoadSubSymbols4Arrays(it, checkNode, it_item);
                }
            }
        }

        /// <summary>
        /// Updates the sort order/selection when the columnHeader is clicked.
        /// </summary>
        /// <param name="nSelectedColumn">The selected column for sorting.</param>
        public void SortSymbols(int nSelectedColumn)
        {
            // Relies on a routine having been shown through SaveAndLoadSymbols, which sets
            // currSymbolTable and checkNodeSelected. The list is not cleared here;
            // listView_ColumnClick clears it and re-adds the columns before calling.
            this.Cursor = Cursors.WaitCursor;

            // The column is stored through ISymbol before SortTheList sorts the current table, and
            // the table is then reloaded in its new order.
            ISymbol.SetSelectedColumn(nSelectedColumn);
            this.currSymbolTable.SortTheList();
            this.SaveAndLoadSymbols(this.currSymbolTable, this.checkNodeSelected);
            
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Remembers the table and its routine node for later sort, filter and reset calls, then
        /// loads the table into the list.
        /// </summary>
        private void SaveAndLoadSymbols(ISymbolTable symbolTable, SymbolTableNode checkNode)
        {
            this.currSymbolTable = symbolTable;
            this.checkNodeSelected = checkNode;
            this.LoadSymbols(symbolTable, checkNode);
        }

        /// <summary>
        /// Appends one row per symbol without clearing the list, and a null table adds nothing.
        /// Symbols with subsymbols go to LoadSubSymbols; the others become single rows whose tags
        /// come from the routine node by UniqueId.
        /// </summary>
        private void LoadSymbols(ISymbolTable symbolTable, SymbolTableNode checkNode)
        {
            if (symbolTable != null)
            {
                foreach (ISymbol it in symbolTable.Symbol)
                {
                    if (it.Subsymbol != null)
                    {
                        this.LoadSubSymbols(it, checkNode);
                    }   
                    else
                    {
                        Extension.Windows.Forms.ListViewItemEx item = new Extension.Windows.Forms.ListViewItemEx();
                        this.listView.Items.Add(item);
                        item.Text = it.Name;
                        item.ToolTipText = item.Text;
                        item.Tag = checkNode.Nodes.Lookup<SymbolTableNode>(it.UniqueId, new SymbolTableNode());
                        item.StateImageIndex = ((SymbolTableNode)item.Tag).State;
                        item.ImageIndex = 0;
                        ((SymbolTableNode)item.Tag).Tag = it;
                        if (this.Project.SymbolTags.ContainsKey(it.Name) == true)
                        {
                            string type = Project.SymbolTags[it.Name].DataType.ToString();
                            item.SubItems.Add(this.StripBlanks(type));
                        }
                        else
                        {
                            item.SubItems.Add(this.StripBlanks(it.DataType.Id));
                        }

                        item.SubItems.Add(this.StripBlanks(it.Address));
                        item.SubItems.Add(it.Comment);
                    }
                }
            }
        }

        /// <summary>
        /// Collapses each run of spaces into a single space and keeps every other character; for
        /// example, "DINT   [10]" becomes "DINT [10]". lastChar starts as a non-space, so a single
        /// leading space is kept.
        /// </summary>
        private string StripBlanks(string Input)
        {
            string output = string.Empty;
            char lastChar = '*';
            for (int i = 0; i < Input.Length; i++)
            {
                if ((Input[i] != ' ') || (lastChar != ' '))
                {
                    output = output + Input[i];
                    lastChar = Input[i];
                }
            }

            return output;
        }

        /// <summary>
        /// Moves up from node and recomputes each ancestor's state from its children. If every
        /// child of the parent has the new state, the parent takes it and the walk continues one
        /// level up. At the first child that differs, the parent and the ancestors above it become
        /// PARTIAL_CHECKED and the walk stops. For example, checking one of three unchecked symbols
        /// makes their routine partial.
        /// </summary>
        private void UpdateParentNodes(Node node, int state)
        {
            node = node.Parent;
            CheckNode checkedNode = node as CheckNode;
            if (node != null && checkedNode != null)
            {
                // check for partial checked childs
                foreach (Node child in node.Nodes)
                {
                    if (((CheckNode)child).State != state)
                    {
                        // partial checked
                        ((CheckNode)node).State = (int)CheckNode.CheckState.PARTIAL_CHECKED;
                        
                        // update parent nodes with partial checked
                        node = node.Parent;
                        CheckNode parent = node as CheckNode;
                        while (node != null && parent != null)
                        {
                            ((CheckNode)node).State = (int)CheckNode.CheckState.PARTIAL_CHECKED;
                            node = node.Parent;
                        }

                        return;
                    }
                }

                ((CheckNode)node).State = state;
                this.UpdateParentNodes(node, state);
            }
        }

        /// <summary>
        /// Repaints every tree node's state image from its CheckNode, starting at each root.
        /// </summary>
        private void UpdateTreeView()
        {
            this.treeView.BeginUpdate();

            foreach (TreeNode treeNode in this.treeView.Nodes)
            {
                this.UpdateTreeNode(treeNode);
            }

            this.treeView.EndUpdate();
        }

        /// <summary>
        /// Stops at a node without a tag, such as the placeholder, so that node's children are not
        /// visited either.
        /// </summary>
        private void UpdateTreeNode(TreeNode treeNode)
        {
            if (treeNode.Tag != null)
            {
                treeNode.StateImageIndex = ((CheckNode)treeNode.Tag).State;

                foreach (TreeNode node in treeNode.Nodes)
                {
                    this.UpdateTreeNode(node);
                }
            }
        }

        /// <summary>
        /// Save tags if user changed the checkbox settings
        /// </summary>
        public void Save()
        {
            // Writes nothing when Settings was never set.
            if (this.Settings != null)
            {
                this.NodeManager.Save(this.Settings);
            }
        }

        private void saveToolButton_Click(object sender, EventArgs e)
        {
            this.NodeManager.Save(this.Settings);
        }

        /// <summary>
        /// Turns a click on a partially checked item into unchecking it: the step from
        /// PARTIAL_CHECKED to CHECKED is replaced by UNCHECKED.
        /// </summary>
        private void overviewListView_OnCheckStateChanging(Extension.Windows.Forms.ListViewEx listViewEx, Extension.Windows.Forms.ListViewEx.CheckStateChangingEventArgs e)
        {
            if (listViewEx != null)
            {
                 if (e.OldState == (int)CheckNode.CheckState.PARTIAL_CHECKED && e.NewState == (int)CheckNode.CheckState.CHECKED)
                {
                    // do not allow transion partial checked to checked
                    e.NewState = (int)CheckNode.CheckState.UNCHECKED;
                }
            }
        }

        /// <summary>
        /// Walks all variables and their members recursively, attaching each variable to its node
        /// looked up by UniqueId under the parent's node, without adding any list rows.
        /// </summary>
        private void EnsureLoaded(IVariable[] variables, CheckNode checkNode)
        {
            foreach (IVariable it in variables)
            {
                VariableNode node = checkNode.Nodes.Lookup<VariableNode>(it.UniqueId, new VariableNode());
                node.Tag = it;

                IVariable[] subVariables = it.Variables;
                if (subVariables != null)
                {
                    this.EnsureLoaded(subVariables, node);
                }
            }
        }

        /// <summary>
        /// Attaches each top-level symbol of the table to a SymbolNode under checkNode; subsymbols
        /// are not visited.
        /// </summary>
        private void EnsureLoaded(ISymbolTable symbolTable, CheckNode checkNode)
        {
            foreach (ISymbol it in symbolTable.Symbol)
            {
                SymbolNode node = checkNode.Nodes.Lookup<SymbolNode>(it.UniqueId, new SymbolNode());
                node.Tag = it;
            }
        }
        
        /// <summary>
        /// Cancels opening the menu unless at least two items are selected.
        /// </summary>
        private void contMenLB_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.listView.SelectedItems.Count < 2)
                e.Cancel = true;
        }

        /// <summary>
        /// Checks every selected item and calls listView_OnCheckStateChanged for each, so the
        /// model, parent states and tree follow as they would after a click. The designer binds
        /// this to Alt+C.
        /// </summary>
        private void toolStripSelectAll_Click(object sender, EventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                foreach (Extension.Windows.Forms.ListViewItemEx item in this.listView.SelectedItems)
                {
                    item.Checked = true;
                    item.StateImageIndex = (int)CheckNode.CheckState.CHECKED; // Mono leaves the state image as it is when Checked is set
                    this.listView_OnCheckStateChanged(this.listView, new Extension.Windows.Forms.ListViewEx.CheckStateChangedEventArgs(item));
                }
            }
        }

        /// <summary>
        /// Same as toolStripSelectAll_Click but with UNCHECKED; the designer binds this to Alt+U.
        /// </summary>
        private void toolStripMenuUnSelectAll_Click(object sender, EventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                foreach (Extension.Windows.Forms.ListViewItemEx item in this.listView.SelectedItems)
                {
                    item.Checked = false;
                    item.StateImageIndex = (int)CheckNode.CheckState.UNCHECKED; // Mono leaves the state image as it is when Checked is set
                    this.listView_OnCheckStateChanged(this.listView, new Extension.Windows.Forms.ListViewEx.CheckStateChangedEventArgs(item));
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects every row; each selection raises ItemSelectionChanged, which records the
        /// index in selectedNodeIndexes.
        /// </summary>
        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.A && e.Control)
            {
                foreach (Extension.Windows.Forms.ListViewItemEx item in this.listView.Items)
                {
                    item.Selected = true;
                }
            }
        }

        /// <summary>
        /// Clears rows and columns, restores the column set, and reloads the current table sorted
        /// by the clicked column index, from 0 for Name to 3 for Comment.
        /// </summary>
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            this.listView.Clear();
            this.listView.Columns.AddRange(this.ColumnsSymbols);

            this.SortSymbols(e.Column);
        }

        /// <summary>
        /// Set the focus to current tag node after coming from converter screen.
        /// </summary>
        public void SetCurrentTreeNode()
        {
            // ExpandAll fires BeforeExpand on the PLC node, so the nodes built on expand exist
            // before the search. Nodes[0] is the root added in AllenBradleyDlg_Load, so the tree
            // must not be empty.
            this.treeView.ExpandAll();
            
            TreeNode masterNode = this.treeView.Nodes[0];
            this.TraverseTreeNodes(masterNode);
        }

        /// <summary>
        /// Depth-first search that compares Text only. Any exception is swallowed and yields false,
        /// which covers treeNodeSelected still being null when nothing was selected.
        /// </summary>
        private bool TraverseTreeNodes(TreeNode treeNode)
        {
            try
            {
                // Returns true once a node is selected, so when several nodes share the text the
                // first match in depth-first order stays selected.
                if (treeNode.Text == this.treeNodeSelected.Text)
                {
                    this.treeView.SelectedNode = treeNode;
                    this.treeView.Focus();
                    return true;
                }
                else
                {
                    foreach (TreeNode childnode in treeNode.Nodes)
                        if (this.TraverseTreeNodes(childnode))
                            return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Set the focus to current selected listview nodes after coming from Import/Export screen.
        /// </summary>
        internal void SetCurrentListviewNodes()
        {
            // Reselects the stored indexes. An index beyond the current item count is caught,
            // logged and skipped, and the remaining indexes are still applied.
            if (this.listView.Items != null)
            {
                for (int i = 0; i < selectedNodeIndexes.Count; i++)
                {
                    try
                    {
                        // Selecting raises ItemSelectionChanged, which finds the index already
                        // stored and adds no duplicate.
                        this.listView.Items[selectedNodeIndexes[i]].Selected = true;
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        Console.WriteLine("Exception out of range: " + ex.ToString());
                    }
                }
            }
            this.listView.Focus();
        }

        /// <summary>
        /// Keeps selectedNodeIndexes equal to the set of selected indexes: an index is added once
        /// on selection and removed on deselection.
        /// </summary>
        private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected == true)
            {
                if (!selectedNodeIndexes.Contains(e.ItemIndex))
                {
                    this.selectedNodeIndexes.Add(e.ItemIndex);
                }
            }
            else
            {
                this.selectedNodeIndexes.Remove(e.ItemIndex);
            }
        }

        /// <summary>
        /// Used to filter the tag symbols,which contains user enetred filtered symbols.
        /// </summary>
        /// <param name="filterSymbol">User enetred symbol to be filtered.</param>
        public void FilterTags(string filterSymbol)
        {
            // Shows only those top-level symbols of the current table whose SymbolName contains
            // filterSymbol. Both are compared in upper case, so case is ignored, and an empty
            // filter matches every symbol. The filtered rows are drawn in blue.
            this.Cursor = Cursors.WaitCursor;
            this.listView.BeginUpdate();
            this.listView.Clear();
            this.listView.ForeColor = System.Drawing.Color.Blue;

            this.listView.Columns.AddRange(this.ColumnsSymbols);

            // A temporary table collects the matches and is loaded through LoadSymbols rather than
            // SaveAndLoadSymbols, so currSymbolTable keeps the full table for sorting and
            // ResetFilterTags.
            ISymbolTable tempSymbolTable = new ISymbolTable();
            if (this.currSymbolTable != null)
            {
                foreach (ISymbol it in this.currSymbolTable.Symbol)
                {
                    if (it.SymbolName.ToUpper().Contains(filterSymbol.ToUpper()))
                    {
                        tempSymbolTable.Symbol.Add(it);
                    }
                }
            }

            // With no match, the list keeps its headers but has no rows.
            if (tempSymbolTable.Symbol.Count > 0)
            {
                this.LoadSymbols(tempSymbolTable, this.checkNodeSelected);
            }
            this.listView.EndUpdate();

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Change color to black color for tag symbols after reseting the filter.
        /// </summary>
        public void ResetFilterTags()
        {
            // Undoes FilterTags: the text turns black and the full current table is reloaded in
            // its current order.
            this.Cursor = Cursors.WaitCursor;
            this.listView.BeginUpdate();
            this.listView.Clear();
            this.listView.ForeColor = System.Drawing.Color.Black;
            this.listView.Columns.AddRange(this.ColumnsSymbols);

            this.SaveAndLoadSymbols(this.currSymbolTable, this.checkNodeSelected);
            this.listView.EndUpdate();

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Keeps every column at least 100 pixels wide. The width set here raises the event again,
        /// which then finds 100 and changes nothing.
        /// </summary>
        private void listView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (this.listView.Columns[e.ColumnIndex].Width < 100)
                this.listView.Columns[e.ColumnIndex].Width = 100;
        }
    }
}
