using S7Classic;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace S7Classic
{
	/// <summary>
	/// This class represents a dataype of a variable in the variable table.
	/// </summary>
	internal class S7VariableDataType : IDataType
	{
		/// <summary>
		/// Raw type ids compared against Id in ToString to choose the suffix that follows the type
		/// name.
		/// </summary>
		private const int StringTypeId = 19;
		private const int UdtTypeId = 21;
		private const int FbTypeId = 27;
		private const int SfbTypeId = 31;

		private S7Variable m_Variable;

		public S7VariableDataType(S7Variable variable)
		{
			m_Variable = variable;
		}

		/// <summary>
		/// ID of this datatype
		/// </summary>
		public virtual unsafe DATATYPE Id
		{
			get
			{
				return (DATATYPE)NativeApi.GetTypeId(m_Variable.TypeElement);
			}
		}

		/// <summary>
		/// Array dimensions of this datatype.
		/// </summary>
		public virtual unsafe IDimension[] Dimensions
		{
			get
			{
				S7VarsArrayDims* ptr = NativeApi.GetArrayDims(m_Variable.ArrayElement);
				if (ptr != null)
				{
					List<IDimension> list = new List<IDimension>();
					for (int i = 0; i < NativeApi.GetDimensionCount(ptr); i++)
					{
						_array_dim* dim = NativeApi.GetDimension(ptr, i);
						// The bound pair is read as two shorts: lower bound at offset 0, upper
						// bound at offset 2 of each native dimension entry. A native block holding
						// 1 and 10 gives a dimension 1..10.
						S7Dimension item = new S7Dimension(*(short*)dim, *(short*)((byte*)NativeApi.GetDimension(ptr, i) + 2));
						list.Add(item);
					}
					return list.ToArray();
				}
				// Null rather than an empty array is returned when the variable has no array dims.
				return null;
			}
		}

		/// <summary>
		/// Returns true if this datatype describes an array.
		/// </summary>
		public virtual unsafe bool IsArray
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeApi.GetArrayInfo(m_Variable.ArrayElement) != null;
			}
		}

		/// <summary>
		/// Returns the string representation of this datatype.
		/// </summary>
		public override unsafe string ToString()
		{
			string text = null;
			// Array-ness is decided here by the array info, while Dimensions reads the array dims
			// pointer; both come from the same array element.
			if (NativeApi.GetArrayInfo(m_Variable.ArrayElement) != null)
			{
				text += "ARRAY[";
				IDimension[] dimensions = Dimensions;
				for (int i = 0; i < dimensions.Length; i++)
				{
					if (i > 0)
					{
						text += ",";
					}
					short num = dimensions[i].Begin;
					string text2 = num.ToString();
					num = dimensions[i].End;
					text = string.Concat(text, string.Concat(string.Concat(text2, ".."), num.ToString()));
				}
				text += "] OF ";
			}
			// The array prefix is built before the element type, so an array of INT with bounds
			// 1..10 and 0..3 reads "ARRAY[1..10,0..3] OF INT".
			text += Id.ToString();
			switch ((int)Id)
			{
			case StringTypeId:
			{
				// An IN_OUT string gets no length suffix, so its text is only the type name.
				if (m_Variable.Section == SECTION.INOUT)
				{
					break;
				}
				// A STRING's declared length is stored as the upper bound of the first dimension
				// of the type element, read at offset 2 as unsigned. A length of 254 appends
				// "[254]"; a length of 0 appends nothing.
				ushort num = *(ushort*)((byte*)NativeApi.GetDimension(NativeApi.GetArrayDims(m_Variable.TypeElement), 0) + 2);
				if (num > 0)
				{
					text += string.Format("[{0}]", num);
				}
				break;
			}
			// For UDT, FB and SFB the block number is appended directly after the type name, with
			// no separator.
			case UdtTypeId:
			case FbTypeId:
			case SfbTypeId:
				text += string.Format("{0}", NativeApi.GetTypeNumber(m_Variable.TypeElement));
				break;
			}
			return text;
		}
	}

	/// <summary>
	/// This class represents a dimension of a datatype of a variable.
	/// </summary>
	internal class S7Dimension : IDimension
	{
		private short m_Begin;
		private short m_End;

		public S7Dimension(short begin, short end)
		{
			m_Begin = begin;
			m_End = end;
		}

		/// <summary>
		/// Lower bound of this dimension.
		/// </summary>
		public virtual short Begin
		{
			get
			{
				return m_Begin;
			}
		}

		/// <summary>
		/// Upper bound of this dimension.
		/// </summary>
		public virtual short End
		{
			get
			{
				return m_End;
			}
		}

		/// <summary>
		/// Returns this dimension starting with a lower bound of zero.
		/// </summary>
		public virtual IDimension Normalize()
		{
			// The upper bound becomes the element count minus one: bounds 3..7 give 0..4. The
			// difference is cast back to short, so a span wider than short range wraps.
			return new S7Dimension(0, (short)(m_End - m_Begin));
		}
	}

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
				S7ObjectArray s7ObjectArray = LinkedObjects(1315839u, 0);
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
				S7ObjectArray s7ObjectArray = LinkedObjects(20u, 0);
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
				S7ObjectArray s7ObjectArray = LinkedObjects(3u, 1122305);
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
				S7ObjectArray s7ObjectArray = LinkedObjects(1315838u, 0);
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
				S7ObjectArray s7ObjectArray = LinkedObjects(21u, 0);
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
				S7ObjectArray s7ObjectArray = LinkedObjects(103u, 0);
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
					s7ObjectArray = LinkedObjects(7u, 1122305);
					break;
				case 1331458u:
					s7ObjectArray = LinkedObjects(95u, 1122305);
					break;
				case 1331459u:
					s7ObjectArray = LinkedObjects(93u, 1122305);
					break;
				case 1331460u:
					s7ObjectArray = LinkedObjects(97u, 1122305);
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
