/*
 * Shows an S7 project as a tree of CPU modules, program folders, symbol tables and data blocks,
 * with the variables or symbols of the selected tree item in a detail list, and lets the user
 * check which of them to take. Every tree node and list row is bound to a CheckNode fetched by
 * UniqueId from the NodeManager tree, so check states load from and save to Settings.
 * SimaticDlg_Load needs ParentTab and Settings already set; it restores saved states, opens the
 * project and adds one root per CPU, and deeper tree levels are built only when a node is
 * expanded. Selecting a block or symbol table fills the list, and filtering, resetting and column
 * sorting rebuild it from the remembered block or table. Each check change marks the configuration
 * modified, pushes the state down to children or up to parents, and refreshes the parent tab's CPU
 * view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Extension.Windows.Forms;
using S7Classic;

using Resource = TagConverterPlugin.Resources.Resource;
using TcDll = TagConverterDll;

namespace TagConverterPlugin
{
    public class SimaticFrm : UserControl
    {
        #region Fields

        /// <summary>
        /// Backing value of the Language property, starting as the English (United States) display
        /// name.
        /// </summary>
        private string lang = "English (United States)";

        #endregion

        #region Ctor

        public SimaticFrm()
        {
            // Must run first, because everything below configures treeView and listView, which
            // InitializeComponent creates.
            InitializeComponent();

#region ColumnsVariables

            // The header sets are built once and added back to listView each time it is rebuilt,
            // because listView.Clear drops the columns along with the items. These six columns
            // match the name plus the five subitems that LoadVariables adds, in the same order.
            this.ColumnsVariables = new System.Windows.Forms.ColumnHeader[] {
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader()};

            this.ColumnsVariables[0].Text = "Name";
            this.ColumnsVariables[0].Width = 180;

            this.ColumnsVariables[1].Text = "Section";
            this.ColumnsVariables[1].Width = 60;

            this.ColumnsVariables[2].Text = "Datatype";
            this.ColumnsVariables[2].Width = 60;

            this.ColumnsVariables[3].Text = "Address";
            this.ColumnsVariables[3].Width = 120;

            this.ColumnsVariables[4].Text = "Initial";
            this.ColumnsVariables[4].Width = 60;

            this.ColumnsVariables[5].Text = "Comment";
            this.ColumnsVariables[5].Width = 350;

#endregion

#region ColumnsSymbols

            // Four columns matching the symbol name plus the data type, address and comment
            // subitems that LoadSymbols and FilterTags add.
            this.ColumnsSymbols = new System.Windows.Forms.ColumnHeader[] {
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader()};

            this.ColumnsSymbols[0].Text = "Name";
            this.ColumnsSymbols[0].Width = 180;

            this.ColumnsSymbols[1].Text = "Datatype";
            this.ColumnsSymbols[1].Width = 60;

            this.ColumnsSymbols[2].Text = "Address";
            this.ColumnsSymbols[2].Width = 60;

            this.ColumnsSymbols[3].Text = "Comment";
            this.ColumnsSymbols[3].Width = 350;

#endregion

#region ColumnsOverview

            // Same layout and widths as the symbol columns.
            this.ColumnsOverview = new System.Windows.Forms.ColumnHeader[] {
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader(),
                new System.Windows.Forms.ColumnHeader()};

            this.ColumnsOverview[0].Text = "Name";
            this.ColumnsOverview[0].Width = 180;

            this.ColumnsOverview[1].Text = "Datatype";
            this.ColumnsOverview[1].Width = 60;

            this.ColumnsOverview[2].Text = "Address";
            this.ColumnsOverview[2].Width = 60;

            this.ColumnsOverview[3].Text = "Comment";
            this.ColumnsOverview[3].Width = 350;

#endregion

#region ImageList

            // The order of these images fixes the ImageIndex values used elsewhere: 0 for CPU
            // roots, 1 for the program folder, 2 for the symbol table, 3 for DBs and SDBs, and 4
            // for a node that failed to load.
            this.treeView.ImageList = new ImageList();
            this.treeView.ImageList.ColorDepth = ColorDepth.Depth24Bit;
            this.treeView.ImageList.Images.Add(Resource.ICON_DEVICE);
            this.treeView.ImageList.Images.Add(Resource.ICON_BLOCK_FOLDER);
            this.treeView.ImageList.Images.Add(Resource.ICON_SYMBOL_FOLDER);
            this.treeView.ImageList.Images.Add(Resource.ICON_DATABLOCK);
            this.treeView.ImageList.Images.Add(Resource.ICON_ERROR);

            this.listView.SmallImageList = new ImageList();
            // One tag icon at index 0, which every list row uses.
            this.listView.SmallImageList.Images.Add(Resource.ICON_TAG);
#endregion

            // Created empty here; SimaticDlg_Load fills it from Settings before any lookups run.
            this.NodeManager = new NodeManager();

            // Both handlers treat the control's StateImageIndex as the new check state and copy it
            // into the bound CheckNode.
            treeView.OnCheckStateChanged += new TreeViewEx.CheckStateChanged(treeView_OnCheckStateChanged);
            listView.OnCheckStateChanged += new ListViewEx.CheckStateChanged(listView_OnCheckStateChanged);

            //Filter
            if (this.lstFilterSymbols == null)
            {
                // Created up front so the Clear calls in the load, filter and sort paths never
                // meet a null list.
                this.lstFilterSymbols = new List<SimaticSymbol>();
            }

            if (this.lstFilterVariable == null)
            {
                this.lstFilterVariable = new List<SimaticVariable>();
            }

            //Select
            if (this.selectedNodeIndexes == null)
            {
                this.selectedNodeIndexes = new List<int>();
            }

            //Sort
            if (this.lstSimaticSymbol == null)
            {
                this.lstSimaticSymbol = new List<SimaticSymbol>();
            }

            if (this.lstSimaticVariable == null)
            {
                this.lstSimaticVariable = new List<SimaticVariable>();
            }
        }

        /// <summary>
        /// Must be called before SimaticDlg_Load or any check change, because logging and every CPU
        /// view refresh go through ParentTab.
        /// </summary>
        public void SetParent(SimaticTabPage parent)
        {
            this.ParentTab = parent;
        }

        #endregion

        #region Event Handling
        /// <summary>
        /// Handles a check change on a list row. Only top-level rows (no parent item) update their
        /// ancestors and the tree icons; a row for a struct member changes just its own CheckNode.
        /// </summary>
        private void listView_OnCheckStateChanged(ListViewEx listViewEx, ListViewEx.CheckStateChangedEventArgs e)
        {
            if (e.Item != null && e.Item.Tag != null)
            {
                ((CheckNode)e.Item.Tag).State = e.Item.StateImageIndex;
                // Flags unsaved changes on the shared configuration so they can be saved later.
                TcDll.Application.Instance.Configuration.IsModified = true;

                if (e.Item.Parent == null)
                {
                    // Recomputes block, folder and module states from their children before the
                    // CPU view and the tree icons read them.
                    UpdateParentNodes((Node)e.Item.Tag, e.Item.StateImageIndex);
                    UpdateCpuView(this.Project, this.NodeManager.Nodes.Lookup(this.Project.UniqueId));
                    UpdateTreeView();
                }
            }
        }

        /// <summary>
        /// Loads saved check states first, so that the lookups below reuse stored nodes and their
        /// states instead of creating new ones.
        /// </summary>
        public void SimaticDlg_Load()
        {
            this.NodeManager.Load(Settings);

            // Open project
            ProjectFile = TcDll.Application.Instance.Configuration.SourcePath;
            // A null project gets logged as an error with the path, and the method returns with
            // the tree left empty.
            Project = S7Classic.Project.OpenProject(ProjectFile);
            if (this.Project == null) { ParentTab.Log("S7Log_ProjectNotOpened", ": " + ProjectFile, (int)TcDll.Interfaces.MessageStateEnum.Error); return; }

            // Saved nodes that do not belong to this project's UniqueId are all dropped, so states
            // from another project cannot carry over.
            if (this.NodeManager.Nodes.Lookup(this.Project.UniqueId) == null)
            {
                this.NodeManager.Nodes.Clear();
            }

            // Gets the stored node for the project id, with a fresh ProjectNode supplied for the
            // case where none exists yet.
            ProjectNode projectNode = this.NodeManager.Nodes.Lookup<ProjectNode>(this.Project.UniqueId, new ProjectNode());

            // Overview page
            if (this.Project != null)
            {
                UpdateCpuView(this.Project, projectNode);

                // Structure page
                foreach (S7Classic.IStation station in this.Project.Stations)
                {
                    StationNode stationNode = projectNode.Nodes.Lookup<StationNode>(station.UniqueId, new StationNode());

                    foreach (S7Classic.IModule module in station.Modules)
                    {
                        // Only CPU modules get a root entry; all other modules of a station are
                        // skipped.
                        if (module.IsCpu == false)
                        {
                            continue;
                        }

                        ModuleNode moduleNode = stationNode.Nodes.Lookup<ModuleNode>(module.UniqueId, new ModuleNode());
                        TreeNode node = new TreeNode();

                        this.treeView.Nodes.Add(node);
                        // The label joins station and module, for example "Station1 [CPU 315]".
                        node.Text = string.Format("{0} [{1}]", station.Name, module.Name);
                        // Same lookup by the module's UniqueId as above, so the tag is the stored
                        // module node with its saved state.
                        node.Tag = stationNode.Nodes.Lookup<ModuleNode>(module.UniqueId, new ModuleNode());
                        node.StateImageIndex = ((CheckNode)node.Tag).State;
                        node.ImageIndex = 0;
                        node.SelectedImageIndex = 0;
                        ((CheckNode)node.Tag).Tag = module;
                        // A placeholder child makes the node expandable; treeView_BeforeExpand
                        // looks for exactly this text and swaps it for the real children.
                        node.Nodes.Add("Loading...");
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the opened project. Setting Project to null afterwards means a second call does
        /// nothing.
        /// </summary>
        private void SimaticDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.Project != null)
            {
                ((System.IDisposable)this.Project).Dispose(); this.Project = null;
            }
        }

        /// <summary>
        /// Handles a check change in the tree: stores the state, marks the configuration modified
        /// and refreshes the CPU view on every change.
        /// </summary>
        private void treeView_OnCheckStateChanged(TreeViewEx treeViewEx, TreeViewEx.CheckStateEventArgs e)
        {
            if (e.Node != null && e.Node.Tag != null)
            {
                ((CheckNode)e.Node.Tag).State = e.Node.StateImageIndex;
                TcDll.Application.Instance.Configuration.IsModified = true;

                UpdateCpuView(this.Project, this.NodeManager.Nodes.Lookup(this.Project.UniqueId));

                // Only blocks and symbol tables pass their state down to their variable or symbol
                // nodes, and only when it is fully checked or unchecked; a partial state is never
                // pushed down.
                if (((CheckNode)e.Node.Tag).Tag is S7Classic.IBlock || ((CheckNode)e.Node.Tag).Tag is S7Classic.ISymbolTable)
                {
                    if (e.Node.StateImageIndex == (int)CheckNode.CheckState.UNCHECKED || e.Node.StateImageIndex == (int)CheckNode.CheckState.CHECKED)
                    {
                        UpdateChildNodes((CheckNode)e.Node.Tag, e.Node.StateImageIndex);

                        // The list rows only need new icons when the changed node is the one whose
                        // contents the list is showing.
                        if (this.treeView.SelectedNode == e.Node)
                        {
                            UpdateListView();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth first, sets every descendant to the given state; only child nodes that already
        /// exist in the node tree are reached.
        /// </summary>
        private void UpdateChildNodes(CheckNode checkNode, int state)
        {
            foreach (CheckNode node in checkNode.Nodes)
            {
                node.State = state;
                UpdateChildNodes(node, state);
            }
        }

        /// <summary>
        /// Passes the work to the parent tab, which owns the CPU overview.
        /// </summary>
        private void UpdateCpuView(S7Classic.IProject project, Node projectNode)
        {
            ParentTab.UpdateCpuView(project, projectNode);
        }

        /// <summary>
        /// Re-reads each row's CheckNode state into its state icon without rebuilding the rows;
        /// BeginUpdate and EndUpdate hold back repainting until all rows are done.
        /// </summary>
        private void UpdateListView()
        {
            this.listView.BeginUpdate();

            foreach (ListViewItemEx item in this.listView.Items)
            {
                item.StateImageIndex = ((CheckNode)item.Tag).State;
            }

            this.listView.EndUpdate();
        }

        /// <summary>
        /// Builds tree children on first expansion. A module gets its program folder, which stays
        /// expandable, and its symbol table; a program folder gets its DBs and then its SDBs.
        /// </summary>
        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Only a node whose single child is the placeholder is filled in, so expanding a
                // node again does not add its children twice.
                if (e.Node != null && e.Node.Tag != null && e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text.Equals("Loading..."))
                {
                    e.Node.Nodes.RemoveAt(0);

                    if (((Node)e.Node.Tag).Tag is S7Classic.IModule)
                    {
                        S7Classic.IModule module = ((Node)e.Node.Tag).Tag as S7Classic.IModule;
                        try
                        {
                            // A module without an offline program or program folder gets no
                            // children at all, including no symbol table.
                            if (module.OfflineProgram != null && module.OfflineProgram.ProgramFolder != null)
                            {
                                try
                                {
                                    if (module.OfflineProgram.ProgramFolder != null)
                                    {
                                        // Child nodes are looked up under the module's node by the
                                        // folder's UniqueId, so saved states come back.
                                        ProgramFolderNode programFolderNode = ((Node)e.Node.Tag).Nodes.Lookup<ProgramFolderNode>(module.OfflineProgram.ProgramFolder.UniqueId, new ProgramFolderNode());
                                        TreeNode node = new TreeNode();

                                        e.Node.Nodes.Add(node);
                                        node.Text = module.OfflineProgram.ProgramFolder.Name;
                                        node.Tag = programFolderNode;
                                        node.StateImageIndex = ((CheckNode)node.Tag).State;
                                        node.ImageIndex = 1;
                                        node.SelectedImageIndex = 1;
                                        ((ProgramFolderNode)node.Tag).Tag = module.OfflineProgram.ProgramFolder;
                                        // The folder gets its own placeholder so its blocks are
                                        // read only when it is expanded.
                                        node.Nodes.Add("Loading...");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any failure while reading the folder leaves this block as a
                                    // new exception, which reaches the handler below that marks
                                    // the module as not available.
                                    throw new Exception();
                                }

                                try
                                {
                                    if (module.OfflineProgram.SymbolTable != null)
                                    {
                                        // The symbol table node is a leaf; selecting it fills the
                                        // list with symbols.
                                        SymbolTableNode symbolTableNode = ((Node)e.Node.Tag).Nodes.Lookup<SymbolTableNode>(module.OfflineProgram.SymbolTable.UniqueId, new SymbolTableNode());
                                        TreeNode node = new TreeNode();

                                        e.Node.Nodes.Add(node);
                                        node.Text = module.OfflineProgram.SymbolTable.Name;
                                        node.Tag = symbolTableNode;
                                        node.StateImageIndex = ((CheckNode)node.Tag).State;
                                        node.ImageIndex = 2;
                                        node.SelectedImageIndex = 2;
                                        ((SymbolTableNode)node.Tag).Tag = module.OfflineProgram.SymbolTable;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // On any failure the partly added children are removed and the node
                            // shows the error icon (index 4) and the NOT_AVAILABLE state;
                            // treeView_AfterSelect skips nodes in that state.
                            e.Node.Nodes.Clear();
                            e.Node.ImageIndex = 4;
                            e.Node.SelectedImageIndex = 4;
                            ((CheckNode)e.Node.Tag).State = (int)CheckNode.CheckState.NOT_AVAILABLE;
                            e.Node.StateImageIndex = (int)CheckNode.CheckState.NOT_AVAILABLE;
                        }
                    }

                    // Both DBs and SDBs use the data block icon (index 3) and are leaves, bound to
                    // the block objects they display.
                    if (((Node)e.Node.Tag).Tag is S7Classic.IOfflineProgramFolder)
                    {
                        try
                        {
                            S7Classic.IOfflineProgramFolder folder = ((CheckNode)e.Node.Tag).Tag as S7Classic.IOfflineProgramFolder;

                            try
                            {
                                foreach (S7Classic.IBlockDB iDB in folder.DBs)
                                {
                                    BlockDBNode dbNode = ((CheckNode)e.Node.Tag).Nodes.Lookup<BlockDBNode>(iDB.UniqueId, new BlockDBNode());
                                    TreeNode node = new TreeNode();

                                    e.Node.Nodes.Add(node);
                                    // Adds the block's symbol in parentheses when it has one, e.g.
                                    // "DB10 (Motor)", otherwise just "DB10".
                                    node.Text = iDB.Name + (string.IsNullOrEmpty(iDB.Symbol) ? string.Empty : string.Format(" ({0})", iDB.Symbol));
                                    node.Tag = dbNode;
                                    node.StateImageIndex = ((CheckNode)node.Tag).State;
                                    node.ImageIndex = 3;
                                    node.SelectedImageIndex = 3;
                                    ((CheckNode)node.Tag).Tag = iDB;
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new Exception();
                            }

                            try
                            {
                                foreach (S7Classic.IBlockSDB iSDB in folder.SDBs)
                                {
                                    BlockSDBNode sdbNode = ((CheckNode)e.Node.Tag).Nodes.Lookup<BlockSDBNode>(iSDB.UniqueId, new BlockSDBNode());
                                    TreeNode node = new TreeNode();

                                    e.Node.Nodes.Add(node);
                                    node.Text = iSDB.Name + (string.IsNullOrEmpty(iSDB.Symbol) ? string.Empty : string.Format(" ({0})", iSDB.Symbol));
                                    node.Tag = sdbNode;
                                    node.StateImageIndex = ((CheckNode)node.Tag).State;
                                    node.ImageIndex = 3;
                                    node.SelectedImageIndex = 3;
                                    ((CheckNode)node.Tag).Tag = iSDB;
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new Exception();
                            }
                        }
                        catch (Exception ex)
                        {
                            e.Node.Nodes.Clear();
                            e.Node.ImageIndex = 4;
                            e.Node.SelectedImageIndex = 4;
                            ((CheckNode)e.Node.Tag).State = (int)CheckNode.CheckState.NOT_AVAILABLE;
                            e.Node.StateImageIndex = (int)CheckNode.CheckState.NOT_AVAILABLE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // The cursor goes back to normal even when an exception was caught above.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Clears the list, which removes its columns too, then adds the column set that fits the
        /// selected item and fills the rows. Other node kinds leave the list empty.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            bool IsNewVariables = false;
            this.Cursor = Cursors.WaitCursor;

            listView.BeginUpdate();
            listView.Clear();

            if (e.Node != null && e.Node.Tag != null)
            {
                if (((Node)e.Node.Tag).Tag is S7Classic.IBlock)
                {
                    try
                    {
                        if (((CheckNode)e.Node.Tag).State != (int)CheckNode.CheckState.NOT_AVAILABLE)
                        {
                            listView.Columns.AddRange(this.ColumnsVariables);
                            // Records that a block was loaded; it is passed on so that, for a tag
                            // that is both a block and a symbol table, SaveAndLoadSymbols keeps
                            // the block as the current item.
                            IsNewVariables = true;
                            SaveAndLoadVariables((S7Classic.IBlock)((Node)e.Node.Tag).Tag, (CheckNode)e.Node.Tag);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading the block's variables marks the node as not
                        // available, the same way a failed expansion does.
                        e.Node.Nodes.Clear();
                        e.Node.ImageIndex = 4;
                        e.Node.SelectedImageIndex = 4;
                        ((CheckNode)e.Node.Tag).State = (int)CheckNode.CheckState.NOT_AVAILABLE;
                        e.Node.StateImageIndex = (int)CheckNode.CheckState.NOT_AVAILABLE;
                    }
                }

                if (((Node)e.Node.Tag).Tag is S7Classic.ISymbolTable)
                {
                    try
                    {
                        if (((CheckNode)e.Node.Tag).State != (int)CheckNode.CheckState.NOT_AVAILABLE)
                        {
                            listView.Columns.AddRange(this.ColumnsSymbols);
                            SaveAndLoadSymbols((S7Classic.ISymbolTable)((Node)e.Node.Tag).Tag, (CheckNode)e.Node.Tag, IsNewVariables);
                        }
                    }
                    catch (Exception ex)
                    {
                        e.Node.Nodes.Clear();
                        e.Node.ImageIndex = 4;
                        e.Node.SelectedImageIndex = 4;
                        ((CheckNode)e.Node.Tag).State = (int)CheckNode.CheckState.NOT_AVAILABLE;
                        e.Node.StateImageIndex = (int)CheckNode.CheckState.NOT_AVAILABLE;
                    }
                }
            }

            // Remembered so that SetCurrentTreeNode can select the same item again after the tree
            // is rebuilt; the match is made by text.
            this.treeNodeSelected = e.Node;

            listView.EndUpdate();

            this.Cursor = Cursors.Default;
        }
        #endregion

        #region Loading

        /// <summary>
        /// Copies the block's variables, members included, into SimaticVariable objects and shows
        /// them as top-level rows. A block whose Variables is null shows nothing.
        /// </summary>
        private void LoadVariables(S7Classic.IBlock block, CheckNode checkNode)
        {
            S7Classic.IVariable[] variables = block.Variables;

            if (variables != null)
            {
                List<SimaticVariable> lstVariables = new List<SimaticVariable>();

                foreach (S7Classic.IVariable v in variables)
                {
                    AddVariableToSimaticList(v, lstVariables);
                }

                LoadVariables(lstVariables, checkNode, null);
            }
        }

        /// <summary>
        /// Makes a flat copy of each variable's fields; UniqueId and SubVariable are not copied.
        /// Returns null for null input.
        /// </summary>
        private List<SimaticVariable> BoxToSimaticVariable(S7Classic.IVariable[] variables)
        {
            List<SimaticVariable> simaticVariables = null;

            if (variables != null)
            {
                simaticVariables = new List<SimaticVariable>();

                foreach (S7Classic.IVariable v in variables)
                {
                    SimaticVariable sVar = new SimaticVariable();
                    sVar.Name = v.Name;
                    sVar.FullName = v.FullName;
                    sVar.Comment = v.Comment;
                    sVar.Address = v.Address;
                    sVar.DataType = v.DataType;
                    sVar.InitialValue = v.InitialValue;
                    sVar.Section = v.Section;

                    if (v.Variables != null)
                    {
                        BoxToSimaticVariable(v.Variables);
                    }

                    simaticVariables.Add(sVar);
                }
            }

            return simaticVariables;
        }

        /// <summary>
        /// Empties both views; the check states stored in NodeManager are kept.
        /// </summary>
        public void ClearListAndTreeViewSettings()
        {
            this.listView.Items.Clear();
            this.treeView.Nodes.Clear();
        }

        /// <summary>
        /// ExpandAll triggers BeforeExpand on every node, so the whole tree is loaded before the
        /// search. Only the first root and its descendants are searched.
        /// </summary>
        public void SetCurrentTreeNode()
        {
            treeView.ExpandAll();

            TraverseTreeNodes(treeView.Nodes[0]);
        }

        /// <summary>
        /// Returns true once a node is selected, so the search stops at the first match.
        /// </summary>
        private bool TraverseTreeNodes(TreeNode treeNode)
        {
            // Any exception, including one from treeNodeSelected being null, ends this branch with
            // false.
            try
            {
                // Matches by label, so the first node in depth-first order with the same text is
                // selected.
                if (treeNode.Text == this.treeNodeSelected.Text)
                {
                    treeView.SelectedNode = treeNode;
                    treeView.Focus();
                    return true;
                }

                foreach (TreeNode n in treeNode.Nodes)
                {
                    if (this.TraverseTreeNodes(n))
                        return true;
                }
            }
            catch (Exception ex)
            { }
            return false;
        }

        /// <summary>
        /// Selects the rows again by the indexes stored in selectedNodeIndexes. An index past the
        /// current rows is written to the console and skipped.
        /// </summary>
        public void SetCurrentListViewNodes()
        {
            if (this.listView.Items != null)
            {
                for (int index = 0; index < this.selectedNodeIndexes.Count; index++)
                {

                    try
                    {
                        this.listView.Items[this.selectedNodeIndexes[index]].Selected = true;
                    }
                    catch (ArgumentOutOfRangeException aoore)
                    {
                        Console.WriteLine("Exception out of range: " + aoore.ToString());
                    }
                }
            }

            this.listView.Focus();
        }

        /// <summary>
        /// Keeps selectedNodeIndexes a list of the selected row indexes with no duplicates.
        /// </summary>
        private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
            {
                if (!this.selectedNodeIndexes.Contains(e.ItemIndex))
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
        /// Adds one row for each supported variable and then, straight after it, rows for its
        /// members, so the rows follow depth-first order. Each member's CheckNode is looked up
        /// under its parent's CheckNode, which gives the node tree the same nesting. A skipped
        /// variable takes its members with it.
        /// </summary>
        private void LoadVariables(List<SimaticVariable> variables, CheckNode checkNode, ListViewItemEx parent)
        {
            foreach (SimaticVariable variable in variables)
            {
                if (variable != null && IsSupportedVariable(variable))
                {
                    ListViewItemEx item = new ListViewItemEx();

                    // Added to the list before the member link is set, so the row lands right
                    // after its parent's earlier rows.
                    this.listView.Items.Add(item);
                    this.listView.ShowItemToolTips = true;
                    item.Parent = parent;
                    int level = 0;

                    if (parent != null)
                    {
                        parent.Items.Add(item);
                        level = parent.Level + 1;
                    }

                    // Indents by nesting level, e.g. a member two levels deep gets eight leading
                    // spaces.
                    item.Text = StructurePadding(level) + variable.Name;
                    item.ToolTipText = item.Text;
                    // Looked up by UniqueId, so a reloaded, filtered or sorted row shows the state
                    // saved for that variable.
                    item.Tag = checkNode.Nodes.Lookup<VariableNode>(variable.UniqueId, new VariableNode());
                    item.StateImageIndex = ((CheckNode)item.Tag).State;
                    item.ImageIndex = 0;
                    ((CheckNode)item.Tag).Tag = variable;

                    // The subitem order has to match ColumnsVariables: Section, Datatype, Address,
                    // Initial, Comment.
                    item.SubItems.Add(variable.Section.ToString());
                    item.SubItems.Add(variable.DataType.ToString());
                    item.SubItems.Add(variable.Address);
                    item.SubItems.Add(variable.InitialValue);
                    item.SubItems.Add(variable.Comment);

                    List<SimaticVariable> subVariables = variable.SubVariable;

                    if(subVariables != null)
                    {
                        LoadVariables(subVariables, ((CheckNode)item.Tag), item);
                    }
                }
            }
        }

        /// <summary>
        /// Any variable that is not an array is accepted. An array is rejected when its element
        /// type is one of the listed types, or when it has more than one dimension; e.g. a
        /// two-dimensional array of Int fails the dimension check.
        /// </summary>
        internal static bool IsSupportedVariable(SimaticVariable variable)
        {
            if (variable.DataType.IsArray)
            {
                if (variable.DataType.Id == DATATYPE.Struct ||
                    variable.DataType.Id == DATATYPE.PNTARGET ||
                    variable.DataType.Id == DATATYPE.Drive ||
                    variable.DataType.Id == DATATYPE.Func ||
                    variable.DataType.Id == DATATYPE.FB ||
                    variable.DataType.Id == DATATYPE.TON ||
                    variable.DataType.Id == DATATYPE.TP ||
                    variable.DataType.Id == DATATYPE.TONR ||
                    variable.DataType.Id == DATATYPE.MyDriveScopeType ||
                    variable.DataType.Id == DATATYPE.DriveScopeType ||
                    variable.DataType.Id == DATATYPE.DriveControl)
                { return false; }
            
                if (variable.DataType.Dimensions.Length != 1) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Four spaces per level: level 0 gives an empty string, level 3 gives twelve spaces.
        /// </summary>
        private string StructurePadding(int level)
        {
            string padding = string.Empty;

            for (int index = 0; index < level; index++)
            {
                padding += "    ";
            }

            return padding;
        }

        /// <summary>
        /// Fills the list with one flat row per supported symbol, bound to a SymbolNode under
        /// checkNode; the subitems match ColumnsSymbols.
        /// </summary>
        private void LoadSymbols(List<SimaticSymbol> symbolTable, CheckNode checkNode)
        {
            foreach (SimaticSymbol symbol in symbolTable)        
            {
                if (IsSymbolSupported(symbol))
                {
                    ListViewItemEx item = new ListViewItemEx();

                    this.listView.Items.Add(item);

                    item.Text = symbol.Name;
                    item.ToolTipText = item.Text;
                    item.Tag = checkNode.Nodes.Lookup<SymbolNode>(symbol.UniqueId, new SymbolNode());
                    item.StateImageIndex = ((CheckNode)item.Tag).State;
                    item.ImageIndex = 0;
                    ((CheckNode)item.Tag).Tag = symbol;

                    // Runs of blanks in the type and address are shortened to one.
                    item.SubItems.Add(StripBlanks(symbol.DataType.ToString()));
                    item.SubItems.Add(StripBlanks(symbol.Address));
                    item.SubItems.Add(symbol.Comment);
                }
            }
        }

        /// <summary>
        /// Rejects the listed types and accepts every other type; DriveScopeType and Timer are
        /// listed but take the same path as the default. ORModule is rejected only here, and
        /// DriveScopeType is accepted here while an array of it is rejected in IsSupportedVariable.
        /// </summary>
        internal static bool IsSymbolSupported(SimaticSymbol symbol)
        {
            switch (symbol.DataType.Id)
            {
                case DATATYPE.PNTARGET:
                case DATATYPE.Drive:
                case DATATYPE.Func:
                case DATATYPE.FB:
                case DATATYPE.TON:
                case DATATYPE.TP:
                case DATATYPE.TONR:
                case DATATYPE.DriveControl:
                case DATATYPE.ORModule:
                    return false;

                case DATATYPE.DriveScopeType:
                case DATATYPE.Timer:
                default:
                    return true;
            }
        }

        /// <summary>
        /// Shortens each run of spaces to one. LastChar starts as a non-blank, so a leading space
        /// survives: "  A" gives " A", and "I   0.0" gives "I 0.0".
        /// </summary>
        private string StripBlanks(string Input)
        {
            string Output = string.Empty;
            char LastChar = '*';

            for (int Index = 0; Index < Input.Length; Index++)
            {
                if (Input[Index] != ' ' || LastChar != ' ')
                {
                    Output += Input[Index];
                    LastChar = Input[Index];
                }
            }

            return Output;
        }

        /// <summary>
        /// Moves to the parent node. If every child of that parent has the new state, the parent
        /// takes it and the walk goes on upward. At the first child that differs, the parent and
        /// all CheckNode ancestors become PARTIAL_CHECKED and the walk stops. For example, if one
        /// variable of a block is checked and another is not, the block, folder and module all turn
        /// partial.
        /// </summary>
        private void UpdateParentNodes(Node node, int state)
        {
            node = node.Parent;

            if (node != null && node is CheckNode)
            {
                foreach (Node childNode in node.Nodes)
                {
                    // Every child is cast to CheckNode, so the children here must all be
                    // CheckNodes.
                    if (((CheckNode)childNode).State != state)
                    {
                        ((CheckNode)node).State = (int)CheckNode.CheckState.PARTIAL_CHECKED;
                        node = node.Parent;

                        while ((node != null) && (node is CheckNode))
                        {
                            ((CheckNode)node).State = (int)CheckNode.CheckState.PARTIAL_CHECKED; node = node.Parent;
                        }

                        return;
                    }
                }

                ((CheckNode)node).State = state; UpdateParentNodes(node, state);
            }
        }

        /// <summary>
        /// Copies the stored states into the state icons of every tree node that already exists.
        /// </summary>
        private void UpdateTreeView()
        {
            this.treeView.BeginUpdate();

            foreach (TreeNode treeNode in this.treeView.Nodes)
            {
                UpdateTreeNode(treeNode);
            }

            this.treeView.EndUpdate();
        }

        /// <summary>
        /// A node without a tag, such as a "Loading..." placeholder, is skipped along with any
        /// children.
        /// </summary>
        private void UpdateTreeNode(TreeNode treeNode)
        {
            if (treeNode.Tag != null)
            {
                treeNode.StateImageIndex = ((CheckNode)treeNode.Tag).State;

                foreach (TreeNode n in treeNode.Nodes)
                {
                    UpdateTreeNode(n);
                }
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves only once Settings is assigned; the toolbar handler below saves without this
        /// check.
        /// </summary>
        public void Save()
        {
            if (this.Settings != null)
            {
                this.NodeManager.Save(this.Settings);
            }
        }
        #endregion

        private void saveToolButton_Click(object sender, EventArgs e)
        {
            this.NodeManager.Save(this.Settings);
        }

        /// <summary>
        /// Clicking a partially checked item in the overview moves it to unchecked rather than
        /// checked.
        /// </summary>
        private void overviewListView_OnCheckStateChanging(ListViewEx listViewEx, ListViewEx.CheckStateChangingEventArgs e)
        {
            if (e.OldState == (int)CheckNode.CheckState.PARTIAL_CHECKED && e.NewState == (int)CheckNode.CheckState.CHECKED)
            {
                e.NewState = (int)CheckNode.CheckState.UNCHECKED;
            }
        }

        /// <summary>
        /// Binds a VariableNode to each of the block's variables, members included, without
        /// touching the list, so the node tree mirrors the block even when its rows have not been
        /// shown.
        /// </summary>
        private void EnsureLoaded(S7Classic.IBlock block, CheckNode checkNode)
        {
            EnsureLoaded(block.Variables, checkNode);
        }

        private void EnsureLoaded(S7Classic.IVariable[] variables, CheckNode checkNode)
        {
            foreach (S7Classic.IVariable variable in variables)
            {
                VariableNode variableNode = checkNode.Nodes.Lookup<VariableNode>(variable.UniqueId, new VariableNode());

                variableNode.Tag = variable;

                S7Classic.IVariable[] childVariables = variable.Variables;

                if (childVariables != null)
                {
                    EnsureLoaded(childVariables, variableNode);
                }
            }
        }

        /// <summary>
        /// Binds a SymbolNode to every symbol in the table by UniqueId, without touching the list.
        /// </summary>
        private void EnsureLoaded(S7Classic.ISymbolTable symbolTable, CheckNode checkNode)
        {
            foreach (S7Classic.ISymbol symbol in symbolTable.Symbols)
            {
                SymbolNode symbolNode = checkNode.Nodes.Lookup<SymbolNode>(symbol.UniqueId, new SymbolNode());

                symbolNode.Tag = symbol;
            }
        }

        /// <summary>
        /// The context menu opens only when at least two rows are selected.
        /// </summary>
        private void contMenLB_Opening(object sender, CancelEventArgs e)
        {
            if (this.listView.SelectedItems.Count < 2)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs the check handler once for each selected row with whatever state the row already
        /// has.
        /// </summary>
        private void tsmiSelectAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItemEx item in this.listView.SelectedItems)
            {
                listView_OnCheckStateChanged(listView, new ListViewEx.CheckStateChangedEventArgs(item));
            }
        }

        private void tsmiUnselectAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItemEx item in this.listView.SelectedItems)
            {
                item.Checked = false;
                listView_OnCheckStateChanged(listView, new ListViewEx.CheckStateChangedEventArgs(item));
            }
        }

        /// <summary>
        /// Keeps every column at least 100 pixels wide; dragging one down to 40 snaps it back to
        /// 100.
        /// </summary>
        private void listView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (this.listView.Columns[e.ColumnIndex].Width < 100)
            {
                this.listView.Columns[e.ColumnIndex].Width = 100;
            }
        }

        /// <summary>
        /// Checks every selected row and runs the check handler for each, so each top-level row
        /// updates its ancestors and repaints the tree.
        /// </summary>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                foreach (ListViewItemEx item in this.listView.SelectedItems)
                {
                    item.Checked = true;
                    item.StateImageIndex = (int)CheckNode.CheckState.CHECKED; // Mono leaves the state image as it is when Checked is set
                    listView_OnCheckStateChanged(listView, new ListViewEx.CheckStateChangedEventArgs(item));
                }
            }
        }

        private void unSelectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                foreach (ListViewItemEx item in this.listView.SelectedItems)
                {
                    item.Checked = false;
                    item.StateImageIndex = (int)CheckNode.CheckState.UNCHECKED; // Mono leaves the state image as it is when Checked is set
                    listView_OnCheckStateChanged(listView, new ListViewEx.CheckStateChangedEventArgs(item));
                }
            }
        }

        /// <summary>
        /// Clear also drops the columns; SortSymbols adds the matching set back when it has rows to
        /// show.
        /// </summary>
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            this.listView.Clear();
            SortSymbols(e.Column);
        }

        /// <summary>
        /// Remembers the block and its node, which filtering, resetting and sorting use, and clears
        /// the symbol table so they work on the block only. Black text marks the unfiltered view;
        /// FilterTags uses blue.
        /// </summary>
        private void SaveAndLoadVariables(S7Classic.IBlock block, CheckNode checkNode)
        {
            this.currIBlock = block;
            this.checkNodeSelected = checkNode;
            this.listView.ForeColor = System.Drawing.Color.Black;
            this.currSymbolTable = null;

            this.lstFilterSymbols.Clear();
            this.lstFilterVariable.Clear();

            LoadVariables(block, checkNode);
        }

        /// <summary>
        /// Remembers the symbol table and its node; the current block is cleared unless a block was
        /// just loaded for the same selection. The converted symbols are kept in lstFilterSymbols.
        /// </summary>
        private void SaveAndLoadSymbols(S7Classic.ISymbolTable symbolTable, CheckNode checkNode, bool IsNewVariables)
        {
            this.currSymbolTable = symbolTable;
            this.checkNodeSelected = checkNode;
            this.listView.ForeColor = System.Drawing.Color.Black;

            if (!IsNewVariables)
            {
                this.currIBlock = null;
            }

            this.lstFilterSymbols.Clear();
            this.lstFilterVariable.Clear();

            foreach (S7Classic.ISymbol symbol in symbolTable.Symbols)
            {
                AddSymbolToSimaticList(symbol, this.lstFilterSymbols);
            }

            LoadSymbols(this.lstFilterSymbols, this.checkNodeSelected);
        }

        /// <summary>
        /// Copies the symbol's fields, UniqueId included, so that list rows find the stored
        /// SymbolNode for the symbol.
        /// </summary>
        private void AddSymbolToSimaticList(ISymbol iSymbol, List<SimaticSymbol> lstSimatic)
        {
            SimaticSymbol sSymbol = new SimaticSymbol();
            sSymbol.UniqueId = iSymbol.UniqueId;
            sSymbol.Name = iSymbol.Name;
            sSymbol.Comment = iSymbol.Comment;
            sSymbol.Address = iSymbol.Address;
            sSymbol.DataType = iSymbol.DataType;

            lstSimatic.Add(sSymbol);
        }

        /// <summary>
        /// Copies the variable and, recursively, all its members. SubVariable is created only when
        /// the source has members; otherwise it stays unset, which LoadVariables checks for.
        /// </summary>
        private void AddVariableToSimaticList(IVariable iVar, List<SimaticVariable> lstSimatic)
        {
            SimaticVariable sVar = new SimaticVariable();
            sVar.UniqueId = iVar.UniqueId;
            sVar.Name = iVar.Name;
            sVar.FullName = iVar.FullName;
            sVar.Comment = iVar.Comment;
            sVar.Address = iVar.Address;
            sVar.DataType = iVar.DataType;
            sVar.InitialValue = iVar.InitialValue;
            sVar.Section = iVar.Section;

            if (iVar.Variables != null)
            {
                sVar.SubVariable = new List<SimaticVariable>();

                foreach (IVariable childVar in iVar.Variables)
                {
                    AddVariableToSimaticList(childVar, sVar.SubVariable);
                }
            }

            lstSimatic.Add(sVar);
        }

        /// <summary>
        /// Rebuilds the list in blue with only the rows whose names contain the filter text.
        /// Variables are matched without regard to case, and only on top-level names, and a match
        /// brings all its members along. Symbols are matched case-sensitively, so "mot" finds a
        /// variable "Motor_1" but not a symbol of that name. An empty filter matches everything.
        /// </summary>
        public void FilterTags(string filterSymbol)
        {
            this.Cursor = Cursors.WaitCursor;

            this.listView.BeginUpdate();
            this.listView.Clear();
            this.listView.ForeColor = System.Drawing.Color.Blue;

            this.lstSimaticSymbol.Clear();
            this.lstSimaticVariable.Clear();
            this.lstFilterVariable.Clear();
            this.lstFilterSymbols.Clear();
            
            if (this.currIBlock != null)
            {
                this.listView.Columns.AddRange(this.ColumnsVariables);

                if (this.currIBlock.Variables != null)
                {
                    foreach (S7Classic.IVariable variable in this.currIBlock.Variables)
                    {
                        if (variable.Name.ToUpper().Contains(filterSymbol.ToUpper()))
                        {
                            AddVariableToSimaticList(variable, this.lstFilterVariable);
                        }
                    }

                    // With no matches, only the column headers are left in the list.
                    if (this.lstFilterVariable.Count > 0)
                    {
                        LoadVariables(this.lstFilterVariable, checkNodeSelected, null);
                    }
                }
            }

            // When both a block and a table are current, both column sets and both sets of rows
            // are added.
            if (this.currSymbolTable != null)
            {
                this.lstFilterSymbols.Clear();
                this.listView.Columns.AddRange(this.ColumnsSymbols);

                foreach (S7Classic.ISymbol symbol in this.currSymbolTable.Symbols)
                {
                    if (symbol.Name.Contains(filterSymbol))
                    {
                        AddSymbolToSimaticList(symbol, this.lstFilterSymbols);
                    }
                }
                
                
                if (this.lstFilterSymbols.Count > 0)
                {
                    foreach (SimaticSymbol symbol in this.lstFilterSymbols)
                    {
                        if (IsSymbolSupported(symbol))
                        {
                            ListViewItemEx item = new ListViewItemEx();

                            this.listView.Items.Add(item);

                            item.Text = symbol.Name;
                            // Rows are bound by UniqueId under the selected node, the same as in
                            // LoadSymbols, so check states match the unfiltered view.
                            item.Tag = checkNodeSelected.Nodes.Lookup<SymbolNode>(symbol.UniqueId, new SymbolNode());
                            item.StateImageIndex = ((CheckNode)item.Tag).State;
                            item.ImageIndex = 0;
                            ((CheckNode)item.Tag).Tag = symbol;

                            item.SubItems.Add(StripBlanks(symbol.DataType.ToString()));
                            item.SubItems.Add(StripBlanks(symbol.Address));
                            item.SubItems.Add(symbol.Comment);
                        }
                    }
                }
            }

            this.listView.EndUpdate();

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Restores the full, unfiltered contents of the current block or table in black.
        /// </summary>
        public void ResetFilterTags()
        {
            this.lstFilterSymbols.Clear();
            this.lstFilterVariable.Clear();

            this.Cursor = Cursors.WaitCursor;

            this.listView.BeginUpdate();

            this.listView.Clear();
            this.listView.ForeColor = System.Drawing.Color.Black;

            if (this.currIBlock != null)
            {
                this.listView.Columns.AddRange(this.ColumnsVariables);
                LoadVariables(this.currIBlock, checkNodeSelected);
            }

            if (this.currSymbolTable != null)
            {
                this.listView.Columns.AddRange(this.ColumnsSymbols);
                LoadSymbols(this.currSymbolTable, checkNodeSelected);
            }

            this.listView.EndUpdate();

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Converts every symbol in the table and fills the list; a null table leaves the list
        /// empty.
        /// </summary>
        private void LoadSymbols(ISymbolTable symbolTable, CheckNode checkNode)
        {
            if (symbolTable != null)
            {
                List<SimaticSymbol> lstSimaticSymbol = new List<SimaticSymbol>();

                foreach (S7Classic.ISymbol symbol in symbolTable.Symbols)
                {
                    AddSymbolToSimaticList(symbol, lstSimaticSymbol);
                }

                LoadSymbols(lstSimaticSymbol, checkNode);
            }
        }

        /// <summary>
        /// Re-reads the current block's variables, or else the current table's symbols, sorts them
        /// by the clicked column and rebuilds the list. A current block takes precedence over the
        /// table. Any exception appears in a message box.
        /// </summary>
        public void SortSymbols(int nSelectedColumn)
        {
            try
            {
                if (this.currIBlock != null)
                {
                    // Hands the clicked column index to SimaticVariable before the list is sorted.
                    SimaticVariable.SetSelectedColumn(nSelectedColumn);

                    if (currIBlock.Variables != null)
                    {
                        this.lstSimaticVariable.Clear();

                        foreach (S7Classic.IVariable variable in this.currIBlock.Variables)
                        {
                            AddVariableToSimaticList(variable, this.lstSimaticVariable);
                        }

                        // Columns are added back only when there are rows, so an empty block
                        // leaves the list without headers.
                        if (this.lstSimaticVariable.Count > 0)
                        {
                            // List.Sort uses the elements' default comparison; a type that cannot
                            // compare them makes Sort throw, and the handler below shows the
                            // message.
                            this.lstSimaticVariable.Sort();
                            this.listView.Columns.AddRange(this.ColumnsVariables);
                            LoadVariables(this.lstSimaticVariable, checkNodeSelected, null);
                        }
                    }
                }
                else
                {
                    // Runs even when no symbol table is current, in which case the list stays
                    // empty.
                    SimaticSymbol.SetSelectedColumn(nSelectedColumn);

                    if (this.currSymbolTable != null)
                    {
                        this.lstSimaticSymbol.Clear();

                        foreach (S7Classic.ISymbol symbol in this.currSymbolTable.Symbols)
                        {
                            AddSymbolToSimaticList(symbol, this.lstSimaticSymbol);
                        }

                        if (this.lstSimaticSymbol.Count > 0)
                        {
                            this.lstSimaticSymbol.Sort();
                            this.listView.Columns.AddRange(this.ColumnsSymbols);
                            LoadSymbols(this.lstSimaticSymbol, checkNodeSelected);
                        }
                    }
                }
                // The header always shows an ascending arrow; it is set after the columns are added back.
                listView.SetSortIcon(nSelectedColumn, SortOrder.Ascending);
            }
            catch (System.ArgumentException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        #region Fields - S7Classic Project

        /// <summary>
        /// Set by SimaticDlg_Load from the configuration's source path.
        /// </summary>
        public string ProjectFile { get; set; }

        /// <summary>
        /// Must be set before SimaticDlg_Load; NodeManager loads check states from it and saves
        /// them back to it.
        /// </summary>
        public SimaticSettings Settings { get; set; }

        public SimaticTabPage ParentTab { get; set; }

        System.Windows.Forms.ColumnHeader[] ColumnsVariables { get; set; }

        System.Windows.Forms.ColumnHeader[] ColumnsSymbols { get; set; }

        System.Windows.Forms.ColumnHeader[] ColumnsOverview { get; set; }

        /// <summary>
        /// The project opened in SimaticDlg_Load, released by SimaticDlg_FormClosed.
        /// </summary>
        IProject Project { get; set; }

        #region Structure Page

        private NodeManager nodeManager;

        #endregion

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

        public string Language
        {
            get { return this.lang; }
            set { this.lang = value; }
        }

        /// <summary>
        /// The table and block whose contents the list shows; filtering, resetting and sorting
        /// rebuild the list from them.
        /// </summary>
        ISymbolTable currSymbolTable;
        IBlock currIBlock;
        /// <summary>
        /// Node under which the list's rows look up their CheckNodes.
        /// </summary>
        CheckNode checkNodeSelected;
        /// <summary>
        /// Current filter or load results, cleared each time the list is rebuilt.
        /// </summary>
        List<SimaticSymbol> lstFilterSymbols;
        List<SimaticVariable> lstFilterVariable;
        /// <summary>
        /// Last selected tree node, used by SetCurrentTreeNode.
        /// </summary>
        TreeNode treeNodeSelected;

        /// <summary>
        /// Indexes of the selected list rows, kept by listView_ItemSelectionChanged and reapplied
        /// by SetCurrentListViewNodes.
        /// </summary>
        List<int> selectedNodeIndexes;

        /// <summary>
        /// Reused buffers that SortSymbols fills and sorts.
        /// </summary>
        List<SimaticVariable> lstSimaticVariable;
        List<SimaticSymbol> lstSimaticSymbol;

        #endregion

		#region Dispose

		/// <summary>
		/// Disposes the designer-created components (context menu, tooltip) before the project is
		/// released and the base control is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			if (disposing) SimaticDlg_FormClosed(this, null); // a UserControl has no FormClosed: release the project here
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Designer support methods - Do not modify
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeView = new Extension.Windows.Forms.TreeViewEx();
            this.listView = new Extension.Windows.Forms.ListViewEx();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unSelectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tlTreeview = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView);
            this.splitContainer1.Panel1MinSize = 50;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listView);
            this.splitContainer1.Size = new System.Drawing.Size(700, 700);
            this.splitContainer1.SplitterDistance = 150;
            this.splitContainer1.TabIndex = 1;
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(150, 700);
            this.treeView.TabIndex = 2;
            this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // listView
            // 
            this.listView.ContextMenuStrip = this.contextMenuStrip1;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(546, 700);
            this.listView.TabIndex = 2;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
            this.listView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listView_ColumnWidthChanged);
            this.listView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView_ItemSelectionChanged);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllToolStripMenuItem,
            this.unSelectAllToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(185, 48);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.selectAllToolStripMenuItem.Text = "Check All Selected";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // unSelectAllToolStripMenuItem
            // 
            this.unSelectAllToolStripMenuItem.Name = "unSelectAllToolStripMenuItem";
            this.unSelectAllToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.unSelectAllToolStripMenuItem.Text = "Uncheck All Selected";
            this.unSelectAllToolStripMenuItem.Click += new System.EventHandler(this.unSelectAllToolStripMenuItem_Click);
            // 
            // tlTreeview
            // 
            this.tlTreeview.ShowAlways = true;
            // 
            // SimaticFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "SimaticFrm";
            this.Size = new System.Drawing.Size(700, 700);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion

        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainer1;
        /// <summary>
        /// Left pane: project structure with check-state icons and lazy loading.
        /// </summary>
        private TreeViewEx treeView;
        /// <summary>
        /// Right pane in detail view: rows for the selected block or table, with the check-all
        /// context menu.
        /// </summary>
        private ListViewEx listView;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripMenuItem unSelectAllToolStripMenuItem;
        private ToolTip tlTreeview;
   }
}
