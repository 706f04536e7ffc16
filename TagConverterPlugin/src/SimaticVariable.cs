/*
 * Holds one variable record with plain settable fields and an optional list of child variables,
 * and orders and compares records by one chosen column. The column index and sort direction are
 * static, so every instance compares by the same setting. Set it through SetSelectedColumn, or
 * through the SelectedColumn and IsAscendingOrder properties, before sorting a list. CompareTo and
 * Equals both switch on that index, 0 to 5, and catch exceptions instead of letting them escape.
 */
using System;
using System.Collections.Generic;

namespace TagConverterPlugin
{
    public class SimaticVariable : IComparable<SimaticVariable>, IEquatable<SimaticVariable>
    {
        private string uniqueID;
        private string strName;
        private string strAddress;
        private string strFullName;
        private string strComment;
        private S7Classic.IDataType idDataType;
        private string strInitialValue;
        private S7Classic.SECTION sSection;
        /// <summary>
        /// Stays null unless a caller assigns a list.
        /// </summary>
        private List<SimaticVariable> subVariable;

        /// <summary>
        /// Static, so all instances share it; it starts at 0, which selects Name.
        /// </summary>
        static int _nSelectedColumn;
        /// <summary>
        /// Starts false and, like the column index, is shared by all instances.
        /// </summary>
        static bool _isAscendingOrder;

        public string UniqueId        {            get { return uniqueID; }            set { uniqueID = value; }        }

        public string Name        {            get { return strName; }            set { strName = value; }        }
        public string Address     {            get { return strAddress; }            set { strAddress = value; }        }
        public string FullName    {            get { return strFullName; }            set { strFullName = value; }        }
        public string Comment     {            get { return strComment; }            set { strComment = value; }        }
        public S7Classic.IDataType DataType {
                                     get { return idDataType; }            set { idDataType = value; }        }
        public string InitialValue    {            get { return strInitialValue; }            set { strInitialValue = value; }        }
        public S7Classic.SECTION Section {
                                     get { return sSection; }            set { sSection = value; }        }
        public  List<SimaticVariable> SubVariable {
                                     get { return subVariable; }            set { subVariable = value; }        }
     
        /// <summary>
        /// Reads and writes the static field, so setting it on any one instance changes comparisons
        /// for every instance.
        /// </summary>
        public int SelectedColumn
        {
            get { return _nSelectedColumn; }
            set { _nSelectedColumn = value; }
        }

        public bool IsAscendingOrder
        {
            get { return _isAscendingOrder; }
            set { _isAscendingOrder = value; }
        }

        #region IEquatable
        /// <summary>
        /// Any object that is not a SimaticVariable is unequal; the rest go to the typed overload.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            SimaticVariable objAsPart = obj as SimaticVariable;
            if (objAsPart == null) return false;
            else return Equals(objAsPart);
        }

        /// <summary>
        /// Equality looks only at the selected column, so while column 0 is selected two records
        /// with the same Name are equal even if every other field differs.
        /// </summary>
        public bool Equals(SimaticVariable symbolSecondary)
        {
            if (symbolSecondary == null) return false;
            return (this.CompareColumnData(symbolSecondary));
        }

        public Object GetHashCode(Object obj)
        {
            return base.GetHashCode();
        }

        #endregion


        #region IComparable 
        public int CompareTo(SimaticVariable comparePart)
        {
            // A null value means that this object is greater...
            int retVal = -1;
            try
            {
                if (comparePart == null)
                    return 1;

                // Compares with string.Compare, which is culture-sensitive and sorts a null text first.
                switch (SelectedColumn)
                {
                    // Columns 0 to 5 map to Name, Section, data type Id, Address, InitialValue and
                    // Comment; for any other index retVal keeps its starting value of -1.
                    case 0:
                        retVal = string.Compare(Name, comparePart.Name);
                        break;
                    case 1:
                        // Section and the data type Id are compared as the text from ToString, so
                        // the order is text order.
                        retVal = Section.ToString().CompareTo(comparePart.Section.ToString());
                        break;
                    case 2:
                        retVal = DataType.Id.ToString().CompareTo(comparePart.DataType.Id.ToString());
                        break;
                    case 3:
                        retVal = string.Compare(Address, comparePart.Address);
                        break;
                    case 4:
                        retVal = string.Compare(InitialValue, comparePart.InitialValue);
                        break;
                    case 5:
                        retVal = string.Compare(Comment, comparePart.Comment);
                        break;
                }

                // Descending order negates the result: Name "A" against "B" is negative when
                // ascending and positive when descending.
                if (IsAscendingOrder)
                    return retVal;
                else
                    return -retVal;
            }
            catch (Exception ex) { ; }

            // Reached only when an exception was thrown, such as a null data type on this object,
            // so such pairs compare as equal.
            return 0;
        }
        #endregion


        #region Compare Column Data
        /// <summary>
        /// Uses the same column switch as CompareTo but with ordinal string Equals. It returns
        /// false for an index outside 0 to 5. If the field on this object is null, the call throws,
        /// the exception is caught, and the result is false.
        /// </summary>
        private bool CompareColumnData(SimaticVariable symbolSecondary)
        {
            bool retVal = false;
            try
            {
                switch (SelectedColumn)
                {
                    case 0:
                        retVal = Name.Equals(symbolSecondary.Name);
                        break;
                    case 1:
                        retVal = Section.ToString().Equals(symbolSecondary.Section.ToString());
                        break;
                    case 2:
                        retVal = DataType.Id.ToString().Equals(symbolSecondary.DataType.Id.ToString());
                        break;
                    case 3:
                        retVal = Address.Equals(symbolSecondary.Address);
                        break;
                    case 4:
                        retVal = InitialValue.Equals(symbolSecondary.InitialValue);
                        break;
                    case 5:
                        retVal = Comment.Equals(symbolSecondary.Comment);
                        break;
                }
            }
            catch (Exception ex) { ; }

            return retVal;
        }
        #endregion


        #region Column Sorting

        /// <summary>
        /// Choosing the same column again flips the direction, and choosing a new column resets it
        /// to ascending; the method returns the resulting direction. From the starting state,
        /// SetSelectedColumn(0) returns true and a second call returns false; SetSelectedColumn(3)
        /// then returns true.
        /// </summary>
        public static bool SetSelectedColumn(int selectedColumn)
        {
            if (_nSelectedColumn == selectedColumn)
            {
                _isAscendingOrder = !_isAscendingOrder;
            }
            else
            {
                _isAscendingOrder = true;
            }
            // Stored after the check so that the check above compares against the previous column.
            _nSelectedColumn = selectedColumn;

            return _isAscendingOrder;
        }
        #endregion

    }
}
