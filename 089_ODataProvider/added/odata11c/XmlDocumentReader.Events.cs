// The event mode of the driver's XML reader, written from CodeFieldParser (the code lists of an EDI schema file) with its
// kin SchemaParser, ProfileManager, SchemaConverter and XmppAgent, which call it the same way. JK(path) reads a file and
// tells each element's start (ra), end (rO, also right after the start of an empty element, isEmpty true, as
// SchemaParser's depth count needs) and text (hT); JE(name) is an attribute of the element just started (during the read), else
// of the document's current node, "" when it has none (XmppAgent compares JE("version") at once). mm is N, whether the text is
// also kept as a document: SchemaConverter sets it before the lookups that "go to this document" and ProfileManager before
// walking the profile by paths, the event-only readers clear it (ComponentWrapper's name for it, SetBlocking, is not
// borne out by any call site). Ye starts again (ComponentWrapper calls it ResetState).
using System.Collections.Generic;
using System.Xml;

namespace ODataProvider {
    internal partial class XmlDocumentReader {
        private readonly Dictionary<string, string> started = new Dictionary<string, string>();

        /// <summary>The owner and context that the driver's components are made with (as XmlProcessorBase); no reader
        /// member reads them.</summary>
        public XmlDocumentReader(object owner, object context) : this() {
        }

        public void mm(bool dom) { N(dom); }

        public void Ye() {
            text.Length = 0;
            document = null;
            current = null;
            started.Clear();
        }

        public void JK(string path) {
            using (XmlReader reader = XmlReader.Create(path)) {
                while (reader.Read()) {
                    switch (reader.NodeType) {
                        case XmlNodeType.Element:
                            string ns = reader.NamespaceURI, local = reader.LocalName, name = reader.Name;
                            bool empty = reader.IsEmptyElement;
                            started.Clear();
                            while (reader.MoveToNextAttribute()) started[reader.Name] = reader.Value;
                            ra(ns, local, name, empty);
                            if (empty) rO(ns, local, name, true);
                            break;
                        case XmlNodeType.EndElement:
                            rO(reader.NamespaceURI, reader.LocalName, reader.Name, false);
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.Whitespace:
                        case XmlNodeType.SignificantWhitespace:
                            hT(reader.Value);
                            break;
                    }
                }
            }
            started.Clear();
            if (asDocument) {
                document = new XmlDocument();
                document.Load(path);
                current = document;
            }
        }

        public string JE(string name) {
            string value;
            if (started.TryGetValue(name, out value)) return value;
            System.Xml.XmlAttribute attribute = current == null || current.Attributes == null ? null : current.Attributes[name];
            return attribute == null ? "" : attribute.Value;
        }

        public virtual void ra(string ns, string localName, string qualifiedName, bool isEmpty) {
        }

        public virtual void rO(string ns, string localName, string qualifiedName, bool isEmpty) {
        }

        public virtual void hT(string value) {
        }
    }
}
