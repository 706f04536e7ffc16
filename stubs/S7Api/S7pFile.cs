// Stands in for the STEP 7 automation API: reads a project file (.s7p, XML) into native objects.
// Format: see stubs/S7Api/sample.s7p. Object ids come from the file (attribute Id; otherwise the
// block number, or the position among the parent's children of that kind), so they are the same
// on every run. Declaration offsets are laid out as STEP 7 does: BOOL by bit, BYTE/CHAR by byte,
// everything else, every section and every STRUCT/ARRAY/UDT/FB from an even byte.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;

namespace S7Classic
{
    internal static unsafe class S7pFile
    {
        private static readonly string[] BlockKinds = { "OB", "FB", "FC", "DB", "SDB", "SFB", "SFC", "UDT" };
        private static readonly int[] BlockTypes = { AutIds.TypeOB, AutIds.TypeFB, AutIds.TypeFC, AutIds.TypeDB,
            AutIds.TypeSDB, AutIds.TypeSFB, AutIds.TypeSFC, AutIds.TypeUDT };

        /// <summary>The project object, or null (reason on stderr) when the file cannot be read.</summary>
        public static AutObject Load(int set, string path)
        {
            try { return Read(set, path); }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException
                || e is ArgumentException || e is FormatException || e is OverflowException || e is NullReferenceException)
            {
                Console.Error.WriteLine("{0}: {1}", path, e.Message);
                return null;
            }
        }

        private static AutObject Read(int set, string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            if (root.Name != "Project") throw new FormatException("not a STEP 7 project file");

            AutObject project = New(set, AutIds.TypeProject, root, 1, null, root.GetAttribute("Name"));
            int stationNo = 0;
            foreach (XmlElement st in root.SelectNodes("Station"))
            {
                string kind = st.GetAttribute("Type");
                AutObject station = New(set, kind == "S7-400" ? AutIds.TypeStation400 : kind == "WinAC" ? AutIds.TypeStationWinAC
                    : AutIds.TypeStation300, st, ++stationNo, project, st.GetAttribute("Name"));
                project.Link(AutIds.RelProjectStations, station);
                station.Link(AutIds.RelStationProject, project);
                int moduleNo = 0;
                foreach (XmlElement mo in st.SelectNodes("Module"))
                {
                    AutObject module = New(set, AutIds.TypeModule, mo, ++moduleNo, station, mo.GetAttribute("Name"));
                    module.Numbers[AutIds.AttrIsCpu] = (mo.GetAttribute("Cpu").Trim().ToLowerInvariant() == "true" || mo.GetAttribute("Cpu").Trim() == "1") ? 1 : 0;
                    module.Numbers[AutIds.AttrSystemType] = (int)(kind == "S7-400" ? SYSTEMTYPE.SYSTEM_S7_400
                        : kind == "WinAC" ? SYSTEMTYPE.SYSTEM_PC : SYSTEMTYPE.SYSTEM_S7_300);
                    station.Link(AutIds.RelStationModules, module);
                    module.Link(AutIds.RelModuleStation, station);
                    XmlElement pr = mo["Program"];
                    if (pr != null)
                        LoadProgram(set, pr, module);
                }
            }
            return project;
        }

        private static AutObject New(int set, int type, XmlElement e, int defaultId, AutObject parent, string name)
        {
            string id = e == null ? "" : e.GetAttribute("Id");
            AutObject o = Module1.NewObject(set, type, id.Length > 0 ? int.Parse(id, CultureInfo.InvariantCulture) : defaultId, parent);
            o.Texts[AutIds.AttrName] = name;
            return o;
        }

        private static string Attr(XmlElement e, string name, string fallback)
        {
            return e != null && e.HasAttribute(name) ? e.GetAttribute(name) : fallback;
        }

        /// <summary>Program, its online program, symbol table with symbols, blocks folder with blocks.</summary>
        private static void LoadProgram(int set, XmlElement pr, AutObject module)
        {
            AutObject program = New(set, AutIds.TypeOfflineProgram, pr, 1, module, Attr(pr, "Name", "S7 Program"));
            AutObject online = New(set, AutIds.TypeOnlineProgram, null, program.Id, module, program.Texts[AutIds.AttrName]);
            module.Link(AutIds.RelModuleOnlineProgram, online);
            online.Link(AutIds.RelOnlineProgramModule, module);
            online.Link(AutIds.RelOnlineOfflineProgram, program);
            program.Link(AutIds.RelProgramOnlineProgram, online);
            program.Link(AutIds.RelProgramModule, module);

            XmlElement sy = pr["Symbols"];
            AutObject table = New(set, AutIds.TypeSymbolTable, sy, 1, program, Attr(sy, "Name", "Symbols"));
            program.Link(AutIds.RelProgramSymbolTable, table);
            table.Link(AutIds.RelSymbolTableProgram, program);
            int symbolNo = 0;
            if (sy != null)
                foreach (XmlElement s in sy.SelectNodes("Symbol"))
                {
                    AutObject symbol = New(set, AutIds.TypeSymbol, s, ++symbolNo, table, s.GetAttribute("Name"));
                    symbol.Texts[AutIds.AttrSymbolAddress] = s.GetAttribute("Address");
                    symbol.Texts[AutIds.AttrSymbolDataType] = s.GetAttribute("DataType");
                    symbol.Texts[AutIds.AttrComment] = s.GetAttribute("Comment");
                    table.Link(AutIds.RelSymbolTableSymbols, symbol);
                    symbol.Link(AutIds.RelSymbolSymbolTable, table);
                }

            XmlElement bl = pr["Blocks"];
            AutObject folder = New(set, AutIds.TypeProgramFolder, bl, 1, program, Attr(bl, "Name", "Blocks"));
            program.Link(AutIds.RelProgramFolder, folder);
            folder.Link(AutIds.RelFolderProgram, program);
            if (bl == null) return;
            Dictionary<string, XmlElement> blocks = new Dictionary<string, XmlElement>();
            foreach (XmlElement b in bl.ChildNodes.Elements())
            {
                int kind = Array.IndexOf(BlockKinds, b.Name);
                if (kind < 0) continue;
                int number = int.Parse(b.GetAttribute("Number"), CultureInfo.InvariantCulture);
                blocks[b.Name + number] = b;
                AutObject block = New(set, BlockTypes[kind], b, number, folder, b.Name + number);
                block.Numbers[AutIds.AttrBlockNumber] = number;
                Match inst = Regex.Match(b.GetAttribute("InstanceOf"), @"^\s*(S?FB)\s*(\d+)\s*$");
                block.Numbers[AutIds.AttrInstanceOfFB] = inst.Success && inst.Groups[1].Value == "FB" ? int.Parse(inst.Groups[2].Value) : 0;
                block.Numbers[AutIds.AttrInstanceOfSFB] = inst.Success && inst.Groups[1].Value == "SFB" ? int.Parse(inst.Groups[2].Value) : 0;
                folder.Link(AutIds.RelFolderBlocks, block);
                block.Link(AutIds.RelBlockFolder, folder);
            }
            Layout layout = new Layout(blocks);
            foreach (AutObject block in folder.Children)
                layout.Declare(blocks[block.Texts[AutIds.AttrName]], block.Sections);
        }

        private static IEnumerable<XmlElement> Elements(this XmlNodeList nodes)
        {
            foreach (XmlNode n in nodes)
                if (n is XmlElement)
                    yield return (XmlElement)n;
        }

        /// <summary>Turns the Var elements of a block into sections of items with their offsets.</summary>
        private sealed class Layout
        {
            private readonly Dictionary<string, XmlElement> m_Blocks;
            private readonly Dictionary<string, uint> m_Sizes = new Dictionary<string, uint>();

            public Layout(Dictionary<string, XmlElement> blocks) { m_Blocks = blocks; }

            private static uint Even(uint bits) { return (bits + 15) & ~15u; }

            /// <summary>One section per SECTION in use, in enum order; TEMP and RETVAL count from 0.</summary>
            public void Declare(XmlElement block, List<IntPtr> sections)
            {
                uint bits = 0;
                foreach (SECTION sec in Enum.GetValues(typeof(SECTION)))
                {
                    List<S7VarsItem> items = new List<S7VarsItem>();
                    uint start = sec >= SECTION.DYNAMIC ? 0 : Even(bits), pos = start;
                    foreach (XmlElement v in block.SelectNodes("Var"))
                        if (SectionOf(v) == sec)
                            Add(v, sec, ref pos, items);
                    if (items.Count == 0) continue;
                    if (sec < SECTION.DYNAMIC) bits = pos;
                    S7VarsSection* s = (S7VarsSection*)Marshal.AllocHGlobal(sizeof(S7VarsSection));
                    s->Section = (int)sec;
                    s->Count = (ushort)items.Count;
                    s->Items = (S7VarsItem*)Marshal.AllocHGlobal(items.Count * sizeof(S7VarsItem));
                    for (int i = 0; i < items.Count; i++)
                        s->Items[i] = items[i];
                    sections.Add((IntPtr)s);
                }
            }

            private static SECTION SectionOf(XmlElement v)
            {
                return v.HasAttribute("Section") ? (SECTION)Enum.Parse(typeof(SECTION), v.GetAttribute("Section"), true) : SECTION.STATIC;
            }

            /// <summary>Size in bits of a UDT or of an FB's instance data (IN, OUT, IN_OUT, STAT).</summary>
            private uint BlockSize(string name)
            {
                uint size;
                if (m_Sizes.TryGetValue(name, out size)) return size;
                XmlElement block;
                if (!m_Blocks.TryGetValue(name, out block)) return 0;
                uint pos = 0;
                foreach (SECTION sec in new[] { SECTION.NONE, SECTION.INPUT, SECTION.OUTPUT, SECTION.INOUT, SECTION.STATIC })
                {
                    pos = Even(pos);
                    foreach (XmlElement v in block.SelectNodes("Var"))
                        if (SectionOf(v) == sec)
                            Add(v, sec, ref pos, null);
                }
                return m_Sizes[name] = Even(pos);
            }

            /// <summary>Places one declaration at *pos (bits), appending its items (null: size only).</summary>
            private void Add(XmlElement v, SECTION sec, ref uint pos, List<S7VarsItem> items)
            {
                string type = v.GetAttribute("Type").Trim();
                Match array = Regex.Match(type, @"^ARRAY\s*\[(.*)\]\s*OF\s+(.+)$", RegexOptions.IgnoreCase);
                string elementType = array.Success ? array.Groups[2].Value.Trim() : type;
                S7VarsItem element = Item(v, sec, elementType);
                uint size = ElementSize(element, v, sec);
                if (element.TypeCode == (uint)DATATYPE_CODE.DT_BYTE_Z || element.TypeCode == (uint)DATATYPE_CODE.DT_CHAR)
                    pos = (pos + 7) & ~7u;
                else if (element.TypeCode != (uint)DATATYPE_CODE.DT_BOOL || array.Success)
                    pos = Even(pos);
                if (array.Success)
                {
                    S7VarsItem head = Item(v, sec, null);
                    head.TypeCode = (uint)DATATYPE_CODE.DT_DT_ARRAY;
                    head.Offset = pos;
                    string[] bounds = array.Groups[1].Value.Split(',');
                    head.Dims = Dims(bounds.Length);
                    uint count = 1;
                    for (int i = 0; i < bounds.Length; i++)
                    {
                        string[] be = bounds[i].Split(new[] { ".." }, StringSplitOptions.None);
                        _array_dim* d = NativeApi.GetDimension(head.Dims, i);
                        d->Begin = short.Parse(be[0].Trim(), CultureInfo.InvariantCulture);
                        d->End = short.Parse(be[1].Trim(), CultureInfo.InvariantCulture);
                        count *= (uint)(d->End - d->Begin + 1);
                    }
                    if (items != null) items.Add(head); else McROperator.Destruct(&head);
                    element.Offset = 0;
                    AddElement(v, sec, element, items);
                    pos = Even(pos + count * (size >= 16 ? Even(size) : size));
                }
                else
                {
                    element.Offset = pos;
                    AddElement(v, sec, element, items);
                    pos += size;
                }
            }

            /// <summary>The item, and for a STRUCT its members and the closing END_STRUCT item.</summary>
            private void AddElement(XmlElement v, SECTION sec, S7VarsItem element, List<S7VarsItem> items)
            {
                if (items == null) { McROperator.Destruct(&element); return; }
                items.Add(element);
                if (element.TypeCode != (uint)DATATYPE_CODE.DT_DT_STRUCT) return;
                uint pos = 0;
                foreach (XmlElement m in v.SelectNodes("Var"))
                    Add(m, sec, ref pos, items);
                S7VarsItem end = Item(v, sec, null);
                end.TypeCode = (uint)DATATYPE_CODE.DT_END_STRUCT;
                end.Offset = Even(pos);
                items.Add(end);
            }

            private uint ElementSize(S7VarsItem item, XmlElement v, SECTION sec)
            {
                switch ((DATATYPE_CODE)item.TypeCode)
                {
                    case DATATYPE_CODE.DT_BOOL: return 1;
                    case DATATYPE_CODE.DT_BYTE_Z: case DATATYPE_CODE.DT_CHAR: return 8;
                    case DATATYPE_CODE.DT_WORD: case DATATYPE_CODE.DT_INT: case DATATYPE_CODE.DT_DATE: case DATATYPE_CODE.DT_S5Time: return 16;
                    case DATATYPE_CODE.DT_DATE_AND_TIME: return 64;
                    case DATATYPE_CODE.DT_STRING: return Even(8 * (2u + (ushort)NativeApi.GetDimension(item.Dims, 0)->End));
                    case DATATYPE_CODE.DT_DT_UDT: return BlockSize("UDT" + item.Number);
                    case DATATYPE_CODE.DT_DT_MULTIFB: return BlockSize("FB" + item.Number);
                    case DATATYPE_CODE.DT_DT_MULTISFB: return BlockSize("SFB" + item.Number);
                    case DATATYPE_CODE.DT_DT_STRUCT:
                        uint pos = 0;
                        foreach (XmlElement m in v.SelectNodes("Var"))
                            Add(m, sec, ref pos, null);
                        return Even(pos);
                    default: return 32;
                }
            }

            private static S7VarsArrayDims* Dims(int count)
            {
                S7VarsArrayDims* d = (S7VarsArrayDims*)Marshal.AllocHGlobal(sizeof(S7VarsArrayDims) + count * sizeof(_array_dim));
                d->Count = count;
                return d;
            }

            /// <summary>An item of the given type text (null: name and comment only) with its initial value.</summary>
            private static S7VarsItem Item(XmlElement v, SECTION sec, string type)
            {
                S7VarsItem item = default(S7VarsItem);
                item.Name = (sbyte*)Marshal.StringToHGlobalAnsi(v.GetAttribute("Name"));
                item.Comment = (sbyte*)Marshal.StringToHGlobalAnsi(v.GetAttribute("Comment"));
                item.Section = (int)sec;
                if (type == null) return item;
                Match m = Regex.Match(type.ToUpperInvariant(), @"^(\w+)\s*(?:\[\s*(\d+)\s*\]|(\d+))?$");
                if (!m.Success) throw new FormatException("Unknown data type: " + type);
                string name = m.Groups[1].Value;
                switch (name)
                {
                    case "BYTE": item.TypeCode = (uint)DATATYPE_CODE.DT_BYTE_Z; break;
                    case "TOD": item.TypeCode = (uint)DATATYPE_CODE.DT_TIME_OF_DAY; break;
                    case "DT": item.TypeCode = (uint)DATATYPE_CODE.DT_DATE_AND_TIME; break;
                    case "STRUCT": item.TypeCode = (uint)DATATYPE_CODE.DT_DT_STRUCT; break;
                    case "FB": item.TypeCode = (uint)DATATYPE_CODE.DT_DT_MULTIFB; break;
                    case "SFB": item.TypeCode = (uint)DATATYPE_CODE.DT_DT_MULTISFB; break;
                    case "UDT": item.TypeCode = (uint)DATATYPE_CODE.DT_DT_UDT; break;
                    default: item.TypeCode = (uint)(DATATYPE)Enum.Parse(typeof(DATATYPE), name); break;
                }
                if (m.Groups[3].Success)
                    item.Number = ushort.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                if (item.TypeCode == (uint)DATATYPE_CODE.DT_STRING)
                {
                    item.Dims = Dims(1);
                    NativeApi.GetDimension(item.Dims, 0)->End = (short)(m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 254);
                }
                SetInitial(&item, v.GetAttribute("Initial").Trim());
                return item;
            }

            /// <summary>Stores the initial value written as STEP 7 shows it (B#16#FF, L#5, 'abc', D#1990-1-5 ...).</summary>
            private static void SetInitial(S7VarsItem* item, string text)
            {
                void* p = McROperator.GetInitialValue(item);
                string t = Regex.Replace(text, @"^(B#16#|W#16#|DW#16#|16#|L#|D#|S5T#)|ms$", "", RegexOptions.IgnoreCase).Trim('\'');
                bool hex = Regex.IsMatch(text, "^(B#|W#|DW#)?16#", RegexOptions.IgnoreCase);
                long n = 0;
                if (t.Length > 0 && Regex.IsMatch(t, hex ? "^[0-9A-Fa-f]+$" : "^[-+]?[0-9]+$"))
                    n = Convert.ToInt64(t, hex ? 16 : 10);
                switch ((DATATYPE_CODE)item->TypeCode)
                {
                    case DATATYPE_CODE.DT_BOOL: *(byte*)p = (byte)(t.ToUpperInvariant() == "TRUE" || t == "1" ? 1 : 0); break;
                    case DATATYPE_CODE.DT_CHAR: *(byte*)p = (byte)(t.Length > 0 ? t[0] : 0); break;
                    case DATATYPE_CODE.DT_REAL: *(float*)p = t.Length > 0 ? float.Parse(t, CultureInfo.InvariantCulture) : 0f; break;
                    case DATATYPE_CODE.DT_DATE:
                        DateTime date;
                        if (DateTime.TryParseExact(t, "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                            *(ushort*)p = (ushort)(date - new DateTime(1990, 1, 1)).Days;
                        break;
                    case DATATYPE_CODE.DT_S5Time:
                        // As STEP 7 stores it: three BCD digits (bits 0-11) and the finest time base
                        // that holds them (bits 12-13: 10 ms, 100 ms, 1 s, 10 s).
                        int tb = 0, unit = 10;
                        while (tb < 3 && n / unit > 999) { tb++; unit *= 10; }
                        long d = n / unit;
                        *(ushort*)p = (ushort)(tb << 12 | (int)(d / 100 % 10) << 8 | (int)(d / 10 % 10) << 4 | (int)(d % 10));
                        break;
                    case DATATYPE_CODE.DT_STRING:
                        int max = NativeApi.GetDimension(item->Dims, 0)->End;
                        byte[] chars = System.Text.Encoding.Default.GetBytes(text.Trim('\''));
                        int len = Math.Min(chars.Length, max);
                        byte* s = (byte*)Marshal.AllocHGlobal(3 + max);
                        s[0] = (byte)max; s[1] = (byte)len;
                        Marshal.Copy(chars, 0, (IntPtr)(s + 2), len);
                        s[2 + len] = 0;
                        item->Initial = (long)s;
                        break;
                    default: item->Initial = n; break;
                }
            }
        }
    }
}
