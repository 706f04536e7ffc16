using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace AllenbradelyConverter
{
    /// <summary>
    /// A controller project read from an L5X export (XML): one controller with its tables, the
    /// tasks, every tag with its members and elements, and the alias map.
    /// </summary>
    public class IProject : IObject, IDisposable
    {
        /// <summary>
        /// Controller family, from the catalog number in Controller/@ProcessorType.
        /// </summary>
        public enum ABControllerType
        {
            /// <summary>
            /// Chassis controllers, catalog numbers 1756-...
            /// </summary>
            eABControlLogix,
            /// <summary>
            /// Every other controller (1769-, 5069- and the like)
            /// </summary>
            eABOther
        }

        /// <summary>
        /// Controller base types and the names the HMI gives them; any other type keeps its name.
        /// </summary>
        private static readonly Dictionary<string, string> HmiTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "BOOL", "Bool" }, { "BIT", "Bool" }, { "SINT", "SInt" }, { "INT", "Int" },
            { "DINT", "DInt" }, { "REAL", "Real" }, { "STRING", "String" }
        };

        private double fileVersionNo;
        private IControllers controllers;
        private ITasks tasks;
        private Dictionary<string, ISymbol> symbolTags = new Dictionary<string, ISymbol>();
        private Dictionary<string, string> alliasTags = new Dictionary<string, string>();
        private ABControllerType eControllerType;

        /// <summary>
        /// Names of the user string types (Family="StringFamily"); such values are leaves.
        /// </summary>
        private HashSet<string> stringTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "STRING" };

        /// <summary>
        /// The SoftwareRevision of the export's root element, e.g. 20.01.
        /// </summary>
        public double FileVersionNo
        {
            get { return fileVersionNo; }
            set { fileVersionNo = value; }
        }

        public IControllers Controllers
        {
            get { return controllers; }
            set { controllers = value; }
        }

        /// <summary>
        /// Never null after GetABProject, and neither is Tasks.MainTask.
        /// </summary>
        public ITasks Tasks
        {
            get { return tasks; }
            set { tasks = value; }
        }

        /// <summary>
        /// Every tag, member and element by its Name; the first of equal names is kept.
        /// </summary>
        public Dictionary<string, ISymbol> SymbolTags
        {
            get { return symbolTags; }
            set { symbolTags = value; }
        }

        /// <summary>
        /// Alias name to aliased tag name, only for aliases whose chain ends at a whole tag in
        /// SymbolTags.
        /// </summary>
        public Dictionary<string, string> AlliasTags
        {
            get { return alliasTags; }
            set { alliasTags = value; }
        }

        public ABControllerType EControllerType
        {
            get { return eControllerType; }
            set { eControllerType = value; }
        }

        /// <summary>
        /// The export is read completely while loading, so no file stays open.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Reads an L5X export. The object-id counter is reset first and objects are created in
        /// file order, so the same file gives the same "%n" ids on every load (the project is
        /// "%1"). Returns null when the file cannot be read as an L5X export.
        /// </summary>
        public static IProject GetABProject(string path)
        {
            try
            {
                XElement content = XDocument.Load(path).Root;
                XElement ctrl = content.Element("Controller");
                if (content.Name != "RSLogix5000Content" || ctrl == null)
                    return null;

                ResetUniqueID();
                IProject project = new IProject();
                project.Path = path;
                project.Name = (string)ctrl.Attribute("Name");
                project.FileVersionNo = double.Parse((string)content.Attribute("SoftwareRevision") ?? "0", CultureInfo.InvariantCulture);
                project.EControllerType = ((string)ctrl.Attribute("ProcessorType") ?? string.Empty).StartsWith("1756")
                    ? ABControllerType.eABControlLogix : ABControllerType.eABOther;
                foreach (XElement type in ctrl.Elements("DataTypes").Elements("DataType"))
                {
                    if ((string)type.Attribute("Family") == "StringFamily")
                        project.stringTypes.Add((string)type.Attribute("Name"));
                }

                IControllers controller = new IControllers();
                controller.ControllerName = project.Name;
                controller.Name = project.Name;
                controller.Project = project;
                project.Controllers = controller;

                List<KeyValuePair<ISymbol, string>> aliases = new List<KeyValuePair<ISymbol, string>>();
                Dictionary<string, ISymbol> controllerScope = new Dictionary<string, ISymbol>();
                controller.ControllerMain = project.ReadTable("Controller Tags", ctrl, string.Empty, controllerScope, aliases);
                project.ResolveAliases(aliases, controllerScope, controllerScope);

                Dictionary<string, ISymbolTable> programs = new Dictionary<string, ISymbolTable>();
                List<string> programOrder = new List<string>();
                foreach (XElement prog in ctrl.Elements("Programs").Elements("Program"))
                {
                    string progName = (string)prog.Attribute("Name");
                    List<KeyValuePair<ISymbol, string>> progAliases = new List<KeyValuePair<ISymbol, string>>();
                    Dictionary<string, ISymbol> progScope = new Dictionary<string, ISymbol>();
                    programs[progName] = project.ReadTable(progName, prog, "Program:" + progName + ".", progScope, progAliases);
                    programOrder.Add(progName);
                    project.ResolveAliases(progAliases, progScope, controllerScope);
                    aliases.AddRange(progAliases);
                }

                string faultProgram = (string)ctrl.Attribute("MajorFaultProgram") ?? string.Empty;
                string powerUpProgram = (string)ctrl.Attribute("PowerLossProgram") ?? string.Empty;
                ISymbolTable table;
                if (programs.TryGetValue(faultProgram, out table))
                    controller.ControllerFault = table;
                if (programs.TryGetValue(powerUpProgram, out table))
                    controller.ControllerpowerUp = table;

                // The main table is the first program of the task "MainTask" (else of the
                // continuous task); every other scheduled program is a general table.
                ITasks tasks = new ITasks();
                tasks.Project = project;
                project.Tasks = tasks;
                List<XElement> taskList = ctrl.Elements("Tasks").Elements("Task").ToList();
                XElement mainTask = taskList.FirstOrDefault(t => (string)t.Attribute("Name") == "MainTask")
                    ?? taskList.FirstOrDefault(t => (string)t.Attribute("Type") == "CONTINUOUS");
                if (mainTask != null)
                    taskList.Remove(mainTask);
                taskList.Insert(0, mainTask);
                HashSet<string> scheduled = new HashSet<string>();
                foreach (XElement task in taskList.Where(t => t != null))
                {
                    foreach (XElement sp in task.Elements("ScheduledPrograms").Elements("ScheduledProgram"))
                    {
                        string progName = (string)sp.Attribute("Name");
                        if (!programs.TryGetValue(progName, out table) || !scheduled.Add(progName))
                            continue;
                        if (tasks.MainTask == null && task == mainTask)
                            tasks.MainTask = table;
                        else
                            tasks.TaskGeneral.Add(table);
                    }
                }
                if (tasks.MainTask == null)
                    tasks.MainTask = new ISymbolTable("MainTask");
                foreach (string progName in programOrder)
                {
                    if (!scheduled.Contains(progName) && progName != faultProgram && progName != powerUpProgram)
                        tasks.Unscheduled.Add(programs[progName]);
                }

                project.FillAliasMap(aliases);
                return project;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the Tags of a controller or program into a table. Alias tags are collected with
        /// their target for ResolveAliases.
        /// </summary>
        private ISymbolTable ReadTable(string tableName, XElement owner, string addressPrefix, Dictionary<string, ISymbol> scope, List<KeyValuePair<ISymbol, string>> aliases)
        {
            ISymbolTable table = new ISymbolTable(tableName);
            foreach (XElement tag in owner.Elements("Tags").Elements("Tag"))
            {
                string tagName = (string)tag.Attribute("Name");
                Dictionary<string, string> comments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                comments[string.Empty] = OneLine((string)tag.Element("Description"));
                foreach (XElement comment in tag.Elements("Comments").Elements("Comment"))
                    comments[(string)comment.Attribute("Operand") ?? string.Empty] = OneLine(comment.Value);

                ISymbol symbol;
                if ((string)tag.Attribute("TagType") == "Alias")
                {
                    symbol = NewSymbol(tagName, addressPrefix + tagName, new IDataType(), comments[string.Empty], scope);
                    aliases.Add(new KeyValuePair<ISymbol, string>(symbol, (string)tag.Attribute("AliasFor") ?? string.Empty));
                }
                else
                {
                    XElement data = tag.Elements("Data").FirstOrDefault(d => (string)d.Attribute("Format") == "Decorated");
                    symbol = ReadValue(tagName, addressPrefix + tagName, (string)tag.Attribute("DataType"), (string)tag.Attribute("Dimensions"),
                        data == null ? null : data.Elements().FirstOrDefault(), comments, string.Empty, scope);
                }
                table.Symbol.Add(symbol);
            }
            return table;
        }

        /// <summary>
        /// Creates the symbol of one decorated value (Structure, StructureMember, Array,
        /// ArrayMember, or a plain value) and, below it, its members and elements.
        /// </summary>
        private ISymbol ReadValue(string name, string address, string logixType, string dimensions, XElement value, Dictionary<string, string> comments, string operand, Dictionary<string, ISymbol> scope)
        {
            string comment;
            comments.TryGetValue(operand, out comment);
            IDataType dataType = new IDataType(HmiName(logixType));
            ISymbol symbol = NewSymbol(name, address, dataType, comment ?? string.Empty, scope);
            foreach (string n in (dimensions ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int count = int.Parse(n, CultureInfo.InvariantCulture);
                if (count > 0)
                    dataType.Dimensions.Add(new IDimension { Begin = 0, End = count - 1, Length = count });
            }
            dataType.IsArray = dataType.Dimensions.Count > 0;

            string kind = value == null ? string.Empty : value.Name.LocalName;
            if (kind == "Array" || kind == "ArrayMember")
            {
                symbol.Subsymbol = new List<ISymbol>();
                foreach (XElement element in value.Elements("Element"))
                {
                    string index = (string)element.Attribute("Index");
                    symbol.Subsymbol.Add(ReadValue(name + index, address + index, logixType, null, element.Elements().FirstOrDefault(), comments, operand + index, scope));
                }
            }
            else if ((kind == "Structure" || kind == "StructureMember") && !stringTypes.Contains(logixType ?? string.Empty))
            {
                symbol.Subsymbol = new List<ISymbol>();
                foreach (XElement member in value.Elements())
                {
                    string memberName = "." + (string)member.Attribute("Name");
                    bool nested = member.Name.LocalName != "DataValueMember";
                    symbol.Subsymbol.Add(ReadValue(name + memberName, address + memberName, (string)member.Attribute("DataType"),
                        (string)member.Attribute("Dimensions"), nested ? member : null, comments, operand + memberName, scope));
                }
            }
            symbol.IsExportable = IsHmiType(symbol);
            return symbol;
        }

        private ISymbol NewSymbol(string name, string address, IDataType dataType, string comment, Dictionary<string, ISymbol> scope)
        {
            ISymbol symbol = new ISymbol();
            symbol.Name = name;
            symbol.SymbolName = name;
            symbol.Address = address;
            symbol.DataType = dataType;
            symbol.Comment = comment;
            if (!scope.ContainsKey(name))
                scope.Add(name, symbol);
            if (!symbolTags.ContainsKey(name))
                symbolTags.Add(name, symbol);
            return symbol;
        }

        /// <summary>
        /// A comment on one line, since each tag becomes one line of the conversion rows.
        /// </summary>
        private static string OneLine(string text)
        {
            return Regex.Replace((text ?? string.Empty).Trim(), @"\s*[\r\n]+\s*", " ");
        }

        private static string HmiName(string logixType)
        {
            string hmiType;
            if (logixType != null && HmiTypes.TryGetValue(logixType, out hmiType))
                return hmiType;
            return logixType ?? string.Empty;
        }

        /// <summary>
        /// A leaf of a base type; an array leaf only with one dimension and not of Bool or String.
        /// </summary>
        private static bool IsHmiType(ISymbol symbol)
        {
            IDataType type = symbol.DataType;
            if (symbol.Subsymbol != null || !HmiTypes.ContainsValue(type.Id))
                return false;
            return !type.IsArray || (type.Dimensions.Count == 1 && type.Id != "Bool" && type.Id != "String");
        }

        /// <summary>
        /// Gives each alias the type of what it stands for (an alias of an alias follows the
        /// chain); the own scope is searched before the controller scope. An alias whose target is
        /// not found (an I/O tag, a bit) keeps an empty type and is not exportable.
        /// </summary>
        private void ResolveAliases(List<KeyValuePair<ISymbol, string>> aliases, Dictionary<string, ISymbol> scope, Dictionary<string, ISymbol> controllerScope)
        {
            List<KeyValuePair<ISymbol, string>> open = new List<KeyValuePair<ISymbol, string>>(aliases);
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (KeyValuePair<ISymbol, string> alias in open.ToList())
                {
                    ISymbol target;
                    if (!scope.TryGetValue(alias.Value, out target) && !controllerScope.TryGetValue(alias.Value, out target))
                        continue;
                    if (open.Any(a => a.Key == target))
                        continue;
                    alias.Key.DataType = target.DataType;
                    alias.Key.IsExportable = target.IsExportable;
                    open.Remove(alias);
                    progress = true;
                }
            }
        }

        /// <summary>
        /// Puts into AlliasTags the aliases of whole tags (no member, element, bit or module
        /// part) whose chain ends at a key of SymbolTags.
        /// </summary>
        private void FillAliasMap(List<KeyValuePair<ISymbol, string>> aliases)
        {
            Dictionary<string, string> candidates = new Dictionary<string, string>();
            foreach (KeyValuePair<ISymbol, string> alias in aliases)
            {
                if (alias.Value.IndexOfAny(new[] { '.', '[', ':' }) < 0 && !candidates.ContainsKey(alias.Key.Name))
                    candidates.Add(alias.Key.Name, alias.Value);
            }
            foreach (KeyValuePair<string, string> alias in candidates)
            {
                string root = alias.Value;
                int steps = 0;
                while (candidates.ContainsKey(root) && steps++ <= candidates.Count)
                    root = candidates[root];
                if (!candidates.ContainsKey(root) && symbolTags.ContainsKey(root))
                    alliasTags.Add(alias.Key, alias.Value);
            }
        }
    }
}
