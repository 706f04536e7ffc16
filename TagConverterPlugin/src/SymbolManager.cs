using System;
using System.Collections.Generic;
using System.Xml;

namespace TagConverterPlugin {

    abstract class Node {
        public abstract NodeEnum Type {
            get;
        }

        protected Node()
            : this(string.Empty) {
        }

        protected Node(string id) {
            Id = id;
            Parent = null;
            Nodes = new NodeCollection(this);
        }

        public string Id {
            get;
            private set;
        }
        public Node Parent {
            get;
            private set;
        }
        public NodeCollection Nodes {
            get;
            private set;
        }

        public object Tag {
            get;
            set;
        }

        /// <summary>
        /// Parent is set again after Add, which has already set it; a child that is no node (a
        /// comment, text or an unknown element name, for which CreateInstance returns null) is
        /// skipped.
        /// </summary>
        public void Load(XmlNode xmlNode) {
            LoadAttributes(xmlNode);
            foreach ( XmlNode childXmlNode in xmlNode.ChildNodes ) {
                Node node = NodeManager.CreateInstance(childXmlNode.Name);
                if ( node == null ) {
                    continue;
                }
                node.Load(childXmlNode);
                node.Parent = this;
                Nodes.Add(node);
            }
        }

        public virtual void LoadAttributes(XmlNode xmlNode) {
            // Throws when the element has no Id attribute.
            Id = xmlNode.Attributes["Id"].Value;
        }

        public virtual bool Save(XmlNode parent) {
            try {
                XmlNode current = parent.AppendChild(parent.OwnerDocument.CreateElement(Type.ToString()));
                SaveAttributes(current.OwnerDocument, current);
                foreach ( var child in Nodes ) {
                    if ( !child.Save(current) ) {
                        return false;
                    }
                }
                return true;
            } catch ( Exception ) {
            }
            return false;
        }

        protected virtual void SaveAttributes(XmlDocument xmlDocument, XmlNode xmlNode) {
            xmlNode.Attributes.Append(xmlDocument.CreateAttribute("Id")).Value = Id;
        }

        internal class NodeCollection : System.Collections.Generic.IEnumerable<Node> {
            internal NodeCollection(Node owner) {
                Owner = owner;
                Dictionary = new Dictionary<string, Node>();
            }

            public Node Owner {
                get;
                private set;
            }

            public void Add(Node node) {
                node.Parent = Owner;
                // Ids must be unique among siblings; a duplicate makes Dictionary.Add throw.
                Dictionary.Add(node.Id, node);
            }
            public bool Remove(Node node) {
                node.Parent = null;
                return Dictionary.Remove(node.Id);
            }
            public void Clear() {
                Dictionary.Clear();
            }

            public Node Lookup(string id) {
                Node node;
                if ( Dictionary.TryGetValue(id, out node) ) {
                    // A child whose state is above its parent's is lowered to the parent's state
                    // when looked up.
                    if ( Owner != null &&
                         Owner is CheckNode &&
                         node is CheckNode &&
                         ((CheckNode)Owner).State < ((CheckNode)node).State ) {
                        ((CheckNode)node).State = ((CheckNode)Owner).State;
                    }
                    return node;
                }
                return null;
            }

            /// <summary>
            /// If the id is missing, the default node is given that id and added; it starts checked
            /// when the owner is checked (1).
            /// </summary>
            public T Lookup<T>(string id, T defaultNode)
            where T : Node {
                Node node;
                if ( Dictionary.TryGetValue(id, out node) ) {
                    if ( Owner != null &&
                         Owner is CheckNode &&
                         node is CheckNode &&
                         ((CheckNode)Owner).State < ((CheckNode)node).State ) {
                        ((CheckNode)node).State = ((CheckNode)Owner).State;
                    }
                    return (T)node;
                }
                defaultNode.Id = id;
                if ( Owner != null &&
                     Owner is CheckNode &&
                     defaultNode is CheckNode &&
                     (Owner as CheckNode).State == (int)CheckNode.CheckState.CHECKED ) {
                    (defaultNode as CheckNode).State = (int)CheckNode.CheckState.CHECKED;
                }
                Add(defaultNode);
                return defaultNode;
            }

            System.Collections.Generic.IEnumerator<Node> System.Collections.Generic.IEnumerable<Node>.GetEnumerator() {
                // Enumeration follows dictionary order, which is not guaranteed to match insertion
                // order.
                return Dictionary.Values.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
                return Dictionary.Values.GetEnumerator();
            }

            private Dictionary<string, Node> Dictionary {
                get;
                set;
            }
        }
    }

    class NodeManager {
        public NodeManager() {
            Nodes = new Node.NodeCollection(null);
        }

        public Node.NodeCollection Nodes {
            get;
            private set;
        }

        public bool Load( SimaticSettings settings ) {

            try {
                // Any failure returns false, and the nodes already added stay in place. A child
                // that is no node (a comment, text or an unknown element name) is skipped.
                foreach ( XmlNode xmlNode in settings["Settings"]["Configuration"].XmlNode.ChildNodes ) {
                    Node node = CreateInstance(xmlNode.Name);
                    if ( node == null ) {
                        continue;
                    }
                    node.Load(xmlNode);
                    Nodes.Add(node);
                }
                return true;
            } catch ( Exception ) {
            }
            return false;
        }

        public bool Save(SimaticSettings settings) {

            XmlNode root = settings["Settings"]["Configuration"].XmlNode;
            // Saving replaces the whole Configuration contents, and stops at the first node that
            // fails.
            root.RemoveAll();
            foreach ( var node in Nodes ) {
                if ( !node.Save(root) ) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null for any name not listed here.
        /// </summary>
        public static Node CreateInstance(string name) {
            switch ( name ) {
                case "Project":       return new ProjectNode();
                case "Station":       return new StationNode();
                case "Module":        return new ModuleNode();
                case "ProgramFolder": return new ProgramFolderNode();
                case "SymbolTable":   return new SymbolTableNode();
                case "Symbol":        return new SymbolNode();
                case "BlockDB":       return new BlockDBNode();
                case "BlockSDB":      return new BlockSDBNode();
                case "Variable":      return new VariableNode();
                case "PLC":           return new PLCNode();
                case "Controller":    return new ControllerNode();
                case "Task":          return new TaskNode();
            }
            return null;
        }
    }

#if ALLENBRADLEY
    // The Allen-Bradley tree shows the project as a check box of its own.
    class ProjectNode : CheckNode {
#else
    class ProjectNode : Node {
#endif
        public ProjectNode() {

        }
        public override NodeEnum Type {
            get { return NodeEnum.Project; }
        }
    }

    class StationNode : Node {
        public StationNode() {

        }
        public override NodeEnum Type {
            get { return NodeEnum.Station; }
        }
    }

    abstract class CheckNode : Node {
        // The state image indexes of TreeViewEx and ListViewEx.
        public enum CheckState { UNCHECKED = 0, CHECKED = 1, PARTIAL_CHECKED = 2, NOT_AVAILABLE = 3 }

        protected CheckNode() {
            State = (int)CheckState.UNCHECKED;
        }

        public int State {
            get;
            set;
        }

        public override void LoadAttributes(XmlNode xmlNode) {
            base.LoadAttributes(xmlNode);
            if ( xmlNode.Attributes["State"] != null ) {
                State = int.Parse(xmlNode.Attributes["State"].Value);
            }
        }

        public override bool Save(XmlNode parent) {

            // Unchecked nodes, together with their whole subtree, are left out of the file.
            if ( State == (int)CheckState.UNCHECKED ) {
            } else {
                return base.Save(parent);
            }
            return true;
        }

        protected override void SaveAttributes(XmlDocument xmlDocument, XmlNode xmlNode) {
            base.SaveAttributes(xmlDocument, xmlNode);
            // HACK: Save State 3→0
            if ( State == (int)CheckState.NOT_AVAILABLE ) {
                xmlNode.Attributes.Append(xmlDocument.CreateAttribute("State")).Value = ( (int)CheckState.UNCHECKED ).ToString();
            } else {
                xmlNode.Attributes.Append(xmlDocument.CreateAttribute("State")).Value = State.ToString();
            }
        }

    }

    class ModuleNode : CheckNode {
        public ModuleNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.Module; }
        }
    }

    class ProgramFolderNode : CheckNode {
        public ProgramFolderNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.ProgramFolder; }
        }
    }

    class SymbolTableNode : CheckNode {
        public SymbolTableNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.SymbolTable; }
        }
    }

    class SymbolNode : CheckNode {
        public SymbolNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.Symbol; }
        }
    }

    class BlockDBNode : CheckNode {
        public BlockDBNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.BlockDB; }
        }
    }

    class BlockSDBNode : CheckNode {
        public BlockSDBNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.BlockSDB; }
        }
    }

    class VariableNode : CheckNode {
        public VariableNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.Variable; }
        }
    }

    class PLCNode : CheckNode {
        public PLCNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.PLC; }
        }
    }

    class ControllerNode : CheckNode {
        public ControllerNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.Controller; }
        }
    }

    class TaskNode : CheckNode {
        public TaskNode() {
        }
        public override NodeEnum Type {
            get { return NodeEnum.Task; }
        }
    }

}
