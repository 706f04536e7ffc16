using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
    /// <summary>
    /// Entry point: opens a STEP 7 project by the path of its project file.
    /// </summary>
    public static class Project
    {
        /// <summary>
        /// Opens the project in a new object set. Returns null when the set cannot be opened or the
        /// file holds no readable project (e.g. a missing file). Disposing the project closes the set.
        /// </summary>
        public static unsafe IProject OpenProject(string path)
        {
            S7ObjectSet objectSet = new S7ObjectSet();
            if (objectSet.Open())
            {
                IntPtr pPath = Marshal.StringToHGlobalAnsi(path);
                try
                {
                    tagTOD* hProject = Module1.AUTOpenProject(objectSet.op_Implicit(), (sbyte*)pPath);
                    if (hProject != null)
                    {
                        return S7Object.GetInstance(objectSet, hProject, typeof(S7Project)) as IProject;
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(pPath);
                }
            }
            objectSet.Dispose();
            return null;
        }
    }

    /// <summary>
    /// This class represents the project, the root of the S7 Project Tree. It owns the object set
    /// it was opened in.
    /// </summary>
    internal unsafe class S7Project : S7Object, IProject
    {
        /// <summary>For internal use only.</summary>
        protected S7Project(S7ObjectSet objectSet, UIntPtr hObject)
            : base(objectSet, hObject)
        {
        }

        /// <summary>For internal use only.</summary>
        protected S7Project()
        {
        }

        /// <summary>
        /// Stations of this project within the S7 Project Tree.
        /// </summary>
        public virtual IStation[] Stations
        {
            get
            {
                CheckDisposed();
                List<IStation> list = new List<IStation>();
                using (S7ObjectArray s7ObjectArray = LinkedObjects(AutIds.RelProjectStations, 0))
                {
                    for (int i = 0; i < s7ObjectArray.Count; i++)
                    {
                        IStation station = S7Object.GetInstance(ObjectSet, s7ObjectArray[i], typeof(S7Station)) as IStation;
                        if (station != null)
                        {
                            list.Add(station);
                        }
                    }
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// Disposing the project closes its object set, which disposes every object of the project.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing)
        {
            S7ObjectSet objectSet = (fDisposing && !Disposed) ? m_ObjectSet : null;
            base.Dispose(fDisposing);
            if (objectSet != null)
            {
                objectSet.Dispose();
            }
        }
    }
}
