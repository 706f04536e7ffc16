using System.ComponentModel;//for Description
using Siemens.Automation.AutApi.Common;

namespace S7Classic
{
    /// <summary>
    /// Symbol table of a program; wraps a native handle held by the base object and is released
    /// through Dispose.
    /// </summary>
    internal class S7SymbolTable : S7Object, Siemens.Automation.AutApi.ISymbolTable
    //!
    //! \ingroup AutClassic	
    //!<p>
    //!Symboltabelle
    //!</p>
    {
        protected S7SymbolTable(S7ObjectSet objectSet, System.UIntPtr hObject) : base(objectSet, hObject) { }
        protected S7SymbolTable()
        { }


        private void Dispose_()
        {
            CheckDisposed();
        }

        /// <summary>!!PUBLIC_API!!
        /// Provides access to the <i>IOfflineProgram</i> interface  of the program which received the object (see property <i>Parent</i>).
        /// </summary>
        public virtual IOfflineProgram OfflineProgram
        {
            get
            {
                CheckDisposed();
                // Only exactly one linked object is treated as the owning program; zero or several
                // links give null.
                S7ObjectArray li = LinkedObjects(1, 0);
                if (li.Count == 1)
                {
                    // The cast yields null if the linked object does not implement
                    // IOfflineProgram.
                    return GetInstance(li.Items.Value, li[0], ObjectSet) as IOfflineProgram;
                }
                { return null; };
            }
        }

        /// <summary>!!PUBLIC_API!!
        /// Provides all symbols.
        /// </summary>
        public virtual ISymbol[] Symbols
        {
            get
            {
                CheckDisposed();

                // Each call reads the links again from the native side and builds new wrappers, so
                // two calls return different arrays.
                S7ObjectArray s7Symbols = LinkedObjects(26, 0);
                int symbCount;
                ISymbol symb;
                System.Collections.Generic.List<ISymbol> symbolList = new System.Collections.Generic.List<ISymbol>();

                for (symbCount = 0; symbCount < s7Symbols.Count; symbCount++)
                {
                    symb = GetInstance(s7Symbols.Items.Value, s7Symbols[symbCount]) as ISymbol;
                    // Linked objects that are not symbols are skipped, so the result can be
                    // shorter than the link count, and it is empty rather than null when nothing
                    // matches.
                    if (symb != null)
                    {
                        symbolList.Add(symb);
                    }
                }
                return symbolList.ToArray();
            }
        }

        #region Dispose implementation
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only on an explicit dispose; the finally makes sure the base
            // releases the handle even if Dispose_ throws.
            if (disposing)
            {
                try
                {
                    Dispose_();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                // On the finalizer path only the base runs, so no other managed object is touched.
                base.Dispose(disposing);
            }
        }
        #endregion Dispose implementation
    }
}
