/*
 * Describes one variable for conversion: its short and full names, comment, section, data type,
 * address, initial value and any nested member variables. Every property plainly stores what is
 * assigned, and nothing keeps Name, FullName or the other fields consistent with each other.
 */
namespace AllenbradelyConverter
{
    public class IVariable : IObjectId
    {
        private string name;
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }

        }


        private string fullName;
        public string FullName
        {
            get
            {
                return this.fullName;
            }

            set
            {
                this.fullName = value;
            }

        }

        private string comment;
        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                comment = value;
            }

        }

        private SECTION section;
        public SECTION Section {

            get
            {
                return section;
            }

            set
            {
                section = value;
            }

        }


        private IDataType dataType;
        public IDataType DataType
        {
            get
            {
                return dataType;
            }

            set
            {
                dataType = value;
            }

        }
        private string address;
        public string Address
        {
            get
            {
                return address;
            }

            set
            {
                address = value;
            }

        }
        /// <summary>
        /// The initial value is kept as raw text, not converted to the data type.
        /// </summary>
        private string initialValue;
        public string InitialValue
        {
            get
            {
                return initialValue;
            }

            set
            {
                initialValue = value;
            }

        }

        /// <summary>
        /// Nested members start as null rather than an empty array, so code walking the tree must
        /// check for null before iterating; each entry is itself an IVariable that can nest
        /// further.
        /// </summary>
        private IVariable[] variables;
        public IVariable[] Variables
        {
            get
            {
                return variables;
            }

            set
            {
                variables = value;
            }

        }

    }
}
