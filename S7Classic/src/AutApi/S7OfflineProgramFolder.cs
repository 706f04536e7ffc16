/*
 * Exposes the native Blocks folder of an offline S7 program through IOfflineProgramFolder. Program
 * follows the folder's program link, DBs and SDBs go through Blocks, and Find looks up one block
 * by type and number. Each property and method checks for disposal before using the handle. Each
 * native S7ObjectArray or S7Filter is disposed by a using block once the results have been
 * wrapped. The folder keeps no fields of its own, so every read queries the native links again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
    // ---------------------------------------------------------------------
    // S7 classic offline program folder (the "Blocks" folder)
    // ---------------------------------------------------------------------

    internal unsafe class S7OfflineProgramFolder : S7Object, IOfflineProgramFolder
    {
        #region Protected constructors

        /// <summary>
        /// Both constructors only forward to S7Object; there is no extra state to set up or
        /// release.
        /// </summary>
        protected S7OfflineProgramFolder( S7ObjectSet objectSet, UIntPtr hObject ) :
            base( objectSet,
                  hObject )
        {
        } // S7OfflineProgramFolder

        protected S7OfflineProgramFolder() :
            base()
        {
        } // S7OfflineProgramFolder

        #endregion

        #region Public properties

        // ---------------------------------------------------------------------
        // [P] IOfflineProgramFolder.Program
        // ---------------------------------------------------------------------

        public virtual IOfflineProgram Program
        {
            get
            {
                CheckDisposed();
                // The program is returned only when exactly one object is linked.
                using ( S7ObjectArray linkedObjects = LinkedObjects( AutIds.RelFolderProgram, 0 ) )
                {
                    if ( linkedObjects.Count == 1 )
                        return GetInstance( ObjectSet, linkedObjects[ 0 ], typeof( S7OfflineProgram ) ) as IOfflineProgram;
                }
                // Zero linked programs and several linked programs both give null, so callers
                // cannot tell the two cases apart.
                return null;
            } // get
        } // Program

        // ---------------------------------------------------------------------
        // [P] IOfflineProgramFolder.DBs / SDBs
        // ---------------------------------------------------------------------

        public virtual IBlockDB[] DBs
        {
            get
            {
                // An empty array, never null, comes back when the folder links no DBs, because
                // Blocks always returns its list as an array.
                return Blocks<IBlockDB>( AutIds.TypeDB, typeof( S7BlockDB ) );
            } // get
        } // DBs

        public virtual IBlockSDB[] SDBs
        {
            get
            {
                // Uses the same path as DBs but with the SDB object type and wrapper class.
                return Blocks<IBlockSDB>( AutIds.TypeSDB, typeof( S7BlockSDB ) );
            } // get
        } // SDBs

        #endregion

        #region Public methods

        // ---------------------------------------------------------------------
        // IOfflineProgramFolder.Find
        // ---------------------------------------------------------------------

        /// <summary>
        /// The block of that type and number in this folder, wrapped by the class of its type;
        /// null when there is none.
        /// </summary>
        public virtual IBlock Find( BLOCKTYPE blockType, ushort number )
        {
            CheckDisposed();
            int objType;
            Type type;
            switch ( blockType )
            {
                case BLOCKTYPE.OB:  objType = AutIds.TypeOB;  type = typeof( S7BlockOB );  break;
                case BLOCKTYPE.FB:  objType = AutIds.TypeFB;  type = typeof( S7BlockFB );  break;
                case BLOCKTYPE.FC:  objType = AutIds.TypeFC;  type = typeof( S7BlockFC );  break;
                case BLOCKTYPE.DB:  objType = AutIds.TypeDB;  type = typeof( S7BlockDB );  break;
                case BLOCKTYPE.SDB: objType = AutIds.TypeSDB; type = typeof( S7BlockSDB ); break;
                case BLOCKTYPE.SFB: objType = AutIds.TypeSFB; type = typeof( S7BlockSFB ); break;
                case BLOCKTYPE.SFC: objType = AutIds.TypeSFC; type = typeof( S7BlockSFC ); break;
                case BLOCKTYPE.UDT: objType = AutIds.TypeUDT; type = typeof( S7BlockUDT ); break;
                // Block types outside the eight listed return null before any native search is
                // made.
                default: return null;
            }
            using ( S7Filter filter = new S7Filter() )
            {
                // The filter matches on block number alone; the block type reaches the search as
                // objType in FindObject.
                filter.Add( false, AutIds.AttrBlockNumber, AutIds.FilterEqual, number, false, AutIds.FilterAnd );
                // The as cast turns a wrapper that is not an IBlock into null instead of throwing.
                return GetInstance( ObjectSet, FindObject( objType, filter ), type ) as IBlock;
            }
        } // Find

        #endregion

        #region Private methods

        // Linked blocks of one object type, in folder order.
        private T[] Blocks<T>( int objType, Type type ) where T : class
        {
            CheckDisposed();
            List<T> blocks = new List<T>();
            // The native array stays alive until every element has been wrapped, then the using
            // block disposes it.
            using ( S7ObjectArray linkedObjects = LinkedObjects( AutIds.RelFolderBlocks, objType ) )
            {
                for ( int index = 0; index < linkedObjects.Count; index++ )
                {
                    T block = GetInstance( ObjectSet, linkedObjects[ index ], type ) as T;
                    // Entries whose wrapper is not a T are skipped, so the result can be shorter
                    // than linkedObjects.Count.
                    if ( block != null )
                        blocks.Add( block );
                }
            }
            return blocks.ToArray();
        } // Blocks

        #endregion
    } // S7OfflineProgramFolder
}
