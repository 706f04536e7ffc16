/*
 * Holds an object's numeric id and IType, the id and IType of its unit and of its environment, and
 * a name and path, each as a plain get/set property with no checks. Through the IObjectId base,
 * every instance also gets a UniqueId string when it is constructed.
 */
using System;

namespace AllenbradelyConverter
{
    public class IObject : IObjectId
    {
        private uint id;
        private IType type;
        /// <summary>
        /// The unit and the environment are each referenced by an id paired with an IType.
        /// </summary>
        private uint unitid;
        private IType unittype;
        private uint environmentid;
        private IType environmenttype;
        private string name;
        private string path;

        /// <summary>
        /// Id is separate from the inherited UniqueId string, and setting one never changes the
        /// other.
        /// </summary>
        public uint Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public IType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public uint Unitid
        {
            get { return this.unitid; }
            set { this.unitid = value; }
        }

        public IType Unittype
        {
            get { return this.unittype; }
            set { this.unittype = value; }
        }

        public uint Environmentid
        {
            get { return this.environmentid; }
            set { this.environmentid = value; }
        }

        public IType Environmenttype
        {
            get { return this.environmenttype; }
            set { this.environmenttype = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }
    }
}
