/*
 * Parses JSON incrementally from text written in chunks, running a character-driven state machine
 * in ProcessChar over one StringBuilder buffer and reporting names, values, structure and
 * delimiters to an optional JsonEventSink. With buildDom set it builds a JsonNode tree under
 * RootNode, which FindNode, SelectPath and GetCurrentText query afterwards; otherwise it tracks
 * the current location in a JsonPathStack whose path GetPathString returns. The fields state,
 * position, tokenStart, escapeRemaining and containerStack persist between writes, so a name,
 * string or run can be split across several WriteText or Write calls. inputFormat decides whether
 * parsing stops after one document or goes on through further records, which may be framed by
 * start and end delimiters. Configuration setters are meant to run before data is written, and
 * Restart clears parse state, sets inputFormat back to 0 and re-arms record handling.
 */
using System;
using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// A streaming JSON processor.
	/// </summary>
	internal sealed class JsonStreamParser : JsonReaderBase {

        /// <summary>
        /// Creates a new JsonStreamParser instance.
        /// </summary>
        /// <param name="sink">The event sink for the parser.</param>
        /// <param name="errorListener">The error listener for the connection.</param>
        public JsonStreamParser(Object sink, Object errorListener) : base(errorListener) {
            // Only a JsonEventSink is kept. Any other object, or null, leaves eventSink null, and
            // then every Notify method and hK drop their text.
            if (sink is JsonEventSink typedSink)
                eventSink = typedSink;

            // Reset creates the buffer and clears the container stack, so it must run before any
            // write; without it AppendText would start on a null buffer.
            Reset();
        }

        /// <summary>
        /// Clears per-document parse state only. Configuration flags, inputFormat, recordPending
        /// and matchedPath survive it, and Restart resets those three on top of this.
        /// </summary>
        private void Reset() {
            // input JSON data
            lastChar = '\0';

            // input JSON data buffering
            escapeRemaining = 0;
            position = 0;
            // State 0 sends the next character through the prologue, which skips a byte order
            // mark, detects a JSONP opening parenthesis and picks the first real state.
            state = 0;
            inJsonp = false;
            scalarDocument = false;

            // JSON token counting
            containerStack.Clear();

            // JSONPaths
            pathStack = null;
            // One rather than zero, because the non-caching write path removes tokenStart - 1
            // leading characters; with 1 the first write removes nothing.
            tokenStart = 1;
            // A fresh buffer drops any cached content, so ranges recorded by earlier nodes no
            // longer refer to it.
            buffer = new StringBuilder();

            // With RootNode null, SelectPath throws while TrySelect and ContainsPath return false,
            // until a document is parsed again with buildDom set.
            RootNode = null;
            CurrentNode = null;

            delimiterBuffer.v();

            // Encoding
            b("utf-8");
        }

        /// <summary>
        /// Resets the processor.
        /// </summary>
        public void Restart() {
            // Runs Reset and then restores the record bookkeeping, so the next document again
            // raises NotifyEndRecord when it completes.
            Reset();

            // Format 0 means a single document; after it ProcessChar moves to state 12, where
            // further content throws unless ignoreExtraChars is set.
            inputFormat = 0;
            recordPending = true;
            matchedPath = "";

            f((Exception)null);
        }

        /// <summary>
        /// Returns the specified property value.
        /// </summary>
        /// <param name="item">The property item.</param>
        /// <returns>A string containing the property value.</returns>
        protected internal override String MB(ConfigItem item) {
            // Only the "CacheContent" item is handled here; every other item goes to the base
            // class. When item.f() is true the flag comes back as "True" or "False" through
            // bool.ToString; otherwise the flag is set from item.b() and an empty string is
            // returned.
            if (item.e("CacheContent")) {
                if (item.f())
                    return GetCacheContent().ToString() ?? "";
                SetCacheContent(item.b());
            }
            else
                return base.MB(item);
            return "";
        }

        /// <summary>
        /// Returns the input format.
        /// </summary>
        /// <returns>The input format.</returns>
        public int GetInputFormat() {
            return inputFormat;
        }

        /// <summary>
        /// Sets the input format.
        /// </summary>
        /// <param name="format">The input format.</param>
        /// <exception cref="CngException">When the input is invalid.</exception>
        public void SetInputFormat(int format) {
            // Values 0 to 3 are accepted. ProcessChar treats 0 as one document followed by state
            // 12, 1 and 3 alike as documents read back to back, and 2 as records framed by
            // recordStartDelimiter and recordEndDelimiter.
            if (format < 0 || format > 3)
                throw new CngException(202, "Invalid InputFormat value.");
            // ignoreExtraChars is read only in state 12, the state format 0 enters after its
            // document; a non-zero format is refused while that flag is set.
            if (ignoreExtraChars && format != 0)
                throw new CngException(202, "IgnoreExtraChars must be False when InputFormat is set to a non-zero value.");

            inputFormat = format;
        }

        /// <summary>
        /// Returns the input record start delimiter.
        /// </summary>
        /// <returns>A delimiter string.</returns>
        public string GetRecordStartDelimiter() {
            return recordStartDelimiter;
        }

        /// <summary>
        /// Sets the input record start delimiter.
        /// </summary>
        /// <param name="delimiter">A delimiter string.</param>
        public void SetRecordStartDelimiter(string delimiter) {
            // Matched one character at a time in state 14. Class-1 characters are passed over
            // there while delimiterBuffer.a() is 0, and an empty delimiter lets state 14 hand the
            // current character straight to state 1.
            recordStartDelimiter = delimiter;
        }

        /// <summary>
        /// Returns the input record end delimiter.
        /// </summary>
        /// <returns>A delimiter string.</returns>
        public string GetRecordEndDelimiter() {
            return recordEndDelimiter;
        }

        /// <summary>
        /// Sets the input record end delimiter.
        /// </summary>
        /// <param name="delimiter">A delimiter string.</param>
        public void SetRecordEndDelimiter(string delimiter) {
            // Matched one character at a time in state 15 after each document in format 2; an
            // empty delimiter makes the record end be reported as soon as the document completes.
            recordEndDelimiter = delimiter;
        }

        /// <summary>
        /// Returns whether DOM tree generation is enabled.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetBuildDom() {
            return buildDom;
        }

        /// <summary>
        /// Sets whether DOM tree generation is enabled.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetBuildDom(bool value) {
            // Read on almost every step of ProcessChar, so it should be set before data is
            // written: true builds JsonNode objects under RootNode, false tracks the location in
            // pathStack instead.
            buildDom = value;
        }

        /// <summary>
        /// Sets whether input content is cached.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetCacheContent(bool value) {
            // With true the whole input stays in buffer; with false each write first trims the
            // text before tokenStart - 1, so buffer positions recorded earlier shift.
            cacheContent = value;
        }

        /// <summary>
        /// Returns whether all string parse options are enabled.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool HasAllOptions() {
            // 3 means both option bits, quote stripping and unescaping, are set.
            return (parseOptions == 3);
        }

        /// <summary>
        /// Sets whether all string parse options are enabled.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetAllOptions(bool value) {
            SetParseOptions(value ? 3 : 0);
        }

        /// <summary>
        /// Returns the string parse options.
        /// </summary>
        /// <returns>The options.</returns>
        public int GetParseOptions() {
            return parseOptions;
        }

        /// <summary>
        /// Sets the string parse options.
        /// </summary>
        /// <param name="options">The options.</param>
        public void SetParseOptions(int options) {
            parseOptions = options;
            // Bit 1 strips one surrounding quote from each end and bit 2 decodes backslash
            // sequences, both inside DecodeString. Any non-zero value also sends names and values
            // through DecodeString instead of returning the raw token; for example 2 unescapes a
            // string value but keeps its quotes.
            stripQuotes = (parseOptions & 1) == 1;
            unescape = ((parseOptions & 2) == 2);
        }

        /// <summary>
        /// Returns the path syntax.
        /// </summary>
        /// <returns>The path syntax.</returns>
        public int GetPathSyntax() {
            return pathSyntax;
        }

        /// <summary>
        /// Sets the path syntax.
        /// </summary>
        /// <param name="syntax">The path syntax.</param>
        public void SetPathSyntax(int syntax) {
            // 2 makes UsesJsonPath read every path as JSONPath; any other value lets
            // JsonPathCursor.IsJsonPath decide path by path.
            pathSyntax = syntax;
        }

        /// <summary>
        /// Returns whether extra input characters will be ignored.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetIgnoreExtraChars() {
            return ignoreExtraChars;
        }

        /// <summary>
        /// Sets whether extra input characters will be ignored.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetIgnoreExtraChars(bool value) {
            // Consulted only in state 12, for characters after the document other than class-1
            // characters and a closing JSONP parenthesis.
            ignoreExtraChars = value;
        }

        /// <summary>
        /// Returns whether array items are reported as separate entries.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetEmitArrayItems() {
            return emitArrayItems;
        }

        /// <summary>
        /// Sets whether array items are reported as separate entries.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetEmitArrayItems(bool value) {
            // When true, new containers push "{" and "[" markers onto pathStack and closing
            // brackets pass "}" and "]" to PopPath; when false, objects push no entry and every
            // array element pushes an empty name, which GetPath renders as an index.
            emitArrayItems = value;
        }

        /// <summary>
        /// Returns whether array items are counted.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetCountArrayItems() {
            return countArrayItems;
        }

        /// <summary>
        /// Sets whether array items are counted.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetCountArrayItems(bool value) {
            // In path mode PushPath starts the count of a "[" marker at -1 and of any other entry
            // at 0; array elements then raise the count of the "[" entry they belong to.
            countArrayItems = value;
        }

        /// <summary>
        /// Returns whether path matching is case-sensitive.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetCaseSensitive() {
            return caseSensitive;
        }

        /// <summary>
        /// Sets whether path matching is case-sensitive.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetCaseSensitive(bool value) {
            // Passed to the node search for slash paths only; the JSONPath branch of FindNode does
            // not use it.
            caseSensitive = value;
        }

        /// <summary>
        /// Returns the suppress events setting.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetSuppressEvents() {
            return suppressEvents;
        }

        /// <summary>
        /// Sets the suppress events setting.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetSuppressEvents(bool value) {
            // When true, PopPath reports the delimiter before popping and only in path mode with a
            // non-empty stack; when false it reports after popping, in both modes.
            suppressEvents = value;
        }

        /// <summary>
        /// Returns whether value text is tracked by buffer position.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetTrackValueText() {
            return trackValueText;
        }

        /// <summary>
        /// Sets whether value text is tracked by buffer position.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetTrackValueText(bool value) {
            // Lets GetCurrentText cut the raw text out of buffer by the node's recorded positions
            // instead of returning the node's stored text.
            trackValueText = value;
        }

        /// <summary>
        /// Returns whether the current name is tracked.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetTrackCurrentName() {
            return trackCurrentName;
        }

        /// <summary>
        /// Sets whether the current name is tracked.
        /// </summary>
        /// <param name="value">True or false.</param>
        public void SetTrackCurrentName(bool value) {
            // When true, SetKindAndFlush, PushPath and PopPath keep currentKey and currentKind up
            // to date in path mode, and GetCurrentKey returns currentKey instead of asking
            // CurrentNode.
            trackCurrentName = value;
        }

        /// <summary>
        /// Returns whether input content is cached.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetCacheContent() {
            return cacheContent;
        }

        /// <summary>
        /// Returns the JSONPath type of the current item.
        /// </summary>
        /// <returns>One of {0, 1, 2, 3, 4, 5}.</returns>
        public int GetCurrentIndex() {
            // In DOM mode the kind comes from CurrentNode, or from RootNode when nothing is
            // selected, and with neither it throws. In path mode it is the last kind recorded on
            // pathStack: 0 after an object, 1 after an array, 2 for a string, 3 for a class-2 run,
            // 4 for true or false, 5 for null.
            if (buildDom) {
                if (CurrentNode != null)
                    return CurrentNode.v();
                if (RootNode != null)
                    return RootNode.v();
            }
            else
                return pathStack.GetLastKind();

            throw new CngException(10233, "Invalid XPath.");
        }

        /// <summary>
        /// Returns the path items of the current node.
        /// </summary>
        /// <returns>A PathSegmentList.</returns>
        public PathSegmentList GetCurrentPathItems() {
            // Gives an empty list rather than null when no node is selected.
            if (CurrentNode == null)
                return new PathSegmentList();
            return CurrentNode.vB();
        }

        /// <summary>
        /// Returns the JSONPath row key of the current item.
        /// </summary>
        /// <returns>A JSONPath.</returns>
        public string GetCurrentKey() {
            // With trackCurrentName the key kept during parsing wins, even in DOM mode; otherwise
            // the selected node supplies it, or "" when none is selected.
            if (trackCurrentName)
                return currentKey;
            if (CurrentNode == null)
                return "";
            return CurrentNode.k();
        }

        /// <summary>
        /// Returns whether the specified JSONPath is valid.
        /// </summary>
        /// <param name="path">A JSONPath.</param>
        /// <returns>True or false.</returns>
        public bool ContainsPath(string path) {
            // A null or empty path, or the current-node path ("@" in JSONPath syntax, "."
            // otherwise), counts as not contained. The search itself leaves CurrentNode unchanged.
            bool jsonPath = UsesJsonPath(path);
            if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : "."))
                return false;

            if (RootNode == null)
                return false;

            return FindNode(path, jsonPath) != null;
        }

        /// <summary>
        /// Returns the last processed JSONPath.
        /// </summary>
        /// <returns>A JSONPath.</returns>
        public string GetMatchedPath() {
            return matchedPath;
        }

        /// <summary>
        /// Sets the current path in the JSON tree.
        /// </summary>
        /// <param name="path">A JSONPath.</param>
        /// <exception cref="CngException">When the supplied JSONPath is not found.</exception>
        public void SelectPathOrThrow(string path) {
            // An empty or current-node path keeps the selection without error; any other path that
            // matches nothing throws, and SelectPath itself throws when no tree was built.
            bool jsonPath = UsesJsonPath(path);
            if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : "."))
                return;

            if (!SelectPath(path, jsonPath))
                throw new CngException(10233, "Invalid XPath.");
        }

        /// <summary>
        /// Sets the current path in the JSON tree.
        /// </summary>
        /// <param name="path">A JSONPath.</param>
        /// <returns>True or false.</returns>
        public bool TrySelect(string path) {
            // Unlike SelectPath, a missing tree gives false here instead of an exception.
            bool jsonPath = UsesJsonPath(path);
            if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : "."))
                return false;

            if (RootNode == null)
                return false;

            return SelectPath(path, jsonPath);
        }

        /// <summary>
        /// Sets the current path in the JSON tree.
        /// </summary>
        /// <param name="path">A path.</param>
        /// <param name="jsonPath">Whether the path uses JSONPath syntax. True or false.</param>
        /// <returns>True or false.</returns>
        public bool SelectPath(string path, bool jsonPath) {
            // An empty or current-node path gives false with no change, a missing tree throws, and
            // CurrentNode moves only when a node is found.
            if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : "."))
                return false;

            if (RootNode == null)
                throw new CngException(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");

            JsonNode node = FindNode(path, jsonPath);

            if (node != null) {
                CurrentNode = node;

                // matchedPath records either the found node's own path text in the requested
                // syntax or the caller's path exactly as given.
                if (useNodePath)
                    matchedPath = node.G(jsonPath);
                else
                    matchedPath = path;
            }

            return node != null;
        }

        /// <summary>
        /// Finds the node that corresponds with the supplied path.
        /// </summary>
        /// <param name="path">A path.</param>
        /// <param name="jsonPath">Whether the path uses JSONPath syntax. True or false.</param>
        /// <returns>The node in the DOM tree that matches the valid path, otherwise null.</returns>
        public JsonNode FindNode(string path, bool jsonPath) {
            bool fromRoot;
            // The search starts at CurrentNode, so paths without a leading "$" or "/" are relative
            // to the last selection; with no selection they start at RootNode.
            JsonNode node = CurrentNode;
            if (jsonPath) {
                JsonPathCursor jp = new JsonPathCursor();
                jp.SetPath(path);

                // For example "$.store" always starts at RootNode, while "store.book" after an
                // earlier selection starts at CurrentNode.
                fromRoot = path.StartsWith("$", StringComparison.Ordinal) || CurrentNode == null;
                if (fromRoot)
                    node = RootNode;

                // When the cursor yields no segment, the start node itself is returned.
                if (jp.HasNext() && node != null)
                    node = node.v(jp);
            }
            else {
                fromRoot = path.StartsWith("/", StringComparison.Ordinal) || CurrentNode == null;
                PathTokenizer js = new PathTokenizer(path, "/");
                if (fromRoot)
                    node = RootNode;

                if (js.T() && node != null)
                    node = node.f(js, fromRoot, caseSensitive);
            }

            return node;
        }

        /// <summary>
        /// Returns the current path in the JSON tree.
        /// </summary>
        /// <returns>A JSONPath.</returns>
        public string GetPathString() {
            // Only path mode keeps a live path, so DOM mode returns "". Without emitArrayItems,
            // after reading {"a":[1 the stack holds "json", "a" and an empty entry, giving
            // "/json/a/[1]".
            if (buildDom)
                return "";
            return pathStack.GetPath();
        }

        /// <summary>
        /// Returns the value starting at the current path in the JSON tree.
        /// </summary>
        /// <returns>The text of the current node.</returns>
        public string GetCurrentText() {
            // With no selection the text is "".
            if (CurrentNode == null)
                return "";

            // The stored positions are buffer indexes, so the cut is meaningful only while that
            // part of buffer has not been trimmed; with cacheContent true nothing is trimmed.
            if (trackValueText && CurrentNode.bgs.b() <= 0 && CurrentNode.I >= CurrentNode.bgt)
                return Substring(buffer, CurrentNode.I, CurrentNode.bgu);

            // Otherwise the text stored on the node during parsing is returned.
            return CurrentNode.bgs.e();
        }

        /// <summary>
        /// Returns the current path stack.
        /// </summary>
        /// <returns>A JsonPathStack, otherwise null.</returns>
        public JsonPathStack GetPathStack() {
            // Null in DOM mode, before the first container of a document in path mode, and after
            // an emptied stack is dropped between records.
            return pathStack;
        }

        /// <summary>
        /// Streams data to the processor for processing.
        /// </summary>
        /// <param name="text">A string.</param>
        /// <exception cref="CngException">When the supplied data is invalid JSON.</exception>
        public void WriteText(string text) {
            AppendText(text);
        }

        /// <summary>
        /// Streams data to the processor for processing.
        /// </summary>
        /// <param name="chars">A char array.</param>
        /// <param name="offset">The array position to start reading from.</param>
        /// <param name="count">The count of characters to read from the array.</param>
        /// <exception cref="CngException">When the supplied data is invalid JSON.</exception>
        public void Write(char[] chars, int offset, int count) {
            WriteChars(chars, offset, count);
        }

        /// <summary>
        /// Appends data to the input buffer and processes it.
        /// </summary>
        /// <param name="text">A string.</param>
        /// <exception cref="CngException">When the supplied data is invalid JSON.</exception>
        public void AppendText(string text) {
            // Caching mode keeps everything and parsing continues from where the last write
            // stopped.
            if (cacheContent)
                buffer.Append(text);
            else {
                // Keeps the buffer from index tokenStart - 1, so an unfinished token survives with
                // one character before it, then renumbers: with tokenStart 40, 39 characters go
                // and the old index 40 becomes 1.
                buffer.Remove(0, tokenStart - 1);
                tokenStart = 1;
                // position then points at the first new character, since everything before it has
                // been parsed.
                position = buffer.Length;
                buffer.Append(text);
            }

            // Parses until the new text is consumed. One ProcessChar call may take many
            // characters, and a call that reaches the buffer end returns with its state kept for
            // the next write.
            int end = position + text.Length;
            while (end > position)
                ProcessChar();
        }

        /// <summary>
        /// Appends characters to the input buffer and processes them.
        /// </summary>
        /// <param name="chars">A char array.</param>
        /// <param name="offset">The array position to start reading from.</param>
        /// <param name="count">The count of characters to read from the array.</param>
        /// <exception cref="CngException">When the supplied data is invalid JSON.</exception>
        public void WriteChars(char[] chars, int offset, int count) {
            // Null arrays, negative offsets and non-positive counts are ignored. A count running
            // past the array is cut to what remains, e.g. a 10-char array with offset 8 and count
            // 5 reads 2.
            if (chars == null || offset < 0 || count <= 0)
                return;

            if (offset + count > chars.Length)
                count = chars.Length - offset;

            if (cacheContent)
                buffer.Append(chars, offset, count);
            else {
                // Same trim as AppendText; when the new characters would not fit, capacity grows
                // once with 256 characters of headroom.
                buffer.Remove(0, tokenStart - 1);
                if (buffer.Capacity < buffer.Length + count)
                    buffer.EnsureCapacity(buffer.Length + count + 256);
                tokenStart = 1;
                position = buffer.Length;
                buffer.Append(chars, offset, count);
            }

            // Same parse loop as AppendText.
            int end = position + count;
            while (end > position)
                ProcessChar();
        }

        /// <summary>
        /// Indexed by character code for codes below 128; ProcessChar gives every other character
        /// class 8. The states test classes 1 and 2 directly and class 4 only through the mask
        /// charClass &amp; 5, which is non-zero for classes 1 and 4 and zero for 2 and 8.
        /// </summary>
        private static readonly int[] CharClasses = new int[] { 
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 
                  0x08, 0x01, 0x01, 0x08, 0x01, 0x01, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08,
                  0x01, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x02, 0x04, 0x02, 0x02, 0x08,

                  0x02, 0x02, 0x02, 0x02, 0x02, 0x02, 0x02, 0x02,
                  0x02, 0x02, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x02, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x04, 0x08, 0x08,

                  0x08, 0x08, 0x08, 0x08, 0x08, 0x02, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08,
                  0x08, 0x08, 0x08, 0x08, 0x08, 0x04, 0x08, 0x08
              };

        /// <summary>
        /// Advances the state machine from buffer[position]. A call consumes at least the current
        /// character and often a whole run (class-1 characters, a string, a class-2 run), may call
        /// itself once to reprocess a closing bracket, and returns early at the buffer end, leaving
        /// state, tokenStart and escapeRemaining for the next write.
        /// </summary>
        private void ProcessChar() {
            char ch = buffer[position];
            int charClass = 8;
            if (ch < 128)
                charClass = CharClasses[ch];

            // position moves past ch before the switch, so inside a state ch sits at position - 1,
            // and position-- hands ch back to be read by the next call.
            position++;

            int kind;
            string literal;
            string objectTop;
            string arrayTop;
            // States: 0 prologue, 14 record start delimiter, 1 document start, 4 after "{" or ","
            // in an object, 5 value start, 6 member name, 7 string value, 8 class-2 run, 9
            // true/false/null literal, 10 colon, 11 after a value, 12 trailing content, 13
            // document done, 15 record end delimiter.
            switch (state) {
                case 0:
                    // A byte order mark is consumed without changing state, so the next character
                    // runs the prologue again.
                    if (ch == '\uFEFF')
                        break;

                    // A leading "(" marks JSONP input; tokenStart moves past it so it is not
                    // reported as passed-over text, and a later ")" clears inJsonp.
                    if (ch == '(') {
                        // JSONP
                        inJsonp = true;

                        tokenStart = position;
                    }
                    else
                        position--;

                    // Any other first character has been handed back, to be read again by state 14
                    // in format 2 or by state 1 otherwise.
                    state = ((inputFormat == 2) ? 14 : 1);
                    break;
                case 14: // jsonInputRecordStart
                    // While delimiterBuffer.a() is 0, class-1 characters are passed over;
                    // returning here also skips the lastChar update and the state-13 handling.
                    if (delimiterBuffer.a() == 0 && charClass == 1)
                        return;

                    // Each character must equal the delimiter character at index
                    // delimiterBuffer.a(); a mismatch throws, so a record must begin exactly with
                    // the start delimiter.
                    if (delimiterBuffer.a() < recordStartDelimiter.Length) {
                        if (ch == recordStartDelimiter[delimiterBuffer.a()])
                            delimiterBuffer.f(ch);
                        else
                            throw new CngException(10232, "Invalid record start delimiter found.");
                    }

                    // When delimiterBuffer.a() reaches the delimiter length the document starts in
                    // state 1. With an empty delimiter the current character is handed back so
                    // state 1 reads it as the document's first character.
                    if (delimiterBuffer.a() == recordStartDelimiter.Length) {
                        delimiterBuffer.v();

                        state = 1;

                        if (recordStartDelimiter.Length == 0)
                            position--;
                    }
                    break;
                case 1: // jsonBegin
                    for (;;) {
                        // Class-1 characters are passed over inside the loop; if the buffer runs
                        // out the call returns and state 1 resumes on the next write.
                        if (charClass == 1) {
                            if (position >= buffer.Length)
                                return;
                            ch = buffer[position++];
                            charClass = (ch < 128) ? CharClasses[ch] : 8;
                            continue;
                        }

                        // Reports the text passed over since tokenStart through NotifyValue when
                        // there is any, then signals the start of a document.
                        FlushToken(1);
                        NotifyValueStart();

                        if (ch == ((char) 0x005B /* [ */)) {
                            BeginContainer(true, 3);
                            break;
                        }
                        if (ch == ((char) 0x007B /* { */)) {
                            BeginContainer(true, 2);
                            break;
                        }

                        // A root that is not a container makes a scalar document, so state 7 ends
                        // the document at its closing quote instead of expecting "," or a bracket.
                        scalarDocument = true;

                        // position has already moved past ch, so position - 1 makes the token
                        // begin at ch itself.
                        tokenStart = position - 1;

                        if (ch == ((char) 0x0022 /* " */)) {
                            if (buildDom) {
                                RootNode = new JsonNode(RootNode, tokenStart);
                                RootNode.m(2);
                            }

                            state = 7;
                        }
                        else if (charClass == 2) {
                            // The whole class-2 run is read in this call. Reaching the buffer end
                            // ends the token too; position then steps one past the end so that
                            // position - 1 still marks the token's exclusive end.
                            while (charClass == 2) {
                                if (position >= buffer.Length) {
                                    position++;
                                    break;
                                }
                                ch = buffer[position++];
                                charClass = (ch < 128) ? CharClasses[ch] : 8;
                            }

                            if (buildDom) {
                                RootNode = new JsonNode(RootNode, tokenStart);
                                RootNode.m(3);
                                // Example: for "12" at indexes 0 and 1 followed by a character of
                                // another class, the loop leaves position at 3, so the run ends at
                                // 2 and the token is "12".
                                RootNode.bgu = position - 1;
                            }

                            // Records kind 3 in path mode and reports the token through NotifyName
                            // via FlushToken mode 0.
                            SetKindAndFlush(0,
                              3);

                            state = 13;
                        }
                        else {
                            // Anything else is read up to the next class-1 character or the buffer
                            // end and must equal true, false or null exactly; "True" or "nul"
                            // throws.
                            while (charClass != 1) {
                                if (position >= buffer.Length) {
                                    position++;
                                    break;
                                }
                                ch = buffer[position++];
                                charClass = (ch < 128) ? CharClasses[ch] : 8;
                            }

                            literal = CurrentToken();
                            if (literal.Equals("true") || literal.Equals("false") || literal.Equals("null")) {
                                if (buildDom) {
                                    RootNode = new JsonNode(RootNode, tokenStart);
                                    // null gets kind 5, true and false kind 4, the same kinds
                                    // state 9 gives literals inside containers.
                                    RootNode.m(literal.Equals("null") ? 5 : 4);
                                    RootNode.bgu = position - 1;
                                }

                                SetKindAndFlush(0,
                                  literal.Equals("null") ? 5 : 4);

                                state = 13;
                            }
                            else
                                throw new CngException(10232, "Invalid JSON markup.");
                        }
                        break;
                    }
                    break;
                case 4: // jsonBeginObject
                    for (;;) {
                        if (charClass == 1) {
                            if (position >= buffer.Length)
                                return;
                            ch = buffer[position++];
                            charClass = (ch < 128) ? CharClasses[ch] : 8;
                            continue;
                        }

                        // Clears any escape count left over so state 6 starts the name with no
                        // pending escape.
                        escapeRemaining = 0;

                        // Reports passed-over text and moves tokenStart past the current
                        // character, which for a name leaves it just after the opening quote.
                        FlushToken(1);

                        // Empty object: the "}" is handed back and processed at once in state 11
                        // by a recursive call; the return avoids repeating the lastChar update and
                        // state-13 handling that the recursive call already made.
                        if (ch == ((char) 0x007D /* } */)) {
                            // empty object
                            state = 11;

                            position--;
                            ProcessChar();
                            return;
                        }
                        else if (ch == ((char) 0x0022 /* " */))
                            state = 6;
                        else
                            throw new CngException(10232, "Invalid JSON markup.");

                        break;
                    }
                    break;
                case 5: // jsonBeginValue
                    for (;;) {
                        if (charClass == 1) {
                            if (position >= buffer.Length)
                                return;
                            ch = buffer[position++];
                            charClass = (ch < 128) ? CharClasses[ch] : 8;
                            continue;
                        }

                        escapeRemaining = 0;

                        // Reports text passed over after the colon, comma or bracket.
                        FlushToken(1);

                        // FlushToken left tokenStart one past ch; the decrement puts it on ch so
                        // the value token includes its first character, e.g. an opening quote at
                        // index 5 gives tokenStart 5.
                        tokenStart--;

                        if (buildDom)
                            RootNode.I = tokenStart;

                        // A class-2 first character starts a run continued by state 8; a quote,
                        // "{", "[" and "]" are handled below, and any other character is taken as
                        // the start of a literal for state 9.
                        if (charClass == 2)
                            state = 8;
                        else {
                            switch (ch) {
                                case ((char) 0x0022 /* " */):
                                    state = 7;
                                    break;
                                case ((char) 0x007B /* { */):
                                    // object value
                                    BeginContainer(true, 2);
                                    break;
                                case ((char) 0x005B /* [ */):
                                    // array value
                                    BeginContainer(true, 3);
                                    break;
                                // "]" directly after "[" closes the array through state 11,
                                // reprocessed by a recursive call as for an empty object.
                                case ((char) 0x005D /* ] */):
                                    // empty array
                                    state = 11;

                                    position--;
                                    ProcessChar();

                                    return;
                                default:
                                    state = 9;
                                    break;
                            }
                        }

                        break;
                    }
                    break;
                case 6: // jsonStringInObject
                    for (;;) {
                        // A backslash sets one pending character that quote detection skips, and a
                        // "u" in that place extends the skip to the four characters after it; so
                        // in \"ab the quote does not end the name.
                        if (escapeRemaining == 0) {
                            if (ch == ((char) 0x005C /* \ */)) {
                                escapeRemaining = 1;
                            }
                            else if (ch == ((char) 0x0022 /* " */)) {
                                // At the closing quote position is one past it, so the name runs
                                // from tokenStart to position - 1 without quotes: for {"ab": it is
                                // ab. It is stored on RootNode, decoded when parseOptions is
                                // non-zero, and FlushToken mode 2 pushes it onto the path.
                                if (RootNode != null)
                                    RootNode.i((parseOptions == 0) ? CurrentToken() : DecodeString(buffer, tokenStart, position - 1));

                                FlushToken(2);

                                state = 10;
                                break;
                            }
                        }
                        else {
                            escapeRemaining--;

                            if (ch == ((char) 0x0075 /* u */))
                                escapeRemaining = 4;
                        }

                        // Buffer exhausted mid-name: the return keeps state 6 and escapeRemaining,
                        // so the next write continues the same name.
                        if (position >= buffer.Length)
                            return;
                        ch = buffer[position++];
                    }
                    break;
                case 7: // jsonStringInValue
                    for (;;) {
                        if (escapeRemaining == 0) {
                            if (ch == ((char) 0x005C /* \ */)) {
                                escapeRemaining = 1;
                            }
                            else if (ch == ((char) 0x0022 /* " */)) {
                                // position steps past the closing quote so the token taken by
                                // FlushToken includes both quotes, e.g. "a" with its quotes; the
                                // decrement afterwards leaves position on the character after the
                                // string.
                                position++;

                                SetKindAndFlush(0,
                                  2);

                                if (scalarDocument) {
                                    position--;

                                    // For a string root, RootNode.bgu gets the index just after
                                    // the closing quote before the document is marked done.
                                    if (buildDom)
                                        RootNode.bgu = position;

                                    state = 13;
                                    break;
                                }
                                else if (emitArrayItems && !buildDom && pathStack.Peek().Equals("[")) {
                                    if (countArrayItems)
                                        pathStack.IncrementTopCount();

                                    PopPath("");

                                    state = 11;
                                    position--;
                                }
                                else {
                                    // Otherwise EndValue closes the value; in path mode it pops
                                    // the member name or empty array entry the value belongs to.
                                    EndValue(2);

                                    state = 11;
                                    position--;
                                }

                                // tokenStart moves to the next character, so state 11 reports
                                // anything between the value and the following delimiter as
                                // passed-over text.
                                tokenStart = position;

                                break;
                            }
                        }
                        else {
                            escapeRemaining--;

                            if (ch == ((char) 0x0075 /* u */))
                                escapeRemaining = 4;
                        }

                        // Same resume rule as for names: the next write continues the string.
                        if (position >= buffer.Length)
                            return;
                        ch = buffer[position++];
                    }
                    break;
                case 8:
                    // A class-1 or class-4 character ends the run and is handed back for state 11,
                    // so it is not part of the token.
                    if ((charClass & 5) > 0) {
                        SetKindAndFlush(0,
                          3);

                        if (emitArrayItems && !buildDom && pathStack.Peek().Equals("[")) {
                            if (countArrayItems)
                                pathStack.IncrementTopCount();

                            PopPath("");

                            state = 11;
                            position--;
                        }
                        else {
                            EndValue(3);

                            state = 11;
                            position--;
                        }

                        tokenStart = position;

                        break;
                    }
                    // Continues the run within this call. On meeting another class, position--
                    // hands that character back so the next call ends the token through the branch
                    // above; at the buffer end the return keeps state 8; any class other than 1, 2
                    // or 4 right after the run throws.
                    if (charClass == 2) {
                        do {
                            if (position >= buffer.Length)
                                return;
                            ch = buffer[position++];

                            charClass = ((ch < 128) ? CharClasses[ch] : 8);
                        }
                        while (charClass == 2);

                        position--;
                    }
                    else
                        throw new CngException(10232, "Invalid JSON markup.");
                    break;
                case 9:
                    // Same ending rule as state 8; the token must be true, false or null as
                    // compared through ByteUtility.QK, giving kind 4 or 5.
                    if ((charClass & 5) > 0) {
                        literal = CurrentToken();

                        kind = 0;
                        if (ByteUtility.QK(literal, "true") || ByteUtility.QK(literal, "false")) 
                            kind = 4;
                        else if (ByteUtility.QK(literal, "null"))
                            kind = 5;
                        else
                            throw new CngException(10232, "Invalid JSON markup.");

                        SetKindAndFlush(0,
                          kind);

                        if (emitArrayItems && !buildDom && pathStack.Peek().Equals("[")) {
                            if (countArrayItems)
                                pathStack.IncrementTopCount();

                            PopPath("");

                            state = 11;
                            position--;
                        }
                        else {
                            EndValue(kind);

                            state = 11;
                            position--;
                        }

                        tokenStart = position;

                        break;
                    }
                    // A sixth character that does not end the literal throws: the first character
                    // was read in state 5, so position - tokenStart - 1 is 5 when the sixth is
                    // read, one more than fits "false".
                    if (position - tokenStart - 1 >= 5)
                        throw new CngException(10232, "Invalid JSON markup.");
                    break;
                case 10: // jsonExpectColon
                    // Only class-1 characters may sit between a name and its colon; anything else
                    // throws.
                    for (;;) {
                        if (charClass == 1) {
                            if (position >= buffer.Length)
                                return;
                            ch = buffer[position++];
                            charClass = (ch < 128) ? CharClasses[ch] : 8;
                            continue;
                        }

                        FlushToken(1);

                        // The colon moves to state 5 for the member's value.
                        if (ch == ((char) 0x003A /* : */)) {
                            state = 5;
                            break;
                        }

                        throw new CngException(10232, "Invalid JSON markup.");
                    }
                    break;
                case 11: // jsonAfterPair
                    for (;;) {
                        if (charClass == 1) {
                            if (position >= buffer.Length)
                                return;
                            ch = buffer[position++];
                            charClass = (ch < 128) ? CharClasses[ch] : 8;
                            continue;
                        }

                        FlushToken(1);

                        switch (ch) {
                            case ((char) 0x002C /* , */):
                                // A comma re-enters the innermost container without pushing it
                                // again: an object goes to state 4 for its next name, an array to
                                // state 5 and, without emitArrayItems, gets a new empty path
                                // entry.
                                BeginContainer(false, containerStack.Peek());
                                break;
                            // The innermost open container must be an object, or the markup is
                            // rejected.
                            case ((char) 0x007D /* } */):
                                // object end
                                if (containerStack.Pop() != 2)
                                    throw new CngException(10232, "Invalid JSON markup.");

                                if (buildDom) {
                                    // For an empty object lastChar is "{", because the closing
                                    // brace was handed back from state 4 right after the opening
                                    // one.
                                    if (lastChar == '{' || lastChar == ',')
                                        RootNode = RootNode.Q();
                                }

                                // In emit mode the "{" marker is popped first, then the member
                                // name owning the object, unless the object is an array item whose
                                // "[" marker must stay.
                                if (emitArrayItems) {
                                    if (!buildDom)
                                        pathStack.SetLastKind(0);

                                    PopPath("}");

                                    if (buildDom)
                                        EndValue(0);
                                    else {
                                        objectTop = pathStack.Peek();
                                        if (!objectTop.Equals("["))
                                            PopPath(objectTop);
                                    }
                                }
                                else
                                    EndValue(0);

                                // An empty container stack means the root has closed; state 13
                                // triggers the record handling after the switch.
                                if (containerStack.Count() == 0)
                                    state = 13;
                                break;
                            // The innermost open container must be an array, or the markup is
                            // rejected.
                            case ((char) 0x005D /* ] */):
                                // array end
                                if (containerStack.Pop() != 3)
                                    throw new CngException(10232, "Invalid JSON markup.");

                                // Empty array: without emitArrayItems the empty entry pushed when
                                // the array opened was never popped by a value, so it is popped
                                // here.
                                if (lastChar == '[') {
                                    if (!emitArrayItems)
                                        PopPath("");

                                    if (buildDom)
                                        RootNode = RootNode.Q();
                                }

                                // In emit mode the "[" marker is popped, then the owning entry
                                // unless it is itself an array marker; with countArrayItems and a
                                // quote as lastChar, the owner's count is raised before that pop.
                                if (emitArrayItems) {
                                    if (!buildDom)
                                        pathStack.SetLastKind(1);

                                    PopPath("]");

                                    if (buildDom)
                                        EndValue(1);
                                    else {
                                        arrayTop = pathStack.Peek();
                                        if (!arrayTop.Equals("[")) {
                                            if (countArrayItems && lastChar == ((char) 0x0022 /* " */))
                                                pathStack.IncrementTopCount();

                                            PopPath(arrayTop);
                                        }
                                    }
                                }
                                else
                                    EndValue(1);

                                if (containerStack.Count() == 0)
                                    state = 13;
                                break;
                            default:
                                throw new CngException(10232, "Invalid JSON markup.");
                        }

                        break;
                    }
                    break;
                case 12: // jsonpProcessingDone
                    // After the document only one JSONP closing parenthesis and class-1 characters
                    // are accepted unless ignoreExtraChars is set; a second ")" or any other
                    // character throws.
                    if (inJsonp && ch == ((char) 0x0029 /* ) */))
                        inJsonp = false;
                    else if (!ignoreExtraChars && charClass != 1)
                        throw new CngException(10232, "Unexpected content found after end of JSON document.");
                    break;
                // The character is left to the record handling after the switch.
                case 13: // jsonDocDone
                    break;
                case 15: // jsonInputRecordEnd
                    // Each character must match recordEndDelimiter at index delimiterBuffer.a();
                    // the record end is reported when that index reaches the delimiter length.
                    if (delimiterBuffer.a() < recordEndDelimiter.Length) {
                        if (ch == recordEndDelimiter[delimiterBuffer.a()])
                            delimiterBuffer.f(ch);
                        else
                            throw new CngException(10232, "Invalid record end delimiter found.");

                        if (delimiterBuffer.a() == recordEndDelimiter.Length)
                            NotifyEndRecord();
                    }
                    else {
                        // After the delimiter, class-1 characters are passed over. The next other
                        // character is handed back and starts a new record in state 14, or goes to
                        // state 12 when it closes JSONP; recordPending is re-armed and an emptied
                        // path stack is dropped so the next document builds a new one rooted at
                        // "json".
                        if (charClass != 1) {
                            delimiterBuffer.v();

                            recordPending = true;

                            position--;

                            if (inJsonp && ch == ')')
                                state = 12;
                            else {
                                state = 14;

                                if (pathStack != null && pathStack.GetDepth() == 0)
                                    pathStack = null;
                            }
                        }
                    }
                    break;
            }

            // lastChar ends as the last character this call examined, which may lie several
            // characters past the one it began with.
            lastChar = ch;

            // Record handling runs in the same call that reaches state 13. recordPending is true
            // only for the first such call per document, which reports the record end or, for
            // format 2 with a non-empty end delimiter, leaves that to state 15.
            if (state == 13) {
                if (recordPending) {
                    // Formats 1 and 3 report each document at once and stay in state 13 to look
                    // for the next one.
                    if (inputFormat == 1 || inputFormat == 3) {
                        NotifyEndRecord();
                        recordPending = false;
                    }
                    else if (inputFormat == 2) {
                        if (recordEndDelimiter.Length == 0) {
                            NotifyEndRecord();
                            state = 15;
                        }
                        recordPending = false;
                    }
                    else if (inputFormat == 0) {
                        // Format 0 reports once and moves to state 12, so nothing but trailing
                        // characters may follow.
                        NotifyEndRecord();
                        state = 12;
                    }
                }
                else {
                    // Later calls in state 13: for formats 1 and 3 a non-class-1 character is
                    // handed back to state 1 as the first character of the next document, while a
                    // JSONP ")" goes to state 12 instead.
                    if (inputFormat == 1 || inputFormat == 3) {
                        if (inJsonp && ch == ')') {
                            state = 12;
                            recordPending = true;
                        }
                        else if (charClass != 1) {
                            position--;

                            state = 1;
                            recordPending = true;

                            if (pathStack != null && pathStack.GetDepth() == 0)
                                pathStack = null;
                        }
                    }
                    else if (inputFormat == 2) {
                        // Format 2: the next non-class-1 character is handed to state 15 to be
                        // matched against the end delimiter.
                        if (charClass != 1) {
                            position--;
                            state = 15;
                            recordPending = true;
                        }
                    }
                }
            }
        }

        private String Substring(StringBuilder source, int start, int end) {
            // end is exclusive, so Substring(b, 2, 5) returns three characters.
            return source.ToString(start, end - start);
        }

        private int IndexOf(char value, StringBuilder source, int start, int end) {
            // Linear scan of start up to end, exclusive; -1 when the character is absent.
            for (int index = start; index < end; index++) {
                if (value == source[index])
                    return index;
            }

            return -1;
        }

        /// <summary>
        /// Scratch array reused by every CopyRange call on this instance.
        /// </summary>
        private readonly char[] copyBuffer = new char[100];

        /// <summary>
        /// Copies source from start up to end through copyBuffer in chunks of at most 100
        /// characters, e.g. 250 characters as 100, 100 and 50, after reserving the full length in
        /// target once.
        /// </summary>
        private void CopyRange(StringBuilder target, StringBuilder source, int start, int end) {
            target.EnsureCapacity(target.Length + (end - start));
            while (start < end) {
                int count = Math.Min(end - start, copyBuffer.Length);
                source.CopyTo(start, copyBuffer, 0, count);
                target.Append(copyBuffer, 0, count);

                start += count;
            }
        }

        /// <summary>
        /// Turns the raw range into text under the parse options: stripQuotes removes at most one
        /// quote at each end, unescape decodes backslash sequences, and with neither the range is
        /// returned as it is.
        /// </summary>
        private String DecodeString(StringBuilder source, int start, int end) {
            if (stripQuotes) {
                if (start < end && source[start] == '"')
                    start++;
                if (start < end && source[end - 1] == '"')
                    end--;
            }

            // An empty range, or one that held only quotes such as "", gives "".
            if (end - start < 1)
                return "";

            if (unescape) {
                int index = IndexOf('\\', source, start, end);
                // Without any backslash the range is returned directly, with no StringBuilder
                // built.
                if (index < 0)
                    return Substring(source, start, end);

                StringBuilder result = new StringBuilder();
                while (index >= 0) {
                    // Text before the backslash is copied, then index moves to the escaped
                    // character and start past it.
                    if (start < index)
                        CopyRange(result, source, start, index);

                    index++;

                    start = index + 1;
                    // A backslash as the last character of the range is kept as it is.
                    if (index >= end) {
                        result.Append('\\');
                        break;
                    }

                    char escaped = source[index];

                    switch (escaped) {
                        case ((char) 0x0022 /* " */):
                        case ((char) 0x002F /* / */):
                        case ((char) 0x005C /* \ */):
                            result.Append(escaped);
                            break;
                        case ((char) 0x0062 /* b */):
                            result.Append('\b');
                            break;
                        case ((char) 0x0066 /* f */):
                            result.Append('\f');
                            break;
                        case ((char) 0x006E /* n */):
                            result.Append('\n');
                            break;
                        case ((char) 0x0072 /* r */):
                            result.Append('\r');
                            break;
                        case ((char) 0x0074 /* t */):
                            result.Append('\t');
                            break;
                        case ((char) 0x0075 /* u */):
                            if (index + 4 < end) {
                                byte[] bytes = new byte[2];

                                bytes[0] = (byte)(int.Parse(Substring(source, index + 1, index + 3), System.Globalization.NumberStyles.HexNumber) & 0xFF);
                                bytes[1] = (byte)(int.Parse(Substring(source, index + 3, index + 5), System.Globalization.NumberStyles.HexNumber) & 0xFF);

                                result.Append((char)((((bytes[0] & 0xFF) << 8) | (bytes[1] & 0xFF)) & 0xFFFF));

                                // start skips the four hex digits so they are not copied as text.
                                start += 4;
                            }
                            else {
                                result.Append('\\');
                                result.Append(escaped);
                            }
                            break;
                        // Unknown escapes keep their backslash and character.
                        default:
                            result.Append('\\');
                            result.Append(escaped);
                            break;
                    }

                    // The search continues from start, so the second backslash of an escaped \\ is
                    // not taken as a new escape.
                    index = IndexOf('\\', source, start, end);
                }

                // The tail after the last escape is copied.
                if (start < end)
                    CopyRange(result, source, start, end);

                return result.ToString();
            }

            return Substring(source, start, end);
        }

        /// <summary>
        /// Opens a container, or with isNew false re-enters the innermost one after a comma. kind 2
        /// is an object and 3 an array, as pushed on containerStack and checked in state 11.
        /// </summary>
        private void BeginContainer(bool isNew, int kind) {
            if (isNew)
                containerStack.Push(kind);

            // The first container of a document creates the "json" root, as a tree node or as the
            // bottom entry of a new pathStack, so GetPath output starts with "/json".
            if (buildDom) {
                if (RootNode == null) {
                    RootNode = new JsonNode(RootNode, "json", position - 1);
                    PushPath("json");
                }
            }
            else {
                if (pathStack == null) {
                    pathStack = new JsonPathStack();
                    PushPath("json");
                }
            }

            if (kind == 2) {
                if (buildDom)
                    RootNode = new JsonNode(RootNode, position);

                // In emit mode a new object that is an array item counts toward that array before
                // its "{" marker is pushed.
                if (emitArrayItems & isNew) {
                    if (!buildDom && countArrayItems && pathStack.Peek().Equals("[")) {
                        pathStack.IncrementTopCount();
                    }
                    PushPath("{");
                }

                // An object waits in state 4 for a member name or "}".
                state = 4;
            }
            else {
                if (buildDom)
                    RootNode = new JsonNode(RootNode, "", position);

                // Without emitArrayItems every array element gets an empty path entry, pushed on
                // open and on each comma; GetPath renders it with a running index from 1, so the
                // second element of {"a":[...]} sits at "/json/a/[2]".
                if (emitArrayItems) {
                    if (isNew) {
                        if (!buildDom && countArrayItems && pathStack.Peek().Equals("[")) {
                            pathStack.IncrementTopCount();
                        }
                        PushPath("[");
                    }
                }
                else
                    PushPath("");

                // An array waits in state 5 for a value or "]".
                state = 5;
            }

            // Later passed-over text is measured from just after the bracket or comma.
            tokenStart = position;
        }

        /// <summary>
        /// Closes the value that just ended. In DOM mode RootNode gets the end position and kind,
        /// NotifyDelimiter receives RootNode.k(), and when RootNode.Q() is non-null RootNode is
        /// passed to its j and moves there. In path mode the kind is recorded and the top entry
        /// popped.
        /// </summary>
        private void EndValue(int kind) {
            if (buildDom) {
                RootNode.bgu = position;
                RootNode.m(kind);

                NotifyDelimiter(RootNode.k());

                if (RootNode.Q() != null) {
                    RootNode.Q().j(RootNode);
                    RootNode = RootNode.Q();
                }
            }
            else {
                pathStack.SetLastKind(kind);
                PopPath(pathStack.Peek());
            }
        }

        /// <summary>
        /// The token runs from tokenStart to the character before ch, so the character just read is
        /// excluded.
        /// </summary>
        private String CurrentToken() {
            return (Substring(buffer, tokenStart, position - 1));
        }

        /// <summary>
        /// Mode 0 reports the token through NotifyName, decoded when parseOptions is non-zero, and
        /// stores it on RootNode; mode 1 reports passed-over text through NotifyValue; mode 2
        /// pushes the raw token as a path name. Modes 0 and 1 need at least one character, and
        /// every mode moves tokenStart to position.
        /// </summary>
        private void FlushToken(int mode) {
            switch (mode) {
                case 0:
                    if (position - tokenStart > 1) {
                        string text = ((parseOptions == 0) ? CurrentToken() : DecodeString(buffer, tokenStart, position - 1));

                        NotifyName(text);

                        if (RootNode != null) {
                            RootNode.bgs.NJ(text);

                            if (trackValueText && RootNode.bgs.b() == 0)
                                RootNode.I = 0;
                        }
                    }
                    break;
                case 1:
                    if (position - tokenStart > 1)
                        NotifyValue(CurrentToken());
                    break;
                case 2:
                    PushPath(CurrentToken());
                    break;
            }

            tokenStart = position;
        }

        private void SetKindAndFlush(int mode, int kind) {
            // Path-mode bookkeeping happens only for value tokens (mode 0) and once a path stack
            // exists; a scalar root document never creates one.
            if (!buildDom && mode == 0 && pathStack != null) {
                pathStack.SetLastKind(kind);

                if (trackCurrentName) {
                    currentKind = kind;

                    string top = pathStack.Peek();
                    // Example: for {"a":1} the top entry is "a" when the value ends, so currentKey
                    // is "a"; for an array item in emit mode the top is "[" and currentKey is "".
                    currentKey = top.Equals("{") || top.Equals("[") ? "" : top;
                }
            }

            FlushToken(mode);
        }

        /// <summary>
        /// Pushes a path entry in path mode and always reports the name through NotifyStructure, in
        /// DOM mode too.
        /// </summary>
        private void PushPath(String name) {
            if (!buildDom) {
                pathStack.Push(name);

                if (countArrayItems)
                    pathStack.SetTopCount(name.Equals("[") ? -1 : 0);

                if (trackCurrentName) {
                    if (!name.Equals("{") && !name.Equals("["))
                        return;

                    currentKind = name.Equals("[") ? 1 : 0;
                    pathStack.SetLastKind(currentKind);

                    // A marker takes its key from the entry beneath it: for the root object that
                    // is "json", and for {"a":[ the "[" marker gets key "a".
                    string parent = pathStack.GetNameAt(pathStack.GetDepth() - 2);
                    currentKey = parent.Equals("{") || parent.Equals("[") ? "" : parent;
                }
            }

            NotifyStructure(name);
        }

        private void PopPath(String name) {
            // Leaves the stack alone in DOM mode or when it is empty, but still reports the
            // delimiter when suppressEvents is false.
            if (!buildDom && pathStack.GetDepth() > 0) {
                if (emitArrayItems) {
                    if (suppressEvents)
                        NotifyDelimiter(name);

                    string top = pathStack.Peek();

                    // In emit mode the top is popped only when it matches: the same name, "[" for
                    // "]", or for "}" either "{" or any non-array entry, so PopPath("") leaves an
                    // array marker in place.
                    if (top.Equals(name) || (name.Equals("]") && top.Equals("[")) || (name.Equals("}") && (top.Equals("{") || !top.Equals("["))))
                        pathStack.Pop();
                }
                else {
                    if (suppressEvents)
                        NotifyDelimiter(name);

                    // Without emitArrayItems each call pops exactly one entry, whatever name is
                    // passed.
                    pathStack.Pop();
                }

                // After a closing bracket the key and kind describe the entry now on top.
                if (trackCurrentName) {
                    if (!name.Equals("]") && !name.Equals("}"))
                        return;

                    currentKind = name.Equals("]") ? 1 : 0;
                    pathStack.SetLastKind(currentKind);

                    string top = pathStack.Peek();
                    currentKey = top.Equals("[") || top.Equals("{") ? "" : top;
                }
            }

            if (!suppressEvents)
                NotifyDelimiter(name);
        }

        private bool UsesJsonPath(String path) {
            if (pathSyntax == 2)
                return true;
            return JsonPathCursor.IsJsonPath(path);
        }

        /// <summary>
        /// Traces content data.
        /// </summary>
        /// <param name="text">The content traced.</param>
        public void NotifyName(String text) {
            // Each Notify method forwards to eventSink when one was supplied; without a sink the
            // text is dropped.
            if (eventSink != null)
                eventSink.xU(text);
        }

        /// <summary>
        /// Traces JSON markup.
        /// </summary>
        /// <param name="text">The content traced.</param>
        public void NotifyDelimiter(String text) {
            if (eventSink != null)
                eventSink.xB(text);
        }

        /// <summary>
        /// Traces text that is not tracing data or markup.
        /// </summary>
        /// <param name="p">The error number.</param>
        /// <param name="aa">The text traced.</param>
        public override void hK(int p, string aa) {
            if (eventSink != null)
                eventSink.hK(p, aa);
        }

        /// <summary>
        /// Traces content name data.
        /// </summary>
        /// <param name="text">The content traced.</param>
        public void NotifyValue(String text) {
            if (eventSink != null)
                eventSink.xg(text);
        }

        /// <summary>
        /// Traces structure markup.
        /// </summary>
        /// <param name="text">The content traced.</param>
        public void NotifyStructure(String text) {
            if (eventSink != null)
                eventSink.xI(text);
        }

        /// <summary>
        /// Traces document start markup.
        /// </summary>
        public void NotifyValueStart() {
            if (eventSink != null)
                eventSink.tM();
        }

        /// <summary>
        /// Traces document end markup.
        /// </summary>
        public void NotifyEndRecord() {
            if (eventSink != null)
                eventSink.tx();
        }

        private bool buildDom;
        /// <summary>
        /// After a scalar root document it holds the single node created in state 1.
        /// </summary>
        protected internal JsonNode RootNode;
        /// <summary>
        /// Index in buffer of the next character to read; it can stand one past buffer.Length after
        /// a run ends at the buffer end.
        /// </summary>
        private int position;
        /// <summary>
        /// Current ProcessChar state; 0 after Reset.
        /// </summary>
        private int state;
        private string matchedPath = "";
        /// <summary>
        /// Input text; tokenStart and the positions stored in nodes index into it.
        /// </summary>
        private StringBuilder buffer;
        private bool stripQuotes;
        private bool unescape;
        private bool emitArrayItems;
        /// <summary>
        /// Last character examined by the previous ProcessChar call; state 11 uses it to detect
        /// empty containers.
        /// </summary>
        private char lastChar;
        /// <summary>
        /// Set by a leading "(" and cleared by the matching ")".
        /// </summary>
        private bool inJsonp;
        private bool scalarDocument;
        /// <summary>
        /// Path-mode location stack; null in DOM mode and until the first container of a document.
        /// </summary>
        private JsonPathStack pathStack;
        private bool ignoreExtraChars;
        /// <summary>
        /// Start index in buffer of the current token or passed-over text.
        /// </summary>
        private int tokenStart;
        private int escapeRemaining = 0;
        private int parseOptions = 0;
        private int pathSyntax = 0;
        private bool caseSensitive = false;
        private bool countArrayItems = false;
        private bool suppressEvents = false;
        private bool trackValueText = false;
        private bool trackCurrentName = false;
        private bool useNodePath = true;
        private bool cacheContent = true;
        /// <summary>
        /// Open containers, 2 for objects and 3 for arrays; its count reaching 0 ends the document.
        /// </summary>
        private IntStack containerStack = new IntStack();
        protected internal JsonNode CurrentNode = null;
        private int currentKind = -1;
        private string currentKey = "";
        private string recordStartDelimiter = "";
        private string recordEndDelimiter = "";
        private ByteBuffer delimiterBuffer = new ByteBuffer();

        /// <summary>
        /// True until the current document's end has gone through the record handling; re-armed
        /// before each next document.
        /// </summary>
        private bool recordPending = true;
        /// <summary>
        /// 0 to 3, checked by SetInputFormat and reset by Restart.
        /// </summary>
        private int inputFormat = 0;
        /// <summary>
        /// Null when the constructor got no JsonEventSink.
        /// </summary>
        private JsonEventSink eventSink = null;
    }
}
