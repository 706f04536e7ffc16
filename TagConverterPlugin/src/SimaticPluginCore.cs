using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Language;
using S7Classic;
using TagConverterDll;
using TagConverterDll.Interfaces;

namespace TagConverterPlugin
{
    /// <summary>
    /// The STEP 7 conversion itself: LoadData reads the selected symbols and DB variables of the
    /// project, ThreadStart writes them, one row per tag, through the writer OutFactory gives for
    /// the output extension. The progress dialog drives it in the window; the command line
    /// (SimaticConverter.TabPageCore) drives it with no progress sink and reports on the console.
    /// </summary>
    internal class SimaticPluginCore : ITCPlugin
    {
        /// <summary>
        /// One tag, read completely in LoadData so the worker needs neither the project nor the
        /// .cov (the command line deletes the .cov as soon as ThreadStart returns).
        /// </summary>
        class Tag
        {
            public string Name, Connection, DataType, Address, Comment;
        }

        IConvertionProgress m_Progress;
        GenerateFile m_Output;
        List<string> m_Schema;
        List<Tag> m_Tags = new List<Tag>();
        Thread m_Thread;
        LanguageService m_LanguageService;

        public SimaticPluginCore(IConvertionProgress progress)
        {
            m_Progress = progress;
            KeepComments = true;
        }

        public string ProjectFile { get; private set; }
        public string OutputFile { get; private set; }

        /// <summary>
        /// Language of the comment column ("Comment[en-US]"); English (US) when none is set.
        /// </summary>
        public new ILanguage Language { get; set; }
        public bool IncludeStationName { get; set; }
        public bool KeepComments { get; set; }

        /// <summary>
        /// The selection (check states) to convert; when not set, it is read from the .cov of the
        /// current configuration.
        /// </summary>
        public SimaticSettings Settings { get; set; }

        /// <summary>
        /// Number of tags the worker writes (the progress maximum).
        /// </summary>
        public int BlockInfoLength { get { return m_Tags.Count; } }

        /// <summary>
        /// Set when two tags got the same name.
        /// </summary>
        public bool HasCollision { get; private set; }

        /// <summary>
        /// Set when the output file was written; only then is the finish logged.
        /// </summary>
        public bool Converted { get; private set; }

        public override void ConvertCore(string srcfile, string outfile)
        {
            ProjectFile = srcfile;
            OutputFile = outfile;
        }

        public override ERROR_CODE LoadData()
        {
            if (string.IsNullOrEmpty(OutputFile))
                return ERROR_CODE.NULL_FILE;
            m_Output = OutFactory.GetOutFormat(Path.GetExtension(OutputFile));
            if (m_Output == null)
                return ERROR_CODE.InvalidExtension;
            m_Schema = OutFactory.SchemaData;
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(OutputFile))))
                return ERROR_CODE.InvalidDirectory;

            IProject project = string.IsNullOrEmpty(ProjectFile) ? null : S7Classic.Project.OpenProject(ProjectFile);
            if (project == null)
            {
                Report("S7Log_ProjectNotOpened", ": " + ProjectFile, (int)MessageStateEnum.Error);
                return ERROR_CODE.NULL_FILE;
            }
            try
            {
                m_Tags.Clear();
                ReadSelection(project, LoadSettings());
            }
            finally
            {
                ((IDisposable)project).Dispose();
            }
            return ERROR_CODE.Okay;
        }

        /// <summary>
        /// Starts the worker. The command line returns from Main (and deletes its .cov) right after
        /// this call, so without a progress dialog it waits here until the file is written.
        /// </summary>
        public override void ThreadStart()
        {
            m_Thread = new Thread(ThreadProc);
            m_Thread.IsBackground = false;
            m_Thread.Start();
            if (m_Progress == null)
                m_Thread.Join();
        }

        #region Selection

        SimaticSettings LoadSettings()
        {
            if (Settings != null)
                return Settings;
            SimaticSettings settings = new SimaticSettings();
            IConfiguration configuration = TagConverterDll.Application.Instance.Configuration;
            if (configuration != null && !string.IsNullOrEmpty(configuration.FileName))
                settings.Load(Path.Combine(configuration.FilePath ?? string.Empty, configuration.FileName));
            return settings;
        }

        static bool IsChecked(CheckNode node)
        {
            return node.State == (int)CheckNode.CheckState.CHECKED || node.State == (int)CheckNode.CheckState.PARTIAL_CHECKED;
        }

        /// <summary>
        /// Walks the project as SimaticFrm shows it (CPU modules, their blocks folder with DBs and
        /// SDBs, their symbol table) and takes the checked nodes. A .cov that holds no node of this
        /// project (one the command line made) selects the whole project.
        /// </summary>
        void ReadSelection(IProject project, SimaticSettings settings)
        {
            NodeManager manager = new NodeManager();
            manager.Load(settings);
            bool wholeProject = manager.Nodes.Lookup(project.UniqueId) == null;
            ProjectNode projectNode = manager.Nodes.Lookup<ProjectNode>(project.UniqueId, new ProjectNode());

            foreach (IStation station in project.Stations)
            {
                StationNode stationNode = projectNode.Nodes.Lookup<StationNode>(station.UniqueId, new StationNode());
                foreach (IModule module in station.Modules)
                {
                    if (!module.IsCpu)
                        continue;
                    ModuleNode moduleNode = stationNode.Nodes.Lookup<ModuleNode>(module.UniqueId, new ModuleNode());
                    if (wholeProject)
                        moduleNode.State = (int)CheckNode.CheckState.CHECKED;
                    IOfflineProgram program = module.OfflineProgram;
                    if (!IsChecked(moduleNode) || program == null)
                        continue;

                    IOfflineProgramFolder folder = program.ProgramFolder;
                    if (folder != null)
                    {
                        ProgramFolderNode folderNode = moduleNode.Nodes.Lookup<ProgramFolderNode>(folder.UniqueId, new ProgramFolderNode());
                        if (IsChecked(folderNode))
                        {
                            foreach (IBlockDB db in folder.DBs)
                                AddVariables(station, db, db.Variables, folderNode.Nodes.Lookup<BlockDBNode>(db.UniqueId, new BlockDBNode()));
                            foreach (IBlockSDB sdb in folder.SDBs)
                                AddVariables(station, sdb, sdb.Variables, folderNode.Nodes.Lookup<BlockSDBNode>(sdb.UniqueId, new BlockSDBNode()));
                        }
                    }

                    ISymbolTable table = program.SymbolTable;
                    if (table != null)
                    {
                        SymbolTableNode tableNode = moduleNode.Nodes.Lookup<SymbolTableNode>(table.UniqueId, new SymbolTableNode());
                        if (!IsChecked(tableNode))
                            continue;
                        foreach (ISymbol symbol in table.Symbols)
                        {
                            SymbolNode symbolNode = tableNode.Nodes.Lookup<SymbolNode>(symbol.UniqueId, new SymbolNode());
                            if (IsChecked(symbolNode) && SimaticFrm.IsSymbolSupported(new SimaticSymbol { DataType = symbol.DataType }))
                                AddTag(station, symbol.Name, symbol.DataType.ToString(), symbol.Address, symbol.Comment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checked variables of a block, struct members in place of their struct, named
        /// "block symbol (or name).member path".
        /// </summary>
        void AddVariables(IStation station, IBlock block, IVariable[] variables, CheckNode parentNode)
        {
            if (!IsChecked(parentNode) || variables == null)
                return;
            foreach (IVariable variable in variables)
            {
                VariableNode node = parentNode.Nodes.Lookup<VariableNode>(variable.UniqueId, new VariableNode());
                if (!SimaticFrm.IsSupportedVariable(new SimaticVariable { DataType = variable.DataType }))
                    continue;
                if (variable.Variables != null)
                    AddVariables(station, block, variable.Variables, node);
                else if (IsChecked(node))
                    AddTag(station, (string.IsNullOrEmpty(block.Symbol) ? block.Name : block.Symbol) + "." + variable.FullName,
                           variable.DataType.ToString(), variable.Address, variable.Comment);
            }
        }

        void AddTag(IStation station, string name, string dataType, string address, string comment)
        {
            Tag tag = new Tag();
            tag.Name = (IncludeStationName ? station.Name + "." : string.Empty) + name;
            tag.Connection = station.Name;
            tag.DataType = CollapseBlanks(dataType);
            tag.Address = CollapseBlanks(address);
            tag.Comment = comment ?? string.Empty;
            m_Tags.Add(tag);
        }

        /// <summary>
        /// Blank runs become one blank, as in the symbol list ("MW   10" gives "MW 10").
        /// </summary>
        static string CollapseBlanks(string text)
        {
            return Regex.Replace(text ?? string.Empty, " {2,}", " ");
        }

        #endregion

        #region Worker

        List<string> GetRow(Tag tag)
        {
            List<string> row = new List<string>();
            foreach (string column in m_Schema)
            {
                switch (column.ToLowerInvariant())
                {
                    case "name": row.Add(tag.Name); break;
                    case "connection": row.Add(tag.Connection); break;
                    case "datatype":
                    case "type": row.Add(tag.DataType); break;
                    case "address":
                    case "addr": row.Add(tag.Address); break;
                    case "comment":
                    case "remark": row.Add(KeepComments ? tag.Comment : string.Empty); break;
                    default: row.Add(string.Empty); break;
                }
            }
            return row;
        }

        void ThreadProc()
        {
            try
            {
                Report("S7Log_ConversionStarted", null, (int)MessageStateEnum.Information);
                m_Output.OutputFileName = OutputFile;
                m_Output.KeepComments = KeepComments;
                m_Output.LangID = Language != null ? Language.Code : "en-US";
                m_Output.AddSchema(m_Schema);
                m_Output.AddHeader(m_Schema);

                Dictionary<string, string> names = new Dictionary<string, string>();
                for (int index = 0; index < m_Tags.Count; index++)
                {
                    Tag tag = m_Tags[index];
                    if (names.ContainsKey(tag.Name))
                    {
                        HasCollision = true;
                        Report("S7Log_ConversionNamingCollision", ": " + names[tag.Name] + " -> " + tag.Connection + "." + tag.Address, (int)MessageStateEnum.Warning);
                    }
                    else
                    {
                        names.Add(tag.Name, tag.Connection + "." + tag.Address);
                    }
                    m_Output.AppendRow(GetRow(tag), index);
                    Progress(PROGRESS_TYPE.variable, tag.Name);
                }
                Progress(m_Output.SaveFile(), OutputFile);
                Report("S7Log_ConvertedTags", ": " + m_Tags.Count, (int)MessageStateEnum.Success);
                Converted = true;
            }
            catch (Exception ex)
            {
                Report("S7Log_ConversionFailed", ": " + ex.Message, (int)MessageStateEnum.Error);
            }
            // The dialog logs the finish itself when it closes.
            if (m_Progress != null)
                m_Progress.ClosePB_Cbf();
            else if (Converted)
                Report("S7Log_ConversionFinishedSucessfully", null, (int)MessageStateEnum.Success);
        }

        void Progress(PROGRESS_TYPE type, string name)
        {
            if (m_Progress != null)
                m_Progress.UpdatePBCaption_Cbf(type, name);
            else if (type == PROGRESS_TYPE.variable)
                Report("S7Log_ConversionConverting", " " + name, (int)MessageStateEnum.Information);
        }

        /// <summary>
        /// Logs through the progress dialog, or, on the command line, prints the text of the same
        /// identifier from SimaticS7.lang.
        /// </summary>
        void Report(string identifier, string parameter, int level)
        {
            if (m_Progress != null)
            {
                m_Progress.LogToParent_Cbf(identifier, parameter == null ? null : new List<string> { parameter }, level);
                return;
            }
            if (m_LanguageService == null)
            {
                m_LanguageService = new LanguageService("SimaticPluginCore");
                m_LanguageService.ReadInLanguages("\\Plugins\\SimaticS7.lang", ';', m_LanguageService.ActualLanguageString,
                    "English (United States);Deutsch (Deutschland);Español (España);Italiano (Italia);Français (France);简体中文 (中国)");
            }
            Console.WriteLine(m_LanguageService.GetLanguageStringByIdentifier(identifier) + parameter);
        }

        #endregion
    }
}
