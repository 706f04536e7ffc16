/*
 * Wraps an integer handle to a relation-ID array held by Module1, forwarding each operation to an
 * AUTRelIDArray call on that handle. The instance owns its handle: op_Assign and Dispose both pass
 * it to AUTRelIDArrayDelete. Index-based reads and writes check only the upper bound against
 * AUTRelIDArraySize and return 0 or false past the end.
 */
using System;
using System.Runtime.InteropServices;

namespace S7Classic
{
    public class S7RelationArray : IDisposable
    {
        /// <summary>
        /// Zero means no array is held; ReleaseArray and op_Assign skip the delete call in that
        /// case.
        /// </summary>
        private int m_hRArray;
        /// <summary>
        /// Adopts an existing handle, which Dispose will later pass to AUTRelIDArrayDelete.
        /// </summary>
        public S7RelationArray(int hRArray)
        {
            m_hRArray = hRArray;
        }
        public S7RelationArray()
        {
            m_hRArray = Module1.AUTRelIDArrayCreate();
        }
        private void ReleaseArray()
        {
            // Zeroing the handle afterwards makes a second Dispose a no-op rather than a second
            // delete.
            if (m_hRArray != 0)
            {
                Module1.AUTRelIDArrayDelete(m_hRArray);
                m_hRArray = 0;
            }
        }
        /// <summary>
        /// Deletes the currently held array before taking over source, so the instance then owns
        /// source instead.
        /// </summary>
        public S7RelationArray op_Assign(int source)
        {
            if (m_hRArray != 0)
            {
                Module1.AUTRelIDArrayDelete(m_hRArray);
            }
            m_hRArray = source;
            return this;
        }
        public uint op_Subscript(int index)
        {
            // Only the upper bound is checked; with a size of 3, index 3 yields 0, so a stored 0
            // and an out-of-range read look the same.
            if (index < Module1.AUTRelIDArraySize(m_hRArray))
            {
                return (uint)Module1.AUTRelIDArrayGetAt(m_hRArray, index);
            }
            else
            {
                return 0;
            }
        }
        public int op_Implicit()
        {
            return m_hRArray;
        }
        public int Count
        {
            get
            {
                // Queried from Module1 on every access, not cached.
                return Module1.AUTRelIDArraySize(m_hRArray);
            }
        }
        public uint GetAt(int index)
        {
            int num;
            if (index < Module1.AUTRelIDArraySize(m_hRArray))
            {
                num = Module1.AUTRelIDArrayGetAt(m_hRArray, index);
            }
            else
            {
                num = 0;
            }
            return (uint)num;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Clear()
        {
            // True only when the Module1 call returns zero.
            return Module1.AUTRelIDArrayRemoveAll(m_hRArray) == 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Add(uint relId)
        {
            return Module1.AUTRelIDArrayAdd(m_hRArray, (int)relId) == 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(uint relId)
        {
            int i;
            i = 0;
            // Scans from the start and removes only the first element equal to relId, returning
            // true at once; later duplicates stay.
            while (i < Module1.AUTRelIDArraySize(m_hRArray))
            {
                int num;
                if (i < Module1.AUTRelIDArraySize(m_hRArray))
                {
                    num = Module1.AUTRelIDArrayGetAt(m_hRArray, i);
                }
                else
                {
                    num = 0;
                }
                if (num == (int)relId)
                {
                    if (i < Module1.AUTRelIDArraySize(m_hRArray))
                    {
                        Module1.AUTRelIDArrayRemoveAt(m_hRArray, i);
                    }
                    return true;
                }
                i++;
            }
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetAt(int index, uint relId)
        {
            // Past the end it returns false without writing; it does not grow the array.
            if (index < Module1.AUTRelIDArraySize(m_hRArray))
            {
                Module1.AUTRelIDArraySetAt(m_hRArray, index, (int)relId);
                return true;
            }
            else
            {
                return false;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveAt(int index)
        {
            if (index < Module1.AUTRelIDArraySize(m_hRArray))
            {
                Module1.AUTRelIDArrayRemoveAt(m_hRArray, index);
                return true;
            }
            else
            {
                return false;
            }
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The handle is released only on an explicit Dispose call.
            if (disposing)
            {
                ReleaseArray();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
