// The driver's JSON reader, which JsonReader, JsonPathReader and MetadataFormatter call: a map onto
// EvdeFen.Sql's JsonTree under the callers' names. The text is given by d (in pieces or whole: once the pieces hold a
// whole value it is read) and H ends it (what is left must be a whole value, else the text is malformed). As a
// document (X(true)): S(path) moves to a node, j(path) does so when the node exists; "$" is the root, "$.a.b" a
// member, "$[n]" or "$.a[n]" the item n (from 0) of an array; a path without "$" is read from the current node, and
// there "name[n]" is the n-th (from 1) of a name that stands more than once (JsonPathReader's repeated names), names
// compared without case as JsonPathReader counts them. d() is the node's kind (0 object, 1 array, 2 string, 3 number,
// 4 true/false, 5 null), A() its JSON text (a string with its quotes), N() its number of children, y(n) the name of the
// n-th (from 0; an array's items are named "["). As events (a handler given to the constructor or by o): the filter
// (IFeedFilter) hears the document's start and end (Fp, Fk), each member by its name (start, value, end), an array's item by
// its value and an end without a name (a handler given to the constructor hears the document as "json" and each item
// as "" (JsonStream's and ServiceDocumentHandler's unnamed item; Wal2JsonParser and ViewReader count depths)), and, with FireEventsOnBrackets, the document as "json" and each object and
// array by "{" ... "}" and "[" ... "]"; a string value comes without its quotes, its escapes undone with
// StringProcessingOptions bit 2. A malformed text is told to the filter (SetError), or raised without one.
using System;
using System.Globalization;
using EvdeFen.Sql;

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

    internal partial class JsonParser {
        private readonly JsonTree tree = new JsonTree { AnyCase = true };
        private IFeedFilter filter;
        private bool buildDom;
        private int stringProcessingOptions;
        /// <summary>A handler given to the constructor (Wal2JsonParser, ViewReader) counts the document as element "json" and each array item as "" (ServiceDocumentHandler too); one given by o (MetadataFormatter) hears members only.</summary>
        private bool elements;

        public JsonParser() {
        }

        public JsonParser(TextSinkOptions options) {
            filter = options as IFeedFilter;
            elements = filter != null;
        }

        /// <summary>Sets the handler of the events.</summary>
        public void o(IParserCallbacks callbacks) { filter = callbacks as IFeedFilter; }

        /// <summary>Whether the document is kept for paths (S, j, d(), A, N, y).</summary>
        public void X(bool dom) { buildDom = dom; }

        /// <summary>
        /// A "Name=Value" setting: FireEventsOnBrackets, FireEndElementBeforeStackUpdate and StringProcessingOptions are
        /// kept; CacheContent is taken as it stands (the text read is always dropped once told).
        /// </summary>
        public string N(string setting) {
            int eq = setting.IndexOf('=');
            string name = eq < 0 ? setting.Trim() : setting.Substring(0, eq).Trim();
            string value = eq < 0 ? null : setting.Substring(eq + 1).Trim();
            if (string.Equals(name, "FireEventsOnBrackets", StringComparison.OrdinalIgnoreCase)) {
                if (value == null) {
                    return tree.Brackets ? "True" : "False";
                }
                tree.Brackets = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            } else if (string.Equals(name, "FireEndElementBeforeStackUpdate", StringComparison.OrdinalIgnoreCase)) {
                tree.EndBeforePop = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            } else if (string.Equals(name, "StringProcessingOptions", StringComparison.OrdinalIgnoreCase)) {
                if (value == null) {
                    return stringProcessingOptions.ToString(CultureInfo.InvariantCulture);
                }
                stringProcessingOptions = int.Parse(value, CultureInfo.InvariantCulture);
            }
            return "";
        }

        /// <summary>Forgets the text and the document read (the settings and the handler stay).</summary>
        public void E() { tree.Reset(); }

        /// <summary>Takes a piece of the text; once the pieces hold a whole value it is read.</summary>
        public void d(string json) { tree.Feed(json, Read); }

        /// <summary>Ends the text: what is left is read (a malformed or unfinished text is an error).</summary>
        public void H() {
            string rest = tree.Flush();
            if (rest.Length > 0) {
                Read(rest);
            }
        }

        private void Read(string whole) {
            try {
                tree.Read(whole);
            } catch (FormatException ex) {
                if (filter == null) {
                    throw;
                }
                filter.SetError((int)((ex.InnerException as System.Text.Json.JsonException)?.BytePositionInLine ?? 0), ex.Message);
                return;
            }
            if (filter != null) {
                tree.TextOptions = stringProcessingOptions | 1;
                tree.RootName = tree.Brackets || elements ? "json" : null;
                // with FireEventsOnBrackets the array's "[" stands for its items, which come unnamed (JsonStream pops no path for them: its l(level) "[" test)
                tree.ItemName = elements && !tree.Brackets ? "" : null;
                tree.Fire(filter.Fp, filter.Fk, filter.BeginRow, filter.EndRow, filter.AppendText);
            }
            if (!buildDom) {
                tree.Root = tree.Current = null;
            }
        }

        // The document side.

        /// <summary>Moves to the node of a path; a path that does not exist is an error.</summary>
        public void S(string path) {
            if (!j(path))
                throw new FormatException("The path " + path + " does not exist in the JSON document.");
        }

        /// <summary>Moves to the node of a path when it exists, and tells whether it does.</summary>
        public bool j(string path) {
            JsonTree.Node node = tree.Find(tree.Current, path);
            if (node != null)
                tree.Current = node;
            return node != null;
        }

        /// <summary>The kind of the current node (0 object, 1 array, 2 string, 3 number, 4 true/false, 5 null).</summary>
        // while the events are told, the kind of the element told (JsonStream.HandleEndElement: kinds 0/1 end a container, 2 a string, 5 null)
        public int d() { return tree.Firing ? tree.EventNode.Kind : tree.Current == null ? 5 : tree.Current.Kind; }

        /// <summary>The JSON text of the current node (a string with its quotes).</summary>
        public string A() { return tree.Current == null ? null : tree.Current.Text; }

        /// <summary>The number of children of the current node.</summary>
        public int N() { return tree.Current == null ? 0 : tree.Current.Children.Count; }

        /// <summary>The name of the current node's child at an index (from 0).</summary>
        public string y(int index) { return tree.Current.Children[index].Name; }
    }
}
