/*
 * Wraps an alarm-object handle and gives the way back from an alarm object to its header. This is
 * the reverse of S7AlarmHeader.Objects. Header calls CheckDisposed, follows one fixed native link,
 * and wraps the single target as S7AlarmHeader. Dispose uses the same guarded hand-off to the
 * S7Object base as the other wrappers.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
        // ---------------------------------------------------------------------
        // S7 classic alarm object
        // ---------------------------------------------------------------------

        internal class S7AlarmObject : S7Object, IAlarmObject
        {
            #region Protected constructors

            protected S7AlarmObject( S7ObjectSet objectSet, UIntPtr hObject ) :
                base( objectSet,
                      hObject )
            {
            } // S7AlarmObject

            // -----------------------------------------------------------------

            protected S7AlarmObject() :
                base()
            {
            } // S7AlarmObject

            #endregion

            #region Private methods

            // ---------------------------------------------------------------------

            private void DisposeManaged()
            {
                CheckDisposed();
            }

            #endregion

            #region Public properties

            // -------------------------------------------------------------
            // Interface IAlarmObject
            // -------------------------------------------------------------

            // -----------------------------------------------------------------
            // [P] IAlarmObject.Header
            // -----------------------------------------------------------------

            public virtual IAlarmHeader Header
            {
                get
                {
                    unsafe
                    {
                        CheckDisposed();
                        // Reads the links under relation 107 with the second argument 17960961;
                        // both numbers are passed through to the native layer unchanged.
                        S7ObjectArray linkedObjects = LinkedObjects( 107, 17960961 );
                        // Exactly one linked handle is required. That handle is always wrapped as
                        // S7AlarmHeader, whatever its native type.
                        if ( linkedObjects.Count == 1 )
                            return ( IAlarmHeader ) GetInstance(
                                                        ObjectSet,
                                                        linkedObjects[ 0 ],
                                                        typeof( S7AlarmHeader ) );
                        // Zero or several links give null.
                        return null;
                    }
                } // get
            } // Header

            #endregion

            #region Protected methods

            // -----------------------------------------------------------------
            // [P] IAlarmObject.Dispose
            // -----------------------------------------------------------------

            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
            {
                // The try/finally makes base.Dispose run even if DisposeManaged throws. The
                // non-disposing path skips DisposeManaged and goes straight to the base.
                if ( disposing )
                    // Execute object-specific cleanup code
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
        } // S7AlarmObject
    }
