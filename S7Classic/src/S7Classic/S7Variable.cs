/*
 * Builds a tree of variables from a native section of declaration items. Parse reads the data type
 * code of the item at *position and chooses a parser. Structs consume the following items up to
 * END_STRUCT, arrays consume the next item as their element type, and UDT and multi-instance FB or
 * SFB items borrow the member variables of another block found through ProgramFolder.Find. Each
 * variable owns up to two native items, allocated in the TypeElement and ArrayElement setters and
 * freed on Dispose. Name, comment, section and offset come from the array item when there is one,
 * otherwise from the type item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace S7Classic
{
    unsafe class S7Variable : IVariable, IDisposable
    {
        /// <summary>
        /// A new variable has no items. Name and Comment return an empty string and Section returns
        /// NONE until TypeElement or ArrayElement is set.
        /// </summary>
        public S7Variable(IBlock iBlock)
        {
            m_IBlock = iBlock;
            m_Parent = null;
            m_pTypeElement = null;
            m_pArrayElement = null;
            m_Variables = null;
        }

        #region private methods
        /// <summary>
        /// Frees the native items allocated by the setters, destructing each one before deleting
        /// its memory. The pointers are reset to null, so a second call does nothing.
        /// </summary>
        private void ReleasePointers()
        {
            if (m_pTypeElement != null)
            {
                S7VarsItem* item = m_pTypeElement;
                McROperator.Destruct(item);
                McROperator.delete(item);
                m_pTypeElement = null;
            }
            if (m_pArrayElement != null)
            {
                S7VarsItem* item = m_pArrayElement;
                McROperator.Destruct(item);
                McROperator.delete(item);
                m_pArrayElement = null;
            }
        }
        #endregion

        #region props
        public IBlock Block 
        {
            get { return m_IBlock; }
            set
            {
                m_IBlock = value;

                // Each child's Block setter repeats this step, so the new block reaches every
                // descendant. The foreach casts each element to S7Variable and throws
                // InvalidCastException for any other IVariable.
                if (m_Variables != null)
                    foreach (S7Variable var in m_Variables)
                        var.Block = value;
            }
        }

        public S7Variable Parent
        {
            get { return m_Parent; }
            protected set
            {
                m_Parent = value;
            }
        }

        public S7VarsItem* TypeElement
        {
            get { return m_pTypeElement; }
            protected set
            {
                // The first assignment allocates 192 bytes of native memory and constructs an item
                // in it. Later assignments reuse that item. The getter returns this owned item,
                // not the pointer that was passed in.
                if (m_pTypeElement == null)
                {
                    S7VarsItem* ptr = (S7VarsItem*)McROperator.@new(192);
                    try
                    {
                        if (ptr != null)
                        {
                            m_pTypeElement = McROperator.Construct(ptr);
                        }
                        else
                        {
                            m_pTypeElement = null;
                        }
                    }
                    catch 
                    {
                        McROperator.delete(ptr);
                        throw;
                    }
                }
                // McROperator.Assign receives the owned item and the new value on every set,
                // including the first one.
                McROperator.Assign(m_pTypeElement, value);
            }
        }

        public S7VarsItem* ArrayElement
        {
            get { return m_pArrayElement; }
            // Works like the TypeElement setter. For arrays, this item holds the array declaration
            // (name, offset, bounds) while TypeElement holds the element type.
            protected set
            {
                if (m_pArrayElement == null)
                {
                    S7VarsItem* ptr = (S7VarsItem*)McROperator.@new(192);
                    try
                    {
                        if (ptr != null)
                        {
                            m_pArrayElement = McROperator.Construct(ptr);
                        }
                        else
                        {
                            m_pArrayElement = null;
                        }
                    }
                    catch
                    {
                        McROperator.delete(ptr);
                        throw;
                    }
                }
                McROperator.Assign(m_pArrayElement, value);
            }
        }

        public uint Offset 
        { 
            get 
            {
                // The array item's offset is used first, because for an array the element item
                // does not describe where the variable sits.
                if (m_pArrayElement != null)
                    return McROperator.GetOffset(m_pArrayElement);
                else
                    return McROperator.GetOffset(m_pTypeElement);
            } 
        }

        public uint Absolute
        {
            get
            {
                // Adds this variable's offset to its parent's Absolute, walking up to the root.
                // For example, a root at 16 and a member at offset 8 give 24. Address treats this
                // value as a count of bits.
                if (m_Parent != null)
                {
                    if (m_pArrayElement != null)
                        return m_Parent.Absolute + McROperator.GetOffset(m_pArrayElement);
                    else
                        return m_Parent.Absolute + McROperator.GetOffset(m_pTypeElement);
                }
                else
                {
                    if (m_pArrayElement != null)
                        return McROperator.GetOffset(m_pArrayElement);
                    else
                        return McROperator.GetOffset(m_pTypeElement);
                }
            }
        }

        /// <summary>
        /// The dotted path from the root, such as "a.b.c", built by FullName recursing through
        /// Parent.
        /// </summary>
        public virtual string UniqueId { get { return FullName; } }

        public virtual string Name 
        {
            get 
            {
                // An array's name comes from its array item. This covers an array of struct too,
                // whose TypeElement is the STRUCT item.
                if (m_pArrayElement != null)
                    return Marshal.PtrToStringAnsi(new IntPtr(McROperator.GetName(m_pArrayElement)));
                else if (m_pTypeElement != null)
                    return Marshal.PtrToStringAnsi(new IntPtr(McROperator.GetName(m_pTypeElement)));
                else
                    return string.Empty;
            }
        }

        public virtual string FullName
        {
            get
            {
                if (m_Parent != null)
                    return m_Parent.FullName +
                           "." +
                           Name;
                else
                    return Name;
            }
        }

        public virtual string Comment 
        {
            get
            {
                if (m_pArrayElement != null)
                    return Marshal.PtrToStringAnsi(new IntPtr(McROperator.GetComment(m_pArrayElement)));
                else if (m_pTypeElement != null)
                    return Marshal.PtrToStringAnsi(new IntPtr(McROperator.GetComment(m_pTypeElement)));
                else
                    return string.Empty;
            }
        }

        public virtual SECTION Section
        {
            get
            {
                if (m_pArrayElement != null)
                    return (SECTION)McROperator.GetSection(m_pArrayElement);
                else if(m_pTypeElement != null)
                    return (SECTION)McROperator.GetSection(m_pTypeElement);
                else
                    return SECTION.NONE;
            }
        }

        /// <summary>
        /// Creates a new wrapper on every call. Address and InitialValue read its Id to choose a
        /// format.
        /// </summary>
        public virtual IDataType DataType { get { return new S7VariableDataType(this); } }

        public virtual string Address
        {
            get
            {
                string addr = string.Empty;

                // Only DB and SDB blocks get the block name and a width prefix. Any other block
                // yields just the byte number.
                if (m_IBlock.BlockType == BLOCKTYPE.DB || m_IBlock.BlockType == BLOCKTYPE.SDB)
                {
                    addr += m_IBlock.Name + ".";

                    switch ((uint)DataType.Id)
                    {
                        case (uint)DATATYPE_CODE.DT_BOOL:
                        case (uint)DATATYPE_CODE.DT_DATE_AND_TIME:
                        case (uint)DATATYPE_CODE.DT_STRING:
                            // Bit-addressed types return the byte and the bit. For example,
                            // Absolute 19 in a block named DB5 gives "DB5.DBX 2.3".
                            return addr + string.Format("DBX {0}.{1}", Absolute >> 3, Absolute & 0x7);

                        // For example, a WORD at Absolute 32 in DB5 gives "DB5.DBW 4". Types not
                        // listed below fall through to DBB.
                        case (uint)DATATYPE_CODE.DT_WORD:
                        case (uint)DATATYPE_CODE.DT_INT:
                        case (uint)DATATYPE_CODE.DT_DATE:
                        case (uint)DATATYPE_CODE.DT_S5Time:
                            addr += "DBW ";
                            break;

                        case (uint)DATATYPE_CODE.DT_DWORD:
                        case (uint)DATATYPE_CODE.DT_DINT:
                        case (uint)DATATYPE_CODE.DT_REAL:
                        case (uint)DATATYPE_CODE.DT_TIME_OF_DAY:
                        case (uint)DATATYPE_CODE.DT_TIME:
                            addr += "DBD ";
                            break;

                        default:
                            addr += "DBB ";
                            break;
                    }
                }

                // Turns the bit offset into a byte number. For example, Absolute 40 gives "5" for
                // a non-DB block.
                return addr + string.Format("{0}", Absolute >> 3);
            }
        }

        public virtual string InitialValue
        {
            get
            {
                // The initial value is always read from the type item and reinterpreted at the
                // width of the data type. Types with no case return an empty string.
                switch ((uint)DataType.Id)
                {
                    case (uint)DATATYPE_CODE.DT_BOOL:
                        return (*(byte*)McROperator.GetInitialValue(m_pTypeElement) == 0) ?
                                "FALSE" :
                                "TRUE";

                    // Uppercase hex with no padding. For example, 10 gives "B#16#A".
                    case (uint)DATATYPE_CODE.DT_BYTE_Z:
                        return string.Format("B#16#{0:X}",
                                             *(byte*)McROperator.GetInitialValue(m_pTypeElement));

                    case (uint)DATATYPE_CODE.DT_CHAR:
                        return string.Format("'{0}'",
                                             ((char)*(byte*)McROperator.GetInitialValue(m_pTypeElement)).ToString());

                    case (uint)DATATYPE_CODE.DT_WORD:
                        return string.Format("W#16#{0:X}",
                                             *(ushort*)McROperator.GetInitialValue(m_pTypeElement));

                    case (uint)DATATYPE_CODE.DT_INT:
                        return string.Format("{0}",
                                             *(short*)McROperator.GetInitialValue(m_pTypeElement));

                    case (uint)DATATYPE_CODE.DT_DWORD:
                        // The int is cast to uint so negative values print as their bit pattern.
                        // For example, -1 gives "DW#16#FFFFFFFF".
                        return string.Format("DW#16#{0:X}",
                                             (uint)*(int*)McROperator.GetInitialValue(m_pTypeElement));

                    case (uint)DATATYPE_CODE.DT_DINT:
                        return string.Format("L#{0}",
                                             *(int*)McROperator.GetInitialValue(m_pTypeElement));

                    case (uint)DATATYPE_CODE.DT_REAL:
                        // The "e" format uses the current culture. For example, 1.5 gives
                        // "1.500000e+000" under the invariant culture.
                        return string.Format("{0}",
                                             (*(float*)McROperator.GetInitialValue(m_pTypeElement)).ToString("e"));

                    case (uint)DATATYPE_CODE.DT_DATE:
                        // The stored value counts days from 1990-01-01. For example, 1 gives
                        // "D#1990-1-2".
                        return string.Format("D#{0:yyyy-M-d}", new DateTime(1990, 1, 1).AddDays(
                                             *(ushort*)McROperator.GetInitialValue(m_pTypeElement)));

                    case (uint)DATATYPE_CODE.DT_S5Time:
                        // Three BCD digits (bits 0-11) times the time base of bits 12-13: 10 ms,
                        // 100 ms, 1 s or 10 s.
                        ushort s5 = *(ushort*)McROperator.GetInitialValue(m_pTypeElement);
                        // Example: 0x2127 gives the digits 1, 2 and 7 (127) and a time base index
                        // of 2 (1000). That is 127000, so the result is "S5T#127000ms".
                        return string.Format("S5T#{0}ms",
                                             ((s5 >> 8 & 0xF) * 100 + (s5 >> 4 & 0xF) * 10 + (s5 & 0xF)) * new int[] { 10, 100, 1000, 10000 }[s5 >> 12 & 3]);
                    case (uint)DATATYPE_CODE.DT_STRING:
                        // The stored value is read as an address. The characters start two bytes
                        // past it.
                        IntPtr pStr = *(IntPtr*)McROperator.GetInitialValue(m_pTypeElement) + 2;
                        return string.Format("'{0}'", Marshal.PtrToStringAnsi(pStr));
                }
                return string.Empty;
            }
        }

        public virtual IVariable[] Variables { get { return m_Variables; } }
        #endregion

        #region static methods
        internal static bool Parse(IBlock iBlock, S7VarsItem* varsItem,
            S7VarsSection* section, ushort* position, S7Variable parent, out S7Variable variable)
        {
            // On entry, *position is the index of varsItem in section. Composite parsers advance
            // *position past every item they consume, so the caller continues after the whole
            // declaration.
            switch (McROperator.GetDataTypeCode(varsItem))
            {
                case (uint)DATATYPE_CODE.DT_DT_ARRAY:
                    return ParseArray(iBlock, varsItem, section, position, parent, out variable);

                case (uint)DATATYPE_CODE.DT_DT_STRUCT:
                    return ParseStruct(iBlock, varsItem, section, position, parent, out variable);

                case (uint)DATATYPE_CODE.DT_DT_MULTIFB:
                    return ParseMultiFb(iBlock, varsItem, section, position, parent, out variable);

                case (uint)DATATYPE_CODE.DT_DT_MULTISFB:
                    return ParseMultiSFb(iBlock, varsItem, section, position, parent, out variable);

                case (uint)DATATYPE_CODE.DT_DT_UDT:
                    return ParseUdt(iBlock, varsItem, section, position, parent, out variable);

                // Any other code becomes a leaf variable with no members. Only this one item is
                // consumed.
                default:
                    variable = new S7Variable(iBlock);
                    variable.TypeElement = varsItem;
                    variable.m_Parent = parent;
                    break;
            }
            // Returns false when a referenced UDT, FB or SFB block is not found, or when a struct
            // member returns false; otherwise true. Even on false, variable is always set.
            return true;
        }

        /// <summary>
        /// The members follow the STRUCT item up to its END_STRUCT item; each is parsed with this
        /// variable as parent, and *position is left on the END_STRUCT item.
        /// </summary>
        private static bool ParseStruct(IBlock iBlock, S7VarsItem* varsItem,
            S7VarsSection* section, ushort* position, S7Variable parent, out S7Variable variable)
        {
            variable = new S7Variable(iBlock);
            variable.TypeElement = varsItem;
            variable.m_Parent = parent;

            bool result = true;
            List<IVariable> list = new List<IVariable>();
            // The pre-increment makes the first member the item after STRUCT. The loop also ends
            // at the end of the section if no END_STRUCT follows. For example, with STRUCT s, INT
            // a, STRUCT t, BOOL b, END_STRUCT, END_STRUCT at 0 to 5: a is read at 1, then t reads
            // b at 3 and stops at 4. The outer loop then stops at END_STRUCT at 5.
            while (++(*position) < NativeApi.GetItemCount(section))
            {
                S7VarsItem* item = NativeApi.GetItem(section, *position);
                if (McROperator.GetDataTypeCode(item) == (uint)DATATYPE_CODE.DT_END_STRUCT)
                    break;
                S7Variable member;
                // A failed member does not stop parsing. The remaining members are still read, and
                // the failure is carried to the result.
                result &= Parse(iBlock, item, section, position, variable, out member);
                list.Add(member);
            }
            variable.m_Variables = list.ToArray();
            return result;
        }

        /// <summary>
        /// The item after the ARRAY item declares the element type. The array item gives name,
        /// offset and bounds; the element item gives the type (and the members of a STRUCT or UDT).
        /// </summary>
        private static bool ParseArray(IBlock iBlock, S7VarsItem* varsItem,
            S7VarsSection* section, ushort* position, S7Variable parent, out S7Variable variable)
        {
            // Consumes the element item by moving *position onto it. Nested struct members then
            // continue from there.
            S7VarsItem* element = NativeApi.GetItem(section, ++(*position));
            switch (McROperator.GetDataTypeCode(element))
            {
                case (uint)DATATYPE_CODE.DT_DT_UDT:
                    return ParseArrayOfUdt(iBlock, varsItem, element, section, position, parent, out variable);

                case (uint)DATATYPE_CODE.DT_DT_STRUCT:
                    // The struct is parsed from the element item, so TypeElement holds the STRUCT
                    // item. Setting ArrayElement afterwards makes name, offset and comment come
                    // from the array declaration. The members describe a single element, not each
                    // index.
                    bool result = ParseStruct(iBlock, element, section, position, parent, out variable);
                    variable.ArrayElement = varsItem;
                    return result;

                // Simple arrays become one variable with no children, one per declaration rather
                // than one per element.
                default:
                    variable = new S7Variable(iBlock);
                    variable.ArrayElement = varsItem;
                    variable.TypeElement = element;
                    variable.m_Parent = parent;
                    return true;
            }
        }

        /// <summary>
        /// Builds a leaf variable from varsItem alone, without reading the section or moving
        /// *position.
        /// </summary>
        private static bool ParseDefault(IBlock iBlock, S7VarsItem* varsItem,
            S7Variable parent, out S7Variable variable)
        {
            variable = new S7Variable(iBlock);
            variable.TypeElement = varsItem;
            variable.m_Parent = parent;

            return true;
        }

        private static bool ParseUdt(IBlock iBlock, S7VarsItem* varsItem,
            S7VarsSection* section, ushort* position, S7Variable parent, out S7Variable variable)
        {
            variable = new S7Variable(iBlock);
            variable.TypeElement = varsItem;
            variable.m_Parent = parent;

            List<IVariable> list = new List<IVariable>();
            // The UDT number is read from the item itself. No items after it in this section are
            // consumed.
            IBlock block = iBlock.ProgramFolder.Find(BLOCKTYPE.UDT, McROperator.GetUdtNumber(varsItem));
            if (block != null)
            {
                IVariable[] vars = block.Variables;
                if (vars != null)
                {
                    // The variable objects returned by block.Variables are not copied here. They
                    // are reparented to this variable and moved to iBlock, so their Absolute and
                    // FullName now depend on this parent.
                    foreach (IVariable v in vars)
                    {
                        ((S7Variable)v).m_Parent = variable;
                        ((S7Variable)v).Block = iBlock;
                        list.Add(v);
                    }
                }

                // If the UDT has no variables, the result is an empty array, not null.
                variable.m_Variables = list.ToArray();
                return true;
            }
            // When the UDT block is not found, variable is still returned with its item set, but
            // Variables stays null.
            return false;
        }

        private static bool ParseArrayOfUdt(IBlock iBlock, S7VarsItem* arrayItem, S7VarsItem* udtItem,
            S7VarsSection* section, ushort* position, S7Variable parent, out S7Variable variable)
        {
            variable = new S7Variable(iBlock);
            variable.ArrayElement = arrayItem;
            variable.TypeElement = udtItem;
            variable.m_Parent = parent;

            
            List<IVariable> list = new List<IVariable>();
            // The UDT number comes from the element item. The array item only supplies name,
            // offset and bounds.
            IBlock block = iBlock.ProgramFolder.Find(BLOCKTYPE.UDT, McROperator.GetUdtNumber(udtItem));
            if (block != null)
            {
                IVariable[] vars = block.Variables;
                if (vars != null)
                {
                    foreach (IVariable v in vars)
                    {
                        ((S7Variable)v).m_Parent = variable;
                        ((S7Variable)v).Block = iBlock;
                        list.Add(v);
                    }
                }

                variable.m_Variables = list.ToArray();
                return true;
            }
            return false;
        }

        private static bool ParseMultiFb(IBlock iBlock, S7VarsItem* varsItem,
            S7VarsSection* section, ushort* position, S7Variable parent, out S7Variable variable)
        {
            variable = new S7Variable(iBlock);
            variable.TypeElement = varsItem;
            variable.m_Parent = parent;

            List<IVariable> list = new List<IVariable>();
            // Looks up the FB whose number GetUdtNumber reads from the item. The same numbering is
            // used for UDTs.
            IBlock block = iBlock.ProgramFolder.Find(BLOCKTYPE.FB, McROperator.GetUdtNumber(varsItem));
            if (block != null)
            {
                IVariable[] vars = block.Variables;
                if (vars != null)
                {
                    foreach (IVariable v in vars)
                    {
                        // Only INPUT, OUTPUT, INOUT and STATIC members become part of the
                        // instance. Variables in other sections are skipped and left unchanged.
                        if (v.Section == SECTION.INPUT || v.Section == SECTION.OUTPUT ||
                            v.Section == SECTION.INOUT || v.Section == SECTION.STATIC)
                        {
                            ((S7Variable)v).m_Parent = variable;
                            ((S7Variable)v).Block = iBlock;
                            list.Add(v);
                        }
                    }
                }

                variable.m_Variables = list.ToArray();
                return true;
            }
            return false;
        }

        private static bool ParseMultiSFb(IBlock iBlock, S7VarsItem* varsItem,
            S7VarsSection* section, ushort* position, S7Variable parent, out S7Variable variable)
        {
            variable = new S7Variable(iBlock);
            variable.TypeElement = varsItem;
            variable.m_Parent = parent;

            List<IVariable> list = new List<IVariable>();
            // Same as ParseMultiFb, but the number is looked up as an SFB.
            IBlock block = iBlock.ProgramFolder.Find(BLOCKTYPE.SFB, McROperator.GetUdtNumber(varsItem));
            if (block != null)
            {
                IVariable[] vars = block.Variables;
                if (vars != null)
                {
                    foreach (IVariable v in vars)
                    {
                        if (v.Section == SECTION.INPUT || v.Section == SECTION.OUTPUT ||
                            v.Section == SECTION.INOUT || v.Section == SECTION.STATIC)
                        {
                            ((S7Variable)v).m_Parent = variable;
                            ((S7Variable)v).Block = iBlock;
                            list.Add(v);
                        }
                    }
                }

                variable.m_Variables = list.ToArray();
                return true;
            }
            return false;
        }
        #endregion

        #region fields, control-part
        IBlock m_IBlock;
        /// <summary>
        /// Null for a root variable. Absolute and FullName stop recursing here.
        /// </summary>
        S7Variable m_Parent;
        S7VarsItem* m_pTypeElement;
        S7VarsItem* m_pArrayElement;
        /// <summary>
        /// Null for leaf variables and for UDT or multi-instance variables whose block was not
        /// found.
        /// </summary>
        IVariable[] m_Variables;
        #endregion

        #region implement IDisposable
        #region public methods
        /// <summary>
        /// Frees only this variable's native items. Children in Variables and the block are not
        /// disposed by this call.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);      // Dispose of resources held by this instance.
            GC.SuppressFinalize(this);      // Suppress finalization of this disposed instance.
        }
        #endregion

        #region protected methods
        //
        // Utility method called by the public and protected Dispose methods.
        protected virtual void Dispose(bool disposing)
        {
            // Only explicit disposal (disposing true) frees the native items.
            if (disposing)
            {
                //  If disposing equals true, dispose all managed and unmanaged resources.
                ReleasePointers();
            }
        }
        #endregion
        #endregion
    }
}
