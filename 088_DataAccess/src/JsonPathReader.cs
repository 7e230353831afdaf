/*
 * Turns JSON text into rows of named columns, creating items in a CacheContext or handing them to
 * an IRowEmitter sink. InitializeReader normalizes root and mapping paths and makes a JsonDocument
 * with this object as its handler. FinishRead or ReadChars then feed it text, and OnStartToken,
 * OnValue and OnEndToken track the current path, gather value text and store it in a pending row
 * whose slots come from nameIndexMap. CloseRepeat moves the pending row, merged with any
 * sub-repeat rows, into rows when the walk leaves a repeat path. FlushPendingRow, PushRows and
 * GetRecords resolve final column names and build items, and handler exceptions wait in
 * pendingError for the next public call.
 */
using System;

namespace DataAccess
{
	/// <summary>
	/// Reads Json and turns the repeating elements into items of a <see cref="CacheContext" />.
	/// </summary>
	internal class JsonPathReader : IChangeSink, ICharSink
	{
		/// <summary>
		/// Named formats and array modes sit beside the int codes that rawFormat and arrayMode
		/// hold. The handlers compare only the int codes, and the field defaults are RawFormatJson
		/// and ArrayModeEachEntry.
		/// </summary>
		public static string XmlFormatName = "xml";
		public static string JsonFormatName = "json";
		private static int RawFormatXml = 0;
		private static int RawFormatJson = 1;
		public static string PushEachEntryMode = "pusheachentry";
		public static string PushAsDelimitedMode = "pushasdelimited";
		public static string PushWithIndexMode = "pushwithindex";
		private static int ArrayModeEachEntry = 0;
		private static int ArrayModeDelimited = 1;
		private static int ArrayModeWithIndex = 2;
		/// <summary>
		/// NormalizeKeys picks the first entry larger than twice the mapping count. For example, 10
		/// mappings give 20, so 23 is chosen; a count whose double is 401 or more keeps the doubled
		/// value.
		/// </summary>
		internal static int[] primeCapacities = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };

		/// <summary>
		/// When set, FinishRead rejects the read unless this text contains the lowercase word
		/// "json".
		/// </summary>
		private string contentType;
		/// <summary>
		/// These mapping tables are keyed by normalized internal path. BuildColumnIndexes consults
		/// them in the order elementNames, arrayAliases, rawElementPaths, aggregateNames, and then
		/// generatedNames.
		/// </summary>
		private ColumnIndex elementNames;
		private ColumnIndex arrayAliases;
		private ColumnIndex aggregateNames;
		private ColumnIndex rawElementPaths;
		private bool caseInsensitive;
		private string namespacePrefix;
		private bool skipLeadingIndexes;
		private bool recordEmptyArrayObjects;
		private bool trackNestedArrays;
		private bool recordArrayPaths;
		private bool emitRepeatName;
		private bool keepBrackets;
		private bool ignoreDuplicates;
		private bool rawStrings;
		/// <summary>
		/// repeatPath holds the pattern path (pathBuffer form) where the current repeat was
		/// entered, and CloseRepeat ends the repeat when the walk returns there. subRepeatPath and
		/// inSubRepeat do the same for a nested repeat, whose values go to repeatPendingRow.
		/// </summary>
		protected internal string repeatPath;
		protected internal string subRepeatPath;
		protected internal string wildcardRepeatPath;
		protected internal bool inRepeat;
		protected internal bool inSubRepeat;
		/// <summary>
		/// While capturingRaw is true, a subtree is written into rawXmlWriter or rawJsonTree
		/// instead of into columns. rawStartDepth is the first stack level that WriteRawValue
		/// includes in its row paths.
		/// </summary>
		private bool capturingRaw;
		private int rawStartDepth;
		private XPathXmlWriter rawXmlWriter;
		private JsonNodeTree rawJsonTree;
		private ColumnIndex generatedNames;
		/// <summary>
		/// These flags are computed in InitializeReader, and hasRawPaths is also set in
		/// OnStartToken, so the handlers can skip lookups in empty tables.
		/// </summary>
		private bool hasSubRepeats;
		private bool hasWildcardRepeats;
		private bool hasElementNames;
		private bool hasArrayAliases;
		private bool hasRawPaths;
		private bool hasAggregateNames;
		private bool valuesAttached;
		private IFieldSetter fieldSetter;
		protected internal CacheContext context;
		internal JsonDocument jsonReader;
		protected internal IRowEmitter sink;
		/// <summary>
		/// This holds an exception caught in a handler. Once it is set, every handler returns at
		/// once and ThrowPendingError rethrows it on the next public call; nothing in this class
		/// clears it.
		/// </summary>
		protected internal Exception pendingError;
		internal ItemList2<ConnectionProperties2> results;
		/// <summary>
		/// Together with nullIndexes, this records pending-row slots that received null, so a later
		/// value for the same slot turns it into a list starting with null (see StoreValue).
		/// </summary>
		internal bool hasNullPlaceholders;
		private string charset = "utf-8";
		private int arrayMode = ArrayModeEachEntry;
		/// <summary>
		/// Values of mapped elements met outside any repeat are grouped here by column name, and
		/// AttachArrayValues adds all of them to every row.
		/// </summary>
		private KeyValueMap<string, ItemList<string>> arrayValues = new KeyValueMap<string, ItemList<string>>();
		private ObjectList2 repeatPaths = new ObjectList2();
		private ObjectList2 subRepeatPaths = new ObjectList2();
		private ObjectList2 wildcardPaths = new ObjectList2();
		private string delimiter = ",";
		private int rawFormat = RawFormatJson;
		private bool indentRaw = true;
		private bool generateColumnNames = true;
		/// <summary>
		/// When true, fullPathBuffer keeps concrete element numbers alongside the "[i]" pattern in
		/// pathBuffer.
		/// </summary>
		protected internal bool trackFullPaths = true;
		private char pathSeparator = '_';
		private bool emitRepeatOrder = true;
		private string repeatNameColumn = "json:repeatElementName";
		/// <summary>
		/// rawDepth and arrayLimit at -1 switch off automatic raw capture and the array limit.
		/// pageSize at -1 switches off paging, so rows are pushed only through FlushPendingRow.
		/// </summary>
		private int rawDepth = -1;
		private int arrayLimit = -1;
		private bool lowerCaseNames = true;
		private int pageSize = -1;
		private bool emitParentRows = true;
		/// <summary>
		/// Maps each column name to a slot index shared by every row. A name seen for the first
		/// time gets the next index in StoreValue, so all rows agree on slot positions.
		/// </summary>
		protected internal ColumnIndex nameIndexMap = new ColumnIndex();
		/// <summary>
		/// rows collects finished rows, and repeatRows holds finished sub-repeat rows until
		/// CloseRepeat merges them with their parent's values. pendingRowValues and
		/// repeatPendingRow are the rows being filled for the repeat and the sub-repeat.
		/// </summary>
		protected internal ObjectList rows = new ObjectList();
		protected internal ObjectList repeatRows = new ObjectList();
		protected internal ObjectList pendingRowValues = new ObjectList();
		protected internal ObjectList repeatPendingRow = new ObjectList();
		/// <summary>
		/// Holds the text of the current element; OnValue appends to it and StoreValue clears it.
		/// valueReady is true when no text has arrived since the last reset, which makes an end
		/// event store null.
		/// </summary>
		protected internal TextBuffer currentValue = new TextBuffer();
		protected internal bool valueReady = true;
		/// <summary>
		/// Path buffers and their length stacks share the depth index. pathBuffer uses the literal
		/// "[i]" for array positions so it can be matched against repeat and mapping paths,
		/// fullPathBuffer carries concrete numbers, and repeatPathBuffer follows wildcard roots.
		/// Each push saves the prior length at the new depth, and PopPath truncates back to it.
		/// </summary>
		protected internal TextBuffer fullPathBuffer = new TextBuffer(1024);
		protected internal TextBuffer pathBuffer = new TextBuffer(1024);
		protected internal TextBuffer repeatPathBuffer = new TextBuffer(1024);
		protected internal int[] fullPathLengths = new int[64];
		protected internal int[] pathLengths = new int[64];
		protected internal int[] repeatPathLengths = new int[64];
		private int depth = -1;
		/// <summary>
		/// OnEndToken does not aggregate by plain path for paths listed here.
		/// </summary>
		private ColumnIndex excludedAggregatePaths = new ColumnIndex();
		private string aggregatePath = "";
		/// <summary>
		/// Aggregated text is kept per column name at three scopes. elementValues holds text from
		/// outside repeats and is added to every row by AttachArrayValues. repeatElementValues
		/// (current repeat) and recordRepeatValues (current sub-repeat) are flushed by CloseRepeat.
		/// </summary>
		internal KeyValueMap<string, TextBuffer> elementValues = new KeyValueMap<string, TextBuffer>();
		internal KeyValueMap<string, TextBuffer> repeatElementValues = new KeyValueMap<string, TextBuffer>();
		internal KeyValueMap<string, TextBuffer> recordRepeatValues = new KeyValueMap<string, TextBuffer>();
		/// <summary>
		/// This snapshot of the previous end event lets OnEndToken tell repeated siblings and
		/// nested closes apart. WriteRawValue also uses it to choose how a value is written.
		/// </summary>
		private string lastToken = "~";
		private string lastEndToken = "~";
		private int lastDepth = -1;
		private int lastArrayIndex = -1;
		/// <summary>
		/// In OnStartToken, element numbers below this value add no segment to fullPathBuffer; at
		/// 0, NormalizePathWithFlags keeps every [0].
		/// </summary>
		private int indexBase = 1;
		private KeyValueMap<string, bool> arrayPaths = new KeyValueMap<string, bool>();
		private int repeatDepth = -1;
		private string repeatName = "";
		/// <summary>
		/// The stack level whose number is compared with arrayLimit; it is -1 while no limit is
		/// active.
		/// </summary>
		private int limitDepth = -1;
		/// <summary>
		/// Maps each final column name to its slot index. It is built up across pushes and never
		/// cleared here, so names stay stable between pages.
		/// </summary>
		private ColumnIndex columnIndexes = new ColumnIndex();
		private TextBuffer normalizeBuffer = new TextBuffer(1024);
		private TextBuffer bracketBuffer = new TextBuffer(1024);
		internal TextBuffer suffixBuffer = new TextBuffer();
		internal ItemList<int> nullIndexes = new ItemList<int>();
		internal TextBuffer rowPathBuffer = new TextBuffer();

		/// <summary>
		/// Creates a new JsonBase object using the given <see cref="CacheContext" />.
		/// The JsonBase object will create items in this context.
		/// </summary>
		/// <param name="ctx">
		/// the <see cref="CacheContext" />
		/// </param>
		public JsonPathReader(CacheContext ctx)
		{
			// Every row item is created through this context, so it is required.
			if (ctx == null)
			{
				throw new ProviderException("JsonBase", "The context must be specified for JsonBase to create items.");
			}
			this.context = ctx;
		}

		/// <summary>
		/// Parses the Json.
		/// </summary>
		/// <param name="json">
		/// value which contains raw Json data
		/// </param>
		/// <param name="root">
		/// the root element for the returned items.
		/// </param>
		public void ReadJsonText(string json, string root)
		{
			// Reads with no mappings and generates names for unmapped elements.
			ReadJsonWithMappings(json, null, root, true);
		}

		/// <summary>
		/// Parses the Json.
		/// </summary>
		/// <param name="json">
		/// value which contains raw Json data
		/// </param>
		/// <param name="names">
		/// mappings for which raw fields to use in the instances
		/// </param>
		/// <param name="root">
		/// the root element for the returned items.
		/// </param>
		/// <param name="generateNames">
		/// specifies whether column names are generated for unmapped elements
		/// </param>
		public void ReadJsonWithMappings(string json, ColumnIndex names, string root, bool generateNames)
		{
			// The single root is wrapped in a list for ProcessInput.
			ItemList2<string> roots = new ItemList2<string>();
			roots.Add(root);
			ProcessInput(json, names, roots, generateNames);
		}

		/// <summary>
		/// Parses the Json.
		/// </summary>
		/// <param name="json">
		/// value which contains raw Json data
		/// </param>
		/// <param name="names">
		/// mappings for which raw fields to use in the instances
		/// </param>
		/// <param name="roots">
		/// different possible roots for the returned items.
		/// </param>
		/// <param name="generateNames">
		/// specifies whether column names are generated for unmapped elements
		/// </param>
		public void ProcessInput(string json, ColumnIndex names, ItemList2<string> roots, bool generateNames)
		{
			// The parser must be configured before any text is read. FlushPendingRow must run
			// afterwards so the last row and the collected rows are pushed.
			InitializeReader(names, roots, generateNames);
			FinishRead(json);
			this.FlushPendingRow();
		}

		/// <summary>
		/// Prepares the reader for the given mappings and roots.
		/// </summary>
		public void InitializeReader(ColumnIndex names, ItemList2<string> roots, bool generateNames)
		{
			// A new parser is built on every call with this object as its handler, and its options
			// are set before any text is read.
			jsonReader = new JsonDocument(this);
			jsonReader.b(false);
			jsonReader.V("CacheContent=False");
			jsonReader.V("TrackNameStackIndexes=True");
			jsonReader.V("FireEndElementBeforeStackUpdate=True");
			jsonReader.V("Charset=" + this.charset);
			// generatedNames exists only when names are generated; BuildColumnIndexes and
			// OnEndToken read it only under generateColumnNames.
			generateColumnNames = generateNames;
			if (generateNames)
			{
				generatedNames = new ColumnIndex();
			}
			// Mapping keys become internal paths that keep a trailing [0]. Their values are
			// lowercased only under case-insensitive, lowercase naming.
			this.elementNames = NormalizeKeys(names, true, null, caseInsensitive && lowerCaseNames);
			// When roots.tG() is 0, "/json" becomes the repeat path; since NormalizePathWithFlags
			// gives every path that prefix, the document top is treated as one repeat.
			if (roots.tG() == 0)
			{
				repeatPaths.Add("/json");
			}
			else
			{
				using (ItemEnumerator<string> it = roots.i())
				{
					while (it.MoveNext())
					{
						string root = it.Current;
						string path = NormalizePath(root);
						if (path.EndsWith("/*"))
						{
							wildcardPaths.Add(path);
						}
						else
						{
							repeatPaths.Add(path);
						}
					}
				}
			}
			// Rows from an earlier read are dropped, but columnIndexes and nameIndexMap are not
			// cleared here.
			rows.Clear();
			repeatRows.Clear();
			results = null;
			valuesAttached = false;
			jsonReader.V("FireEventsOnBrackets=True");
			// These flags must be computed after elementNames and the roots are in place.
			hasSubRepeats = subRepeatPaths.C() > 0;
			hasWildcardRepeats = wildcardPaths.C() > 0;
			hasElementNames = this.elementNames != null && this.elementNames.b() > 0;
			hasArrayAliases = arrayAliases != null && arrayAliases.b() > 0;
			hasRawPaths = rawElementPaths != null && rawElementPaths.b() > 0;
			hasAggregateNames = aggregateNames != null && aggregateNames.b() > 0;
			// StringProcessingOptions=3 is set only when raw strings are off and no JSON-format
			// raw paths are configured. OnStartToken switches it to 0 when it adds a raw path.
			if (!hasRawPaths || rawFormat == RawFormatXml)
			{
				if (!rawStrings)
				{
					jsonReader.V("StringProcessingOptions=3");
				}
			}
		}

		/// <summary>
		/// Parses the Json.
		/// </summary>
		/// <param name="json">
		/// value which contains raw Json data
		/// </param>
		public void FinishRead(string json)
		{
			// An error left over from earlier handler calls is raised before any more text is
			// parsed.
			ThrowPendingError();
			jsonReader.R(json);
			// The check uses a case-sensitive Contains, so only content types containing lowercase
			// "json" pass.
			if (contentType != null && !contentType.Contains("json"))
			{
				throw JsonErrorFactory.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { contentType });
			}
			// A parser failure whose message contains "Invalid JSON" becomes a JSON error with
			// code 500; any other failure is wrapped as a ProviderException with the same code.
			// Errors caught inside handlers do not reach here and stay in pendingError.
			try
			{
				jsonReader.J();
			}
			catch (Exception ex)
			{
				if (StringUtil.sw(ex).Contains("Invalid JSON"))
				{
					throw JsonErrorFactory.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.sw(ex) });
				}
				throw new ProviderException("500", StringUtil.sw(ex));
			}
		}

		/// <summary>
		/// Parses the specified json characters.
		/// </summary>
		/// <param name="cbuf">
		/// value which contains json data
		/// </param>
		/// <param name="off">
		/// the offset
		/// </param>
		/// <param name="len">
		/// the length to include
		/// </param>
		public void ReadChars(char[] cbuf, int off, int len)
		{
			// Chunks are handed straight to the parser, and failures map to the same errors as in
			// FinishRead.
			ThrowPendingError();
			try
			{
				jsonReader.o(cbuf, off, len);
			}
			catch (Exception ex)
			{
				if (StringUtil.sw(ex).Contains("Invalid JSON"))
				{
					throw JsonErrorFactory.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.sw(ex) });
				}
				throw new ProviderException("500", StringUtil.sw(ex));
			}
		}

		/// <summary>
		/// Adds the pending row and pushes the collected rows.
		/// </summary>
		public void FlushPendingRow()
		{
			ThrowPendingError();
			// Values not yet closed by a repeat are copied into a new row, because
			// pendingRowValues is cleared and reused afterwards.
			if (pendingRowValues.f() > 0)
			{
				ObjectList row = new ObjectList();
				row.b(pendingRowValues);
				rows.Add(row);
				pendingRowValues.Clear();
			}
			PushRows();
		}

		public bool IsCaseInsensitive()
		{
			return caseInsensitive;
		}

		public void SetContentType(string value)
		{
			contentType = value;
		}

		public void SetTrackFullPaths(bool value)
		{
			this.trackFullPaths = value;
		}

		/// <summary>
		/// Aliases are normalized with the case settings in force at the time of this call.
		/// </summary>
		public void SetArrayAliases(ColumnIndex aliases)
		{
			arrayAliases = ResolveAliases(aliases);
		}

		public string NormalizePath(string path)
		{
			return NormalizePathWithFlags(path, false);
		}

		/// <summary>
		/// Converts a JSONPath or slash separated path into the internal path form.
		/// </summary>
		public string NormalizePathWithFlags(string path, bool keepTrailingIndex)
		{
			// Empty input yields an empty path, without the "/json" prefix.
			if (path.Length <= 0)
			{
				return "";
			}
			// If converting a "$" path fails, the failure is ignored and the text is normalized as
			// given.
			try
			{
				path = ConvertPath(path, true);
			}
			catch (Exception)
			{
			}
			// Outside brackets, "." and "\" become "/" and a doubled "/" is collapsed. Inside
			// brackets, the text is collected in bracketBuffer and written out when "]" closes it.
			bool inBracket = false;
			int start, index, lastSlash;
			for (int i = 0; i < path.Length; i++)
			{
				if (path[i] == '[')
				{
					inBracket = true;
					bracketBuffer.Truncate(0);
				}
				else if (path[i] == ']')
				{
					inBracket = false;
					// Quoted bracket text is written without brackets, so ['b'] gives b. Text for
					// which StringUtil.aF holds, or the text "i", keeps its brackets; any other
					// text loses them.
					if (path[i - 1] == '\'')
					{
						normalizeBuffer.Append(bracketBuffer.ToString());
					}
					else if (StringUtil.aF(bracketBuffer.ToString()) || bracketBuffer.ToString().ToLower().Equals("i"))
					{
						normalizeBuffer.Append("[").Append(bracketBuffer.ToString()).Append("]");
					}
					else
					{
						normalizeBuffer.Append(bracketBuffer.ToString());
					}
					bracketBuffer.Truncate(0);
				}
				else if (inBracket)
				{
					// A quote inside brackets is kept only when it neither follows "[" nor
					// precedes "]", so enclosing quotes are dropped and inner ones stay.
					if (path[i] != '\'' || path[i - 1] != '[' && path[i + 1] != ']')
					{
						bracketBuffer.Append(path[i]);
					}
				}
				else if (path[i] == '\\' || path[i] == '.')
				{
					normalizeBuffer.Append("/");
				}
				else if (i <= 0 || path[i] != '/' || path[i - 1] != '/')
				{
					normalizeBuffer.Append(path[i]);
				}
			}
			path = normalizeBuffer.ToString();
			// Every result starts with "/" and, unless JsonStreamCore.StartsWithJsonSegment
			// accepts it, with "/json"; a trailing "/" is removed.
			if (!path.StartsWith("/"))
			{
				path = "/" + path;
			}
			if (!JsonStreamCore.StartsWithJsonSegment(path))
			{
				path = "/json" + path;
			}
			if (path.EndsWith("/"))
			{
				path = StringSlicer.T(path, 0, path.Length - 1);
			}
			// Each "[0]" is dropped unless one of these holds: it is trailing and
			// keepTrailingIndex is set, a "[" follows within two characters, a "]" precedes within
			// two characters, or indexBase is 0. With indexBase 1, "/json/a[0]/b" becomes
			// "/json/a/b", while "/json/a[0][1]" keeps both indexes.
			start = 0;
			index = path.IndexOf("[0]");
			normalizeBuffer.Truncate(0);
			while (index > 0)
			{
				normalizeBuffer.Append(StringSlicer.T(path, start, index));
				if (keepTrailingIndex && path.Length == index + 3 || (index + 4 < path.Length && (path[index + 3] == '[' || path[index + 4] == '[') || (index >= 2 && (path[index - 1] == ']' || path[index - 2] == ']') || indexBase == 0)))
				{
					normalizeBuffer.Append("[0]");
				}
				start = index + 3;
				index = path.IndexOf("[0]", start);
				if (index < 0)
				{
					normalizeBuffer.Append(StringSlicer.T(path, start));
				}
			}
			// When no "[0]" was found, the buffer stays empty and the path is kept as it was.
			if (normalizeBuffer.GetLength() > 0)
			{
				path = normalizeBuffer.ToString();
			}
			normalizeBuffer.Truncate(0);
			// Adjacent indexes before the last segment are split into separate segments:
			// "/json/a[0][1]/b" becomes "/json/a[0]/[1]/b". The last segment is left alone.
			lastSlash = path.LastIndexOf('/');
			normalizeBuffer.Append(StringSlicer.T(path, 0, lastSlash).Replace("][", "]/["));
			normalizeBuffer.Append(StringSlicer.T(path, lastSlash));
			path = normalizeBuffer.ToString();
			normalizeBuffer.Truncate(0);
			// Both scratch buffers are shared fields, so they are emptied for the next call.
			bracketBuffer.Truncate(0);
			return path;
		}

		public ColumnIndex ResolveAliases(ColumnIndex aliases)
		{
			// Alias keys are normalized without keeping a trailing [0].
			return NormalizeKeys(aliases, false, null, caseInsensitive && lowerCaseNames);
		}

		/// <summary>
		/// Returns a copy of the mappings with the keys converted into internal paths.
		/// </summary>
		public ColumnIndex NormalizeKeys(ColumnIndex names, bool keepTrailingIndex, ColumnIndex originals, bool lowerValues)
		{
			// Null mappings give an empty table, which leaves the matching has* flag false in
			// InitializeReader.
			if (names == null)
			{
				return new ColumnIndex(1);
			}
			// The capacity is twice the count, raised to the next larger entry of primeCapacities.
			int capacity = names.b() * 2;
			ColumnIndex normalized;
			DictionaryEnumerator it;
			for (int i = 0; i < primeCapacities.Length; i++)
			{
				if (primeCapacities[i] > capacity)
				{
					capacity = primeCapacities[i];
					break;
				}
			}
			normalized = new ColumnIndex(capacity);
			it = names.C();
			while (it.XtN())
			{
				string key = (string)it.XtX();
				string value = (string)names.T(key);
				string path = NormalizePathWithFlags(key, keepTrailingIndex);
				normalized.Y(path, lowerValues ? value.ToLower() : value);
				// When originals is given, keys containing "[0]" after their first character are
				// recorded under their normalized path, so the original spelling can still be
				// found.
				if (originals != null && key.IndexOf("[0]") > 0)
				{
					originals.Y(path, key);
				}
			}
			return normalized;
		}

		/// <summary>
		/// Once a sink is set, PushRows hands rows to it instead of calling context.Pu().
		/// </summary>
		public void SetSink(IRowEmitter value)
		{
			sink = value;
		}

		public void SetRepeatNames(bool value)
		{
			emitRepeatName = value;
		}

		public void SetEmitRepeatOrder(bool value)
		{
			emitRepeatOrder = value;
		}

		private void ThrowPendingError()
		{
			// A ProviderException is rethrown unchanged; anything else is wrapped with its message
			// text.
			if (pendingError != null)
			{
				if (pendingError is ProviderException)
				{
					throw (ProviderException)pendingError;
				}
				throw new ProviderException("JSON parsing error.", StringUtil.sw(pendingError));
			}
		}

		private ColumnIndex BuildColumnIndexes()
		{
			// Each slot gets the name from the first mapping table that holds its path, then its
			// generated name, and otherwise the path itself.
			DictionaryEnumerator it = nameIndexMap.C();
			while (it.XtN())
			{
				string path = (string)it.XtX();
				int index = (int)nameIndexMap.T(path);
				string name;
				if (hasElementNames && elementNames.ContainsKey(path))
				{
					name = (string)elementNames.T(path);
				}
				else if (hasArrayAliases && arrayAliases.ContainsKey(path))
				{
					name = (string)arrayAliases.T(path);
				}
				else if (hasRawPaths && rawElementPaths.ContainsKey(path))
				{
					name = (string)rawElementPaths.T(path);
				}
				else if (hasAggregateNames && aggregateNames.ContainsKey(path))
				{
					name = (string)aggregateNames.T(path);
				}
				else if (generateColumnNames && generatedNames.ContainsKey(path))
				{
					name = (string)generatedNames.T(path);
				}
				else
				{
					name = path;
				}
				// After case handling, namespacePrefix is added to names that have no colon. Names
				// are lowercased when lowerCaseNames applies to a case-insensitive reader.
				if (!IsCaseInsensitive())
				{
					name = StringUtil.aR(name);
				}
				if (!StringUtil.IsNullOrEmpty(namespacePrefix) && name.IndexOf(':') < 0)
				{
					name = namespacePrefix + ":" + name;
				}
				if (lowerCaseNames && IsCaseInsensitive())
				{
					name = name.ToLower();
				}
				// A name already bound to another slot is prefixed with "dupe:" once. If "id"
				// belongs to slot 0 and another path also resolves to "id" for slot 3, slot 3
				// becomes "dupe:id"; a slot whose "dupe:" name is also taken gets no entry.
				lock (columnIndexes)
				{
					while (!name.StartsWith("dupe:") && columnIndexes.ContainsKey(name) && index != (int)columnIndexes.T(name))
					{
						name = "dupe:" + name;
					}
					if (!columnIndexes.ContainsKey(name))
					{
						columnIndexes.Y(name, index);
					}
				}
			}
			return columnIndexes;
		}

		private void AttachArrayValues()
		{
			// This guard adds the values once per set of rows; PushRows resets it after each page.
			if (valuesAttached)
			{
				return;
			}
			// Every row receives every value collected outside repeats and, when aggregate names
			// exist, the document-level aggregated text.
			for (int i = 0; i < rows.f(); i++)
			{
				DictionaryEnumerator it = arrayValues.R();
				while (it.XtN())
				{
					string key = (string)it.XtX();
					foreach (string value in arrayValues.J(key))
					{
						StoreValue((ObjectList)rows.f(i), key, value);
					}
				}
				if (hasAggregateNames)
				{
					it = elementValues.R();
					while (it.XtN())
					{
						string aggregateKey = (string)it.XtX();
						StoreValue((ObjectList)rows.f(i), aggregateKey, elementValues.J(aggregateKey).ToString());
					}
				}
			}
			valuesAttached = true;
		}

		private void PushRows()
		{
			// Batching applies only with a sink and a positive pageSize. Items are then collected
			// into results and passed to the sink in one EmitRows call.
			bool batched = sink != null && pageSize > 0;
			AttachArrayValues();
			ColumnIndex columns = BuildColumnIndexes();
			if (batched)
			{
				results = new ItemList2<ConnectionProperties2>();
			}
			// Case-insensitive items hold the row and the shared column table. Otherwise each
			// column is copied by name into a separate values object, skipping slots at or beyond
			// the row's length, which happens when a column first appeared after the row was
			// built.
			for (int i = 0; i < rows.f(); i++)
			{
				ConnectionProperties2 item;
				if (batched)
				{
					item = this.context.Pe();
				}
				else
				{
					item = this.context.Pr();
				}
				if (IsCaseInsensitive())
				{
					item.dm(true);
					item.dA((ObjectList)rows.f(i));
					item.dF(columns);
				}
				else
				{
					item.dG("*");
					ConnectionProperties2 values = this.context.Pe();
					DictionaryEnumerator it = columns.C();
					ObjectList row = (ObjectList)rows.f(i);
					int size = row.f();
					while (it.XtN())
					{
						string name = (string)it.XtX();
						int index = (int)columns.T(name);
						if (index < size)
						{
							if (row.f(index) is ObjectList)
							{
								values.cv(name, (ObjectList)row.f(index));
							}
							else
							{
								values.cH(name, (string)row.f(index));
							}
						}
					}
					item.dI(values);
				}
				// Without a sink, context.Pu() is called for each row; an unbatched sink gets each
				// row through EmitRow with the context.
				if (sink == null)
				{
					this.context.Pu();
				}
				else if (!batched)
				{
					sink.EmitRow(this.context);
				}
				else
				{
					results.Add(item);
				}
			}
			if (batched)
			{
				sink.EmitRows(results);
			}
			// With paging, pushed rows are dropped and the attached-values guard is reset, so the
			// next page receives the outside values again.
			if (pageSize > 0)
			{
				rows.Clear();
				valuesAttached = false;
			}
		}

		/// <summary>
		/// Gets the generated items after parsing has completed.
		/// </summary>
		/// <returns>
		/// instances of generated items
		/// </returns>
		public ItemList2<ConnectionProperties2> GetRecords()
		{
			// A non-empty result list, from a batched push or an earlier call, is returned as is,
			// before any pending error is checked.
			if (results != null && results.tG() > 0)
			{
				return results;
			}
			ThrowPendingError();
			ColumnIndex columns;
			// Rows are flushed the same way as in FlushPendingRow, but the items are only returned
			// and never sent to a sink or to context.Pu().
			if (pendingRowValues.f() > 0)
			{
				ObjectList pending = new ObjectList();
				pending.b(pendingRowValues);
				rows.Add(pending);
				pendingRowValues.Clear();
			}
			AttachArrayValues();
			columns = BuildColumnIndexes();
			results = new ItemList2<ConnectionProperties2>();
			for (int i = 0; i < rows.f(); i++)
			{
				ConnectionProperties2 item = this.context.Pe();
				if (IsCaseInsensitive())
				{
					item.dm(true);
					item.dA((ObjectList)rows.f(i));
					item.dF(columns);
				}
				else
				{
					DictionaryEnumerator it = columns.C();
					ObjectList row = (ObjectList)rows.f(i);
					int size = row.f();
					while (it.XtN())
					{
						string name = (string)it.XtX();
						int index = (int)columns.T(name);
						if (index < size)
						{
							if (row.f(index) is ObjectList)
							{
								item.cv(name, (ObjectList)row.f(index));
							}
							else
							{
								item.cH(name, (string)row.f(index));
							}
						}
					}
				}
				results.Add(item);
			}
			return results;
		}

		/// <summary>
		/// Builds a column name from the current path, taken relative to the repeat: the path after
		/// the repeat path's last "/", without its first segment. Outside a repeat, or at the
		/// repeat element itself, the name stays "/", which becomes a single pathSeparator.
		/// </summary>
		private string BuildColumnName()
		{
			string name = "/";
			char[] chars;
			int count;
			if (inSubRepeat)
			{
				if (subRepeatPath.Length <= pathBuffer.GetLength())
				{
					name = StringSlicer.i(pathBuffer, this.repeatPath.Length + 1);
				}
			}
			else if (inRepeat)
			{
				string path = this.trackFullPaths ? fullPathBuffer.ToString() : pathBuffer.ToString();
				int repeatSlash = this.repeatPath.LastIndexOf('/');
				int pathSlash = path.LastIndexOf('/');
				if (pathSlash > repeatSlash && pathSlash != path.Length - 1)
				{
					name = StringSlicer.T(path, repeatSlash + 1);
					name = StringSlicer.T(name, name.IndexOf('/') + 1);
					// Leading bracketed groups, and the "/" after each one, are stripped so the
					// name does not begin with an element number.
					if (skipLeadingIndexes)
					{
						while (name.IndexOf('[') == 0)
						{
							name = StringSlicer.T(name, name.IndexOf(']') + 1);
							if (name.IndexOf('/') == 0)
							{
								name = StringSlicer.T(name, 1);
							}
						}
					}
				}
			}
			// Each "/" becomes pathSeparator, "[" becomes pathSeparator, and "]" is dropped unless
			// keepBrackets is set. A backslash before "/" keeps a literal slash. So author/name
			// gives author_name, tags[1] gives tags_1, and a\/b gives a/b.
			chars = new char[name.Length];
			count = 0;
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (c == '/' || c == '\\')
				{
					if (count == 0 || chars[count - 1] != '\\')
					{
						chars[count] = c == '\\' ? '\\' : pathSeparator;
						count++;
					}
					else
					{
						count--;
						chars[count] = c;
						count++;
					}
				}
				else if (c == '[' && !keepBrackets)
				{
					chars[count] = pathSeparator;
					count++;
				}
				else if (c != ']' || keepBrackets)
				{
					chars[count] = c;
					count++;
				}
			}
			return new string(chars, 0, count);
		}

		/// <summary>
		/// A value for which jsonReader.U() returns 5 counts as null: valueReady stays true and
		/// only a delimiter may be added. Raw JSON capture keeps the text as given; with JSON raw
		/// paths configured and raw strings off, other text passes through StringUtil.Iv first.
		/// </summary>
		public void OnValue(string text)
		{
			if (pendingError != null)
			{
				return;
			}
			try
			{
				string value = "";
				if (!capturingRaw || rawFormat == RawFormatXml)
				{
					if (jsonReader.U() == 5)
					{
						value = null;
						valueReady = true;
					}
					else
					{
						if (!hasRawPaths || rawFormat == RawFormatXml || rawStrings)
						{
							value = text;
						}
						else
						{
							value = StringUtil.Iv(text, true);
						}
						valueReady = false;
					}
				}
				else if (rawFormat == RawFormatJson)
				{
					value = text;
				}
				// Successive pieces are joined with the delimiter, so "a" then "b" give "a,b"; in
				// delimited array mode this is how entries accumulate.
				if (currentValue.GetLength() > 0)
				{
					currentValue.Append(delimiter);
				}
				if (value != null)
				{
					currentValue.Append(value);
				}
			}
			catch (Exception ex)
			{
				pendingError = ex;
			}
		}

		public void OnStartToken(string token)
		{
			if (pendingError != null)
			{
				return;
			}
			try
			{
				// With paging, a full page of rows is pushed before another element starts.
				if (inRepeat && pageSize > 0 && rows.f() == pageSize)
				{
					PushRows();
				}
				string wildcardPath = "";
				// The stacks are grown before depth can step past their last slot.
				if (depth == fullPathLengths.Length - 1)
				{
					GrowPathStacks();
				}
				int level = jsonReader.x() - 1;
				// Inside an array, pathBuffer gets the fixed "[i]" while fullPathBuffer gets the
				// number from jsonReader.w(level - 1), so all elements share one pattern path but
				// keep distinct full paths. When IsParentArray holds, a "/" goes in first.
				if (IsInsideArray(level))
				{
					int index = jsonReader.w(level - 1);
					if (this.trackFullPaths)
					{
						if (token.Equals("["))
						{
							depth++;
							fullPathLengths[depth] = fullPathBuffer.GetLength();
							pathLengths[depth] = pathBuffer.GetLength();
							if (hasWildcardRepeats)
							{
								repeatPathLengths[depth] = repeatPathBuffer.GetLength();
							}
							if (IsParentArray(level))
							{
								fullPathBuffer.Append("/");
								pathBuffer.Append("/");
								if (hasWildcardRepeats)
								{
									repeatPathBuffer.Append("/");
								}
							}
							fullPathBuffer.Append("[").Append(index).Append("]");
							pathBuffer.Append("[i]");
							if (hasWildcardRepeats)
							{
								repeatPathBuffer.Append("[i]");
							}
						}
						else if (IsParentArray(level))
						{
							depth++;
							fullPathLengths[depth] = fullPathBuffer.GetLength();
							fullPathBuffer.Append("/").Append("[").Append(index).Append("]");
							pathLengths[depth] = pathBuffer.GetLength();
							pathBuffer.Append("/[i]");
							if (hasWildcardRepeats)
							{
								repeatPathLengths[depth] = repeatPathBuffer.GetLength();
								repeatPathBuffer.Append("/[i]");
							}
						}
						else if (index >= indexBase && !fullPathBuffer.ToString().Equals(this.repeatPath))
						{
							// An object whose number is at or above indexBase extends only
							// fullPathBuffer, and not at the repeat path. OnEndToken pops under a
							// matching condition, and the two must stay in step for PopPath to
							// restore the right lengths.
							depth++;
							fullPathLengths[depth] = fullPathBuffer.GetLength();
							if (!fullPathBuffer.ToString().Equals(subRepeatPath))
							{
								fullPathBuffer.Append("[").Append(index).Append("]");
							}
							pathLengths[depth] = pathBuffer.GetLength();
							if (hasWildcardRepeats)
							{
								repeatPathLengths[depth] = repeatPathBuffer.GetLength();
							}
						}
					}
					if (inRepeat && token.Equals("["))
					{
						repeatDepth++;
					}
					// With an array limit inside a repeat, limitDepth marks the level whose number
					// OnEndToken compares with arrayLimit.
					if (arrayLimit >= 0 && inRepeat && !this.repeatPath.Equals(pathBuffer.ToString()))
					{
						limitDepth = level - 1;
						if (jsonReader.w(limitDepth) < arrayLimit && token.Equals("["))
						{
							limitDepth = level;
						}
					}
				}
				else if (!token.Equals("{") && !token.Equals("["))
				{
					if (hasWildcardRepeats)
					{
						wildcardPath = (this.trackFullPaths ? fullPathBuffer : pathBuffer) + "/*";
					}
					depth++;
					pathLengths[depth] = pathBuffer.GetLength();
					pathBuffer.Append("/").Append(token);
					if (this.trackFullPaths)
					{
						fullPathLengths[depth] = fullPathBuffer.GetLength();
						fullPathBuffer.Append("/").Append(token);
					}
					if (hasWildcardRepeats)
					{
						repeatPathLengths[depth] = repeatPathBuffer.GetLength();
						repeatPathBuffer.Append("/").Append(token);
					}
					// aggregatePath follows the latest named element and is restored by PopPath.
					if (hasAggregateNames)
					{
						aggregatePath = this.trackFullPaths ? fullPathBuffer.ToString() : pathBuffer.ToString();
					}
				}
				else
				{
					if (token.Equals("["))
					{
						if (arrayLimit >= 0 && inRepeat)
						{
							if (limitDepth < 0 || jsonReader.w(limitDepth) < arrayLimit)
							{
								if (!this.repeatPath.Equals(pathBuffer.ToString()))
								{
									limitDepth = level;
								}
							}
						}
						// Each array's relative column name is recorded once, together with
						// whether it lay inside a repeat. The bare-separator name of the repeat
						// root itself is skipped.
						if (recordArrayPaths)
						{
							string arrayPath = BuildColumnName();
							if (!arrayPaths.ContainsKey(arrayPath))
							{
								if (arrayPath.Length != 1 || arrayPath[0] != pathSeparator)
								{
									arrayPaths.x(arrayPath, inRepeat);
								}
							}
						}
					}
					// repeatDepth counts containers opened at or below the repeat path, and the
					// rawDepth test compares against it.
					if (inRepeat && pathBuffer.GetLength() >= this.repeatPath.Length)
					{
						repeatDepth++;
					}
				}
				// Repeat entry is tested only outside a repeat, so deeper matches are ignored
				// until CloseRepeat ends the current repeat.
				if (!inRepeat)
				{
					if (hasWildcardRepeats && wildcardPaths.Contains(wildcardPath))
					{
						wildcardRepeatPath = wildcardPath;
						repeatPathBuffer.Truncate(0);
						repeatPathLengths = new int[fullPathLengths.Length];
						for (int i = 0; i <= depth; i++)
						{
							repeatPathLengths[i] = fullPathLengths[i];
						}
						repeatPathBuffer.Append(wildcardPath);
						this.repeatPath = pathBuffer.ToString();
						inRepeat = true;
						repeatName = token;
						repeatDepth = 0;
					}
					else if (repeatPaths.Contains(pathBuffer.ToString()) || this.trackFullPaths && repeatPaths.Contains(fullPathBuffer.ToString()))
					{
						// An exact root may match either the pattern or the full path. On entry,
						// fullPathBuffer is reset to the pattern path and its length stack, so
						// element numbers above the repeat never appear in column names.
						inRepeat = true;
						// For an array root, the repeat name comes from GetRepeatName.
						repeatName = token.Equals("[") ? GetRepeatName() : token;
						repeatDepth = 0;
						this.repeatPath = pathBuffer.ToString();
						if (this.trackFullPaths)
						{
							fullPathBuffer.Truncate(0);
							fullPathBuffer.Append(pathBuffer);
							fullPathLengths = new int[pathLengths.Length];
							for (int i = 0; i <= depth; i++)
							{
								fullPathLengths[i] = pathLengths[i];
							}
						}
					}
				}
				if (hasSubRepeats && subRepeatPaths.Contains(pathBuffer.ToString()))
				{
					inSubRepeat = true;
					subRepeatPath = pathBuffer.ToString();
				}
				// At rawDepth + 1 containers below the repeat, the path is registered as a raw
				// path under its generated column name. String processing then switches to option
				// 0 for the rest of the read.
				if (rawDepth >= 0 && repeatDepth == rawDepth + 1 && !capturingRaw)
				{
					if (rawElementPaths == null)
					{
						rawElementPaths = new ColumnIndex();
					}
					if (!rawElementPaths.ContainsKey(pathBuffer.ToString()))
					{
						hasRawPaths = true;
						jsonReader.V("StringProcessingOptions=0");
						rawElementPaths.Y(pathBuffer.ToString(), BuildColumnName());
					}
				}
				// Capture starts when the pattern path or the wildcard path is a raw path;
				// rawStartDepth is one level higher for automatically added paths. The writer for
				// the configured format is created once and cleared for each capture.
				if (hasRawPaths && !capturingRaw && inRepeat)
				{
					if (rawElementPaths.ContainsKey(pathBuffer.ToString()) || rawElementPaths.ContainsKey(repeatPathBuffer.ToString()))
					{
						capturingRaw = true;
						rawStartDepth = level;
						if (rawDepth >= 0 && repeatDepth == rawDepth + 1)
						{
							rawStartDepth--;
						}
						if (rawFormat == RawFormatXml)
						{
							if (rawXmlWriter == null)
							{
								rawXmlWriter = new XPathXmlWriter();
							}
							else
							{
								rawXmlWriter.Clear();
							}
							rawXmlWriter.SetDeclaration(false);
							rawXmlWriter.SetRowMode(true);
						}
						else if (rawFormat == RawFormatJson)
						{
							if (rawJsonTree == null)
							{
								rawJsonTree = new JsonNodeTree();
							}
							else
							{
								rawJsonTree.Clear();
							}
							rawJsonTree.SetRowMode(true);
							rawJsonTree.SetIndent(indentRaw);
						}
					}
				}
				if (fieldSetter != null)
				{
					fieldSetter.SetField(fullPathBuffer);
				}
				// Text still waiting when a container opens, such as entries gathered in delimited
				// mode, is stored first under the enclosing element's name. In the case tested on
				// fullPathBuffer, that name is cut at its last pathSeparator, so tags_2 becomes
				// tags.
				if (currentValue.GetLength() > 0)
				{
					if (token.Equals("{") || token.Equals("["))
					{
						string columnName = BuildColumnName();
						if (this.trackFullPaths && fullPathBuffer.Y(fullPathBuffer.GetLength() - 1) == ']')
						{
							columnName = StringSlicer.T(columnName, 0, columnName.LastIndexOf(pathSeparator));
						}
						AddValue(columnName, currentValue.ToString());
					}
				}
				valueReady = true;
			}
			catch (Exception ex)
			{
				pendingError = ex;
			}
		}

		/// <summary>
		/// The arguments span from just after the last "/" of fullPathBuffer to its last "[".
		/// </summary>
		private string GetRepeatName()
		{
			return StringSlicer.i(fullPathBuffer, fullPathBuffer.LastIndexOf2("/") + 1, fullPathBuffer.LastIndexOf2("["));
		}

		/// <summary>
		/// Container closes ("]", "}" and "json") pop paths, end repeats, update the snapshot and
		/// return early. Value ends resolve a column name, store or aggregate the text, and reset
		/// currentValue.
		/// </summary>
		public void OnEndToken(string token)
		{
			if (pendingError != null)
			{
				return;
			}
			if (fieldSetter != null)
			{
				fieldSetter.SetFieldValue(fullPathBuffer, currentValue.ToString());
			}
			int level = jsonReader.x() - 1;
			bool overLimit = false;
			// Once the number at limitDepth reaches arrayLimit, value text is discarded; the limit
			// ends when that array closes.
			if (limitDepth >= 0)
			{
				if (jsonReader.w(limitDepth) >= arrayLimit)
				{
					overLimit = true;
					currentValue.Truncate(0);
					valueReady = true;
				}
				if (token.Equals("]") && level == limitDepth)
				{
					limitDepth = -1;
				}
			}
			string tokenName;
			bool arrayValue;
			string path, fullPath, orderName;
			if (token.Equals("]") || token.Equals("}") || token.Equals("json"))
			{
				if (IsInsideArray(level))
				{
					try
					{
						// With recordEmptyArrayObjects, an object close right after a "[" last
						// token stores null under its name. A ProviderException here is ignored,
						// so the close still pops its path.
						if (recordEmptyArrayObjects && !overLimit && token.Equals("}") && lastToken.Equals("["))
						{
							string name = BuildColumnName();
							AddValue(name, null);
							if (emitRepeatOrder)
							{
								AddValue("json:repeatElementOrder", name);
							}
						}
					}
					catch (ProviderException)
					{
					}
					// For arrays inside arrays, any raw capture is written out before the pop.
					if (this.trackFullPaths && IsParentArray(level))
					{
						if (capturingRaw)
						{
							try
							{
								WriteRawValue(null, false);
							}
							catch (Exception ex)
							{
								pendingError = ex;
							}
						}
						PopPath();
					}
					else
					{
						// In delimited mode, an array close that directly follows an entry (empty
						// lastEndToken) stores the joined entry text under the array's name.
						if (token.Equals("]"))
						{
							if (arrayMode == ArrayModeDelimited && StringUtil.IsNullOrEmpty(lastEndToken))
							{
								try
								{
									AddValue(BuildColumnName(), currentValue.ToString());
								}
								catch (Exception ex)
								{
									pendingError = ex;
								}
							}
							if (capturingRaw && this.trackFullPaths)
							{
								try
								{
									WriteRawValue(null, false);
								}
								catch (Exception ex)
								{
									pendingError = ex;
								}
							}
						}
						// Repeats are not closed while raw capture runs, so the captured subtree
						// stays in one value.
						if (!capturingRaw)
						{
							try
							{
								if (CloseRepeat(token))
								{
									valueReady = true;
								}
							}
							catch (Exception ex)
							{
								pendingError = ex;
							}
						}
						// Mirrors the push condition in OnStartToken.
						if (this.trackFullPaths && (token.Equals("]") || jsonReader.w(level - 1) >= indexBase && !fullPathBuffer.ToString().Equals(this.repeatPath)))
						{
							PopPath();
						}
					}
				}
				else if (level == 0)
				{
					// The outermost close finishes raw capture, closes the repeat, pushes a page
					// when paging, and pops the root.
					try
					{
						if (capturingRaw)
						{
							try
							{
								WriteRawValue(null, false);
							}
							catch (Exception rawEx)
							{
								pendingError = rawEx;
							}
						}
						if (CloseRepeat(token))
						{
							valueReady = true;
						}
						if (pageSize > 0)
						{
							PushRows();
						}
						PopPath();
					}
					catch (Exception ex)
					{
						pendingError = ex;
					}
				}
				// Mirrors the increments in OnStartToken. An object close inside an array is not
				// counted, and outside a repeat the count resets to -1.
				if (inRepeat)
				{
					if (pathBuffer.GetLength() >= this.repeatPath.Length && (!token.Equals("}") || !IsInsideArray(level)))
					{
						repeatDepth--;
					}
				}
				else
				{
					repeatDepth = -1;
				}
				// lastArrayIndex keeps the number of a closed array and is -1 otherwise;
				// WriteRawValue reads it.
				lastToken = level > 0 ? jsonReader.S(level - 1) : "";
				lastDepth = level - 1;
				lastEndToken = token;
				if (token.Equals("]"))
				{
					lastArrayIndex = jsonReader.w(level);
					return;
				}
				lastArrayIndex = -1;
				return;
			}
			// An empty token marks an unnamed end whose name comes from jsonReader.S(level);
			// arrayValue is set when that name is "[".
			tokenName = StringUtil.IsNullOrEmpty(token) ? jsonReader.S(level) : token;
			arrayValue = StringUtil.IsNullOrEmpty(token) && tokenName.Equals("[");
			path = pathBuffer.ToString();
			fullPath = this.trackFullPaths ? fullPathBuffer.ToString() : path;
			orderName = "";
			// Over the limit nothing is stored, but the path and the snapshot are updated as for a
			// normal end.
			if (overLimit)
			{
				if (!arrayValue)
				{
					PopPath();
					lastToken = tokenName;
					lastDepth = level;
				}
				else
				{
					lastToken = level > 0 ? jsonReader.S(level - 1) : "";
					lastDepth = level - 1;
				}
				lastEndToken = token;
				return;
			}
			try
			{
				string columnName = null;
				// Columns are chosen in this order: element mapping on the full path, array alias
				// on the pattern path, aggregate, indexed element mapping "path[n]", then the
				// sub-repeat, wildcard and generated names.
				if (hasElementNames && elementNames.ContainsKey(fullPath))
				{
					// In delimited mode unnamed entries are skipped here, so the mapping applies
					// once, at the named end, with the joined text.
					if (arrayMode != ArrayModeDelimited || !StringUtil.IsNullOrEmpty(token))
					{
						columnName = MapValue(elementNames, fullPath, arrayValue);
						if (emitRepeatOrder)
						{
							orderName = (string)elementNames.T(fullPath);
						}
					}
				}
				else if (hasArrayAliases && arrayAliases.ContainsKey(path))
				{
					// The alias is skipped for an end at the same level with the same token as the
					// previous end.
					if (lastDepth != level || !lastToken.Equals(token))
					{
						columnName = MapValue(arrayAliases, path, arrayValue);
						if (emitRepeatOrder)
						{
							orderName = (string)arrayAliases.T(path);
						}
					}
				}
				else
				{
					bool aggregated = false;
					if (hasAggregateNames)
					{
						// Aggregated text is appended under its column at the narrowest active
						// scope: sub-repeat, repeat, or document. columnName is then set to null,
						// so nothing reaches the row here, and CloseRepeat or AttachArrayValues
						// adds the totals later. Two values a and b in one repeat give "a,b".
						if (aggregateNames.ContainsKey(aggregatePath) || (aggregateNames.ContainsKey(path) && !excludedAggregatePaths.ContainsKey(path) || !StringUtil.IsNullOrEmpty(wildcardRepeatPath) && aggregateNames.ContainsKey(repeatPathBuffer.ToString())))
						{
							aggregated = true;
							if (lastDepth != level || !lastToken.Equals(token) || (arrayMode == ArrayModeDelimited && lastEndToken.Equals("]")))
							{
								columnName = aggregatePath;
								if (!StringUtil.IsNullOrEmpty(wildcardRepeatPath) && aggregateNames.ContainsKey(repeatPathBuffer.ToString()))
								{
									columnName = (string)aggregateNames.T(repeatPathBuffer.ToString());
								}
								else if (StringUtil.IsNullOrEmpty((string)aggregateNames.T(aggregatePath)))
								{
									// When the aggregate mapping's name is empty, the pattern path
									// becomes the key.
									columnName = path;
								}
								if (!arrayValue || arrayMode != ArrayModeDelimited)
								{
									if (inSubRepeat)
									{
										if (recordRepeatValues.ContainsKey(columnName))
										{
											recordRepeatValues.J(columnName).Append(delimiter).Append(currentValue.ToString());
										}
										else
										{
											recordRepeatValues.x(columnName, new TextBuffer(currentValue.ToString()));
										}
									}
									else if (inRepeat)
									{
										if (repeatElementValues.ContainsKey(columnName))
										{
											repeatElementValues.J(columnName).Append(delimiter).Append(currentValue.ToString());
										}
										else
										{
											repeatElementValues.x(columnName, new TextBuffer(currentValue.ToString()));
										}
									}
									else if (elementValues.ContainsKey(columnName))
									{
										elementValues.J(columnName).Append(delimiter).Append(currentValue.ToString());
									}
									else
									{
										elementValues.x(columnName, new TextBuffer(currentValue.ToString()));
									}
								}
								columnName = null;
							}
						}
					}
					if (!aggregated)
					{
						// Indexed mappings give one array entry its own column: for example, key
						// "/json/a/b[2]" for the entry where jsonReader.w(level) is 2.
						if (arrayValue && hasElementNames && elementNames.ContainsKey(fullPath + "[" + jsonReader.w(level) + "]"))
						{
							columnName = MapValue(elementNames, fullPath + "[" + jsonReader.w(level) + "]", arrayValue);
							if (emitRepeatOrder)
							{
								orderName = (string)elementNames.T(fullPath + "[" + jsonReader.w(level) + "]");
							}
						}
						else if (arrayValue && hasElementNames && elementNames.ContainsKey(path + "[" + jsonReader.w(level) + "]"))
						{
							columnName = MapValue(elementNames, path + "[" + jsonReader.w(level) + "]", arrayValue);
							if (emitRepeatOrder)
							{
								orderName = (string)elementNames.T(path + "[" + jsonReader.w(level) + "]");
							}
						}
						else if (inSubRepeat && hasElementNames && elementNames.ContainsKey(path))
						{
							columnName = path;
							if (emitRepeatOrder)
							{
								orderName = (string)elementNames.T(path);
							}
						}
						else if (inRepeat && hasElementNames && !StringUtil.IsNullOrEmpty(wildcardRepeatPath) && elementNames.ContainsKey(repeatPathBuffer.ToString()))
						{
							columnName = repeatPathBuffer.ToString();
							if (emitRepeatOrder)
							{
								orderName = (string)elementNames.T(repeatPathBuffer.ToString());
							}
						}
						else if (generateColumnNames && inRepeat && !capturingRaw)
						{
							// Generated names apply inside a repeat when not capturing raw, except
							// right after an object close that did not follow "[".
							if (!lastEndToken.Equals("}") || lastToken.Equals("["))
							{
								// When repeatPaths.C() is 1, the slot is keyed by the full or
								// pattern path. generatedNames maps that key to the relative name
								// from BuildColumnName, registered once per key, or per entry in
								// indexed mode.
								if (repeatPaths.C() == 1)
								{
									if (this.trackFullPaths && !skipLeadingIndexes)
									{
										columnName = fullPath;
									}
									else
									{
										columnName = path;
									}
									if (!generatedNames.ContainsKey(columnName) || arrayValue && arrayMode == ArrayModeWithIndex)
									{
										string generated = BuildColumnName();
										if (!tokenName.Equals("["))
										{
											// For a positive parent number, as many trailing
											// characters as pathSeparator plus that number are
											// cut: for number 2 the suffix "_2" is two characters.
											int parentIndex = jsonReader.w(level - 1);
											if (parentIndex > 0)
											{
												suffixBuffer.Truncate(0);
												suffixBuffer.Append(pathSeparator).Append(parentIndex);
												generated = StringSlicer.T(generated, 0, generated.Length - suffixBuffer.GetLength());
											}
										}
										if (!IsCaseInsensitive())
										{
											generated = StringUtil.aR(generated);
										}
										if (arrayValue && arrayMode == ArrayModeWithIndex)
										{
											generatedNames.Y(columnName + pathSeparator.ToString() + jsonReader.w(level), generated + pathSeparator.ToString() + jsonReader.w(level));
										}
										else
										{
											generatedNames.Y(columnName, generated);
										}
									}
									if (emitRepeatOrder)
									{
										orderName = BuildColumnName();
										if (!IsCaseInsensitive())
										{
											orderName = StringUtil.aR(orderName);
										}
									}
								}
								else
								{
									// Otherwise the relative name itself is the slot key, so
									// elements with the same relative name under different roots
									// share one column.
									columnName = BuildColumnName();
									if (!tokenName.Equals("["))
									{
										int parentIndex = jsonReader.w(level - 1);
										if (parentIndex > 0)
										{
											suffixBuffer.Truncate(0);
											suffixBuffer.Append(pathSeparator).Append(parentIndex);
											columnName = StringSlicer.T(columnName, 0, columnName.Length - suffixBuffer.GetLength());
										}
									}
									if (!IsCaseInsensitive())
									{
										columnName = StringUtil.aR(columnName);
									}
									if (emitRepeatOrder)
									{
										orderName = columnName;
									}
								}
							}
						}
					}
				}
				// During raw capture the value goes to the raw writer instead of a column.
				if (capturingRaw)
				{
					WriteRawValue(token, arrayValue);
				}
				else if (!StringUtil.IsNullOrEmpty(columnName))
				{
					if (arrayMode == ArrayModeDelimited)
					{
						// In delimited mode only named ends store a value. A textless repeat of
						// the previous end at the same level after "]" is skipped, as is a
						// textless end of the sub-repeat element itself.
						if (!StringUtil.IsNullOrEmpty(token) && (!valueReady || lastDepth != level || !lastToken.Equals(token) || !lastEndToken.Equals("]")) && (!inSubRepeat || !valueReady || !path.Equals(subRepeatPath) || !path.EndsWith(token)))
						{
							AddValue(columnName, valueReady ? null : currentValue.ToString());
							if (emitRepeatOrder)
							{
								AddValue("json:repeatElementOrder", orderName);
							}
						}
					}
					else
					{
						// In indexed mode, the column and order names gain the separator and the
						// entry's number; entries 0 and 1 of tags give tags_0 and tags_1.
						if (arrayValue && arrayMode == ArrayModeWithIndex)
						{
							columnName = columnName + pathSeparator.ToString() + jsonReader.w(level);
							if (emitRepeatOrder)
							{
								orderName = orderName + pathSeparator.ToString() + jsonReader.w(level);
							}
						}
						// A repeated end at the same level with the same token is stored only for
						// an array entry, or when its name equals the previous end token.
						if (arrayValue || lastDepth != level || !lastToken.Equals(token) || tokenName.Equals(lastEndToken))
						{
							string value = valueReady ? null : currentValue.ToString();
							if (!inSubRepeat || value != null || !path.Equals(subRepeatPath) || !path.EndsWith(token))
							{
								AddValue(columnName, valueReady ? null : currentValue.ToString());
								if (emitRepeatOrder)
								{
									AddValue("json:repeatElementOrder", orderName);
								}
							}
						}
					}
				}
				// A named end may close the repeat or sub-repeat it belongs to.
				if (tokenName.Equals(token))
				{
					CloseRepeat(token);
				}
			}
			catch (Exception ex)
			{
				pendingError = ex;
			}
			// In delimited and indexed modes, unnamed entries keep their text so it can join with
			// later entries; every other end starts fresh.
			if (!token.Equals("") || capturingRaw || arrayMode == ArrayModeEachEntry)
			{
				currentValue.Truncate(0);
				valueReady = true;
			}
			// Unnamed array entries never pushed a depth entry, so only other ends pop.
			if (!arrayValue)
			{
				PopPath();
				lastToken = tokenName;
				lastDepth = level;
			}
			else
			{
				lastToken = level > 0 ? jsonReader.S(level - 1) : "";
				lastDepth = level - 1;
			}
			lastEndToken = token;
		}

		/// <summary>
		/// Outside a repeat, the value is kept under its mapped name in arrayValues and null is
		/// returned, so it is later added to every row instead of the pending row. Inside a repeat,
		/// the path itself is the slot key. A delimited array value replaces earlier text for that
		/// name.
		/// </summary>
		private string MapValue(ColumnIndex names, string path, bool arrayValue)
		{
			if (!inRepeat)
			{
				string name = (string)names.T(path);
				if (!arrayValues.ContainsKey(name))
				{
					arrayValues.x(name, new ItemList<string>());
				}
				else if (arrayValue && arrayMode == ArrayModeDelimited)
				{
					arrayValues.J(name).Clear();
				}
				arrayValues.J(name).Add(currentValue.ToString());
				return null;
			}
			return path;
		}

		private bool IsInsideArray(int level)
		{
			// Levels below 1 have no enclosing level to test, so the result is false;
			// IsParentArray needs two levels.
			if (level < 1)
			{
				return false;
			}
			if (jsonReader.S(level - 1).Equals("["))
			{
				return true;
			}
			return false;
		}

		private bool IsParentArray(int level)
		{
			if (level < 2)
			{
				return false;
			}
			if (jsonReader.S(level - 2).Equals("["))
			{
				return true;
			}
			return false;
		}

		private void AddValue(string name, string value)
		{
			// Values inside a sub-repeat go to its own row, which CloseRepeat later merges with
			// the parent row.
			if (inSubRepeat)
			{
				StoreValue(repeatPendingRow, name, value);
				return;
			}
			StoreValue(pendingRowValues, name, value);
		}

		/// <summary>
		/// A new name gets nameIndexMap.b() as its index, and the row is extended before the slot
		/// is read. current is then null, an ObjectList, or a string, and each case is handled
		/// below.
		/// </summary>
		private void StoreValue(ObjectList row, string name, string value)
		{
			object existing = nameIndexMap.T(name);
			int index;
			if (existing == null)
			{
				index = nameIndexMap.b();
				nameIndexMap.Y(name, index);
			}
			else
			{
				index = (int)existing;
			}
			if (index >= row.f())
			{
				row.D(index + 1);
			}
			object current = row.f(index);
			// With trackNestedArrays, a value that is not a direct child of the repeat or
			// sub-repeat, and sits under an object in an array, keeps its slot as an ObjectList
			// built with parentIndex. Later values for that slot are then appended to the list.
			if (trackNestedArrays)
			{
				bool nested = true;
				string columnName = name;
				if (generateColumnNames && name[0] == '/')
				{
					columnName = BuildColumnName();
				}
				if (inSubRepeat)
				{
					if (pathBuffer.ToString().Equals(subRepeatPath + "/" + StringSlicer.T(columnName, columnName.IndexOf(pathSeparator) + 1)))
					{
						nested = false;
					}
				}
				else if (pathBuffer.ToString().Equals(this.repeatPath + "/" + columnName))
				{
					nested = false;
				}
				if (nested)
				{
					int parentLevel = jsonReader.x() - 2;
					if (parentLevel >= 0 && jsonReader.S(parentLevel).Equals("{") && IsInsideArray(parentLevel))
					{
						int parentIndex = jsonReader.w(parentLevel - 1);
						if (current == null)
						{
							if (parentIndex > 0)
							{
								ObjectList list = new ObjectList();
								list.D(parentIndex);
								row.w(list, index);
								current = list;
							}
						}
						else if (current is ObjectList)
						{
							ObjectList list = (ObjectList)current;
							if (parentIndex > list.f())
							{
								list.D(parentIndex);
							}
						}
						else
						{
							ObjectList list = new ObjectList();
							list.Add((string)current);
							if (parentIndex > list.f())
							{
								list.D(parentIndex);
							}
							row.w(list, index);
							current = list;
						}
					}
				}
			}
			// An empty slot simply takes the value, and a null is noted in nullIndexes. If a noted
			// null slot later gets a value, it becomes the list [null, value], and
			// hasNullPlaceholders is cleared once nullIndexes.Y() is 0.
			if (current == null)
			{
				int nullIndex = hasNullPlaceholders ? nullIndexes.IndexOf(index) : -1;
				if (nullIndex >= 0)
				{
					ObjectList list = new ObjectList();
					list.Add(null);
					list.Add(value);
					row.w(list, index);
					nullIndexes.a(nullIndex);
					if (nullIndexes.Y() == 0)
					{
						hasNullPlaceholders = false;
					}
				}
				else
				{
					row.w(value, index);
					if (value == null)
					{
						nullIndexes.Add(index);
						hasNullPlaceholders = true;
					}
				}
			}
			else if (current is ObjectList)
			{
				((ObjectList)current).Add(value);
			}
			else
			{
				// Under ignoreDuplicates, a second value for a slot holding a string is dropped.
				// Otherwise the slot becomes [old, new], so tags a then b give [a, b].
				if (ignoreDuplicates)
				{
					return;
				}
				ObjectList list = new ObjectList();
				list.Add((string)current);
				list.Add(value);
				row.w(list, index);
			}
			// Storing always clears the pending text, so a later end without new text stores null.
			currentValue.Truncate(0);
			valueReady = true;
		}

		/// <summary>
		/// Acts only when pathBuffer is back at the repeat or sub-repeat path, and returns true
		/// then; otherwise it returns false and changes nothing.
		/// </summary>
		private bool CloseRepeat(string token)
		{
			if (!inRepeat)
			{
				return false;
			}
			string path = pathBuffer.ToString();
			if (path.Equals(this.repeatPath))
			{
				// Repeat-scope aggregates are stored before the row is built, so they land in this
				// row.
				if (hasAggregateNames)
				{
					DictionaryEnumerator it = repeatElementValues.R();
					while (it.XtN())
					{
						string name = (string)it.XtX();
						AddValue(name, repeatElementValues.J(name).ToString());
					}
					repeatElementValues.Clear();
				}
				// The repeat is left only at a non-empty token that the path ends with; close
				// tokens keep inRepeat set.
				if (path.EndsWith(token) && !StringUtil.IsNullOrEmpty(token))
				{
					inRepeat = false;
				}
				// Each sub-row is merged with a copy of the parent's values: empty slots are
				// filled and occupied ones are combined into a list. A parent {id:1} with two
				// sub-rows therefore yields two rows, both carrying id 1.
				if (repeatRows.f() > 0)
				{
					pendingRowValues.D(nameIndexMap.b());
					if (emitRepeatName)
					{
						AddValue(repeatNameColumn, repeatName);
					}
					for (int i = 0; i < repeatRows.f(); i++)
					{
						ObjectList row = new ObjectList();
						ObjectList repeatRow = (ObjectList)repeatRows.f(i);
						row.b(pendingRowValues);
						int size = repeatRow.f();
						if (size > pendingRowValues.f())
						{
							row.D(size);
						}
						for (int j = 0; j < size; j++)
						{
							if (row.f(j) == null)
							{
								row.w(repeatRow.f(j), j);
							}
							else if (repeatRow.f(j) != null)
							{
								object existing = row.f(j);
								if (existing is ObjectList)
								{
									if (repeatRow.f(j) is ObjectList)
									{
										((ObjectList)existing).b((ObjectList)repeatRow.f(j));
									}
									else
									{
										((ObjectList)existing).Add((string)repeatRow.f(j));
									}
								}
								else
								{
									ObjectList merged = new ObjectList();
									merged.Add((string)existing);
									if (repeatRow.f(j) is ObjectList)
									{
										merged.b((ObjectList)repeatRow.f(j));
									}
									else
									{
										merged.Add((string)repeatRow.f(j));
									}
									row.w(merged, j);
								}
							}
						}
						rows.Add(row);
					}
					repeatRows = new ObjectList();
				}
				else if (emitParentRows || !hasSubRepeats)
				{
					if (inRepeat || pendingRowValues.f() > 0 || token.Equals("]"))
					{
						if (StringUtil.IsNullOrEmpty(wildcardRepeatPath) || !(this.repeatPath + "/*").Equals(wildcardRepeatPath))
						{
							pendingRowValues.D(nameIndexMap.b());
							if (emitRepeatName)
							{
								AddValue(repeatNameColumn, repeatName);
							}
							rows.Add(pendingRowValues);
						}
					}
				}
				// A new pending row is started, and null tracking is reset because its slot
				// numbers referred to the finished row.
				pendingRowValues = new ObjectList();
				nullIndexes.Clear();
				hasNullPlaceholders = false;
				return true;
			}
			if (path.Equals(subRepeatPath))
			{
				// Sub-repeat aggregates go into the sub-row before it is queued.
				if (hasAggregateNames)
				{
					DictionaryEnumerator it = recordRepeatValues.R();
					while (it.XtN())
					{
						string name = (string)it.XtX();
						AddValue(name, recordRepeatValues.J(name).ToString());
					}
					recordRepeatValues.Clear();
				}
				if (path.EndsWith(token))
				{
					inSubRepeat = false;
					subRepeatPath = "";
				}
				// The sub-row is queued in repeatRows and merged when the parent repeat closes.
				if (inSubRepeat || repeatPendingRow.f() > 0)
				{
					repeatRows.Add(repeatPendingRow);
					repeatPendingRow = new ObjectList();
					nullIndexes.Clear();
					hasNullPlaceholders = false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes the current value into the raw writer under a row path relative to rawStartDepth.
		/// Back at a raw path, it stores the serialized capture as that path's value and ends
		/// capture; a null token performs only the end check.
		/// </summary>
		private void WriteRawValue(string token, bool arrayValue)
		{
			int level = jsonReader.x() - 1;
			string path, repeatPathText;
			if (token != null)
			{
				// Writing is skipped for an end at the same level, with the same token as the last
				// end, while lastArrayIndex is not negative.
				if (lastDepth != level || !lastToken.Equals(token) || lastArrayIndex < 0)
				{
					rowPathBuffer.Truncate(0);
					// Object levels add nothing, and array levels add "/Row", the innermost one
					// only when the level above is also "[". Named levels add "/name", or
					// JsonNode.EmptyMarker for an empty name. A positive jsonReader.w number adds
					// "[n]", so a level "tags" with number 2 adds "/tags[2]".
					for (int i = rawStartDepth; i <= level; i++)
					{
						if (!jsonReader.S(i).Equals("{"))
						{
							if (jsonReader.S(i).Equals("["))
							{
								if (i != level || jsonReader.S(i - 1).Equals("["))
								{
									rowPathBuffer.Append("/Row");
								}
							}
							else
							{
								rowPathBuffer.Append("/");
								if (StringUtil.IsNullOrEmpty(jsonReader.S(i)))
								{
									rowPathBuffer.Append(JsonNode.EmptyMarker);
								}
								else
								{
									rowPathBuffer.Append(jsonReader.S(i));
								}
							}
							if (jsonReader.w(i) > 0)
							{
								rowPathBuffer.Append("[").Append(jsonReader.w(i)).Append("]");
							}
						}
					}
					if (rawFormat == RawFormatXml)
					{
						rawXmlWriter.WriteXPath(rowPathBuffer.ToString(), currentValue.ToString());
					}
					else if (rawFormat == RawFormatJson)
					{
						// An array entry's path gets "[0]" unless it already ends in "]". After an
						// array or object close of the same name, a value is written only if it
						// has text or the path has a second "/".
						if (arrayValue)
						{
							if (!rowPathBuffer.ToString().EndsWith("]"))
							{
								rowPathBuffer.Append("[0]");
							}
							rawJsonTree.AddLeaf(rowPathBuffer.ToString(), currentValue.ToString());
						}
						else if (lastEndToken.Equals("]") && lastToken.Equals(token))
						{
							if (!valueReady || rowPathBuffer.ToString().IndexOf('/', 1) > 0)
							{
								rawJsonTree.AddLeaf(rowPathBuffer.ToString() + "[0]", valueReady ? null : currentValue.ToString());
							}
						}
						else if (lastEndToken.Equals("}") && lastToken.Equals(token))
						{
							if (!valueReady || rowPathBuffer.ToString().IndexOf('/', 1) > 0)
							{
								rawJsonTree.AddLeaf(rowPathBuffer.ToString(), valueReady ? null : currentValue.ToString());
							}
						}
						else
						{
							rawJsonTree.AddLeaf(rowPathBuffer.ToString(), currentValue.ToString());
						}
					}
				}
			}
			path = pathBuffer.ToString();
			repeatPathText = repeatPathBuffer.ToString();
			// Capture ends at the raw path's own end, checking the pattern path before the
			// wildcard path; the captured text "null" becomes a null value.
			if (inRepeat && !arrayValue)
			{
				if (rawFormat == RawFormatXml)
				{
					if (rawElementPaths.ContainsKey(path))
					{
						string raw = rawXmlWriter.ToString();
						rawXmlWriter.Clear();
						AddValue(path, raw.Equals("null") ? null : raw);
						capturingRaw = false;
						return;
					}
					if (rawElementPaths.ContainsKey(repeatPathText))
					{
						string raw = rawXmlWriter.ToString();
						rawXmlWriter.Clear();
						AddValue(repeatPathText, raw.Equals("null") ? null : raw);
						capturingRaw = false;
						return;
					}
				}
				else if (rawFormat == RawFormatJson)
				{
					if (rawElementPaths.ContainsKey(path))
					{
						string raw = rawJsonTree.ToString();
						rawJsonTree.Clear();
						AddValue(path, raw.Equals("null") ? null : raw);
						capturingRaw = false;
						return;
					}
					if (rawElementPaths.ContainsKey(repeatPathText))
					{
						string raw = rawJsonTree.ToString();
						rawJsonTree.Clear();
						AddValue(repeatPathText, raw.Equals("null") ? null : raw);
						capturingRaw = false;
					}
				}
			}
		}

		/// <summary>
		/// Restores every buffer to the lengths saved at the current depth and steps depth back;
		/// each push in OnStartToken must be matched by exactly one call.
		/// </summary>
		private void PopPath()
		{
			pathBuffer.Truncate(pathLengths[depth]);
			if (this.trackFullPaths)
			{
				fullPathBuffer.Truncate(fullPathLengths[depth]);
			}
			if (hasWildcardRepeats)
			{
				repeatPathBuffer.Truncate(repeatPathLengths[depth]);
			}
			depth--;
			if (hasAggregateNames)
			{
				aggregatePath = this.trackFullPaths ? fullPathBuffer.ToString() : pathBuffer.ToString();
			}
		}

		/// <summary>
		/// Doubles all three stacks, for example from 64 slots to 128, copying entries up to depth.
		/// </summary>
		private void GrowPathStacks()
		{
			int size = fullPathLengths.Length * 2;
			int[] full = new int[size];
			int[] paths = new int[size];
			int[] repeats = new int[size];
			for (int i = 0; i <= depth; i++)
			{
				full[i] = fullPathLengths[i];
				paths[i] = pathLengths[i];
				repeats[i] = repeatPathLengths[i];
			}
			fullPathLengths = full;
			pathLengths = paths;
			repeatPathLengths = repeats;
		}

		/// <summary>
		/// Converts without keeping quoted brackets.
		/// </summary>
		public static string UnescapePath(string path)
		{
			return ConvertPath(path, false);
		}

		/// <summary>
		/// Converts a JSONPath expression starting with '$' into a slash separated path.
		/// </summary>
		public static string ConvertPath(string path, bool keepQuotedBrackets)
		{
			// Only paths starting with "$" are converted; others come back unchanged.
			// "$.a['b.c'][0]" gives "/a/b.c[0]", or "/a[b.c][0]" with keepQuotedBrackets, and a
			// dot inside quotes stays literal.
			if (path.IndexOf('$') == 0)
			{
				path = StringSlicer.T(path, 1);
				TextBuffer result = new TextBuffer("/");
				bool quoted = false;
				char previous = '/';
				for (int i = 0; i < path.Length; i++)
				{
					if (path[i] == '.')
					{
						if (quoted)
						{
							result.Append(".");
						}
						else if (result.Y(result.GetLength() - 1) != '/')
						{
							result.Append("/");
						}
					}
					else if (path[i] == '[')
					{
						if (path[i + 1] != '\'')
						{
							result.Append("[");
						}
						else if (keepQuotedBrackets)
						{
							if (i > 1 && path[i - 1] == ']')
							{
								result.Append("/");
							}
							result.Append("[");
						}
						else if (result.Y(result.GetLength() - 1) != '/')
						{
							result.Append("/");
						}
					}
					else if (path[i] == '\'')
					{
						quoted = !quoted;
					}
					else if (path[i] == ']')
					{
						if (previous != '\'' || keepQuotedBrackets)
						{
							result.Append(']');
						}
					}
					else
					{
						result.Append(path[i]);
					}
					previous = path[i];
				}
				return result.ToString();
			}
			return path;
		}

		/// <summary>
		/// These document-level and XML-style events do not affect rows.
		/// </summary>
		public void OnPrologItem(int kind, string text)
		{
		}

		public void OnEntityReference(string name)
		{
		}

		public void OnComment(string text)
		{
		}

		public void OnDocumentStart()
		{
		}

		public void OnDocumentEnd()
		{
		}

		/// <summary>
		/// Characters written to the sink are parsed at once through ReadChars.
		/// </summary>
		public void WriteChars(char[] cbuf)
		{
			ReadChars(cbuf, 0, cbuf.Length);
		}

		public void WriteCharRange(char[] cbuf, int off, int len)
		{
			ReadChars(cbuf, off, len);
		}

		/// <summary>
		/// A flush pushes nothing; rows go out only from CloseChars.
		/// </summary>
		public void FlushChars()
		{
		}

		/// <summary>
		/// Closing completes a streamed read by storing the pending row and pushing all rows.
		/// </summary>
		public void CloseChars()
		{
			this.FlushPendingRow();
		}
	}
}
