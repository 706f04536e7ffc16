namespace AllenbradelyConverter
{
    /// <summary>
    /// Interface of a type.
    /// </summary>
    public class IType
    {
        /// <summary>
        /// Id and Symbol are plain storage with no checks; a new instance holds 0 and null.
        /// </summary>
        private uint id;
        private string symbol;

        /// <summary>
        /// Unique ID of the Type in the data structure.
        /// </summary>
        /// <seealso cref="IType.Symbol"/>
        public uint Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The name of the type
        /// </summary>
        /// <seealso cref="IType.Id"/>
        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }
    }
}
