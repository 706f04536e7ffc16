
/*
 * Stands for a block reported as UNKNOWN, built on S7Block but implementing no block-specific
 * interface. It exposes no variables. Construction and disposal follow the same pattern as the FC,
 * OB, SFC and UDT classes: handle and object set go to the base, and the base cleanup always runs
 * last.
 */
namespace S7Classic
{
    internal class S7BlockUnknown : S7Block
    //!
    //! \ingroup AutClassic
    //!<p>
    //!block of unknown type
    //!</p>
    {
        protected S7BlockUnknown(S7ObjectSet objectSet, System.UIntPtr hObject) : base(objectSet, hObject) { }
        protected S7BlockUnknown()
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
                return BLOCKTYPE.UNKNOWN;
            }
        }

        /// <summary>!!PUBLIC_API!!
        /// See base class : <i>IBlock</i>
        /// </summary>
        public override IVariable[] Variables
        {
            get
            {
                CheckDisposed();
                // This replaces the base list with a fresh empty array on each call, so callers
                // get no entries but never null.
                return new IVariable[] { };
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
                    // base.Dispose still runs if the check in Dispose_ throws.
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
