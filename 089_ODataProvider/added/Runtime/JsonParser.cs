// The driver's JSON reader, written from its callers (JsonReader, JsonPathReader, MetadataFormatter), after 088's
// JsonDocument and 090's event mode of JsonParser. The text is given by d (in pieces or whole: once the pieces hold a
// whole value it is read) and H ends it (what is left must be a whole value, else the text is malformed). As a
// document (X(true)): S(path) moves to a node, j(path) does so when the node exists; "$" is the root, "$.a.b" a
// member, "$[n]" or "$.a[n]" the item n (from 0) of an array; a path without "$" is read from the current node, and
// there "name[n]" is the n-th (from 1) of a name that stands more than once (JsonPathReader's repeated names), names
// compared without case as JsonPathReader counts them. d() is the node's kind (0 object, 1 array, 2 string, 3 number,
// 4 true/false, 5 null), A() its JSON text (a string with its quotes), N() its number of children, y(n) the name of the
// n-th (from 0; an array's items are named "["). As events (a handler given to the constructor or by o): the filter
// (IFeedFilter) hears the document's start and end (Fp, Fk), each member by its name (start, value, end), an array's item by
// its value and an end without a name, and, with FireEventsOnBrackets, the document as "json" and each object and
// array by "{" ... "}" and "[" ... "]"; a string value comes without its quotes, its escapes undone with
// StringProcessingOptions bit 2. A malformed text is told to the filter (SetError), or raised without one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ODataProvider {
    /// <summary>What a JSON reader is made with: its handler of events (an IParserCallbacks that is also an IFeedFilter).</summary>
    internal interface TextSinkOptions {
    }

    /// <summary>The handler that a JsonParser is given (o); it hears the events of IFeedFilter.</summary>
    internal interface IParserCallbacks : TextSinkOptions {
    }

    /// <summary>
    /// The notices of a text read as elements, under the names of its first-commit implementers (MetadataFormatter's
    /// ResultCollector; Log.cs's Wal2JsonParser names the same eight in the same order OnDocumentStart, ...): Fp the
    /// document's start, Fk its end, BeginRow(name) an element's start, EndRow(name) its end, AppendText(text) its
    /// text, SetError(position, message) a malformed text; br and bV (Wal2JsonParser's OnWhitespace and OnComment) are
    /// not raised by the JSON reader, whose events tell no whitespace and no comment.
    /// </summary>
    internal interface IFeedFilter {
        void AppendText(string text);
        void Fk();
        void EndRow(string name);
        void SetError(int code, string message);
        void br(string text);
        void bV(string text);
        void Fp();
        void BeginRow(string name);
    }

    internal class JsonParser {
        private sealed class Node {
            public int Kind;
            public string Name;
            public string Text;
            public Node Parent;
            public readonly List<Node> Children = new List<Node>();
        }

        private IFeedFilter filter;
        private bool buildDom;
        private bool fireEventsOnBrackets;
        private int stringProcessingOptions;
        private readonly StringBuilder pending = new StringBuilder();
        private string text;
        private int position;
        private Node root;
        private Node current;

        public JsonParser() {
        }

        public JsonParser(TextSinkOptions options) {
            filter = options as IFeedFilter;
        }

        /// <summary>Sets the handler of the events.</summary>
        public void o(IParserCallbacks callbacks) { filter = callbacks as IFeedFilter; }

        /// <summary>Whether the document is kept for paths (S, j, d(), A, N, y).</summary>
        public void X(bool dom) { buildDom = dom; }

        /// <summary>
        /// A "Name=Value" setting: FireEventsOnBrackets and StringProcessingOptions are kept; CacheContent is taken as
        /// it stands (the text read is always dropped once told).
        /// </summary>
        public string N(string setting) {
            int eq = setting.IndexOf('=');
            string name = eq < 0 ? setting.Trim() : setting.Substring(0, eq).Trim();
            string value = eq < 0 ? null : setting.Substring(eq + 1).Trim();
            if (string.Equals(name, "FireEventsOnBrackets", StringComparison.OrdinalIgnoreCase)) {
                if (value == null) {
                    return fireEventsOnBrackets ? "True" : "False";
                }
                fireEventsOnBrackets = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            } else if (string.Equals(name, "StringProcessingOptions", StringComparison.OrdinalIgnoreCase)) {
                if (value == null) {
                    return stringProcessingOptions.ToString(CultureInfo.InvariantCulture);
                }
                stringProcessingOptions = int.Parse(value, CultureInfo.InvariantCulture);
            }
            return "";
        }

        /// <summary>Forgets the text and the document read (the settings and the handler stay).</summary>
        public void E() {
            pending.Clear();
            root = current = null;
        }

        /// <summary>Takes a piece of the text; once the pieces hold a whole value it is read.</summary>
        public void d(string json) {
            pending.Append(json);
            if (IsComplete(pending)) {
                H();
            }
        }

        /// <summary>Ends the text: what is left is read (a malformed or unfinished text is an error).</summary>
        public void H() {
            if (pending.Length == 0) {
                return;
            }
            string whole = pending.ToString();
            pending.Clear();
            try {
                Parse(whole);
            } catch (FormatException ex) {
                if (filter == null) {
                    throw;
                }
                filter.SetError(position, ex.Message);
            }
        }

        private static bool IsComplete(StringBuilder json) {
            int depth = 0;
            bool inString = false, started = false;
            for (int k = 0; k < json.Length; k++) {
                char c = json[k];
                if (inString) {
                    if (c == '\\') k++;
                    else if (c == '"') inString = false;
                } else if (c == '"') { inString = true; started = true; }
                else if (c == '{' || c == '[') { depth++; started = true; }
                else if (c == '}' || c == ']') depth--;
            }
            return started && depth == 0 && !inString;
        }

        private void Parse(string json) {
            text = json;
            position = 0;
            SkipSpace();
            Node read = ReadValue("json", null);
            SkipSpace();
            if (position < text.Length)
                throw Invalid("unexpected text after the value");
            if (buildDom) {
                root = current = read;
            }
            if (filter != null) {
                filter.Fp();
                Fire(read, fireEventsOnBrackets ? "json" : null);
                filter.Fk();
            }
        }

        private void Fire(Node node, string name) {
            if (name != null) {
                filter.BeginRow(name);
            }
            if (node.Kind <= 1) {
                if (fireEventsOnBrackets) {
                    filter.BeginRow(node.Kind == 0 ? "{" : "[");
                }
                foreach (Node child in node.Children) {
                    Fire(child, node.Kind == 0 ? child.Name : null);
                }
                if (fireEventsOnBrackets) {
                    filter.EndRow(node.Kind == 0 ? "}" : "]");
                }
            } else {
                filter.AppendText(node.Kind != 2 ? node.Text : (stringProcessingOptions & 2) != 0 ? Unquote(node.Text) : node.Text.Substring(1, node.Text.Length - 2));
                if (name == null) {
                    filter.EndRow("");
                }
            }
            if (name != null) {
                filter.EndRow(name);
            }
        }

        private Exception Invalid(string what) {
            return new FormatException("Invalid JSON: " + what + " at position " + position + ".");
        }

        private void SkipSpace() {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
                position++;
        }

        private Node ReadValue(string name, Node parent) {
            if (position >= text.Length)
                throw Invalid("unexpected end");
            Node node = new Node { Name = name, Parent = parent };
            int start = position;
            char c = text[position];
            if (c == '{' || c == '[') {
                bool isObject = c == '{';
                char close = isObject ? '}' : ']';
                node.Kind = isObject ? 0 : 1;
                position++;
                SkipSpace();
                if (position < text.Length && text[position] == close) {
                    position++;
                } else {
                    while (true) {
                        SkipSpace();
                        string member = "[";
                        if (isObject) {
                            if (position >= text.Length || text[position] != '"')
                                throw Invalid("a member name was expected");
                            int nameStart = position;
                            SkipString();
                            member = Unquote(text.Substring(nameStart, position - nameStart));
                            SkipSpace();
                            if (position >= text.Length || text[position] != ':')
                                throw Invalid("':' was expected");
                            position++;
                            SkipSpace();
                        }
                        node.Children.Add(ReadValue(member, node));
                        SkipSpace();
                        if (position < text.Length && text[position] == ',') { position++; continue; }
                        if (position < text.Length && text[position] == close) { position++; break; }
                        throw Invalid("',' or '" + close + "' was expected");
                    }
                }
            } else if (c == '"') {
                node.Kind = 2;
                SkipString();
            } else if (c == 't' || c == 'f' || c == 'n') {
                string word = c == 't' ? "true" : c == 'f' ? "false" : "null";
                if (string.CompareOrdinal(text, position, word, 0, word.Length) != 0)
                    throw Invalid("unknown word");
                position += word.Length;
                node.Kind = c == 'n' ? 5 : 4;
            } else if (c == '-' || char.IsDigit(c)) {
                position++;
                while (position < text.Length && ("+-.eE".IndexOf(text[position]) >= 0 || char.IsDigit(text[position])))
                    position++;
                node.Kind = 3;
            } else {
                throw Invalid("unexpected character '" + c + "'");
            }
            node.Text = text.Substring(start, position - start);
            return node;
        }

        private void SkipString() {
            position++;
            while (position < text.Length && text[position] != '"')
                position += text[position] == '\\' ? 2 : 1;
            if (position >= text.Length)
                throw Invalid("unterminated string");
            position++;
        }

        /// <summary>The value of a JSON string (its quotes removed, its escapes undone).</summary>
        private static string Unquote(string quoted) {
            StringBuilder value = new StringBuilder();
            for (int k = 1; k < quoted.Length - 1; k++) {
                char c = quoted[k];
                if (c != '\\') {
                    value.Append(c);
                    continue;
                }
                char e = quoted[++k];
                switch (e) {
                    case 'b': value.Append('\b'); break;
                    case 'f': value.Append('\f'); break;
                    case 'n': value.Append('\n'); break;
                    case 'r': value.Append('\r'); break;
                    case 't': value.Append('\t'); break;
                    case 'u': value.Append((char)int.Parse(quoted.Substring(k + 1, 4), NumberStyles.HexNumber)); k += 4; break;
                    default: value.Append(e); break;
                }
            }
            return value.ToString();
        }

        // The document side.

        /// <summary>The node of a path: from the root when it starts with "$", else from the current node.</summary>
        private Node Find(string path) {
            if (root == null || path == null)
                return null;
            Node node = path.StartsWith("$", StringComparison.Ordinal) ? root : current;
            string rest = path.StartsWith("$", StringComparison.Ordinal) ? path.Substring(1) : path;
            foreach (string step in rest.Split('.')) {
                if (step.Length == 0)
                    continue;
                int bracket = step.IndexOf('[');
                string name = bracket < 0 ? step : step.Substring(0, bracket);
                int index = -1;
                if (bracket >= 0 && (!step.EndsWith("]", StringComparison.Ordinal)
                    || !int.TryParse(step.Substring(bracket + 1, step.Length - bracket - 2), NumberStyles.None, CultureInfo.InvariantCulture, out index)))
                    return null;
                if (name.Length > 0) {
                    List<Node> named = node.Children.FindAll(child => node.Kind == 0 && string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (named.Count == 0)
                        return null;
                    if (named.Count > 1 && index >= 0) {
                        // A name that stands more than once: its n-th instance, from 1.
                        if (index < 1 || index > named.Count)
                            return null;
                        node = named[index - 1];
                        continue;
                    }
                    node = named[0];
                }
                if (index >= 0) {
                    if (node.Kind != 1 || index >= node.Children.Count)
                        return null;
                    node = node.Children[index];
                }
            }
            return node;
        }

        /// <summary>Moves to the node of a path; a path that does not exist is an error.</summary>
        public void S(string path) {
            Node node = Find(path);
            if (node == null)
                throw new FormatException("The path " + path + " does not exist in the JSON document.");
            current = node;
        }

        /// <summary>Moves to the node of a path when it exists, and tells whether it does.</summary>
        public bool j(string path) {
            Node node = Find(path);
            if (node != null)
                current = node;
            return node != null;
        }

        /// <summary>The kind of the current node (0 object, 1 array, 2 string, 3 number, 4 true/false, 5 null).</summary>
        public int d() { return current == null ? 5 : current.Kind; }

        /// <summary>The JSON text of the current node (a string with its quotes).</summary>
        public string A() { return current == null ? null : current.Text; }

        /// <summary>The number of children of the current node.</summary>
        public int N() { return current == null ? 0 : current.Children.Count; }

        /// <summary>The name of the current node's child at an index (from 0).</summary>
        public string y(int index) { return current.Children[index].Name; }
    }
}
