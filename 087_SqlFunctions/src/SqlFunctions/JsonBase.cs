/*
 * Turns a stream of JSON parser events into flat rows of column values. ConfigureReader must run
 * first, because it creates the navigator, normalizes the user paths and caches the lookup flags.
 * ParseText, ParseBuffer or the ITextWriter methods then feed text to the navigator, which is
 * given this instance as its handler, and HandleStartToken, AppendValue and HandleEndToken keep
 * three path buffers plus the saved lengths needed to restore each parent path. On each close a
 * column is chosen and the buffered value is stored through AttemptFill; closing a repeat or row
 * element moves the row into Rows, which FinishReading or GetResults turn into DataRow2 records.
 * Errors caught inside handlers wait in PendingError until the next public call rethrows them.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
	///<summary>
	/// Base class for JSON providers
	///</summary>
	internal partial class JsonBase : IJsonHandler, ITextWriter
	{
		/// <summary>Indicates that nested documents are written as XML.</summary>
		public static string XmlFormatName = "xml";

		/// <summary>Indicates that nested documents are written as JSON.</summary>
		public static string JsonFormatName = "json";

		// formats for nested documents
		private static int FormatXml = 0;
		private static int FormatJson = 1;

		public static string PushEachEntry = "pusheachentry";
		public static string PushAsDelimited = "pushasdelimited";
		public static string PushWithIndex = "pushwithindex";

		// Parameter defining the possible values of literalBehavior.
		private static int JsonLiterals_Default = 0;
		/// <summary>
		/// With PushDelimited, the values inside an array accumulate in ValueBuffer, joined by the
		/// delimiter, and are written once when the array closes. StoreLiteral also replaces,
		/// rather than extends, a literal when an array entry repeats it.
		/// </summary>
		private static int JsonLiterals_PushDelimited = 1;
		/// <summary>
		/// With PushIndexedPopAbove, each array entry gets its own column named with the separator
		/// and the entry index; with '_' as the separator, entry 2 of column tags goes to tags_2.
		/// </summary>
		private static int JsonLiterals_PushIndexedPopAbove = 2;

		// capacities used when sizing hashtables
		internal static int[] HashCapacities = new int[]{11,23,31,43,61,83,101,127,149,163,181,211,233,251,271,293,313,347,373,401};

		// Private variables
		private string detectedFormat = null;
		private SynchronizedHashtable columnMap = null;
		private SynchronizedHashtable columnNameMap = null;
		private SynchronizedHashtable defaultValueMap = null;
		/// <summary>
		/// Maps a short path to the column that receives a whole nested document as text;
		/// HandleStartToken creates it on demand when nestedDepth is reached.
		/// </summary>
		private SynchronizedHashtable nestedColumnMap = null;
		private bool lowerCaseNames = false;
		private string schemaPrefix = null;
		/// <summary>
		/// When set, TableName strips leading '[n]' segments from a repeat-block path, so array
		/// items are named without their index.
		/// </summary>
		private bool trimIndexedSegments;
		private bool pushEmptyObjects;
		/// <summary>
		/// When set, AttemptFill pads a column's value list up to the current array index, so
		/// values line up with the array positions.
		/// </summary>
		private bool sizeNestedArrays;
		private bool collectArrayPaths;
		private bool includeRepeatElementName;
		/// <summary>
		/// Keeps '[' and ']' in generated column names instead of turning '[' into the separator
		/// and dropping ']'.
		/// </summary>
		private bool keepBrackets;
		/// <summary>
		/// When set, a second value for a column that already holds a single value is dropped
		/// instead of turning the slot into a list.
		/// </summary>
		private bool ignoreDuplicates;
		private bool keepRawStrings;
		/// <summary>
		/// Short path of the element that opened the current repeat block; column names are made
		/// relative to it, and closing it completes a row.
		/// </summary>
		protected internal string RootPath;
		/// <summary>
		/// Short path of the current row element inside a repeat block; EndRepeatElement empties it
		/// when that element closes.
		/// </summary>
		protected internal string RowPath;
		protected internal string RepeatPath;
		protected internal bool InRepeatBlock;
		protected internal bool InRowElement;
		/// <summary>
		/// While true, every value goes to the XML or JSON builder instead of a column, and the
		/// stack levels from nestedStartDepth onward form the nested paths.
		/// </summary>
		private bool capturingNested;
		private int nestedStartDepth;
		private XPathXmlBuilder xmlBuilder;
		private XPathJsonBuilder jsonBuilder;
		/// <summary>
		/// Created only when auto-detection is on; it maps a value's path to the column name
		/// derived from it, and every read of it is guarded by autoDetectColumns.
		/// </summary>
		private SynchronizedHashtable detectedColumns;
		private bool hasRowPaths;
		private bool hasRepeatPaths;
		private bool hasColumns;
		private bool hasColumnNames;
		private bool hasNestedColumns;
		private bool hasDefaultValues;
		/// <summary>
		/// Ensures WriteBufferAsRows adds literals and defaults to Rows only once; paging clears it
		/// with Rows so that the next page is filled again.
		/// </summary>
		private bool rowsFilled;
		private ISubscriptionHub subscriptionHub;
		protected internal ConnectionProperties ItemContext;
		internal IJsonNavigator StreamReader;
		protected internal IPacketReceiver ItemSink;
		/// <summary>
		/// Set by handlers instead of throwing inside the parser. Every handler returns at once
		/// while it is set, and it is never cleared here, so each later public call throws it
		/// again.
		/// </summary>
		protected internal Exception PendingError;
		internal ItemList<DataRow2> ResultItems; // where search results are placed
		/// <summary>
		/// Set while NullSlotIndexes holds column numbers whose slot in the current row was filled
		/// with null.
		/// </summary>
		internal bool HasPendingNulls;

		private string charset = "utf-8"; // default UTF-8
		/// <summary>
		/// One of the JsonLiterals_ constants; it changes how array values are written in
		/// HandleEndToken and StoreLiteral.
		/// </summary>
		private int literalBehavior = JsonLiterals_Default;
		/// <summary>
		/// Values of mapped columns found outside any repeat block, keyed by column name;
		/// WriteBufferAsRows copies them into every row.
		/// </summary>
		private TypedHashtable<string, TypedList<string>> literalValues = new TypedHashtable<string, TypedList<string>>();
		/// <summary>
		/// Paths that start a repeat block when an element reaches them; "/json" is used when no
		/// paths are given.
		/// </summary>
		private ParentList rootPaths = new ParentList();
		private ParentList rowPaths = new ParentList();
		private ParentList repeatPaths = new ParentList();
		/// <summary>
		/// Joins several values of one column, both in ValueBuffer and in the default-value
		/// buffers.
		/// </summary>
		private string delimiter = ",";
		/// <summary>
		/// Nested documents are captured as JSON unless this is set to FormatXml.
		/// </summary>
		private int nestedFormat = FormatJson;
		private bool writeEmptyValues = true;
		private bool autoDetectColumns = true;
		protected internal bool UseFullPaths = true;
		/// <summary>
		/// Replaces '/' and, unless keepBrackets is set, '[' when TableName turns a path into a
		/// column name.
		/// </summary>
		private char separator = '_';
		private bool trackRepeatOrder = true;
		/// <summary>
		/// Column that receives the name of the repeat element when includeRepeatElementName is
		/// set.
		/// </summary>
		private string repeatElementNameColumn = "json:repeatElementName";
		/// <summary>
		/// -1 turns it off. Otherwise an element nestedDepth + 1 levels below the repeat root
		/// becomes a nested column that holds its whole subtree.
		/// </summary>
		private int nestedDepth = -1;
		/// <summary>
		/// -1 turns truncation off. Otherwise array entries whose index is maxArrayIndex or higher
		/// are dropped; with 2, entries 0 and 1 are kept.
		/// </summary>
		private int maxArrayIndex = -1;
		private bool lowerCaseColumns = true;
		/// <summary>
		/// -1 means no paging. A positive value makes HandleStartToken flush Rows through
		/// BufferToRow once this many rows are buffered.
		/// </summary>
		private int pageSize = -1;
		private bool pushRowsWithoutRowPaths = true;

		// column number of each element path
		protected internal SynchronizedHashtable ElementIndexes = new SynchronizedHashtable();
		/// <summary>
		/// Completed rows; each row is an ObjectList indexed by column number, holding a string,
		/// null or an ObjectList for repeated values.
		/// </summary>
		protected internal ObjectList Rows = new ObjectList();
		/// <summary>
		/// Rows collected from row elements in the current repeat block, waiting to be merged with
		/// the block's own values.
		/// </summary>
		protected internal ObjectList RepeatRows = new ObjectList();
		/// <summary>
		/// The row being filled outside row elements; EndRepeatElement adds it to Rows and replaces
		/// it.
		/// </summary>
		protected internal ObjectList CurrentRow = new ObjectList();
		/// <summary>
		/// The row being filled inside a row element; when that element closes it moves to
		/// RepeatRows.
		/// </summary>
		protected internal ObjectList CurrentRowBuffer = new ObjectList();
		/// <summary>
		/// Text of the value being read; AttemptFill clears it after each write, and AppendValue
		/// joins several content tokens with the delimiter.
		/// </summary>
		protected internal TextBuilder ValueBuffer = new TextBuilder();
		protected internal bool ValueIsNull = true;

		// path buffers and the lengths to restore when an element closes
		protected internal TextBuilder FullPathBuffer = new TextBuilder(1024);
		protected internal TextBuilder ShortPathBuffer = new TextBuilder(1024);
		protected internal TextBuilder RepeatPathBuffer = new TextBuilder(1024);
		/// <summary>
		/// Each depth arrays holds, per depth level, the buffer length before that level's segment
		/// was added, so PopPath can cut back to the parent. They start at 64 levels and
		/// BufferTracks doubles them.
		/// </summary>
		protected internal int[] FullPathDepths = new int[64];
		protected internal int[] ShortPathDepths = new int[64];
		protected internal int[] RepeatPathDepths = new int[64];
		/// <summary>
		/// Index of the deepest pushed segment; -1 means no segment has been pushed yet.
		/// </summary>
		private int depth = -1;
		private SynchronizedHashtable excludedPaths = new SynchronizedHashtable();
		/// <summary>
		/// Full or short path of the open element, kept current only when default values exist.
		/// </summary>
		private string currentPath = "";

		/// <summary>
		/// Default-value text collected per column in three scopes: outside repeat blocks, inside a
		/// repeat block, and inside a row element. Each scope is written into rows at a different
		/// point.
		/// </summary>
		internal TypedHashtable<string, TextBuilder> FieldBuffers = new TypedHashtable<string, TextBuilder>();
		internal TypedHashtable<string, TextBuilder> RepeatFieldBuffers = new TypedHashtable<string, TextBuilder>();
		internal TypedHashtable<string, TextBuilder> RowFieldBuffers = new TypedHashtable<string, TextBuilder>();

		/// <summary>
		/// State of the previous close. HandleEndToken compares it with the current close to decide
		/// whether a value was already written for the same name and depth.
		/// </summary>
		private string lastParentName = "~";
		private string lastToken = "~";
		private int lastDepth = -1;
		private int lastArrayIndex = -1;
		/// <summary>
		/// Array entries below this index add no depth level and no index in full paths. With 1,
		/// entry 0 of a gives "/json/a" and entry 1 gives "/json/a[1]"; it also controls whether
		/// BuildNormalizedPath keeps "[0]".
		/// </summary>
		private int minArrayIndex = 1;
		/// <summary>
		/// Column names of arrays met when collectArrayPaths is set, each mapped to whether the
		/// array was inside a repeat block.
		/// </summary>
		private TypedHashtable<string, bool> arrayPaths = new TypedHashtable<string, bool>();
		/// <summary>
		/// Depth below the repeat root: set to 0 when a block starts, raised on opens, lowered on
		/// closes, and reset to -1 outside blocks.
		/// </summary>
		private int relativeDepth = -1;
		private string repeatElementName = "";
		/// <summary>
		/// Stack index of the array whose entry indexes decide truncation; -1 when no truncation is
		/// active.
		/// </summary>
		private int truncateDepth = -1;
		/// <summary>
		/// Caption to column number. This field persists between calls, so captions from earlier
		/// batches stay in it.
		/// </summary>
		private SynchronizedHashtable captionMap = new SynchronizedHashtable();
		/// <summary>
		/// Shared scratch buffers for BuildNormalizedPath; they are left empty after each call so
		/// that the next call starts clean.
		/// </summary>
		private TextBuilder pathBuffer = new TextBuilder(1024);
		private TextBuilder arrayIndexBuffer = new TextBuilder(1024);
		internal TextBuilder IndexBuffer = new TextBuilder();
		internal TypedList<int> NullSlotIndexes = new TypedList<int>();
		/// <summary>
		/// Scratch buffer for the relative path of a value inside a nested document.
		/// </summary>
		internal TextBuilder RowPathBuilder = new TextBuilder();

		///<summary>
		/// Constructor for base provider
		///</summary>
		///
		public JsonBase(ConnectionProperties context)
		{
			// The context is required because every output row is created through it.
			if(context == null)
			{
				// The check runs before assignment, so ItemContext is never null in a built
				// instance.
				throw new ProviderException("JsonBase", "The context must be specified for JsonBase to create items.");
			}
			this.ItemContext = context;
		}

		/// <summary>Parses JSON input and outputs a table of JSON columns and values.</summary>
		///
		public void ReadDocument(string s, string contentType)
		{
			// Passing null columns gives an empty column map, and the empty path list makes
			// "/json" the only root.
			ReadDocumentWithOptions(s, null, contentType, true);
		}

		///<summary>
		/// Parses JSON input and outputs a table of JSON columns and values.
		///</summary>
		public void ReadDocumentWithOptions(string reader, SynchronizedHashtable columns, string contentType, bool _autoDetectColumns){
			// An empty path list makes ConfigureReader use "/json" as the root; contentType is
			// stored so that ParseText can reject input that isn't JSON.
			ItemList<string> columnsList = new ItemList<string>();
			detectedFormat = contentType;
			ReadDocumentCore(reader, columns, columnsList, _autoDetectColumns);
		}

		///<summary>
		/// Parses the JSON input and outputs a table of JSON columns.
		///</summary>
		public void ReadDocumentCore(string reader, SynchronizedHashtable columns, ItemList<string> paths, bool _autoDetectColumns){
			// initialize the components
			ConfigureReader(columns, paths, _autoDetectColumns);

			// Parse the JSON stream
			ParseText(reader);
			// Parsing ends with FinishReading, which flushes the last partly filled row.
			FinishReading();
		}

		/// <summary>
		/// Sets up the token reader and the path tracks.
		/// </summary>
		/// <param name="columns"> A hashmap of user-defined key/pairs that will tell JSON how to output columns. </param>
		public void ConfigureReader(SynchronizedHashtable columns, ItemList<string> _jpath, bool _autoDetectColumns){
			// The navigator gets this instance, which implements IJsonHandler, and it is replaced
			// on every configuration.
			StreamReader = new IJsonNavigator(this);
			StreamReader.SetBuildDom(false);
			StreamReader.Config("CacheContent=False");
			StreamReader.Config("TrackNameStackIndexes=True");
			// Note: because we check for end of document after assigning the content token, we must
			// explicitly signal when the current content token ends, so that the stack updates before trying
			// to insert the content token.
			StreamReader.Config("FireEndElementBeforeStackUpdate=True");
			// Uses the charset field, which defaults to UTF-8.
			StreamReader.Config("Charset=" + charset);
			autoDetectColumns = _autoDetectColumns;
			if(_autoDetectColumns){
				// Built only here, so auto-detection can add columns only after this call with the
				// flag on.
				detectedColumns = new SynchronizedHashtable();
			}

			// Keys are normalized with allowIndex true, so a trailing "[0]" stays in a key. Values
			// are lowercased only when both lowerCaseNames and lowerCaseColumns are set.
			columnMap = NormalizeKeys(columns, true, null, lowerCaseNames && lowerCaseColumns);

			if(_jpath.GetCount() == 0) {
				rootPaths.Add("/json");
			}  else {
				using(var enumerator = _jpath.GetItemEnumerator()){
					while(enumerator.MoveNext()){
						string jpath = enumerator.Current;
						string _value = NormalizePath(jpath);
						if(_value.EndsWith("/*")){
							repeatPaths.Add(_value);
						}  else {
							rootPaths.Add(_value);
						}
					}
				}
			}

			// Buffered rows and results from an earlier read are discarded, so this call must come
			// before parsing, not between chunks.
			Rows.Clear();
			RepeatRows.Clear();
			ResultItems = null;
			rowsFilled = false;

			StreamReader.Config("FireEventsOnBrackets=True");

			// These flags are cached so that handlers can skip map lookups; only hasNestedColumns
			// changes later, when nestedDepth registers new nested columns.
			hasRowPaths = rowPaths.GetCount() > 0;
			hasRepeatPaths = repeatPaths.GetCount() > 0;

			hasColumns = columnMap != null && columnMap.GetCount() > 0;
			hasColumnNames = columnNameMap != null && columnNameMap.GetCount() > 0;
			hasNestedColumns = nestedColumnMap != null && nestedColumnMap.GetCount() > 0;
			hasDefaultValues = defaultValueMap != null && defaultValueMap.GetCount() > 0;

			// The string processing option is set only when no nested column is captured as JSON
			// and raw strings aren't kept. AppendValue unescapes text itself in the remaining case
			// where it would otherwise have to.
			if(!hasNestedColumns || nestedFormat == FormatXml){
				if(!keepRawStrings){
					StreamReader.Config("StringProcessingOptions=3");
				}
			}
		}

		/// <summary>
		/// Parses the JSON text and fills the row buffers
		/// </summary>
		/// <param name = "json">The JSON input to read</param>
		public void ParseText(string json)
		{
			// An error parked by an earlier handler is thrown before any new input is read.
			InvokeHandledErrors();

			StreamReader.SetInput(json);
			// The content type is checked after the input is set but before parsing; a null type
			// skips the check, and a type such as "text/html" fails it.
			if(detectedFormat != null && !detectedFormat.Contains("json")){
				throw ErrorMessageProvider.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[]{detectedFormat});
			}
			try{
				StreamReader.Parse();
			}  catch(Exception e){
				// Parser failures that mention "Invalid JSON" get the expected-JSON message, and
				// all other failures are wrapped with code "500".
				if(StringUtil2.GetMessage(e).Contains("Invalid JSON")){
					throw ErrorMessageProvider.CreateError("500", "{0} Expected json, but could not parse the response.", new object[]{StringUtil2.GetMessage(e)});
				}
				throw new ProviderException("500", StringUtil2.GetMessage(e));
			}
		}

		/// <summary>
		/// Parses a chunk of JSON characters
		/// </summary>
		public void ParseBuffer(char[] buffer, int offset, int length)
		{
			// Can be called once per chunk; an error parked while handling the previous chunk is
			// thrown here, before the next chunk is parsed.
			InvokeHandledErrors();
			try{
				StreamReader.Parse(buffer, offset, length);
			}  catch(Exception e){
				if(StringUtil2.GetMessage(e).Contains("Invalid JSON")){
					throw ErrorMessageProvider.CreateError("500", "{0} Expected json, but could not parse the response.", new object[]{StringUtil2.GetMessage(e)});
				}
				throw new ProviderException("500", StringUtil2.GetMessage(e));
			}
		}

		/// <summary>
		/// Ends a read: rethrows a parked error, moves any partly filled CurrentRow into Rows, then
		/// converts Rows through BufferToRow.
		/// </summary>
		public void FinishReading(){
			InvokeHandledErrors();

			// Buffer any remaining columns in buffer
			if(CurrentRow.GetCount() > 0){
				// The row is copied because CurrentRow is cleared and reused right after.
				var tempColValue = new ObjectList();
				tempColValue.AppendAll((ICollection) CurrentRow);
				Rows.Add(tempColValue);
				CurrentRow.Clear();
			}

			BufferToRow();
		}

		public bool IsLowerCaseNames(){
			return lowerCaseNames;
		}

		/// <summary>
		/// Converts a path into the internal '/json/...' notation.
		/// </summary>
		public string NormalizePath(string node)
		{
			return BuildNormalizedPath(node, false);
		}

		/// <summary>
		/// Converts a path into the internal '/json/...' notation.
		/// </summary>
		public string BuildNormalizedPath(string node, bool allowIndex)
		{
			// An empty path gives an empty string, which matches no buffer path.
			if(node.Length <= 0)
			{
				return "";
			}
			try{
				// "$" paths are first turned into '/' form; any exception there leaves the path as
				// given.
				node = ConvertBracketPath(node, true);
			}
			catch(Exception){
			}

			bool orderedArray = false;
			// Copies the path while turning '.' and '\' into '/' and collapsing "//". Bracket
			// content that is numeric or "i" stays as "[n]", and other bracket content, such as a
			// quoted name, is appended without brackets; "a.b[2]" becomes "a/b[2]".
			for(int i = 0; i < node.Length; i++){
				if(node[i] == '['){
					orderedArray = true;
					arrayIndexBuffer.SetLength(0);
				} else if(node[i] == ']'){
					orderedArray = false;
					if(node[i - 1] == '\''){
						pathBuffer.Append(arrayIndexBuffer.ToString());
					}  else if(StringUtil2.IsNumeric(arrayIndexBuffer.ToString()) ||
								arrayIndexBuffer.ToString().ToLower().Equals("i")) {
						pathBuffer.Append("[").Append(arrayIndexBuffer.ToString()).Append("]");
					}  else {
						pathBuffer.Append(arrayIndexBuffer.ToString());
					}
					arrayIndexBuffer.SetLength(0);
				} else if(orderedArray){
					// A quote right after '[' or right before ']' is dropped, so a quoted key
					// keeps only its text.
					if(node[i] != '\'' || (node[i - 1] != '[' && node[i + 1] != ']')){
						arrayIndexBuffer.Append(node[i]);
					}
				} else if(node[i] == '\\' || node[i] == '.'){
					pathBuffer.Append("/");
				}  else if(i <= 0 || node[i] != '/' || node[i - 1] != '/') {
					pathBuffer.Append(node[i]);
				}
			}

			node = pathBuffer.ToString();

			if(!node.StartsWith("/")){
				node = "/" + node;
			}
			// A leading '/' is added and, unless JsonStreamBase.StartsWithJsonSegment accepts the
			// path, "/json" is prefixed; "a/b[2]" then reads "/json/a/b[2]".
			if(!JsonStreamBase.StartsWithJsonSegment(node)){
				node = "/json" + node;
			}
			// trim trailing slash
			if(node.EndsWith("/")){
				node = StringHelper.Substring(node, 0, node.Length - 1);
			}
			int begin = 0;
			int idx = node.IndexOf("[0]");

			pathBuffer.SetLength(0);
			// Drops every "[0]" unless one of these holds: allowIndex is set and it ends the path,
			// another '[' follows within two characters, a ']' comes within two characters before
			// it, or minArrayIndex is 0. With minArrayIndex 1, "/json/a[0]/b" becomes "/json/a/b".
			while(idx > 0){
				pathBuffer.Append(StringHelper.Substring(node, begin, idx));

				if(allowIndex && node.Length == idx + 3 ||
				   (idx + 4 < node.Length &&
					(node[idx + 3] == '[' || node[idx + 4] == '[') ||
					   (idx >= 2 &&
						(node[idx - 1] == ']' || node[idx - 2] == ']') ||
						minArrayIndex == 0))){
					pathBuffer.Append("[0]");
				}

				begin = idx + 3;
				idx = node.IndexOf("[0]", begin);
				if(idx < 0){
					pathBuffer.Append(StringHelper.Substring(node, begin));
				}
			}

			// When no "[0]" is found, the loop never runs, pathBuffer stays empty and node is
			// kept.
			if(pathBuffer.GetLength() > 0){
				node = pathBuffer.ToString();
			}
			pathBuffer.SetLength(0);

			int lastSlash = node.LastIndexOf('/');
			// Before the last slash, adjacent indexes are split into separate segments, matching
			// the "/[i]" segments that HandleStartToken adds for nested arrays; "/json/a[1][2]/b"
			// becomes "/json/a[1]/[2]/b".
			pathBuffer.Append(StringHelper.Substring(node, 0, lastSlash).Replace("][", "]/["));
			pathBuffer.Append(StringHelper.Substring(node, lastSlash));

			node = pathBuffer.ToString();
			pathBuffer.SetLength(0);
			arrayIndexBuffer.SetLength(0);
			return node;
		}

		/// <summary>
		///  Builds a hashmap of columns keyed by their normalized paths.
		/// </summary>
		public SynchronizedHashtable NormalizeKeys(SynchronizedHashtable columns, bool allowIndex, SynchronizedHashtable jpath, bool lowerCase)
		{
			// Null columns give an empty map, so the later map lookups don't need a null check.
			if(columns == null){ return new SynchronizedHashtable(1); }
			int mapCapacity = columns.GetCount() * 2;
			for(int i = 0; i < HashCapacities.Length; i++)
			{
				if(HashCapacities[i] > mapCapacity)
				{
					mapCapacity = HashCapacities[i];
					break;
				}
			}
			var result = new SynchronizedHashtable(mapCapacity);
			ItemEnumerator set = columns.GetKeyReader();
			while(set.HasNext()){
				string colName = (string) set.Next();
				string val = (string) columns.GetValue(colName);
				string jsonNode = BuildNormalizedPath(colName, allowIndex);
				// Keys collide when two names normalize to the same path, and then the later value
				// wins.
				result.Put(jsonNode, lowerCase ? val.ToLower() : val);
				// When jpath is given, it records the original name of each column that contains
				// "[0]" after its first character, keyed by its normalized path.
				if(jpath != null && colName.IndexOf("[0]") > 0){
					jpath.Put(jsonNode, colName);
				}
			}
			return result;
		}

		/// <summary>
		/// Throws errors that occurred within the parser callbacks
		/// </summary>
		///
		private void InvokeHandledErrors(){
			// The error isn't cleared, so once set, every later public call throws it again.
			if(PendingError != null){
				if(PendingError is ProviderException){
					throw (ProviderException)PendingError;
				}
				throw new ProviderException("JSON parsing error.", StringUtil2.GetMessage(PendingError));
			}
		}

		///<summary>
		/// Builds the map of column captions to column numbers.
		///</summary>
		private SynchronizedHashtable initCaptionMapForFlattened(){
			// Each column number gets a caption from the first map that knows its path: columnMap,
			// columnNameMap, nestedColumnMap, defaultValueMap, then detectedColumns. If none does,
			// the path itself is used.
			ItemEnumerator i = ElementIndexes.GetKeyReader();
			while(i.HasNext()){
				string elementName = (string)i.Next();
				int colNum = (int)ElementIndexes.GetValue(elementName);
				string userName;
				if(hasColumns && columnMap.ContainsKey(elementName)){ userName = (string)columnMap.GetValue(elementName); }
				else if(hasColumnNames && columnNameMap.ContainsKey(elementName)){ userName = (string)columnNameMap.GetValue(elementName); }
				else if(hasNestedColumns && nestedColumnMap.ContainsKey(elementName)){ userName = (string)nestedColumnMap.GetValue(elementName); }
				else if(hasDefaultValues && defaultValueMap.ContainsKey(elementName)){ userName = (string)defaultValueMap.GetValue(elementName); }
				else if(autoDetectColumns && detectedColumns.ContainsKey(elementName)){ userName = (string)detectedColumns.GetValue(elementName); }
				else { userName = elementName; }
				if(!IsLowerCaseNames()) userName = StringUtil2.ToColumnName(userName);
				if(!StringUtil2.IsNullOrEmpty(schemaPrefix) && userName.IndexOf(':') < 0) {
					userName = schemaPrefix + ":" + userName;
				}

				if(lowerCaseColumns && IsLowerCaseNames()) userName = userName.ToLower();

				lock(captionMap){
					// A caption already held by another column number gets a single "dupe:"
					// prefix: "id" at columns 0 and 3 gives "id"→0 and "dupe:id"→3. A third clash
					// isn't added, because the loop stops once the prefix is present.
					while(!userName.StartsWith("dupe:") && captionMap.ContainsKey(userName) && colNum != (int)captionMap.GetValue(userName))
						userName = "dupe:" + userName;

					if(!captionMap.ContainsKey(userName))
						captionMap.Put(userName, colNum);
				}
			}
			return captionMap;
		}

		/// <summary>
		/// Fills the buffered rows with literal and default values
		/// </summary>
		private void WriteBufferAsRows()
		{
			// Runs once per batch, so literals and defaults are not added twice when both
			// FinishReading and GetResults are called.
			if(rowsFilled) return;

			for(int i = 0; i < Rows.GetCount(); i++)
			{
				// Each literal value is written into every row; several values for one column end
				// up as a list in that slot.
				ItemEnumerator iterator = literalValues.GetKeyReader();
				while(iterator.HasNext()){
					string key = (string)iterator.Next();
					foreach(string val in literalValues.Get(key)){
						AttemptFill((ObjectList)Rows.Fetch(i), key, val);
					}
				}
				// Default values collected outside repeat blocks are also copied into every row.
				if(hasDefaultValues){
					iterator = FieldBuffers.GetKeyReader();
					while(iterator.HasNext()){
						string key = (string)iterator.Next();
						AttemptFill((ObjectList)Rows.Fetch(i), key, FieldBuffers.Get(key).ToString());
					}
				}
			}
			rowsFilled = true;
		}

		/// <summary>
		/// Turns the buffered rows into data rows and hands them to the context or the sink
		/// </summary>
		private void BufferToRow(){
			// Paging applies only with both a sink and a positive pageSize. Paged rows are
			// collected into a new ResultItems batch, while other rows are handed over one by one.
			bool paged = ItemSink != null && pageSize > 0;
			this.WriteBufferAsRows();

			SynchronizedHashtable _urisWithColumnNumbers = initCaptionMapForFlattened();

			if(paged){
				ResultItems = new ItemList<DataRow2>();
			}

			for(int i = 0; i < Rows.GetCount(); i++)
			{
				DataRow2 coordinateRecord;
				if(paged){
					coordinateRecord = ItemContext.CreateRow();
				} else {
					coordinateRecord = ItemContext.GetRow();
				}

				// In lower-case mode a row keeps its values positionally, with the caption map.
				// Otherwise a child row gets one named entry per caption, and lists stay lists.
				if(IsLowerCaseNames()){
					coordinateRecord.SetFlattened(true);
					coordinateRecord.SetValues((ObjectList)Rows.Fetch(i));
					coordinateRecord.SetColumnIndexes(_urisWithColumnNumbers);
				} else {
					coordinateRecord.SetTableName("*");
					DataRow2 childRecord = ItemContext.CreateRow();
					ItemEnumerator columnHeaders = _urisWithColumnNumbers.GetKeyReader();
					// the actual columns in the expanded row
					ObjectList expandedRow = (ObjectList)Rows.Fetch(i);

					int expectedColNums = expandedRow.GetCount();
					while(columnHeaders.HasNext()){
						string _uri = (string) columnHeaders.Next();
						int colNum = (int) _urisWithColumnNumbers.GetValue(_uri);
						// Rows finished before a column was first seen are shorter than the column
						// count, so columns past a row's end are skipped.
						if(colNum < expectedColNums){
							if(expandedRow.Fetch(colNum) is ObjectList){
								childRecord.PutList(_uri, (ObjectList)expandedRow.Fetch(colNum));
							} else {
								childRecord.PutValue(_uri, (string)expandedRow.Fetch(colNum));
							}
						} // otherwise skip the appending of val
					}
					coordinateRecord.SetChild(childRecord);
				}

				// Without a sink the context commits each row; with a sink and no paging the sink
				// receives the context per row; with paging the rows go to the sink in one batch
				// after the loop.
				if(ItemSink == null){
					ItemContext.CommitRow();
				}  else if (!paged) {
					ItemSink.Receive(ItemContext);
				}  else {
					ResultItems.Add(coordinateRecord);
				}
			}
			if(paged){
				ItemSink.ReceiveBatch(ResultItems);
			}

			// clear the buffer when paging
			if(pageSize > 0){ Rows.Clear(); rowsFilled = false; }
		}

		/// <summary>
		///  Returns the buffered rows as data rows.
		/// </summary>
		public ItemList<DataRow2> GetResults()
		{
			// check if we have already converted
			if(ResultItems != null && ResultItems.GetCount() > 0){
				// Cached results are returned only when non-empty, so an empty result is rebuilt
				// on each call.
				return ResultItems;
			}
			InvokeHandledErrors();
			// Buffer any remaining columns in buffer
			if(CurrentRow.GetCount() > 0){
				var tempColValue = new ObjectList();
				tempColValue.AppendAll((ICollection) CurrentRow);
				Rows.Add(tempColValue);
				CurrentRow.Clear();
			}

			// Does the same conversion as BufferToRow, but only collects new rows and never
			// commits them or hands them to a sink.
			WriteBufferAsRows();
			SynchronizedHashtable _urisWithColumnNumbers = initCaptionMapForFlattened();

			ResultItems = new ItemList<DataRow2>();
			for(int i = 0; i < Rows.GetCount(); i++)
			{
				DataRow2 record = ItemContext.CreateRow();
				if(IsLowerCaseNames()){
					record.SetFlattened(true);
					record.SetValues((ObjectList)Rows.Fetch(i));
					record.SetColumnIndexes(_urisWithColumnNumbers);
				} else {
					ItemEnumerator columnHeaders = _urisWithColumnNumbers.GetKeyReader();
					ObjectList expandedRow = (ObjectList)Rows.Fetch(i);

					int expectedColNums = expandedRow.GetCount();
					while(columnHeaders.HasNext()){
						string _uri = (string) columnHeaders.Next();
						int colNum = (int) _urisWithColumnNumbers.GetValue(_uri);
						if(colNum < expectedColNums){
							if(expandedRow.Fetch(colNum) is ObjectList){
								record.PutList(_uri, (ObjectList)expandedRow.Fetch(colNum));
							} else {
								record.PutValue(_uri, (string)expandedRow.Fetch(colNum));
							}
						} // otherwise skip the appending of val
					}
				}
				// Add the rows to the buffer
				ResultItems.Add(record);
			}
			return ResultItems;
		}

		/// <summary>
		/// Builds the column name for the current position relative to the row element
		/// </summary>
		private string TableName(){
			// Returns "/" outside root and row elements, which the loop below turns into a single
			// separator.
			string _table = "/";
			if(InRowElement){
				// Inside a row element, the column name is the short path after the root and its
				// slash.
				if(RowPath.Length <= ShortPathBuffer.GetLength()){
					_table = StringHelper.Substring(ShortPathBuffer, RootPath.Length + 1);
				}
			}  else if(InRepeatBlock) {
				string _currentURI = this.UseFullPaths ? FullPathBuffer.ToString() : ShortPathBuffer.ToString();
				int lastIndexOfRoot = RootPath.LastIndexOf('/');
				int lastIndexOfPath = _currentURI.LastIndexOf('/');
				// The name is taken after the root's last slash, then the root element's own
				// segment is dropped: with root "/json/items", "/json/items[2]/price" gives
				// "price". Paths no deeper than the root, or ending in '/', keep "/".
				if(lastIndexOfPath > lastIndexOfRoot && lastIndexOfPath != _currentURI.Length - 1){
					_table = StringHelper.Substring(_currentURI, lastIndexOfRoot + 1);
					_table = StringHelper.Substring(_table, _table.IndexOf('/') + 1);
					if(trimIndexedSegments){
						// drop leading index segments
						while(_table.IndexOf('[') == 0){
							_table = StringHelper.Substring(_table, _table.IndexOf(']') + 1);
							if(_table.IndexOf('/') == 0){
								_table = StringHelper.Substring(_table, 1); // remove the leading '/' after ']'
							}
						}
					}
				}
			}

			char[] _jpath3 = new char[_table.Length];
			int _jpathLength = 0;

			// '/' becomes the separator, '[' becomes the separator unless keepBrackets is set, and
			// ']' is dropped, so "tags[2]" gives "tags_2". A '/' or '\' right after '\' replaces
			// it, so an escaped slash survives as a literal '/'.
			for(int k = 0; k < _table.Length; k++)
			{
				char c = _table[k];
				if(c == '/' || c == '\\')
				{
					if( _jpathLength == 0 || _jpath3[_jpathLength - 1] != '\\')
					{
						_jpath3[_jpathLength] = (c == '\\') ? '\\' : this.separator;
						_jpathLength++;
					}  else {
						_jpathLength--;
						_jpath3[_jpathLength] = c;
						_jpathLength++;
					}
				} else if(c == '[' && !keepBrackets) {
					_jpath3[_jpathLength] = this.separator;
					_jpathLength++;
				}  else if(c != ']' || keepBrackets) {
					_jpath3[_jpathLength] = c;
					_jpathLength++;
				}
			}

			return new string(_jpath3, 0, _jpathLength);
		}

		/// <summary>
		/// Appends the value of a content token to the value buffer
		/// </summary>
		public void AppendValue(string node)
		{
			// While an error is parked, values are ignored.
			if(PendingError != null){
				return;
			}
			try
			{
				string value = "";
				// Null tokens mark the value as null and add nothing. Text is unescaped only when
				// nested columns are captured as JSON and raw strings aren't kept, the one case in
				// which ConfigureReader skipped the string option.
				if(!capturingNested || nestedFormat == FormatXml){
					if(StreamReader.GetTokenType() == 5){ // null token
						value = null;
						ValueIsNull = true;
					} else {
						if(!hasNestedColumns || nestedFormat == FormatXml || keepRawStrings){
							value = node;
						} else {
							value = StringUtil2.Unescape(node, true);
						}
						ValueIsNull = false;
					}
				} else if(nestedFormat == FormatJson){
					value = node;
				}
				// Several content tokens are joined by the delimiter, and a null adds only the
				// delimiter: "a", null, "b" gives "a,,b".
				if(ValueBuffer.GetLength() > 0){
					ValueBuffer.Append(delimiter);
				}
				if(value != null){
					ValueBuffer.Append(value);
				}
			}
			catch(Exception e){
				PendingError = e;
			}
		}

		///<summary>
		/// Tracks the paths when an element, object or array starts
		///</summary>
		public void HandleStartToken(string node)
		{
			if(PendingError != null){
				return;
			}
			try
			{
				// Once a page is full, it is flushed before a new element of the repeat block
				// starts.
				if(InRepeatBlock && pageSize > 0 && Rows.GetCount() == pageSize){
					BufferToRow();
				}
				string repeatCandidate = "";

				// The depth arrays are doubled before a push would write past their end.
				if(depth == FullPathDepths.Length - 1){
					BufferTracks();
				}
				int stackIndex = StreamReader.GetStackSize() - 1;
				// The parent on the stack is '[', so this token starts an array entry, and idx is
				// that entry's index.
				if(IsInArray(stackIndex)){
					int idx = StreamReader.GetIndexAt(stackIndex - 1);
					if(this.UseFullPaths){
						// An array inside an array pushes a level that adds "[idx]" to the full
						// path and "[i]" to the short path, with a '/' first when the grandparent
						// is also an array.
						if(node.Equals("[")){
							depth++;
							FullPathDepths[depth] = FullPathBuffer.GetLength();
							this.ShortPathDepths[depth] = ShortPathBuffer.GetLength();
							if(hasRepeatPaths){
								RepeatPathDepths[depth] = RepeatPathBuffer.GetLength();
							}

							if(IsInNestedArray(stackIndex)){
								FullPathBuffer.Append("/");
								ShortPathBuffer.Append("/");
								if(hasRepeatPaths){
									RepeatPathBuffer.Append("/");
								}
							}
							FullPathBuffer.Append("[").Append(idx).Append("]");
							ShortPathBuffer.Append("[i]");
							if(hasRepeatPaths){
								RepeatPathBuffer.Append("[i]");
							}
						}  else if(IsInNestedArray(stackIndex)){
							depth++;
							FullPathDepths[depth] = FullPathBuffer.GetLength();
							FullPathBuffer.Append("/").Append("[").Append(idx).Append("]");
							this.ShortPathDepths[depth] = ShortPathBuffer.GetLength();
							ShortPathBuffer.Append("/[i]");
							if(hasRepeatPaths){
								RepeatPathDepths[depth] = RepeatPathBuffer.GetLength();
								RepeatPathBuffer.Append("/[i]");
							}
						}  else if(idx >= minArrayIndex && !FullPathBuffer.ToString().Equals(RootPath)){
							depth++;
							FullPathDepths[depth] = FullPathBuffer.GetLength();
							if(!FullPathBuffer.ToString().Equals(RowPath)){
								FullPathBuffer.Append("[").Append(idx).Append("]");
							}
							this.ShortPathDepths[depth] = ShortPathBuffer.GetLength();
							if(hasRepeatPaths){
								RepeatPathDepths[depth] = RepeatPathBuffer.GetLength();
							}
						}
					}
					if(InRepeatBlock && node.Equals("[")){
						relativeDepth++;
					}

					// Starting an array entry inside a repeat block, below the root, sets the
					// array level whose index decides truncation.
					if(maxArrayIndex >= 0 && InRepeatBlock && !RootPath.Equals(ShortPathBuffer.ToString())){
						truncateDepth = stackIndex - 1;
						if(StreamReader.GetIndexAt(truncateDepth) < maxArrayIndex && node.Equals("[")){
							truncateDepth = stackIndex;
						}
					}
				} else if(!node.Equals("{") && !node.Equals("[")){
					if(hasRepeatPaths){
						repeatCandidate = (this.UseFullPaths ? FullPathBuffer : ShortPathBuffer) + "/*";
					}
					depth++;
					ShortPathDepths[depth] = ShortPathBuffer.GetLength();
					ShortPathBuffer.Append("/").Append(node);

					if(this.UseFullPaths){
						FullPathDepths[depth] = FullPathBuffer.GetLength();
						FullPathBuffer.Append("/").Append(node);
					}
					if(hasRepeatPaths){
						RepeatPathDepths[depth] = RepeatPathBuffer.GetLength();
						RepeatPathBuffer.Append("/").Append(node);
					}
					if(hasDefaultValues){
						currentPath = this.UseFullPaths ? FullPathBuffer.ToString() : ShortPathBuffer.ToString();
					}
				} else {
					if(node.Equals("[")){
						if(maxArrayIndex >= 0 && InRepeatBlock){
							if(truncateDepth < 0 || StreamReader.GetIndexAt(truncateDepth) < maxArrayIndex){
								if(!RootPath.Equals(ShortPathBuffer.ToString())){
									truncateDepth = stackIndex;
								}
							}
						}
						// The root array gives a one-character separator name, which is not
						// recorded.
						if(collectArrayPaths){
							string arrayPath = TableName();
							if(!arrayPaths.ContainsKey(arrayPath)){
								// don't track the root
								if(arrayPath.Length != 1 || arrayPath[0] != this.separator) {
									arrayPaths.Put(arrayPath, InRepeatBlock);
								}
							}
						}
					}
					if(InRepeatBlock && ShortPathBuffer.GetLength() >= RootPath.Length){
						relativeDepth++;
					}
				}

				// A block starts either at a repeat-path child, whose start depths are taken from
				// the full-path depths, or at a root path. In the second case the full path is
				// reset to the short path, so indexes above the root never reach column names.
				if(!InRepeatBlock){
					if(hasRepeatPaths && repeatPaths.Contains(repeatCandidate)){
						RepeatPath = repeatCandidate;
						RepeatPathBuffer.SetLength(0);
						RepeatPathDepths = new int[FullPathDepths.Length];
						for(int k = 0; k <= depth; k++){
							RepeatPathDepths[k] = FullPathDepths[k];
						}
						RepeatPathBuffer.Append(repeatCandidate);
						RootPath = ShortPathBuffer.ToString();
						InRepeatBlock = true;
						repeatElementName = node;
						relativeDepth = 0;
					}  else if(rootPaths.Contains(ShortPathBuffer.ToString()) ||
						(this.UseFullPaths && rootPaths.Contains(FullPathBuffer.ToString()))){
						InRepeatBlock = true;
						// When the root is opened by '[', its name is read from the text between
						// the last '/' and the last '[' of the full path.
						repeatElementName = node.Equals("[") ? LastElementName() : node;
						relativeDepth = 0;
						RootPath = ShortPathBuffer.ToString();
						if(this.UseFullPaths){
							FullPathBuffer.SetLength(0);
							FullPathBuffer.Append(ShortPathBuffer);
							FullPathDepths = new int[this.ShortPathDepths.Length];
							for(int k = 0; k <= depth; k++){
								FullPathDepths[k] = this.ShortPathDepths[k];
							}
						}
					}
				}

				if(hasRowPaths && rowPaths.Contains(ShortPathBuffer.ToString()))
				{
					InRowElement = true;
					RowPath = ShortPathBuffer.ToString();
				}

				// Each element that first reaches nestedDepth + 1 levels below the root is
				// registered as a nested column named by TableName, and raw strings are switched
				// on for the capture.
				if(nestedDepth >= 0 && relativeDepth == nestedDepth + 1 && !this.capturingNested){
					if(nestedColumnMap == null){
						nestedColumnMap = new SynchronizedHashtable();
					}
					if(!nestedColumnMap.ContainsKey(ShortPathBuffer.ToString())){
						hasNestedColumns = true;
						StreamReader.Config("StringProcessingOptions=0");
						nestedColumnMap.Put(ShortPathBuffer.ToString(), TableName());
					}
				}

				// Entering a nested column starts a capture with a reset builder. nestedStartDepth
				// marks the first stack level written into nested paths.
				if(hasNestedColumns && !this.capturingNested && InRepeatBlock){
					if(nestedColumnMap.ContainsKey(ShortPathBuffer.ToString()) || nestedColumnMap.ContainsKey(RepeatPathBuffer.ToString())){
						this.capturingNested = true;
						nestedStartDepth = stackIndex;
						if(nestedDepth >= 0 && relativeDepth == nestedDepth + 1){
							nestedStartDepth--;
						}
						if(nestedFormat == FormatXml){
							if(xmlBuilder == null){
								xmlBuilder = new XPathXmlBuilder();
							}  else {
								xmlBuilder.Reset();
							}
							xmlBuilder.SetWriteDeclaration(false);
							xmlBuilder.SetRowMode(true);
						}  else if(nestedFormat == FormatJson){
							if(jsonBuilder == null){
								jsonBuilder = new XPathJsonBuilder();
							}  else {
								jsonBuilder.Reset();
							}
							jsonBuilder.SetRowArrayMode(true);
							jsonBuilder.SetWriteEmptyValues(writeEmptyValues);
						}
					}
				}

				if(subscriptionHub != null){
					subscriptionHub.Subscribe(FullPathBuffer);
				}

				// Text buffered before an object or array starts is written to the enclosing
				// column; when the full path ends in an index, the trailing separator part is
				// dropped, for example "items_2" becomes "items".
				if(ValueBuffer.GetLength() > 0) {
					if(node.Equals("{") || node.Equals("[")){
						string s = this.TableName();
						if(this.UseFullPaths && FullPathBuffer.CharAt(FullPathBuffer.GetLength() - 1) == ']'){
							s = StringHelper.Substring(s, 0, s.LastIndexOf(this.separator));
						}
						SetColumn(s, ValueBuffer.ToString());
					}
				}
				ValueIsNull = true;
			}
			catch(Exception e){
				PendingError = e;
			}
		}

		private string LastElementName(){
			return StringHelper.Substring(FullPathBuffer, FullPathBuffer.LastIndexOf("/") + 1, FullPathBuffer.LastIndexOf("["));
		}

		///<summary>
		/// Writes the buffered value when an element, object or array ends
		///</summary>
		public void HandleEndToken(string node)
		{
			if(PendingError != null){
				return;
			}

			if(subscriptionHub != null){
				subscriptionHub.Notify(FullPathBuffer, ValueBuffer.ToString());
			}

			int topStackIndex = StreamReader.GetStackSize() - 1;
			bool _empty = false;
			// Inside a truncated array, entries at or above maxArrayIndex lose their value and
			// only keep path bookkeeping; closing that array ends truncation.
			if(truncateDepth >= 0){
				if(StreamReader.GetIndexAt(truncateDepth) >= maxArrayIndex){
					_empty = true;
					ValueBuffer.SetLength(0); // clear column
					ValueIsNull = true;
				}
				if(node.Equals("]") && topStackIndex == truncateDepth){
					truncateDepth = -1;
				}
			}

			// Structural closes and the document root are handled here and return early; value and
			// named-member closes continue below.
			if(node.Equals("]") || node.Equals("}") || node.Equals("json")) // closers or doc root
			{
				if(IsInArray(topStackIndex)){
					try{
						// With pushEmptyObjects, closing an object in an array writes a null
						// column, so that even an empty entry leaves a slot.
						if(this.pushEmptyObjects && !_empty && node.Equals("}") && lastParentName.Equals("[")){
							string _jpathNode = this.TableName();
							SetColumn(_jpathNode, null);
							if(this.trackRepeatOrder){
								SetColumn("json:repeatElementOrder", _jpathNode);
							}
						}
					}  catch (ProviderException) {
					}
					// Closing an entry of a nested array flushes a running capture and pops the
					// level pushed at its start.
					if(this.UseFullPaths && IsInNestedArray(topStackIndex)){
						if(capturingNested){
							try{
								WriteNestedValue(null, false);
							}catch(Exception ee){
								PendingError = ee;
							}
						}
						PopPath();
					} else {
						if(node.Equals("]")){
							// Under PushDelimited, closing an array right after an unnamed value
							// writes all the delimited values at once.
							if(literalBehavior == JsonLiterals_PushDelimited && StringUtil2.IsNullOrEmpty(lastToken)){
								try{
									SetColumn(TableName(), ValueBuffer.ToString());
								}  catch (Exception ee) {
									PendingError = ee;
								}
							}
							if(capturingNested && this.UseFullPaths){
								try{
									WriteNestedValue(null, false);
								}catch(Exception ee){
									PendingError = ee;
								}
							}
						}

						// Closing an entry may complete a repeat element or row element, unless a
						// nested capture is running.
						if(!capturingNested){
							try{
								if(EndRepeatElement(node)){
									ValueIsNull = true;
								}
							}
							catch(Exception ee){
								PendingError = ee;
							}
						}
						// Pops only when HandleStartToken pushed for this entry, that is, for '['
						// or for an index at or above minArrayIndex away from the root, which
						// keeps the depth arrays balanced.
						if(this.UseFullPaths && (node.Equals("]") ||
						 StreamReader.GetIndexAt(topStackIndex - 1) >= minArrayIndex && !FullPathBuffer.ToString().Equals(RootPath))){
							PopPath();
						}
					}
				}  else if(topStackIndex == 0) {
					try{
						if(capturingNested){
							try{
								WriteNestedValue(null, false);
							}catch(Exception ee){
								PendingError = ee;
							}
						}
						if(EndRepeatElement(node)){
							ValueIsNull = true;
						}
						if(pageSize > 0){
							BufferToRow();
						}
						PopPath();
					}	catch(Exception e){
						PendingError = e;
					}
				}

				if(InRepeatBlock){
					if(ShortPathBuffer.GetLength() >= RootPath.Length &&
						(!node.Equals("}") || !IsInArray(topStackIndex))){
						relativeDepth--;
					}
				}else {
					relativeDepth = -1;
				}

				// The previous-close state is recorded so that the next close can detect a value
				// that was already written.
				lastParentName = topStackIndex > 0 ? StreamReader.GetNameAt(topStackIndex - 1) : "";
				lastDepth = topStackIndex - 1;
				lastToken = node;
				if(node.Equals("]")){
					lastArrayIndex = StreamReader.GetIndexAt(topStackIndex);
				}  else {
					lastArrayIndex = -1;
				}
				return;
			}

			// An empty name means a value close, whose name is read from the stack. When that name
			// is '[', the value is a bare array entry.
			string charToken = StringUtil2.IsNullOrEmpty(node) ? StreamReader.GetNameAt(topStackIndex) : node;
			bool obCloseToken = StringUtil2.IsNullOrEmpty(node) && charToken.Equals("[");
			string userCols = ShortPathBuffer.ToString();
			string jpath_cols = this.UseFullPaths ? FullPathBuffer.ToString() : userCols;

			string _defaultCol = "";

			// Truncated values skip all column work; the path is popped only if it was pushed.
			if(_empty){
				if(!obCloseToken)	{
					PopPath();
					lastParentName = charToken;
					lastDepth = topStackIndex;
				}  else {
					lastParentName = topStackIndex > 0 ? StreamReader.GetNameAt(topStackIndex - 1) : "";
					lastDepth = topStackIndex - 1;
				}
				lastToken = node;
				return;
			}

			try
			{
				string _tn  = null;
				// Mapped columns are chosen first. StoreLiteral keeps values outside repeat blocks
				// as literals and returns null, so SetColumn below is skipped for them.
				if(hasColumns && columnMap.ContainsKey(jpath_cols)){
					if(literalBehavior != JsonLiterals_PushDelimited || !StringUtil2.IsNullOrEmpty(node)){
						_tn = this.StoreLiteral(columnMap, jpath_cols, obCloseToken);

						if(this.trackRepeatOrder){
							_defaultCol = (string)columnMap.GetValue(jpath_cols);
						}
					}
				}   else if(hasColumnNames && columnNameMap.ContainsKey(userCols)){
					if(lastDepth != topStackIndex || !lastParentName.Equals(node)){
						_tn = this.StoreLiteral(columnNameMap, userCols, obCloseToken);
						if(this.trackRepeatOrder){
							_defaultCol = (string)columnNameMap.GetValue(userCols);
						}
					}
				}  else {
					bool handledDefault = false;
					// Default-value columns accumulate text in the buffer of the current scope,
					// and that text is written when the row or block closes. _tn is cleared
					// afterwards, so nothing is written now.
					if(hasDefaultValues && (defaultValueMap.ContainsKey(currentPath) || (
						defaultValueMap.ContainsKey(userCols) && !excludedPaths.ContainsKey(userCols) ||
						!StringUtil2.IsNullOrEmpty(RepeatPath) && defaultValueMap.ContainsKey(RepeatPathBuffer.ToString())))){
						handledDefault = true;
						if(!(lastDepth == topStackIndex && lastParentName.Equals(node) &&
							(literalBehavior != JsonLiterals_PushDelimited || !lastToken.Equals("]"))))
						{
							_tn = currentPath;

							if(!StringUtil2.IsNullOrEmpty(RepeatPath) && defaultValueMap.ContainsKey(RepeatPathBuffer.ToString())){
								_tn = (string) defaultValueMap.GetValue(RepeatPathBuffer.ToString());
							} else if(StringUtil2.IsNullOrEmpty((string) defaultValueMap.GetValue(currentPath))){
								_tn = userCols;
							}

							if(!obCloseToken || literalBehavior != JsonLiterals_PushDelimited)
							{
								if(InRowElement){
									if(RowFieldBuffers.ContainsKey(_tn)) {
										RowFieldBuffers.Get(_tn).Append(delimiter).Append(ValueBuffer.ToString());
									} else {
										RowFieldBuffers.Put(_tn, new TextBuilder(ValueBuffer.ToString()));
									}
								}  else if(InRepeatBlock){
									if(RepeatFieldBuffers.ContainsKey(_tn)){
										RepeatFieldBuffers.Get(_tn).Append(delimiter).Append(ValueBuffer.ToString());
									} else {
										RepeatFieldBuffers.Put(_tn, new TextBuilder(ValueBuffer.ToString()));
									}
								}  else {
									if(FieldBuffers.ContainsKey(_tn)) {
										FieldBuffers.Get(_tn).Append(delimiter).Append(ValueBuffer.ToString());
									} else {
										FieldBuffers.Put(_tn, new TextBuilder(ValueBuffer.ToString()));
									}
								}
							}
							_tn = null; // don't overwrite below conditionals
						}
					}
					if(!handledDefault){
						// A bare array entry can be mapped by index; a column keyed
						// "/json/tags[2]" takes only the entry at index 2.
						if(obCloseToken && hasColumns &&
							columnMap.ContainsKey(jpath_cols + "[" + StreamReader.GetIndexAt(topStackIndex) + "]"))
						{
							_tn = this.StoreLiteral(columnMap, jpath_cols + "[" + StreamReader.GetIndexAt(topStackIndex) + "]", obCloseToken);

							if(this.trackRepeatOrder){
								_defaultCol = (string)columnMap.GetValue(jpath_cols + "[" + StreamReader.GetIndexAt(topStackIndex) + "]");
							}
						} else if(obCloseToken && hasColumns &&
							columnMap.ContainsKey(userCols + "[" + StreamReader.GetIndexAt(topStackIndex) + "]"))
						{
							_tn = this.StoreLiteral(columnMap, userCols + "[" + StreamReader.GetIndexAt(topStackIndex) + "]", obCloseToken);

							if(this.trackRepeatOrder){
								_defaultCol = (string)columnMap.GetValue(userCols + "[" + StreamReader.GetIndexAt(topStackIndex) + "]");
							}
						} else if(InRowElement && hasColumns && columnMap.ContainsKey(userCols)){
							_tn = userCols;

							if(this.trackRepeatOrder){
								_defaultCol = (string)columnMap.GetValue(userCols);
							}
						} else if(InRepeatBlock && hasColumns && !StringUtil2.IsNullOrEmpty(RepeatPath) && columnMap.ContainsKey(RepeatPathBuffer.ToString())){
							_tn = RepeatPathBuffer.ToString();

							if(this.trackRepeatOrder){
								_defaultCol = (string)columnMap.GetValue(RepeatPathBuffer.ToString());
							}
						} else if(autoDetectColumns && InRepeatBlock && !this.capturingNested){
							if(!lastToken.Equals("}") || lastParentName.Equals("[")){
								if(rootPaths.GetCount() == 1){
									if(this.UseFullPaths && !trimIndexedSegments){
										_tn = jpath_cols;
									}  else {
										_tn = userCols;
									}
									if(!detectedColumns.ContainsKey(_tn) || (obCloseToken && literalBehavior == JsonLiterals_PushIndexedPopAbove)){
										string uty = "";

										uty = TableName();

										// For a named value under an indexed parent, the parent's
										// "_n" suffix is cut off, so "items_3" becomes "items" and
										// every entry shares one column.
										if(!charToken.Equals("[")){
											int parentIndx = StreamReader.GetIndexAt(topStackIndex - 1);
											if(parentIndx > 0){
												// mask the parent index
												IndexBuffer.SetLength(0);
												IndexBuffer.Append(separator).Append(parentIndx);
												uty = StringHelper.Substring(uty, 0, uty.Length - IndexBuffer.GetLength());
											}
										}

										if(!IsLowerCaseNames())
											uty = StringUtil2.ToColumnName(uty);
										// name[3] -> name_3
										if(obCloseToken && literalBehavior == JsonLiterals_PushIndexedPopAbove){
											detectedColumns.Put(_tn + this.separator + StreamReader.GetIndexAt(topStackIndex), uty + this.separator + StreamReader.GetIndexAt(topStackIndex));
										}  else {
											detectedColumns.Put(_tn, uty);
										}
									}

									if(this.trackRepeatOrder){
										_defaultCol = TableName();
										if(!IsLowerCaseNames())
											_defaultCol = StringUtil2.ToColumnName(_defaultCol);
									}
								}  else {
									// With several roots the generated name itself is the column
									// key.
									_tn = TableName();

									if(!charToken.Equals("[")){
										int parentIndx = StreamReader.GetIndexAt(topStackIndex - 1);
										if(parentIndx > 0){
											// mask the parent index
											IndexBuffer.SetLength(0);
											IndexBuffer.Append(separator).Append(parentIndx);
											_tn = StringHelper.Substring(_tn, 0, _tn.Length - IndexBuffer.GetLength());
										}
									}

									if(!IsLowerCaseNames())
										_tn = StringUtil2.ToColumnName(_tn);

									if(this.trackRepeatOrder){
										_defaultCol = _tn;
									}
								}
							}
						}
					}
				}

				// During a nested capture the value goes to the document builder instead of a
				// column.
				if(this.capturingNested){
					WriteNestedValue(node, obCloseToken);
				}  else if(!StringUtil2.IsNullOrEmpty(_tn))  {
					// Under PushDelimited, unnamed value closes are not written, so they can
					// accumulate; a null that just closes the row element itself is also skipped.
					if(literalBehavior == JsonLiterals_PushDelimited) {
						if(!StringUtil2.IsNullOrEmpty(node) &&
						    (!ValueIsNull ||
							 lastDepth != topStackIndex ||
							 !lastParentName.Equals(node) ||
							 !lastToken.Equals("]")) &&
							(!InRowElement || !ValueIsNull || !userCols.Equals(RowPath) || !userCols.EndsWith(node))
						) {
							SetColumn(_tn, ValueIsNull ? null : ValueBuffer.ToString());

							if(this.trackRepeatOrder){
								SetColumn("json:repeatElementOrder", _defaultCol);
							}
						}
					}  else {

						// If pushing down as if mapped (arrays only)
						if(obCloseToken && literalBehavior == JsonLiterals_PushIndexedPopAbove){
							_tn = _tn + this.separator + StreamReader.GetIndexAt(topStackIndex);
							if(this.trackRepeatOrder){
								_defaultCol = _defaultCol + this.separator + StreamReader.GetIndexAt(topStackIndex);
							}
						}

						// Writes unless this close repeats the previous one at the same depth and
						// name; array entries always write.
						if(obCloseToken || lastDepth != topStackIndex || !lastParentName.Equals(node) || charToken.Equals(lastToken))
						{
							string _cached = ValueIsNull ? null : ValueBuffer.ToString();
							if(!InRowElement || _cached != null || !userCols.Equals(RowPath) ||
									!userCols.EndsWith(node)
							) {
								SetColumn(_tn, ValueIsNull ? null : ValueBuffer.ToString());

								if(this.trackRepeatOrder){
									SetColumn("json:repeatElementOrder", _defaultCol);
								}
							}
						}
					}
				}
				// A named close may be the end of the repeat or row element.
				if(charToken.Equals(node)){
					EndRepeatElement(node);
				}
			}catch(Exception e){
				PendingError = e;
			}

			// Under PushDelimited the buffer survives unnamed value closes, so array values keep
			// accumulating until the array closes.
			if(!node.Equals("") || this.capturingNested || literalBehavior != JsonLiterals_PushDelimited){
				ValueBuffer.SetLength(0); // reset column
				ValueIsNull = true;
			}

			// Named closes pop their level. Array entry values leave the path as it is and record
			// the array's parent instead.
			if(!obCloseToken){
				PopPath();
				lastParentName = charToken;
				lastDepth = topStackIndex;
			}  else {
				lastParentName = topStackIndex > 0 ? StreamReader.GetNameAt(topStackIndex - 1) : "";
				lastDepth = topStackIndex - 1;
			}
			lastToken = node;
		}

		/// <summary>
		/// Outside a repeat block the value is kept in literalValues under the column name and null
		/// is returned, so the caller writes nothing. Inside a block the path is returned as the
		/// column key.
		/// </summary>
		private string StoreLiteral(SynchronizedHashtable hash, string reqStr, bool pushbPath){
			// outside of a repeating element, keep the values as literals
			if(!InRepeatBlock){
				string node = (string)hash.GetValue(reqStr);
				if(!literalValues.ContainsKey(node)){
					literalValues.Put(node, new TypedList<string>());
				} else if(pushbPath && literalBehavior == JsonLiterals_PushDelimited){
					literalValues.Get(node).Clear();
				}
				literalValues.Get(node).Add(ValueBuffer.ToString());
				return null;
			}
			return reqStr;
		}

		/// <summary>
		/// True when the stack level below the top is '[', that is, the top is an array entry.
		/// </summary>
		private bool IsInArray(int topStackIndex){
			if(topStackIndex < 1){
				return false;
			}
			if(StreamReader.GetNameAt(topStackIndex - 1).Equals("[")){
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the level two below the given index is '['.
		/// </summary>
		private bool IsInNestedArray(int index){
			if(index < 2){
				return false;
			}
			if(StreamReader.GetNameAt(index - 2).Equals("[")){
				return true;
			}
			return false;
		}

		///<summary>
		/// Sets a column value in the current row
		///</summary>
		private void SetColumn(string node, string value){
			// Values inside a row element go to CurrentRowBuffer, which is merged with the block's
			// values later.
			if(InRowElement){
				AttemptFill(CurrentRowBuffer, node, value);
			}  else {
				AttemptFill(CurrentRow, node, value);
			}
		}

		///<summary>
		/// Stores a value in the column slot of the given row, turning repeated values into lists
		///</summary>
		private void AttemptFill(ObjectList _buffer, string node, string value){
			// An unknown path gets the next column number, equal to the current count, and the row
			// grows to fit it.
			object col = ElementIndexes.GetValue(node);
			int colNum;
			if(col == null){
				colNum = ElementIndexes.GetCount();
				ElementIndexes.Put(node, colNum);
			} else {
				colNum = (int) col;
			}

			if(colNum >= _buffer.GetCount()){
				_buffer.Resize(colNum + 1);
			}

			object o = _buffer.Fetch(colNum);
			// When the value sits in an object inside an array, the slot becomes a list padded to
			// the entry index. The first value of entry 3 gives three nulls followed by the value,
			// at position 3. Direct children of the root or the row are not padded.
			if(sizeNestedArrays){
				bool checkForCol = true;
				string m = node;

				if(this.autoDetectColumns && node[0] == '/') {
					m = TableName();
				}

				if(InRowElement){
					if(ShortPathBuffer.ToString().Equals(RowPath + "/" + StringHelper.Substring(m, m.IndexOf(separator) + 1))){
						checkForCol = false;
					}
				} else if(ShortPathBuffer.ToString().Equals(RootPath + "/" + m)){
					checkForCol = false;
				}

				if(checkForCol){
					int crumb = StreamReader.GetStackSize() - 2;
					if(crumb >= 0 && StreamReader.GetNameAt(crumb).Equals("{") && IsInArray(crumb)){
						int colNumBelowArraysIndexer = StreamReader.GetIndexAt(crumb - 1);
						if(o == null)
						{
							if(colNumBelowArraysIndexer > 0){
								var alloc = new ObjectList();
								alloc.Resize(colNumBelowArraysIndexer);
								_buffer.SetAt(alloc, colNum);
								o = alloc;
							}
						}  else if(o is ObjectList) {
							ObjectList o2 = (ObjectList) o;
							if(colNumBelowArraysIndexer > o2.GetCount()) {
								o2.Resize(colNumBelowArraysIndexer);
							}
						} else {
							ObjectList co2 = new ObjectList();
							co2.Add((string)o);
							if(colNumBelowArraysIndexer > co2.GetCount()) {
								co2.Resize(colNumBelowArraysIndexer);
							}
							_buffer.SetAt(co2, colNum);
							o = co2;
						}
					}
				}
			}

			// A column already set to null in this row becomes [null, value] on its next value, so
			// the earlier null keeps its position.
			if(o == null){
				int literalIndex = HasPendingNulls ? NullSlotIndexes.IndexOf(colNum) : -1;

				if(literalIndex >= 0){
					ObjectList us = new ObjectList();
					us.Add(null);
					us.Add(value);
					_buffer.SetAt(us, colNum);
					NullSlotIndexes.TakeAt(literalIndex);
					if(NullSlotIndexes.GetCount() == 0){
						HasPendingNulls = false;
					}
				}  else {
					_buffer.SetAt(value, colNum);
					if(value == null){
						NullSlotIndexes.Add(colNum); // remember the null slot
						HasPendingNulls = true;
					}
				}
			}  else if(o is ObjectList){
				((ObjectList)o).Add(value);
			}  else {
				if(ignoreDuplicates) { return; }
				// A second value turns a single-value slot into a list of both values.
				var x1 = new ObjectList();
				x1.Add((string)o);
				x1.Add(value);
				_buffer.SetAt(x1, colNum);
			}
			// clear the column
			ValueBuffer.SetLength(0);
			ValueIsNull = true; // set column to unassigned.
		}

		///<summary>
		/// Completes the current row when the repeating element or the row element closes.
		///</summary>
		private bool EndRepeatElement(string node) {
			// Returns true when the close ended the repeat root or the row element, so callers can
			// reset the null state.
			if(!InRepeatBlock){
				return false;
			}

			string lC = ShortPathBuffer.ToString();
			// Closing the root first writes the block's default values. The block ends only when
			// the closing token names the root.
			if(lC.Equals(RootPath)){
				if(hasDefaultValues){
					ItemEnumerator keys = RepeatFieldBuffers.GetKeyReader();
					while(keys.HasNext()){
						string _key = (string)keys.Next();
						SetColumn(_key, RepeatFieldBuffers.Get(_key).ToString());
					}
					RepeatFieldBuffers.Clear();
				}

				if(lC.EndsWith(node) && !StringUtil2.IsNullOrEmpty(node)){
					InRepeatBlock = false;
				}
				// Each collected row-element row becomes an output row, merged with the block's
				// own values: an empty slot takes the row's value, and two values form a list. For
				// example, block [7] and row [null, "x"] give [7, "x"].
				if(RepeatRows.GetCount() > 0){
					CurrentRow.Resize(ElementIndexes.GetCount());
					if(includeRepeatElementName){
						SetColumn(repeatElementNameColumn, repeatElementName);
					}
					for(int i = 0; i < RepeatRows.GetCount(); i++)
					{
						// merge each row element with the values of the repeating element
						ObjectList row = new ObjectList();
						ObjectList repeatRow = (ObjectList)RepeatRows.Fetch(i);
						row.AppendAll((ICollection)CurrentRow);
						int count = repeatRow.GetCount();
						if(count > CurrentRow.GetCount()){
							row.Resize(count);
						}
						for(int k = 0; k < count; k++){
							if(row.Fetch(k) == null){
								row.SetAt(repeatRow.Fetch(k), k);
							} else if(repeatRow.Fetch(k) != null){
								object existing = row.Fetch(k);
								if(existing is ObjectList){
									if(repeatRow.Fetch(k) is ObjectList){
										((ObjectList)existing).AppendAll((ICollection)(ObjectList)repeatRow.Fetch(k));
									} else {
										((ObjectList)existing).Add((string)repeatRow.Fetch(k));
									}
								} else {
									ObjectList merged = new ObjectList();
									merged.Add((string)existing);
									if(repeatRow.Fetch(k) is ObjectList){
										merged.AppendAll((ICollection)(ObjectList)repeatRow.Fetch(k));
									} else {
										merged.Add((string)repeatRow.Fetch(k));
									}
									row.SetAt(merged, k);
								}
							}
						}
						Rows.Add(row);
					}
					RepeatRows = new ObjectList();
				}  else if(pushRowsWithoutRowPaths || !hasRowPaths){
					// Without row elements the block's own row is emitted, padded to the current
					// column count.
					if(InRepeatBlock || CurrentRow.GetCount() > 0 || node.Equals("]")){
						if(StringUtil2.IsNullOrEmpty(RepeatPath) || !(RootPath + "/*").Equals(RepeatPath)){
							CurrentRow.Resize(ElementIndexes.GetCount());
							if(includeRepeatElementName){
								SetColumn(repeatElementNameColumn, repeatElementName);
							}
							Rows.Add(CurrentRow);
						}
					}
				}
				// A new list is needed because Rows keeps the old one.
				CurrentRow = new ObjectList();
				NullSlotIndexes.Clear();
				HasPendingNulls = false;
				return true;
			}
			// Closing a row element writes its default values and moves CurrentRowBuffer into
			// RepeatRows.
			if(lC.Equals(RowPath)){
				if(hasDefaultValues){
					ItemEnumerator keys = RowFieldBuffers.GetKeyReader();
					while(keys.HasNext()){
						string _key = (string)keys.Next();
						SetColumn(_key, RowFieldBuffers.Get(_key).ToString());
					}
					RowFieldBuffers.Clear();
				}
				if(lC.EndsWith(node)){
					InRowElement = false;
					RowPath = "";
				}
				if(InRowElement || CurrentRowBuffer.GetCount() > 0)
				{
					RepeatRows.Add(CurrentRowBuffer);
					CurrentRowBuffer = new ObjectList();
					NullSlotIndexes.Clear();
					HasPendingNulls = false;
				}
				return true;
			}
			return false;
		}

		///<summary>
		/// Writes a value of a nested document and stores the document once it closes
		///</summary>
		private void WriteNestedValue(string node, bool fpath){
			// Writes the current value under a path relative to the capture start. Names become
			// "/name", array levels become "/Row" except the innermost array holding a value,
			// empty names use JsonNode3.DefaultName, and indexes above 0 add "[n]", for example
			// "/tags[2]".
			int stackIndex = StreamReader.GetStackSize() - 1;
			if(node != null){
				if(lastDepth != stackIndex ||
					!lastParentName.Equals(node) ||
					lastArrayIndex < 0)
				{
					RowPathBuilder.SetLength(0);
					for(int i = nestedStartDepth; i <= stackIndex; i++){
						if(!StreamReader.GetNameAt(i).Equals("{")){
							if(StreamReader.GetNameAt(i).Equals("[")){
								if(i != stackIndex || StreamReader.GetNameAt(i - 1).Equals("[")){
									RowPathBuilder.Append("/Row");
								}
							}  else {
								RowPathBuilder.Append("/");
								if(StringUtil2.IsNullOrEmpty(StreamReader.GetNameAt(i))){
									RowPathBuilder.Append(JsonNode3.DefaultName);
								}  else {
									RowPathBuilder.Append(StreamReader.GetNameAt(i));
								}
							}
							if(StreamReader.GetIndexAt(i) > 0){
								RowPathBuilder.Append("[").Append(StreamReader.GetIndexAt(i)).Append("]");
							}
						}
					}

					if(nestedFormat == FormatXml){
						xmlBuilder.AddXPathWithValue(RowPathBuilder.ToString(), ValueBuffer.ToString());
					}  else if(nestedFormat == FormatJson){
						// Array entry values always get an index suffix, "[0]" when there is none.
						if(fpath){
							if(!RowPathBuilder.ToString().EndsWith("]")){
								RowPathBuilder.Append("[0]");
							}
							jsonBuilder.AddValue(RowPathBuilder.ToString(), ValueBuffer.ToString());
						}
						else if(lastToken.Equals("]") && lastParentName.Equals(node)){
							if(!ValueIsNull || RowPathBuilder.ToString().IndexOf('/', 1) > 0){
								jsonBuilder.AddValue(RowPathBuilder.ToString() + "[0]", ValueIsNull ? null : ValueBuffer.ToString());
							}
						}  else if(lastToken.Equals("}") && lastParentName.Equals(node)){
							if(!ValueIsNull || RowPathBuilder.ToString().IndexOf('/', 1) > 0){
								jsonBuilder.AddValue(RowPathBuilder.ToString(), ValueIsNull ? null : ValueBuffer.ToString());
							}
						}  else {
							jsonBuilder.AddValue(RowPathBuilder.ToString(), ValueBuffer.ToString());
						}
					}
				}
			}
			// When the closing element is the nested column, the built document is stored in that
			// column as one string, with "null" stored as null, the builder is reset and the
			// capture ends.
			string last = ShortPathBuffer.ToString();
			string lastURI = RepeatPathBuffer.ToString(); // the full 'URI' of the last token
			if(InRepeatBlock && !fpath){
				if(nestedFormat == FormatXml){
					if(nestedColumnMap.ContainsKey(last)){
						string col1 = xmlBuilder.ToString();
						xmlBuilder.Reset();
						SetColumn(last, col1.Equals("null") ? null : col1);
						this.capturingNested = false;
						return;
					}
					if(nestedColumnMap.ContainsKey(lastURI)){
						string col1 = xmlBuilder.ToString();
						xmlBuilder.Reset();
						SetColumn(lastURI, col1.Equals("null") ? null : col1);
						this.capturingNested = false;
						return;
					}
				}  else if(nestedFormat == FormatJson){
					if(nestedColumnMap.ContainsKey(last)){
						string col1 = jsonBuilder.ToString();
						jsonBuilder.Reset();
						SetColumn(last, col1.Equals("null") ? null : col1);
						this.capturingNested = false;
						return;
					}
					if(nestedColumnMap.ContainsKey(lastURI)){
						string col1 = jsonBuilder.ToString();
						jsonBuilder.Reset();
						SetColumn(lastURI, col1.Equals("null") ? null : col1);
						this.capturingNested = false;
					}
				}
			}
		}

		/// <summary>
		/// Cuts each buffer back to the length saved when this level was pushed, which restores the
		/// parent path.
		/// </summary>
		private void PopPath(){
			ShortPathBuffer.SetLength(this.ShortPathDepths[depth]);
			if(this.UseFullPaths){
				FullPathBuffer.SetLength(FullPathDepths[depth]);
			}
			if(hasRepeatPaths){
				RepeatPathBuffer.SetLength(RepeatPathDepths[depth]);
			}
			depth--;
			if(hasDefaultValues) {
				currentPath = this.UseFullPaths ? FullPathBuffer.ToString() : ShortPathBuffer.ToString();
			}
		}

		// doubles the size of the path depth arrays
		private void BufferTracks(){
			// Doubles all three depth arrays and copies only the levels in use.
			int l = FullPathDepths.Length * 2;
			int[] fullDepths = new int[l];
			int[] shortDepths = new int[l];
			int[] repeatDepths = new int[l];

			for(int i = 0; i <= this.depth; i++){
				fullDepths[i] = FullPathDepths[i];
				shortDepths[i] = this.ShortPathDepths[i];
				repeatDepths[i] = RepeatPathDepths[i];
			}

			FullPathDepths = fullDepths;
			this.ShortPathDepths = shortDepths;
			RepeatPathDepths = repeatDepths;
		}

		///<summary>
		/// Converts a '$.' path into '/' notation.
		///</summary>
		public static string NormalizeRootPath(string node){
			return ConvertBracketPath(node, false);
		}

		///<summary>
		/// Replaces '$.' notation with '/' notation, but maintains all other text, such as the escape character,
		/// brackets, array indexers, etc.
		///</summary>
		public static string ConvertBracketPath(string node, bool allowIndex){
			// Only paths starting with '$' are converted. For example "$.store.book[2]" gives
			// "/store/book[2]", and "$['a.b']" gives "/a.b", because dots inside quotes are kept.
			if(node.IndexOf('$') == 0){
				node = StringHelper.Substring(node, 1);
				TextBuilder Sb = new TextBuilder("/");
				bool quoted = false;
				char prev = '/';
				for(int i = 0; i < node.Length; i++){
					if(node[i] == '.'){
						if(quoted) {
							Sb.Append(".");
						}  else if(Sb.CharAt(Sb.GetLength() - 1) != '/') {
							Sb.Append("/");
						}
					}  else if(node[i] == '['){
						if(node[i + 1] != '\''){
							Sb.Append("[");
						}  else if(allowIndex) {
							if(i > 1 &&	node[i - 1] == ']'){
								Sb.Append("/");
							}
							Sb.Append("[");
						}  else if(Sb.CharAt(Sb.GetLength() - 1) != '/') {
							Sb.Append("/");
						}
					}  else if(node[i] == '\'') {
						if(quoted){
							quoted = false;
						}  else {
							quoted = true;
						}
					}  else if(node[i] == ']'){
						if(prev != '\'' || allowIndex){
							Sb.Append(']');
						}
					}  else {
						Sb.Append(node[i]);
					}
					prev = node[i];
				}
				return Sb.ToString();
			}
			return node;
		}

		/// <summary>
		/// These parser events carry nothing this reader needs, so they are ignored.
		/// </summary>
		public void OnIndexedTag(int index, string name){}
		public void OnTextNode(string text){}
		public void OnCommentNode(string text){}
		public void OnStartDocument(){}
		public void OnEndDocument(){}
		/// <summary>
		/// Characters written through the ITextWriter methods are parsed as they arrive, and Finish
		/// ends the read.
		/// </summary>
		public void WriteBuffer(char[] c){
			ParseBuffer(c, 0, c.Length);
		}
		public void WriteCharRange(char[] cbuf, int offset, int len){
			ParseBuffer(cbuf, offset, len);
		}
		public void Flush(){}
		public void Finish(){
			FinishReading();
		}
	}
}
