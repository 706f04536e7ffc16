/*
 * Wraps an alarm-header handle and exposes two navigations over its native links. Parent follows
 * one link and builds a wrapper whose class depends on the native object type of the target.
 * Objects follows another link and wraps every target as an alarm object. Both getters call
 * CheckDisposed first, pass fixed numeric relation arguments to LinkedObjects, and turn each
 * returned handle into a managed instance through GetInstance with the shared ObjectSet. Disposal
 * runs this class's check before handing off to the S7Object base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
        // ---------------------------------------------------------------------
        // S7 classic alarm header
        // ---------------------------------------------------------------------

        internal class S7AlarmHeader : S7Object, IAlarmHeader
        {
            #region Protected constructors

            protected S7AlarmHeader( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
            } // S7AlarmHeader

            // -----------------------------------------------------------------

            protected S7AlarmHeader() :
                base()
            {
            } // S7AlarmHeader

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                // Runs as the first step of Dispose(true), before base disposal. If CheckDisposed
                // throws here, the finally in Dispose still runs the base cleanup.
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // -------------------------------------------------------------
            // Interface IAlarmHeader
            // -------------------------------------------------------------

            // -----------------------------------------------------------------
            // [P] IAlarmHeader.Parent
            // -----------------------------------------------------------------

            public virtual IObject Parent
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // Asks the native layer for the objects linked under the numeric relation
                        // 89 (second argument 0); the numbers are passed through unchanged.
                        S7ObjectArray linkedObjects = LinkedObjects( 89, 0 );
                        // Only an unambiguous single link counts as the parent. GetParentType
                        // picks the wrapper class from the native type of that one handle.
                        if ( linkedObjects.Count == 1 )
                            return ( IObject ) GetInstance(
                                                   ObjectSet,
                                                   linkedObjects[ 0 ],
                                                   GetParentType( linkedObjects[ 0 ] ) );
                        // No link, or more than one, leaves the header without a parent; callers
                        // get null, not an exception.
                        return null;
                    }
                } // get
            } // Parent

            // -----------------------------------------------------------------
            // [P] IAlarmHeader.Objects
            // -----------------------------------------------------------------

            public virtual IAlarmObject[] Objects
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // Collects every handle linked under relation 106 with the second argument
                        // 17960962; an empty result gives an empty array, never null.
                        S7ObjectArray linkedObjects = LinkedObjects( 106, 17960962 );
                        List<IAlarmObject> alarmObjects = new List<IAlarmObject>();
                        IAlarmObject alarmObject;
                        for ( int index = 0; index < linkedObjects.Count; index++ )
                        {
                            // Each handle is wrapped as S7AlarmObject. The `as` cast yields null
                            // instead of throwing if GetInstance returns something that is not an
                            // IAlarmObject.
                            alarmObject = (GetInstance( ObjectSet,
                                                    linkedObjects[ index ],
                                                    typeof( S7AlarmObject ) ) as IAlarmObject);
                            // Null results are skipped, so the array can be shorter than
                            // linkedObjects.Count.
                            if (alarmObject != null)
                                alarmObjects.Add( alarmObject );
                        }
                        // A new array is built on every read; changes to it do not reach the
                        // native object.
                        return alarmObjects.ToArray();
                    }
                } // get
            } // Objects

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // S7AlarmHeader.GetParentType
            // -----------------------------------------------------------------

            unsafe private Type GetParentType( tagTOD* hObject )
            {
                // Maps the native object type of the parent handle to the managed wrapper class
                // GetInstance should build. Symbols, FB, SFB, DB and SDB blocks, and offline
                // programs are the six accepted parent kinds.
                switch ( S7API.AUTGetObjectType( hObject ) )
                {
                    case AutIds.TypeSymbol:
                        return typeof( S7Symbol );
                    case AutIds.TypeFB:
                        return typeof( S7BlockFB );
                    case AutIds.TypeSFB:
                        return typeof( S7BlockSFB );
                    case AutIds.TypeDB:
                        return typeof( S7BlockDB );
                    case AutIds.TypeSDB:
                        return typeof( S7BlockSDB );
                    case AutIds.TypeOfflineProgram:
                        return typeof( S7OfflineProgram );
                }
                // Any other type id falls through the switch and throws. In that case Parent
                // throws rather than returning null.
                throw new Exception( "Unknown alarm-header parent type" );
            } // GetParentType

            // -----------------------------------------------------------------
            // [P] IAlarmHeader.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
            {
                // With disposing true, the header's own check runs first, and the finally makes
                // sure base.Dispose still runs if that check throws. With false, only the base is
                // disposed and no managed code of this class runs.
                if ( disposing )
                    // Execute header-specific cleanup code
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
        } // S7AlarmHeader
    }
