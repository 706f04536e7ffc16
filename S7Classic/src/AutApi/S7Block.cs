/*
 * Models program blocks over native handles and collects block interface variables. S7Block is the
 * shared abstract base: it resolves the owning program folder through a native link and looks up
 * and caches its symbolic name via folder, program and symbol table. Variables builds a fresh
 * S7Variables helper around the block on every read. That helper can find another block of a given
 * type and number in the same folder and take its INPUT, OUTPUT, INOUT and STATIC variables,
 * re-pointing each at the asking block. The sealed-style subclasses FB, SFB, DB and SDB only fix
 * BlockType and chain disposal through S7Block to S7Object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
        // ---------------------------------------------------------------------
        // Block variables
        // ---------------------------------------------------------------------

        internal partial class S7Variables
        {
            /// <summary>
            /// The object this helper works for. It is only useful as a block: Block and
            /// GetVariables treat any non-IBlock as having no block and no variables.
            /// </summary>
            private S7Object m_Object;

            public S7Variables( S7Object @object )
            {
                m_Object = @object;
            } // S7Variables

            // -----------------------------------------------------------------
            // [P] S7Variables.Block
            // -----------------------------------------------------------------

            public IBlock Block
            {
                get
                {
                    // Returns null, not an exception, when the wrapped object is not a block.
                    return ( m_Object as IBlock );
                } // get
            } // Block

            // -----------------------------------------------------------------
            // [P] S7Variables.Variables
            // -----------------------------------------------------------------

            public IVariable[] Variables
            {
                get
                {
                    // Computed on each read through GetVariables; nothing is cached in this
                    // helper.
                    return GetVariables();
                } // get
            } // Variables

            #region Private methods

            // -----------------------------------------------------------------
            // S7Variables.GetVariables[ Overloads ]
            // -----------------------------------------------------------------

            private IVariable[] GetVariables( BLOCKTYPE blockType, ushort blockNumber )
            {
                // The result starts empty, so every failed step below (not a block, no folder,
                // block not found, no variables) ends in an empty array rather than null.
                List<IVariable> variables = new List<IVariable>();
                if ( m_Object is IBlock )
                {
                    // The search is limited to the program folder of the wrapped block, so the
                    // named block must live in the same folder.
                    IOfflineProgramFolder programFolder = (m_Object as IBlock).ProgramFolder;
                    if ( programFolder != null )
                    {
                        // Looks up the block by the type and number passed in, which may differ
                        // from the wrapped block's own type and number.
                        IBlock block = programFolder.Find(
                                           blockType,
                                           blockNumber );
                        if ( block != null )
                        {
                            IVariable[] blockVariables = block.Variables;
                            if ( blockVariables != null )
                            {
                                for ( int index = 0; index < blockVariables.Length; index++ )
                                {
                                    IVariable variable = blockVariables[ index ];
                                    // Only four sections are kept; a variable in any other section
                                    // is skipped.
                                    switch ( variable.Section )
                                    {
                                        case SECTION.INPUT:
                                        case SECTION.OUTPUT:
                                        case SECTION.INOUT:
                                        case SECTION.STATIC:
                                            (( S7Variable ) variable).Block = ( m_Object as IBlock );
                                            variables.Add( variable );
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Returns a new array built only from the kept variables, in the order the found
                // block listed them.
                return variables.ToArray();
            } // GetVariables[ Overloads ]

            #endregion
        } // S7Variables

        // ---------------------------------------------------------------------

        // ---------------------------------------------------------------------
        // S7 classic block
        // ---------------------------------------------------------------------

        internal abstract class S7Block : S7Object, IBlock
        {
            #region Private data section

            /// <summary>
            /// Cache for the symbolic name. Null means not looked up yet; an empty string means the
            /// lookup ran and found nothing usable.
            /// </summary>
            private string m_Symbol;

            #endregion

            #region Protected constructors

            protected S7Block( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
                // If the body throws, the flag stays false and the finally disposes the base
                // object before the exception leaves. A failed constructor then does not leave a
                // live base handle behind.
                var success = false;
                try
                {
                    m_Symbol = null;
                    success = true;
                }
                finally
                {
                    if (success == false)
                        base.Dispose( true );
                }
            } // S7Block

            // -----------------------------------------------------------------

            protected S7Block() :
                base()
            {
                // Same guard as the handle constructor, for the parameterless path.
                var success = false;
                try
                {
                    m_Symbol = null;
                    success = true;
                }
                finally
                {
                    if (success == false)
                        base.Dispose( true );
                }
            } // S7Block

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                // Runs after each subclass's own DisposeManaged, because the subclass Dispose
                // calls this class's Dispose from its finally.
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // -------------------------------------------------------------
            // Interface IBlock
            // -------------------------------------------------------------

            public abstract BLOCKTYPE BlockType { get; }

            // ---------------------------------------------------------------------
            // [P] IBlock.ProgramFolder
            // ---------------------------------------------------------------------

            public virtual IOfflineProgramFolder ProgramFolder
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // Follows the block-to-folder link; exactly one link is needed to return a
                        // folder.
                        S7ObjectArray linkedObjects = LinkedObjects( AutIds.RelBlockFolder, 0 );
                        if ( linkedObjects.Count == 1 )
                            return ( IOfflineProgramFolder ) GetInstance(
                                                                 ObjectSet,
                                                                 linkedObjects[ 0 ],
                                                                 typeof( S7OfflineProgramFolder ) );
                        // No folder link, or several, gives null. Symbol and S7Variables then fall
                        // back to their empty results.
                        return null;
                    }
                } // get
            } // ProgramFolder

            // ---------------------------------------------------------------------
            // [P] IBlock.Symbol
            // ---------------------------------------------------------------------

            public virtual string Symbol
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // The lookup below runs only on the first read, or while the cache is
                        // still null.
                        if ( m_Symbol == null )
                        {
                            // Set before the lookup so that any missing link leaves an empty
                            // string cached. If AbsolutToSymbol throws, the empty string also
                            // stays, and later reads return it without retrying.
                            m_Symbol = string.Empty;
                            IOfflineProgram program;
                            IOfflineProgramFolder programFolder = ProgramFolder;
                            if ( programFolder != null )
                            {
                                program = programFolder.Program;
                                if ( program != null )
                                {
                                    // Only an S7SymbolTable can translate; any other ISymbolTable
                                    // implementation leaves the name empty.
                                    S7SymbolTable symbolTable = program.SymbolTable as S7SymbolTable;
                                    // Converts this block's Name through the symbol table. If that
                                    // call returns null, the cache is unset again and the next
                                    // read repeats the lookup.
                                    if (symbolTable != null)
                                        m_Symbol = symbolTable.AbsolutToSymbol( Name );
                                }
                            }
                        }
                        return m_Symbol;
                    }
                } // get
            } // Symbol

            // ---------------------------------------------------------------------
            // [P] S7Block.Variables
            // ---------------------------------------------------------------------

            public virtual IVariable[] Variables
            {
                get
                {
                    CheckDisposed();
                    // A new S7Variables is built around this block on each read, so the list is
                    // recomputed every time.
                    return new S7Variables( this ).Variables;
                } // get
            } // Variables

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // [P] S7Block.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
            {
                // The try/finally passes control to S7Object's Dispose even when this class's
                // check throws. With disposing false, the base is called directly and no managed
                // check runs.
                if (disposing)
                    // Execute block-specific cleanup code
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
        } // S7Block

        // ---------------------------------------------------------------------

        // ---------------------------------------------------------------------
        // S7 classic function block
        // ---------------------------------------------------------------------

        internal class S7BlockFB : S7Block, IBlockFB
        {
            #region Protected constructors

            protected S7BlockFB( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
            } // S7BlockFB

            // -----------------------------------------------------------------

            protected S7BlockFB() :
                base()
            {
            } // S7BlockFB

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                // Each private DisposeManaged runs only its own class's step. A full Dispose(true)
                // on an FB runs this check, then S7Block's, then the S7Object base, so
                // CheckDisposed is reached twice.
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // -------------------------------------------------------------
            // Interface IBlock
            // -------------------------------------------------------------

            public override BLOCKTYPE BlockType
            {
                get
                {
                    // BlockType still calls CheckDisposed, so a disposed FB is handled by that
                    // check rather than reporting FB.
                    CheckDisposed();
                    return BLOCKTYPE.FB;
                } // get
            } // BlockType

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // [P] S7BlockFB.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
            {
                // Subclass step first, then S7Block.Dispose in the finally, which in turn ends in
                // S7Object.
                if (disposing)
                    // Execute block-specific cleanup code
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
        } // S7BlockFB

        // ---------------------------------------------------------------------

        // ---------------------------------------------------------------------
        // S7 classic system function block
        // ---------------------------------------------------------------------

        internal class S7BlockSFB : S7Block, IBlockSFB
        {
            #region Protected constructors

            protected S7BlockSFB( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
            } // S7BlockSFB

            // -----------------------------------------------------------------

            protected S7BlockSFB() :
                base()
            {
            } // S7BlockSFB

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                // Same chain as the FB: this check, then S7Block's, then the base.
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // -------------------------------------------------------------
            // Interface IBlock
            // -------------------------------------------------------------

            public override BLOCKTYPE BlockType
            {
                get
                {
                    // Constant result after the disposal check.
                    CheckDisposed();
                    return BLOCKTYPE.SFB;
                } // get
            } // BlockType

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // [P] S7BlockSFB.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
            {
                // Guarded hand-off to S7Block.Dispose, as in the other block subclasses.
                if (disposing)
                    // Execute block-specific cleanup code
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
        } // S7BlockSFB

        // ---------------------------------------------------------------------

        // ---------------------------------------------------------------------
        // S7 classic data block
        // ---------------------------------------------------------------------

        internal class S7BlockDB : S7Block, IBlockDB
        {
            #region Protected constructors

            protected S7BlockDB( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
            } // S7BlockDB

            // -----------------------------------------------------------------

            protected S7BlockDB() :
                base()
            {
            } // S7BlockDB

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                // Runs before S7Block's own DisposeManaged in the disposal chain.
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // -------------------------------------------------------------
            // Interface IBlock
            // -------------------------------------------------------------

            public override BLOCKTYPE BlockType
            {
                get
                {
                    // Constant result after the disposal check.
                    CheckDisposed();
                    return BLOCKTYPE.DB;
                } // get
            } // BlockType

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // [P] S7BlockDB.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
            {
                // Guarded hand-off to S7Block.Dispose; the non-disposing path skips both
                // class-level checks.
                if (disposing)
                    // Execute block-specific cleanup code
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
        } // S7BlockDB

        // ---------------------------------------------------------------------

        // ---------------------------------------------------------------------
        // S7 classic system data block
        // ---------------------------------------------------------------------

        internal class S7BlockSDB : S7Block, IBlockSDB
        {
            #region Protected constructors

            protected S7BlockSDB( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
            } // S7BlockSDB

            // -----------------------------------------------------------------

            protected S7BlockSDB() :
                base()
            {
            } // S7BlockSDB

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                // First step of the SDB disposal chain, before S7Block's step and the base.
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // -------------------------------------------------------------
            // Interface IBlock
            // -------------------------------------------------------------

            public override BLOCKTYPE BlockType
            {
                get
                {
                    // Constant result after the disposal check.
                    CheckDisposed();
                    return BLOCKTYPE.SDB;
                } // get
            } // BlockType

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // [P] S7BlockSDB.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
            {
                // Guarded hand-off to S7Block.Dispose.
                if (disposing)
                    // Execute block-specific cleanup code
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
        } // S7BlockSDB
    }
