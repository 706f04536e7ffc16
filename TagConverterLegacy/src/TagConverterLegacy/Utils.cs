/*
 * Exposes a fixed comma list separator through a read-only static property.
 */
using System.Collections.Generic;
namespace TagConverterLegacy
{
    public sealed class Utils
    {
        /// <summary>
        /// The private constructor prevents instances, so only the static members are used.
        /// </summary>
        private Utils() { }
        static string listSeparator = ",";
        /// <summary>
        /// List separator
        /// </summary>
        public static string ListSeparator { get { return listSeparator; } }
    }
}
