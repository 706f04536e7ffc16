/*
 * Wraps an integer filter handle from the native API. The parameterless constructor creates a new
 * handle, and the other constructor adopts an existing one. ReleaseFilter and Dispose destroy the
 * handle and set the field to zero, so releasing a second time does nothing. Add passes one
 * numeric condition to the native filter, turning the bool parenthesis flags into 1 or 0 and
 * casting the unsigned arguments to signed values.
 */
using System;

namespace S7Classic
{
    class S7Filter : IDisposable
    {
        #region ctor/dtor
        public S7Filter(int hFilter)
        {
            m_hFilter = hFilter;
        }

        public S7Filter()
        {
            m_hFilter = SWIG_C_API.AUTCreateFilter();
        }
        #endregion

        #region control-part

        private void ReleaseFilter()
        {
            if (m_hFilter != 0)
            {
                SWIG_C_API.AUTDestroyFilter(m_hFilter);
                m_hFilter = 0;
            }
        }

        /// <summary>
        /// Destroys the handle currently held, if any, and then takes over source. From then on
        /// this instance owns source and destroys it on dispose, so the caller must not destroy it
        /// too.
        /// </summary>
        public S7Filter op_Assign(int source)
        {
            if (m_hFilter != 0)
            {
                SWIG_C_API.AUTDestroyFilter(m_hFilter);
            }

            m_hFilter = source;
            return this;
        }

        /// <summary>
        /// Returns the raw handle without giving up ownership, so the value stops being valid once
        /// this instance is disposed or reassigned.
        /// </summary>
        public int op_Implicit()
        {
            return m_hFilter;
        }


        /// <summary>
        /// Zero means no handle is held. ReleaseFilter, op_Assign and Dispose all check for zero
        /// before calling AUTDestroyFilter.
        /// </summary>
        int m_hFilter;

        #region IDisposable Member

        public void Dispose()
        {
            Dispose(true);      // Dispose of resources held by this instance.
            GC.SuppressFinalize(this);      // Suppress finalization of this disposed instance.
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_hFilter != 0)
                {
                    SWIG_C_API.AUTDestroyFilter(m_hFilter);
                    m_hFilter = 0;
                }
            }
        }

        #endregion
        #endregion

        #region Public Methods

        public bool Add(bool bParOpen, uint attribId, uint op1Id, uint value, bool bParClose, ushort op2Id)
        {
            // Returns true only when a handle is held and the native call returns 0. In an
            // unchecked context, uint values above int.MaxValue wrap to negative ints, and an
            // op2Id above short.MaxValue wraps to a negative short.
            if (m_hFilter != 0)
                if (SWIG_C_API.AUTAddFilterNumItem(m_hFilter,
                                               (bParOpen ? 1 : 0),
                                               (int)attribId,
                                               (int)op1Id,
                                               (int)value,
                                               (bParClose ? 1 : 0),
                                               (short)op2Id) == 0)
                    return true;
                else
                    return false;
            else
                return false;
        }

        #endregion
    }
}
