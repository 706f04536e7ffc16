using System.Collections.Generic;

namespace AllenbradelyConverter
{
    /// <summary>
    /// SYMBOL-OBJECT 
    /// </summary>
    public class IDataType
    {
        /// <summary>
        /// Id is the type name as text, while DATATYPE gives the base names; the constructors never
        /// check one against the other.
        /// </summary>
        private string id;
        private List<IDimension> dimensions;
        private bool isArray;

        /// <summary>
        /// attribut "Name" of AWL
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// collection of dimension-object
        /// </summary>
        public List<IDimension> Dimensions
        {
            get { return dimensions; }
            set { dimensions = value; }
        }
        /// <summary>
        /// defines this type as an array
        /// </summary>
        public bool IsArray
        {
            get { return isArray; }
            set { isArray = value; }
        }
        /// <summary>
        /// Returns the id, prefixed by the first dimension for arrays
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The Count check keeps an array type with no dimensions from throwing; it then prints
            // the bare Id.
            if (IsArray && dimensions.Count > 0)
                return dimensions[0].ToString() + Id;
            return Id;
        }
        /// <summary>
        /// The parameterless constructor initializes the following fields.
        /// </summary>
        /// <seealso cref="IDataType.Dimensions"/>
        public IDataType()
        {
            // Dimensions starts out as an empty list so ToString and callers can read Count
            // straight away, unless a caller later sets it to null.
            dimensions = new List<IDimension>();
            // Id starts as an empty string rather than null, so ToString never returns null for a
            // default instance.
            Id = string.Empty;
        }

        /// <summary>
        /// constructor with datatype initializer
        /// </summary>
        /// <param name="datatype">Datatype to initialize</param>
        /// <seealso cref="DATATYPE"/>
        public IDataType(string datatype)
        {
            // The datatype text is stored as given; a null argument leaves Id null, and ToString
            // then returns null.
            dimensions = new List<IDimension>();
            Id = datatype;
        }
    }
}
