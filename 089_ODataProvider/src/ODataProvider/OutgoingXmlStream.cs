// OutgoingXmlStream, the reader of XmppAgent's two XML streams,
// like its readable twin 088's StreamHandler over XmlTextParser: hY feeds text a character at a time, keeping it, so that each
// element event takes the text seen so far; for the incoming stream (made with the agent) the stream's open tag goes to
// OnStreamOpened, each child of the stream, a stanza, to OnXmlReceived, and the close tag to OnStreamClosed. A tag that is not
// the stream's where one must be is error 603. The events come from the fed reader (MarkupParser) to an IAuthEvents owner,
// here a sink that hands the start and end of elements to the stream.
namespace ODataProvider {
    internal sealed class OutgoingXmlStream : XmlDocumentReader {
        private readonly XmppAgent agent;
        private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();
        private int depth;
        private ProtocolException error;

        private OutgoingXmlStream(ElementSink sink, object agent, object context) : base(sink, context) {
            sink.stream = this;
            this.agent = agent as XmppAgent;
        }

        // 088's StreamHandler(client, state)
        internal OutgoingXmlStream(object agent, object context) : this(new ElementSink(), agent, context) {
        }

        // 088's StreamHandler.AppendString: the text fed a character at a time; an error of an element event is thrown after it
        public void hY(string xml) {
            if (xml == null) {
                return;
            }
            char[] one = new char[1];
            for (int i = 0; i < xml.Length; i++) {
                one[0] = xml[i];
                if (agent != null) {
                    text.Append(one[0]);
                }
                m(one, 0, 1);
                if (error != null) {
                    ProtocolException e = error;
                    error = null;
                    throw e;
                }
            }
        }

        // 088's StreamHandler.FinishParsing: a new stream from the start
        public new void Yq() {
            depth = 0;
            text.Length = 0;
            error = null;
            base.Yq();
        }

        private string TakeText() {
            string taken = text.ToString();
            text.Length = 0;
            return taken;
        }

        private static bool IsStream(string ns, string localName, string qualifiedName) {
            return StringHelper.SQ(qualifiedName, "stream:stream") || (StringHelper.SQ(localName, "stream") && StringHelper.SQ(ns, "http://etherx.jabber.org/streams"));
        }

        // 088's StreamHandler.OnStartElement
        private void OnStart(string ns, string localName, string qualifiedName) {
            if (agent == null) {
                return;
            }
            if (depth == 0) {
                if (!IsStream(ns, localName, qualifiedName)) {
                    error = new ProtocolException(603, "XML data is invalid: expected \"stream\" open tag but found \"" + localName + "\".");
                }
                agent.OnStreamOpened(TakeText());
            }
            depth++;
        }

        // 088's StreamHandler.OnEndElement
        private void OnEnd(string ns, string localName, string qualifiedName) {
            if (agent == null) {
                return;
            }
            depth--;
            if (depth == 0) {
                if (!IsStream(ns, localName, qualifiedName)) {
                    error = new ProtocolException(603, "XML data is invalid: expected \"stream\" close tag but found \"" + localName + "\".");
                }
                agent.OnStreamClosed(TakeText());
            }
            else if (depth == 1) {
                agent.OnXmlReceived(TakeText());
            }
        }

        // The fed reader's owner: the start and end of elements go to the stream, the rest is not needed
        private sealed class ElementSink : IAuthEvents {
            internal OutgoingXmlStream stream;

            public void Ow(string ns, string localName, string qualifiedName, bool isEmpty) {
                stream.OnStart(ns, localName, qualifiedName);
                if (isEmpty) {
                    stream.OnEnd(ns, localName, qualifiedName);
                }
            }

            public void Os(string ns, string localName, string qualifiedName, bool isEmpty) {
                if (!isEmpty) {
                    stream.OnEnd(ns, localName, qualifiedName);
                }
            }

            public void qe(string text) { }
            public void qY(string text) { }
            public void qh(string uri) { }
            public void ReportError(int code, string message) { }
            public void UJ(string name, string[] values) { }
            public void qL(string text) { }
            public void qn(string text) { }
            public void qI(string text) { }
            public void Uq(string keyword, string text) { }
            public void UM(string prefix, string uri) { }
        }
    }

    internal partial class XmlDocumentReader {
        // 088's XmlTextParser.SetCollectNamespaces: MarkupParser keeps the namespace declarations it meets anyway, nothing to set
        public void Q(bool value) { }

        // 088's XmlTextParser.SetCacheContent: the content as written is kept whenever a DOM is built (Feed), nothing to set
        public void JC(bool value) { }

        // 088's XmlTextParser.GetDomDepth: the depth of the selected node, 1 for the root, 0 for none
        public int TK() {
            int depth = 0;
            for (DomNode node = feed == null ? null : feed.currentNode; node != null; node = node.S()) {
                depth++;
            }
            return depth;
        }

        // 088's XmlTextParser.GetDomContent: the selected element's content as written
        public string Tj() { return TO(); }

        // 088's XmlTextParser.ParseFragment: the text read anew as a document, the root selected; no element in it is error 210
        public void GM(string xml, bool requireMarkup) {
            Yq();
            mm(true);
            hw(xml);
            mY("/");
            if (requireMarkup && (feed == null || feed.currentNode == null)) {
                throw new ProtocolException(210, "DOM tree unavailable: no XML markup was found in input text.");
            }
        }

        // 088's XmlTextParser.Attributes: the attributes of the element just started (XmlAttributeInfo: A its name, u its value)
        public System.Collections.ArrayList dlb { get { return Ta(); } }
    }
}
