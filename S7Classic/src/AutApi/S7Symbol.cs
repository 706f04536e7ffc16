/*
 * Wraps a symbol handle and exposes its text fields and two navigations. Address, Comment and
 * DataTypeText read native text attributes by AutIds key through GetTextAttribute. SymbolTable
 * follows one relation and returns a wrapper only for a single link. DataType builds a new
 * S7SymbolDataType around this symbol on each read. Disposal is the same guarded hand-off to
 * S7Object used by the other wrappers.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
        // ---------------------------------------------------------------------
        // S7 classic symbol
        // ---------------------------------------------------------------------

        internal class S7Symbol : S7Object, ISymbol
        {
            #region Protected constructors

            protected S7Symbol( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
            } // S7Symbol

            // -----------------------------------------------------------------

            protected S7Symbol() :
                base()
            {
            } // S7Symbol

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                // Runs before base disposal. If it throws, the finally in Dispose still disposes
                // the base.
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // ---------------------------------------------------------------------
            // [P] ISymbol.SymbolTable
            // ---------------------------------------------------------------------

            public virtual ISymbolTable SymbolTable
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // Follows the symbol-to-table link through the relation constant.
                        S7ObjectArray linkedObjects = LinkedObjects( AutIds.RelSymbolSymbolTable, 0 );
                        // A single link is wrapped as S7SymbolTable; zero or several give null.
                        if ( linkedObjects.Count == 1 )
                            return ( ISymbolTable ) GetInstance(
                                                        ObjectSet,
                                                        linkedObjects[ 0 ],
                                                        typeof( S7SymbolTable ) );
                        return null;
                    }
                } // get
            } // SymbolTable

            // ---------------------------------------------------------------------
            // [P] ISymbol.Address / ISymbol.Comment
            // ---------------------------------------------------------------------

            public virtual string Address
            {
                get
                {
                    // Read through the attribute key on every access, with no caching. Unlike
                    // DataType, this getter does not call CheckDisposed before the read.
                    return GetTextAttribute( AutIds.AttrSymbolAddress );
                } // get
            } // Address

            public virtual string Comment
            {
                get
                {
                    // Uses the shared comment attribute key rather than a symbol-specific one.
                    return GetTextAttribute( AutIds.AttrComment );
                } // get
            } // Comment

            /// <summary>
            /// Internal only: it exposes the raw data-type text without going through IDataType.
            /// </summary>
            internal string DataTypeText
            {
                get
                {
                    // Raw attribute text, read fresh on each access.
                    return GetTextAttribute( AutIds.AttrSymbolDataType );
                } // get
            } // DataTypeText

            // ---------------------------------------------------------------------
            // [P] ISymbol.DataType
            // ---------------------------------------------------------------------

            public virtual IDataType DataType
            {
                get
                {
                    CheckDisposed();
                    // A new S7SymbolDataType is built around this symbol on each read, so two
                    // reads never return the same instance.
                    return new S7SymbolDataType( this );
                } // get
            } // DataType

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // [P] S7Symbol.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
            {
                // The symbol check runs first; base.Dispose follows in the finally either way. The
                // non-disposing path goes straight to the base.
                if (disposing)
                    // Execute symbol-specific cleanup code
                    try
                    {
                        DisposeManaged();
                    }
                    finally
                    {
                        base.Dispose( disposing ); // Dispose base object
                    }
                else
                    base.Dispose( disposing );     // Dispose base object
            } // Dispose

            #endregion
        } // S7Symbol
    }
