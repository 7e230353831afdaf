/*
 * Turns streamed XML text into flat rows and pushes each row to a context as an item. Begin
 * configures a fresh parser and the repeat paths that mark where a row starts; Write feeds text;
 * the parser calls back into the element handlers (wO on open, wd on close, Oh and Az for text).
 * Those handlers keep running path strings and length stacks, and file each value under a column
 * index shared by all rows. They may also divert a value into global values, aggregates or
 * captured XML fragments. End closes any open row and calls FlushRows, which builds column names
 * and emits items, in batches when a sink and batch size are set.
 */
using System;

namespace OAuthClient {
	internal partial class IContentSink : IParserHost, ITextWriter {
		/// <summary>
		/// Declared content type; when set, every Write rejects input unless it contains "xml".
		/// </summary>
		private string contentType;
		private HeaderCollection columnMap;
		private HeaderCollection extraColumnMap;
		private HeaderCollection aggregateColumnMap;
		/// <summary>
		/// Paths whose whole subtree is captured as one XML value; stored as given, not normalized,
		/// so keys must match the plain path string.
		/// </summary>
		private HeaderCollection xmlColumnMap;
		private bool vectorMode;
		private string columnPrefix;
		private bool trackRepeatOrder;
		private bool includeRepeatElementName;
		private bool keepIndexBrackets;
		private bool skipContainerElements;
		/// <summary>
		/// When true, AddValue keeps the first value of an occupied cell instead of turning it into
		/// a list.
		/// </summary>
		private bool firstValueOnly;
		protected internal bool elementIsNull;
		/// <summary>
		/// Plain path of the element that opened the current row; wd ends the row when the same
		/// path closes.
		/// </summary>
		protected internal string repeatPath;
		protected internal string nestedRepeatPath;
		protected internal string wildcardRepeatPath;
		/// <summary>
		/// True between the open and close of a row element; mapped values seen while this is false
		/// go to globalValues instead of a row.
		/// </summary>
		protected internal bool insideRow;
		protected internal bool insideNestedRow;
		/// <summary>
		/// True while a mapped element's subtree is serialized through xmlWriter instead of being
		/// split into columns.
		/// </summary>
		private bool capturingXml;
		private XmlItemWriter xmlWriter;
		/// <summary>
		/// Element depth counted only while sibling indexes are tracked; it selects the entry of
		/// siblingCounts for the current parent.
		/// </summary>
		protected internal int depth;
		protected internal int attributeCount;
		protected internal int siblingIndex;
		protected internal bool keepNamespacePrefix;
		/// <summary>
		/// These has* flags are computed once in Begin, so the matching setters and
		/// AddNestedRepeatPath must be called before Begin to take effect.
		/// </summary>
		private bool hasNestedRepeats;
		private bool hasWildcardRepeats;
		private bool hasColumnMap;
		private bool hasExtraColumnMap;
		private bool hasXmlColumnMap;
		private bool hasAggregateColumnMap;
		/// <summary>
		/// Set by NormalizePaths when a mapped key's last step holds "[@", enabling the
		/// per-attribute filter matching in wO and wd.
		/// </summary>
		private bool hasAttributeFilters;
		private bool globalValuesApplied;
		/// <summary>
		/// Row already given global values in a previous flush and carried into the next batch;
		/// ApplyGlobalValues skips it so its values are not added twice.
		/// </summary>
		private object globalsAppliedRow;
		private IJoinSink joinSink;
		protected internal MelmeTro.MIRORELContext context;
		internal StreamClient parser;
		protected internal IContextSink contextSink;
		/// <summary>
		/// Exception caught inside a parser callback; callbacks stop working once it is set, and
		/// CheckError rethrows it on the next Write or End.
		/// </summary>
		protected internal System.Exception parseError;
		internal ItemList<MelmeTro.MIRORELItem> batchItems;
		/// <summary>
		/// True while pendingNullIndexes holds cells whose first value was null; it lets AddValue
		/// skip the list search in the common case.
		/// </summary>
		internal bool hasPendingNulls;
		private string charset;
		/// <summary>
		/// Values mapped to a column but met outside any row, per column in arrival order;
		/// ApplyGlobalValues adds them to every row at flush time.
		/// </summary>
		protected internal VariableDictionary<string, ItemQueue<string>> globalValues;
		private PathList repeatPaths;
		private PathList nestedRepeatPaths;
		private PathList wildcardRepeatPaths;
		private string valueSeparator;
		private int outputFormat;
		/// <summary>
		/// When true, unmapped elements and attributes inside a row become columns named after
		/// their path relative to the row.
		/// </summary>
		private bool autoColumns;
		private bool trackIndexes;
		private char pathSeparator;
		private string repeatElementNameColumn;
		private bool lowerCaseColumns;
		/// <summary>
		/// Rows held before an early flush; -1 or 0 disables batching and every row waits for End.
		/// </summary>
		private int batchSize;
		private bool includeParentRows;
		private bool preserveWhitespace;
		/// <summary>
		/// Column key to position within each row list; one index shared by all rows, so a column
		/// first seen in a later row only extends later lists.
		/// </summary>
		protected internal HeaderCollection columnIndexes;
		/// <summary>
		/// Finished rows waiting to be flushed; nestedRows holds finished nested rows until their
		/// parent row closes and merges them.
		/// </summary>
		protected internal ItemList2 rows;
		protected internal ItemList2 nestedRows;
		protected internal ItemList2 currentRow;
		protected internal ItemList2 currentNestedRow;
		protected internal TextBuilder2 elementText;
		protected internal StringInterner interner;
		protected internal TextBuilder2 indexedPath;
		/// <summary>
		/// Three running paths: plain element path, the same with sibling indexes such as "[1]",
		/// and a wildcard form; the matching *Lengths arrays hold, per level, the value passed back
		/// to each builder when that element closes.
		/// </summary>
		protected internal TextBuilder2 path;
		protected internal TextBuilder2 wildcardPath;
		protected internal int[] indexedPathLengths;
		protected internal int[] pathLengths;
		protected internal int[] wildcardPathLengths;
		/// <summary>
		/// Depth of the open element within the length stacks; -1 means no element is open.
		/// </summary>
		private int level;
		/// <summary>
		/// Normalized aggregate path to its original key when the original held "[0]"; such paths
		/// only aggregate through the indexed aggregatePath match, not the plain one.
		/// </summary>
		private HeaderCollection zeroIndexPaths;
		protected internal string namespacePrefix;
		private string aggregatePath;
		/// <summary>
		/// Aggregated values joined with valueSeparator, scoped to the whole document, the current
		/// row and the current nested row.
		/// </summary>
		internal VariableDictionary<string, TextBuilder2> globalAggregates;
		internal VariableDictionary<string, TextBuilder2> rowAggregates;
		internal VariableDictionary<string, TextBuilder2> nestedAggregates;
		private string attributeFilter;
		private TextBuilder2 xmlPath;
		protected internal ItemQueue<int> xmlPathLengths;
		/// <summary>
		/// One name-to-count map per depth for the open parents; it yields each child's position
		/// among same-named siblings.
		/// </summary>
		protected internal ItemList<HeaderCollection> siblingCounts;
		private string repeatElementName;
		/// <summary>
		/// Paths of elements that had a child opened beneath them; with skipContainerElements these
		/// produce no column of their own.
		/// </summary>
		private HeaderCollection containerPaths;
		/// <summary>
		/// Output name to column index, built by BuildColumnNames; the first key to produce a name
		/// keeps it.
		/// </summary>
		private HeaderCollection columnNames;
		internal ItemQueue<int> pendingNullIndexes;
		/// <summary>
		/// Sets defaults: XML output, auto columns, index tracking, '_' separator, lower-case
		/// vector columns, no batching, parent rows kept, whitespace preserved, and 64-level path
		/// stacks that grow on demand.
		/// </summary>
		public IContentSink(MelmeTro.MIRORELContext context) {
			if ((object)context == null) {
				throw new MelmeTro.MIRORELException("MIRORELXmlBase", "The context must be specified for MIRORELXmlBase to create items.");
			}
			this.context = context;
			charset = "utf-8";
			globalValues = new VariableDictionary<string, ItemQueue<string>>();
			repeatPaths = new PathList();
			nestedRepeatPaths = new PathList();
			wildcardRepeatPaths = new PathList();
			valueSeparator = ",";
			outputFormat = XmlOutput;
			autoColumns = true;
			trackIndexes = true;
			pathSeparator = '_';
			repeatElementNameColumn = "xml:repeatElementName";
			lowerCaseColumns = true;
			batchSize = -1;
			includeParentRows = true;
			preserveWhitespace = true;
			columnIndexes = new HeaderCollection();
			rows = new ItemList2();
			nestedRows = new ItemList2();
			currentRow = new ItemList2();
			currentNestedRow = new ItemList2();
			elementText = new TextBuilder2();
			interner = new StringInterner();
			indexedPath = new TextBuilder2(1024);
			path = new TextBuilder2(1024);
			wildcardPath = new TextBuilder2(1024);
			indexedPathLengths = new int[64];
			pathLengths = new int[64];
			wildcardPathLengths = new int[64];
			level = -1;
			zeroIndexPaths = new HeaderCollection();
			namespacePrefix = "";
			aggregatePath = "";
			globalAggregates = new VariableDictionary<string, TextBuilder2>();
			rowAggregates = new VariableDictionary<string, TextBuilder2>();
			nestedAggregates = new VariableDictionary<string, TextBuilder2>();
			attributeFilter = "";
			xmlPath = new TextBuilder2(1024);
			xmlPathLengths = new ItemQueue<int>();
			siblingCounts = new ItemList<HeaderCollection>();
			repeatElementName = "";
			containerPaths = new HeaderCollection();
			columnNames = new HeaderCollection();
			pendingNullIndexes = new ItemQueue<int>();
		}
		/// <summary>
		/// Parses a whole document in one call with every unmapped value kept as a column.
		/// </summary>
		public void Parse(string text, string rowPath) {
			Parse(text, null, rowPath, true);
		}
		public void Parse(string text, HeaderCollection columns, string rowPath, bool unmappedColumns) {
			ItemList<string> rowPaths;
			rowPaths = new ItemList<string>();
			rowPaths.Add(rowPath);
			Parse(text, columns, rowPaths, unmappedColumns);
		}
		/// <summary>
		/// The three steps must run in this order: Begin creates the parser and row state, Write
		/// drives the callbacks, End emits the rows.
		/// </summary>
		public void Parse(string text, HeaderCollection columns, ItemList<string> rowPaths, bool unmappedColumns) {
			Begin(columns, rowPaths, unmappedColumns);
			Write(text);
			End();
		}
		/// <summary>
		/// An empty row path adds nothing to the list, which Begin treats as the whole document
		/// being one row.
		/// </summary>
		public void Begin(HeaderCollection columns, string rowPath, bool unmappedColumns) {
			ItemList<string> rowPaths;
			rowPaths = new ItemList<string>();
			if (rowPath.Length>0) {
				rowPaths.Add(rowPath);
			}
			Begin(columns, rowPaths, unmappedColumns);
		}
		/// <summary>
		/// Prepares one parse run; the parser options are fixed here, with charset and whitespace
		/// taken from the current field values.
		/// </summary>
		public void Begin(HeaderCollection columns, ItemList<string> rowPaths, bool unmappedColumns) {
			parser = new StreamClient(this);
			parser.SetBlocking(false);
			parser.SetCompression(false);
			parser.Resolve("CacheContent=False");
			parser.Resolve("Charset="+charset);
			parser.Resolve("StringProcessingOptions=1");
			parser.Resolve("DisableEvalEntityEvent=True");
			parser.Resolve("PreserveWhitespace="+preserveWhitespace);
			autoColumns = unmappedColumns;
			columnMap = NormalizePaths(columns, null, true);
			// With no row path, or "/" first, the document root counts as one row that is open
			// from the start, and no end tag ever closes it, so End emits it.
			if (rowPaths.yC() == 0 || rowPaths.bf(0).Equals("/")) {
				repeatPaths.Add("/");
				repeatPath = "/";
				insideRow = true;
			} else {
				ItemEnumerator<string> paths;
				paths = rowPaths.a();
				try {
					while (paths.MoveNext()) {
						string rowPath;
						rowPath = paths.Current;
						if (rowPath.EndsWith("/*")) {
							wildcardRepeatPaths.Add(rowPath);
						} else {
							repeatPaths.Add(NormalizePath(rowPath));
						}
					}
				} finally {
					if (paths != null) {
						paths.Dispose();
					}
				}
			}
			// Previous rows are cleared, but columnIndexes, globalValues and the repeat path lists
			// are not reset here.
			rows.Clear();
			nestedRows.Clear();
			batchItems = null;
			globalValuesApplied = false;
			hasNestedRepeats = nestedRepeatPaths.q()>0;
			hasWildcardRepeats = wildcardRepeatPaths.q()>0;
			hasColumnMap = columnMap != null && columnMap.c()>0;
			hasExtraColumnMap = extraColumnMap != null && extraColumnMap.c()>0;
			hasXmlColumnMap = xmlColumnMap != null && xmlColumnMap.c()>0;
			hasAggregateColumnMap = aggregateColumnMap != null && aggregateColumnMap.c()>0;
		}
		/// <summary>
		/// Feeds a character range to the parser; a failure raised during an earlier callback
		/// surfaces here before new input is read.
		/// </summary>
		public void Write(char[] buffer, int offset, int count) {
			CheckError();
			if (contentType != null && !contentType.Contains("xml")) {
				throw MessageLocalizer.CreateException("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[]{contentType});
			}
			try {
				parser.WriteChars(buffer, offset, count);
			} catch (System.Exception ex) {
				if (StringUtil2.wZ(ex).Contains("Invalid XML")) {
					throw MessageLocalizer.CreateException("500", "{0} Expected xml, but could not parse the response.", new object[]{StringUtil2.wZ(ex)});
				} else {
					throw new MelmeTro.MIRORELException("500", StringUtil2.wZ(ex));
				}
			}
		}
		/// <summary>
		/// Same checks and error wrapping as the character overload, but passes the whole string to
		/// the parser.
		/// </summary>
		public void Write(string text) {
			CheckError();
			if (contentType != null && !contentType.Contains("xml")) {
				throw MessageLocalizer.CreateException("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[]{contentType});
			}
			try {
				parser.Append(text);
			} catch (System.Exception ex) {
				if (StringUtil2.wZ(ex).Contains("Invalid XML")) {
					throw MessageLocalizer.CreateException("500", "{0} Expected xml, but could not parse the response.", new object[]{StringUtil2.wZ(ex)});
				} else {
					throw new MelmeTro.MIRORELException("500", StringUtil2.wZ(ex));
				}
			}
		}
		/// <summary>
		/// Finishes a run: a row still holding values (as with the "/" root row) is copied into
		/// rows, all rows are flushed, and the parser is released, so Begin must run again before
		/// more input.
		/// </summary>
		public void End() {
			CheckError();
			if (currentRow.D()>0) {
				ItemList2 row;
				row = new ItemList2();
				row.S((System.Collections.ICollection)currentRow);
				rows.Add(row);
				currentRow.Clear();
			}
			FlushRows(false);
			if (parser != null) {
				parser.Dispose();
				parser = null;
			}
		}
		public void SetVectorMode(bool enabled) {
			vectorMode = enabled;
		}
		public bool IsVectorMode() {
			return vectorMode;
		}
		public void SetContentType(string value) {
			contentType = StringUtil2.nx(value);
		}
		public void SetLowerCaseColumns(bool enabled) {
			this.lowerCaseColumns = enabled;
		}
		public void SetKeepNamespacePrefix(bool enabled) {
			keepNamespacePrefix = enabled;
		}
		public void SetTrackIndexes(bool enabled) {
			trackIndexes = enabled;
		}
		public void SetColumnPrefix(string prefix) {
			columnPrefix = prefix;
		}
		public void SetKeepIndexBrackets(bool enabled) {
			keepIndexBrackets = enabled;
		}
		public void SetSkipContainerElements(bool enabled) {
			skipContainerElements = enabled;
		}
		public void AddNestedRepeatPath(string nestedPath) {
			nestedRepeatPaths.Add(NormalizePath(nestedPath));
		}
		public void AddNestedRepeatPaths(ItemList<string> nestedPaths) {
			ItemEnumerator<string> paths;
			paths = nestedPaths.a();
			try {
				while (paths.MoveNext()) {
					string nestedPath;
					nestedPath = paths.Current;
					nestedRepeatPaths.Add(NormalizePath(nestedPath));
				}
			} finally {
				if (paths != null) {
					paths.Dispose();
				}
			}
		}
		public void SetExtraColumns(HeaderCollection columns) {
			extraColumnMap = NormalizePaths(columns);
		}
		/// <summary>
		/// Keys are not normalized here, unlike the other column maps.
		/// </summary>
		public void SetXmlColumns(HeaderCollection columns) {
			xmlColumnMap = columns;
		}
		/// <summary>
		/// Paths given with "[0]" are recorded in zeroIndexPaths while being normalized.
		/// </summary>
		public void SetAggregateColumns(HeaderCollection columns) {
			aggregateColumnMap = NormalizePaths(columns, zeroIndexPaths);
		}
		/// <summary>
		/// Matching ignores case, so "JSON" selects JSON output; any other string leaves the
		/// current format unchanged.
		/// </summary>
		public void SetOutputFormat(string format) {
			string lower = format.ToLower();
			if (lower.Equals(FormatXml)) {
				outputFormat = XmlOutput;
				return;
			}
			if (lower.Equals(FormatJson)) {
				outputFormat = JsonOutput;
				return;
			}
		}
		public void SetValueSeparator(string separator) {
			valueSeparator = separator;
		}
		public void SetPathSeparator(char separator) {
			pathSeparator = separator;
		}
		public void SetTrackRepeatOrder(bool enabled) {
			trackRepeatOrder = enabled;
		}
		public void SetIncludeParentRows(bool enabled) {
			includeParentRows = enabled;
		}
		public void SetContextSink(IContextSink sink) {
			contextSink = sink;
		}
		public void SetBatchSize(int size) {
			batchSize = size;
		}
		/// <summary>
		/// Brings a path into the form used for lookups: leading '/', no trailing '/', no "[0]",
		/// and no namespace prefix on any step; for example "items/item/" becomes "/items/item".
		/// </summary>
		public string NormalizePath(string xpath) {
			if (xpath.Length<=0) {
				return "";
			}
			xpath = StringUtil2.JE(xpath, "\\", "/");
			if (!xpath.StartsWith("/")) {
				xpath = "/"+xpath;
			}
			if (xpath.EndsWith("/")) {
				xpath = StringHelper.S(xpath, 0, xpath.Length-1);
			}
			// Removing "[0]" makes "item[0]" the same key as "item", matching the first sibling,
			// which gets no bracket from UpdateSiblingIndex.
			xpath = StringUtil2.JE(xpath, "[0]", "");
			// Paths with no colon, bracket or "//" are already final; the rest are rebuilt step by
			// step, dropping empty steps.
			if (xpath.IndexOf(':') == -1 && xpath.IndexOf('[') == -1 && xpath.IndexOf("//") == -1) {
				return xpath;
			}
			string[] parts;
			parts = StringUtil2.LN(xpath, "/");
			xpath = "";
			for (int index = 0; index<parts.Length; index++) {
				if (!StringUtil2.Tk(parts[index])) {
					int bracket;
					bracket = parts[index].IndexOf('[');
					int colon;
					// Only a colon before the bracket counts as a prefix, so a colon inside a
					// predicate value is left alone; "/ns:root/ns:item" becomes "/root/item".
					colon = bracket >= 0 ? parts[index].IndexOf(':', 0, bracket) : parts[index].IndexOf(':');
					string part;
					part = parts[index];
					// A predicate on the last step is kept with its whitespace and &quot; removed,
					// so "[@k = &quot;v&quot;]" becomes "[@k=v]", matching the filter form built
					// from attributes.
					if (index == parts.Length-1 && bracket >= 1) {
						xpath = xpath + "/" + StringHelper.S(part, colon+1, bracket);
						string predicate;
						predicate = StringUtil2.EL(StringHelper.S(part, bracket), "\\s+|&quot;", "");
						xpath += predicate;
					} else {
						xpath = xpath + "/" + StringHelper.S(part, colon+1, part.Length);
					}
				}
			}
			return xpath;
		}
		public HeaderCollection NormalizePaths(HeaderCollection paths) {
			return NormalizePaths(paths, null);
		}
		public HeaderCollection NormalizePaths(HeaderCollection paths, HeaderCollection originals) {
			return NormalizePaths(paths, originals, false);
		}
		/// <summary>
		/// Builds a new map with normalized keys and the original values; a null input gives an
		/// empty map rather than null.
		/// </summary>
		public HeaderCollection NormalizePaths(HeaderCollection paths, HeaderCollection originals, bool detectFilters) {
			HeaderCollection result;
			result = new HeaderCollection();
			if (paths == null) {
				return result;
			}
			AttributeEnumerator keys;
			keys = paths.E();
			while (keys.nwb()) {
				string key;
				key = (string)keys.nwm();
				string value;
				value = (string)paths.k(key);
				string normalized;
				normalized = NormalizePath(key);
				result.t(normalized, value);
				// "[0]" is only looked for after the first character, so a key starting with it
				// records nothing.
				if (originals != null && key.IndexOf("[0]") > 0) {
					originals.t(normalized, key);
				}
				// Scanning stops once one filtered key is found, since the flag only switches
				// filter matching on.
				if (detectFilters && !hasAttributeFilters) {
					string lastStep;
					lastStep = StringHelper.S(normalized, normalized.LastIndexOf('/'));
					if (lastStep.Contains("[@")) {
						hasAttributeFilters = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Rethrows a stored callback error, wrapping anything that is not already a
		/// MIRORELException.
		/// </summary>
		private void CheckError() {
			if (parseError != null) {
				if (parseError is MelmeTro.MIRORELException) {
					throw (MelmeTro.MIRORELException)parseError;
				}
				throw new MelmeTro.MIRORELException("XML parsing error.", StringUtil2.wZ(parseError));
			}
		}
		/// <summary>
		/// Turns each column key into its output name, first from the column map, then the extra,
		/// XML and aggregate maps, else the key itself; a prefix is added when set and the name has
		/// none.
		/// </summary>
		private HeaderCollection BuildColumnNames() {
			AttributeEnumerator keys;
			keys = columnIndexes.E();
			while (keys.nwb()) {
				string key;
				key = (string)keys.nwm();
				int index;
				index = (int)columnIndexes.k(key);
				string name;
				if (hasColumnMap && columnMap.ContainsKey(key)) {
					name = (string)columnMap.k(key);
				} else if (hasExtraColumnMap && extraColumnMap.ContainsKey(key)) {
					name = (string)extraColumnMap.k(key);
				} else if (hasXmlColumnMap && xmlColumnMap.ContainsKey(key)) {
					name = (string)xmlColumnMap.k(key);
				} else if (hasAggregateColumnMap && aggregateColumnMap.ContainsKey(key)) {
					name = (string)aggregateColumnMap.k(key);
				} else {
					name = key;
				}
				if (!IsVectorMode()) {
					// The pieces on either side of '@' go through the same helper separately, so
					// the '@' between them stays as it is.
					if (name.IndexOf('@')>0) {
						string[] parts;
						parts = StringUtil2.LN(name, "@");
						TextBuilder2 builder;
						builder = new TextBuilder2();
						for (int part = 0; part<parts.Length; part++) {
							builder.nwd(StringUtil2.Ed(parts[part]));
							if (part<parts.Length-1) {
								builder.nwd("@");
							}
						}
						name = builder.ToString();
					} else {
						name = StringUtil2.Ed(name);
					}
				}
				if (!StringUtil2.Tk(columnPrefix) && name.IndexOf(':')<0) {
					name = columnPrefix+":"+name;
				}
				// Lower-casing applies only in vector mode.
				if (lowerCaseColumns && IsVectorMode()) {
					name = name.ToLower();
				}
				if (!columnNames.ContainsKey(name)) {
					columnNames.t(name, index);
				}
			}
			return columnNames;
		}
		/// <summary>
		/// Adds every global value and global aggregate to each row once per flush; the flag stops
		/// End and an earlier batch flush from adding them twice.
		/// </summary>
		private void ApplyGlobalValues() {
			if (globalValuesApplied) {
				return;
			}
			for (int row = 0; row<rows.D(); row++) {
				if ((object)rows.q(row) == globalsAppliedRow) {
					continue;
				}
				// Pending nulls belong to the row being parsed, so they are cleared to keep them
				// from turning a global value into a list.
				pendingNullIndexes.Clear();
				AttributeEnumerator keys;
				keys = globalValues.W();
				while (keys.nwb()) {
					string column;
					column = (string)keys.nwm();
					foreach (string value in globalValues.N(column)) {
						AddValue((ItemList2)rows.q(row), column, value);
					}
				}
				if (hasAggregateColumnMap) {
					keys = globalAggregates.W();
					while (keys.nwb()) {
						string aggregateColumn;
						aggregateColumn = (string)keys.nwm();
						AddValue((ItemList2)rows.q(row), aggregateColumn, globalAggregates.N(aggregateColumn).ToString());
					}
				}
			}
			globalValuesApplied = true;
		}
		/// <summary>
		/// Emits rows as items; with keepLast the newest row is held back and carried into the next
		/// batch, e.g. batch size 2 and a third row closing sends two and keeps one.
		/// </summary>
		private void FlushRows(bool keepLast) {
			bool batching;
			// Batching needs both a sink and a positive batch size; otherwise each item goes out
			// as it is built.
			batching = contextSink != null && batchSize>0;
			ApplyGlobalValues();
			HeaderCollection names;
			names = BuildColumnNames();
			if (batching) {
				batchItems = new ItemList<MelmeTro.MIRORELItem>();
			}
			object lastRow = null;
			int count;
			count = rows.D();
			if (count == 0) {
				keepLast = false;
			}
			if (keepLast) {
				lastRow = rows.q(rows.D()-1);
				count--;
			}
			for (int index = 0; index<count; index++) {
				MelmeTro.MIRORELItem item;
				if (batching) {
					item = context.CreateItem();
				} else {
					item = context.GetOutputItem();
				}
				// Vector mode hands the row list and the name index to the item directly instead
				// of copying cells into attributes.
				if (IsVectorMode()) {
					item.UseVectorItem(true);
					item.SetValues((System.Collections.ArrayList)(ItemList2)rows.q(index));
					item.SetKeyIndex((System.Collections.Hashtable)names);
				} else {
					item.ClearAttrs("*");
					MelmeTro.MIRORELItem values;
					values = context.CreateItem();
					AttributeEnumerator columns;
					columns = names.E();
					ItemList2 row;
					row = (ItemList2)rows.q(index);
					int size;
					size = row.D();
					while (columns.nwb()) {
						string column;
						column = (string)columns.nwm();
						int columnIndex;
						columnIndex = (int)names.k(column);
						// A row built before a column existed is shorter than the index, so
						// missing cells are skipped rather than read out of range.
						if (columnIndex<size) {
							if (row.q(columnIndex) is ItemList2) {
								values.SetAttrValues(column, (System.Collections.ArrayList)(ItemList2)row.q(columnIndex));
							} else {
								values.SetAttr(column, (string)row.q(columnIndex));
							}
						}
					}
					item.CopyFrom(values);
				}
				// No sink: the item is pushed to the context; a sink without batching receives the
				// context per item; with batching the items go out in one call after the loop.
				if (contextSink == null) {
					context.PushItem();
				} else if (!batching) {
					contextSink.SinkContext(context);
				} else {
					batchItems.Add(item);
				}
			}
			if (batching) {
				contextSink.SinkItems(batchItems);
			}
			// Names whose index lies beyond columnIndexes' count are copied back into
			// columnIndexes, so the next column created in AddValue starts after every index
			// already in use.
			if (names.c() > columnIndexes.c()) {
				AttributeEnumerator keys;
				keys = names.E();
				while (keys.nwb()) {
					string key;
					key = (string)keys.nwm();
					if (names.k(key) != null) {
						int keyIndex;
						keyIndex = (int)names.k(key);
						if (keyIndex >= columnIndexes.c()) {
							columnIndexes.t(key, keyIndex);
						}
					}
				}
			}
			// With batching on, flushed rows are dropped and global values must be applied again
			// for the next batch, except to the carried row.
			if (batchSize>0) {
				rows.Clear();
				globalValuesApplied = false;
				if (keepLast) {
					rows.Add(lastRow);
				}
				globalsAppliedRow = lastRow;
			}
		}
		public int GetRowCount() {
			return rows.D();
		}
		/// <summary>
		/// Works out the new element's position among same-named siblings and, from the second one
		/// on, adds a "[n]" to the indexed path and the capture path.
		/// </summary>
		private void UpdateSiblingIndex(string name) {
			depth++;
			int levels;
			levels = siblingCounts.yC();
			// On a new deeper level a count map is added; on returning to a shallower level the
			// deeper maps are cleared so a new parent restarts counts at 0.
			if (levels<depth) {
				siblingCounts.Add(new HeaderCollection());
			} else if (depth<levels) {
				for (int index = depth; index<levels; index++) {
					siblingCounts.bf(index).Clear();
				}
			}
			string currentPath;
			currentPath = interner.Intern(trackIndexes ? indexedPath : path);
			// The row element and nested repeat elements get index 0, so each repeated row yields
			// the same column names.
			if (currentPath.Equals(repeatPath) || nestedRepeatPaths.Contains(currentPath)) {
				siblingIndex = 0;
				return;
			}
			if (keepNamespacePrefix && !StringUtil2.Tk(namespacePrefix)) {
				name = namespacePrefix+":"+name;
			}
			int position;
			position = 0;
			HeaderCollection counts;
			counts = siblingCounts.bf(depth-1);
			// The first <item> under a parent gets 0 and no bracket; the second gets 1, giving
			// "item[1]", the third "item[2]".
			if (counts.ContainsKey(name)) {
				position = (int)counts.k(name);
				position++;
				counts.t(name, position);
			} else {
				counts.t(name, position);
			}
			siblingIndex = position;
			if (siblingIndex >= 1) {
				if (trackIndexes) {
					indexedPath.nwd("[").nwd(siblingIndex).nwd("]");
				}
				if (capturingXml) {
					xmlPath.nwd("[").nwd(siblingIndex).nwd("]");
				}
			}
		}
		/// <summary>
		/// Cuts the row's own path off the front of the current path and turns the rest into a
		/// column name; "/" as input stands for the row element itself.
		/// </summary>
		private string BuildColumnName(string name) {
			if (insideNestedRow) {
				if (nestedRepeatPath.Length <= path.t()) {
					name = interner.InternFrom(path, repeatPath.Length+1);
				}
			} else if (insideRow) {
				int rootLength;
				rootLength = repeatPath.Length;
				// For the "/" root row only the leading slash is skipped; otherwise the repeat
				// path and the slash after it are skipped.
				if (rootLength == 1 && repeatPath.Equals("/")) {
					name = interner.InternFrom(trackIndexes ? indexedPath : path, rootLength);
				} else if (rootLength<(trackIndexes ? indexedPath : path).t()) {
					name = interner.InternFrom(trackIndexes ? indexedPath : path, rootLength+1);
				}
			}
			// Slashes become pathSeparator, '[' does too unless brackets are kept, ']' is dropped
			// likewise, and dots are removed: "item[2]/name" gives "item_2_name" with '_'.
			char[] chars;
			chars = new char[name.Length];
			int length;
			length = 0;
			for (int index = 0; index<name.Length; index++) {
				char current;
				current = name[index];
				if (current == '/' || (current == '[' && !keepIndexBrackets)) {
					chars[length] = pathSeparator;
					length++;
				} else if (current != '.') {
					if (current != ']' || keepIndexBrackets) {
						chars[length] = current;
						length++;
					}
				}
			}
			return new string(chars, 0, length);
		}
		/// <summary>
		/// Collects text for the open element; errors are stored, not thrown, because the parser is
		/// inside a callback.
		/// </summary>
		public void Oh(string text) {
			if (parseError != null) {
				return;
			}
			try {
				elementText.nwd(text);
			} catch (System.Exception ex) {
				parseError = ex;
			}
		}
		/// <summary>
		/// Handles an element opening: grows the stacks if full, pushes the local name onto each
		/// path, updates sibling indexes, decides whether a row, nested row or XML capture starts,
		/// then files the attributes.
		/// </summary>
		public void wO(string namespaceUri, string name, string qualifiedName, bool isNull) {
			if (parseError != null) {
				return;
			}
			elementIsNull = isNull;
			// Growing one slot before the end keeps the level about to be pushed in range.
			if (level == indexedPathLengths.Length-1) {
				GrowStacks();
			}
			if (keepNamespacePrefix) {
				int colon;
				colon = qualifiedName.IndexOf(':');
				if (colon>0) {
					namespacePrefix = StringHelper.S(qualifiedName, 0, colon);
				} else {
					namespacePrefix = "";
				}
			}
			int prefixEnd;
			prefixEnd = name.IndexOf(':');
			if (prefixEnd>0) {
				name = StringHelper.S(name, prefixEnd+1);
			}
			try {
				// The element being opened proves its parent is a container, so the parent path is
				// recorded before this step is pushed.
				if (skipContainerElements && autoColumns) {
					string parentPath;
					parentPath = interner.Intern(trackIndexes ? indexedPath : path);
					if (!containerPaths.Contains(parentPath)) {
						containerPaths.t(parentPath, "");
					}
				}
				string wildcardCandidate;
				wildcardCandidate = "";
				if (hasWildcardRepeats) {
					wildcardCandidate = interner.Intern(trackIndexes ? indexedPath : path)+"/*";
				}
				level++;
				attributeCount = parser.GetHeaderCount();
				// Each stack entry holds what wd hands back to the same builder at close, keeping
				// the three paths in step with level.
				pathLengths[level] = path.t();
				path.nwd("/").nwd(name);
				if (trackIndexes) {
					indexedPathLengths[level] = indexedPath.t();
					indexedPath.nwd("/").nwd(name);
				}
				if (hasWildcardRepeats) {
					wildcardPathLengths[level] = wildcardPath.t();
					wildcardPath.nwd("/").nwd(name);
				}
				if (capturingXml) {
					xmlPathLengths.Add(xmlPath.t());
					xmlPath.nwd("/").nwd(keepNamespacePrefix && !StringUtil2.Tk(namespacePrefix) ? namespacePrefix+":" : "").nwd(name);
				}
				if (hasAggregateColumnMap) {
					aggregatePath = interner.Intern(trackIndexes ? indexedPath : path);
				}
				if (trackIndexes || capturingXml) {
					UpdateSiblingIndex(name);
				}
				string currentPath;
				currentPath = interner.Intern(path);
				if (!insideRow) {
					if (hasWildcardRepeats && wildcardRepeatPaths.Contains(wildcardCandidate)) {
						wildcardRepeatPath = wildcardCandidate;
						wildcardPath.t(0);
						wildcardPathLengths = new int[indexedPathLengths.Length];
						for (int index = 0; index<=level; index++) {
							wildcardPathLengths[index] = indexedPathLengths[index];
						}
						wildcardPath.nwd(wildcardCandidate);
						repeatPath = currentPath;
						siblingIndex = 0;
						insideRow = true;
						repeatElementName = name;
					} else if (repeatPaths.Contains(currentPath) || (trackIndexes && repeatPaths.Contains(interner.Intern(indexedPath)))) {
						insideRow = true;
						repeatElementName = name;
						repeatPath = currentPath;
						// The indexed path is reset to the plain row path so the row step carries
						// no bracket and column names cut at the repeat path length line up, e.g.
						// "/items/item" rather than "/items/item[1]".
						indexedPath.t(0);
						indexedPath.nwd(currentPath);
						siblingIndex = 0;
					}
				}
				if (hasNestedRepeats && nestedRepeatPaths.Contains(currentPath)) {
					insideNestedRow = true;
					nestedRepeatPath = currentPath;
					siblingIndex = 0;
				}
				// Capture starts only inside a row and not while already capturing; a capture path
				// with no index tracking still needs sibling counts, hence the extra update.
				if (hasXmlColumnMap && !capturingXml && insideRow) {
					if (xmlColumnMap.ContainsKey(currentPath) || xmlColumnMap.ContainsKey(interner.Intern(wildcardPath))) {
						capturingXml = true;
						xmlPath.t(0);
						xmlPathLengths.Clear();
						xmlPathLengths.Add(xmlPath.t());
						xmlPath.nwd("/").nwd(keepNamespacePrefix && !StringUtil2.Tk(namespacePrefix) ? namespacePrefix+":" : "").nwd(name);
						if (!trackIndexes) {
							UpdateSiblingIndex(name);
						}
						if (outputFormat == XmlOutput) {
							// One writer is reused across captures; it is created only for XML
							// output.
							if (xmlWriter == null) {
								xmlWriter = new XmlItemWriter();
							} else {
								xmlWriter.Y();
							}
							xmlWriter.j(false);
						}
					}
				}
				for (int attribute = 0; attribute<attributeCount; attribute++) {
					string column;
					column = null;
					string indexedKey;
					// Attribute keys are the element path plus "@name", in indexed and plain
					// forms; the aggregate key uses the element path saved in aggregatePath.
					indexedKey = ((trackIndexes ? interner.Intern(indexedPath) : currentPath)+"@"+parser.GetHeaderName(attribute));
					string plainKey;
					plainKey = (currentPath+"@"+parser.GetHeaderName(attribute));
					string aggregateKey;
					aggregateKey = (hasAggregateColumnMap ? aggregatePath+"@"+parser.GetHeaderName(attribute) : "");
					if (hasColumnMap && columnMap.ContainsKey(indexedKey)) {
						// A mapped attribute outside a row becomes a global value, added to every
						// row at flush; inside a row its full indexed key becomes the column.
						if (!insideRow) {
							column = (string)columnMap.k(indexedKey);
							if (!globalValues.ContainsKey(column)) {
								globalValues.S(column, new ItemQueue<string>());
							}
							globalValues.N(column).Add(parser.GetHeaderData(attribute));
							column = null;
						} else {
							column = indexedKey;
						}
					} else if (hasColumnMap && insideNestedRow && columnMap.ContainsKey(currentPath)) {
						column = plainKey;
					} else if (hasAggregateColumnMap && (aggregateColumnMap.ContainsKey(aggregateKey) || (aggregateColumnMap.ContainsKey(plainKey) && !zeroIndexPaths.ContainsKey(plainKey)))) {
						column = aggregateKey;
						if (StringUtil2.Tk((string)aggregateColumnMap.k(aggregateKey))) {
							column = plainKey;
						}
						if (insideNestedRow) {
							if (nestedAggregates.ContainsKey(column)) {
								nestedAggregates.N(column).nwd(valueSeparator).nwd(parser.GetHeaderData(attribute));
							} else {
								nestedAggregates.S(column, new TextBuilder2(parser.GetHeaderData(attribute)));
							}
						} else if (insideRow) {
							if (rowAggregates.ContainsKey(column)) {
								rowAggregates.N(column).nwd(valueSeparator).nwd(parser.GetHeaderData(attribute));
							} else {
								rowAggregates.S(column, new TextBuilder2(parser.GetHeaderData(attribute)));
							}
						} else {
							if (globalAggregates.ContainsKey(column)) {
								globalAggregates.N(column).nwd(valueSeparator).nwd(parser.GetHeaderData(attribute));
							} else {
								globalAggregates.S(column, new TextBuilder2(parser.GetHeaderData(attribute)));
							}
						}
						column = null;
					} else if (autoColumns || capturingXml) {
						// Unmapped attributes only become columns inside a row; the name is the
						// relative element path plus "@" and the attribute name.
						if (insideRow) {
							column = BuildColumnName("/")+"@"+parser.GetHeaderName(attribute);
							if (keepNamespacePrefix && !StringUtil2.Tk(namespacePrefix)) {
								column = namespacePrefix+":"+column;
							}
						}
					}
					if (column != null) {
						// During capture the attribute is written into the XML fragment instead of
						// its own column, and only for XML output.
						if (capturingXml) {
							if (outputFormat == XmlOutput) {
								string xmlKey;
								xmlKey = xmlPath.ToString()+"@";
								if (keepNamespacePrefix && !StringUtil2.Tk(parser.GetHeaderValue(attribute))) {
									xmlKey = xmlKey+parser.GetHeaderValue(attribute)+":"+parser.GetHeaderName(attribute);
								} else {
									xmlKey += parser.GetHeaderName(attribute);
								}
								WriteXmlValue(xmlKey, parser.GetHeaderData(attribute));
							}
						} else {
							SetValue(column, parser.GetHeaderData(attribute));
						}
					}
					// When element path plus "[@name=value]" is a mapped key, the filter is
					// remembered so wd picks that mapping when this element closes.
					if (hasAttributeFilters) {
						string filter;
						filter = "[@"+parser.GetHeaderName(attribute)+"="+parser.GetHeaderData(attribute)+"]";
						indexedKey = (trackIndexes ? interner.Intern(indexedPath) : currentPath)+filter;
						plainKey = currentPath+filter;
						if (columnMap.ContainsKey(indexedKey) || columnMap.ContainsKey(plainKey)) {
							attributeFilter = filter;
						}
					}
				}
				if (joinSink != null) {
					joinSink.SinkJoin(indexedPath);
				}
			} catch (System.Exception ex) {
				parseError = ex;
			}
			// Text is reset on every open, so an element's collected text is only what follows its
			// last child.
			elementText.t(0);
		}
		/// <summary>
		/// Handles an element closing: resolves which column, aggregate or capture receives the
		/// collected text, ends a row or nested row when its path closes, then checks the tag
		/// matches and unwinds the path stacks.
		/// </summary>
		public void wd(string namespaceUri, string name, string qualifiedName, bool isNull) {
			if (parseError != null) {
				return;
			}
			if (joinSink != null) {
				joinSink.SinkJoinNamed(indexedPath, elementText.ToString());
			}
			// Undoes the depth step taken by UpdateSiblingIndex on open, which ran under the same
			// condition.
			if (trackIndexes || capturingXml) {
				depth--;
			}
			if (name.IndexOf(':')>0) {
				name = StringHelper.S(name, name.IndexOf(':')+1);
			}
			string currentPath;
			currentPath = interner.Intern(path);
			string lookupPath;
			lookupPath = (trackIndexes ? interner.Intern(indexedPath) : currentPath);
			string orderValue;
			orderValue = "";
			try {
				string column;
				column = null;
				// Matching order: column map by indexed path, extra columns, aggregates, column
				// map within a nested row, wildcard form, attribute filter, then auto columns; the
				// first hit wins.
				if (hasColumnMap && columnMap.ContainsKey(lookupPath)) {
					column = ResolveMappedColumn(columnMap, lookupPath);
					if (trackRepeatOrder) {
						orderValue = (string)columnMap.k(lookupPath);
					}
				} else if (hasExtraColumnMap && extraColumnMap.ContainsKey(currentPath)) {
					column = ResolveMappedColumn(extraColumnMap, currentPath);
					if (trackRepeatOrder) {
						orderValue = (string)extraColumnMap.k(currentPath);
					}
				} else if (hasAggregateColumnMap && (aggregateColumnMap.ContainsKey(aggregatePath) || (aggregateColumnMap.ContainsKey(currentPath) && !zeroIndexPaths.ContainsKey(currentPath)))) {
					column = aggregatePath;
					if (StringUtil2.Tk((string)aggregateColumnMap.k(aggregatePath))) {
						column = currentPath;
					}
					if (insideNestedRow) {
						if (nestedAggregates.ContainsKey(column)) {
							nestedAggregates.N(column).nwd(valueSeparator).nwd(elementIsNull ? "[null]" : elementText.ToString());
						} else {
							nestedAggregates.S(column, new TextBuilder2(elementIsNull ? "[null]" : elementText.ToString()));
						}
					} else if (insideRow) {
						if (rowAggregates.ContainsKey(column)) {
							rowAggregates.N(column).nwd(valueSeparator).nwd(elementIsNull ? "[null]" : elementText.ToString());
						} else {
							rowAggregates.S(column, new TextBuilder2(elementIsNull ? "[null]" : elementText.ToString()));
						}
					} else {
						if (globalAggregates.ContainsKey(column)) {
							globalAggregates.N(column).nwd(valueSeparator).nwd(elementIsNull ? "[null]" : elementText.ToString());
						} else {
							globalAggregates.S(column, new TextBuilder2(elementIsNull ? "[null]" : elementText.ToString()));
						}
					}
					column = null;
				} else if (hasColumnMap && insideNestedRow && columnMap.ContainsKey(currentPath)) {
					column = currentPath;
					if (trackRepeatOrder) {
						orderValue = (string)columnMap.k(currentPath);
					}
				} else if (hasColumnMap && insideRow && !StringUtil2.Tk(wildcardRepeatPath) && columnMap.ContainsKey(interner.Intern(wildcardPath))) {
					column = interner.Intern(wildcardPath);
					if (trackRepeatOrder) {
						orderValue = (string)columnMap.k(interner.Intern(wildcardPath));
					}
				} else if (hasAttributeFilters && (columnMap.ContainsKey(lookupPath+attributeFilter) || columnMap.ContainsKey(currentPath+attributeFilter))) {
					if (columnMap.ContainsKey(lookupPath+attributeFilter)) {
						column = ResolveMappedColumn(columnMap, lookupPath+attributeFilter);
						if (trackRepeatOrder) {
							orderValue = (string)columnMap.k(lookupPath+attributeFilter);
						}
					} else {
						column = ResolveMappedColumn(columnMap, currentPath+attributeFilter);
						if (trackRepeatOrder) {
							orderValue = (string)columnMap.k(currentPath+attributeFilter);
						}
					}
					// The filter is used once and cleared, so it cannot match a later element.
					attributeFilter = "";
				} else if (autoColumns && insideRow) {
					// Containers are skipped only when requested, so nested structures can produce
					// no column of their own.
					if (!skipContainerElements || !containerPaths.ContainsKey(lookupPath)) {
						column = BuildColumnName("/");
						// When a repeated leaf has text, its "_n" suffix is dropped so all
						// siblings share one column: the second <tag> gives "tag", not "tag_1",
						// and AddValue makes the cell a list.
						if (elementText.t()>0) {
							string suffix;
							suffix = "_"+StringUtil2.TE(siblingIndex);
							if (siblingIndex>0 && column.EndsWith(suffix)) {
								column = StringHelper.S(column, 0, column.Length-suffix.Length);
							}
						}
						if (keepNamespacePrefix && !StringUtil2.Tk(namespacePrefix)) {
							column = namespacePrefix+":"+column;
						}
						if (trackRepeatOrder) {
							orderValue = column;
						}
					}
				}
				// While capturing, every closing element writes into the fragment; WriteXmlValue
				// decides when capture ends.
				if (capturingXml) {
					WriteXmlValue(xmlPath.ToString(), elementIsNull ? null : elementText.ToString());
				} else if (column != null) {
					SetValue(column, elementIsNull ? null : elementText.ToString());
					if (trackRepeatOrder) {
						// The order column gets the mapped name or column each time a value is
						// stored, recording which element produced it.
						SetValue("xml:repeatElementOrder", orderValue);
					}
				}
				// The row element closed: row aggregates are stored, then the row is either merged
				// with its nested rows or added as is.
				if (insideRow && currentPath.Equals(repeatPath)) {
					AttributeEnumerator aggregates;
					aggregates = rowAggregates.W();
					while (aggregates.nwb()) {
						string aggregateColumn;
						aggregateColumn = (string)aggregates.nwm();
						SetValue(aggregateColumn, rowAggregates.N(aggregateColumn).ToString());
					}
					rowAggregates.Clear();
					insideRow = false;
					if (nestedRows.D()>0) {
						// Padding the parent to the current column count lets nested cells line up
						// by index during the merge.
						currentRow.H(columnIndexes.c());
						if (includeRepeatElementName) {
							SetValue(repeatElementNameColumn, repeatElementName);
						}
						// Each nested row yields its own output row holding a copy of the parent's
						// cells; a cell set in both becomes a list, parent values first.
						for (int nestedIndex = 0; nestedIndex<nestedRows.D(); nestedIndex++) {
							ItemList2 merged;
							merged = new ItemList2();
							ItemList2 nested;
							nested = (ItemList2)nestedRows.q(nestedIndex);
							merged.S((System.Collections.ICollection)currentRow);
							int nestedSize;
							nestedSize = nested.D();
							if (nestedSize>currentRow.D()) {
								merged.H(nestedSize);
							}
							for (int columnIndex = 0; columnIndex<nestedSize; columnIndex++) {
								if (merged.q(columnIndex) == null) {
									merged.i(nested.q(columnIndex), columnIndex);
								} else if (nested.q(columnIndex) != null) {
									object existing;
									existing = merged.q(columnIndex);
									if (existing is ItemList2) {
										// An existing list is copied before extending it so the
										// shared parent row does not grow with each nested row.
										existing = new ItemList2((System.Collections.ICollection)(ItemList2)existing);
										merged.i(existing, columnIndex);
										if (nested.q(columnIndex) is ItemList2) {
											((ItemList2)existing).S((System.Collections.ICollection)(ItemList2)nested.q(columnIndex));
										} else {
											((ItemList2)existing).Add((string)nested.q(columnIndex));
										}
									} else {
										ItemList2 values;
										values = new ItemList2();
										values.Add((string)existing);
										if (nested.q(columnIndex) is ItemList2) {
											values.S((System.Collections.ICollection)(ItemList2)nested.q(columnIndex));
										} else {
											values.Add((string)nested.q(columnIndex));
										}
										merged.i(values, columnIndex);
									}
								}
							}
							rows.Add(merged);
						}
						nestedRows = new ItemList2();
					} else if (includeParentRows || !hasNestedRepeats) {
						if (StringUtil2.Tk(wildcardRepeatPath) || !(repeatPath+"/*").Equals(wildcardRepeatPath)) {
							currentRow.H(columnIndexes.c());
							if (includeRepeatElementName) {
								SetValue(repeatElementNameColumn, repeatElementName);
							}
							rows.Add(currentRow);
						}
					}
					// Exceeding the batch size flushes all but the newest row.
					if (batchSize>0 && rows.D()>batchSize) {
						FlushRows(true);
					}
					currentRow = new ItemList2();
					pendingNullIndexes.Clear();
					hasPendingNulls = false;
					if (!StringUtil2.Tk(wildcardRepeatPath)) {
						repeatPath = StringHelper.S(wildcardRepeatPath, 0, wildcardRepeatPath.Length-2);
					}
				} else if (insideNestedRow && currentPath.Equals(nestedRepeatPath)) {
					AttributeEnumerator aggregates;
					aggregates = nestedAggregates.W();
					while (aggregates.nwb()) {
						string aggregateColumn;
						aggregateColumn = (string)aggregates.nwm();
						SetValue(aggregateColumn, nestedAggregates.N(aggregateColumn).ToString());
					}
					nestedAggregates.Clear();
					insideNestedRow = false;
					nestedRepeatPath = "";
					nestedRows.Add(currentNestedRow);
					currentNestedRow = new ItemList2();
					pendingNullIndexes.Clear();
					hasPendingNulls = false;
				}
			} catch (System.Exception ex) {
				parseError = ex;
			}
			// The last step of the path must equal the closing name; otherwise the run is failed
			// through parseError.
			if (!interner.InternFrom(path, pathLengths[level]+1).Equals(name)) {
				parseError = new MelmeTro.MIRORELException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: "+interner.InternFrom(path, pathLengths[level]+1));
			}
			path.t(pathLengths[level]);
			if (trackIndexes) {
				indexedPath.t(indexedPathLengths[level]);
			}
			if (hasWildcardRepeats) {
				wildcardPath.t(wildcardPathLengths[level]);
			}
			level--;
			if (capturingXml) {
				int last;
				// The capture path pops only its own saved length; an empty list means nothing is
				// left to restore.
				last = xmlPathLengths.H()-1;
				if (last >= 0) {
					xmlPath.t(xmlPathLengths.P(last));
					xmlPathLengths.B(last);
				}
			}
			if (hasAggregateColumnMap) {
				aggregatePath = interner.Intern(trackIndexes ? indexedPath : path);
			}
			// Prefix, null flag and text belong to one element, so they are reset before the
			// parent continues.
			namespacePrefix = "";
			elementIsNull = false;
			elementText.t(0);
		}
		/// <summary>
		/// Extra text for the open element is appended to the same buffer as ordinary text.
		/// </summary>
		public void Az(string name, string text) {
			if (parseError != null) {
				return;
			}
			elementText.nwd(text);
		}
		/// <summary>
		/// These callbacks are accepted and ignored; they add nothing to rows.
		/// </summary>
		public void OC(string text) {
		}
		public void Ad(int code, string description) {
		}
		public void AO(string name, string[] values) {
		}
		public void Op(string text) {
		}
		public void OI(string text) {
		}
		public void Oe(string text) {
		}
		public void sQ(string target, string data) {
		}
		public void OX(string text) {
		}
		public VariableDictionary<string, ItemQueue<string>> GetGlobalValues() {
			return globalValues;
		}
		/// <summary>
		/// Outside a row, a mapped value is stored as a global value and null is returned so no row
		/// cell is written; inside a row the path itself becomes the column key.
		/// </summary>
		private string ResolveMappedColumn(HeaderCollection map, string key) {
			if (!insideRow) {
				string column;
				column = (string)map.k(key);
				if (!globalValues.ContainsKey(column)) {
					globalValues.S(column, new ItemQueue<string>());
				}
				globalValues.N(column).Add(elementIsNull ? null : elementText.ToString());
				return null;
			}
			return key;
		}
		/// <summary>
		/// Values go to the nested row while one is open, else to the current row.
		/// </summary>
		protected internal virtual void SetValue(string column, string value) {
			if (insideNestedRow) {
				AddValue(currentNestedRow, column, value);
			} else {
				AddValue(currentRow, column, value);
			}
		}
		/// <summary>
		/// Stores a value under a column, creating the column index on first use and padding the
		/// row up to it; repeated values turn the cell into a list.
		/// </summary>
		private void AddValue(ItemList2 row, string column, string value) {
			object known;
			known = columnIndexes.k(column);
			int index;
			if (known == null) {
				index = columnIndexes.c();
				columnIndexes.t(column, index);
			} else {
				index = (int)known;
			}
			if (index >= row.D()) {
				row.H(index+1);
			}
			object existing;
			existing = row.q(index);
			if (existing == null) {
				int pending;
				// A cell whose first value was null is marked pending, so a later value makes it
				// the list [null, value] instead of replacing the null and losing it.
				pending = (hasPendingNulls ? pendingNullIndexes.IndexOf(index) : -1);
				if (pending>=0) {
					ItemList2 values;
					values = new ItemList2();
					values.Add((object)null);
					values.Add(value);
					row.i(values, index);
					pendingNullIndexes.B(pending);
					if (pendingNullIndexes.H() == 0) {
						hasPendingNulls = false;
						return;
					}
				} else {
					row.i(value, index);
					if (value == null) {
						pendingNullIndexes.Add(index);
						hasPendingNulls = true;
						return;
					}
				}
			} else {
				// A list cell keeps growing; a single value becomes a two-item list unless
				// firstValueOnly keeps the first.
				if (existing is ItemList2) {
					((ItemList2)existing).Add(value);
					return;
				}
				if (firstValueOnly) {
					return;
				}
				ItemList2 values;
				values = new ItemList2();
				values.Add((string)existing);
				values.Add(value);
				row.i(values, index);
			}
		}
		/// <summary>
		/// Writes one value into the captured fragment and, when the captured element itself
		/// closes, stores the fragment in its mapped column and ends capture.
		/// </summary>
		private void WriteXmlValue(string xmlKey, string value) {
			int bracket;
			bracket = xmlKey.IndexOf('[', 1);
			int slash;
			slash = xmlKey.IndexOf('/', 1);
			int at;
			at = xmlKey.IndexOf('@', 1);
			// A sibling index on the first step is cut out so fragments share one root:
			// "/item[2]/name" becomes "/item/name" and "/item[2]@id" becomes "/item@id".
			if (bracket > 0) {
				if (slash<0 || bracket<slash) {
					if (at > 0 && slash<0) {
						xmlKey = StringHelper.S(xmlKey, 0, bracket)+StringHelper.S(xmlKey, at);
					} else {
						xmlKey = StringHelper.S(xmlKey, 0, bracket)+(slash > 0 ? StringHelper.S(xmlKey, slash) : "");
					}
				}
			}
			if (outputFormat == XmlOutput) {
				xmlWriter.r(xmlKey, value);
			}
			string currentPath;
			currentPath = interner.Intern(path);
			string currentWildcardPath;
			currentWildcardPath = interner.Intern(wildcardPath);
			if (insideRow) {
				if (xmlColumnMap.ContainsKey(currentPath) || xmlColumnMap.ContainsKey(currentWildcardPath)) {
					// Attribute keys never end a capture; only an element key on the mapped path
					// does.
					if (at<0) {
						if (outputFormat == XmlOutput) {
							if (xmlColumnMap.ContainsKey(currentPath)) {
								SetValue((string)xmlColumnMap.k(currentPath), xmlWriter.ToString());
							} else {
								SetValue((string)xmlColumnMap.k(currentWildcardPath), xmlWriter.ToString());
							}
							xmlWriter.Y();
						}
						capturingXml = false;
					}
				}
			}
		}
		/// <summary>
		/// Doubles all three length stacks together, copying only the levels currently open, so
		/// they always share a size.
		/// </summary>
		private void GrowStacks() {
			int size = indexedPathLengths.Length*2;
			int[] indexed = new int[size];
			int[] plain = new int[size];
			int[] wildcard = new int[size];
			for (int index = 0; index <= level; index++) {
				indexed[index] = indexedPathLengths[index];
				plain[index] = pathLengths[index];
				wildcard[index] = wildcardPathLengths[index];
			}
			indexedPathLengths = indexed;
			pathLengths = plain;
			wildcardPathLengths = wildcard;
		}
		/// <summary>
		/// Text-writer entry points forward to Write; FlushText does nothing and CloseText ends the
		/// parse.
		/// </summary>
		public void WriteCharBuffer(char[] buffer) {
			Write(buffer, 0, buffer.Length);
		}
		public void WriteCharRange(char[] buffer, int offset, int count) {
			Write(buffer, offset, count);
		}
		public void FlushText() {
		}
		public void CloseText() {
			End();
		}
		/// <summary>
		/// Accepted names for SetOutputFormat and the numeric codes kept in outputFormat.
		/// </summary>
		public static string FormatXml = "xml";
		public static string FormatJson = "json";
		private static int XmlOutput = 0;
		private static int JsonOutput = 1;
	}
}
