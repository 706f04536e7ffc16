using System;

namespace S7Classic
{
    /// <summary>
    /// Wraps an object type code and holds no native resource, so Dispose releases nothing.
    /// </summary>
    class S7Type : IType, IDisposable
    {
        #region con/destructors
        public S7Type(int tObjectType)
        {
            m_tObjType = tObjectType;
        }
        #endregion

        #region implements IType
        public int op_Implicit()
        {
            return m_tObjType;
        }

        /// <summary>
        /// Reinterprets the code as unsigned, e.g. -1 becomes 4294967295.
        /// </summary>
        public virtual uint Id
        {
            get { return (uint)m_tObjType; }
        }

        private void ReleaseResources()
        {
            
        }
        #endregion

        #region fields, constants, properties, delegates, events
        int m_tObjType;
        #endregion

        #region implement IDisposable
        public void Dispose()
        {
            Dispose(true);      // Dispose of resources held by this instance.
            GC.SuppressFinalize(this);      // Suppress finalization of this disposed instance.
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //  If disposing equals true, dispose all managed and unmanaged resources.
                ReleaseResources();
            }
        }
        #endregion
    }
}
