using System.ComponentModel;//for Description
using Siemens.Automation.AutApi.Common;

namespace S7Classic
{
    /// <summary>
    /// Data type view of a symbol; it holds no native handle and has no dispose or disposal check.
    /// </summary>
    internal class S7SymbolDataType : Siemens.Automation.AutApi.IDataType
    {
        private S7Symbol m_Symbol;

        public S7SymbolDataType(S7Symbol symbol)
        {
            m_Symbol = symbol;
        }

        /// <summary>!!PUBLIC_API!!
        /// See base class : <i>IDataType</i>.
        /// </summary>
        public virtual Siemens.Automation.AutApi.IDimension[] Dimensions
        {
            get
            {
                // A symbol type has no dimensions here, and the result is null rather than an
                // empty array.
                return null;
            }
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
