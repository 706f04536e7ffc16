/*
 * Wraps a native object array held as an int handle, where 0 means no array. The parameterless
 * constructor creates a native array, and the int constructor adopts an existing handle. Indexed
 * members check only the upper bound against the current native size, returning null or false past
 * the end. Dispose and op_Assign delete the array currently held.
 */
using System;
using System.Runtime.InteropServices;

namespace S7Classic
{
    class S7ObjectArray : IDisposable
    {
        /// <summary>
        /// 0 means nothing is held, and deletion is skipped.
        /// </summary>
        private int m_hOArray;

        public S7ObjectArray(int hOArray)
        {
            m_hOArray = hOArray;
        }

        public S7ObjectArray()
        {
            m_hOArray = Module1.AUTObjectArrayCreate();
        }

        /// <summary>
        /// Deletes the array held now before taking source, so the wrapper holds at most one array.
        /// </summary>
        public S7ObjectArray op_Assign(int source)
        {
            if (m_hOArray != 0)
            {
                Module1.AUTObjectArrayDelete(m_hOArray);
            }
            m_hOArray = source;
            return this;
        }

        public int op_Implicit()
        {
            return m_hOArray;
        }

        /// <summary>
        /// Only the upper bound is checked: with size 3, index 3 gives null.
        /// </summary>
        public unsafe tagTOD* this[int index]
        {
            get
            {
                if (index < Module1.AUTObjectArraySize(m_hOArray))
                {
                    return Module1.AUTObjectArrayGetAt(m_hOArray, index);
                }
                return null;
            }
        }

        public int Count
        {
            get
            {
                return Module1.AUTObjectArraySize(m_hOArray);
            }
        }

        /// <summary>
        /// True when the native call returns 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Clear()
        {
            return Module1.AUTObjectArrayRemoveAll(m_hOArray) == 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Add(tagTOD* hObject)
        {
            return Module1.AUTObjectArrayAdd(m_hOArray, hObject) == 0;
        }

        /// <summary>
        /// Returns true once the bound check passes; the native call's own result is not consulted.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetAt(int index, tagTOD* hObject)
        {
            if (index < Module1.AUTObjectArraySize(m_hOArray))
            {
                Module1.AUTObjectArraySetAt(m_hOArray, index, hObject);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same bound rule as SetAt; later elements may shift, so re-read Count afterwards.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveAt(int index)
        {
            if (index < Module1.AUTObjectArraySize(m_hOArray))
            {
                Module1.AUTObjectArrayRemoveAt(m_hOArray, index);
                return true;
            }
            return false;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeleteArray();
            }
        }

        /// <summary>
        /// Zeroing the handle makes a second Dispose do nothing.
        /// </summary>
        private void DeleteArray()
        {
            if (m_hOArray != 0)
            {
                Module1.AUTObjectArrayDelete(m_hOArray);
                m_hOArray = 0;
            }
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
