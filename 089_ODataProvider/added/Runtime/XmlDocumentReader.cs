// The driver's XML reader as a document walked by paths, which XmlPathReader calls (the CROSS APPLY reader of
// an XML column), the XML sibling of the JSON reader's document mode (JsonParser.X(true)/d/H/j/A/N/y, which JsonPathReader
// calls at the same places): N(true) reads the text as a document, C gives the text (in pieces), u ends it (it is then
// read; a malformed text throws). m(path) moves to a node when it exists: "/" starts at the document (its first step is
// the root element), a path without it is read from the current node; each step is an element name or "*" (any
// element), and "name[n]" is the n-th (from 1) element that the step matches; names are compared without case, as
// XmlPathReader's base counts a row's column names. t() is the current node's text, Q() its number of child elements and
// P(i) the name of the i-th (from 0), A() its number of attributes, d(i) the name of the i-th and f(i) its value. The event
// mode (JK, ra/rO/hT, JE, mm, Ye) is in src/ODataProvider/XmlDocumentReader.Events.cs.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ODataProvider {
    internal partial class XmlDocumentReader {
        private readonly StringBuilder text = new StringBuilder();
        private bool asDocument;
        private XmlDocument document;
        private System.Xml.XmlNode current;

        public XmlDocumentReader() {
        }

        /// <summary>Whether the text is read as a document (walked by m, t, Q, P, A, d, f).</summary>
        public void N(bool dom) { asDocument = dom; }

        /// <summary>Gives (a piece of) the text.</summary>
        public void C(string xml) { text.Append(xml); }

        /// <summary>Ends the text: as a document it is read now, the current node its root.</summary>
        public void u() {
            if (!asDocument) return;
            XmlDocument read = new XmlDocument();
            read.LoadXml(text.ToString());
            document = read;
            current = document;
            text.Length = 0;
        }

        /// <summary>Moves to the node of the path when it exists; the current node stays otherwise.</summary>
        public bool m(string path) {
            if (document == null || path == null) return false;
            System.Xml.XmlNode node = path.StartsWith("/", StringComparison.Ordinal) ? document : current;
            foreach (string step in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
                node = Step(node, step);
                if (node == null) return false;
            }
            current = node;
            return true;
        }

        private static System.Xml.XmlNode Step(System.Xml.XmlNode node, string step) {
            string name = step.Trim();
            int position = 1;
            int open = name.IndexOf('[');
            if (open > 0 && name.EndsWith("]", StringComparison.Ordinal)) {
                if (!int.TryParse(name.Substring(open + 1, name.Length - open - 2), out position) || position < 1) return null;
                name = name.Substring(0, open);
            }
            foreach (System.Xml.XmlNode child in node.ChildNodes) {
                if (child.NodeType != XmlNodeType.Element) continue;
                if (name != "*" && !string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
                if (--position == 0) return child;
            }
            return null;
        }

        /// <summary>The current node's text.</summary>
        public string t() { return current == null ? null : current.InnerText; }

        private List<System.Xml.XmlNode> Elements() {
            List<System.Xml.XmlNode> elements = new List<System.Xml.XmlNode>();
            if (current != null) {
                foreach (System.Xml.XmlNode child in current.ChildNodes) {
                    if (child.NodeType == XmlNodeType.Element) elements.Add(child);
                }
            }
            return elements;
        }

        /// <summary>The number of the current node's child elements.</summary>
        public int Q() { return Elements().Count; }

        /// <summary>The name of the i-th child element (from 0).</summary>
        public string P(int index) { return Elements()[index].Name; }

        /// <summary>The number of the current node's attributes.</summary>
        public int A() { return current == null || current.Attributes == null ? 0 : current.Attributes.Count; }

        /// <summary>The name of the i-th attribute (from 0).</summary>
        public string d(int index) { return current.Attributes[index].Name; }

        /// <summary>The value of the i-th attribute (from 0).</summary>
        public string f(int index) { return current.Attributes[index].Value; }
    }
}
