/*
 * Models a system function block over a native handle, inheriting all state from S7Block and
 * fixing its type to SFC. The type getter checks disposal before answering. Dispose calls this
 * class's check first, then always the base, whatever Dispose_ does.
 */
using System.ComponentModel;//for Description

namespace S7Classic
{
    internal class S7BlockSFC : S7Block, IBlockSFC
    //!
    //! \ingroup AutCommon
    //!<p>
    //!system function
    //!</p>
    {
        protected S7BlockSFC(S7ObjectSet objectSet, System.UIntPtr hObject) : base(objectSet, hObject) { }
        protected S7BlockSFC()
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
                // The disposal check comes before the constant, so even this getter depends on the
                // object's disposed state.
                CheckDisposed();
                return BLOCKTYPE.SFC;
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
                // When disposing is false, Dispose_ is skipped and only the base cleanup runs.
                base.Dispose(disposing);
            }
        }
        #endregion Dispose implementation
    }
}
