// FeedReaderBase, held by no part: RecordReader's JSON counterpart (its readable twins are 087's JsonBase, 088's
// JsonPathReader and 090's JsonItemParser; its members bear the names its callers use: JsonFeedFilter and NextLinkTracker
// derive from it, FeedParser, ODataReader, OAuthHttpRequestBase and ContentRowLoader call it). The JSON text is read by
// the driver's JsonParser (FireEventsOnBrackets, the end told before the stack pops, escapes undone); the names of the
// members form currentPath ("/json/d/__next"), the text of a value currentValue. An object standing at a root path
// ("/json/value": each item of the array; "/json": the document, or each item of a top-level array) is a record;
// inside one, each value is a column named by its path below the root ('/' as '_'), or by the column map (path ->
// name, "/json/[@odata.count]" read as "/json/@odata.count"), a scalar array's items and a repeated name as a list of
// values; outside records only mapped values are kept, given to every record. An object at a sub-repeat path (B)
// inside a record is a record of its own holding its parent's values read so far; a parent that gave such records is
// not one itself. records and columns (name -> index) wait until ResetState hands them on, as RecordReader's
// FlushItems does: as a batch to the collector's VisitExpressionList with SetMaxItems (each time that many are read),
// else each through ph() and VisitExpression, or pushed (pY) without a collector; lower-cased names give rows by
// position (DI, Dn, DY), other names rows by name.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ODataProvider {
    internal partial class FeedReaderBase : IFeedFilter, IParserCallbacks {
        /// J: the push mode that ODataReader and OAuthHttpRequestBase give first (y(J)), where 090's JsonGetOperation
        /// gives SetPushMode(JsonItemParser.PushEachEntry): each item of a scalar array a value of its column.
        public static string J = "pusheachentry";

        protected internal IStreamContext factory;
        protected internal ObjectList records = new ObjectList();
        protected internal ArgumentList columns = new ArgumentList();
        protected internal SqlStringBuilder currentPath = new SqlStringBuilder();
        protected internal SqlStringBuilder currentValue = new SqlStringBuilder();
        protected internal bool atTopLevel;
        private readonly List<int> pathLengths = new List<int>();
        private readonly ObjectList itemValues = new ObjectList();
        private readonly ArgumentList documentValues = new ArgumentList();
        private ArgumentList columnPaths = new ArgumentList();
        private readonly List<string> rootPaths = new List<string>();
        private readonly List<string> subPaths = new List<string>();
        private JsonParser parser;
        private IOrderVisitor collector;
        private IConstraintVisitor constraintVisitor;
        private System.Exception parseError;
        private ObjectList record;
        private ObjectList subRecord;
        private string recordRoot;
        private string subRoot;
        private bool subRecordsMade;
        private bool hasValue;
        private bool includeUnmapped = true;
        private bool lowerCaseNames;
        private bool lowerCaseOnKeys = true;
        private bool includeEmptyRepeats = true;
        private int maxItems = -1;
        private int nestingDepth = -1;

        public FeedReaderBase(IStreamContext context) {
            factory = context;
        }

        // SetEncoding, SetOutputMode, y(J), Na, ND, K, Nj: settings the reader takes and reads no further (the parser gets text).
        public void SetEncoding(string value) { }
        // NM(text): ODataReader.AppendText hands the response's charset to the tracker where FeedParser calls SetEncoding.
        public void NM(string value) { SetEncoding(value); }
        public void SetOutputMode(string mode) { }
        // NS(format): ODataReader gives the collection format ("json" by default) where FeedParser calls SetOutputMode.
        public void NS(string mode) { SetOutputMode(mode); }
        public void SetLowerCaseNames(bool value) { lowerCaseNames = value; }
        // j(bool): SetLowerCaseNames, the first setting in FeedParser's order (ODataReader and OAuthHttpRequestBase: true).
        public void j(bool value) { SetLowerCaseNames(value); }
        public void SetLowerCaseOnKeys(bool value) { lowerCaseOnKeys = value; }
        // Nc(bool): SetLowerCaseOnKeys, false at every call as FeedParser gives it, after the collector.
        public void Nc(bool value) { SetLowerCaseOnKeys(value); }
        public void SetCollector(IOrderVisitor value) { collector = value; }
        // NN(visitor): SetCollector, an IOrderVisitor at every call (ODataReader, RowCollector, the request's visitor).
        public void NN(IOrderVisitor value) { SetCollector(value); }
        public void SetMaxItems(int value) { maxItems = value; }
        public void SetIncludeEmptyRepeats(bool value) { includeEmptyRepeats = value; }
        public void SetNestingDepth(int value) { nestingDepth = value; }
        // y(J): the push mode (see J).
        public void y(string mode) { }
        // Na(bool): ODataReader's prettyprintaggregates, as it gives the flattener's SetRootFlag; no aggregate is written.
        public void Na(bool value) { }
        // ND(false), K(false): flags that ODataReader and OAuthHttpRequestBase turn off; no caller tells more.
        public void ND(bool value) { }
        public void K(bool value) { }
        // S(matcher): ODataReader's ResponseMatcher, given to the flattener as SetValueListener: each path's start and end.
        public void S(ResponseMatcher matcher) { constraintVisitor = matcher; }
        // B(paths): ODataReader's sub-repeat paths, as 090's JsonGetOperation gives AddRepeatPaths(subrepeatelement).
        public void B(ItemList2<string> paths) {
            foreach (string path in paths) subPaths.Add(NormalizePath(path));
        }
        // Nj(map): ODataReader's aggregate map (path -> collection name), as 090's SetValueMap; not read.
        public void Nj(ArgumentList map) { }

        public void ConfigureReader(ArgumentList columnMap, ItemList2<string> roots, bool includeUnmapped) {
            parser = new JsonParser();
            parser.o(this);
            parser.N("FireEventsOnBrackets=True");
            parser.N("FireEndElementBeforeStackUpdate=True");
            parser.N("StringProcessingOptions=3");
            this.includeUnmapped = includeUnmapped;
            columnPaths = new ArgumentList();
            if (columnMap != null) {
                foreach (KeyValuePair<object, object> entry in columnMap) columnPaths.S(NormalizePath((string)entry.Key), entry.Value);
            }
            rootPaths.Clear();
            foreach (string root in roots) rootPaths.Add(NormalizePath(root));
            if (rootPaths.Count == 0) rootPaths.Add("/json");
            records.Clear();
            record = subRecord = null;
            parseError = null;
        }
        // d(map, roots, all): ConfigureReader, as FeedParser calls it with the same three arguments.
        public void d(ArgumentList columnMap, ItemList2<string> roots, bool includeUnmapped) { ConfigureReader(columnMap, roots, includeUnmapped); }

        // y(map, root, all): RecordReader's SetupWithRoot (OAuthHttpRequestBase: "/json").
        public void y(ArgumentList columnMap, string root, bool includeUnmapped) {
            ItemList2<string> roots = new ItemList2<string>();
            if (root.Length > 0) roots.Add(root);
            ConfigureReader(columnMap, roots, includeUnmapped);
        }

        public void Parse(char[] buffer, int offset, int count) { N(new string(buffer, offset, count)); }
        // f(buffer, offset, count): Parse, as ODataReader.ProcessChars calls it where FeedParser.Write calls Parse.
        public void f(char[] buffer, int offset, int count) { Parse(buffer, offset, count); }

        // N(text): a piece of the text (ODataReader.ProcessText, OAuthHttpRequestBase's response data).
        public void N(string text) {
            ThrowIfFailed();
            parser.d(text);
            ThrowIfFailed();
        }

        // N(): the end of the text, then the records are handed on (OAuthHttpRequestBase after the request).
        public void N() {
            ThrowIfFailed();
            parser.H();
            ThrowIfFailed();
            ResetState();
        }

        // u(text, root): RecordReader's ReadRecord (ContentRowLoader: "/json").
        public void u(string text, string root) {
            y(new ArgumentList(), root, true);
            N(text);
            N();
        }

        private void ThrowIfFailed() {
            if (parseError == null) return;
            if (parseError is ConnectorException) throw (ConnectorException)parseError;
            throw new ConnectorException("500", StringUtil.CJ(parseError));
        }

        /// <summary>A path in the reader's form: "/json/..." without a last '/', a bracketed name "[@odata.count]" as the name.</summary>
        public string NormalizePath(string path) {
            path = path.Replace('\\', '/');
            if (!path.StartsWith("/")) path = "/" + path;
            if (path.Length > 1 && path.EndsWith("/")) path = path.Substring(0, path.Length - 1);
            return Regex.Replace(path, @"/\[([^\]0-9][^\]]*)\]", "/$1");
        }

        /// <summary>The start of a member (its name) or of an object or array ("{", "[").</summary>
        public void OnJsonItem(string token) {
            if (parseError != null) return;
            if (token == "{") {
                string path = currentPath.ToString();
                if (record == null && rootPaths.Contains(path)) {
                    record = new ObjectList();
                    recordRoot = path;
                    subRecordsMade = false;
                } else if (record != null && subRecord == null && subPaths.Contains(path)) {
                    subRecord = new ObjectList(record);
                    subRoot = path;
                }
            } else if (token != "[") {
                pathLengths.Add(currentPath.Length());
                currentPath.Append("/").Append(token);
                currentValue.C(0);
                hasValue = false;
                itemValues.Clear();
            }
            atTopLevel = pathLengths.Count == 1;
            if (constraintVisitor != null) constraintVisitor.VisitConstraint(currentPath);
        }

        /// <summary>The text of a value.</summary>
        public void OnObjectBegin(string text) {
            currentValue.Append(text);
            hasValue = true;
        }

        /// <summary>The end of a member (its name), of an object or array ("}", "]"), or of a scalar array item ("").</summary>
        public void OnArrayEnd(string token) {
            if (parseError != null) return;
            if (constraintVisitor != null) constraintVisitor.VisitConstraintNamed(currentPath, currentValue.ToString());
            string path = currentPath.ToString();
            if (token == "}") {
                if (subRecord != null && path == subRoot) {
                    records.Add(subRecord);
                    subRecord = null;
                    subRecordsMade = true;
                } else if (record != null && subRecord == null && path == recordRoot) {
                    // A record that gave no sub-record is one itself with SetIncludeEmptyRepeats or no sub-repeat paths, as RecordReader's.
                    if (!subRecordsMade && (includeEmptyRepeats || subPaths.Count == 0)) records.Add(record);
                    record = null;
                    if (maxItems > 0 && records.Count >= maxItems) ResetState();
                }
            } else if (token == "") {
                itemValues.Add(currentValue.ToString());
                currentValue.C(0);
                hasValue = false;
            } else if (token != "]" && pathLengths.Count > 0) {
                if (itemValues.Count > 0) {
                    Store(path, new ObjectList(itemValues));
                } else if (hasValue) {
                    Store(path, currentValue.ToString());
                }
                currentPath.C(pathLengths[pathLengths.Count - 1]);
                pathLengths.RemoveAt(pathLengths.Count - 1);
                currentValue.C(0);
                hasValue = false;
                itemValues.Clear();
            }
            atTopLevel = pathLengths.Count == 1;
        }

        private void Store(string path, object value) {
            string mapped = columnPaths.B(path) as string;
            ObjectList target = subRecord ?? record;
            if (target == null) {
                if (mapped != null) documentValues.S(mapped, value);
                return;
            }
            if (mapped == null) {
                if (!includeUnmapped || path.Length <= recordRoot.Length) return;
                string relative = path.Substring(recordRoot.Length + 1);
                if (nestingDepth > 0 && relative.Split('/').Length > nestingDepth) return;
                mapped = relative.Replace('/', '_');
                if (lowerCaseNames && lowerCaseOnKeys) mapped = mapped.ToLower();
            }
            SetValue(target, mapped, value);
        }

        private void SetValue(ObjectList target, string name, object value) {
            if (!columns.ContainsKey(name)) columns.S(name, columns.Count);
            int index = (int)columns.B(name);
            while (target.Count <= index) target.Add(null);
            object held = target[index];
            if (held == null) {
                target[index] = value;
                return;
            }
            ObjectList list = held as ObjectList ?? new ObjectList { held };
            if (value is ObjectList) list.AddRange((ObjectList)value); else list.Add(value);
            target[index] = list;
        }

        /// <summary>Hands the records read on (see the head of the file) and forgets them.</summary>
        public void ResetState() {
            bool batch = collector != null && maxItems > 0;
            ItemList2<DataRow2> rows = batch ? new ItemList2<DataRow2>() : null;
            foreach (ObjectList values in records) {
                foreach (KeyValuePair<object, object> entry in documentValues) {
                    if (!columns.ContainsKey(entry.Key) || (int)columns.B(entry.Key) >= values.Count || values[(int)columns.B(entry.Key)] == null) {
                        SetValue(values, (string)entry.Key, entry.Value);
                    }
                }
                DataRow2 row = batch ? factory.pI() : factory.ph();
                if (lowerCaseNames) {
                    row.DI(true);
                    row.Dn(values);
                    row.DY(columns);
                } else {
                    row.Dh("*");
                    foreach (KeyValuePair<object, object> column in columns) {
                        int index = (int)column.Value;
                        if (index >= values.Count || values[index] == null) continue;
                        if (values[index] is ObjectList) row.Lh((string)column.Key, (ObjectList)values[index]);
                        else row.Lc((string)column.Key, (string)values[index]);
                    }
                }
                if (collector == null) {
                    factory.pY();
                } else if (!batch) {
                    collector.VisitExpression(factory);
                } else {
                    rows.Add(row);
                }
            }
            records.Clear();
            if (batch && rows.Ux() > 0) collector.VisitExpressionList(rows);
        }

        void IFeedFilter.BeginRow(string name) { OnJsonItem(name); }
        void IFeedFilter.AppendText(string text) { OnObjectBegin(text); }
        void IFeedFilter.EndRow(string name) { OnArrayEnd(name); }
        void IFeedFilter.SetError(int code, string message) { if (parseError == null) parseError = LocalizedErrors.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { message }); }
        void IFeedFilter.Fp() { }
        void IFeedFilter.Fk() { }
        void IFeedFilter.br(string text) { }
        void IFeedFilter.bV(string text) { }
    }
}
