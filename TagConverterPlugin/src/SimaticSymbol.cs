/*
 * Holds one S7 symbol: its unique id, name, address, comment, data type, sub-variables and symbol
 * table. Sorting and equality look at a single column, chosen by a column index and direction kept
 * in static fields. These fields are shared by every instance, so choosing a column affects all
 * symbols at once. SetSelectedColumn updates them before a sort: picking the same column again
 * reverses the direction, and picking a new one starts ascending. Equals and CompareTo then
 * compare only that column's value.
 */
using System;
using System.Collections.Generic;

using Siemens.Engineering.CrossReferencing;
using S7 = Siemens.Engineering.SW.Tags;

namespace TagConverterPlugin {
    #region SimaticSymbol
    internal class SimaticSymbol : IComparable<SimaticSymbol>, IEquatable<SimaticSymbol> {
        private String uniqueID;
        private string strName;
        private string strAddress;
        private string strComment;
        private S7Classic.IDataType idDataType;
        private List<SimaticSymbol> subVariable;

        private S7Classic.ISymbolTable symbolTable;
        /// <summary>
        /// Static, so one column and direction apply to every SimaticSymbol at once.
        /// </summary>
        private static int nSelectedColumn;
        private static bool isAscendingOrder;

        
        public String UniqueId {
            get { return uniqueID; }
            set { uniqueID = value; }
        }
        public string Name {
            get { return strName; }
            set { strName = value; }
        }
        public string Address {
            get { return strAddress; }
            set { strAddress = value; }
        }
        public string Comment {
            get { return strComment; }
            set { strComment = value; }
        }

        public S7Classic.IDataType DataType {
            get { return idDataType; }
            set { idDataType = value; }
        }
        public List<SimaticSymbol> SubVariable {
            get { return subVariable; }
            set { subVariable = value; }
        }   
        public S7Classic.ISymbolTable SymbolTable {
            get { return symbolTable; }
            set { symbolTable = value; }
        }


        /// <summary>
        /// Setting this on any instance changes the column for all instances.
        /// </summary>
        public int SelectedColumn {
            get { return nSelectedColumn; }
            set { nSelectedColumn = value; }
        }
        public bool IsAscendingOrder {
            get { return isAscendingOrder; }
            set { isAscendingOrder = value; }
        }

        /// <summary>
        /// Two symbols are equal when their selected column matches. With SYMBOL selected, equal
        /// names with different addresses compare equal.
        /// </summary>
        public override bool Equals(Object obj) {
            if (obj == null)
                return false;

            SimaticSymbol impObj = obj as SimaticSymbol;
            if (impObj == null)
                return false;
            else
                return Equals(impObj);
        }
        public bool Equals(SimaticSymbol symbolSecondary) {
            if (symbolSecondary == null)
                return false;

            return CompareColumnData(symbolSecondary);
        }
        /// <summary>
        /// This takes an argument, so it does not override Object.GetHashCode. It ignores obj and
        /// returns this instance's base hash.
        /// </summary>
        public object GetHashCode(object obj) {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns 1 for a null argument; a null text sorts first; a failure while comparing (such as
        /// a null data type) yields 0 rather than throwing.
        /// </summary>
        public int CompareTo(SimaticSymbol comparePart) {
            // If SelectedColumn matches no case, this stays -1, so every comparison returns -1
            // when ascending and 1 when descending.
            int nCompareStatus = -1;
            try {
                // A null value means that this object is greater. 
                if (comparePart == null)
                    return 1;
                else {
                    switch (SelectedColumn) {
                        case (int)InstructionColumn.SYMBOL:
                            nCompareStatus = string.Compare(Name, comparePart.Name);
                            break;
                        case (int)InstructionColumn.DATATYPE:
                            // Data types are ordered by the text of their Id, not by any numeric
                            // value.
                            nCompareStatus = DataType.Id.ToString().CompareTo(comparePart.DataType.Id.ToString());
                            break;
                        case (int)InstructionColumn.ADDRESS:
                            nCompareStatus = string.Compare(Address, comparePart.Address);
                            break;
                        case (int)InstructionColumn.COMMENT:
                            nCompareStatus = string.Compare(Comment, comparePart.Comment);
                            break;
                    }
                    // Descending negates the result. For example, "A" against "B" is negative, so
                    // descending returns a positive value and puts "B" first.
                    if (isAscendingOrder == true)
                        return nCompareStatus;
                    else
                        return -nCompareStatus;

                }
            } catch (Exception) {
            }
            return 0;
        }

        /// <summary>
        /// A null value on this side throws and is caught, giving false. A null on the other side
        /// also gives false, as does an unknown column.
        /// </summary>
        private bool CompareColumnData(SimaticSymbol symbolSecondary) {
            bool isEqual = false;
            try {
                switch (SelectedColumn) {
                    case (int)InstructionColumn.SYMBOL:
                        isEqual = Name.Equals(symbolSecondary.Name);
                        break;
                    case (int)InstructionColumn.DATATYPE:
                        isEqual = DataType.Id.ToString().Equals(symbolSecondary.DataType.Id.ToString());
                        break;
                    case (int)InstructionColumn.ADDRESS:
                        isEqual = Address.Equals(symbolSecondary.Address);
                        break;
                    case (int)InstructionColumn.COMMENT:
                        isEqual = Comment.Equals(symbolSecondary.Comment);
                        break;
                }
            } catch (Exception) {
            }
            return isEqual;
        }

        /// <summary>
        /// Returns the new direction. Example: the static fields start at column 0 and descending,
        /// so a first call with 0 toggles to ascending. Calling 1 then gives ascending, and calling
        /// 1 again gives descending.
        /// </summary>
        public static bool SetSelectedColumn(int selectedColumn) {

            if (nSelectedColumn == selectedColumn) {
                isAscendingOrder = !isAscendingOrder;
            } else {
                isAscendingOrder = true;
            }

            nSelectedColumn = selectedColumn;
            return isAscendingOrder;
        }
    }
    #endregion SimaticSymbol
}
