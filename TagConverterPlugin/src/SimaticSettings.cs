/*
 * Wraps the XML document held by ConverterSettings in lookups by element name and a Node wrapper
 * for elements and their attributes. Reading an element that is missing, or an attribute requested
 * with a default, creates it. A read can therefore change the document. Chained indexers such as
 * settings["Settings"]["Configuration"] walk, and build where needed, a path of nested elements.
 */
using System.Collections.Generic;
using System.Xml;

namespace TagConverterPlugin {
    public class SimaticSettings : TagConverterDll.ConverterSettings {
        public SimaticSettings()
            : base() {
        }

        /// <summary>
        /// The name serves as an XPath expression for lookup but as an element name when created. A
        /// missing multi-step path such as "A/B" therefore makes CreateElement throw, and only
        /// plain names can be created.
        /// </summary>
        public Node this[string name] {
            get {
                // Missing elements are created on read, so looking up a path never returns null
                // but can change the document. A document holds one root: a name that is not the
                // root is looked up, and created, under it.
                var node = Document.SelectSingleNode(name) ?? ( Document.DocumentElement == null ? null : Document.DocumentElement.SelectSingleNode(name) );
                if ( node == null ) {
                    node = ( Document.DocumentElement ?? (XmlNode)Document ).AppendChild(Document.CreateElement(name));
                }
                return new Node(node);
            }
        }

        public class Node {
            public Node(XmlNode xmlNode) {
                XmlNode = xmlNode;
            }

            /// <summary>
            /// Works like the settings indexer but relative to this element: a missing child
            /// element is appended and returned.
            /// </summary>
            public Node this[string name] {
                get {
                    var node = XmlNode.SelectSingleNode(name);
                    if ( node == null ) {
                        node = XmlNode.AppendChild(XmlNode.OwnerDocument.CreateElement(name));
                    }
                    return new Node(node);
                }
            }

            public string Name {
                get { return XmlNode.Name; }
            }

            /// <summary>
            /// Returns an empty string for a missing attribute and adds nothing, so a missing
            /// attribute cannot be told apart from an empty one.
            /// </summary>
            public string GetAttribute(string name) {
                XmlAttribute attribute = XmlNode.Attributes[name];
                if ( attribute != null ) {
                    return attribute.Value;
                }
                return string.Empty;
            }
            /// <summary>
            /// Unlike the one-argument overload, this writes the default into the document when the
            /// attribute is missing and then returns it.
            /// </summary>
            public string GetAttribute(string name, string defaultValue) {
                XmlAttribute attribute = XmlNode.Attributes[name];
                if ( attribute == null ) {
                    attribute = XmlNode.Attributes.Append(XmlNode.OwnerDocument.CreateAttribute(name));
                    attribute.Value = defaultValue;
                }
                return attribute.Value;
            }
            public void SetAttribute(string name, string value) {
                XmlAttribute attribute = XmlNode.Attributes[name];
                if ( attribute == null ) {
                    attribute = XmlNode.Attributes.Append(XmlNode.OwnerDocument.CreateAttribute(name));
                }
                attribute.Value = value;
            }

            /// <summary>
            /// Wraps every child node, including text and comment nodes, in a new Node on each
            /// read.
            /// </summary>
            public Node[] Nodes {
                get {
                    var list = new List<Node>();
                    foreach ( XmlNode node in XmlNode.ChildNodes ) {
                        list.Add(new Node(node));
                    }
                    return list.ToArray();
                }
            }

            public XmlNode XmlNode {
                get;
                private set;
            }
        }
    }
}
