// The XML reader of the updategram parser (CloudStorageStore.cs: DefinitionXmlParser); its
// readable twin is 087's XmlTextParser and XmlEventHandler (its handler methods under 089's names): the
// scanner reads an XML text (d) and tells its handler of each element's start and end, text (CDATA
// too, as text), whitespace, comments, processing instructions, entity references, the document type
// and namespace declarations; while an element starts, A gives its attribute count, g(i) and X(i) an
// attribute's name and value, N(name) the value of a named one, and U and y() the line and column
// of the element. Z resets it and P takes 087's configuration text (name=value, CacheContent: the
// text is handed to the handler, not kept); it reads over System.Xml, without a DTD.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ODataProvider {
    internal interface XmlElementHandler {
        void AppendText(string data);
        void OnDocumentStart(string data);
        void OnElementEnd(string uri, string name, string qualifiedName, bool isEmpty);
        void OnComment(string data);
        void OnError(int level, string text);
        void OnProcessingInstruction(string target, string[] values);
        void OnEvdefen(string data);
        void OnWhitespace(string data);
        void OnEntity(string name);
        void OnAttribute(string name, string value);
        void OnElementStart(string uri, string name, string qualifiedName, bool isEmpty);
        void OnNamespace(string prefix, string uri);
    }

    internal sealed class XmlScanner {
        private readonly XmlElementHandler handler;
        private readonly object syncRoot;
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        private int column;

        /// <summary>The line of the element being read.</summary>
        public int U;

        public XmlScanner(XmlElementHandler handler, object syncRoot) {
            this.handler = handler;
            this.syncRoot = syncRoot;
        }

        public void Z() {
            attributes.Clear();
            U = 0;
            column = 0;
        }

        /// <summary>A configuration setting, name=value.</summary>
        public void P(string setting) {
            int equals = setting.IndexOf('=');
            if (equals > 0) settings[setting.Substring(0, equals).Trim()] = setting.Substring(equals + 1).Trim();
        }

        public int y() { return column; }

        public int A() { return attributes.Count; }

        public string g(int index) { return attributes[index].Key; }

        public string X(int index) { return attributes[index].Value; }

        public string N(string name) {
            foreach (KeyValuePair<string, string> attribute in attributes) {
                if (attribute.Key == name) return attribute.Value;
            }
            return null;
        }

        /// <summary>Reads the XML text and tells the handler of what it holds.</summary>
        public void d(string xml) {
            lock (syncRoot) {
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = false };
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), readerSettings)) {
                    IXmlLineInfo position = (IXmlLineInfo)reader;
                    try {
                        while (reader.Read()) {
                            U = position.LineNumber;
                            column = position.LinePosition;
                            Dispatch(reader);
                        }
                    }
                    catch (XmlException ex) {
                        handler.OnError(1, ex.Message);
                        throw;
                    }
                }
            }
        }

        private void Dispatch(XmlReader reader) {
            switch (reader.NodeType) {
                case XmlNodeType.Element:
                    bool isEmpty = reader.IsEmptyElement;
                    string uri = reader.NamespaceURI, localName = reader.LocalName, qualifiedName = reader.Name;
                    attributes.Clear();
                    for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute()) {
                        if (reader.Prefix == "xmlns" || reader.Name == "xmlns") {
                            handler.OnNamespace(reader.Prefix == "xmlns" ? reader.LocalName : "", reader.Value);
                            continue;
                        }
                        attributes.Add(new KeyValuePair<string, string>(reader.Name, reader.Value));
                        handler.OnAttribute(reader.Name, reader.Value);
                    }
                    reader.MoveToElement();
                    handler.OnElementStart(uri, localName, qualifiedName, isEmpty);
                    if (isEmpty) handler.OnElementEnd(uri, localName, qualifiedName, true);
                    break;
                case XmlNodeType.EndElement:
                    handler.OnElementEnd(reader.NamespaceURI, reader.LocalName, reader.Name, false);
                    break;
                case XmlNodeType.Text:
                case XmlNodeType.CDATA:
                    handler.AppendText(reader.Value);
                    break;
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    handler.OnWhitespace(reader.Value);
                    break;
                case XmlNodeType.Comment:
                    handler.OnComment(reader.Value);
                    break;
                case XmlNodeType.ProcessingInstruction:
                    handler.OnProcessingInstruction(reader.Name, reader.Value.Split(' ', System.StringSplitOptions.RemoveEmptyEntries));
                    break;
                case XmlNodeType.DocumentType:
                    handler.OnDocumentStart(reader.Name);
                    break;
                case XmlNodeType.EntityReference:
                    handler.OnEntity(reader.Name);
                    break;
            }
        }
    }
}
