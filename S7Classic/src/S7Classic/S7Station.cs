using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
	/// <summary>
	/// This class represents a station in the S7 Project Tree.
	/// </summary>
	internal unsafe class S7Station : S7Object, IStation
	{
		/// <summary>For internal use only.</summary>
		protected S7Station(S7ObjectSet objectSet, UIntPtr hObject)
			: base(objectSet, hObject)
		{
		}

		/// <summary>For internal use only.</summary>
		protected S7Station()
		{
		}

		private void DisposeManaged()
		{
			CheckDisposed();
		}

		/// <summary>
		/// The station type with the help of the enumeration <see cref="F:Siemens.Automation.AutomationTool.Interfaces.STATIONTYPE.Station_300" />, <see cref="F:Siemens.Automation.AutomationTool.Interfaces.STATIONTYPE.Station_400" /> or <see cref="F:Siemens.Automation.AutomationTool.Interfaces.STATIONTYPE.Station_WinAC" />.
		/// </summary>
		public virtual STATIONTYPE StationType
		{
			get
			{
				CheckDisposed();
				// The station type is the raw type id cast to the enum, so an id with no matching
				// member still passes through unchanged.
				return unchecked((STATIONTYPE)Type.Id);
			}
		}

		/// <summary>
		/// Parent project of this station within the S7 Project Tree.
		/// </summary>
		public virtual IProject Project
		{
			get
			{
				CheckDisposed();
				// The second argument narrows the linked objects; exactly one project must result,
				// otherwise null.
				S7ObjectArray s7ObjectArray = LinkedObjects(AutIds.RelStationProject, AutIds.TypeProject);
				if (s7ObjectArray.Count == 1)
				{
					return S7Object.GetInstance(ObjectSet, s7ObjectArray[0], typeof(S7Project)) as IProject;
				}
				return null;
			}
		}

		/// <summary>
		/// Modules of this station within the S7 Project Tree.
		/// </summary>
		public virtual IModule[] Modules
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(AutIds.RelStationModules, 0);
				List<IModule> list = new List<IModule>();
				for (int i = 0; i < s7ObjectArray.Count; i++)
				{
					// Linked objects that do not come back as IModule are skipped, so the array
					// can be shorter than the link count.
					IModule module = S7Object.GetInstance(ObjectSet, s7ObjectArray[i], typeof(S7Module)) as IModule;
					if (module != null)
					{
						list.Add(module);
					}
				}
				return list.ToArray();
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing)
		{
			if (fDisposing)
			{
				try
				{
					DisposeManaged();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
