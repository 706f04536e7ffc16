using System;
using System.ComponentModel;//for Description

namespace S7Classic
{
    /// <summary>
    /// Symbol table of a program; wraps a native handle held by the base object and is released
    /// through Dispose.
    /// </summary>
    internal unsafe class S7SymbolTable : S7Object, ISymbolTable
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
                S7ObjectArray linkedObjects = LinkedObjects(AutIds.RelSymbolTableProgram, 0);
                if (linkedObjects.Count == 1)
                {
                    // The cast yields null if the linked object does not implement
                    // IOfflineProgram.
                    return GetInstance(ObjectSet, linkedObjects[0], typeof(S7OfflineProgram)) as IOfflineProgram;
                }
                return null;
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
                S7ObjectArray s7Symbols = LinkedObjects(AutIds.RelSymbolTableSymbols, 0);
                int symbCount;
                ISymbol symb;
                System.Collections.Generic.List<ISymbol> symbolList = new System.Collections.Generic.List<ISymbol>();

                for (symbCount = 0; symbCount < s7Symbols.Count; symbCount++)
                {
                    symb = GetInstance(ObjectSet, s7Symbols[symbCount], typeof(S7Symbol)) as ISymbol;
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

        /// <summary>
        /// Name of the symbol whose address is the given absolute name; blanks are ignored on both
        /// sides, so "DB10" finds the symbol at "DB 10". Empty when no symbol has that address.
        /// </summary>
        public virtual string AbsolutToSymbol(string absolute)
        {
            CheckDisposed();
            string wanted = absolute.Replace(" ", string.Empty);
            foreach (ISymbol symbol in Symbols)
            {
                if (string.Compare(symbol.Address.Replace(" ", string.Empty), wanted, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return symbol.Name;
                }
            }
            return string.Empty;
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
