// XmlDocumentReader as ComponentWrapper reads it: an incremental XML reader, like 088's XmlTextParser, which 088's twin
// ConnectionWrapper calls at the same places in the same order (ComponentWrapper's short names read so, one each):
// mm SetBuildDom, mJ SetReportNewlines, mE SetTrackElements, mY ValidatePath, TL GetNamespaces, Ta GetAttributes,
// TC GetSelectedNodes, TW GetDomName, TG GetDomNamespace, TS GetDomParentName, TV GetLastXPath, Tb GetDomLocalName,
// TO GetDomValue, TF GetDomText, m FeedChars, JE GetAttributeValue, FL ReadProperty, JP ContainsPath, hw FeedString,
// Ye Finish. The characters go, as fed, to 089's own toolkit XML parser, MarkupParser (the script engine's, in the
// build), whose events go to the reader's owner as IAuthEvents (ComponentWrapper) and whose DOM the readers walk.
// MarkupParser always reports text at line ends and checks tags only with a DOM, so mJ and mE have nothing to set.
using System;
using System.Collections;

namespace ODataProvider {
    internal partial class XmlDocumentReader : IDisposable {
        private MarkupParser feed;
        private bool disableEntityEvents;
        private int stringProcessing;
        private string charset = "utf-8";
        private string lastPath = "";

        private MarkupParser Feed() {
            if (feed == null) {
                FeedEvents events = new FeedEvents(this);
                feed = new MarkupParser(events, events);
                if (asDocument) {
                    feed.SetBuildTree(true);
                    feed.SetRawBuffering(true);
                }
            }
            return feed;
        }

        public void Dispose() { feed = null; }

        /// <summary>Ye (Finish): the text still pending is told and the fed state dropped, as Ye drops the document.</summary>
        partial void FinishFeed() {
            if (feed != null) {
                feed.ResetInternal();
                feed = null;
            }
            lastPath = "";
        }

        public void mJ(bool value) { }

        public void mE(bool value) { }

        public void m(char[] buffer, int offset, int count) {
            if (buffer == null || offset < 0) return;
            MarkupParser parser = Feed();
            int end = Math.Min(buffer.Length, offset + count);
            for (int i = offset; i < end; i++) parser.ProcessChar(buffer[i]);
        }

        public void hw(string text) { Feed().ParseText(text); }

        public bool JP(string path) { return feed != null && feed.HasXPathMatch(path); }

        /// <summary>Selects the node of the path ("" or "." nothing); JE then reads its attributes.</summary>
        public void mY(string path) {
            if (path == null || path.Length == 0 || path.Equals(".")) return;
            if (feed == null) throw new ParseException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
            feed.ValidateXPath(path);
            lastPath = feed.currentNode.f();
            KeepAttributes(feed.currentNode.Attributes);
        }

        /// <summary>A setting "Name=value" set, or "Name" read: the charset, StringProcessingOptions (1: the five XML
        /// entities and character references read as their text) and DisableEvalEntityEvent here, the rest MarkupParser's.</summary>
        public string FL(string setting) {
            SettingText option = new SettingText(setting);
            if (option.A("Charset")) {
                if (option.j()) return charset;
                charset = option.S();
            }
            else if (option.A("StringProcessingOptions")) {
                if (option.j()) return stringProcessing.ToString();
                stringProcessing = StringUtil.Tk(option.S(), 0);
            }
            else if (option.A("DisableEvalEntityEvent")) {
                if (option.j()) return disableEntityEvents.ToString();
                disableEntityEvents = option.A();
            }
            else {
                return Feed().GetOrSetFeature(option);
            }
            return "";
        }

        /// <summary>The namespace declarations of the element just started or selected, each as a name (prefix) and
        /// a value (URI): ComponentWrapper reads them as XmlElement's B and j.</summary>
        public ArrayList TL() {
            ArrayList list = new ArrayList();
            if (feed != null) {
                for (int i = 0; i < feed.namespaceDecls.W(); i++) {
                    NamespaceBinding binding = (NamespaceBinding)feed.namespaceDecls.W(i);
                    list.Add(new XmlElement(binding.C(), binding.N()));
                }
            }
            return list;
        }

        public ArrayList Ta() {
            ArrayList list = new ArrayList();
            if (feed != null) {
                for (int i = 0; i < feed.attributes.W(); i++) {
                    AttributeInfo attribute = (AttributeInfo)feed.attributes.W(i);
                    list.Add(new XmlAttributeInfo(attribute.GetName(), AttributeNamespace(attribute.GetPrefix()), attribute.GetPrefix(), attribute.GetValue()));
                }
            }
            return list;
        }

        /// <summary>The child elements of the selected node.</summary>
        public ArrayList TC() {
            ArrayList list = new ArrayList();
            DomNode cursor = Cursor();
            if (cursor != null) {
                ObjectList children = cursor.Z();
                for (int i = 0; i < children.W(); i++) list.Add(new XmlNode((DomNode)children.W(i)));
            }
            return list;
        }

        private DomNode Cursor() { return feed == null ? null : feed.currentNode; }

        public string TW() { DomNode c = Cursor(); return c == null ? "" : c.g(); }

        public string TG() { DomNode c = Cursor(); return c == null ? "" : c.NamespaceUri(); }

        public string TS() { DomNode c = Cursor(); return c == null || c.S() == null ? "" : c.S().g(); }

        public string TV() { return lastPath; }

        public string Tb() { DomNode c = Cursor(); return c == null ? "" : c.t(); }

        /// <summary>The selected element's content as written (kept only while CacheContent is on).</summary>
        public string TO() {
            DomNode c = Cursor();
            return c == null || feed.rawBuffer == null ? "" : feed.GetRawText(c.n, c.k);
        }

        public string TF() { DomNode c = Cursor(); return c == null ? "" : c.Ig(); }

        /// <summary>An attribute's namespace: none without a prefix, the XML one for "xml", else the URI that the
        /// element being read or the selected node or one of their ancestors binds the prefix to.</summary>
        private string AttributeNamespace(string prefix) {
            if (string.IsNullOrEmpty(prefix)) return "";
            if (prefix.Equals("xml")) return "http://www.w3.org/XML/1998/namespace";
            string uri = Bound(feed.namespaceDecls, prefix);
            for (DomNode node = feed.currentNode ?? feed.domRoot; uri == null && node != null; node = node.S()) {
                uri = Bound(node.Namespaces, prefix);
            }
            return uri ?? "";
        }

        private static string Bound(ObjectList bindings, string prefix) {
            for (int i = 0; bindings != null && i < bindings.W(); i++) {
                NamespaceBinding binding = (NamespaceBinding)bindings.W(i);
                if (prefix.Equals(binding.C())) return binding.N();
            }
            return null;
        }

        private void KeepAttributes(ObjectList attributes) {
            started.Clear();
            for (int i = 0; attributes != null && i < attributes.W(); i++) {
                AttributeInfo attribute = (AttributeInfo)attributes.W(i);
                started[attribute.GetName()] = attribute.GetValue();
            }
        }

        /// <summary>MarkupParser's events (ParserEventSink, named as FileResource reads them) told to the owner.</summary>
        private sealed class FeedEvents : ParserEventSink {
            private readonly XmlDocumentReader reader;

            public FeedEvents(XmlDocumentReader reader) { this.reader = reader; }

            private IAuthEvents Owner { get { return reader.eventOwner as IAuthEvents; } }

            public void OnText(string text) { Owner?.qe(text); }
            public void OnComment(string text) { Owner?.qY(text); }
            public void ReadElement(string ns, string name, string qualifiedName, bool empty) { Owner?.Os(ns, name, qualifiedName, empty); }
            public void OnEndTag(string uri) { Owner?.qh(uri); }
            public void OnPosition(int code, string text) { Owner?.ReportError(code, text); }

            public void OnStartTag(string name, string[] value) {
                if (reader.stringProcessing == 1 && value[0].StartsWith("&") && (name.StartsWith("#") || "lt gt amp apos quot".Split(' ').Contains(name))) {
                    value[0] = System.Net.WebUtility.HtmlDecode(value[0]);
                }
                if (!reader.disableEntityEvents) Owner?.UJ(name, value);
            }

            public void OnWhitespace(string text) { Owner?.qL(text); }
            public void OnSectionEnd(string text) { Owner?.qn(text); }
            public void OnSectionBegin(string text) { Owner?.qI(text); }
            public void OnAttribute(string keyword, string text) { Owner?.Uq(keyword, text); }

            public void OnElement(string ns, string name, string qualifiedName, bool empty) {
                reader.KeepAttributes(reader.feed.attributes);
                Owner?.Ow(ns, name, qualifiedName, empty);
            }

            public void OnNamespace(string prefix, string uri) { Owner?.UM(prefix, uri); }
        }

        /// <summary>A setting's text as MarkupParser reads it (PropertyAccessor): "Name" asks, "Name=value" sets.</summary>
        private sealed class SettingText : PropertyAccessor {
            private readonly string name;
            private readonly string value;

            public SettingText(string setting) {
                int eq = setting.IndexOf('=');
                name = (eq < 0 ? setting : setting.Substring(0, eq)).Trim();
                value = eq < 0 ? null : setting.Substring(eq + 1).Trim();
            }

            public string GetName() { return name; }
            public bool A(string other) { return string.Equals(name, other, StringComparison.OrdinalIgnoreCase); }
            public bool j() { return value == null; }
            public bool A() { return StringUtil.Tx(value, false); }
            public string S() { return value; }
        }
    }

    /// <summary>A child element of the selected node as ComponentWrapper reads it (088's EdiDocumentNode C, x, w, z
    /// at the same calls): K its name, g its namespace, W its prefix, Sr its text.</summary>
    internal partial class XmlNode {
        private readonly DomNode node;

        public XmlNode(DomNode node) { this.node = node; }

        public string K() { return node.g(); }
        public string g() { return node.NamespaceUri(); }
        public string W() { return node.GetPrefix(); }
        public string Sr() { return node.Ig(); }
    }

    internal sealed partial class DomNode {
        public string NamespaceUri() { return name.namespaceUri; }
    }

    /// <summary>A namespace declaration of TL as an XmlElement (its name the prefix, its text the URI): GetLogLevel and
    /// GetLogMessage read B and j where 088's ConnectionWrapper reads NamespaceBinding's prefix and URI.</summary>
    internal static class XmlElementNames {
        public static string B(this XmlElement element) { return element.GetElementName(); }
        public static string j(this XmlElement element) { return element.GetText(); }
    }
}
