using System;
using System.Collections.Generic;

namespace AllenbradelyConverter
{
    /// <summary>
    /// One tag, structure member or array element of an L5X export. Sorting follows whichever
    /// column was chosen last (0 name, 1 data type, 2 address, 3 comment); that column and the
    /// direction are static, so every symbol shares them.
    /// </summary>
    public class ISymbol : IObject, IComparable<ISymbol>
    {
        private string symbolName;
        private IDataType dataType;
        private string address;
        private string comment = string.Empty;
        private List<ISymbol> subsymbol;
        private bool isExportable;

        private static int nSelectedColumn;
        private static bool isAscendingOrder;

        /// <summary>
        /// Name shown while converting and matched by the filter; the same text as Name.
        /// </summary>
        public string SymbolName
        {
            get { return symbolName; }
            set { symbolName = value; }
        }

        /// <summary>
        /// Type with the HMI's name for controller base types (DINT gives DInt); arrays have IsArray
        /// and one IDimension per dimension.
        /// </summary>
        public IDataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        /// <summary>
        /// PLC address used by the HMI connection: Tag, Tag.Member, Tag[2] or Program:Prog.Tag.
        /// </summary>
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        /// <summary>
        /// Members and elements; null for a leaf (a STRING is a leaf).
        /// </summary>
        public List<ISymbol> Subsymbol
        {
            get { return subsymbol; }
            set { subsymbol = value; }
        }

        /// <summary>
        /// True when the data type can become an HMI tag.
        /// </summary>
        public bool IsExportable
        {
            get { return isExportable; }
            set { isExportable = value; }
        }

        /// <summary>
        /// Returns 1 for a null argument; a failure while comparing (such as a null field) yields 0.
        /// </summary>
        public int CompareTo(ISymbol comparePart)
        {
            int nCompareStatus = -1;
            try
            {
                if (comparePart == null)
                    return 1;
                switch (nSelectedColumn)
                {
                    case 0:
                        nCompareStatus = Name.CompareTo(comparePart.Name);
                        break;
                    case 1:
                        nCompareStatus = DataType.Id.CompareTo(comparePart.DataType.Id);
                        break;
                    case 2:
                        nCompareStatus = Address.CompareTo(comparePart.Address);
                        break;
                    case 3:
                        nCompareStatus = Comment.CompareTo(comparePart.Comment);
                        break;
                }
                return isAscendingOrder ? nCompareStatus : -nCompareStatus;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Choosing the same column again flips the direction; a new column starts ascending.
        /// Returns the resulting direction.
        /// </summary>
        public static bool SetSelectedColumn(int selectedColumn)
        {
            if (nSelectedColumn == selectedColumn)
            {
                isAscendingOrder = !isAscendingOrder;
            }
            else
            {
                isAscendingOrder = true;
            }

            nSelectedColumn = selectedColumn;
            return isAscendingOrder;
        }
    }
}
