// Stands in for the STEP 7 automation API: its native layer (Module1, S7API, SWIG_C_API, McROperator,
// NativeApi and the native types). Objects come from a project file read by S7pFile; handles are
// small numbers, declaration items live in unmanaged memory as the wrappers dereference them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace S7Classic
{
    /// <summary>Opaque native object; a handle is the object's number cast to tagTOD*.</summary>
    internal struct tagTOD { }

    /// <summary>One declaration item. Name, comment, dims and a STRING's initial value are owned.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct S7VarsItem
    {
        public sbyte* Name;
        public sbyte* Comment;
        public S7VarsArrayDims* Dims;   // ARRAY bounds, or for a STRING dimension 0..length
        public uint TypeCode;           // DATATYPE_CODE
        public uint Offset;             // bits, relative to the parent
        public int Section;             // SECTION
        public ushort Number;           // UDT/FB/SFB number
        public long Initial;            // raw initial value; for a STRING a pointer to an S7 string
    }

    /// <summary>One declaration section: its items in declaration order.</summary>
    internal unsafe struct S7VarsSection
    {
        public int Section;
        public ushort Count;
        public S7VarsItem* Items;
    }

    /// <summary>Count, followed in memory by Count _array_dim entries.</summary>
    internal struct S7VarsArrayDims { public int Count; }

    internal struct _array_dim { public short Begin; public short End; }

    /// <summary>One native object of an open project.</summary>
    internal sealed class AutObject
    {
        public int Handle, Id, Type, Set;
        public AutObject Parent;
        public readonly List<AutObject> Children = new List<AutObject>();
        public readonly Dictionary<int, string> Texts = new Dictionary<int, string>();
        public readonly Dictionary<int, int> Numbers = new Dictionary<int, int>();
        public readonly Dictionary<int, List<AutObject>> Links = new Dictionary<int, List<AutObject>>();
        public readonly List<IntPtr> Sections = new List<IntPtr>();   // S7VarsSection* of a block

        public void Link(int relId, AutObject target)
        {
            List<AutObject> list;
            if (!Links.TryGetValue(relId, out list))
                Links[relId] = list = new List<AutObject>();
            list.Add(target);
        }
    }

    internal static unsafe class Module1
    {
        private static readonly List<AutObject> s_Objects = new List<AutObject>();
        private static readonly ConcurrentDictionary<int, List<long>> s_Arrays = new ConcurrentDictionary<int, List<long>>();
        private static int s_NextArray, s_NextSet;

        // Projects may be open on several threads (window and conversion): the object table is locked.
        internal static AutObject NewObject(int set, int type, int id, AutObject parent)
        {
            AutObject o = new AutObject { Set = set, Type = type, Id = id, Parent = parent };
            lock (s_Objects)
            {
                s_Objects.Add(o);
                o.Handle = s_Objects.Count;
            }
            if (parent != null)
                parent.Children.Add(o);
            return o;
        }

        internal static AutObject Get(tagTOD* h)
        {
            long i = (long)h;
            lock (s_Objects)
                return (i > 0 && i <= s_Objects.Count) ? s_Objects[(int)i - 1] : null;
        }

        private static tagTOD* Handle(AutObject o) { return o == null ? null : (tagTOD*)o.Handle; }

        public static void* AUTOpenObjectSet(int mode) { return (void*)System.Threading.Interlocked.Increment(ref s_NextSet); }

        /// <summary>Frees every object of the set and its declaration memory.</summary>
        public static int AUTCloseObjectSet(void* hOSet)
        {
            lock (s_Objects)
            for (int i = 0; i < s_Objects.Count; i++)
            {
                AutObject o = s_Objects[i];
                if (o == null || o.Set != (int)hOSet) continue;
                foreach (IntPtr p in o.Sections)
                {
                    S7VarsSection* s = (S7VarsSection*)p;
                    for (int k = 0; k < s->Count; k++)
                        McROperator.Destruct(&s->Items[k]);
                    Marshal.FreeHGlobal((IntPtr)s->Items);
                    Marshal.FreeHGlobal(p);
                }
                s_Objects[i] = null;
            }
            return 0;
        }

        /// <summary>Reads the project file into the set; null when it is missing or unreadable.</summary>
        public static tagTOD* AUTOpenProject(void* hOSet, sbyte* path)
        {
            return Handle(S7pFile.Load((int)hOSet, Marshal.PtrToStringAnsi((IntPtr)path)));
        }

        public static int AUTGetObjectID(tagTOD* h) { return Get(h).Id; }
        public static int AUTGetObjectType(tagTOD* h) { return Get(h).Type; }

        /// <summary>Unit and environment of an object: its project.</summary>
        private static AutObject Root(tagTOD* h)
        {
            AutObject o = Get(h);
            while (o.Parent != null) o = o.Parent;
            return o;
        }
        public static int AUTGetUnitID(tagTOD* h) { return Root(h).Id; }
        public static int AUTGetUnitType(tagTOD* h) { return Root(h).Type; }
        public static int AUTGetEnvID(tagTOD* h) { return Root(h).Id; }
        public static int AUTGetEnvType(tagTOD* h) { return Root(h).Type; }

        /// <summary>A text attribute as NUL-terminated ANSI; 1 = no such attribute, 2 = buffer too small.</summary>
        public static int AUTGetLongBinaryAttribute(tagTOD* h, int attr, sbyte* buf, int len)
        {
            string text;
            if (!Get(h).Texts.TryGetValue(attr, out text)) return 1;
            byte[] bytes = System.Text.Encoding.Default.GetBytes(text);
            if (bytes.Length + 1 > len) return 2;
            Marshal.Copy(bytes, 0, (IntPtr)buf, bytes.Length);
            buf[bytes.Length] = 0;
            return 0;
        }

        public static int AUTGetShortAttribute(tagTOD* h, int attr, short* value)
        {
            int v;
            if (!Get(h).Numbers.TryGetValue(attr, out v)) return 1;
            *value = (short)v;
            return 0;
        }

        public static int AUTGetLongAttribute(tagTOD* h, int attr, int* value)
        {
            int v;
            if (!Get(h).Numbers.TryGetValue(attr, out v)) return 1;
            *value = v;
            return 0;
        }

        /// <summary>First object of objType below start (depth first) that passes the filter.</summary>
        public static tagTOD* AUTFindObject(int objType, tagTOD* start, int hFilter)
        {
            Stack<AutObject> open = new Stack<AutObject>();
            open.Push(Get(start));
            while (open.Count > 0)
            {
                AutObject o = open.Pop();
                for (int i = o.Children.Count - 1; i >= 0; i--)
                    open.Push(o.Children[i]);
                if (o.Handle != (long)start && o.Type == objType && SWIG_C_API.Matches(hFilter, o))
                    return Handle(o);
            }
            return null;
        }

        /// <summary>Fills the array with the objects linked by relId (only of objType unless 0).</summary>
        public static int AUTGetLinkedObjects(tagTOD* h, int relId, int objType, int hArray)
        {
            AutObject o = Get(h);
            List<long> array;
            if (o == null || !s_Arrays.TryGetValue(hArray, out array)) return 1;
            array.Clear();
            List<AutObject> linked;
            if (o.Links.TryGetValue(relId, out linked))
                foreach (AutObject l in linked)
                    if (objType == 0 || l.Type == objType)
                        array.Add(l.Handle);
            return 0;
        }

        // Object arrays and relation id arrays: handle-addressed lists.
        private static int ArrayCreate()
        {
            int h = System.Threading.Interlocked.Increment(ref s_NextArray);
            s_Arrays[h] = new List<long>();
            return h;
        }
        private static int ArrayDelete(int h) { List<long> a; return s_Arrays.TryRemove(h, out a) ? 0 : 1; }
        private static int ArraySize(int h) { List<long> a; return s_Arrays.TryGetValue(h, out a) ? a.Count : 0; }
        private static long ArrayGetAt(int h, int i) { return s_Arrays[h][i]; }
        private static int ArrayRemoveAll(int h) { s_Arrays[h].Clear(); return 0; }
        private static int ArrayAdd(int h, long v) { s_Arrays[h].Add(v); return 0; }
        private static int ArraySetAt(int h, int i, long v) { s_Arrays[h][i] = v; return 0; }
        private static int ArrayRemoveAt(int h, int i) { s_Arrays[h].RemoveAt(i); return 0; }

        public static int AUTObjectArrayCreate() { return ArrayCreate(); }
        public static int AUTObjectArrayDelete(int h) { return ArrayDelete(h); }
        public static int AUTObjectArraySize(int h) { return ArraySize(h); }
        public static tagTOD* AUTObjectArrayGetAt(int h, int i) { return (tagTOD*)ArrayGetAt(h, i); }
        public static int AUTObjectArrayRemoveAll(int h) { return ArrayRemoveAll(h); }
        public static int AUTObjectArrayAdd(int h, tagTOD* o) { return ArrayAdd(h, (long)o); }
        public static int AUTObjectArraySetAt(int h, int i, tagTOD* o) { return ArraySetAt(h, i, (long)o); }
        public static int AUTObjectArrayRemoveAt(int h, int i) { return ArrayRemoveAt(h, i); }

        public static int AUTRelIDArrayCreate() { return ArrayCreate(); }
        public static int AUTRelIDArrayDelete(int h) { return ArrayDelete(h); }
        public static int AUTRelIDArraySize(int h) { return ArraySize(h); }
        public static int AUTRelIDArrayGetAt(int h, int i) { return (int)ArrayGetAt(h, i); }
        public static int AUTRelIDArrayRemoveAll(int h) { return ArrayRemoveAll(h); }
        public static int AUTRelIDArrayAdd(int h, int relId) { return ArrayAdd(h, relId); }
        public static int AUTRelIDArraySetAt(int h, int i, int relId) { return ArraySetAt(h, i, relId); }
        public static int AUTRelIDArrayRemoveAt(int h, int i) { return ArrayRemoveAt(h, i); }
    }

    /// <summary>The same native functions under the API's other class name.</summary>
    internal static unsafe class S7API
    {
        public static int AUTGetObjectType(tagTOD* h) { return Module1.AUTGetObjectType(h); }
    }

    /// <summary>Numeric filters: items "attribute op1 value" joined by op2 (only equal / and).</summary>
    internal static class SWIG_C_API
    {
        private static readonly ConcurrentDictionary<int, List<int[]>> s_Filters = new ConcurrentDictionary<int, List<int[]>>();
        private static int s_Next;

        public static int AUTCreateFilter()
        {
            int h = System.Threading.Interlocked.Increment(ref s_Next);
            s_Filters[h] = new List<int[]>();
            return h;
        }
        public static int AUTDestroyFilter(int h) { List<int[]> f; return s_Filters.TryRemove(h, out f) ? 0 : 1; }

        public static int AUTAddFilterNumItem(int h, int parOpen, int attr, int op1, int value, int parClose, short op2)
        {
            List<int[]> items;
            if (!s_Filters.TryGetValue(h, out items) || op1 != AutIds.FilterEqual || op2 != AutIds.FilterAnd)
                return 1;
            items.Add(new int[] { attr, value });
            return 0;
        }

        internal static bool Matches(int h, AutObject o)
        {
            List<int[]> items;
            if (h == 0 || !s_Filters.TryGetValue(h, out items)) return true;
            int v;
            foreach (int[] item in items)
                if (!o.Numbers.TryGetValue(item[0], out v) || v != item[1])
                    return false;
            return true;
        }
    }

    /// <summary>new/delete, constructor, destructor and assignment of S7VarsItem, and its fields.</summary>
    internal static unsafe class McROperator
    {
        public static void* @new(int size) { return (void*)Marshal.AllocHGlobal(size); }
        public static void delete(void* p) { Marshal.FreeHGlobal((IntPtr)p); }

        public static S7VarsItem* Construct(S7VarsItem* p)
        {
            *p = default(S7VarsItem);
            return p;
        }

        public static void Destruct(S7VarsItem* p)
        {
            Marshal.FreeHGlobal((IntPtr)p->Name);
            Marshal.FreeHGlobal((IntPtr)p->Comment);
            Marshal.FreeHGlobal((IntPtr)p->Dims);
            if (p->TypeCode == (uint)DATATYPE_CODE.DT_STRING)
                Marshal.FreeHGlobal((IntPtr)p->Initial);
            *p = default(S7VarsItem);
        }

        /// <summary>Deep copy: dst gets its own copies of the owned memory.</summary>
        public static void Assign(S7VarsItem* dst, S7VarsItem* src)
        {
            if (dst == src) return;
            Destruct(dst);
            *dst = *src;
            dst->Name = (sbyte*)Copy(src->Name, Length(src->Name) + 1);
            dst->Comment = (sbyte*)Copy(src->Comment, Length(src->Comment) + 1);
            if (src->Dims != null)
                dst->Dims = (S7VarsArrayDims*)Copy(src->Dims, sizeof(S7VarsArrayDims) + src->Dims->Count * sizeof(_array_dim));
            if (src->TypeCode == (uint)DATATYPE_CODE.DT_STRING && src->Initial != 0)
                dst->Initial = (long)Copy((void*)src->Initial, 3 + *(byte*)src->Initial);
        }

        private static int Length(sbyte* s) { int n = 0; if (s != null) while (s[n] != 0) n++; return n; }

        private static void* Copy(void* src, int size)
        {
            if (src == null) return null;
            byte* p = (byte*)Marshal.AllocHGlobal(size);
            Buffer.MemoryCopy(src, p, size, size);
            return p;
        }

        public static uint GetOffset(S7VarsItem* p) { return p->Offset; }
        public static sbyte* GetName(S7VarsItem* p) { return p->Name; }
        public static sbyte* GetComment(S7VarsItem* p) { return p->Comment; }
        public static int GetSection(S7VarsItem* p) { return p->Section; }
        public static void* GetInitialValue(S7VarsItem* p) { return &p->Initial; }
        public static uint GetDataTypeCode(S7VarsItem* p) { return p->TypeCode; }
        public static ushort GetUdtNumber(S7VarsItem* p) { return p->Number; }
    }

    /// <summary>Readers of declaration items and the sections of a block.</summary>
    internal static unsafe class NativeApi
    {
        public static uint GetTypeId(S7VarsItem* p) { return p == null ? 0 : p->TypeCode; }
        public static S7VarsArrayDims* GetArrayDims(S7VarsItem* p) { return p == null ? null : p->Dims; }
        public static int GetDimensionCount(S7VarsArrayDims* d) { return d->Count; }
        public static _array_dim* GetDimension(S7VarsArrayDims* d, int i) { return (_array_dim*)(d + 1) + i; }
        public static void* GetArrayInfo(S7VarsItem* p)
        {
            return (p != null && p->TypeCode == (uint)DATATYPE_CODE.DT_DT_ARRAY) ? p->Dims : null;
        }
        public static ushort GetTypeNumber(S7VarsItem* p) { return p->Number; }

        /// <summary>Section index of a block's declaration; null past the last.</summary>
        public static S7VarsSection* GetSection(tagTOD* hBlock, int index)
        {
            AutObject o = Module1.Get(hBlock);
            return (o == null || index >= o.Sections.Count) ? null : (S7VarsSection*)o.Sections[index];
        }
        public static ushort GetItemCount(S7VarsSection* s) { return s->Count; }
        public static S7VarsItem* GetItem(S7VarsSection* s, ushort index) { return index < s->Count ? &s->Items[index] : null; }
    }
}
