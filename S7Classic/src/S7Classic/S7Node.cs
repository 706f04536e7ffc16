using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
	/// <summary>
	/// This class represents a node in the S7 Project Tree.
	/// A node is a configured interface of a module towards a subnet.
	/// </summary>
	internal unsafe class S7Node : S7Object, INode
	{
		/// <summary>For internal use only.</summary>
		protected S7Node(S7ObjectSet objectSet, UIntPtr hObject)
			: base(objectSet, hObject)
		{
		}

		/// <summary>For internal use only.</summary>
		protected S7Node()
		{
		}
		private void DisposeManaged()
		{
			CheckDisposed();
		}
		/// <summary>
		/// The parent subnet of the node within the S7 Project Tree.
		/// </summary>
		public virtual ISubnet Subnet
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(9u, 0);
				if (s7ObjectArray.Count == 1)
				{
					return S7Object.GetInstance(ObjectSet, s7ObjectArray[0], typeof(S7Subnet)) as ISubnet;
				}
				return null;
			}
		}

		/// <summary>
		/// The parent station of the node within the S7 Project Tree.
		/// </summary>
		public virtual IStation Station
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(11u, 0);
				if (s7ObjectArray.Count == 1)
				{
					return S7Object.GetInstance(ObjectSet, s7ObjectArray[0], typeof(S7Station)) as IStation;
				}
				return null;
			}
		}

		/// <summary>
		/// All object this node is linked with.
		/// </summary>
		public virtual IObject[] Objects
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(65u, 0);
				List<IObject> list = new List<IObject>();
				for (int i = 0; i < s7ObjectArray.Count; i++)
				{
					// Every linked object is wrapped as a plain S7Object, so callers see only the
					// IObject members.
					IObject item = S7Object.GetInstance(ObjectSet, s7ObjectArray[i], typeof(S7Object));
					if (item != null)
					{
						list.Add(item);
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
