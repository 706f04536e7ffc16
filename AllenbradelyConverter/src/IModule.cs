/*
 * Describes one hardware module: a numeric address, a name, the name of its parent node, and three
 * key-value tables for input, output and configuration data. The tables are created lazily, so
 * reading InputData, OutputData or Configuration never yields null, and callers can add entries
 * straight away.
 */
using System.Collections;

namespace AllenbradelyConverter
{
    public class IModule
    {
        private int addressID;
        public int AddressID
        {
            get
            {
                return addressID;
            }

            set
            {
                addressID = value;
            }

        }

        private string strName;
        public string Name
        {
            get
            {
                return strName;
            }

            set
            {
                strName = value;
            }

        }

        /// <summary>
        /// The parent is held as a name string, not an IModule reference.
        /// </summary>
        private string strParentNode;
        public string ParentNode
        {
            get
            {
                return strParentNode;
            }

            set
            {
                strParentNode = value;
            }

        }

        /// <summary>
        /// Hashtable stores untyped keys and values, so readers must cast what they take out.
        /// </summary>
        private Hashtable hInputData;
        public Hashtable InputData
        {
            get
            {
                // Assigning null through the setter just resets the table: the next read creates a
                // fresh empty Hashtable in its place.
                if (hInputData == null)
                {
                    hInputData = new Hashtable();
                }
                return hInputData;
            }

            set
            {
                hInputData = value;
            }

        }

        private Hashtable hOutputData;
        public Hashtable OutputData
        {
            get
            {
                if (hOutputData == null)
                {
                    hOutputData = new Hashtable();
                }
                return hOutputData;
            }

            set
            {
                hOutputData = value;
            }

        }

        private Hashtable hConfigurationData;
        public Hashtable Configuration
        {
            get
            {
                if (hConfigurationData == null)
                {
                    hConfigurationData = new Hashtable();
                }
                return hConfigurationData;
            }

            set
            {
                hConfigurationData = value;
            }

        }
        private int confArraySize;



    }
}
