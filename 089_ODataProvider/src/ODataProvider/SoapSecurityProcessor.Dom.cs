// What SoapSecurityProcessor reads of the parsed SOAP message, like its twin 088's SoapSecurityProcessor over XmlTextParser
// and EdiDocumentNode: the reader's node at a path (mH), the text between two offsets (GJ), a text parsed (hY), the selected
// node (TZ); a node's path (f), its element range (S, u), its parent (B), its name test (hD) and a child by name (Lb).
namespace ODataProvider {
    internal partial class XmlDocumentReader {
        // 088's XmlTextParser.FindNode: the node of the path, null when there is none
        public XmlNode mH(string path) {
            DomNode found = feed == null || feed.domRoot == null || string.IsNullOrEmpty(path) ? null : feed.SelectNode(path);
            return found == null ? null : new XmlNode(found);
        }

        // 088's XmlTextParser.GetBufferRange: the text as written between two offsets
        public string GJ(int start, int end) { return feed.GetRawText(start, end); }

        // 088's XmlTextParser.AppendString: the text fed to the parser
        public void hY(string xml) { hw(xml); }

        // 088's XmlTextParser.GetDomCursor: the selected node
        public XmlNode TZ() { return dld; }
    }

    internal partial class XmlNode {
        // 088's EdiDocumentNode.g: the node's path from the root
        public string f() { return node.f(); }

        // 088's EdiDocumentNode.n and q: the element's range in the text (its start tag's start, its end tag's end)
        public int S() { return node.StartTag; }

        public int u() { return node.jrp; }

        // 088's EdiDocumentNode.b: the parent
        public XmlNode B() { return Of(node.S()); }

        // 088's EdiDocumentNode.IsNamed: the name as written or its local name
        public bool hD(string elementName) { return elementName == node.g() || elementName == node.t(); }

        // 088's EdiDocumentNode.FindChild: the first child of that name
        public XmlNode Lb(string elementName) {
            for (DomNode child = node.FirstChild(); child != null; child = child.NextSibling()) {
                if (elementName == child.g() || elementName == child.t()) {
                    return new XmlNode(child);
                }
            }
            return null;
        }

        // 088's EdiDocumentNode.GetChild, its attributes with their namespaces (EbmsHelper's walk)
        internal System.Collections.Generic.IEnumerable<XmlNode> Children() {
            for (DomNode child = node.FirstChild(); child != null; child = child.NextSibling()) {
                yield return new XmlNode(child);
            }
        }

        internal string LocalName() { return node.t(); }

        internal System.Collections.Generic.IEnumerable<AttributeInfo> Attributes() {
            for (int k = 0; node.Attributes != null && k < node.Attributes.W(); k++) {
                yield return (AttributeInfo)node.Attributes.W(k);
            }
        }
    }

    internal sealed partial class AttributeInfo {
        // 088's HtmlAttribute.a: the attribute's namespace
        public string GetNamespace() { return namespaceUri; }
    }

    internal partial class XmlAttributeInfo {
        // 088's HtmlAttribute.R: the name test (the name or its local name)
        public bool C(string attributeName) {
            int colon = attributeName.IndexOf(':');
            return A() == attributeName || (colon >= 0 && A() == attributeName.Substring(colon + 1));
        }
    }
}
