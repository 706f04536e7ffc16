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
					text += dimensions[i].Begin + ".." + dimensions[i].End;
				}
				text += "] OF ";
			}
			// The array prefix is built before the element type, so an array of INT with bounds
			// 1..10 and 0..3 reads "ARRAY[1..10,0..3] OF INT".
			text += Id.ToString();
			switch (Id)
			{
			case DATATYPE.STRING:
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
			case DATATYPE.FB:
			case DATATYPE.SFB:
			case DATATYPE.UDT:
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
}
