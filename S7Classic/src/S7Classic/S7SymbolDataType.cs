using System;
using System.ComponentModel;//for Description

namespace S7Classic
{
    /// <summary>
    /// Data type view of a symbol; it holds no native handle and has no dispose or disposal check.
    /// </summary>
    internal class S7SymbolDataType : IDataType
    {
        private S7Symbol m_Symbol;

        public S7SymbolDataType(S7Symbol symbol)
        {
            m_Symbol = symbol;
        }

        /// <summary>!!PUBLIC_API!!
        /// See base class : <i>IDataType</i>.
        /// </summary>
        public virtual IDimension[] Dimensions
        {
            get
            {
                // A symbol type has no dimensions here, and the result is null rather than an
                // empty array.
                return null;
            }
        }

        /// <summary>
        /// The type named by the first word of the symbol's data type text ("FB 10" gives FB);
        /// UNDEFINED for a name that is no DATATYPE.
        /// </summary>
        public virtual DATATYPE Id
        {
            get
            {
                DATATYPE id;
                string name = ToString().Trim().Split(' ')[0].ToUpperInvariant();
                if (!Enum.TryParse(name, false, out id) || !Enum.IsDefined(typeof(DATATYPE), id))
                {
                    id = DATATYPE.UNDEFINED;
                }
                return id;
            }
        }

        /// <summary>
        /// The symbol's data type text as the symbol table holds it, e.g. "INT" or "FB 10".
        /// </summary>
        public override string ToString()
        {
            return m_Symbol.DataTypeText;
        }

        /// <summary>!!PUBLIC_API!!
        /// See base class : <i>IDataType</i>.
        /// </summary>
        public virtual bool IsArray
        {
            get
            {
                // Always false, consistent with Dimensions being null.
                return false;
            }
        }
    }
}
