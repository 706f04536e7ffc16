using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
	/// <summary>
	/// This class represents an online program in the S7 Project Tree.
	/// </summary>
	internal unsafe class S7OnlineProgram : S7Object, IOnlineProgram
	{
		/// <summary>For internal use only.</summary>
		protected S7OnlineProgram(S7ObjectSet objectSet, UIntPtr hObject)
			: base(objectSet, hObject)
		{
		}

		/// <summary>For internal use only.</summary>
		protected S7OnlineProgram()
		{
		}
		private void DisposeManaged()
		{
			CheckDisposed();
		}
		/// <summary>
		/// The module this online program has its contact with.
		/// </summary>
		public virtual IModule Module
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(AutIds.RelOnlineProgramModule, 0);
				if (s7ObjectArray.Count == 1)
				{
					return S7Object.GetInstance(ObjectSet, s7ObjectArray[0], typeof(S7Module)) as IModule;
				}
				return null;
			}
		}

		/// <summary>
		/// The offline program this online program has its contactwith.
		/// </summary>
		public virtual IOfflineProgram OfflineProgram
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(AutIds.RelOnlineOfflineProgram, 0);
				if (s7ObjectArray.Count == 1)
				{
					return S7Object.GetInstance(ObjectSet, s7ObjectArray[0], typeof(S7OfflineProgram)) as IOfflineProgram;
				}
				return null;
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
