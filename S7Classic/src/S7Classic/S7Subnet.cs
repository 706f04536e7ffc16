using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace S7Classic
{
	/// <summary>
	/// This class represents a subnet in the S7 Project Tree.
	/// </summary>
	internal unsafe class S7Subnet : S7Object, ISubnet
	{
		/// <summary>For internal use only.</summary>
		protected S7Subnet(S7ObjectSet objectSet, UIntPtr hObject)
			: base(objectSet, hObject)
		{
		}

		/// <summary>For internal use only.</summary>
		protected S7Subnet()
		{
		}

		private void DisposeManaged()
		{
			CheckDisposed();
		}

		/// <summary>
		/// Parent project of this subnet within the S7 Project Tree.
		/// </summary>
		public virtual IProject Project
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = null;
				// Each subnet type id uses its own link to reach the project. Any other type id
				// leaves the array null and the property returns null.
				switch (Type.Id)
				{
				case 1331457u:
					s7ObjectArray = LinkedObjects(7u, AutIds.TypeProject);
					break;
				case 1331458u:
					s7ObjectArray = LinkedObjects(95u, AutIds.TypeProject);
					break;
				case 1331459u:
					s7ObjectArray = LinkedObjects(93u, AutIds.TypeProject);
					break;
				case 1331460u:
					s7ObjectArray = LinkedObjects(97u, AutIds.TypeProject);
					break;
				}
				if (s7ObjectArray != null && s7ObjectArray.Count == 1)
				{
					return S7Object.GetInstance(ObjectSet, s7ObjectArray[0], typeof(S7Project)) as IProject;
				}
				return null;
			}
		}

		/// <summary>
		/// Nodes of this subnet within the S7 Project Tree.
		/// </summary>
		public virtual INode[] Nodes
		{
			get
			{
				CheckDisposed();
				S7ObjectArray s7ObjectArray = LinkedObjects(8u, 0);
				List<INode> list = new List<INode>();
				for (int i = 0; i < s7ObjectArray.Count; i++)
				{
					// Linked objects that do not come back as INode are dropped rather than
					// returned as nulls.
					INode node = S7Object.GetInstance(ObjectSet, s7ObjectArray[i], typeof(S7Node)) as INode;
					if (node != null)
					{
						list.Add(node);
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
