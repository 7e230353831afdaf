// The event mode of the driver's XML reader, which CodeFieldParser (the code lists of an EDI schema file) calls; its
// readable twin is 088's XmlTextParser (which 088's SchemaParser, the twin of 089's, calls at the same places): JK is its
// ParseFile, telling each element's start (ra), end (rO, also right after the start of an empty element, isEmpty true, as
// SchemaParser's depth count needs) and text (hT); JE is GetAttributeValue, an attribute of the element just started
// (during the read), else of the document's current node, "" when it has none; mm is SetBuildDom, here N, whether the
// text is also kept as a document (ComponentWrapper's name for it, SetBlocking, is borne out by no call site); Ye is
// Finish, the state reset so that the reader can be used again.
using System.Collections.Generic;
using System.Xml;

namespace ODataProvider {
    internal partial class XmlDocumentReader {
        private readonly Dictionary<string, string> started = new Dictionary<string, string>();

        /// <summary>The owner whose events the fed reader tells (ComponentWrapper, as IAuthEvents, see
        /// added/Client/XmlDocumentReader.Feed.cs) and the context the components are made with.</summary>
        private readonly object eventOwner;

        public XmlDocumentReader(object owner, object context) : this() {
            eventOwner = owner;
        }

        public void mm(bool dom) { N(dom); }

        /// <summary>The fed reader's part of Ye (added/Client/XmlDocumentReader.Feed.cs).</summary>
        partial void FinishFeed();

        public void Ye() {
            FinishFeed();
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
                // the fed DOM too, which mY/TC/TW/TF walk after JK (ProfileManager, SchemaConverter; 088's XmlTextParser.ParseFile builds one DOM)
                Feed().ParseText(System.IO.File.ReadAllText(path));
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
