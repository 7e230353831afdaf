/*
 * Turns XML text into flat records of column values and hands them to a stream context.
 * ConfigureReader builds a ComponentWrapper parser with this reader as its sink, and the
 * StartElement, EndElement and text callbacks keep several path buffers in step with the element
 * nesting. The current path decides whether an element opens or closes a record (a root or
 * wildcard path), a skip record, or a nested record copied whole as XML, and which column each
 * text or attribute value goes to. Values land in per-record lists at slots from one column index
 * map shared by every record, and FlushItems merges and emits the finished records one by one or
 * in batches of maxItems. The call order is ConfigureReader, then ParseText or any number of
 * ParseBuffer calls, then FinishParse or Close; errors caught inside the callbacks are stored and
 * rethrown at the next of those calls.
 */
using System;

namespace ODataProvider
{
    internal partial class RecordReader : IXmlSink, ICharBufferWriter
    {

        /// <summary>
        /// Mapped values found outside any record, keyed by column name; MergeMultiValues writes
        /// every one of them into each record that has not yet been merged, so a value from a
        /// document header appears in all records.
        /// </summary>
        protected internal KeyValueMap<string, ItemList<string>> multiValues = new KeyValueMap<string, ItemList<string>>();
        /// <summary>
        /// When set, ParseBuffer and ParseText refuse input unless this text contains "xml".
        /// </summary>
        private string detectedFormat;
        /// <summary>
        /// Passed to the parser as its Charset option only inside ConfigureReader, so SetEncoding
        /// has an effect only when called before ConfigureReader.
        /// </summary>
        private string encoding = "utf-8";
        /// <summary>
        /// Normalized path to column name for mapped columns, rebuilt by ConfigureReader through
        /// NormalizeKeys; BuildColumnIndexes looks a path up here first, then in elementPaths,
        /// recordPaths and aggregatePaths.
        /// </summary>
        private ArgumentList columnPaths;
        private ArgumentList elementPaths;
        private ArgumentList aggregatePaths;
        /// <summary>
        /// Path of an element whose whole content is kept as one value, mapped to the column that
        /// receives it; only used while inside a record.
        /// </summary>
        private ArgumentList recordPaths;
        /// <summary>
        /// Normalized record paths; an element whose plain or indexed path is listed here opens a
        /// record when no record is open.
        /// </summary>
        private ItemList3 rootPaths = new ItemList3();
        /// <summary>
        /// Normalized paths whose elements collect values into a separate skip item, later merged
        /// into the enclosing record when that record closes.
        /// </summary>
        private ItemList3 skipPaths = new ItemList3();
        private ItemList3 wildcardPaths = new ItemList3();
        /// <summary>
        /// Joins repeated aggregate values for the same key into one string.
        /// </summary>
        private string separator = ",";
        private int outputMode = RecordReader.XmlMode;
        private bool includeUnmapped = true;
        /// <summary>
        /// When true, pathBuffer holds paths with a "[n]" suffix on repeated siblings and is the
        /// path used for mapping; when false the plain nodePathBuffer is used instead.
        /// </summary>
        private bool useNodePath = true;
        private bool lowerCaseNames;
        /// <summary>
        /// Replaces each '/' and, unless keepBrackets is set, each '[' when BuildColumnName turns a
        /// relative path into a column name.
        /// </summary>
        private char nameSeparator = '_';
        private string namePrefix;
        private bool keepRepeatOrder;
        private bool includeRepeatName;
        /// <summary>
        /// Column under which the record element's local name is stored when includeRepeatName is
        /// set.
        /// </summary>
        private string repeatNameKey = "xml:repeatElementName";
        /// <summary>
        /// Lower-cases column names in BuildColumnIndexes, but only while lowerCaseNames is also
        /// true.
        /// </summary>
        private bool lowerCaseOnKeys = true;
        private bool trackParents;
        private bool keepBrackets;
        private bool ignoreDuplicates;
        /// <summary>
        /// A value of zero or less means all records are emitted once in FinishParse; above zero, a
        /// record close that leaves more than this many records held triggers FlushItems.
        /// </summary>
        private int maxItems = -1;
        private bool includeEmptyRepeats = true;
        private bool preserveWhitespace = true;
        /// <summary>
        /// Column name or path to slot index, shared by all records so a name sits at the same
        /// position in every item; new names get the next slot in SetItemValue.
        /// </summary>
        protected internal ArgumentList indexMap = new ArgumentList();
        /// <summary>
        /// Finished records waiting for FlushItems; each entry is an ObjectList of slot values,
        /// where a slot holds a string, null or an ObjectList of repeated values.
        /// </summary>
        protected internal ObjectList items = new ObjectList();
        /// <summary>
        /// Skip items finished inside the current record; each one becomes a separate output
        /// record, merged with the record's own values when the record closes.
        /// </summary>
        protected internal ObjectList pendingItems = new ObjectList();
        /// <summary>
        /// Values of the record being read; FinishParse emits it as a last record when it still
        /// holds values at the end of input.
        /// </summary>
        protected internal ObjectList currentItem = new ObjectList();
        protected internal ObjectList currentSkipItem = new ObjectList();
        /// <summary>
        /// Text of the current element, reset at every start and end tag, so an element's value is
        /// the text after its last child closed, and for a leaf all of its text.
        /// </summary>
        protected internal SqlStringBuilder textBuffer = new SqlStringBuilder();
        protected internal SubstringPool pathBuilder = new SubstringPool();
        /// <summary>
        /// Path of the open elements, with "[n]" suffixes on repeated siblings when useNodePath is
        /// true.
        /// </summary>
        protected internal SqlStringBuilder pathBuffer = new SqlStringBuilder(1024);
        /// <summary>
        /// Plain path of the open elements, without sibling indexes; used to match roots, skip
        /// paths, element paths and to check tag balance.
        /// </summary>
        protected internal SqlStringBuilder nodePathBuffer = new SqlStringBuilder(1024);
        protected internal SqlStringBuilder repeatPathBuffer = new SqlStringBuilder(1024);
        /// <summary>
        /// Buffer lengths saved per nesting level before an element's name is appended; EndElement
        /// passes them back to the buffers for that level, and GrowStacks doubles the arrays when
        /// the depth reaches their end.
        /// </summary>
        protected internal int[] pathLengths = new int[64];
        protected internal int[] nodeLengths = new int[64];
        protected internal int[] repeatLengths = new int[64];
        /// <summary>
        /// Index of the current element in the length arrays; -1 before the document element
        /// starts.
        /// </summary>
        private int level = -1;
        private ArgumentList excludedAggregates = new ArgumentList();
        protected internal string currentPrefix = "";
        private string currentAggregatePath = "";
        /// <summary>
        /// The null flag the parser passed for the current element; such elements give "[null]" in
        /// aggregate text and a null slot value elsewhere.
        /// </summary>
        protected internal bool isNullValue;
        /// <summary>
        /// Node path of the open record, or "/" when the whole document is one record; after a
        /// wildcard record closes it holds the wildcard's parent path.
        /// </summary>
        protected internal string rootPath;
        protected internal string skipPath;
        /// <summary>
        /// The wildcard entry that opened the current record, or null when no wildcard record has
        /// been seen.
        /// </summary>
        protected internal string repeatPath;
        /// <summary>
        /// True between the start and end tags of a record element; unmapped values and attributes
        /// are only collected while this is set.
        /// </summary>
        protected internal bool inRootRecord;
        protected internal bool inSkipRecord;
        /// <summary>
        /// Aggregate values found outside any record, joined with separator per key and merged into
        /// every record by MergeMultiValues.
        /// </summary>
        internal KeyValueMap<string, SqlStringBuilder> textValues = new KeyValueMap<string, SqlStringBuilder>();
        /// <summary>
        /// Aggregate values found inside the current record, added to it when the record closes.
        /// </summary>
        internal KeyValueMap<string, SqlStringBuilder> rootTextValues = new KeyValueMap<string, SqlStringBuilder>();
        /// <summary>
        /// Aggregate values found inside the current skip record, added to the skip item when it
        /// closes.
        /// </summary>
        internal KeyValueMap<string, SqlStringBuilder> skipTextValues = new KeyValueMap<string, SqlStringBuilder>();
        private string attributeFilter = "";
        /// <summary>
        /// True while inside a nested record element, whose content is written through nestedWriter
        /// instead of being mapped to columns.
        /// </summary>
        private bool inNestedRecord;
        private SqlStringBuilder nestedPathBuffer = new SqlStringBuilder(1024);
        private XPathWriter nestedWriter;
        /// <summary>
        /// Saved nestedPathBuffer lengths, one per open element inside the nested record, popped in
        /// EndElement.
        /// </summary>
        protected internal ItemList<int> recordPathStack = new ItemList<int>();
        /// <summary>
        /// One map per depth from element name to the highest sibling index seen under the current
        /// parent at that depth.
        /// </summary>
        protected internal ItemList2<ArgumentList> elementCounts = new ItemList2<ArgumentList>();
        /// <summary>
        /// Nesting depth counted by CountElement; only changed when useNodePath is true or a nested
        /// record is open.
        /// </summary>
        protected internal int depth;
        protected internal int attributeCount;
        protected internal int elementIndex;
        protected internal bool useNamespacePrefix;
        private bool hasSkipPaths;
        private bool hasWildcardPaths;
        private bool hasColumnPaths;
        private bool hasElementPaths;
        private bool hasRecordPaths;
        private bool hasAggregatePaths;
        private bool hasAttributeFilters;
        /// <summary>
        /// Prevents MergeMultiValues from writing the same outside values into a record twice
        /// between flushes.
        /// </summary>
        private bool valuesMerged;
        /// <summary>
        /// Number of leading items already merged; FlushItems sets it after keeping back the last
        /// item.
        /// </summary>
        private int mergedCount;
        private IConstraintVisitor constraintVisitor;
        /// <summary>
        /// Paths that have had at least one child element, so EndElement can leave them out of
        /// unmapped columns when trackParents is set.
        /// </summary>
        private ArgumentList parentPaths = new ArgumentList();
        protected internal IStreamContext factory;
        internal ComponentWrapper parser;
        private string recordElementName = "";
        protected internal IExpressionVisitor collector;
        /// <summary>
        /// First exception caught inside a parser callback; later callbacks return early and
        /// ThrowIfFailed raises it.
        /// </summary>
        protected internal System.Exception parseError;
        /// <summary>
        /// Rows gathered during one FlushItems call in batch mode, passed together to the
        /// collector.
        /// </summary>
        internal ItemList2<DataRow2> collectedItems;
        /// <summary>
        /// Output column name to slot index, built from indexMap by BuildColumnIndexes; the first
        /// index seen for a name is kept.
        /// </summary>
        private ArgumentList columnIndexes = new ArgumentList();
        /// <summary>
        /// Slots in the current item that received a null value and can still pair with a later
        /// value for the same name.
        /// </summary>
        internal ItemList<int> nullIndexes = new ItemList<int>();
        /// <summary>
        /// True while nullIndexes has entries, so SetItemValue only searches it when there is
        /// something to find.
        /// </summary>
        internal bool pendingNull;

        /// <summary>
        /// Requires the stream context because every output row is created through it.
        /// </summary>
        public RecordReader(IStreamContext context)
        {
            if (context == null)
            {
                throw new ConnectorException("MIRORELXmlBase", "The context must be specified for MIRORELXmlBase to create items.");
            }
            this.factory = context;
        }
        /// <summary>
        /// Parses a complete XML string as records under a single root path, with no column mapping
        /// and unmapped values included.
        /// </summary>
        public void ReadRecord(string text, string root)
        {
            this.ReadRecordWithPaths(text, null, root, true);
        }
        public void ReadRecordWithPaths(string text, ArgumentList columns, string root, bool includeUnmapped)
        {
            ItemList2<string> roots = new ItemList2<string>();
            roots.Add(root);
            this.ReadRecordCore(text, columns, roots, includeUnmapped);
        }
        /// <summary>
        /// Runs the full cycle in the order it must happen: configure the parser and paths, feed
        /// the whole text, then emit the remaining records and release the parser.
        /// </summary>
        public void ReadRecordCore(string text, ArgumentList columns, ItemList2<string> roots, bool includeUnmapped)
        {
            this.ConfigureReader(columns, roots, includeUnmapped);
            this.ParseText(text);
            this.FinishParse();
        }

        /// <summary>
        /// An empty root leaves the root list empty, which ConfigureReader treats the same as "/",
        /// making the whole document one record.
        /// </summary>
        public void SetupWithRoot(ArgumentList columns, string root, bool includeUnmapped)
        {
            ItemList2<string> roots = new ItemList2<string>();
            if (root.Length > 0)
            {
                roots.Add(root);
            }
            this.ConfigureReader(columns, roots, includeUnmapped);
        }
        /// <summary>
        /// Creates a new parser on each call and resets all per-document state, so setters for
        /// encoding, skip paths, record paths and whitespace must be called before this to take
        /// effect.
        /// </summary>
        public void ConfigureReader(ArgumentList columns, ItemList2<string> roots, bool includeUnmapped)
        {
            this.parser = new ComponentWrapper(this);
            this.parser.SetBlocking(false);
            this.parser.SetFlagEnabled(false);
            this.parser.FindValue("CacheContent=False");
            this.parser.FindValue("Charset=" + this.encoding);
            this.parser.FindValue("StringProcessingOptions=1");
            this.parser.FindValue("DisableEvalEntityEvent=True");
            this.parser.FindValue("PreserveWhitespace=" + this.preserveWhitespace.ToString());
            this.includeUnmapped = includeUnmapped;
            // Passing true lets NormalizeKeys set hasAttributeFilters when a column key ends in a
            // filter such as "[@type=x]".
            this.columnPaths = this.NormalizeKeys(columns, null, true);
            this.rootPaths.Clear();
            this.wildcardPaths.Clear();
            this.inRootRecord = false;
            // With no root or the root "/", inRootRecord starts true and rootPath "/" never equals
            // an element path, so the whole document collects into one record that FinishParse
            // emits.
            if (roots.Ux() == 0 || roots.VI(0).Equals("/"))
            {
                this.rootPaths.Add("/");
                this.rootPath = "/";
                this.inRootRecord = true;
            }
            else
            {
                using (ItemEnumerator<string> en = roots.A())
                {
                    while (en.MoveNext())
                    {
                        string entry = en.get_Current();
                        if (entry.EndsWith("/*"))
                        {
                            this.wildcardPaths.Add(entry);
                        }
                        else
                        {
                            this.rootPaths.Add(this.NormalizePath(entry));
                        }
                    }
                }
            }
            this.items.Clear();
            this.pendingItems.Clear();
            this.collectedItems = null;
            this.valuesMerged = false;
            this.mergedCount = 0;
            this.multiValues.Clear();
            this.textValues.Clear();
            this.columnIndexes.Clear();
            this.indexMap.Clear();
            // These flags are computed once here so the callbacks can skip map lookups for
            // features that have no paths configured.
            this.hasSkipPaths = this.skipPaths.N() > 0;
            this.hasWildcardPaths = this.wildcardPaths.N() > 0;
            this.hasColumnPaths = this.columnPaths != null && this.columnPaths.W() > 0;
            this.hasElementPaths = this.elementPaths != null && this.elementPaths.W() > 0;
            this.hasRecordPaths = this.recordPaths != null && this.recordPaths.W() > 0;
            this.hasAggregatePaths = this.aggregatePaths != null && this.aggregatePaths.W() > 0;
        }
        /// <summary>
        /// Feeds one chunk of input; an error stored by a callback during an earlier chunk is
        /// raised first, and parser exceptions whose text contains "Invalid XML" are reworded to
        /// say that XML was expected.
        /// </summary>
        public void ParseBuffer(char[] buffer, int offset, int count)
        {
            this.ThrowIfFailed();
            if (this.detectedFormat != null && !this.detectedFormat.Contains("xml"))
            {
                throw LocalizedErrors.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { this.detectedFormat });
            }
            try
            {
                this.parser.R(buffer, offset, count);
            }
            catch (System.Exception ex)
            {
                if (StringUtil.CJ(ex).Contains("Invalid XML"))
                {
                    throw LocalizedErrors.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil.CJ(ex) });
                }
                throw new ConnectorException("500", StringUtil.CJ(ex));
            }
        }
        /// <summary>
        /// Feeds the whole text in one call, with the same error checks and rewording as
        /// ParseBuffer.
        /// </summary>
        public void ParseText(string text)
        {
            this.ThrowIfFailed();
            if (this.detectedFormat != null && !this.detectedFormat.Contains("xml"))
            {
                throw LocalizedErrors.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { this.detectedFormat });
            }
            try
            {
                this.parser.SetValue(text);
            }
            catch (System.Exception ex)
            {
                if (StringUtil.CJ(ex).Contains("Invalid XML"))
                {
                    throw LocalizedErrors.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil.CJ(ex) });
                }
                throw new ConnectorException("500", StringUtil.CJ(ex));
            }
        }
        /// <summary>
        /// Call after the last input; it raises any stored error, emits a record still being built,
        /// flushes every held record and disposes of the parser, so the reader needs
        /// ConfigureReader again before more input.
        /// </summary>
        public void FinishParse()
        {
            this.ThrowIfFailed();
            if (this.currentItem.W() > 0)
            {
                ObjectList item = new ObjectList();
                item.K(this.currentItem);
                this.items.Add(item);
                this.currentItem.Clear();
            }
            // Passing false emits all held records, including the last one.
            this.FlushItems(false);
            if (this.parser != null)
            {
                this.parser.Dispose();
                this.parser = null;
            }
        }
        public void SetLowerCaseNames(bool value)
        {
            this.lowerCaseNames = value;
        }

        public bool IsLowerCaseNames()
        {
            return this.lowerCaseNames;
        }

        public void SetLowerCaseOnKeys(bool value)
        {
            this.lowerCaseOnKeys = value;
        }
        public void SetUseNodePath(bool value)
        {
            this.useNodePath = value;
        }
        /// <summary>
        /// Adds to skipPaths without clearing them; ConfigureReader does not clear them either, and
        /// only ConfigureReader sets hasSkipPaths, so call this before it.
        /// </summary>
        public void AddSkipPaths(ItemList2<string> paths)
        {
            using (ItemEnumerator<string> en = paths.A())
            {
                while (en.MoveNext())
                {
                    string entry = en.get_Current();
                    this.skipPaths.Add(this.NormalizePath(entry));
                }
            }
        }
        /// <summary>
        /// Keys are used as given, without normalization, and hasRecordPaths is only set by
        /// ConfigureReader, so call this before it.
        /// </summary>
        public void SetRecordPaths(ArgumentList paths)
        {
            this.recordPaths = paths;
        }
        /// <summary>
        /// Matches case-insensitively against FormatXml and FormatJson; any other value leaves the
        /// current mode unchanged.
        /// </summary>
        public void SetOutputMode(string mode)
        {
            mode = mode.ToLower();
            if (mode.Equals(RecordReader.FormatXml))
            {
                this.outputMode = RecordReader.XmlMode;
                return;
            }
            if (mode.Equals(RecordReader.FormatJson))
            {
                this.outputMode = RecordReader.JsonMode;
            }
        }
        public void SetKeepRepeatOrder(bool value)
        {
            this.keepRepeatOrder = value;
        }
        public void SetIncludeEmptyRepeats(bool value)
        {
            this.includeEmptyRepeats = value;
        }
        public void SetEncoding(string value)
        {
            this.encoding = value;
        }
        public void SetCollector(IExpressionVisitor value)
        {
            this.collector = value;
        }
        public void SetMaxItems(int value)
        {
            this.maxItems = value;
        }
        /// <summary>
        /// Brings a configured path to the form the callbacks build: a leading slash, no trailing
        /// slash, and no namespace prefixes; paths without a colon, bracket or "//" return after
        /// the simple steps.
        /// </summary>
        public string NormalizePath(string path)
        {
            if (path.Length <= 0)
            {
                return "";
            }
            path = StringUtil.Ty(path, "\\", "/");
            if (!path.StartsWith("/"))
            {
                path = "/" + path;
            }
            if (path.EndsWith("/"))
            {
                path = StringUtil2.d(path, 0, path.Length - 1);
            }
            path = StringUtil.Ty(path, "[0]", "");
            // Only paths with a prefix, a filter or an empty segment need the segment-by-segment
            // rebuild below.
            if (path.IndexOf(':') == -1 && path.IndexOf('[') == -1 && path.IndexOf("//") == -1)
            {
                return path;
            }
            string[] parts = StringUtil.NU(path, "/");
            path = "";
            for (int i = 0; i < parts.Length; i++)
            {
                // Segments for which StringUtil.Nm is true are skipped, so the rebuild collapses
                // the empty segments that "//" produces.
                if (!StringUtil.Nm(parts[i]))
                {
                    int bracket = parts[i].IndexOf('[');
                    // The colon is searched only before a bracket, so a colon inside a filter is
                    // not taken as a prefix; with no colon, colon + 1 is 0 and the segment is used
                    // from its start.
                    int colon = bracket >= 0 ? parts[i].IndexOf(':', 0, bracket) : parts[i].IndexOf(':');
                    string part = parts[i];
                    // Only the last segment with a bracket after its first character takes the
                    // filter branch, where the filter text is handled apart from the element name.
                    if (i == parts.Length - 1 && bracket > 0)
                    {
                        path = path + "/" + StringUtil2.d(part, colon + 1, bracket);
                        string filter = StringUtil.Tb(StringUtil2.d(part, bracket), "\\s+|&quot;", "");
                        path += filter;
                    }
                    else
                    {
                        path = path + "/" + StringUtil2.d(part, colon + 1, part.Length);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Returns a new map with each key normalized and its value kept; originals, when given,
        /// receives normalized path to raw key for keys containing "[0]" after their first
        /// character.
        /// </summary>
        public ArgumentList NormalizeKeys(ArgumentList keys, ArgumentList originals, bool detectFilters)
        {
            ArgumentList result = new ArgumentList();
            if (keys == null)
            {
                return result;
            }
            KeyEnumerator enumerator = keys.m();
            while (enumerator.OUI())
            {
                string key = (string)enumerator.OUL();
                string value = (string)keys.B(key);
                string path = this.NormalizePath(key);
                result.S(path, value);
                if (originals != null && key.IndexOf("[0]") > 0)
                {
                    originals.S(path, key);
                }
                // Only the text from the last slash is checked, so a filter on an ancestor segment
                // does not turn attribute filtering on.
                if (detectFilters && !this.hasAttributeFilters && StringUtil2.d(path, path.LastIndexOf('/')).Contains("[@"))
                {
                    this.hasAttributeFilters = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Rethrows a stored ConnectorException as it is; any other stored exception is wrapped in
        /// a new ConnectorException.
        /// </summary>
        private void ThrowIfFailed()
        {
            if (this.parseError != null)
            {
                if (this.parseError is ConnectorException)
                {
                    throw (ConnectorException)this.parseError;
                }
                throw new ConnectorException("XML parsing error.", StringUtil.CJ(this.parseError));
            }
        }
        /// <summary>
        /// Turns indexMap, whose keys are paths or column names, into output names: a key found in
        /// a mapping takes that mapping's column name, otherwise the key itself, then case handling
        /// and the prefix apply.
        /// </summary>
        private ArgumentList BuildColumnIndexes()
        {
            KeyEnumerator enumerator = this.indexMap.m();
            while (enumerator.OUI())
            {
                string key = (string)enumerator.OUL();
                int index = (int)this.indexMap.B(key);
                string name;
                if (this.hasColumnPaths && this.columnPaths.ContainsKey(key))
                {
                    name = (string)this.columnPaths.B(key);
                }
                else if (this.hasElementPaths && this.elementPaths.ContainsKey(key))
                {
                    name = (string)this.elementPaths.B(key);
                }
                else if (this.hasRecordPaths && this.recordPaths.ContainsKey(key))
                {
                    name = (string)this.recordPaths.B(key);
                }
                else if (this.hasAggregatePaths && this.aggregatePaths.ContainsKey(key))
                {
                    name = (string)this.aggregatePaths.B(key);
                }
                else
                {
                    name = key;
                }

                // When names are not lower-cased, a name with '@' after its first character is
                // split there and each part is passed to StringUtil.Ny separately, keeping the '@'
                // separators.
                if (!this.IsLowerCaseNames())
                {
                    if (name.IndexOf('@') > 0)
                    {
                        string[] parts = StringUtil.NU(name, "@");
                        SqlStringBuilder builder = new SqlStringBuilder();
                        for (int i = 0; i < parts.Length; i++)
                        {
                            builder.OGI(StringUtil.Ny(parts[i]));
                            if (i < parts.Length - 1)
                            {
                                builder.OGI("@");
                            }
                        }
                        name = builder.ToString();
                    }
                    else
                    {
                        name = StringUtil.Ny(name);
                    }
                }
                // The prefix is only added to names that do not already contain a colon.
                if (!StringUtil.Nm(this.namePrefix) && name.IndexOf(':') < 0)
                {
                    name = this.namePrefix + ":" + name;
                }
                if (this.lowerCaseOnKeys && this.IsLowerCaseNames())
                {
                    name = name.ToLower();
                }
                // When two keys give the same output name, the first one enumerated keeps its slot
                // and the other slot is not emitted under that name.
                if (!this.columnIndexes.ContainsKey(name))
                {
                    this.columnIndexes.S(name, index);
                }
            }
            return this.columnIndexes;
        }

        /// <summary>
        /// Adds outside values to each record from mergedCount on; when several values exist for a
        /// column they all go in, so the record's slot becomes a list.
        /// </summary>
        private void MergeMultiValues()
        {
            if (this.valuesMerged)
            {
                return;
            }
            for (int i = this.mergedCount; i < this.items.W(); i++)
            {
                // Cleared per record so a null recorded for one record cannot pair with a value in
                // another.
                this.nullIndexes.Clear();
                KeyEnumerator enumerator = this.multiValues.v();
                while (enumerator.OUI())
                {
                    string key = (string)enumerator.OUL();
                    foreach (string value in this.multiValues.N(key))
                    {
                        this.SetItemValue((ObjectList)this.items.W(i), key, value);
                    }
                }
                // Aggregate text collected outside records is joined already, so each record gets
                // one string per key.
                if (this.hasAggregatePaths)
                {
                    enumerator = this.textValues.v();
                    while (enumerator.OUI())
                    {
                        string textKey = (string)enumerator.OUL();
                        this.SetItemValue((ObjectList)this.items.W(i), textKey, this.textValues.N(textKey).ToString());
                    }
                }
            }
            this.valuesMerged = true;
        }
        /// <summary>
        /// Emits held records as rows through the factory; with keepLast the most recent record is
        /// held back and kept as the only item afterwards.
        /// </summary>
        private void FlushItems(bool keepLast)
        {
            // Batch mode needs both a collector and a positive maxItems; then rows are gathered
            // and handed to the collector in one call.
            bool batch = this.collector != null && this.maxItems > 0;
            this.MergeMultiValues();
            ArgumentList columns = this.BuildColumnIndexes();
            if (batch)
            {
                this.collectedItems = new ItemList2<DataRow2>();
            }
            object last = null;
            int count = this.items.W();
            // With no records, there is nothing to hold back.
            if (count == 0)
            {
                keepLast = false;
            }
            if (keepLast)
            {
                last = this.items.W(this.items.W() - 1);
                count--;
            }
            for (int j = 0; j < count; j++)
            {
                DataRow2 row;
                if (batch)
                {
                    row = this.factory.pI();
                }
                else
                {
                    row = this.factory.ph();
                }
                // In lower-case mode the whole item and the column index map go to the row;
                // otherwise a values row is filled name by name from the item's slots.
                if (this.IsLowerCaseNames())
                {
                    row.DI(true);
                    row.Dn((ObjectList)this.items.W(j));
                    row.DY(columns);
                }
                else
                {
                    row.Dh("*");
                    DataRow2 values = this.factory.pI();
                    KeyEnumerator keys = columns.m();
                    ObjectList item = (ObjectList)this.items.W(j);
                    int itemCount = item.W();
                    while (keys.OUI())
                    {
                        string name = (string)keys.OUL();
                        int index = (int)columns.B(name);
                        // Records read before a column first appeared can be shorter than its
                        // index; that column is left out for them.
                        if (index < itemCount)
                        {
                            if (item.W(index) is ObjectList)
                            {
                                values.Lh(name, (ObjectList)item.W(index));
                            }
                            else
                            {
                                values.Lc(name, (string)item.W(index));
                            }
                        }
                    }
                    row.DL(values);
                }
                // Without a collector each row is completed through the factory; a collector
                // outside batch mode is called once per row with the factory.
                if (this.collector == null)
                {
                    this.factory.pY();
                }
                else if (!batch)
                {
                    this.collector.VisitExpression(this.factory);
                }
                else
                {
                    this.collectedItems.Add(row);
                }
            }
            if (batch)
            {
                this.collector.VisitExpressionList(this.collectedItems);
            }
            // When the column map holds more entries than indexMap, names whose index is at or
            // beyond indexMap's count are added to indexMap too.
            if (columns.W() > this.indexMap.W())
            {
                KeyEnumerator extraKeys = columns.m();
                while (extraKeys.OUI())
                {
                    string extraName = (string)extraKeys.OUL();
                    if (columns.B(extraName) != null)
                    {
                        int extraIndex = (int)columns.B(extraName);
                        if (extraIndex >= this.indexMap.W())
                        {
                            this.indexMap.S(extraName, extraIndex);
                        }
                    }
                }
            }
            // Held records are only cleared in batch mode; with maxItems zero or less FlushItems
            // runs once at the end, so nothing is left to clear.
            if (this.maxItems > 0)
            {
                this.items.Clear();
                this.valuesMerged = false;
                if (keepLast)
                {
                    this.items.Add(last);
                }
                // Counts the kept-back record as merged, so the next merge starts after it and
                // does not write outside values into it a second time.
                this.mergedCount = this.items.W();
            }
        }
        /// <summary>
        /// Assigns a sibling index to a just-opened element and appends "[n]" from the second
        /// same-named sibling on; for &lt;a&gt;&lt;b/&gt;&lt;b/&gt;&lt;/a&gt; the paths are /a/b
        /// and then /a/b[1].
        /// </summary>
        private void CountElement(string name)
        {
            this.depth++;
            int count = this.elementCounts.Ux();
            // Depth grows one level at a time, so at most one new map is needed; going shallower
            // clears the deeper maps so the children of a new parent count from zero.
            if (count < this.depth)
            {
                this.elementCounts.Add(new ArgumentList());
            }
            else if (this.depth < count)
            {
                for (int i = this.depth; i < count; i++)
                {
                    this.elementCounts.VI(i).Clear();
                }
            }
            string path = this.pathBuilder.Intern(this.useNodePath ? this.pathBuffer : this.nodePathBuffer);
            // A record or skip element gets no index, so the second /feed/entry still matches
            // rootPath (kept from the first record) and its columns carry no "[1]".
            if (path.Equals(this.rootPath) || this.skipPaths.Contains(path))
            {
                this.elementIndex = 0;
                return;
            }
            // The prefix is part of the counting key, so elements with the same local name but
            // different prefixes are counted apart.
            if (this.useNamespacePrefix && !StringUtil.Nm(this.currentPrefix))
            {
                name = this.currentPrefix + ":" + name;
            }
            int index = 0;
            ArgumentList counts = this.elementCounts.VI(this.depth - 1);
            if (counts.ContainsKey(name))
            {
                index = (int)counts.B(name);
                index++;
                counts.S(name, index);
            }
            else
            {
                counts.S(name, index);
            }
            this.elementIndex = index;
            if (this.elementIndex >= 1)
            {
                if (this.useNodePath)
                {
                    this.pathBuffer.OGI("[").OGI(this.elementIndex).OGI("]");
                }
                if (this.inNestedRecord)
                {
                    this.nestedPathBuffer.OGI("[").OGI(this.elementIndex).OGI("]");
                }
            }
        }
        /// <summary>
        /// Builds an unmapped column name from the current path below the record or skip root; with
        /// rootPath "/feed/entry", the path /feed/entry/author/name[1] gives "author_name_1".
        /// </summary>
        private string BuildColumnName(string name)
        {
            if (this.inSkipRecord)
            {
                // In a skip record the name is taken from the plain path, still cut after rootPath
                // and not after skipPath.
                if (this.skipPath.Length <= this.nodePathBuffer.W())
                {
                    name = this.pathBuilder.Intern(this.nodePathBuffer, this.rootPath.Length + 1);
                }
            }
            else if (this.inRootRecord)
            {
                int rootLength = this.rootPath.Length;
                // For the root "/" only the leading slash is cut; for other roots the slash after
                // the root path is cut too, and an element at the root itself keeps the name "/".
                if (rootLength == 1 && this.rootPath.Equals("/"))
                {
                    name = this.pathBuilder.Intern(this.useNodePath ? this.pathBuffer : this.nodePathBuffer, rootLength);
                }
                else if (rootLength < (this.useNodePath ? this.pathBuffer.W() : this.nodePathBuffer.W()))
                {
                    name = this.pathBuilder.Intern(this.useNodePath ? this.pathBuffer : this.nodePathBuffer, rootLength + 1);
                }
            }
            char[] chars = new char[name.Length];
            int length = 0;
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                // '.' is always dropped and ']' is dropped unless keepBrackets is set, so the
                // result can be shorter than the input.
                if (ch == '/' || (ch == '[' && !this.keepBrackets))
                {
                    chars[length] = this.nameSeparator;
                    length++;
                }
                else if (ch != '.' && (ch != ']' || this.keepBrackets))
                {
                    chars[length] = ch;
                    length++;
                }
            }
            return new string(chars, 0, length);
        }
        /// <summary>
        /// Text may arrive in several pieces per element; they are appended until the next start or
        /// end tag resets the buffer.
        /// </summary>
        public void AppendText(string text)
        {
            if (this.parseError != null)
            {
                return;
            }
            try
            {
                this.textBuffer.OGI(text);
            }
            catch (System.Exception ex)
            {
                this.parseError = ex;
            }
        }
        /// <summary>
        /// Updates every path buffer for the new element, then decides whether it opens a record, a
        /// skip record or a nested record, and maps its attributes, all before any of its text
        /// arrives.
        /// </summary>
        public void StartElement(string namespaceUri, string localName, string qualifiedName, bool isNull)
        {
            if (this.parseError != null)
            {
                return;
            }
            this.isNullValue = isNull;
            // The level is increased below, so the arrays must have room for level + 1 before that
            // happens.
            if (this.level == this.pathLengths.Length - 1)
            {
                this.GrowStacks();
            }
            if (this.useNamespacePrefix)
            {
                int colon = qualifiedName.IndexOf(':');
                if (colon > 0)
                {
                    this.currentPrefix = StringUtil2.d(qualifiedName, 0, colon);
                }
                else
                {
                    this.currentPrefix = "";
                }
            }
            // The local name is used without any prefix; the prefix, when wanted, is kept apart in
            // currentPrefix.
            int nameColon = localName.IndexOf(':');
            if (nameColon > 0)
            {
                localName = StringUtil2.d(localName, nameColon + 1);
            }
            try
            {
                // The parent's path is recorded before this element's name is appended, marking it
                // as having children.
                if (this.trackParents && this.includeUnmapped)
                {
                    string parent = this.pathBuilder.Intern(this.useNodePath ? this.pathBuffer : this.nodePathBuffer);
                    if (!this.parentPaths.Contains(parent))
                    {
                        this.parentPaths.S(parent, "");
                    }
                }
                string wildcardPath = "";
                if (this.hasWildcardPaths)
                {
                    wildcardPath = this.pathBuilder.Intern(this.useNodePath ? this.pathBuffer : this.nodePathBuffer) + "/*";
                }
                this.level++;
                this.attributeCount = this.parser.H();
                // Saved before appending, so EndElement can return each buffer to the parent's
                // path for this level.
                this.nodeLengths[this.level] = this.nodePathBuffer.W();
                this.nodePathBuffer.OGI("/").OGI(localName);
                if (this.useNodePath)
                {
                    this.pathLengths[this.level] = this.pathBuffer.W();
                    this.pathBuffer.OGI("/").OGI(localName);
                }
                if (this.hasWildcardPaths)
                {
                    this.repeatLengths[this.level] = this.repeatPathBuffer.W();
                    this.repeatPathBuffer.OGI("/").OGI(localName);
                }
                if (this.inNestedRecord)
                {
                    this.recordPathStack.Add(this.nestedPathBuffer.W());
                    this.nestedPathBuffer.OGI("/").OGI((this.useNamespacePrefix && !StringUtil.Nm(this.currentPrefix)) ? (this.currentPrefix + ":") : "").OGI(localName);
                }
                if (this.hasAggregatePaths)
                {
                    this.currentAggregatePath = this.pathBuilder.Intern(this.useNodePath ? this.pathBuffer : this.nodePathBuffer);
                }
                // Sibling counting is only needed for indexed paths or for paths inside a nested
                // record.
                if (this.useNodePath || this.inNestedRecord)
                {
                    this.CountElement(localName);
                }
                string nodePath = this.pathBuilder.Intern(this.nodePathBuffer);
                // A record is only opened when none is open, so elements inside a record that also
                // match a root path do not start another record.
                if (!this.inRootRecord)
                {
                    if (this.hasWildcardPaths && this.wildcardPaths.Contains(wildcardPath))
                    {
                        this.repeatPath = wildcardPath;
                        this.repeatPathBuffer.C(0);
                        this.repeatLengths = new int[this.pathLengths.Length];
                        for (int i = 0; i <= this.level; i++)
                        {
                            this.repeatLengths[i] = this.pathLengths[i];
                        }
                        this.repeatPathBuffer.OGI(wildcardPath);
                        this.rootPath = nodePath;
                        this.elementIndex = 0;
                        this.inRootRecord = true;
                        this.recordElementName = localName;
                    }
                    else if (this.rootPaths.Contains(nodePath) || (this.useNodePath && this.rootPaths.Contains(this.pathBuilder.Intern(this.pathBuffer))))
                    {
                        this.inRootRecord = true;
                        this.recordElementName = localName;
                        this.rootPath = nodePath;
                        this.pathBuffer.C(0);
                        this.pathBuffer.OGI(nodePath);
                        for (int i = 0; i <= this.level; i++)
                        {
                            this.pathLengths[i] = this.nodeLengths[i];
                        }
                        this.elementIndex = 0;
                    }
                }
                // A skip record can open inside a record; until it closes, AddValue writes into
                // currentSkipItem.
                if (this.hasSkipPaths && this.skipPaths.Contains(nodePath))
                {
                    this.inSkipRecord = true;
                    this.skipPath = nodePath;
                    this.elementIndex = 0;
                }
                // Only one nested record is open at a time, and only inside a record; its path
                // restarts with this element so its XPath is relative to the record element.
                if (this.hasRecordPaths && !this.inNestedRecord && this.inRootRecord && (this.recordPaths.ContainsKey(nodePath) || this.recordPaths.ContainsKey(this.pathBuilder.Intern(this.repeatPathBuffer))))
                {
                    this.inNestedRecord = true;
                    this.nestedPathBuffer.C(0);
                    this.recordPathStack.Clear();
                    this.recordPathStack.Add(this.nestedPathBuffer.W());
                    this.nestedPathBuffer.OGI("/").OGI((this.useNamespacePrefix && !StringUtil.Nm(this.currentPrefix)) ? (this.currentPrefix + ":") : "").OGI(localName);
                    // Without indexed paths CountElement did not run above, but the nested path
                    // still needs sibling indexes.
                    if (!this.useNodePath)
                    {
                        this.CountElement(localName);
                    }
                    // In XML mode a single writer is reused for each nested record and cleared
                    // before it starts.
                    if (this.outputMode == RecordReader.XmlMode)
                    {
                        if (this.nestedWriter == null)
                        {
                            this.nestedWriter = new XPathWriter();
                        }
                        else
                        {
                            this.nestedWriter.Clear();
                        }
                        this.nestedWriter.SetEmitDeclaration(false);
                    }
                }
                // Reset for every element so a filter only applies to the element whose attribute
                // produced it.
                this.attributeFilter = "";
                // Each attribute is mapped by the first matching rule: a mapped column, a
                // skip-record column, an aggregate, or else an unmapped column inside a record.
                for (int j = 0; j < this.attributeCount; j++)
                {
                    string column = null;
                    string mappedKey = (this.useNodePath ? this.pathBuilder.Intern(this.pathBuffer) : nodePath) + "@" + this.parser.GetHeaderName(j);
                    string nodeKey = nodePath + "@" + this.parser.GetHeaderName(j);
                    string aggregateKey = this.hasAggregatePaths ? (this.currentAggregatePath + "@" + this.parser.GetHeaderName(j)) : "";
                    if (this.hasColumnPaths && this.columnPaths.ContainsKey(mappedKey))
                    {
                        // Outside a record a mapped attribute has no item to go to, so it is kept
                        // in multiValues and later copied into every record.
                        if (!this.inRootRecord)
                        {
                            column = (string)this.columnPaths.B(mappedKey);
                            if (!this.multiValues.ContainsKey(column))
                            {
                                this.multiValues.N(column, new ItemList<string>());
                            }
                            this.multiValues.N(column).Add(this.parser.GetHeaderOwner(j));
                            column = null;
                        }
                        else
                        {
                            column = mappedKey;
                        }

                    }
                    else if (this.hasColumnPaths && this.inSkipRecord && this.columnPaths.ContainsKey(nodePath))
                    {
                        column = nodeKey;
                    }
                    else if (this.hasAggregatePaths && (this.aggregatePaths.ContainsKey(aggregateKey) || (this.aggregatePaths.ContainsKey(nodeKey) && !this.excludedAggregates.ContainsKey(nodeKey))))
                    {
                        column = aggregateKey;
                        // When the aggregate mapping gives no column name (as judged by
                        // StringUtil.Nm), the plain node path is used as the key.
                        if (StringUtil.Nm((string)this.aggregatePaths.B(aggregateKey)))
                        {
                            column = nodeKey;
                        }
                        if (this.inSkipRecord)
                        {
                            if (this.skipTextValues.ContainsKey(column))
                            {
                                this.skipTextValues.N(column).OGI(this.separator).OGI(this.parser.GetHeaderOwner(j));
                            }
                            else
                            {
                                this.skipTextValues.N(column, new SqlStringBuilder(this.parser.GetHeaderOwner(j)));
                            }
                        }
                        else if (this.inRootRecord)
                        {
                            if (this.rootTextValues.ContainsKey(column))
                            {
                                this.rootTextValues.N(column).OGI(this.separator).OGI(this.parser.GetHeaderOwner(j));
                            }
                            else
                            {
                                this.rootTextValues.N(column, new SqlStringBuilder(this.parser.GetHeaderOwner(j)));
                            }
                        }
                        else if (this.textValues.ContainsKey(column))
                        {
                            this.textValues.N(column).OGI(this.separator).OGI(this.parser.GetHeaderOwner(j));
                        }
                        else
                        {
                            this.textValues.N(column, new SqlStringBuilder(this.parser.GetHeaderOwner(j)));
                        }
                        column = null;
                    }
                    else if (this.includeUnmapped || this.inNestedRecord)
                    {
                        if (this.inRootRecord)
                        {
                            // The column name is the element's column name plus "@" and the
                            // attribute name; for root "/" and element /a/b with attribute id this
                            // gives "a_b@id".
                            string attributeColumn = this.BuildColumnName("/") + "@" + this.parser.GetHeaderName(j);
                            if (this.useNamespacePrefix && !StringUtil.Nm(this.currentPrefix))
                            {
                                attributeColumn = this.currentPrefix + ":" + attributeColumn;
                            }
                            column = attributeColumn;
                        }
                    }
                    if (column != null)
                    {
                        // Inside a nested record the attribute becomes an XPath written to the
                        // nested writer in XML mode; in JSON mode it is not kept at all.
                        if (this.inNestedRecord)
                        {
                            if (this.outputMode == RecordReader.XmlMode)
                            {
                                string xpath = this.nestedPathBuffer.ToString() + "@";
                                if (this.useNamespacePrefix && !StringUtil.Nm(this.parser.H(j)))
                                {
                                    xpath = xpath + this.parser.H(j) + ":" + this.parser.GetHeaderName(j);
                                }
                                else
                                {
                                    xpath += this.parser.GetHeaderName(j);
                                }
                                this.AddNestedValue(xpath, this.parser.GetHeaderOwner(j));
                            }
                        }
                        else
                        {
                            this.AddValue(column, this.parser.GetHeaderOwner(j));
                        }
                    }
                    // Builds a filter from this attribute; if a column key is the element's path
                    // plus that filter, the filter is kept so EndElement maps the element's text
                    // to that column, as for a link element with rel="self".
                    if (this.hasAttributeFilters)
                    {
                        string filter = "[@" + this.parser.GetHeaderName(j) + "=" + this.parser.GetHeaderOwner(j) + "]";
                        mappedKey = (this.useNodePath ? this.pathBuilder.Intern(this.pathBuffer) : nodePath) + filter;
                        nodeKey = nodePath + filter;
                        if (this.columnPaths.ContainsKey(mappedKey) || this.columnPaths.ContainsKey(nodeKey))
                        {
                            this.attributeFilter = filter;
                        }
                    }
                }
                if (this.constraintVisitor != null)
                {
                    this.constraintVisitor.VisitConstraint(this.pathBuffer);
                }
            }
            catch (System.Exception ex)
            {
                this.parseError = ex;
            }
            // Cleared after the start tag so the element's text starts empty, even when an error
            // was stored above.
            this.textBuffer.C(0);
        }
        /// <summary>
        /// Maps the closing element's text to a column, closes records and skip records whose
        /// element this is, then returns every path buffer to the parent's path.
        /// </summary>
        public void EndElement(string namespaceUri, string localName, string qualifiedName, bool isNull)
        {
            if (this.parseError != null)
            {
                return;
            }
            if (this.constraintVisitor != null)
            {
                this.constraintVisitor.VisitConstraintNamed(this.pathBuffer, this.textBuffer.ToString());
            }
            // Mirrors the condition under which StartElement called CountElement.
            if (this.useNodePath || this.inNestedRecord)
            {
                this.depth--;
            }
            if (localName.IndexOf(':') > 0)
            {
                localName = StringUtil2.d(localName, localName.IndexOf(':') + 1);
            }
            string nodePath = this.pathBuilder.Intern(this.nodePathBuffer);
            string path = this.useNodePath ? this.pathBuilder.Intern(this.pathBuffer) : nodePath;
            string order = "";
            try
            {
                string key = null;
                // The rules are tried in order: mapped column on the path, element path,
                // aggregate, skip-record column, wildcard column, attribute filter, then unmapped;
                // the first match decides the key.
                if (this.hasColumnPaths && this.columnPaths.ContainsKey(path))
                {
                    // Inside a record the key is the path itself; BuildColumnIndexes later turns
                    // it into the mapped column name. Outside a record the value goes to
                    // multiValues and no key is returned.
                    key = this.ResolveMappedKey(this.columnPaths, path);
                    // With keepRepeatOrder, the mapped column name is also stored under
                    // "xml:repeatElementOrder" after each value, giving a list of columns in
                    // document order.
                    if (this.keepRepeatOrder)
                    {
                        order = (string)this.columnPaths.B(path);
                    }
                }
                else if (this.hasElementPaths && this.elementPaths.ContainsKey(nodePath))
                {
                    key = this.ResolveMappedKey(this.elementPaths, nodePath);
                    if (this.keepRepeatOrder)
                    {
                        order = (string)this.elementPaths.B(nodePath);
                    }
                }
                else if (this.hasAggregatePaths && (this.aggregatePaths.ContainsKey(this.currentAggregatePath) || (this.aggregatePaths.ContainsKey(nodePath) && !this.excludedAggregates.ContainsKey(nodePath))))
                {
                    key = this.currentAggregatePath;
                    if (StringUtil.Nm((string)this.aggregatePaths.B(this.currentAggregatePath)))
                    {
                        key = nodePath;
                    }
                    if (this.inSkipRecord)
                    {
                        if (this.skipTextValues.ContainsKey(key))
                        {
                            this.skipTextValues.N(key).OGI(this.separator).OGI(this.isNullValue ? "[null]" : this.textBuffer.ToString());
                        }
                        else
                        {
                            this.skipTextValues.N(key, new SqlStringBuilder(this.isNullValue ? "[null]" : this.textBuffer.ToString()));
                        }
                    }
                    else if (this.inRootRecord)
                    {
                        if (this.rootTextValues.ContainsKey(key))
                        {
                            this.rootTextValues.N(key).OGI(this.separator).OGI(this.isNullValue ? "[null]" : this.textBuffer.ToString());
                        }
                        else
                        {
                            this.rootTextValues.N(key, new SqlStringBuilder(this.isNullValue ? "[null]" : this.textBuffer.ToString()));
                        }
                    }
                    else if (this.textValues.ContainsKey(key))
                    {
                        this.textValues.N(key).OGI(this.separator).OGI(this.isNullValue ? "[null]" : this.textBuffer.ToString());
                    }
                    else
                    {
                        this.textValues.N(key, new SqlStringBuilder(this.isNullValue ? "[null]" : this.textBuffer.ToString()));
                    }

                    // Aggregate text is held in the scope maps, not written as a slot value now.
                    key = null;
                }
                else if (this.hasColumnPaths && this.inSkipRecord && this.columnPaths.ContainsKey(nodePath))
                {
                    key = nodePath;
                    if (this.keepRepeatOrder)
                    {
                        order = (string)this.columnPaths.B(nodePath);
                    }

                }
                else if (this.hasColumnPaths && this.inRootRecord && !StringUtil.Nm(this.repeatPath) && this.columnPaths.ContainsKey(this.pathBuilder.Intern(this.repeatPathBuffer)))
                {
                    key = this.pathBuilder.Intern(this.repeatPathBuffer);
                    if (this.keepRepeatOrder)
                    {
                        order = (string)this.columnPaths.B(this.pathBuilder.Intern(this.repeatPathBuffer));
                    }

                }
                else if (this.hasAttributeFilters && (this.columnPaths.ContainsKey(path + this.attributeFilter) || this.columnPaths.ContainsKey(nodePath + this.attributeFilter)))
                {
                    if (this.columnPaths.ContainsKey(path + this.attributeFilter))
                    {
                        key = this.ResolveMappedKey(this.columnPaths, path + this.attributeFilter);
                        if (this.keepRepeatOrder)
                        {
                            order = (string)this.columnPaths.B(path + this.attributeFilter);
                        }
                    }
                    else
                    {
                        key = this.ResolveMappedKey(this.columnPaths, nodePath + this.attributeFilter);
                        if (this.keepRepeatOrder)
                        {
                            order = (string)this.columnPaths.B(nodePath + this.attributeFilter);
                        }
                    }
                }
                else if (this.includeUnmapped && this.inRootRecord)
                {
                    // With trackParents, elements that had children produce no unmapped column of
                    // their own.
                    if (!this.trackParents || !this.parentPaths.ContainsKey(path))
                    {
                        string column = this.BuildColumnName("/");
                        // A leaf with text drops the "_n" suffix its sibling index added, so
                        // <title>a</title><title>b</title> both map to "title" and SetItemValue
                        // turns the slot into a list; the suffix always uses '_' and elementIndex
                        // from the latest start tag.
                        if (this.textBuffer.W() > 0)
                        {
                            string suffix = "_" + StringUtil.NO(this.elementIndex);
                            if (this.elementIndex > 0 && column.EndsWith(suffix))
                            {
                                column = StringUtil2.d(column, 0, column.Length - suffix.Length);
                            }
                        }
                        if (this.useNamespacePrefix && !StringUtil.Nm(this.currentPrefix))
                        {
                            column = this.currentPrefix + ":" + column;
                        }
                        key = column;
                        if (this.keepRepeatOrder)
                        {
                            order = column;
                        }
                    }
                }
                // Every element closing inside a nested record goes to AddNestedValue, even when
                // no key was found, and that call closes the nested record on its own element.
                if (this.inNestedRecord)
                {
                    this.AddNestedValue(this.nestedPathBuffer.ToString(), this.isNullValue ? null : this.textBuffer.ToString());
                }
                else if (key != null)
                {
                    this.AddValue(key, this.isNullValue ? null : this.textBuffer.ToString());
                    if (this.keepRepeatOrder)
                    {
                        this.AddValue("xml:repeatElementOrder", order);
                    }
                }
                // Record close: inRootRecord is cleared only after the aggregate values are added,
                // so AddValue still writes them into the record.
                if (this.inRootRecord && nodePath.Equals(this.rootPath))
                {
                    KeyEnumerator en = this.rootTextValues.v();
                    while (en.OUI())
                    {
                        string name = (string)en.OUL();
                        this.AddValue(name, this.rootTextValues.N(name).ToString());
                    }
                    this.rootTextValues.Clear();
                    this.inRootRecord = false;
                    // When skip items were collected, the record yields one output record per skip
                    // item, each holding a copy of the record's values with the skip item's values
                    // merged in.
                    if (this.pendingItems.W() > 0)
                    {
                        this.currentItem.S(this.indexMap.W());
                        if (this.includeRepeatName)
                        {
                            this.AddValue(this.repeatNameKey, this.recordElementName);
                        }
                        // A slot empty in the record takes the skip item's value; when both have
                        // values the slot becomes a list with the record's value first, so author
                        // "A" in the record and "B" in the skip item give ["A", "B"].
                        for (int i = 0; i < this.pendingItems.W(); i++)
                        {
                            ObjectList merged = new ObjectList();
                            ObjectList pending = (ObjectList)this.pendingItems.W(i);
                            merged.K(this.currentItem);
                            int pendingCount = pending.W();
                            if (pendingCount > this.currentItem.W())
                            {
                                merged.S(pendingCount);
                            }
                            for (int j = 0; j < pendingCount; j++)
                            {
                                if (merged.W(j) == null)
                                {
                                    merged.g(pending.W(j), j);
                                }
                                else
                                {
                                    if (pending.W(j) != null)
                                    {
                                        object existing = merged.W(j);
                                        if (existing is ObjectList)
                                        {
                                            // The record's list is copied, so the merged rows do not share it.
                                            existing = ((ObjectList)existing).Clone();
                                            merged.g(existing, j);
                                            if (pending.W(j) is ObjectList)
                                            {
                                                ((ObjectList)existing).K((ObjectList)pending.W(j));
                                            }
                                            else
                                            {
                                                ((ObjectList)existing).Add((string)pending.W(j));
                                            }
                                        }
                                        else
                                        {
                                            ObjectList combined = new ObjectList();
                                            combined.Add((string)existing);
                                            if (pending.W(j) is ObjectList)
                                            {
                                                combined.K((ObjectList)pending.W(j));
                                            }
                                            else
                                            {
                                                combined.Add((string)pending.W(j));
                                            }
                                            merged.g(combined, j);
                                        }
                                    }
                                }
                            }
                            this.items.Add(merged);
                        }
                        this.pendingItems = new ObjectList();
                    }
                    else if (this.includeEmptyRepeats || !this.hasSkipPaths)
                    {
                        if (StringUtil.Nm(this.repeatPath) || !(this.rootPath + "/*").Equals(this.repeatPath))
                        {
                            this.currentItem.S(this.indexMap.W());
                            if (this.includeRepeatName)
                            {
                                this.AddValue(this.repeatNameKey, this.recordElementName);
                            }
                            this.items.Add(this.currentItem);
                        }
                    }
                    // For example with maxItems 2, the third record to close leaves three held, so
                    // the first two are emitted and the third is kept back.
                    if (this.maxItems > 0 && this.items.W() > this.maxItems)
                    {
                        this.FlushItems(true);
                    }
                    // A new list is needed rather than clearing, because the old list may now be
                    // held in items.
                    this.currentItem = new ObjectList();
                    this.nullIndexes.Clear();
                    this.pendingNull = false;
                    if (!StringUtil.Nm(this.repeatPath))
                    {
                        this.rootPath = StringUtil2.d(this.repeatPath, 0, this.repeatPath.Length - 2);
                    }
                }
                else if (this.inSkipRecord && nodePath.Equals(this.skipPath))
                {
                    KeyEnumerator skipKeys = this.skipTextValues.v();
                    while (skipKeys.OUI())
                    {
                        string skipKey = (string)skipKeys.OUL();
                        this.AddValue(skipKey, this.skipTextValues.N(skipKey).ToString());
                    }
                    this.skipTextValues.Clear();
                    this.inSkipRecord = false;
                    this.skipPath = "";
                    this.pendingItems.Add(this.currentSkipItem);
                    this.currentSkipItem = new ObjectList();
                    this.nullIndexes.Clear();
                    this.pendingNull = false;
                }
            }
            catch (System.Exception ex)
            {
                this.parseError = ex;
            }
            // Runs even after an error above; the last segment of the plain path must equal the
            // closing local name, otherwise an error is stored and raised by the next
            // ThrowIfFailed.
            if (!this.pathBuilder.Intern(this.nodePathBuffer, this.nodeLengths[this.level] + 1).Equals(localName))
            {
                this.parseError = new ConnectorException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + this.pathBuilder.Intern(this.nodePathBuffer, this.nodeLengths[this.level] + 1));
            }
            // Returns each buffer to the parent's path using the lengths StartElement saved for
            // this level.
            this.nodePathBuffer.C(this.nodeLengths[this.level]);
            if (this.useNodePath)
            {
                this.pathBuffer.C(this.pathLengths[this.level]);
            }
            if (this.hasWildcardPaths)
            {
                this.repeatPathBuffer.C(this.repeatLengths[this.level]);
            }
            this.level--;
            if (this.inNestedRecord)
            {
                // Pops the nested path length pushed for this element, if any remain.
                int last = this.recordPathStack.y() - 1;
                if (last >= 0)
                {
                    this.nestedPathBuffer.C(this.recordPathStack.C(last));
                    this.recordPathStack.H(last);
                }
            }
            // The aggregate path follows the parent again, as attributes and the parent's end tag
            // expect.
            if (this.hasAggregatePaths)
            {
                this.currentAggregatePath = this.pathBuilder.Intern(this.useNodePath ? this.pathBuffer : this.nodePathBuffer);
            }
            this.currentPrefix = "";
            this.isNullValue = false;
            this.textBuffer.C(0);
        }
        /// <summary>
        /// Attribute text is added to the current element's text.
        /// </summary>
        public void AddAttributeText(string name, string text)
        {
            if (this.parseError != null)
            {
                return;
            }
            this.textBuffer.OGI(text);
        }
        /// <summary>
        /// These events are ignored, so comments, entity references, doctype, notations and
        /// whitespace events add nothing to any value.
        /// </summary>
        public void OnComment(string text)
        {
        }
        public void OnEntityReference(int type, string name)
        {
        }
        public void OnDoctype(string name, string[] values)
        {
        }
        public void OnEvdeFen(string text)
        {
        }
        public void OnWhitespace(string text)
        {
        }
        public void OnSignificantWhitespace(string text)
        {
        }
        public void OnNotation(string name, string value)
        {
        }
        public void OnEndOfInput(string text)
        {
        }
        /// <summary>
        /// Inside a record returns the path to be used as the slot key; outside one the current
        /// text, or null, is added to multiValues under the mapped column name and null is
        /// returned, so no slot is written.
        /// </summary>
        private string ResolveMappedKey(ArgumentList map, string path)
        {
            if (!this.inRootRecord)
            {
                string column = (string)map.B(path);
                if (!this.multiValues.ContainsKey(column))
                {
                    this.multiValues.N(column, new ItemList<string>());
                }
                this.multiValues.N(column).Add(this.isNullValue ? null : this.textBuffer.ToString());
                return null;
            }
            return path;
        }
        /// <summary>
        /// Routes a value to the skip item while a skip record is open, otherwise to the current
        /// record.
        /// </summary>
        protected internal virtual void AddValue(string name, string value)
        {
            if (this.inSkipRecord)
            {
                this.SetItemValue(this.currentSkipItem, name, value);
                return;
            }
            this.SetItemValue(this.currentItem, name, value);
        }
        /// <summary>
        /// The first value for a name fills its slot; a later value turns the slot into a list or
        /// extends it, unless ignoreDuplicates keeps the first. A null keeps its place: a null
        /// title followed by "x" gives [null, "x"] instead of "x" replacing the null.
        /// </summary>
        private void SetItemValue(ObjectList item, string name, string value)
        {
            object found = this.indexMap.B(name);
            int index;
            if (found == null)
            {
                index = this.indexMap.W();
                this.indexMap.S(name, index);
            }
            else
            {
                index = (int)found;
            }
            // Slots are indexed by indexMap, so an item read before later names appeared must be
            // extended to reach the new index.
            if (index >= item.W())
            {
                item.S(index + 1);
            }
            object existing = item.W(index);
            if (existing == null)
            {
                // A slot holding null is only treated as a repeat when that index is in
                // nullIndexes; otherwise the null is simply replaced.
                int nullPosition = this.pendingNull ? this.nullIndexes.IndexOf(index) : -1;
                if (nullPosition >= 0)
                {
                    ObjectList list = new ObjectList();
                    list.Add(null);
                    list.Add(value);
                    item.g(list, index);
                    this.nullIndexes.H(nullPosition);
                    if (this.nullIndexes.y() == 0)
                    {
                        this.pendingNull = false;
                        return;
                    }
                }
                else
                {
                    item.g(value, index);
                    if (value == null)
                    {
                        this.nullIndexes.Add(index);
                        this.pendingNull = true;
                        return;
                    }
                }
            }
            else
            {
                if (existing is ObjectList)
                {
                    ((ObjectList)existing).Add(value);
                    return;
                }
                if (this.ignoreDuplicates)
                {
                    return;
                }
                ObjectList values = new ObjectList();
                values.Add((string)existing);
                values.Add(value);
                item.g(values, index);
            }
        }

        /// <summary>
        /// Writes one value of a nested record to the writer in XML mode and, on the nested
        /// record's own end tag, stores the finished XML as one column value and leaves nested
        /// mode.
        /// </summary>
        private void AddNestedValue(string xpath, string value)
        {
            int bracket = xpath.IndexOf('[', 1);
            int slash = xpath.IndexOf('/', 1);
            int at = xpath.IndexOf('@', 1);
            // Only a bracket before the first inner slash, that is an index on the nested record
            // element itself, is removed; for "/entry[1]/title" bracket is 6 and slash is 9, so
            // the text before 6 and from 9 are joined.
            if (bracket > 0)
            {
                if (slash < 0 || bracket < slash)
                {
                    // An attribute path on the record element itself, with no inner slash, keeps
                    // the part from '@' after the element name.
                    if (at > 0 && slash < 0)
                    {
                        xpath = StringUtil2.d(xpath, 0, bracket) + StringUtil2.d(xpath, at);
                    }
                    else
                    {
                        xpath = StringUtil2.d(xpath, 0, bracket) + ((slash > 0) ? StringUtil2.d(xpath, slash) : "");
                    }
                }
            }
            if (this.outputMode == RecordReader.XmlMode)
            {
                this.nestedWriter.AddXPath(xpath, value);
            }
            string nodePath = this.pathBuilder.Intern(this.nodePathBuffer);
            string wildcardNodePath = this.pathBuilder.Intern(this.repeatPathBuffer);
            // The record element's own text closes the nested record, while its attributes (at is
            // not negative) do not; in JSON mode it closes without storing a value.
            if (this.inRootRecord && (this.recordPaths.ContainsKey(nodePath) || this.recordPaths.ContainsKey(wildcardNodePath)) && at < 0)
            {
                if (this.outputMode == RecordReader.XmlMode)
                {
                    if (this.recordPaths.ContainsKey(nodePath))
                    {
                        this.AddValue((string)this.recordPaths.B(nodePath), this.nestedWriter.ToString());
                    }
                    else
                    {
                        this.AddValue((string)this.recordPaths.B(wildcardNodePath), this.nestedWriter.ToString());
                    }
                    this.nestedWriter.Clear();
                }
                this.inNestedRecord = false;
            }

        }
        /// <summary>
        /// Doubles all three length arrays together, copying the levels in use, so they stay the
        /// same size.
        /// </summary>
        private void GrowStacks()
        {
            int size = this.pathLengths.Length * 2;
            int[] newPathLengths = new int[size];
            int[] newNodeLengths = new int[size];
            int[] newRepeatLengths = new int[size];
            for (int i = 0; i <= this.level; i++)
            {
                newPathLengths[i] = this.pathLengths[i];
                newNodeLengths[i] = this.nodeLengths[i];
                newRepeatLengths[i] = this.repeatLengths[i];
            }
            this.pathLengths = newPathLengths;
            this.nodeLengths = newNodeLengths;
            this.repeatLengths = newRepeatLengths;
        }
        /// <summary>
        /// Passes a value to the parser's ResolveValue, so it needs a configured parser.
        /// </summary>
        protected internal string DecodeValue(string value)
        {
            return this.parser.ResolveValue(value);
        }
        /// <summary>
        /// The ICharBufferWriter methods feed streamed characters through ParseBuffer, so the same
        /// error checks apply to each chunk.
        /// </summary>
        public void WriteCharsAll(char[] buffer)
        {
            this.ParseBuffer(buffer, 0, buffer.Length);
        }
        public void WriteCharRange(char[] buffer, int offset, int count)
        {
            this.ParseBuffer(buffer, offset, count);
        }
        public void Flush()
        {
        }
        /// <summary>
        /// Closing the writer finishes the parse, emitting the remaining records.
        /// </summary>
        public void Close()
        {
            this.FinishParse();
        }


        /// <summary>
        /// Compared with the lower-cased mode string in SetOutputMode.
        /// </summary>
        public static string FormatXml = "xml";
        public static string FormatJson = "json";
        /// <summary>
        /// Values for outputMode; only XmlMode writes nested records through nestedWriter.
        /// </summary>
        private static int XmlMode = 0;
        private static int JsonMode = 1;
    }
}
