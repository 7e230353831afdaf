// The element tree of a parsed script and what builds it, like their readable twins in 087: DomNode (087's
// ElementNode: parent, children, attributes AttributeInfo, namespace declarations, text, the offsets and line the
// parser records, the keyword made of it; a step path selected from it), ParserBase (087's MarkupReaderBase: the error
// kept for the parser's thread), PathTokenizer (087's DelimitedTokenizer over the steps of a path) and PropertyAccessor
// (087's IOptionReader, a parser setting read or set by name). The names are those 089's MarkupParser, keyword
// classes and OperationDescriptor call.
using System;

namespace ODataProvider {
    internal sealed partial class DomNode {
        private DomNode parent;
        private DomNode previousSibling;
        private DomNode nextSibling;
        private DomNode firstChild;
        private DomNode lastChild;
        private int childCount;
        private ObjectList childList;
        private readonly ObjectList excluded = new ObjectList();
        private readonly NameInfo name;
        public ObjectList Attributes;
        internal ObjectList Namespaces;
        internal int StartTag;
        internal int StartContent;
        internal MarkupParser Parser;
        /// <summary>The line of the start tag (the keywords hand it to the run as the stage, 087's p).</summary>
        internal int H;
        /// <summary>Offsets of the content's start (n) and end (k) and of the end tag's end (jrp), as MarkupParser sets
        /// them (087's ecx, K, ecw).</summary>
        internal int n;
        internal int k;
        internal int jrp;
        internal readonly SqlStringBuilder jro = new SqlStringBuilder(16);
        /// <summary>The keyword made of the element (087's eda).</summary>
        internal object jrs;

        internal DomNode(DomNode parent, NameInfo name, ObjectList attributes, ObjectList namespaces, int startTag, int startContent, MarkupParser parser, int line) {
            this.parent = parent;
            this.name = name;
            Attributes = attributes;
            Namespaces = namespaces;
            StartTag = startTag;
            StartContent = startContent;
            n = startContent;
            Parser = parser;
            H = line;
        }

        internal ObjectList jrl { get { return Attributes; } }
        internal ObjectList jrk { get { return Namespaces; } }

        public DomNode S() { return parent; }

        /// <summary>The name as written (MarkupParser's GetCurrentContent; the keywords name their parent by it).</summary>
        public string g() { return name.rawName; }

        /// <summary>The name a keyword definition matches (CaseKeyword: ContainerRules.O.K(parent.t())): the local
        /// one, as 087's KeywordDescriptor.Matches compares the bare keyword name.</summary>
        public string t() { return name.localName; }

        public string GetPrefix() { return name.prefix; }

        /// <summary>The path of the node from the root (087's GetPath).</summary>
        public string f() { return (parent == null ? "" : parent.f()) + "/" + name.rawName; }

        /// <summary>The element's text (087's hT).</summary>
        public string Ig() { return jro.ToString(); }

        public ObjectList Z() {
            if (childList == null) {
                childList = new ObjectList(childCount);
                for (DomNode child = firstChild; child != null; child = child.nextSibling) {
                    childList.Add(child);
                }
            }
            return childList;
        }

        /// <summary>Appends a child (087's AppendChild); a child a keyword took out before stays out.</summary>
        public void P(DomNode child) {
            child.parent = this;
            if (excluded.Contains(child)) {
                return;
            }
            childCount++;
            if (lastChild == null) {
                firstChild = lastChild = child;
                child.previousSibling = child.nextSibling = null;
            }
            else {
                lastChild.nextSibling = child;
                child.previousSibling = lastChild;
                child.nextSibling = null;
                lastChild = child;
            }
            childList = null;
        }

        /// <summary>Takes a child out of the children (087's RemoveChild: a keyword's section); one not appended yet
        /// is kept out when it is.</summary>
        public void N(DomNode child) {
            if (child.parent != this) {
                return;
            }
            bool held = false;
            for (DomNode item = firstChild; item != null; item = item.nextSibling) {
                if (item == child) {
                    held = true;
                }
            }
            if (!held) {
                excluded.Add(child);
                return;
            }
            childCount--;
            if (child.previousSibling == null) firstChild = child.nextSibling; else child.previousSibling.nextSibling = child.nextSibling;
            if (child.nextSibling == null) lastChild = child.previousSibling; else child.nextSibling.previousSibling = child.previousSibling;
            childList = null;
        }

        private string ResolveNamespace(string prefix) {
            for (int i = 0; Namespaces != null && i < Namespaces.Count; i++) {
                NamespaceBinding binding = (NamespaceBinding)Namespaces[i];
                if (binding.GetPrefix().Equals(prefix) || binding.GetUri().Equals(prefix)) {
                    return binding.GetUri();
                }
            }
            return parent == null ? "" : parent.ResolveNamespace(prefix);
        }

        private bool MatchesName(string text) {
            return text.Length == 0 || text.Equals("*") || name.MatchesName(text);
        }

        private bool HasAttribute(string attr, string value) {
            string prefix = "";
            int colon = attr.IndexOf(':');
            if (colon >= 0) {
                prefix = attr.Substring(0, colon);
                attr = attr.Substring(colon + 1);
            }
            foreach (AttributeInfo attribute in Attributes) {
                if ((prefix.Length == 0 || attribute.GetPrefix().Equals(prefix)) && attribute.GetName().Equals(attr) && attribute.GetValue().Equals(value)) {
                    return true;
                }
            }
            return false;
        }

        private static bool IsNumber(string text) {
            foreach (char c in text) {
                if (!char.IsDigit(c)) return false;
            }
            return true;
        }

        /// <summary>The node at the steps of a path (087's Select): ".", "..", a name (with a prefix resolved to its
        /// namespace), name[n] the n-th such child from 1, name[@attr=value] the first with that attribute, name[last()]
        /// or name[last()-n] from the end; from the root (the first step names the node itself) or from this node.</summary>
        public DomNode W(PathTokenizer steps, bool fromRoot) {
            DomNode item = null;
            string step = steps.Next();
            if (step.Equals(".")) {
                item = this;
            }
            else if (step.Equals("..")) {
                item = parent;
            }
            else {
                string param = "";
                int pos = step.IndexOf('[');
                if (pos > -1) {
                    int close = step.IndexOf(']', pos);
                    param = step.Substring(pos + 1, (close < 0 ? step.Length : close) - pos - 1).Trim();
                    step = step.Substring(0, pos).Trim();
                }
                if ((pos = step.IndexOf(':')) != -1) {
                    string uri = ResolveNamespace(step.Substring(0, pos).Trim());
                    if (uri.Length == 0) {
                        return null;
                    }
                    step = (uri.EndsWith("/") ? uri : uri + "/") + step.Substring(pos + 1).Trim();
                }
                if (step.Length > 0 && fromRoot && !MatchesName(step)) {
                    return null;
                }
                if (param.Length > 0 && firstChild != null) {
                    if (IsNumber(param)) {
                        int index = int.Parse(param);
                        if (index < 1 || index > childCount) {
                            return null;
                        }
                        if (fromRoot) {
                            if (index != 1) return null;
                        }
                        else {
                            for (item = firstChild; item != null; item = item.nextSibling) {
                                if (item.MatchesName(step) && --index == 0) break;
                            }
                        }
                    }
                    else if (param.StartsWith("@")) {
                        string attr, value = "";
                        int eq = param.IndexOf('=', 1);
                        if (eq > 1) {
                            attr = param.Substring(1, eq - 1).Trim();
                            value = param.Substring(eq + 1).Trim().Trim('"', '\'');
                        }
                        else {
                            attr = param.Substring(1).Trim();
                        }
                        if (fromRoot) {
                            if (!HasAttribute(attr, value)) return null;
                        }
                        else {
                            for (item = firstChild; item != null; item = item.nextSibling) {
                                if (item.MatchesName(step) && item.HasAttribute(attr, value)) break;
                            }
                        }
                    }
                    else if (param.StartsWith("last()")) {
                        int back = 0;
                        int dash = param.IndexOf('-');
                        if (dash > -1) {
                            string count = param.Substring(dash + 1).Trim();
                            if (!IsNumber(count)) return null;
                            back = int.Parse(count);
                        }
                        for (item = lastChild; item != null; item = item.previousSibling) {
                            if (item.MatchesName(step) && back-- == 0) break;
                        }
                    }
                    else {
                        return null;
                    }
                }
                else if (!fromRoot) {
                    for (item = firstChild; item != null; item = item.nextSibling) {
                        if (item.MatchesName(step)) break;
                    }
                }
            }
            if (fromRoot) {
                item = this;
            }
            if (steps.i() && item != null) {
                return item.W(steps, false);
            }
            return item;
        }
    }

    /// <summary>An attribute of an element (087's ConfigAttribute): its name, namespace, prefix and value, in the order
    /// MarkupParser gives them.</summary>
    internal sealed partial class AttributeInfo {
        private readonly string name;
        private readonly string namespaceUri;
        private readonly string prefix;
        private readonly string value;

        public AttributeInfo(string name, string namespaceUri, string prefix, string value) {
            this.name = name;
            this.namespaceUri = namespaceUri;
            this.prefix = prefix;
            this.value = value;
        }

        public string GetName() { return name; }
        public string GetValue() { return value; }
        public string GetPrefix() { return prefix; }
        public string N() { return name; }
        public string d() { return value; }
    }

    /// <summary>The steps of a path split at a delimiter (087's DelimitedTokenizer): i() whether one is left.</summary>
    internal sealed class PathTokenizer {
        private readonly string[] steps;
        private int index;

        public PathTokenizer(string path, string delimiter) {
            steps = path.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool i() { return index < steps.Length; }

        public string Next() { return steps[index++]; }
    }

    /// <summary>A parser setting read or set by name (087's IOptionReader): A(name) tests the name, j() whether it is
    /// read, A() the value to set as a flag, S() as text.</summary>
    internal partial interface PropertyAccessor {
        string GetName();
        bool A(string name);
        bool j();
        bool A();
        string S();
    }

    /// <summary>The base of MarkupParser (087's MarkupReaderBase): the error raised on the parser's thread is kept
    /// (C) and thrown at the next character (H); an unknown setting is refused.</summary>
    internal partial class ParserBase {
        protected internal ConnectorException pendingError;
        protected internal object syncRoot;

        protected internal ParserBase(object syncRoot) {
            if (syncRoot == null) {
                throw new ParseException(202, "Synchronization object cannot be null.");
            }
            this.syncRoot = syncRoot;
        }

        public virtual void C(Exception e) {
            lock (syncRoot) {
                if (e == null) {
                    pendingError = null;
                }
                else if (pendingError == null) {
                    pendingError = e as ConnectorException ?? new ConnectorException("", ExceptionFormatter.N(e), e);
                }
            }
        }

        protected internal void H() {
            lock (syncRoot) {
                if (pendingError != null) {
                    ConnectorException e = pendingError;
                    pendingError = null;
                    throw e;
                }
            }
        }

        protected internal virtual string GetOrSetFeature(PropertyAccessor property) {
            throw new ParseException(202, "Unknown config property name \"" + property.GetName() + "\".");
        }

        public virtual void ReportError(int code, string text) {
        }
    }

    /// <summary>A namespace declared on an element (087's NamespaceEntry): N its URI (the end of a namespace is told
    /// by it), C its prefix, in the order MarkupParser makes them (URI, prefix).</summary>
    internal sealed class NamespaceBinding {
        private readonly string uri;
        private readonly string prefix;

        public NamespaceBinding(string uri, string prefix) {
            this.uri = uri;
            this.prefix = prefix;
        }

        public string N() { return uri; }
        public string C() { return prefix; }
        public string GetUri() { return uri; }
        public string GetPrefix() { return prefix; }
    }

    /// <summary>An error of the markup parser with its number (087's ExceptionFormatter(code, text)); C gives an
    /// error's text (087's ExceptionFormatter.H), as TryOperation and the event queue word it.</summary>
    internal class ParseException : ConnectorException {
        public ParseException(int code, string message) : base(code.ToString(), message) { Code = code; }

        public int Code { get; }

        public static string C(Exception e) { return ExceptionFormatter.N(e); }
    }

    /// <summary>An error in a script, with the element it stands at (087's ScriptException).</summary>
    internal class ConfigurationException : ConnectorException {
        public ConfigurationException(string code, string message, DomNode node) : base(code, message) { Node = node; }

        public DomNode Node { get; }

        /// <summary>The error's details (mirorel:throw's details attribute; 087's SetDetails).</summary>
        public void N(string details) { SetDetails(details); }
    }

    public partial class ObjectList {
        /// <summary>The items in order (the keywords' name: node.jrl.g()).</summary>
        public KeyEnumerator g() { return new KeyEnumerator(this); }
    }
}
