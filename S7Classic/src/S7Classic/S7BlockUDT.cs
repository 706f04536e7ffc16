/*
 * Represents a user-defined data type held as a native handle, sharing all storage and handle
 * logic with S7Block and reporting UDT as its block type. On the explicit path, disposal checks
 * this object first and lets the base release it in a finally block. The finalizer path goes to
 * the base alone.
 */
using System.ComponentModel;//for Description

namespace S7Classic
{
    internal class S7BlockUDT : S7Block, IBlockUDT
    //!
    //! \ingroup AutClassic	
    //!<p>
    //!user-defined data type
    //!</p>
    {
        protected S7BlockUDT(S7ObjectSet objectSet, System.UIntPtr hObject) : base(objectSet, hObject) { }
        protected S7BlockUDT()
        { }

        private void Dispose_()
        {
            CheckDisposed();
        }

        /// <summary>!!PUBLIC_API!!
        /// See base class : <i>IBlock</i>.
        /// </summary>
        public override BLOCKTYPE BlockType
        {
            get
            {
                CheckDisposed();
                // The value is a constant, so no native call is made to find the type.
                return BLOCKTYPE.UDT;
            }
        }

        #region Dispose implementation
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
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
                base.Dispose(disposing);
            }
        }
        #endregion Dispose implementation
    }
}
