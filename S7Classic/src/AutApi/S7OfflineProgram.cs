/*
 * Wraps an offline-program handle and exposes four single-target navigations: module, online
 * program, symbol table and program folder. Each getter calls CheckDisposed, asks LinkedObjects
 * for one AutIds relation, and returns a wrapper of a fixed class only when exactly one target
 * exists; otherwise it returns null. S7Block.Symbol depends on SymbolTable being an S7SymbolTable
 * to resolve block names. Disposal runs this class's check and then the S7Object base.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
        // ---------------------------------------------------------------------
        // S7 classic offline program
        // ---------------------------------------------------------------------

        internal class S7OfflineProgram : S7Object, IOfflineProgram
        {
            #region Protected constructors

            protected S7OfflineProgram( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
            } // S7OfflineProgram

            // -----------------------------------------------------------------

            protected S7OfflineProgram() :
                base()
            {
            } // S7OfflineProgram

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                // First step of Dispose(true); base cleanup still follows through the finally if
                // it throws.
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // ---------------------------------------------------------------------
            // [P] S7OfflineProgram.Module
            // ---------------------------------------------------------------------

            public virtual IModule Module
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // Each read asks the native layer again; no wrapper is cached in this
                        // class.
                        S7ObjectArray linkedObjects = LinkedObjects( AutIds.RelProgramModule, 0 );
                        // Only a single linked module is returned; zero or several links give
                        // null.
                        if ( linkedObjects.Count == 1 )
                            return ( IModule ) GetInstance(
                                                   ObjectSet,
                                                   linkedObjects[ 0 ],
                                                   typeof( S7Module ) );
                        return null;
                    }
                } // get
            } // Module

            // ---------------------------------------------------------------------
            // [P] S7OfflineProgram.OnlineProgram
            // ---------------------------------------------------------------------

            public virtual IOnlineProgram OnlineProgram
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // Follows the program's online counterpart through its own relation id.
                        S7ObjectArray linkedObjects = LinkedObjects( AutIds.RelProgramOnlineProgram, 0 );
                        // Exactly one link yields an S7OnlineProgram wrapper; otherwise the caller
                        // gets null.
                        if ( linkedObjects.Count == 1 )
                            return ( IOnlineProgram ) GetInstance(
                                                          ObjectSet,
                                                          linkedObjects[ 0 ],
                                                          typeof( S7OnlineProgram ) );
                        return null;
                    }
                } // get
            } // OnlineProgram

            // ---------------------------------------------------------------------
            // [P] S7OfflineProgram.SymbolTable
            // ---------------------------------------------------------------------

            public virtual ISymbolTable SymbolTable
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // The wrapper built here is an S7SymbolTable, which is what S7Block.Symbol
                        // needs for its as-cast to succeed.
                        S7ObjectArray linkedObjects = LinkedObjects( AutIds.RelProgramSymbolTable, 0 );
                        // Zero or several linked symbol tables give null, and block symbols then
                        // stay empty.
                        if ( linkedObjects.Count == 1 )
                            return ( ISymbolTable ) GetInstance(
                                                        ObjectSet,
                                                        linkedObjects[ 0 ],
                                                        typeof( S7SymbolTable ) );
                        return null;
                    }
                } // get
            } // SymbolTable

            // -----------------------------------------------------------------
            // [P] S7OfflineProgram.ProgramFolder
            // -----------------------------------------------------------------

            public virtual IOfflineProgramFolder ProgramFolder
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // This folder is the one whose Find is used when gathering variables of
                        // other blocks.
                        S7ObjectArray linkedObjects = LinkedObjects( AutIds.RelProgramFolder, 0 );
                        // Null unless exactly one folder is linked.
                        if ( linkedObjects.Count == 1 )
                            return ( IOfflineProgramFolder ) GetInstance(
                                                                 ObjectSet,
                                                                 linkedObjects[ 0 ],
                                                                 typeof( S7OfflineProgramFolder ) );
                        return null;
                    }
                } // get
            } // ProgramFolder

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // [P] S7OfflineProgram.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
            {
                // The program's check runs first; the finally makes sure S7Object's Dispose always
                // follows.
                if (disposing)
                    // Execute program-specific cleanup code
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
        } // S7OfflineProgram
    }
