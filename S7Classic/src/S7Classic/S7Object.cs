/*
 * Wraps one native object handle that belongs to an S7ObjectSet and reads its identity and
 * attributes through Module1's AUT calls. Most members first throw ObjectDisposedException once
 * the wrapper is disposed. With a null handle they return a neutral value (0, null, an empty
 * string or false) without calling native code. Wrappers are meant to come from GetInstance, which
 * looks the handle up in the set's registry so each handle has one wrapper. The set's Close later
 * disposes every registered wrapper, and Dispose only clears the wrapper's own references.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace S7Classic
{
    class S7Object : IObject, IDisposable
    {
        /// <summary>
        /// Raw native handle; null means no object, and it is set back to null by Release.
        /// </summary>
        protected unsafe tagTOD* m_hObject;
        /// <summary>
        /// Owning set, whose registry maps handles to wrappers; cleared on release.
        /// </summary>
        protected S7ObjectSet m_ObjectSet;
        /// <summary>
        /// Set by Release or by derived classes through Disposed; once true, most members throw.
        /// </summary>
        private bool m_bDisposed;

        #region IObject Members

        /// <summary>
        /// GetInstance calls this by reflection with exactly (S7ObjectSet, UIntPtr), so derived
        /// types need a constructor of that shape. The handle passes through ToUInt32 before it
        /// becomes a pointer.
        /// </summary>
        protected unsafe S7Object(S7ObjectSet s7ObjectSet, UIntPtr hObject)
        {
            m_bDisposed = false;
            m_hObject = (tagTOD*)hObject.ToUInt32();
            m_ObjectSet = s7ObjectSet;
        }

        /// <summary>
        /// Leaves the handle and set unset, so accessors give neutral values until a derived class
        /// fills them in.
        /// </summary>
        protected unsafe S7Object()
        {
            m_bDisposed = false;
            m_hObject = null;
        }

        /// <summary>
        /// Makes no native call; the handle stays with the native set, which S7ObjectSet.Close
        /// closes after disposing its wrappers.
        /// </summary>
        private unsafe void Release()
        {
            m_bDisposed = true;
            m_hObject = null;
            m_ObjectSet = null;
        }

        #region IObject Members

        public virtual unsafe string UniqueId
        {
            get
            {
                if (m_bDisposed)
                {
                    throw new ObjectDisposedException("Cannot access objects of a disposed project");
                }
                if (m_hObject != null)
                {
                    // Type id and object id as 8-digit uppercase hex, e.g. type id 5 and id 255
                    // give "0x00000005:0x000000FF".
                    return string.Format("0x{0:X8}", this.Type.Id) + string.Format(":0x{0:X8}", this.Id);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The object's name (native name attribute), e.g. "DB10" for a block.
        /// </summary>
        public virtual string Name
        {
            get
            {
                // GetTextAttribute makes a failed read come back as an empty string, and the
                // disposed check happens inside GetAttribute.
                return GetTextAttribute(AutIds.AttrName);
            }
        }

        public virtual uint Id
        {
            get
            {
                unsafe
                {
                    if (m_bDisposed)
                    {
                        throw new ObjectDisposedException("Cannot access objects of a disposed project");
                    }
                    if (m_hObject != null)
                    {
                        return (uint)Module1.AUTGetObjectID(m_hObject);
                    }
                    return 0u;
                }
            }
        }

        public virtual IType Type
        {
            get
            {
                unsafe
                {
                    if (m_bDisposed)
                    {
                        throw new ObjectDisposedException("Cannot access objects of a disposed project");
                    }
                    if (m_hObject != null)
                    {
                        // Builds a new S7Type on every read, so two reads give distinct objects.
                        return new S7Type(Module1.AUTGetObjectType(m_hObject));
                    }
                    return null;
                }
            }
        }

        public virtual uint UnitId
        {
            get
            {
                unsafe
                {
                    if (m_bDisposed)
                    {
                        throw new ObjectDisposedException("Cannot access objects of a disposed project");
                    }
                    if (m_hObject != null)
                    {
                        return (uint)Module1.AUTGetUnitID(m_hObject);
                    }
                    return 0u;
                }
            }
        }

        public virtual IType UnitType
        {
            get
            {
                unsafe
                {
                    if (m_bDisposed)
                    {
                        throw new ObjectDisposedException("Cannot access objects of a disposed project");
                    }
                    if (m_hObject != null)
                    {
                        return new S7Type(Module1.AUTGetUnitType(m_hObject));
                    }
                    return null;
                }
            }
        }

        public virtual uint EnvironmentId
        {
            get
            {
                unsafe
                {
                    if (m_bDisposed)
                    {
                        throw new ObjectDisposedException("Cannot access objects of a disposed project");
                    }
                    if (m_hObject != null)
                    {
                        return (uint)Module1.AUTGetEnvID(m_hObject);
                    }
                    return 0u;
                }
            }
        }

        public virtual IType EnvironmentType
        {
            get
            {
                unsafe
                {
                    if (m_bDisposed)
                    {
                        throw new ObjectDisposedException("Cannot access objects of a disposed project");
                    }
                    if (m_hObject != null)
                    {
                        return new S7Type(Module1.AUTGetEnvType(m_hObject));
                    }
                    return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Fills the caller's buffer of bufferLength bytes; true only when the native call returns
        /// 0. With a null handle nothing is written and the result is false.
        /// </summary>
        public unsafe bool GetAttribute(int tAttrID, byte* pBuffer, int bufferLength)
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("Cannot access objects of a disposed project");
            }
            if (m_hObject != null && Module1.AUTGetLongBinaryAttribute(m_hObject, tAttrID, (sbyte*)pBuffer, bufferLength) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes through pValue; its content is only meaningful when the result is true.
        /// </summary>
        public unsafe bool GetAttribute(int tAttrID, short* pValue)
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("Cannot access objects of a disposed project");
            }
            if (m_hObject != null && Module1.AUTGetShortAttribute(m_hObject, tAttrID, pValue) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same contract as the short overload, for a 32-bit value.
        /// </summary>
        public unsafe bool GetAttribute(int tAttrID, int* pValue)
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("Cannot access objects of a disposed project");
            }
            if (m_hObject != null && Module1.AUTGetLongAttribute(m_hObject, tAttrID, pValue) == 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region S7Object Members

        /// <summary>
        /// A text attribute, or an empty string when the object has none.
        /// </summary>
        protected unsafe string GetTextAttribute(int tAttrID)
        {
            // The 1024-byte stack buffer is freed on return; PtrToStringAnsi copies up to the
            // first zero byte into a managed string first. The same size is passed as the limit.
            byte* buffer = stackalloc byte[1024];
            if (GetAttribute(tAttrID, buffer, 1024))
            {
                return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(buffer));
            }
            return string.Empty;
        }

        /// <summary>
        /// One wrapper per native handle: the one already registered in the set, otherwise a new
        /// wrapper of the given type (through its (S7ObjectSet, UIntPtr) constructor), registered.
        /// A null handle gives null.
        /// </summary>
        internal static unsafe S7Object GetInstance(S7ObjectSet objectSet, tagTOD* hObject, Type type)
        {
            if (hObject == null)
            {
                return null;
            }
            // Keyed by the handle address as UIntPtr, the same key AddInstance builds from
            // op_Explicit.
            S7Object instance = objectSet.GetInstance(new UIntPtr(hObject));
            if (instance == null)
            {
                // NonPublic binding lets protected or internal constructors be found; a type
                // without a matching constructor makes Activator throw, and one not deriving from
                // S7Object fails the cast.
                instance = (S7Object)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                                                              null, new object[] { objectSet, new UIntPtr(hObject) }, null);
                // Registering means later lookups for this handle return this wrapper and Close
                // disposes it.
                objectSet.AddInstance(instance);
            }
            return instance;
        }

        public bool Disposed
        {
            get
            {
                return m_bDisposed;
            }
            // Lets derived classes mark the wrapper disposed without clearing its fields.
            protected set
            {
                m_bDisposed = value;
            }
        }

        /// <summary>
        /// Same check as the inline ones above, for derived classes.
        /// </summary>
        protected void CheckDisposed()
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("Cannot access objects of a disposed project");
            }
        }

        protected S7ObjectSet ObjectSet
        {
            get
            {
                if (m_bDisposed)
                {
                    throw new ObjectDisposedException("Cannot access objects of a disposed project");
                }
                return m_ObjectSet;
            }
        }

        #endregion

        protected unsafe tagTOD* FindObject(int objType, S7Filter s7Filter)
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("Cannot access objects of a disposed project");
            }
            if (m_hObject != null)
            {
                // Returns a raw handle; pass it to GetInstance to get the shared wrapper.
                return Module1.AUTFindObject(objType, m_hObject, s7Filter.op_Implicit());
            }
            return null;
        }

        protected unsafe S7ObjectArray LinkedObjects(uint relId, int objType)
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("Cannot access objects of a disposed project");
            }
            // Creates a new native array; the caller receives it, and its Dispose deletes that
            // array. It is returned whether or not the native call reports 0.
            S7ObjectArray linkedObjects = new S7ObjectArray();
            if (m_hObject != null && Module1.AUTGetLinkedObjects(m_hObject, (int)relId, objType, linkedObjects.op_Implicit()) == 0)
            {
                return linkedObjects;
            }
            return linkedObjects;
        }

        /// <summary>
        /// Exposes the raw handle; AddInstance uses it as the registry key, so registering a
        /// disposed wrapper throws here.
        /// </summary>
        [SpecialName]
        public unsafe tagTOD* op_Explicit()
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("Cannot access objects of a disposed project");
            }
            return m_hObject;
        }

        /// <summary>
        /// Only the disposing path releases; there is no finalizer here, so false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Release();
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
