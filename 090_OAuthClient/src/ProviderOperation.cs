/*
 * Maps documents to rows through XmlGetOperation and XmlGetOperation3. Initialize fills the shared
 * state: the context, connection, parser, parameters and a working item. ResolveUris fills the
 * uris list that ExecuteTableMapping later hands to the filters and the operation. Both Execute
 * methods turn each column's xPath option into path/name attributes, apply filters and, when
 * cacheEnabled, paging. They then either store an iterator in the state store under iteratorid and
 * push one page through PushPagedRows, or call the operation with a callback. Static helpers check
 * and rewrite repeat-element XPaths and derive table names.
 */
using System;

using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {
    /// <summary>
    /// connection, sqlParser, item and uris are set only by Initialize and ResolveUris.
    /// CreateErrorTable, WriteErrors and ExecuteTableMapping read them, so they depend on those
    /// calls having run.
    /// </summary>
    internal class ProviderOperation {
        protected internal MIRORELContext context;
        protected internal MIRORELItem item;
        protected internal IConnection connection;
        protected internal SqlParser sqlParser;
        protected internal QueryParameterCollection queryParameters;
        protected internal MIRORELIterator iterator;
        protected internal ItemList<string> uris;
        protected internal bool cacheEnabled;
        /// <summary>
        /// Created lazily by whichever Execute method first needs it, then reused. Later calls on
        /// the same instance keep the first PagingHelper, built from that first call's item.
        /// </summary>
        protected internal PagingHelper documentCache;

        /// <summary>
        /// Starts as "," and is replaced in Initialize. ResolveUris passes it, together with
        /// wildcardChar, to PathResolver.
        /// </summary>
        protected internal string uriSeparator = ",";
        protected internal char wildcardChar = '*';

        // Create a "global" input item (combination from config and input)
        protected internal void Initialize(MIRORELContext c) {
            this.context = c;
            this.connection = (IConnection) c.GetObject("connection");
            this.sqlParser = (SqlParser) c.GetObject("query");
            this.queryParameters = (QueryParameterCollection) c.GetObject("parameters");

            // The working item is created fresh and passed with the input item to Ji; connection
            // properties are applied on top of it afterwards.
            this.item = c.CreateItem();
            StringUtil2.Ji(c.GetInputItem(), this.item, false);

            // Always run the config callback
            ConnectionAttributes.ApplyConnectionProperties(c, this.item);

            // Runs after ApplyConnectionProperties, so kq receives any uriseparator that step
            // placed, along with the current "," value.
            uriSeparator = StringUtil2.kq(this.item.GetAttr("uriseparator"), uriSeparator);
        }

        // XPATH HELPER METHODS
        protected internal static EvdeFen.Sql.SqlTable ErrorTable = EvdeFen.Sql.SqlTable.CreateBuilder("ErrorInfo").Build();

        /// <summary>
        /// Turns the list into a string array through l and applies the CheckNestedXPaths rule to
        /// it.
        /// </summary>
        protected internal static void CheckNestedXPathList(ItemList<string> inputXPaths, string datamodelValue) {
            string[] listXpath = inputXPaths.l(typeof(string));
            CheckNestedXPaths(listXpath, datamodelValue);
        }
        protected internal static string RepeatSeparator = ";";

        protected internal static string DocumentModel = "DOCUMENT";
        protected internal static string FlattenedModel = "FLATTENEDDOCUMENTS";
        protected internal static string RelationalModel = "RELATIONAL";

        /// <summary>
        /// Checks only the DOCUMENT model (in any letter case) with two or more paths. othermax
        /// holds the shortest path seen so far, and each later path of a different length is
        /// compared with that path alone; a prefix match in either direction throws. /a/b followed
        /// by /a/b/c throws, and so does /a/b/c followed by /a/b. The test is a plain string
        /// prefix, so /ab after /a also throws. Paths of equal length are never compared.
        /// </summary>
        protected internal static void CheckNestedXPaths(string[] listXpath, string datamodelValue) {
            if (!datamodelValue.ToUpper().Equals(DocumentModel) || listXpath.Length <= 1) {
                return;
            }

            string othermax = "";
            for (int a = 0; a < listXpath.Length; a++) {
                if (a == 0) {
                    othermax = listXpath[a];
                } else {
                    int max = othermax.Length;
                    int cur = listXpath[a].Length;
                    if (max != cur) {
                        if (max < cur) {
                            if (listXpath[a].StartsWith(othermax)) {
                                throw new MIRORELException("XMLProviderOpsCore", "Nested XPaths cannot be specified when using the Document Data Model.");
                            }
                        } else {
                            if (othermax.StartsWith(listXpath[a])) {
                                throw new MIRORELException("XMLProviderOpsCore", "Nested XPaths cannot be specified when using the Document Data Model.");
                            }
                            othermax = listXpath[a];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When Tk holds for metadatadiscoveryuri and the item has at least one uri value, uri
        /// index 0 is returned instead; otherwise the attribute is returned as read.
        /// </summary>
        protected internal static string GetMetadataUri(MIRORELItem item) {
            String metadataFile = item.GetAttr("metadatadiscoveryuri");
            if (StringUtil2.Tk(metadataFile)) {
                if (item.GetAttrCount("uri") > 0) {
                    metadataFile = item.GetAttr("uri", 0);
                }
            }
            return metadataFile;
        }

        protected internal static string GetRootTableName(MIRORELItem item, string xmlFile) {
            if (StringUtil2.Tk(xmlFile)) {
                xmlFile = GetMetadataUri(item);
            }
            string tablename = item.GetAttr("roottablename");
            if (!StringUtil2.Tk(xmlFile) && !xmlFile.ToLower().StartsWith("http://") &&
                !xmlFile.ToLower().StartsWith("https://") && StringUtil2.Tk(tablename)) {
                string[] pathElem = StringUtil2.LP(xmlFile.Replace("\\", "/"), '/');
                if (pathElem.Length > 0) {
                    string filename = pathElem[pathElem.Length - 1];
                    int extStart = filename.LastIndexOf('.');
                    if (extStart >= 0) {
                        tablename = StringHelper.S(filename, 0, extStart);
                    } else {
                        tablename = filename;
                    }
                }
            }
            return StringUtil2.kq(tablename, "XMLData");
        }

        /// <summary>
        /// Rewrites the repeatelement attributes and returns vPath, the repeat path that ends in
        /// leaf, or "" when none matches. Vertical mode is on when Tk fails for leafPath, and JE is
        /// then applied to leafPath with "." and "/". Existing repeatelement values are filtered
        /// and rewritten if there are any; otherwise the parts of the xpath argument are used. In
        /// vertical mode only paths ending in leaf are kept, each with leafPath joined after a
        /// slash.
        /// </summary>
        protected internal static string ApplyRepeatElements(MIRORELItem item, string xpath, string leaf, string leafPath, string dataModel) {
            string vPath = "";
            bool isRelational = dataModel.ToUpper().Equals(RelationalModel);
            bool isVertical = false;
            if (!StringUtil2.Tk(leafPath)) {
                isVertical = true;
                leafPath = StringUtil2.JE(leafPath, ".", "/");
            }

            int prevRepeatCount = item.GetAttrCount("repeatelement");
            if (prevRepeatCount > 0) {
                ItemList<string> prevRepeat = new ItemList<string>();
                for (int i = 0; i < prevRepeatCount; i++) {
                    // A value counts as multi-part only when RepeatSeparator occurs past index 0,
                    // so a value starting with ";" takes the single-value branch. In vertical mode
                    // a multi-part entry must end in "/"+leaf, while a single value may also end
                    // in "."+leaf. When several match, vPath keeps the last one.
                    if (StringUtil2.kq(item.GetAttr("repeatelement", i), "").IndexOf(RepeatSeparator) > 0) {
                        foreach (string repPath in StringUtil2.EY(item.GetAttr("repeatelement", i), true, RepeatSeparator)) {
                            if (isVertical) {
                                if (repPath.EndsWith("/" + leaf)) {
                                    vPath = repPath;
                                    prevRepeat.Add(repPath + (!repPath.EndsWith("/") ? "/" : "") + leafPath);
                                }
                            } else {
                                prevRepeat.Add(repPath);
                            }
                        }
                    } else {
                        string repPath = item.GetAttr("repeatelement", i);
                        if (isVertical) {
                            if (repPath.EndsWith("." + leaf) || repPath.EndsWith("/" + leaf)) {
                                vPath = repPath;
                                prevRepeat.Add(repPath + (!repPath.EndsWith("/") ? "/" : "") + leafPath);
                            }
                        } else {
                            prevRepeat.Add(repPath);
                        }
                    }
                }
                // The kept paths are checked for nesting before anything is written, so a throw
                // leaves the old values in place. Only then are the old values cleared and the
                // kept ones written back from index 0 with no gaps.
                CheckNestedXPathList(prevRepeat, dataModel);
                item.ClearAttrs("repeatelement");
                for (int i = 0; i < prevRepeat.yC(); i++) {
                    item.SetAttr("repeatelement", prevRepeat.bf(i), i);
                }
                prevRepeat.Clear();

            } else if (!StringUtil2.Tk(xpath)) {
                string[] repParts = StringUtil2.EY(xpath, true, RepeatSeparator);
                CheckNestedXPaths(repParts, dataModel);

                String relPath = "";
                // First pass: relPath becomes the first part ending in "/"+leaf with leafPath
                // joined on. If a bare "/" comes first, relPath becomes "/"+leaf+"/"+leafPath
                // instead.
                if (isVertical) {
                    foreach (string repPath in repParts) {
                        if (repPath.EndsWith("/" + leaf)) {
                            vPath = repPath;
                            relPath = repPath + (!repPath.EndsWith("/") ? "/" : "") + leafPath;
                            break;
                        } else if (repPath.Equals("/")) {
                            relPath = "/" + leaf + "/" + leafPath; // When we look at the first repeat path, '/' means the root element
                            break;
                        }
                    }
                }
                // Second pass: the vPath part gets leafPath joined on. Any other part stays
                // unchanged only in a non-relational model and only if it starts with relPath; a
                // one-character part becomes the root form. Example with leaf row, leafPath attr
                // and parts /a/row and /a/row/attr/x: relPath is /a/row/attr, so the first part
                // becomes /a/row/attr. The second part is kept under FLATTENEDDOCUMENTS but
                // dropped under RELATIONAL. idx keeps the written indexes contiguous.
                int idx = 0;
                foreach (string repPath in repParts) {
                    String newXPath = repPath;
                    if (isVertical) {
                        if (repPath.Equals(vPath)) {
                            newXPath = newXPath + (!repPath.EndsWith("/") ? "/" : "") + leafPath;
                        } else if (isRelational || relPath.Length == 0 || !newXPath.StartsWith(relPath)) {
                            // Only the root node is kept; other repeat paths are dropped
                            if (newXPath.Length == 1) {
                                newXPath = "/" + leaf + "/" + leafPath;
                            } else {
                                newXPath = null;
                            }
                        }
                    }
                    if (newXPath != null) {
                        item.SetAttr("repeatelement", newXPath, idx);
                        idx++;
                    }
                }
                // Throws only in vertical mode, when no part was written at all.
                if (idx == 0 && !StringUtil2.Tk(leafPath)) {
                    throw new MIRORELException("XMLGet", "Invalid vertical table specified for the provided XPaths.  The vertical table must start with the last element in the XPath.");
                }
            }

            return vPath;
        }

        // BROWSE COLUMN FUNCTIONS
        protected internal void ExecuteWithMappings(MIRORELContext c, ColumnSource cols, MIRORELItem item, MIRORELCallback cb, bool returnRows) {
            // Each RepeatElement value for which Tk fails is written again under repeatelement at
            // the same index.
            for (int i = 0; i < item.GetAttrCount("RepeatElement"); i++) {
                String repPath = StringUtil2.kq(item.GetAttr("RepeatElement", i), "");
                if (!StringUtil2.Tk(repPath)) {
                    item.SetAttr("repeatelement", repPath, i);
                }
            }

            // The column paths below are built on rootPath, the first repeat element with a
            // trailing '/' ensured.
            String rootPath = StringUtil2.kq(item.GetAttr("RepeatElement", 0), "");
            if (!rootPath.EndsWith("/")) {
                rootPath += "/";
            }

            // Each SubRepeatElement loses one trailing '/' and is stored as subrepeatelement#1, #2
            // and so on, numbered from 1 rather than from 0.
            for (int i = 0; i < item.GetAttrCount("SubRepeatElement"); i++) {
                string subRep = StringUtil2.kq(item.GetAttr("SubRepeatElement", i), "");
                if (!StringUtil2.Tk(subRep) && subRep.LastIndexOf("/") == subRep.Length - 1) {
                    subRep = StringHelper.S(subRep, 0, subRep.Length - 1);
                }
                item.SetAttr("subrepeatelement#" + (i + 1), subRep);
            }


            HeaderCollection aggregates = new HeaderCollection();
            int colcount = cols.GetCount();
            for (int i = 0; i < colcount; i++) {
                string xpath = StringUtil2.kq(cols.GetOption(i, "other:xPath"), "");
                string name = cols.GetName(i);
                // Column path rules: {attr}rest uses the value of item attribute attr as a prefix.
                // {attr} on its own becomes that value, a '/', and the column name. If Tk holds
                // for the value, the braces stay. A path starting with '@' has its own join, other
                // relative paths are appended to rootPath, and paths starting with '/' stay as
                // they are. With rootPath /doc/row/, a column price with no option maps to
                // /doc/row/price.
                if (xpath.Length > 0) {
                    int start = xpath.IndexOf('{');
                    int end = xpath.IndexOf('}');
                    if (start == 0 && start < end) {
                        string name2 = StringHelper.S(xpath, start + 1, end);
                        string rootPath2 = item.GetAttr(name2);
                        if (!StringUtil2.Tk(rootPath2)) {
                            if (end != xpath.Length - 1) {
                                xpath = rootPath2 + StringHelper.S(xpath, end + 1);
                            } else {
                                xpath = rootPath2;
                                if (!xpath.EndsWith("/")) {
                                    xpath += "/";
                                }
                                xpath += name;
                            }
                        }
                    } else if (xpath[0] == '@') {
                        xpath = StringHelper.S(rootPath, 0, rootPath.Length - 1) + xpath;
                    } else if (xpath[0] != '/') {
                        xpath = rootPath + xpath;
                    }
                } else {
                    xpath = rootPath + name;
                }
                // valueformat picks the attribute pair: delimited and aggregate columns get their
                // own pairs, and every other value gets elementmappath#/elementmapname#.
                // aggregates records each aggregate path, so only the first column with a given
                // path adds a pair.
                string valueFormat = StringUtil2.kq(cols.GetOption(i, "other:valueformat"), "").ToLower();
                if (valueFormat.Equals("delimited")) {
                    item.SetAttr("delimitedpath#", xpath);
                    item.SetAttr("delimitedname#", name);
                } else if (valueFormat.Equals("aggregate")) {
                    string xpath2 = xpath;
                    if (xpath2.IndexOf('[') > 0) {
                        xpath2 = StringHelper.S(xpath2, 0, xpath2.IndexOf('['));
                    }
                    if (!aggregates.ContainsKey(xpath2)) {
                        aggregates.t(xpath2, "");
                        item.SetAttr("aggregatepath#", xpath2);
                        item.SetAttr("aggregatename#", name);
                    }
                } else {
                    item.SetAttr("elementmappath#", xpath);
                    item.SetAttr("elementmapname#", name);
                }
            }
            // GetColumns is null for a ColumnSource built from procedure parameters, so filtering
            // and paging happen only for column arrays.
            if (cols.GetColumns() != null) {
                JsonBodyEditor.TryApplyFilters(c, cols.GetColumns(), item);
                if (cacheEnabled) {
                    if (documentCache == null) {
                        documentCache = new PagingHelper(item, c);
                    }
                    documentCache.Apply(item, c);
                }
            }

            // The iterator is stored under the item's iteratorid before the first page is pushed,
            // so PushPagedRows can call nbQ on that entry if pushing fails. The queue holds five
            // times what bb returns for pagesize.
            if (returnRows) {
                IConnection conn = (IConnection) c.GetObject("connection");

                MIRORELIterator it = c.Iterate(new XmlGetOperation(), item);
                it.SetOverflowPolicy(1);
                it.SetTimeout(conn.bb("timeout", 60));
                it.SetQueueSize(conn.bb("pagesize", 1000) * 5);

                StateStore2 state = (StateStore2) c.GetObject("statestore");
                ResultSetCursor st = new ResultSetCursor();
                st.Iterator = it;
                state.fd(item.GetAttr("iteratorid"), st);

                PushPagedRows(c, item, it, state);
            }
            else {
                // Without returnRows, results go to cb through Call, and no iterator or state
                // entry is created.
                c.Call(new XmlGetOperation(), item, cb);
            }
        }

        /// <summary>
        /// Gathers paths in targetMap, keyed by the lowercased column name, and adds separate keys
        /// for nested pathCols entries. XMLTABLE format switches the output to rowcolumnmap pairs.
        /// Unlike ExecuteWithMappings, it reads this.connection, this.item, sqlParser and uris.
        /// </summary>
        public void ExecuteTableMapping(MIRORELContext c, ItemQueue<string> pathCols, ColumnSource cols, MIRORELItem item, MIRORELCallback cb, bool returnRows) {
            // kq is given xmlformat and "XML"; isXmlTable is set only when the uppercased result
            // is XMLTABLE.
            bool isXmlTable = StringUtil2.kq(item.GetAttr("xmlformat"), "XML").ToUpper().Equals("XMLTABLE");
            for (int i = 0; i < item.GetAttrCount("RepeatElement"); i++) {
                String repPath = StringUtil2.kq(item.GetAttr("RepeatElement", i), "");
                if (!StringUtil2.Tk(repPath)) {
                    item.SetAttr("repeatelement", repPath, i);
                }
            }

            String rootPath = StringUtil2.kq(item.GetAttr("RepeatElement", 0), "");
            // rootPath is not changed here; addslash puts a '/' between rootPath and a relative
            // path only when rootPath lacks one. Paths starting with '@' get no special join here.
            bool addslash = false;
            if (!rootPath.EndsWith("/")) {
                addslash = true;
            }
            int colcount = cols.GetCount();

            VariableDictionary<string, string> targetMap = new VariableDictionary<string, string>();
            HeaderCollection aggregates = new HeaderCollection();
            for (int i = 0; i < colcount; i++) {
                string xpath = StringUtil2.kq(cols.GetOption(i, "other:xPath"), "");
                string name = cols.GetName(i);
                string valueFormat = StringUtil2.kq(cols.GetOption(i, "other:valueformat"), "").ToLower();

                // Type code 7 from GetColumnType, whether it comes from column infos or
                // parameters, adds the column under currencyname#.
                if (cols.GetColumnType(i) == 7) {
                    item.SetAttr("currencyname#", name);
                }

                // In XMLTABLE mode a column whose xpath passes Tk uses its own name as the path.
                if (isXmlTable && StringUtil2.Tk(xpath)) {
                    xpath = name;
                }
                if (xpath.Length > 0) {
                    int start = xpath.IndexOf('{');
                    int end = xpath.IndexOf('}');
                    if (start == 0 && start < end) {
                        string name2 = StringHelper.S(xpath, start + 1, end);
                        string rootPath2 = item.GetAttr(name2);
                        if (!StringUtil2.Tk(rootPath2)) {
                            if (end != xpath.Length - 1) {
                                xpath = rootPath2 + StringHelper.S(xpath, end + 1);
                            } else {
                                xpath = rootPath2;
                                if (!xpath.EndsWith("/")) {
                                    xpath += "/";
                                }
                                xpath += name;
                            }
                        }
                    } else if (!xpath.StartsWith("/")) {
                        xpath = rootPath + (addslash ? "/" : "") + xpath;
                    }
                } else {
                    xpath = rootPath + (addslash ? "/" : "") + name;
                }
                // Aggregate paths are recorded once each on the full path, without the '['
                // handling of ExecuteWithMappings. All other columns go into targetMap.
                if (valueFormat.Equals("aggregate")) {
                    if (!aggregates.ContainsKey(xpath)) {
                        aggregates.t(xpath, "");
                        item.SetAttr("aggregatepath#", xpath);
                        item.SetAttr("aggregatename#", name);
                    }
                } else {
                    targetMap.S(name.ToLower(), xpath);
                }

                // For each pathCols entry that starts with the column name plus ".", the elements
                // EY yields with "." after the first are added to the column path. Each element is
                // added as [element] when cp holds for it, or as /element otherwise. The result is
                // stored under the lowercased entry. For addr.city with path /r/addr, the key maps
                // to /r/addr/city or /r/addr[city].
                foreach (string s in pathCols) {
                    if (s.StartsWith(name + ".") && !targetMap.ContainsKey(s)) {
                        // This is a nested attribute for this column
                        string key = xpath;
                        string[] pathElems = StringUtil2.EY(s, true, ".");
                        for (int p = 1; p < pathElems.Length; p++) {
                            if (StringUtil2.cp(pathElems[p])) {
                                key += "[" + pathElems[p] + "]";
                            } else {
                                key += "/" + pathElems[p];
                            }
                        }
                        targetMap.S(s.ToLower(), key);
                    }
                }
            }

            // In XMLTABLE mode each entry is written to this.item, the working item from
            // Initialize, not to the item parameter. The path goes under rowcolumnmapname# and the
            // lowercased name under rowcolumnmapalias#.
            AttributeEnumerator keyIt = targetMap.W();
            while (keyIt.nwb()) {
                string key = (string) keyIt.nwm();
                if (isXmlTable) {
                    this.item.SetAttr("rowcolumnmapname#", targetMap.N(key));
                    this.item.SetAttr("rowcolumnmapalias#", key);
                } else {
                    item.SetAttr("elementmappath#", targetMap.N(key));
                    item.SetAttr("elementmapname#", key);
                }
            }
            // Filters receive sqlParser and uris, and the PagingHelper is built from sqlParser. In
            // XMLTABLE mode SetPagingParams also receives this.item, where the row column map was
            // written.
            if (cols.GetColumns() != null) {
                JsonBodyEditor.ApplyQueryFilters(sqlParser, cols.GetColumns(), item, uris);
                if (cacheEnabled) {
                    if (documentCache == null) {
                        documentCache = new PagingHelper(item, sqlParser);
                    }
                    if (isXmlTable) {
                        documentCache.SetPagingParams(item, c, isXmlTable, this.item);
                    } else {
                        documentCache.ApplyPaging(item, c, isXmlTable);
                    }
                }
            }


            // The same XmlGetOperation3 instance receives uris and, in row mode, is kept as the
            // cursor's Source alongside its iterator.
            XmlGetOperation3 op = new XmlGetOperation3();
            op.SetUris(uris);

            if (returnRows) {
                // Set up and return the iterator
                MIRORELIterator it = c.Iterate(op, item);
                it.SetOverflowPolicy(1);
                it.SetTimeout(this.connection.bb("timeout", 60));
                it.SetQueueSize(this.connection.bb("pagesize", 1000) * 5);

                StateStore2 state = (StateStore2) c.GetObject("statestore");
                ResultSetCursor st = new ResultSetCursor();
                st.Iterator = it;
                st.Source = op;
                state.fd(item.GetAttr("iteratorid"), st);

                PushPagedRows(c, item, it, state);
            }
            else {
                c.Call(op, item, cb);
            }
        }

        /// <summary>
        /// When info is given, its three extra infos are written over the item's path attributes.
        /// If Tk then holds for columnnamepath, each part LN yields from xpath with ";" is read.
        /// The prefixes name:, value: and row: set columnnamepath, columnvaluepath and rowspath;
        /// the offsets 5, 6 and 4 are those prefix lengths. A part with no prefix sets rowspath.
        /// Later parts overwrite earlier ones.
        /// </summary>
        public static void ApplyTableInfo(MIRORELItem item, TableInfo info) {
            if (info != null) {
                item.SetAttr("columnnamepath", info.GetExtraInfo("columnnamepath"));
                item.SetAttr("columnvaluepath", info.GetExtraInfo("columnvaluepath"));
                item.SetAttr("rowspath", info.GetExtraInfo("rowspath"));
            }

            if (StringUtil2.Tk(item.GetAttr("columnnamepath"))) {
                string[] paths = StringUtil2.LN(item.GetAttr("xpath"), RepeatSeparator);
                foreach (String s in paths) {
                    if (s.StartsWith("name:")) {
                        item.SetAttr("columnnamepath", StringHelper.S(s, 5));
                    } else if (s.StartsWith("value:")) {
                        item.SetAttr("columnvaluepath", StringHelper.S(s, 6));
                    } else if (s.StartsWith("row:")) {
                        item.SetAttr("rowspath", StringHelper.S(s, 4));
                    } else {
                        item.SetAttr("rowspath", s);
                    }
                }
            }

        }

        /// <summary>
        /// Passes no state store, so a failure skips the nbQ call and only rethrows.
        /// </summary>
        public static void PushIterator(MIRORELContext c, MIRORELItem item, MIRORELIterator it) {
            PushPagedRows(c, item, it, null);
        }

        // Common function to page result sets.
        public static void PushPagedRows(MIRORELContext c, MIRORELItem item, MIRORELIterator it, StateStore2 state) {
            // Pushes at most one page: the limit is what kW returns for the pagesize attribute and
            // 1000, re-read on every pass. The loop stops there without draining the iterator.
            // Only a MIRORELException leads to nbQ, and only when state is given and Tk fails for
            // iteratorid. throw; keeps the original stack trace, and other exception types pass
            // straight through.
            int rows = 0;
            try {
                while (it.HasNext() && rows < StringUtil2.kW(item.GetAttr("pagesize"), 1000)) {
                    rows++;
                    it.Push(c);
                }
            }
            catch (MIRORELException) {
                String iterid = item.GetAttr("iteratorid");
                if (state != null && !StringUtil2.Tk(iterid)) {
                    state.nbQ(iterid);
                }
                throw;
            }
        }

        /// <summary>
        /// Drops ErrorTable through connection.Tb() rather than creating it; WriteErrors creates it
        /// again. Any exception is rethrown as a MIRORELException carrying only its message, so the
        /// original type and stack trace are lost.
        /// </summary>
        public void CreateErrorTable() {
            try {
                connection.Tb().DropTable(ErrorTable);
            } catch (System.Exception ex) {
                throw new MIRORELException("", ex.Message);
            }
        }

        // Add the errors of the operation as rows of the ErrorInfo table
        public void WriteErrors(XmlGetOperation3 op) {
            try {
                // The drop happens before the early return, so a call with no result URIs still
                // removes the rows from earlier calls.
                CreateErrorTable();

                if (op == null || op.GetResultUris() == null || op.GetResultUris().yC() == 0) {
                    return;
                }

                BulkRowsManager metadata = connection.Tb();

                // Ensure the required columns exist
                ColumnInfo[] cols = new ColumnInfo[2];
                cols[0] = new ColumnInfo("URI", 16, 2000);
                cols[1] = new ColumnInfo("Description", 16, 2000);

                metadata.CreateTableIfMissing(ErrorTable, cols);

                // Row i pairs the i-th result URI with the i-th result error, so GetResultErrors
                // needs at least as many entries as GetResultUris. MIRORELExceptions raised here
                // or by CreateErrorTable are wrapped again with an empty first argument.
                for (int i = 0; i < op.GetResultUris().yC(); i++) {
                    ItemList2 entry = new ItemList2();
                    entry.Add(op.GetResultUris().bf(i));
                    entry.Add(op.GetResultErrors().bf(i));

                    metadata.ApplyUpdate(ErrorTable, entry);
                }
            } catch (System.Exception e) {
                throw new MIRORELException("", e.Message);
            }


        }

        // Given the full XPath/URI defined with one or more wildcard elements (*), set those elements in the original XPath.
        public bool ResolveUris(MIRORELContext conn, MIRORELItem item_input) {
            // uris is replaced on every call, and the bool comes from HasMultipleTargets on the
            // same list. When yC is above zero, the first entry is written over uri index 0 of
            // item_input, where later steps read it.
            this.uris = PathResolver.ListItemFiles(conn, item_input, this.uriSeparator, this.wildcardChar);
            bool ret = PathResolver.HasMultipleTargets(item_input, this.uris, this.uriSeparator, this.wildcardChar);

            if (this.uris.yC() > 0) {
                item_input.SetAttr("uri", this.uris.bf(0), 0);
            }

            return ret;
        }

        protected internal ItemList2 resultRows = new ItemList2();
    }

    /// <summary>
    /// Presents either a column-info array (sourceKind 0) or a procedure parameter list (sourceKind
    /// 1) through the same index-based getters. Only the field for the chosen kind is set, so
    /// GetColumns returns null for a parameter source.
    /// </summary>
    internal class ColumnSource {
        Int32 sourceKind;
        ColumnInfoCollection columns;
        ProcedureParameterList parameters;
        public ColumnSource(EvdeFen.Sql.ColumnInfo[] cols) {
            sourceKind = 0;
            this.columns = new ColumnInfoCollection(cols);
        }
        public ColumnSource(ProcedureParameterList cols) {
            sourceKind = 1;
            this.parameters = cols;
        }

        public ColumnInfoCollection GetColumns() {
            return this.columns;
        }

        public int GetCount() {
            switch (this.sourceKind) {
                case 0:
                    return this.columns.D();
                case 1:
                    return this.parameters.D();
                default:
                    return 0;
            }
        }

        public string GetOption(int i, string key) {
            switch (this.sourceKind) {
                case 0:
                    return this.columns.GetExtraInfoAt(i, key);
                case 1:
                    return this.parameters.GetExtraInfoByIndex(i, key);
                default:
                    return null;
            }
        }

        public string GetName(int i) {
            switch (this.sourceKind) {
                case 0:
                    return this.columns.GetColumnNameAt(i);
                case 1:
                    return this.parameters.GetParameterNameAt(i);
                default:
                    return null;
            }
        }

        public Int32 GetColumnType(int i) {
            switch (this.sourceKind) {
                case 0:
                    return this.columns.GetDataTypeAt(i);
                case 1:
                    return this.parameters.GetDataTypeAt(i);
                default:
                    return 16;
            }
        }
    }
}
