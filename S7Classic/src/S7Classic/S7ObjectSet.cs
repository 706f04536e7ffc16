/*
 * Owns a native object set and a registry from native handle to S7Object wrapper, so each handle
 * maps to one wrapper. Open creates both, and Close disposes the wrappers, drops the registry and
 * closes the native set. Dispose closes only if the set is open. The registry exists only between
 * Open and Close. GetInstance tolerates its absence, while AddInstance and Close need it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace S7Classic
{
    partial class S7ObjectSet : IDisposable
    {
        /// <summary>
        /// Null until Open succeeds and again after Close.
        /// </summary>
        private unsafe void* m_hOSet;
        private Dictionary<UIntPtr, S7Object> m_Instances;

        public unsafe S7ObjectSet()
        {
            m_hOSet = null;
            m_Instances = null;
        }

        public unsafe void* op_Implicit()
        {
            return m_hOSet;
        }

        /// <summary>
        /// Succeeds only when not already open and the native call returns a non-null set;
        /// otherwise false.
        /// </summary>
        public unsafe bool Open()
        {
            if (m_hOSet == null)
            {
                m_hOSet = Module1.AUTOpenObjectSet(3);
                if (m_hOSet != null)
                {
                    m_Instances = new Dictionary<UIntPtr, S7Object>();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires Open. A handle already registered keeps its existing wrapper and gives false.
        /// </summary>
        public unsafe bool AddInstance(S7Object @object)
        {
            UIntPtr hObject = new UIntPtr(@object.op_Explicit());
            if (!m_Instances.ContainsKey(hObject))
            {
                m_Instances.Add(hObject, @object);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The wrapper registered for a handle, or null.
        /// </summary>
        public S7Object GetInstance(UIntPtr hObject)
        {
            S7Object instance;
            if (m_Instances != null && m_Instances.TryGetValue(hObject, out instance))
            {
                return instance;
            }
            return null;
        }

        /// <summary>
        /// Disposes every wrapper of the set, drops the instance map and closes the native set.
        /// </summary>
        public unsafe void Close()
        {
            // S7Object.Dispose clears only the wrapper's own fields, so the map is not changed
            // during this loop.
            foreach (S7Object instance in m_Instances.Values)
            {
                if (!instance.Disposed)
                {
                    instance.Dispose();
                }
            }
            m_Instances = null;
            // By now every wrapper has had its handle cleared, before the native set goes away.
            Module1.AUTCloseObjectSet(m_hOSet);
            m_hOSet = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseIfOpen();
            }
        }

        /// <summary>
        /// Makes Dispose harmless after Close or when Open never succeeded.
        /// </summary>
        private unsafe void CloseIfOpen()
        {
            if (m_hOSet != null)
                Close();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
