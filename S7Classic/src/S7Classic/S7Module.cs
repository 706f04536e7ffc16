using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
	/// <summary>
	/// This class represents a module in a station of the S7 Project Tree.
	/// </summary>
	internal unsafe class S7Module : S7Object, IModule
	{
		/// <summary>For internal use only.</summary>
		protected S7Module(S7ObjectSet objectSet, UIntPtr hObject)
			: base(objectSet, hObject)
		{
		}

		/// <summary>For internal use only.</summary>
		protected S7Module()
		{
		}
		
		/// <summary>
		/// CheckDisposed runs before base disposal, so disposing an instance that is already
		/// disposed goes through that check first.
		/// </summary>
		private void DisposeManaged()
		{
			CheckDisposed();
		}

		/// <summary>
		/// Returns true if this module is a CPU (native CPU attribute).
		/// </summary>
		public virtual bool IsCpu
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				short isCpu = 0;
				return GetAttribute(AutIds.AttrIsCpu, &isCpu) && isCpu != 0;
			}
		}

		/// <summary>
		/// System type of this module (native attribute); SYSTEM_UNKNOWN when it has none.
		/// </summary>
		public virtual SYSTEMTYPE SystemType
		{
			get
			{
				int systemType = 0;
				GetAttribute(AutIds.AttrSystemType, &systemType);
				return (SYSTEMTYPE)systemType;
			}
		}

		/// <summary>
		/// Returns true if this module is a software module.
		/// </summary>
		public virtual bool IsSoftware
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				CheckDisposed();
				return SystemType == SYSTEMTYPE.SYSTEM_PC;
			}
		}

		/// <summary>
		/// Returns true if this module is a HMI Gate.
		/// </summary>
		public virtual bool IsHmiGate
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				CheckDisposed();
				// Two module type ids count as an HMI gate; every other id returns false.
				if (Type.Id != 1335368u && Type.Id != 1335367u)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Returns true if this module is a CNC NCU.
		/// </summary>
		public virtual bool IsNc
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				CheckDisposed();
				// Two module type ids count as an NC; every other id returns false.
				if (Type.Id != 19792402u && Type.Id != 19792403u)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Parent station of this module within the S7 Project Tree.
		/// </summary>
		public virtual IStation Station
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(AutIds.RelModuleStation, 0);
				// The station is returned only when exactly one object is linked; none or several
				// give null.
				if (s7ObjectArray.Count == 1)
				{
					return S7Object.GetInstance(ObjectSet, s7ObjectArray[0], typeof(S7Station)) as IStation;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the corrensponding IOnlineProgram if this module is an accessible online module.
		/// </summary>
		public virtual IOnlineProgram OnlineProgram
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(AutIds.RelModuleOnlineProgram, 0);
				if (s7ObjectArray.Count == 1)
				{
					// GetInstance may return an object that is not an IOnlineProgram, in which
					// case the as-cast yields null.
					return S7Object.GetInstance(ObjectSet, s7ObjectArray[0], typeof(S7OnlineProgram)) as IOnlineProgram;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the offline program of the online program the module is in contact with.
		/// </summary>
		public virtual IOfflineProgram OfflineProgram
		{
			get
			{
				CheckDisposed();
				// Null when the module has no single linked online program; otherwise the offline
				// program comes from that online program.
				IOnlineProgram onlineProgram = OnlineProgram;
				if (onlineProgram != null)
				{
					return onlineProgram.OfflineProgram;
				}
				return null;
			}
		}

		/// <summary>
		/// The disposing path runs the managed cleanup first, and the finally block makes sure
		/// base.Dispose(true) still runs if that throws.
		/// </summary>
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
