/*
 * Turns a SELECT's WHERE clause and column metadata into HTTP request parts on an item, edits JSON
 * request bodies by path, and wraps paging. ApplyQueryFilters builds a RequestBuilder, whose
 * constructor walks the criteria and maps each column comparison through ColumnParameterMap into
 * query parameters, "{name}" path parameters or headers. It also adds column defaults, reflected
 * pseudo-columns and selected columns. The caller then writes parameters and headers, fills URI
 * templates and calls Reset. SetJsonValue and SetJsonValues rewrite the "data" attribute, and
 * PagingHelper passes the query's limit and offset to ResponsePager.
 */
using MelmeTro;
using EvdeFen.Sql;
using System;

namespace OAuthClient
{
    internal class JsonBodyEditor {
        /// <summary>
        /// A null template list makes ApplyQueryFilters fill the item's own "uri" attributes.
        /// </summary>
        public static void ApplyDefaultFilters(EvdeFen.Sql.SqlParser a, ColumnInfoCollection b, MIRORELItem c) {
            ApplyQueryFilters(a, b, c, (ItemList<string>) null);        
        }
        public static void ApplyQueryFilters(EvdeFen.Sql.SqlParser a, ColumnInfoCollection b, MIRORELItem c, ItemList<string> d) {
            // Does nothing unless all three inputs are present and the statement is a SELECT.
            if(a != null && b != null && c != null && a.GetStatementType() == EvdeFen.Sql.StatementType.SELECT) {
                RequestBuilder e;
                // With SuppressFilter true, query parameters and headers are not written. URI
                // templates are still filled, including path parameters taken from the criteria.
                if (! StringUtil2.ParseBool(c.GetAttr("SuppressFilter"), false)) {
                    e = new RequestBuilder((EvdeFen.Sql.SqlSelectStatement) a.GetSelect(), b, EvdeFen.Sql.StatementType.SELECT, c);
                    e.WriteQueryParams(c);
                    e.WriteHeaders(c);
                    if (d == null) {
                        e.ResolveUriTemplates(c, b);
                    } else {
                        e.ResolveUriTemplatesList(d, c, b);
                    }
                    // Clears the builder's collected state once it has been written to the item.
                    e.Reset();
                }
                else {
                    e = new RequestBuilder((EvdeFen.Sql.SqlSelectStatement) a.GetSelect(), b, EvdeFen.Sql.StatementType.SELECT, c);
                    if (d == null) {
                        e.ResolveUriTemplates(c, b);
                    } else {
                        e.ResolveUriTemplatesList(d, c, b);
                    }
                    e.Reset();
                }
            }
        }
        /// <summary>
        /// A null context throws. Any exception while applying filters is dropped, so whatever was
        /// written to the item before the failure stays.
        /// </summary>
        public static void TryApplyFilters(MIRORELContext a, ColumnInfoCollection b, MIRORELItem c) {
            if (a == null) {
                throw new MIRORELException("HttpAdoUtils", "MIRORELContext does not contain the SQl statement");
            }
            try {
                ApplyDefaultFilters((EvdeFen.Sql.SqlParser) a.GetObject("query"), b, c);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Splices two JSON objects by cutting the first at its last "}" and dropping the second's
        /// first character. For example {"x":1} and {"y":2} become {"x":1,"y":2}. An empty first
        /// string returns the second unchanged.
        /// </summary>
        private static string MergeJson(string a, string b) {
            if (a.Equals("")) {
                a = b;
            } else {
                a = ((a.Substring(0, a.LastIndexOf("}"))).Trim()) + "," + (b.Substring(1));
            }
            return a;
        }
        /// <summary>
        /// Maps the parser's node type to a JsonTypes value: 0, 1, 6 and unknown types give Object,
        /// 2 Text, 3 Number, 4 Bool and 5 Null.
        /// </summary>
        private static int ToJsonType(int a) {
            switch (a) {
                case 0:
                case 1:
                case 6:
                    return JsonTypes.Object;
                case 2:
                    return JsonTypes.Text;
                case 3:
                    return JsonTypes.Number;
                case 4:
                    return JsonTypes.Bool;
                case 5:
                    return JsonTypes.Null;
                default:
                    return JsonTypes.Object;
            }
        }


        /// <summary>
        /// Turns one-based "/[n]" segments into zero-based "[n-1]" segments and drops the slash.
        /// For example "/json/items/[2]/id" becomes "/json/items[1]/id". A segment whose number
        /// raises MIRORELException is left as it is.
        /// </summary>
        private static string ToZeroBasedIndexes(string a) {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(/\\[[0-9]+\\])");
            System.Text.RegularExpressions.MatchCollection matches = regex.Matches(a);
            foreach (object match in matches) {
                string b = match.ToString();                                        
                string c = "[{0}]";
                try {
                    a = StringUtil2.ReplaceString(a,b,String.Format(c,StringUtil2.ParseInt(b.Substring(2, b.Length-3),0)-1));
                } catch (MIRORELException) {
                }
            }
            return a;
        }

        /// <summary>
        /// Recursively lists every node of the parsed document that no target in f lies on. Each
        /// node's zero-based path, value and type go into d, b and e. Nodes on a target's path are
        /// split into children instead, and a leaf equal to a target adds nothing, so the target's
        /// new value replaces it.
        /// </summary>
        private static void CollectPaths(FormattedFileParser c, String a, ItemQueue<string> d, ItemQueue<string> b, ItemQueue<int> e, ItemQueue<string> f) {
            c.SelectPath(a);
            int j = c.GetNodeType();
            bool i = false;
            foreach(string k in f) {
                // A target matches when it is this path or lies below it, as "/json/a/b" or
                // "/json/a[0]" do, so "/json/a" does not match a target "/json/ab".
                if (k.Equals(a) || k.StartsWith(a + "/") || k.StartsWith(a + "[")) {
                    i = true;
                    break;
                }
            }
            if (i) {
                // Arrays recurse with one-based "/[i]" child paths and objects with child names.
                // The path is selected again before each child because the recursion moves the
                // parser's current node.
                if (j == 1) {
                    string h = a + "/[{0}]";
                    for (int l = c.GetChildCount(), g = 0; g < l; g++) {
                        c.SelectPath(a);
                        CollectPaths(c, String.Format(h, (g+1)), d, b, e, f);
                    }
                } else if (j == 0) {
                    string h = a + "/{0}";
                    for (int l = c.GetChildCount(), g = 0; g < l; g++) {
                        c.SelectPath(a);
                        CollectPaths(c, String.Format(h, c.GetChildName(g)), d, b, e, f);
                    }
                }
            } else {
                // Objects and arrays are copied as raw JSON text from their first "{" or "[";
                // other nodes use their plain value.
                d.Add(ToZeroBasedIndexes(a));
                if (j == 0) {
                    String k = c.GetRawValue();
                    b.Add(k.Substring(k.IndexOf("{")));
                } else if (j == 1) {
                    String k = c.GetRawValue();
                    b.Add(k.Substring(k.IndexOf("[")));
                } else {
                    b.Add(c.GetValue());
                }
                e.Add(ToJsonType(j));
            }
        }
        /// <summary>
        /// This is the single-target form of CollectPaths: only the branch that g is, or lies under,
        /// is split, and every other node is copied whole.
        /// </summary>
        private static void CollectPathsFor(FormattedFileParser a, String b, ItemQueue<string> e, ItemQueue<string> d, ItemQueue<int> f, string g) {
            a.SelectPath(b);
            int j = a.GetNodeType();
            if (g.Equals(b) || g.StartsWith(b + "/") || g.StartsWith(b + "[")) {
                if (j == 1) {
                    string h = b + "/[{0}]";
                    for (int k = a.GetChildCount(), i = 0; i < k; i++) {
                        a.SelectPath(b);
                        CollectPathsFor(a, String.Format(h, (i+1)), e, d, f, g);
                    }
                } else if (j == 0) {
                    string h = "/{0}";
                    for (int k = a.GetChildCount(), i = 0; i < k; i++) {
                        a.SelectPath(b);
                        CollectPathsFor(a, b + String.Format(h, a.GetChildName(i)), e, d, f, g);
                    }
                }
            } else {
                // A leaf that equals g records nothing here, so the value appended by
                // RebuildJsonWith takes its place.
                e.Add(ToZeroBasedIndexes(b));
                if (j == 0) {
                    String k = a.GetRawValue();
                    d.Add(k.Substring(k.IndexOf("{")));
                } else if (j == 1) {
                    String k = a.GetRawValue();
                    d.Add(k.Substring(k.IndexOf("[")));
                } else {
                    d.Add(a.GetValue());
                }
                f.Add(ToJsonType(j));
            }
        }
        /// <summary>
        /// b starts out holding the target paths and also receives the copied paths, so the clone
        /// keeps the list that is matched fixed. The writer gets the targets first and the
        /// untouched nodes after them, with values and types in the same order.
        /// </summary>
        private static string RebuildJson(FormattedFileParser a, ItemQueue<string> b, ItemQueue<string> d, ItemQueue<int> c) {
            ItemQueue<string> e = (ItemQueue<string>) b.Clone();
            CollectPaths(a, "/json", b , d, c, e);
            JsonPathWriter J = new JsonPathWriter(b, d, c, false);
            return  J.ToString();
        }
        /// <summary>
        /// Copies every node outside g's branch, then appends the new path, value and type as the
        /// last entry.
        /// </summary>
        private static string RebuildJsonWith(FormattedFileParser a, string b, string d, int c) {
            ItemQueue<string> e=new ItemQueue<string>(), h=new ItemQueue<string>();
            ItemQueue<int> i=new ItemQueue<int>();
            CollectPathsFor(a, "/json", e, h, i, b);
            e.Add(b);
            h.Add(d);
            i.Add(c);
            JsonPathWriter g = new JsonPathWriter(e, h, i, false);
            return g.ToString();
        }

        /// <summary>
        /// Sets one value in the item's JSON body by path. If reading "data" throws, the body is
        /// taken as empty; an empty body becomes a new document holding just this path.
        /// </summary>
        public static void SetJsonValue(MIRORELItem a, string b, string d, int c) {
            string e;
            try {
                e = a.GetAttr("data");
            } catch (System.Exception) {
                e = "";
            }
            if (a.GetAttr("ContentType").EndsWith("json")) {
                bool applies = false;
                if (e.Equals("")) {
                    JsonPathWriter g = new JsonPathWriter(b, d, c, false);
                    e = g.ToString();
                } else {
                    FormattedFileParser f = new FormattedFileParser();
                    f.SetOption("StringProcessingOptions=3");
                    f.Load(e);
                    f.Parse();
                    // Paths are given the "/json" root prefix so they match the parser's paths.
                    b = b.StartsWith("/json") ? b : ("/json" + b);
                    string tempPath = b;
                    if (tempPath.EndsWith("/")) {
                        tempPath = tempPath.Substring(0, tempPath.Length-1);
                    }
                    // Checks the path and each ancestor below "/json". For example, for
                    // "/json/a/b" and the body {"a":{"c":1}}, "/json/a" exists, so the body is
                    // rebuilt; for the body {"x":1} nothing matches and the new fragment is merged
                    // at the top level.
                    while (!tempPath.Equals("/json")) {
                        if (f.HasPath(tempPath)) {
                            applies = true;
                            break;
                        }
                        tempPath = tempPath.Substring(0, tempPath.LastIndexOf("/"));
                    }
                    if (applies) {
                        e = RebuildJsonWith(f, b, d, c);
                    } else {
                        JsonPathWriter g = new JsonPathWriter(b, d, c, false);
                        e = MergeJson(e, g.ToString());
                    }
                }
                a.SetAttr("data", e);
            } else {
                // Any content type not ending in "json" is rejected.
                throw new MIRORELException("httpadoUtils", "ModifyBody only supported for json right now");
            }
        }
		/// <summary>
		/// Multi-path form of SetJsonValue. The three queues are parallel, and paths checked before
		/// a match are prefixed with "/json" in place in the caller's queue.
		/// </summary>
		public static void SetJsonValues(MIRORELItem a, ItemQueue<string> b, ItemQueue<string> d, ItemQueue<int> c) {
            if (b.Size() != d.Size()) {
                throw new MIRORELException("HttpadoUtils", "xpaths and values must be vectors of the same length");
            }
            if (b.Size() != c.Size()) {
                throw new MIRORELException("HttpadoUtils", "xpaths and types must be vectors of the same length");
            }
            string e;
            try {
                e = a.GetAttr("data");
            } catch (System.Exception) {
                e = "";
            }
            if (a.GetAttr("ContentType").EndsWith("json")) {
                if (e.Equals("")) {
                    JsonPathWriter J = new JsonPathWriter(b, d, c, false);
                    e = J.ToString();
                } else {
                    FormattedFileParser f = new FormattedFileParser();
                    f.SetOption("StringProcessingOptions=3");
                    f.Load(e);
                    f.Parse();
                    bool applies = false;
                    for (int k=0;k<b.Size();k++) {
                        string tempPath = b.Get(k);
                        if (!tempPath.StartsWith("/json")) {
                            tempPath = "/json" + tempPath;
                            b.Set(tempPath, k);
                        }
                        if (tempPath.EndsWith("/")) {
                            tempPath = tempPath.Substring(0, tempPath.Length-1);
                        }
                        // Stops at the first path that has an existing ancestor; one match is
                        // enough to rebuild the whole body with all paths.
                        while (!tempPath.Equals("/json")) {
                            if (f.HasPath(tempPath)) {
                                applies = true;
                                break;
                            }
                            tempPath = tempPath.Substring(0, tempPath.LastIndexOf("/"));
                        }
                        if (applies) {
                            break;
                        }
                    }
                    if (applies) {
                        e = RebuildJson(f, b, d, c);
                    } else {
                        JsonPathWriter J = new JsonPathWriter(b, d, c, false);
                        e = MergeJson(e, J.ToString());
                    }
                }
                a.SetAttr("data", e);
            } else  {
                throw new MIRORELException("httpadoUtils", "ModifyBody only supported for json right now");
            }
        }

    }

    internal class ParameterHandler {
public ParameterHandler(){}
}

/// <summary>
/// Picks the formatter from the column's data type: 5 and 6 give a date formatter and 3 a bool
/// formatter. Any other type throws at construction, so a column with other:format must have one of
/// these types.
/// </summary>
internal sealed class ValueFormatter: ParameterHandler {
        private string format;
        private int dataType;
        private NonNullFormatterBase formatter;
        internal ValueFormatter(string a, int b) {
            format = a;
            dataType = b;
            CreateFormatter();
        }

        private void CreateFormatter() {
            switch (dataType) {
                case 5:
                    this.formatter=new ToDateFormatter();
                    break;
                case 6:
                    this.formatter = new ToDateFormatter();
                    break;
                case 3:
                    this.formatter=new ToBoolFormatter();
                    break;
                default:
                    throw new MIRORELException("HttpadoUtils", "Unsupported formatter for data type number " + this.dataType);
            }
        }

        public string Format(string a) {
            // The column's format string is passed as the only formatter argument.
            string[] b = new string[] { this.format };
            string tempString = this.formatter.Format(a, b);
            return tempString;
        }
    }

	/// <summary>
	/// Parses an other:filter value into parameter names and the SQL operators each accepts.
	/// Entries are split by ";", and each "name:ops" part has its operators split by ",". For
	/// example "id;from:&gt;=,&gt;;to:&lt;" gives id to "=", from to "&gt;=" and "&gt;", and to to
	/// "&lt;". A name with no operators gets "=", and a repeated name throws.
	/// </summary>
	internal sealed class ParamFilter: ParameterHandler {
        private VariableDictionary<string, string[]> operators=new VariableDictionary<string, string[]>();
        internal ParamFilter(string a) {
            string[] e = a.Split(new char[] { ';' });
            foreach(string k in e) {
                string[] h = k.Split(new char[] { ':' });
                string[] g;
                if (h.Length == 1 || (h.Length == 2 && StringUtil2.IsBlank(h[1]))) {
                    g = new string[] { "=" };
                } else {
                    g = h[1].Split(new char[] { ',' });
                }
                if (operators.ContainsKey(h[0])) {
                    throw new MIRORELException("HttpadoUtils", "other:filter must contain a single instance of a query parameter name. If multiple operations map to that name, separate them by commas. e.g other:filter=\"param:<,<=\"");
                }
                operators.Put(h[0], g);
            }
        }
        /// <summary>
        /// Reverse lookup that returns every parameter name listing operator a, compared
        /// case-insensitively. With the example above, "&gt;" returns "from". The result is empty
        /// when nothing matches.
        /// </summary>
        public ItemQueue<string> GetOperatorsFor(string a) {
            string[] c;
            ItemQueue<string> d = new ItemQueue<string>();
            foreach (string f in operators.GetKeys()) {
                c = operators.Get((string)f);
                foreach (string b in c) {
                    if (StringHelper.EqualsIgnoreCase(b, a)) {
                        d.Add(f);
                    }
                }
            }
            return d;
        }
    }

    internal sealed class SelectedColumnsResolver {

        /// <summary>
        /// When "selectedcolumns" holds a query parameter name, sends the statement's columns as
        /// one comma-separated value for it. Each column contributes its other:apiname, or its own
        /// name when that is blank, and duplicates are skipped.
        /// </summary>
        internal static void ApplySelectedColumns(MIRORELItem a, ColumnInfoCollection b, EvdeFen.Sql.SqlStatement c) {
            if (! StringUtil2.IsBlank(a.GetAttr("selectedcolumns"))) {
                EvdeFen.Sql.SqlCollection<SqlColumn> fields = c.GetColumns();

                string fieldValues = "";
                String reportElement = a.GetAttr("selectedcolumns");
                if (reportElement.Length<1) {
                    throw new MIRORELException("HttpAdoUtils", "selectedcolumns the api name of query parameter input for specifying selected columns.");
                }

                foreach (SqlColumn f in fields) {
                    String l = f.GetColumnName();
                    ColumnInfo lc = b.GetColumnByName(l);
                    String fieldValue = "";
                    if(! StringUtil2.IsBlank(lc.GetExtraInfo("other:apiname"))) {
                        fieldValue = lc.GetExtraInfo("other:apiname");
                    } else {
                        fieldValue = l;
                    }

                    if (StringUtil2.IsBlank(fieldValues)) {
                        fieldValues += fieldValue;
                    } else if (! StringUtil2.ListContains(fieldValues, fieldValue, false)) {
                        fieldValues = fieldValues + "," + fieldValue;
                    }
                }
                a.SetAttr("paramname#", reportElement);
                a.SetAttr("paramvalue#", fieldValues);
            }
        }
    }

    /// <summary>
    /// Holds one ParamFilter and one ValueFormatter per column name, built from other:filter and
    /// other:format. The first registration for a name is kept and later ones are ignored.
    /// </summary>
    internal sealed class ColumnParameterMap: ParameterHandler {
        private VariableDictionary<string, ParamFilter> filters=new VariableDictionary<string, ParamFilter>();
        private VariableDictionary<string, ValueFormatter> formatters=new VariableDictionary<string, ValueFormatter>();
        public ColumnParameterMap(EvdeFen.Sql.ColumnInfo a): base() {
            Register(a);
        }
        public void Clear() {
            this.filters.Clear() ;
            this.formatters.Clear();
        }
        public void AddColumn(EvdeFen.Sql.ColumnInfo a) {
            this.Register(a);
        }

        public bool HasFilter(EvdeFen.Sql.ColumnInfo a) {
            string x=a.GetColumnName();
            return this.filters.ContainsKey(x);
        }
        /// <summary>
        /// Returns null when the column has no registered filter, so AddParam then adds nothing.
        /// </summary>
        public ItemQueue<String> GetFilterValues(string a, string b) {
            if(this.filters.ContainsKey(a)) {
                return this.filters.Get(a).GetOperatorsFor(b);
            }
            return null;
        }
        /// <summary>
        /// A column without a formatter keeps its value unchanged.
        /// </summary>
        public string FormatValue(string a, string b) {
            if(this.formatters.ContainsKey(a)) {
                return this.formatters.Get(a).Format(b);
            }
            return b;
        }
        private void Register(EvdeFen.Sql.ColumnInfo a) {
            RegisterColumn(a);
        }
        private void RegisterColumn(EvdeFen.Sql.ColumnInfo a) {
            string x = a.GetColumnName();
            if (! StringUtil2.IsBlank(a.GetExtraInfo("other:filter"))) {
                string z=a.GetExtraInfo("other:filter");
                if (!this.filters.ContainsKey(x)) {
                    this.filters.Put(x, new ParamFilter(z));
                }
            }
            if (! StringUtil2.IsBlank(a.GetExtraInfo("other:format"))) {
                string z=a.GetExtraInfo("other:format");
                if (!this.formatters.ContainsKey(x)) {
                    this.formatters.Put(x, new ValueFormatter(z, a.GetDataType()));
                }
            }
        }
    }

    /// <summary>
    /// Collects request parts for one statement. Query parameters are a list, while path
    /// parameters, headers and reflected elements are keyed maps created on first use.
    /// </summary>
    internal sealed class RequestBuilder {
        private ColumnInfoCollection columns;
        private EvdeFen.Sql.StatementType statementType;
        private MIRORELItem item;
        private EvdeFen.Sql.SqlStatement statement;
        private VariableDictionary<string, string> pathParams;
        private VariableDictionary<string, string> headers;
        private VariableDictionary<string, string> reflectedElements;
        private ColumnParameterMap parameterMap;
        private ItemList<NameValuePair> queryParams=new ItemList<NameValuePair>();

        public RequestBuilder(EvdeFen.Sql.SqlStatement a, ColumnInfoCollection b, EvdeFen.Sql.StatementType d, MIRORELItem e) : base() {
            statement=a;
            statementType=d;
            columns=b;
            item=e;
            // A false result means part of the criteria could not be pushed down, and only the
            // query parameters are dropped. Path parameters and headers collected so far stay.
            if (! ProcessCriteria((EvdeFen.Sql.SqlExpression) a.GetCriteria())) {
                queryParams.Clear();
            }
            // Must run after the criteria. AddParam skips a default for any column the WHERE
            // clause already registered, and reflected defaults never replace values set from
            // criteria.
            ApplyDefaults(e, b);
            WriteReflectedElements(e);
            SelectedColumnsResolver.ApplySelectedColumns(e, b, a);
        }

        public void Reset() {
            queryParams.Clear();
            if(parameterMap != null) {
                parameterMap.Clear();
            }
            if(pathParams != null) {
                pathParams.Clear();
            }
            if(headers != null) {
                headers.Clear();
            }
            if(reflectedElements != null) {
                reflectedElements.Clear();
            }
        }

        /// <summary>
        /// Keys keep their braces, e.g. "{id}".
        /// </summary>
        public string GetPathParam(string a) {
            if(pathParams != null && pathParams.ContainsKey(a)) {
                return pathParams.Get(a);
            }
            return null;
        }

        /// <summary>
        /// Only columns with a non-blank info:default take part. They become "=" parameters when
        /// the column has other:filter, and reflected elements when the column is a pseudo-column.
        /// </summary>
        private void ApplyDefaults(MIRORELItem a, ColumnInfoCollection b) {
            foreach (EvdeFen.Sql.ColumnInfo c in b.GetColumnArray()) {
                if (c!=null) {
                    String d = c.GetExtraInfo("info:default");
                    if (!StringUtil2.IsBlank(d)) {
                        if (!StringUtil2.IsBlank(c.GetExtraInfo("other:filter"))) {
                            String e = c.GetColumnName();
                            // If the input carries no value or equals the default, the default
                            // is added only when no filter is registered for the column yet.
                            String f = a.GetAttr(e);
                            if (f==null || f.Equals(d)) {
                                AddParam(c, "=", d, true);
                            }
                        }
                        if (StringUtil2.ParseBool(c.GetExtraInfo("other:pseudocolumn"), false)) {
                            String elem = StringUtil2.ToElementName(c.GetColumnName());
                            if (reflectedElements == null) {
                                reflectedElements = new VariableDictionary<string, string>();
                            }
                            if (!reflectedElements.ContainsKey(elem)) {
                                reflectedElements.Put(elem, d);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes each reflected element as a name attribute followed by its value attribute.
        /// </summary>
        private void WriteReflectedElements(MIRORELItem a) {
            if (reflectedElements != null) {
                foreach (String elem in reflectedElements.GetKeys()) {
                    a.SetAttr("reflectedelementname#", elem);
                    a.SetAttr("reflectedelementvalue#", reflectedElements.Get(elem));
                }
            }
        }

        /// <summary>
        /// Joins with the separator between items, e.g. "a", "b", "c" with "|" give "a|b|c"; an
        /// empty list gives "".
        /// </summary>
        private string Join(ItemList<string> a, string b) {
            int postfixCount=0;
            TextBuilder2 builder=new TextBuilder2();
            foreach (String f in a) {
                if (postfixCount == 0) {
                    builder.Append(f);
                } else {
                    builder.Append(b);
                    builder.Append(f);
                }
                postfixCount++;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Only "=" comparisons on pseudo-columns are recorded, with the compared value. A later
        /// match for the same element overwrites it, and exceptions are ignored.
        /// </summary>
        private void ReflectPseudoColumn(EvdeFen.Sql.ColumnInfo a, ColumnSchemaState b, EvdeFen.Sql.SqlCriteria d) {
            if (a != null) {
                try {
                    if (StringUtil2.ParseBool(a.GetExtraInfo("other:pseudocolumn"), false) && (d.GetOperatorAsString().Equals("="))) {
                        String c = StringUtil2.ToElementName(a.GetColumnName());
                        if (reflectedElements==null) {
                            reflectedElements=new VariableDictionary<string, string>();
                        }
                        reflectedElements.Put(c, b.GetSourceName());
                    }
                } catch (System.Exception) {
                } // guard against any unexpected  exceptions
            }
        }


        /// <summary>
        /// Names the column behind a "{b}" template for the error message. A column matches when
        /// its trimmed other:filter ends with "{b}" or has ":=" right after it, ignoring spaces.
        /// Otherwise b is returned if ListContains finds any column's name in it, and if not, this
        /// throws.
        /// </summary>
        private String FindColumnName(ColumnInfoCollection a, String b) {
            bool found=false;
            String inputName="{" + b + "}";
            int inputNameLength=inputName.Length;
            foreach (EvdeFen.Sql.ColumnInfo c in a.GetColumnArray()) {
                String d=StringUtil2.Coalesce(c.GetExtraInfo("other:filter"), "");
                if (! StringUtil2.IsBlank(d)) {
                    d=d.Trim();
                    if (d.Contains(inputName)) {
                        int index=d.IndexOf(inputName);
                        if ((d.Length == (index + inputNameLength)) || (((String) (d.Substring(index + inputNameLength))).Replace(" ", "").StartsWith(":="))) {
                            return c.GetColumnName();
                        }
                    }
                }
                if (StringUtil2.ListContains(b, c.GetColumnName())) {
                    found=true;
                }
            }
            if (found) {
                return b;
            } else {
                throw new MIRORELException("Httpadoutils", "No column mapping found for " + inputName);
            }
        }

        /// <summary>
        /// Returns whether the whole criteria tree can be sent as query parameters. With no
        /// criteria, nothing matches the type checks and true is returned with no parameters.
        /// </summary>
        private bool ProcessCriteria(EvdeFen.Sql.SqlExpression a) {
            bool b=true; // whether to add the criteria to the query parameters
            if (a is EvdeFen.Sql.SqlCondition) {
                EvdeFen.Sql.SqlCondition r=(EvdeFen.Sql.SqlCondition) (a);
                // Only AND is accepted. Anything else returns false without visiting either side,
                // and a false left side stops the right side from being visited.
                return r.GetLogicOp().Equals(EvdeFen.Sql.SqlLogicalOperator.And) && (ProcessCriteria(r.GetLeft()) && ProcessCriteria(r.GetRight()));
            } else if (a is EvdeFen.Sql.SqlConditionNot) {
                // A negated condition cannot be pushed down, so the criteria tree is not sent.
                return false;
            } else if (a is EvdeFen.Sql.SqlCriteria) {
                EvdeFen.Sql.SqlCriteria banana=(EvdeFen.Sql.SqlCriteria) (a);
                EvdeFen.Sql.ComparisonType Poacher=banana.GetOperator();
                // An unsupported operator rejects the whole tree.
                if (!(IsSupportedOperator(Poacher))) {
                    return false;
                }
                System.String c=null;
                System.String w=null; 

                // LHS
                ColumnSchemaState c1=new ColumnSchemaState();
                ColumnSchemaState tman=new ColumnSchemaState();
                // Criteria that ApplyCriteria does not handle are skipped without rejecting the
                // tree, as are comparisons between two columns.
                if (!(ProviderUtilities.ApplyCriteria(banana, c1, tman, columns, Poacher, ""))) {
                    return true;
                }
                EvdeFen.Sql.ColumnInfo ColumnName;
                if (c1.Kind==ProviderUtilities.FieldKind.Column || c1.Kind==ProviderUtilities.FieldKind.QualifiedColumn) {
                    if (tman.Kind==ProviderUtilities.FieldKind.Column || tman.Kind==ProviderUtilities.FieldKind.QualifiedColumn) {
                        return true;
                    }
                    ColumnName = ProviderUtilities.FindColumnByName(c1.Name, columns);
                    ReflectPseudoColumn(ColumnName, tman, (SqlCriteria) (banana));
                    // IN lists are joined with the column's inDelimiter, "," by default, so IN
                    // ('a','b') sends "a,b". With "multi", each value is added as its own
                    // parameter, and the joined parameter is not added.
                    if (tman.Kind==ProviderUtilities.FieldKind.ValueList) {
                        String d=StringUtil2.Coalesce(ColumnName.GetExtraInfo("inDelimiter"), ",");
                        if(d.Equals("multi")) {
                            c=banana.GetOperatorAsString();
                            foreach (String s in tman.GetSourceNames()) {
                                AddParam(ColumnName, c, s);
                            }
                            b = false;
                        } else {
                            w=Join(tman.GetSourceNames(), d);
                        }
                    } else {
                        w=tman.Name;
                    }
                } else {
                    // The mirrored case, with a value on the left and a column on the right. If
                    // neither side is a column, the comparison is skipped.
                    if (tman.Kind!=ProviderUtilities.FieldKind.Column && tman.Kind!=ProviderUtilities.FieldKind.QualifiedColumn) {
                        return true;
                    }
                    ColumnName = ProviderUtilities.FindColumnByName(tman.Name, columns);
                    ReflectPseudoColumn(ColumnName, c1, (SqlCriteria) (banana));
                    if (c1.Kind==ProviderUtilities.FieldKind.ValueList) {
                        String d=StringUtil2.Coalesce(ColumnName.GetExtraInfo("inDelimiter"), ",");
                        if(d.Equals("multi")) {
                            c=banana.GetOperatorAsString();
                            foreach (String s in c1.GetSourceNames()) {
                                AddParam(ColumnName, c, s);
                            }
                            b = false;
                        } else {
                            w=Join(c1.GetSourceNames(), d);
                        }
                    } else {
                        w=c1.Name;
                    }
                }
                if (b) {
                    c=banana.GetOperatorAsString();
                    AddParam(ColumnName, c, w);
                }
            }
            return true;
        }

        private void AddParam(EvdeFen.Sql.ColumnInfo a, String b, String d) {
            AddParam(a, b, d, false);
        }

        /// <summary>
        /// e marks a default value, which is dropped when the column already has a filter from the
        /// criteria. "!=" is turned into "&lt;&gt;" before the lookup, so filters must list
        /// "&lt;&gt;".
        /// </summary>
        private void AddParam(EvdeFen.Sql.ColumnInfo a, string b, string d, bool e) {
            if (parameterMap == null) {
                parameterMap=new ColumnParameterMap(a);
            } else {
                if (e && parameterMap.HasFilter(a)) {
                    return;
                }
                parameterMap.AddColumn(a);
            }
            if (b.Equals("!=")) {
                b="<>";
            }
            ItemQueue<String> o=parameterMap.GetFilterValues(a.GetColumnName(), b)   ;
            d=parameterMap.FormatValue(a.GetColumnName(), d);
            // Each parameter name mapped to the operator is routed by its form: "{name}" becomes a
            // path parameter, "header-X" becomes header X, and any other name becomes a query
            // parameter. For example, the filter "from:>=" with col >= 5 gives the query parameter
            // from=5.
            if (o != null && o.Size() > 0) {
                foreach (String k in o) {
                    if (k.StartsWith("{") && k.EndsWith("}")) {
                        if (pathParams==null) {
                            this.pathParams=new VariableDictionary<string, string>();
                        }
                        pathParams.Put(k, d);
                    } else if (k.StartsWith("header-")) {
                        if (headers==null) {
                            this.headers=new VariableDictionary<string, string>();
                        }
                        headers.Put(k.Substring(7), d);
                    } else {
                        queryParams.Add(new NameValuePair(k, d));
                    }
                }
            }
        }

        private static bool IsSupportedOperator(EvdeFen.Sql.ComparisonType a) {
            switch (a) { 
                case EvdeFen.Sql.ComparisonType.BIGGER:
                case EvdeFen.Sql.ComparisonType.LIKE:
                case EvdeFen.Sql.ComparisonType.IN:
                case EvdeFen.Sql.ComparisonType.NOT_IN:
                case EvdeFen.Sql.ComparisonType.SMALLER:
                case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL:
                case EvdeFen.Sql.ComparisonType.IS_NOT:
                case EvdeFen.Sql.ComparisonType.IS:
                case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL:
                case EvdeFen.Sql.ComparisonType.EQUAL:
                case EvdeFen.Sql.ComparisonType.NOT_EQUAL:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes each query parameter as a name attribute followed by its value attribute, in the
        /// order collected.
        /// </summary>
        public void WriteQueryParams(MIRORELItem a) {
            foreach(NameValuePair c in queryParams) {
                a.SetAttr("paramname#", c.name);
                a.SetAttr("paramvalue#", c.value);
            }
        }

        public void WriteHeaders(MIRORELItem a) {
            if (headers != null) {
                foreach (String d in headers.GetKeys()) {
                    a.SetAttr("header:name#", d);
                    a.SetAttr("header:value#", headers.Get(d));
                }
            }
        }

        /// <summary>
        /// Fills each "{name}" in every "uri" attribute. The lazy match keeps "{a}/{b}" as two
        /// placeholders. A path parameter with the same braced key is used first, then the item
        /// attribute name; both are URL-encoded. For example "/users/{id}" with id = 7 mapped by
        /// the filter "{id}" becomes "/users/7".
        /// </summary>
        public void ResolveUriTemplates(MIRORELItem a, ColumnInfoCollection b) {
            for (int d=0; d < a.GetAttrCount("uri"); d++) {
                String t=a.GetAttr("uri", d);
                System.Text.RegularExpressions.Regex u=new System.Text.RegularExpressions.Regex("(\\{.*?\\})");
                System.Text.RegularExpressions.MatchCollection v=u.Matches(t);
                foreach (object s in v) {
                    String j=s.ToString();
                    String k=((string) (j)).Substring(1, j.Length-2);
                    if(j.Length == 2) {
                        throw new MIRORELException("HttpAdoUtils", "Invalid URI: cannot contain empty braces {}");
                    }
                    try {
                        String l=GetPathParam(j);
                        if (l!=null) {
                            t=t.Replace(j, StringUtil2.UrlEncode(l));
                        } else if (!StringUtil2.IsBlank(a.GetAttr(k))) {
                            t=t.Replace(j, StringUtil2.UrlEncode(a.GetAttr(k)));
                        } else {
                            // When FindColumnName throws, its exception replaces this message.
                            // Every failure in this block is rethrown as a MIRORELException that
                            // keeps the original message.
                            throw new MIRORELException("HttpAdoUtils", "The parameter " + FindColumnName(b, k) + " is required to be set for this operation.");
                        }
                    } catch (System.Exception e1) {
                        throw new MIRORELException("HttpAdoUtils", e1.Message, e1);
                    }
                }
                a.SetAttr("uri", t, d);
            }
        }

        /// <summary>
        /// Same filling as ResolveUriTemplates, but it applies to a given list of templates and
        /// writes each result back in place.
        /// </summary>
        public void ResolveUriTemplatesList(ItemList<string> a, MIRORELItem b, ColumnInfoCollection d) {
            for (int c=0; c < a.Size(); c++) {
                String f=a.Get(c);
                System.Text.RegularExpressions.Regex u=new System.Text.RegularExpressions.Regex("(\\{.*?\\})");
                System.Text.RegularExpressions.MatchCollection v=u.Matches(f);
                foreach (object t in v) {
                    String g=t.ToString();
                    String k=((string) (g)).Substring(1, g.Length-2);
                    if(g.Length == 2) {
                        throw new MIRORELException("HttpAdoUtils", "Invalid URI: cannot contain empty braces {}");
                    }
                    try {
                        String h=GetPathParam(g);
                        if (h!=null) {
                            f=f.Replace(g, StringUtil2.UrlEncode(h));
                        } else if (!StringUtil2.IsBlank(b.GetAttr(k))) {
                            f=f.Replace(g, StringUtil2.UrlEncode(b.GetAttr(k)));
                        } else {
                            throw new MIRORELException("HttpAdoUtils", "The parameter " + FindColumnName(d, k) + " is required to be set for this operation.");
                        }
                    } catch (System.Exception e1) {
                        throw new MIRORELException("HttpAdoUtils", e1.Message, e1);
                    }
                }
                a.Set(c, f);
            }
        }
    }

    internal class PagingHelper {

        private ResponsePager pager;
        public PagingHelper(MIRORELItem a, MIRORELContext b):  this(a,(EvdeFen.Sql.SqlParser) (b.GetObject("query"))) {            
        }
        /// <summary>
        /// Limit and offset come from a query statement; any other statement gives 0 and 0. With a
        /// null item no pager is made, so every method does nothing and HasMorePages returns false.
        /// </summary>
        public PagingHelper(MIRORELItem a, EvdeFen.Sql.SqlParser b) {
            if (a != null) {
                int c=0, d=0;
                EvdeFen.Sql.SqlStatement l=(b == null) ? null : b.GetStatement();
                if (l is EvdeFen.Sql.SqlQueryStatement) {
                    EvdeFen.Sql.SqlQueryStatement h=(EvdeFen.Sql.SqlQueryStatement) (l);
                    c=h.GetLimit();
                    d=h.GetOffset();
                }
                this.pager=new ResponsePager(a, c, d);
            }
        }

        public void Apply(MIRORELItem a, MIRORELContext b) {
            ApplyPaging(a, b, false);
        }
        public void ApplyPaging(MIRORELItem a, MIRORELContext b, bool d) {
            // Runs only with a positive paging mode. The input offset is read first, then the
            // output mapping and the next-page input are applied to the same item.
            if (pager != null && a != null && b != null && pager.GetPagingMode() > 0) {
                pager.ReadInputOffset(b);
                pager.ApplyOutputMapping(a, d);
                pager.ApplyNextPageInput(a);
            }
        }
        public void Complete(MIRORELItem a) {
            if(pager != null) {
                pager.AdvanceOffset(a);
            }
        }
        /// <summary>
        /// Like ApplyPaging, but the output mapping goes to e and the next-page input to a. Paging
        /// mode 2 is the only one allowed.
        /// </summary>
        public void SetPagingParams(MIRORELItem a, MIRORELContext b, bool d, MIRORELItem e) {
            if(pager != null) {
                int c=pager.GetPagingMode();
                if (c==2) {
                    this.pager.ReadInputOffset(b);
                    this.pager.ApplyOutputMapping(e, d);
                    this.pager.ApplyNextPageInput(a);
                } else {
                    throw new MIRORELException("HttpAdoPager", "SetPagingParams with both input and _input need only be called for TOKEN type");
                }
            }
        }
        public bool HasMorePages(MIRORELItem a) {
            return pager != null && pager.HasNextPage(a);
        }
    }
}
