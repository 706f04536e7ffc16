/*
 * Gives name-based access to sections and attributes of an XML settings document, creating a
 * missing element or attribute when it is asked for. The outer indexer finds a section from the
 * document or its root element. Node repeats that find-or-create pattern on child elements and
 * attributes, writing into the same document.
 */
using System.Collections.Generic;
using TagConverterDll;
using System.Xml;

namespace TagConverterPlugin
{
    public class ModbusSettings : ConverterSettings
    {
        public class Node
        {
            public Node(XmlNode xmlNode)
            {
                XmlNode = xmlNode;
            }

            /// <summary>
            /// The name is an XPath relative to this node. If nothing matches, a new element of
            /// that name is appended, so merely reading a path can extend the document.
            /// </summary>
            public Node this[string name]
            {
                get
                {
                    XmlNode node = XmlNode.SelectSingleNode(name);

                    if (node == null)
                    {
                        node = XmlNode.AppendChild(XmlNode.OwnerDocument.CreateElement(name));
                    }

                    return new Node(node);
                }
            }

            public string Name
            {
                get { return XmlNode.Name; }
            }

            /// <summary>
            /// A missing attribute gives an empty string and leaves the document unchanged, unlike
            /// the overload that takes a default.
            /// </summary>
            public string GetAttribute(string name)
            {
                XmlAttribute att = XmlNode.Attributes[name];

                if (att != null)
                {
                    return att.Value;
                }

                return string.Empty;
            }

            public string GetAttribute(string name, string defaultValue)
            {
                XmlAttribute att = XmlNode.Attributes[name];

                if (att == null)
                {
                    // The default is stored in the document, so later reads and saves see it, not
                    // just this call.
                    att = XmlNode.Attributes.Append(XmlNode.OwnerDocument.CreateAttribute(name));
                    att.Value = defaultValue;
                }

                return att.Value;
            }

            public void SetAttribute(string name, string value)
            {
                XmlAttribute att = XmlNode.Attributes[name];
                if (att == null)
                {
                    att = XmlNode.Attributes.Append(XmlNode.OwnerDocument.CreateAttribute(name));
                }
                att.Value = value;
            }

            /// <summary>
            /// Each call builds a new array over every child node, including text and comment
            /// nodes. Changing the array does not change the document.
            /// </summary>
            public Node[] Nodes
            {
                get
                {
                    List<Node> nodes = new List<Node>();

                    foreach (XmlNode node in XmlNode.ChildNodes)
                    {
                        nodes.Add(new Node(node));
                    }

                    return nodes.ToArray();
                }
            }

            public XmlNode XmlNode { get; private set; }
        }

        public Node this[string name]
        {
            get
            {
                // The name is evaluated as an XPath expression, so a plain section name matches
                // the first element of that name at the root. A document holds one root: a name
                // that is not the root is looked up, and a missing section created, under it.
                XmlNode node = Document.SelectSingleNode(name) ?? (Document.DocumentElement == null ? null : Document.DocumentElement.SelectSingleNode(name));

                if (node == null)
                {
                    // With no root yet, the new element becomes the root. Otherwise it is appended
                    // under the existing root.
                    node = (Document.DocumentElement ?? (XmlNode)Document).AppendChild(Document.CreateElement(name));
                }

                return new Node(node);
            }
        }
    }
}
