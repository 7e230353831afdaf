using System;

namespace ODataProvider
{
    /// <summary>
    /// JsonStream reads a JSON response and emits the rows found at the configured paths.
    /// </summary>
    internal partial class JsonStream : JsonPathUtil, ICharBufferWriter, IFeedFilter
    {
        /// <summary>
        /// Column names keyed by normalized path, built by CopyNameMap. StoreNamedValue looks up
        /// the running path here first, so a mapped path is stored under its column name instead of
        /// under the raw path.
        /// </summary>
        protected internal ArgumentList ElementMap;
        /// <summary>
        /// Keyed by normalized repeat path. When EnterRepeatPath enters a mapped path, the
        /// element's name is stored under the mapped column: for wildcard paths this is the nearest
        /// named ancestor, otherwise the name passed in.
        /// </summary>
        protected internal ArgumentList AttributeNameMap;
        /// <summary>
        /// When true, entering a repeat path also adds a _repeatpath field, and for wildcard paths
        /// a _wildcardrepeatpath field as well.
        /// </summary>
        private bool trackRepeatPaths;
        /// <summary>
        /// Only read by ConfigureParser, so a change takes effect at the next SetPaths or
        /// ResetState.
        /// </summary>
        protected internal int InputFormat;
        /// <summary>
        /// Only consulted when parser.d() gives 2. True keeps the value exactly as received; false
        /// passes it through StringUtil.Nd(value, true).
        /// </summary>
        protected internal bool unescapeValues;
        private IConstraintVisitor valueListener;
        /// <summary>
        /// This same flag is passed as the second argument of every NormalizePath call, so it also
        /// decides whether backslash, slash and bracket inside bracketed names get a backslash
        /// prefix.
        /// </summary>
        protected internal bool caseInsensitive;
        protected internal bool emitOuterValue;
        /// <summary>
        /// Last value reported by HandleValue. It is cleared at every start element and after each
        /// leaf end, so a null here when a named element closes means that element held a container
        /// rather than a value.
        /// </summary>
        protected internal string currentValue;
        /// <summary>
        /// Its ToString() is the running path that is compared with RootPaths, WildcardPaths,
        /// MatchPaths and both name maps.
        /// </summary>
        protected internal PathBuilder pathBuilder;
        /// <summary>
        /// Taken once in the constructor and passed to the value listener on every start and end
        /// callback.
        /// </summary>
        protected internal SqlStringBuilder PathSnapshot;
        protected internal bool HasElementMap;
        protected internal bool HasWildcardNames;
        protected internal bool IsWildcardTracking;
        private bool hasAttributeNameMap;
        /// <summary>
        /// Set only when a [ opens, and cleared by any value, any start element and any end
        /// element. If it is still true when a container closes, the array was empty, as in "tags":
        /// [].
        /// </summary>
        protected internal bool inArray;
        /// <summary>
        /// Value captured at a path in MatchPaths. StoreNamedValue overwrites it on each later
        /// match until PublishMatchedValue sets HasMatched, so the last match seen before the first
        /// row is emitted is the one kept.
        /// </summary>
        protected internal string MatchedValue;
        /// <summary>
        /// Once true, no further match values are captured or published for the rest of the parse.
        /// </summary>
        protected internal bool HasMatched;
        /// <summary>
        /// Set when a level-0 element closes; EmitPendingItems needs it before the outer-value row
        /// can be produced.
        /// </summary>
        protected internal bool RootClosed;
        protected internal IStreamContext context;
        protected internal JsonParser parser;
        protected internal IFilterVisitor itemSink;
        /// <summary>
        /// inObject and inArray2 describe only the most recent start element; both are reset at the
        /// start of every HandleStartElement.
        /// </summary>
        protected internal bool inObject;
        protected internal bool inArray2;
        /// <summary>
        /// When false, plain values under an open row are not stored unless ElementMap or
        /// AttributeNameMap claims their path.
        /// </summary>
        protected internal bool EnableValueCapture = true;
        /// <summary>
        /// Exact paths that start a row. SetPaths fills it with /json when no path is given.
        /// </summary>
        protected internal ItemList3 RootPaths = new ItemList3();
        /// <summary>
        /// Paths containing the % wildcard, searched by FindWildcardPath before RootPaths is
        /// consulted.
        /// </summary>
        protected internal ItemList3 WildcardPaths = new ItemList3();
        protected internal ItemList3 ExtraPaths = new ItemList3();
        /// <summary>
        /// Normalized page-key paths. SetMatchPaths replaces this list rather than adding to it.
        /// </summary>
        protected internal ItemList3 MatchPaths = new ItemList3();
        protected internal string PageUrlFormat = "{0}";
        protected internal bool PublishPage = true;
        /// <summary>
        /// When true, a repeat element that closes around a container calls OnItemEmitted. When
        /// false, TakeRow is called instead once no node remains open.
        /// </summary>
        protected internal bool AutoEmit = true;
        /// <summary>
        /// Accumulates the fields of the row being built. EnterPath and ExitPath open and close
        /// rows at repeat paths, and TakeRow removes a finished row.
        /// </summary>
        protected internal RecordFlattener elementStack = new RecordFlattener();

        protected internal SubstringPool nestingCounter = new SubstringPool(2, 1);
        /// <summary>
        /// Caches FindWildcardPath hits keyed by the running path. Only hits are stored, so a path
        /// that matches no wildcard is scanned again on every call.
        /// </summary>
        protected internal ArgumentList pathCache = new ArgumentList();
        protected internal string wildcardPrefix = "";
        public JsonStream(IStreamContext context)
        {
            // The context is required because EmitPendingItems asks it for every row and uses it
            // to deliver the row.
            if (context == null)
            {
                throw new ConnectorException("JsonStream", "The context must be specified for JsonStream to create items.");
            }
            this.context = context;
            // The parser is not created here. SetPaths must run before any write method, which
            // otherwise finds no parser.
            this.pathBuilder = new PathBuilder(this.nestingCounter);
            this.PathSnapshot = this.pathBuilder.H();
        }

        /// <summary>
        /// Configures the JSON stream for parsing.
        /// </summary>
        public virtual void SetPaths(ItemList2<string> paths)
        {
            // Each call creates a new parser with this object as its handler, so any earlier parse
            // state is discarded. The path lists, however, are only appended to, so a second call
            // adds to the paths of the first.
            this.parser = new JsonParser(this);
            this.ConfigureParser();
            // When paths.Ux() gives 0, the document root /json is the only repeat path, and every
            // top-level container becomes a row.
            if (paths.Ux() == 0)
            {
                this.RootPaths.Add("/json");
            }
            else
            {
                using (ItemEnumerator<string> enumerator = paths.A())
                {
                    while (enumerator.MoveNext())
                    {
                        string path = JsonPathUtil.NormalizePath(enumerator.Current, this.caseInsensitive);
                        if (path.IndexOf(JsonPathUtil.WildcardSuffix) > 0)
                        {
                            this.WildcardPaths.Add(path);
                        }
                        else
                        {
                            this.RootPaths.Add(path);
                        }
                    }
                }
            }
            // The flattener is reset and both flags are recomputed, because ElementMap may have
            // been set before this call and WildcardPaths has just changed.
            this.elementStack.Reset();
            this.HasElementMap = this.ElementMap != null && this.ElementMap.W() > 0;
            this.HasWildcardNames = this.WildcardPaths != null && this.WildcardPaths.N() > 0;
        }

        private void ConfigureParser()
        {
            // Settings are passed as name=value strings. Charset and InputFormat are read at the
            // moment of the call, so set them before SetPaths or ResetState.
            this.parser.X(false);
            this.parser.N("CacheContent=False");
            this.parser.N("TrackNameStackIndexes=True");
            this.parser.N("FireEndElementBeforeStackUpdate=True");
            this.parser.N("Charset=" + this.Charset);
            this.parser.N("InputFormat=" + this.InputFormat);
            this.parser.N("FireEventsOnBrackets=True");
        }

        /// <summary>
        /// Resets the stream for a new parse.
        /// </summary>
        public void ResetState()
        {
            // parser.E() is followed by ConfigureParser, so the same settings apply to the next
            // parse.
            this.parser.E();
            this.ConfigureParser();
        }

        /// <summary>
        /// Parses a complete JSON string.
        /// </summary>
        public void WriteString(string json)
        {
            // A parked error from an earlier callback is thrown before any new input is accepted.
            this.ThrowIfError();
            this.ValidateContentType();
            // The whole text goes to parser.d(json) and is processed by parser.H() below. Callback
            // errors are parked, and they surface only on the next write or at FinishWriting.
            this.parser.d(json);
            if (this.ContentType != null && !this.ContentType.Contains(StringUtil.Tf(this.RootElementName, "json")))
            {
                throw LocalizedErrors.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].",
                    new object[] { this.ContentType });
            }
            try
            {
                this.parser.H();
            }
            catch (System.Exception ex)
            {
                // Any parser message containing "Invalid JSON" becomes a localized 500 error.
                // Every other exception becomes a ConnectorException with code 500 and the same
                // message.
                if (StringUtil.CJ(ex).Contains("Invalid JSON"))
                {
                    throw LocalizedErrors.CreateError("500", "{0} Expected json, but could not parse the response.",
                        new object[] { StringUtil.CJ(ex) });
                }
                throw new ConnectorException("500", StringUtil.CJ(ex));
            }
        }

        /// <summary>
        /// As necessary, this method appends to the string containing the JSON and sends it to the parser.
        /// </summary>
        public void WriteChars(char[] buffer, int offset, int count)
        {
            // Input can arrive in chunks. An error parked while the previous chunk was processed
            // is thrown here, before the next chunk is parsed.
            this.ThrowIfError();
            this.ValidateContentType();
            // Exceptions are mapped exactly as in WriteString.
            try
            {
                this.parser.X(buffer, offset, count);
            }
            catch (System.Exception ex)
            {
                if (StringUtil.CJ(ex).Contains("Invalid JSON"))
                {
                    throw LocalizedErrors.CreateError("500", "{0} Expected json, but could not parse the response.",
                        new object[] { StringUtil.CJ(ex) });
                }
                throw new ConnectorException("500", StringUtil.CJ(ex));
            }
        }

        /// <summary>
        /// Indicates the end of the stream and reports any pending parse error.
        /// </summary>
        public virtual void FinishWriting()
        {
            // The flattener is reset before the parked error is thrown, so its state is cleared
            // whether or not an error is reported.
            this.elementStack.Reset();
            this.ThrowIfError();
        }

        /// <summary>
        /// Available for child subclasses to implement functionality specific to flattening.
        /// </summary>
        public virtual KeyValueMap<string, string> GetFlattenedMap()
        {
            throw new ConnectorException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
        }

        /// <summary>
        /// Sets the object that receives each emitted item.
        /// </summary>
        public void SetItemSink(IFilterVisitor sink)
        {
            this.itemSink = sink;
        }

        public virtual void SetElementMap(ArgumentList map)
        {
            // Keys are normalized with the current caseInsensitive flag, so call
            // SetCaseInsensitive first. Because LowerCaseValues defaults to true, column names are
            // lower-cased.
            this.ElementMap = this.CopyNameMap(map, this.LowerCaseValues, this.caseInsensitive);
            this.HasElementMap = (map != null) && (map.W() > 0);
        }

        /// <summary>
        /// If set to true, plain values are stored in the current row.
        /// </summary>
        public void SetValueCapture(bool enabled)
        {
            this.EnableValueCapture = enabled;
        }

        /// <summary>
        /// Sets how duplicate values are handled in a row.
        /// </summary>
        public void PushIndex(int mode)
        {
            this.elementStack.SetDuplicateMode(mode);
        }

        /// <summary>
        /// Sets the character that separates column names.
        /// </summary>
        public void PushChar(char separator)
        {
            this.elementStack.SetColumnSeparator(separator);
        }

        /// <summary>
        /// Sets the separator used to join repeated values.
        /// </summary>
        public virtual void PushString(string separator)
        {
            this.elementStack.SetValueSeparator(separator);
        }

        /// <summary>
        /// Stores the mapping of normalized JSON paths to equivalent entity field names.
        /// </summary>
        public virtual void SetAttributeNameMap(ArgumentList map)
        {
            this.AttributeNameMap = this.CopyNameMap(map, this.LowerCaseValues, this.caseInsensitive);
            this.hasAttributeNameMap = (map != null) && (map.W() > 0);
        }

        public virtual void SetCaseInsensitive(bool value)
        {
            // Paths and maps that were already normalized keep the flag that was in force when
            // they were set.
            this.caseInsensitive = value;
            this.pathBuilder.j(value);
        }

        /// <summary>
        /// Stores a list of all normalized JSON paths that have been defined on the connection.
        /// </summary>
        public void SetMatchPaths(ItemList2<string> paths)
        {
            // Each path is normalized the same way as the repeat paths, for example $.next becomes
            // /json/next, so StoreNamedValue can compare it with the running path.
            this.MatchPaths = new ItemList3();
            using (ItemEnumerator<string> enumerator = paths.A())
            {
                while (enumerator.MoveNext())
                {
                    string path = enumerator.Current;
                    this.MatchPaths.Add(JsonPathUtil.NormalizePath(path, this.caseInsensitive));
                }
            }
        }

        /// <summary>
        /// Set to true if the matched page key should be passed to the page provider.
        /// </summary>
        public virtual void SetPublishPage(bool value)
        {
            this.PublishPage = value;
        }

        /// <summary>
        /// Used with connection's Offset/Max/Token output parameters.
        /// </summary>
        /// <returns>the PageKey Value</returns>
        public string GetMatchedValue()
        {
            return this.MatchedValue;
        }

        /// <summary>
        /// Sets the listener notified when elements start and end.
        /// </summary>
        public void SetValueListener(IConstraintVisitor listener)
        {
            this.valueListener = listener;
        }

        /// <summary>
        /// Stores the current value reported by the parser.
        /// </summary>
        public virtual void HandleValue(string value)
        {
            // Every handler returns at once while an error is parked, so the rest of the document
            // is ignored after the first failure.
            if (this.pendingError != null)
            {
                return;
            }
            try
            {
                // A parser.d() of 5 stores null instead of the text, 2 is the only case in which
                // unescapeValues matters, and every other value is kept unchanged.
                if (this.parser.d() == 5)
                {
                    this.currentValue = null;
                }
                else if (this.parser.d() == 2)
                {
                    if (this.unescapeValues)
                    {
                        this.currentValue = value;
                    }
                    else
                    {
                        this.currentValue = StringUtil.Nd(value, true);
                    }
                }
                else
                {
                    this.currentValue = value;
                }
                // Receiving a value means the most recent array is not empty, so the close of the
                // container will not store an empty value for it.
                this.inArray = false;
            }
            catch (System.Exception ex)
            {
                this.pendingError = ex;
            }
        }

        /// <summary>
        /// Pushes data on the stack.
        /// </summary>
        public virtual void HandleStartElement(string name)
        {
            if (this.pendingError != null)
            {
                return;
            }
            // Any new child, even an empty container, clears the empty-array marker set by an
            // enclosing [.
            this.inArray = false;
            name = this.NormalizeName(name);
            try
            {
                // The prefix is taken before pathBuilder.l(name) runs, so it holds the parent's
                // path.
                if (this.IsWildcardTracking)
                {
                    this.wildcardPrefix = this.pathBuilder.ToString() + "/*";
                }
                this.inObject = false;
                this.inArray2 = false;
                // Braces and brackets are not passed to pathBuilder.l, so the running path holds
                // names only.
                if (name.Equals("{"))
                {
                    this.inObject = true;
                }
                else if (name.Equals("["))
                {
                    this.inArray2 = true;
                    this.inArray = true;
                }
                else
                {
                    this.pathBuilder.l(name);
                }
                // Only an opening brace or bracket can start a row. Named elements reach
                // EnterRepeatPath only from HandleEndElement.
                if (this.inObject || this.inArray2)
                {
                    this.EnterRepeatPath(name);
                }
                // The listener sees the path snapshot before any value for this element is known.
                // HandleEndElement passes it the value.
                if (this.valueListener != null)
                {
                    this.valueListener.VisitConstraint(this.PathSnapshot);
                }
                // Cleared so a container cannot inherit the value of its previous sibling.
                this.currentValue = null;
            }
            catch (System.Exception ex)
            {
                this.pendingError = ex;
            }
        }

        /// <summary>
        /// Pops the JSON stack until the previous position is restored.
        /// </summary>
        public virtual void HandleEndElement(string name)
        {
            if (this.pendingError != null)
            {
                return;
            }
            // The listener is called for every end, including braces and brackets, before the name
            // is normalized, and it receives the value captured for this element.
            if (this.valueListener != null)
            {
                this.valueListener.VisitConstraintNamed(this.PathSnapshot, this.currentValue);
            }
            name = this.NormalizeName(name);
            bool isEmptyName = false;
            // level is parser.m() less one. It is the index passed to parser.l, IsInsideArray and
            // IsInsideNestedArray, and level 0 is treated as the close of the root.
            int level = this.parser.m() - 1;
            if (name.Equals("}") || name.Equals("]") || (level == 0))
            {
                /*
                 * Catch any unassigned values for container nodes
                 */
                if (this.inArray)
                {
                    // An empty array is still sent through StoreValue, unless pathBuilder.E
                    // matches the flattener's current path and the array is not directly inside
                    // another array.
                    if (!this.pathBuilder.E(this.elementStack.GetCurrentPath()) || JsonPathUtil.IsInsideArray(this.parser, level))
                    {
                        try
                        {
                            this.StoreValue("");
                        }
                        catch (System.Exception ex)
                        {
                            this.pendingError = ex;
                        }
                    }
                }
                // The row is left only when the closing container matches the flattener's current
                // path. A ] whose grandparent level is an array keeps the row open.
                if (this.elementStack.HasCurrentNode() && this.pathBuilder.E(this.elementStack.GetCurrentPath()))
                {
                    if (name.Equals("}") || !JsonPathUtil.IsInsideNestedArray(this.parser, level))
                    {
                        try
                        {
                            /*
                             * Remove off available path
                             */
                            this.elementStack.ExitPath();
                            // After an empty array closes the last open node outside an array, the
                            // remaining row is taken from the flattener here instead of waiting
                            // for the root to close.
                            if (this.inArray && !this.elementStack.HasCurrentNode() && this.elementStack.HasRows() && !JsonPathUtil.IsInsideArray(this.parser, level))
                            {
                                this.elementStack.TakeRow();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            this.pendingError = ex;
                        }
                    }
                }
                this.inArray = false;
                // Closing the root leaves any open node, then emits every pending row, so nothing
                // is left buffered after a complete document.
                if (level == 0)
                {
                    try
                    {
                        this.RootClosed = true;
                        if (this.elementStack.HasCurrentNode())
                        {
                            this.elementStack.ExitPath();
                        }
                        this.EmitPendingItems();
                        this.pathBuilder.m();
                    }
                    catch (System.Exception ex)
                    {
                        this.pendingError = ex;
                    }
                }
                // Containers end here. Everything below handles named elements.
                return;
            }
            // Names for which StringUtil.Nm holds take a different path: they are not pushed past,
            // and they may exit the row at the end.
            if (StringUtil.Nm(name))
            {
                isEmptyName = true;
            }
            try
            {
                /*
                 * Is leaf node
                 */
                if (!isEmptyName)
                {
                    // A named element closing when parser.d() gives 0 or 1 stores nothing; only
                    // pathBuilder.m() is called.
                    if (this.parser.d() == 1 || this.parser.d() == 0)
                    {
                        this.pathBuilder.m();
                        return;
                    }
                }

                // A null value means this named element held a container. If its path is a repeat
                // path, its close finishes the row, and the later steps that store a value are
                // skipped.
                if (((this.currentValue == null) && !isEmptyName) && this.EnterRepeatPath(this.GetNameAt(this.parser.m() - 1, null)))
                {
                    if (this.AutoEmit)
                    {
                        this.OnItemEmitted();
                    }
                    this.elementStack.ExitPath();
                    // Without AutoEmit, the row is taken only when no node remains open.
                    if (!this.AutoEmit && !this.elementStack.HasCurrentNode())
                    {
                        this.elementStack.TakeRow();
                    }
                    this.pathBuilder.m();
                    return;
                }
                if (isEmptyName)
                {
                    // An element with an empty name tries to start a row when it is not inside an
                    // array, or when parser.v(level) gives 0.
                    if (!JsonPathUtil.IsInsideArray(this.parser, level) || (this.parser.v(level) == 0))
                    {
                        if (this.EnterRepeatPath(name))
                        {
                            this.OnItemEmitted();
                        }
                    }
                }
                // Ordinary leaves reach StoreNamedValue here with the name as the value argument;
                // the stored field value is currentValue.
                this.StoreValue(name);
            }
            catch (System.Exception ex)
            {
                this.pendingError = ex;
            }
            // An empty-named element whose path length equals the current row path, outside an
            // array, closes that row.
            if (isEmptyName && (this.pathBuilder.j() == this.elementStack.GetCurrentPath().Length) && !JsonPathUtil.IsInsideArray(this.parser, level))
            {
                try
                {
                    /*
                     * Remove off available path
                     */
                    this.elementStack.ExitPath();
                }
                catch (System.Exception ex)
                {
                    this.pendingError = ex;
                }
            }
            this.currentValue = null;
            // pathBuilder.m() is skipped only for an empty-named element whose level in parser.l
            // is a [.
            if (!isEmptyName || !this.parser.l(level).Equals("["))
            {
                this.pathBuilder.m();
            }
        }

        /// <summary>
        /// Empty Method.
        /// </summary>
        public virtual void OnComplete()
        {
        }

        /// <summary>
        /// Empty Method.
        /// </summary>
        public void OnLevelChanged(int level, string name)
        {
        }

        /// <summary>
        /// Empty Method.
        /// </summary>
        public void OnPropertyParsed(string name)
        {
        }

        /// <summary>
        /// Empty Method.
        /// </summary>
        public void OnEndOfString(string text)
        {
        }

        /// <summary>
        /// Empty Method.
        /// </summary>
        public void OnStreamClosed()
        {
        }

        private bool EnterRepeatPath(string name)
        {
            // Decides whether the running path starts a row. Wildcard paths are tried first, then
            // exact RootPaths, and true is returned only when a row path was entered.
            string path = this.pathBuilder.ToString();
            string wildcardPath = this.HasWildcardNames ? this.FindWildcardPath(path) : null;
            // If a wildcard path matches but is already the current row path, false is returned
            // and RootPaths is not checked.
            if (this.HasWildcardNames && !StringUtil.Nm(wildcardPath))
            {
                if (!PathBuilder.S(this.elementStack.GetCurrentPath(), wildcardPath))
                {
                    // When no node is open, the rows of the previous sibling are emitted before
                    // the new row begins, so rows leave in document order.
                    if (!this.elementStack.HasCurrentNode())
                    {
                        this.EmitPendingItems();
                    }
                    if (this.trackRepeatPaths && !PathBuilder.S(this.elementStack.GetCurrentPath(), wildcardPath))
                    {
                        this.elementStack.EnterPath(wildcardPath);
                        SqlStringBuilder repeatPath = new SqlStringBuilder();
                        // The concrete path is rebuilt from every parser level, skipping brackets
                        // and braces. For levels json, items, [ and { the value would be
                        // /json/items.
                        for (int level = 0; level < this.parser.m(); level++)
                        {
                            string part = this.GetNameAt(level, this.parser.l(level));
                            if (!part.Equals("[") && !part.Equals("{"))
                            {
                                repeatPath.OGI("/").OGI(part);
                            }
                        }
                        // Both the concrete path and the wildcard pattern are kept, so rows from
                        // different parents that match one pattern can be told apart.
                        this.elementStack.AddFieldWithPrefix(wildcardPath + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
                        this.elementStack.AddFieldWithPrefix(wildcardPath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", wildcardPath);
                    }
                    else
                    {
                        this.elementStack.EnterPath(wildcardPath);
                    }
                    this.pathBuilder.Q(wildcardPath);
                    if (this.hasAttributeNameMap && this.AttributeNameMap.ContainsKey(wildcardPath))
                    {
                        // The search walks up from parser.m() - 2 past brackets and braces to the
                        // nearest named ancestor. At level 0 GetNameAt returns null, which ends
                        // the loop.
                        int index = this.parser.m() - 2;
                        string parentName = this.parser.l(index);
                        while (parentName != null && (parentName.Equals("[") || parentName.Equals("{")))
                        {
                            index--;
                            parentName = this.GetNameAt(index, null);
                        }
                        this.elementStack.AddFieldWithPrefix(wildcardPath + "[nameElement]", (string)this.AttributeNameMap.B(wildcardPath), parentName);
                    }
                    return true;
                }
            }
            else if (this.RootPaths.Contains(path))
            {
                // An exact path match is handled like the wildcard case, but the path itself
                // serves as both the row key and the _repeatpath value.
                if (!this.elementStack.HasCurrentNode())
                {
                    this.EmitPendingItems();
                }
                if (this.trackRepeatPaths && !PathBuilder.S(this.elementStack.GetCurrentPath(), path))
                {
                    this.elementStack.EnterPath(path);
                    this.elementStack.AddFieldWithPrefix(path + "[_repeatpath]", "_repeatpath", path);
                }
                else
                {
                    this.elementStack.EnterPath(path);
                }
                if (this.hasAttributeNameMap && this.AttributeNameMap.ContainsKey(path))
                {
                    // The name passed in is stored: the bracket or brace from HandleStartElement,
                    // or the resolved name from HandleEndElement.
                    this.elementStack.AddFieldWithPrefix(path, (string)this.AttributeNameMap.B(path), name);
                }
                return true;
            }
            // Returning false lets HandleEndElement go on to store the element as a plain value.
            return false;
        }

        /// <summary>
        /// Saves the data to be displayed.
        /// </summary>
        protected internal virtual void StoreValue(string value)
        {
            this.StoreNamedValue(value, false);
        }

        /// <summary>
        /// Saves the data to be displayed.
        /// </summary>
        protected internal virtual void StoreNamedValue(string value, bool skipField)
        {
            // The three storage branches below exclude one another. Match capture happens first,
            // independent of them.
            string path = this.pathBuilder.ToString();
            // The value captured is currentValue. The value argument is the element name, and it
            // is used only by the wildcard-name branch.
            if (!this.HasMatched && (this.MatchPaths.N() > 0) && PathBuilder.l(this.MatchPaths, path))
            {
                this.MatchedValue = this.currentValue;
            }
            // A mapped path is stored under its column name even when no row node is open.
            if (this.HasElementMap && this.ElementMap.ContainsKey(path))
            {
                this.elementStack.AddFieldWithPrefix(path, (string)this.ElementMap.B(path), this.currentValue);
            }
            else if (this.hasAttributeNameMap && PathBuilder.y(this.elementStack.GetCurrentPath(), this.caseInsensitive) && this.AttributeNameMap.ContainsKey(this.elementStack.GetCurrentPath() + "/" + JsonPathUtil.WildcardSuffix))
            {
                // The row belongs to a wildcard path whose path/% key has a name mapping. The
                // element's name goes to the mapped name column, and its value goes to any
                // ElementMap column for that key.
                path = this.elementStack.GetCurrentPath() + "/" + JsonPathUtil.WildcardSuffix;
                bool entered = false;
                if (this.HasWildcardNames && this.WildcardPaths.Contains(path))
                {
                    // The wildcard path is entered only for the two adds and left afterwards, so
                    // the fields land in that row without changing which node is current.
                    this.elementStack.EnterPath(path);
                    entered = true;
                }
                this.elementStack.AddFieldWithPrefix(path + "[nameElement]", (string)this.AttributeNameMap.B(path), value);
                if (this.HasElementMap && this.ElementMap.ContainsKey(path))
                {
                    this.elementStack.AddFieldWithPrefix(path, (string)this.ElementMap.B(path), this.currentValue);
                }
                if (entered)
                {
                    /*
                     * Remove off available path
                     */
                    this.elementStack.ExitPath();
                }
            }
            else if ((this.EnableValueCapture && !skipField) && this.elementStack.HasCurrentNode())
            {
                // Plain values are keyed by their full path and need an open node; values outside
                // every row are dropped here.
                this.elementStack.AddField(path, this.currentValue);
            }
        }

        /// <summary>
        /// Serves the results to the data provider.
        /// </summary>
        protected internal virtual void EmitPendingItems()
        {
            // Every pending row is drained. The page key is published before the first row, so the
            // provider receives it before any row is delivered.
            bool emitted = false;
            while (this.elementStack.HasRows())
            {
                this.PublishMatchedValue();
                DataRow2 row = this.context.ph();
                row.DI(true);
                row.Dn(this.elementStack.TakeRow());
                row.DY(this.elementStack.GetColumnMap());
                emitted = true;
                // Each row is filled from context.ph(), then either passed to context.pY() or
                // handed to itemSink.VisitExpression with the context.
                if (this.itemSink == null)
                {
                    this.context.pY();
                }
                else
                {
                    this.itemSink.VisitExpression(this.context);
                }
            }
            // The outer-value row is produced only once, after the root has closed and nothing
            // else was emitted during this call.
            if (!emitted && this.RootClosed && this.emitOuterValue)
            {
                DataRow2 outerRow = this.context.ph();
                // The marker field is added before ForceExitPath, so it is part of the row that
                // TakeRow returns below.
                this.elementStack.AddFieldWithPrefix("/json/@isoutervalue", "@isoutervalue", "true");
                this.elementStack.ForceExitPath();
                outerRow.DI(true);
                outerRow.DY(this.elementStack.GetColumnMap());
                outerRow.Dn(this.elementStack.TakeRow());
                if (this.itemSink == null)
                {
                    this.context.pY();
                }
                else
                {
                    this.itemSink.VisitExpression(this.context);
                }
            }
        }

        /// <summary>
        /// Properly formats a path by labeling attribute paths and removing unnecessary characters.
        /// </summary>
        protected internal string NormalizeName(string name)
        {
            // Names for which StringUtil.Nm is false are returned unchanged. Only the others are
            // resolved for the current level through GetPathNameAt.
            if (!StringUtil.Nm(name))
            {
                return name;
            }
            return JsonPathUtil.GetPathNameAt(this.parser, this.parser.m() - 1, name);
        }

        /// <summary>
        /// Properly formats a path by labeling attribute paths and removing unnecessary characters.
        /// </summary>
        protected internal string GetNameAt(int level, string name)
        {
            return JsonPathUtil.GetPathNameAt(this.parser, level, name);
        }

        /// <summary>
        /// Saves a defined page key.
        /// </summary>
        protected internal virtual void PublishMatchedValue()
        {
            // Publishing runs once per parse and only when StringUtil.Nm(MatchedValue) is false.
            // After it, HasMatched also stops StoreNamedValue from overwriting the value.
            if (!this.HasMatched && !StringUtil.Nm(this.MatchedValue))
            {
                this.HasMatched = true;
                if (this.PublishPage)
                {
                    ((ITextWriter)this.context.DV("PAGEPROVIDER")).WriteTextLine(StringUtil.rf(this.PageUrlFormat, this.MatchedValue));
                }
            }
        }

        /// <summary>
        /// Returns a normalized path if a wildcard path has been defined.
        /// </summary>
        private string FindWildcardPath(string path)
        {
            // A cached hit skips the scan of WildcardPaths.
            if (this.pathCache.ContainsKey(path))
            {
                return (string)this.pathCache.B(path);
            }
            // WildcardPaths is scanned in the order the paths were added, and the first pattern
            // accepted by both checks wins.
            for (int i = 0; i < this.WildcardPaths.N(); i++)
            {
                // A pattern ending in % must also pass PathBuilder.l against the path. Patterns
                // with % elsewhere only need StringUtil.Nk.
                if (StringUtil.Nk((string)this.WildcardPaths.N(i), path, true))
                {
                    //Also skip normalized wild card paths (e.g. /o:person%)
                    if (!((string)this.WildcardPaths.N(i)).EndsWith(JsonPathUtil.WildcardSuffix) || PathBuilder.l(path, (string)this.WildcardPaths.N(i), this.caseInsensitive))
                    {
                        // The winning pattern is cached under the concrete path, so later siblings
                        // at the same path skip the scan.
                        this.pathCache.S(path, (string)this.WildcardPaths.N(i));
                        return (string)this.WildcardPaths.N(i);
                    }
                }
            }
            // Null tells EnterRepeatPath to try RootPaths instead.
            return null;
        }

        /// <summary>
        /// Optionally called before returning to the caller; child classes should override
        /// </summary>
        protected internal virtual void OnItemEmitted()
        {
        }

        /// <summary>
        /// Parses a character array.
        /// </summary>
        public void WriteCharsAll(char[] buffer)
        {
            // Forwards the whole array, so an empty array still passes through the error and
            // content-type checks.
            this.WriteChars(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Parses a character array.
        /// </summary>
        public void WriteCharRange(char[] buffer, int offset, int count)
        {
            this.WriteChars(buffer, offset, count);
        }

        /// <summary>
        /// Resets the stream for a new parse.
        /// </summary>
        public void Flush()
        {
            // Resets the parser rather than passing on buffered input.
            this.ResetState();
        }

        /// <summary>
        /// Indicates the end of the stream and reports any pending parse error.
        /// </summary>
        public void Close()
        {
            // Completes the stream and reports any parked error, the same as FinishWriting.
            this.FinishWriting();
        }

        public static int ObjectStartState = RecordFlattener.DuplicateAsList;

        public static int ObjectEndState = RecordFlattener.DuplicateJoined;

        public static int ValueState = RecordFlattener.NamingNone;

        public static int ArrayState = RecordFlattener.NamingParent;

        public static int ErrorState = RecordFlattener.NamingFullPath;
    }

    internal class JsonStreamFlatten : ColumnNameWriter
    {
        /// <summary>
        /// When true, start elements outside any open row are still checked for cross-row and
        /// element-map buffering.
        /// </summary>
        private bool trackOutsideRows;

        /// <summary>
        /// When true, StoreValue leaves pendingColumns unchanged.
        /// </summary>
        private bool keepPendingColumns;

        /// <summary>
        /// When true, a start element at the current row path sets the reentering flag, which lets
        /// the tracking methods pop the top buffered path before pushing it again.
        /// </summary>
        private bool restartOnReentry;

        /// <summary>
        /// Turns on crossRowMap lookups, both when containers open and when buffered containers
        /// close.
        /// </summary>
        private bool hasCrossRowMap;

        /// <summary>
        /// True while a container matched by MatchPaths is being buffered. On its close, the
        /// buffered text becomes MatchedValue instead of a field.
        /// </summary>
        private bool capturingMatch;

        /// <summary>
        /// Element-map paths not yet seen with a value. StoreValue removes each path as it is
        /// stored, and any new buffer push sets the field to null.
        /// </summary>
        private ArgumentList pendingColumns;

        /// <summary>
        /// The raw value, before base unescaping, kept only while something is buffered. It is
        /// cleared after every end element.
        /// </summary>
        private string lastValue;

        /// <summary>
        /// While false, HandleStartElement skips element-map tracking and StoreValue skips the
        /// column bookkeeping.
        /// </summary>
        private bool trackElements;

        private bool trackPrimaryPath;

        private bool trackIndexedPath;

        /// <summary>
        /// Column names for container paths whose buffered text is written across rows. It is
        /// checked before ElementMap when a buffered container closes.
        /// </summary>
        private ArgumentList crossRowMap;
        /// <summary>
        /// Stack of container paths whose contents are being collected as text. A path is popped
        /// when its container fully closes.
        /// </summary>
        private ElementStack valueBuffer = new ElementStack();

        /// <summary>
        /// True only between AddLeafAll and the end of base.HandleEndElement, so a StoreValue call
        /// made within that span knows the leaf was already buffered.
        /// </summary>
        internal bool IsPendingName;

        /// <summary>
        /// With the default of true, SetPaths keeps the element tracking state and pending columns.
        /// </summary>
        private bool keepColumnsOnReset = true;
        public JsonStreamFlatten(IStreamContext context) : base(context)
        {
        }

        /// <summary>
        /// Configures the JSON stream for parsing.
        /// </summary>
        public override void SetPaths(ItemList2<string> paths)
        {
            base.SetPaths(paths);
            // When columns are not kept, tracking stops and the pending column list is dropped.
            if (!this.keepColumnsOnReset)
            {
                this.trackElements = false;
                if (this.pendingColumns != null)
                {
                    this.pendingColumns.Clear();
                    this.pendingColumns = null;
                }
            }
        }

        public void SetRootFlag(bool include)
        {
            this.valueBuffer.SetIncludeFlag(include);
        }

        public override void SetElementMap(ArgumentList map)
        {
            base.SetElementMap(map);
            if (this.HasElementMap)
            {
                // Each normalized key starts out pending with an empty value. Tracking is turned
                // on so element-map containers are buffered.
                this.pendingColumns = new ArgumentList(this.ElementMap.W());
                KeyEnumerator keys = this.ElementMap.m();
                while (keys.OUI())
                {
                    this.pendingColumns.S((string)keys.OUL(), "");
                }
                this.trackElements = true;
            }
            else
            {
                this.trackElements = false;
            }
        }

        /// <summary>
        /// Saves data for cross-row buffering if a path has been defined.
        /// </summary>
        public override void HandleValue(string value)
        {
            // Base handling runs first, so the unescaped value is in currentValue while lastValue
            // keeps the raw text.
            if (this.pendingError != null)
            {
                return;
            }
            base.HandleValue(value);
            try
            {
                // Raw values are kept only while a container is being buffered.
                if (!this.valueBuffer.IsEmpty())
                {
                    this.lastValue = value;
                }
            }
            catch (System.Exception ex)
            {
                this.pendingError = ex;
            }
        }

        public override void
            HandleStartElement(string name)
        {
            if (this.pendingError != null)
            {
                return;
            }
            // The base handler runs first, so the running path already holds this name and
            // inObject and inArray2 describe this element.
            base.HandleStartElement(name);
            name = this.NormalizeName(name);
            string path = this.pathBuilder.ToString();
            bool matched = false;
            // A container at a match path is buffered in full, and its text becomes MatchedValue
            // when it closes.
            if (!this.HasMatched && (this.MatchPaths.N() > 0))
            {
                if ((this.inArray2 || this.inObject) && PathBuilder.l(this.MatchPaths, path))
                {
                    this.valueBuffer.PushElement(path);
                    this.trackElements = true;
                    this.capturingMatch = true;
                    matched = true;
                }
            }
            if (!matched)
            {
                // Outside any open row, nothing is buffered unless trackOutsideRows is set.
                if (!this.elementStack.HasCurrentNode() && !this.trackOutsideRows)
                {
                    return;
                }
                // A [ at the row's own path length that is not inside an array belongs to the row
                // itself, so it is not buffered.
                if (this.inArray2 && (this.pathBuilder.j() == this.elementStack.GetCurrentPath().Length) && !JsonPathUtil.IsInsideArray(base.parser, base.parser.m() - 1))
                {
                    return;
                }
            }
            // The flag is computed before the try, so both tracking methods see the same
            // reentering state.
            var flag = this.restartOnReentry && this.pathBuilder.E(this.elementStack.GetCurrentPath());
            try
            {
                // Only containers are buffered. Named elements contribute through
                // HandleEndElement.
                if (!this.inArray2 && !this.inObject)
                {
                    return;
                }
                string currentPath = this.pathBuilder.ToString();
                // Cross-row paths are tried with the running path, then PrimaryPath, then
                // PrimaryPath with parser.v of the current level passed to PrimaryPath.A, before
                // the opener is recorded.
                if (this.hasCrossRowMap)
                {
                    this.TrackCrossRowPath(currentPath, flag);
                    if (this.trackPrimaryPath)
                    {
                        this.TrackCrossRowPath(this.PrimaryPath.ToString(), false);
                        if (this.trackIndexedPath)
                        {
                            this.PrimaryPath.A(base.parser.v(base.parser.m() - 1));
                            this.TrackCrossRowPath(this.PrimaryPath.ToString(), false);
                            this.PrimaryPath.m();
                        }
                    }
                    this.PushContainer();
                }
                // After every element-map path has received a value, no further element-map
                // buffering takes place.
                if (!this.trackElements)
                {
                    return;
                }
                // The path is pushed if mapped, then PushContainer records this container's opener
                // on the buffer.
                this.TrackElementPath(currentPath, flag);
                this.PushContainer();
            }
            catch (System.Exception ex)
            {
                this.pendingError = ex;
            }
        }

        public override void HandleEndElement(string name)
        {
            if (this.pendingError != null)
            {
                return;
            }
            string normalized = this.NormalizeName(name);
            try
            {
                // Buffer bookkeeping runs before the base handler, so the closing text is complete
                // before the base decides whether the row ends.
                if (!this.valueBuffer.IsEmpty())
                {
                    // A ] closes every open buffered array. IsCurrentEmpty tells whether the
                    // outermost buffered container has now fully closed.
                    if (normalized.Equals("]"))
                    {
                        this.valueBuffer.EndElementAll();
                        if (this.valueBuffer.IsCurrentEmpty())
                        {
                            // A finished container is claimed in order by match capture, then the
                            // cross-row map, then ElementMap.
                            if (this.capturingMatch && PathBuilder.l(this.MatchPaths, this.valueBuffer.GetCurrentValue()))
                            {
                                this.MatchedValue = this.valueBuffer.GetCurrentText();
                                this.capturingMatch = false;
                            }
                            else if (this.hasCrossRowMap && this.crossRowMap.ContainsKey(this.valueBuffer.GetCurrentValue()))
                            {
                                base.elementStack.AddFieldWithPrefix(this.valueBuffer.GetCurrentValue(), (string)this.crossRowMap.B(this.valueBuffer.GetCurrentValue()), this.valueBuffer.GetCurrentText());
                            }
                            else
                            {
                                base.elementStack.AddFieldWithPrefix(this.valueBuffer.GetCurrentValue(), (string)this.ElementMap.B(this.valueBuffer.GetCurrentValue()), this.valueBuffer.GetCurrentText());
                            }
                            this.valueBuffer.PopElement();
                            // Clearing the base inArray flag keeps base.HandleEndElement from
                            // storing an empty value for an array that has already been captured
                            // as text.
                            base.inArray = false;
                        }
                    }
                    else if (normalized.Equals("}"))
                    {
                        // A } is handled like a ] but closes objects, and it leaves the base
                        // inArray flag unchanged.
                        this.valueBuffer.EndObjectAll();
                        if (this.valueBuffer.IsCurrentEmpty())
                        {
                            if (this.capturingMatch && PathBuilder.l(this.MatchPaths, this.valueBuffer.GetCurrentValue()))
                            {
                                this.MatchedValue = this.valueBuffer.GetCurrentText();
                                this.capturingMatch = false;
                            }
                            else if (this.hasCrossRowMap && this.crossRowMap.ContainsKey(this.valueBuffer.GetCurrentValue()))
                            {
                                base.elementStack.AddFieldWithPrefix(this.valueBuffer.GetCurrentValue(), (string)this.crossRowMap.B(this.valueBuffer.GetCurrentValue()), this.valueBuffer.GetCurrentText());
                            }
                            else
                            {
                                base.elementStack.AddFieldWithPrefix(this.valueBuffer.GetCurrentValue(), (string)this.ElementMap.B(this.valueBuffer.GetCurrentValue()), this.valueBuffer.GetCurrentText());
                            }
                            this.valueBuffer.PopElement();
                        }
                    }
                    else if (StringUtil.Nm(normalized) || (base.parser.d() != 0) && (base.parser.d() != 1))
                    {
                        // A leaf inside a buffered container is appended to the buffer with its
                        // raw value. IsPendingName then tells StoreValue to skip normal storage.
                        if (!this.valueBuffer.IsCurrentEmpty())
                        {
                            this.valueBuffer.AddLeafAll(normalized, this.lastValue);
                            this.IsPendingName = true;
                        }
                    }
                }
                // The base handler always runs, and any exception it throws is parked.
                base.HandleEndElement(name);
            }
            catch (System.Exception ex)
            {
                this.pendingError = ex;
            }
            finally
            {
                // Runs even after an error, so a stale raw value or pending flag cannot reach the
                // next element.
                this.lastValue = null;
                this.IsPendingName = false;
            }
        }

        /// <summary>
        /// Handles buffering on the boundaries of a response.
        /// </summary>
        protected internal override void StoreValue(string value)
        {
            // Leaves already placed in the buffer are not stored as normal fields. The only
            // exceptions are indexed element-map paths and values outside the cross-row map.
            if (this.IsPendingName && StringUtil.Nm(value))
            {
                // With indexed names, the element map is checked with parser.v of the current
                // level passed to PrimaryPath.A and SecondaryPath.A, and the value is stored under
                // any mapped key.
                if (this.trackElements && this.hasClosingIndex)
                {
                    int level = base.parser.m() - 1;
                    this.PrimaryPath.A(base.parser.v(level));
                    string primary = this.PrimaryPath.ToString();
                    this.PrimaryPath.m();
                    if (this.ElementMap.ContainsKey(primary))
                    {
                        base.elementStack.AddFieldWithPrefix(primary, (string)this.ElementMap.B(primary), base.currentValue);
                    }
                    level = base.parser.m() - 1;
                    this.SecondaryPath.A(base.parser.v(level));
                    string secondary = this.SecondaryPath.ToString();
                    this.SecondaryPath.m();
                    if (this.ElementMap.ContainsKey(secondary))
                    {
                        base.elementStack.AddFieldWithPrefix(secondary, (string)this.ElementMap.B(secondary), base.currentValue);
                    }
                }
                else if ((this.crossRowMap != null) && !this.crossRowMap.ContainsKey(this.PrimaryPath.ToString()))
                {
                    // The value is stored normally only when a cross-row map exists and the
                    // PrimaryPath string is not in it.
                    base.StoreValue(value);
                }
                return;
            }
            // Example: with ElementMap keys /json/a and /json/b, storing at /json/a leaves only
            // /json/b pending. After /json/b the list is empty, and tracking turns off.
            if (this.trackElements && !this.keepPendingColumns && (this.trackElements && (this.pendingColumns != null) && (this.pendingColumns.W() > 0)))
            {
                string path = this.pathBuilder.ToString();
                if (this.pendingColumns.ContainsKey(path))
                {
                    this.pendingColumns.Remove(path);
                }
                if (this.hasIndexedNames)
                {
                    string primary = this.PrimaryPath.ToString();
                    if (this.pendingColumns.ContainsKey(primary))
                    {
                        this.pendingColumns.Remove(primary);
                    }
                    string secondary = this.SecondaryPath.ToString();
                    if (this.pendingColumns.ContainsKey(secondary))
                    {
                        this.pendingColumns.Remove(secondary);
                    }
                }
                // Once every column has been seen, the list is dropped and HandleStartElement
                // skips TrackElementPath.
                if (this.pendingColumns.W() == 0)
                {
                    this.pendingColumns = null;
                    this.trackElements = false;
                }
            }
            base.StoreValue(value);
        }

        /// <summary>
        /// Compares the running JSON path with defined cross-row paths.
        /// </summary>
        private void TrackElementPath(string path, bool reentering)
        {
            // A mapped container is pushed unless the buffer top already starts with this path,
            // which avoids pushing the same container twice.
            if (this.ElementMap.ContainsKey(path))
            {
                // The reentering flag forces a fresh push, and the old top is popped first when
                // pathBuilder.E matches it.
                if (this.valueBuffer.IsEmpty() || !this.valueBuffer.GetCurrentValue().StartsWith(path) | reentering)
                {
                    if (reentering && !this.valueBuffer.IsEmpty() && this.pathBuilder.E(this.valueBuffer.GetCurrentValue()))
                    {
                        this.valueBuffer.PopElement();
                    }
                    this.valueBuffer.PushElement(path);
                    this.pendingColumns = null;
                }
            }
            else if (reentering || this.valueBuffer.IsEmpty())
            {
                // An unmapped container inside an object or array is buffered when its path/% key
                // is mapped, so a wildcard key collects every child container.
                if (this.inObject || JsonPathUtil.IsInsideArray(base.parser, base.parser.m() - 1))
                {
                    if (this.ElementMap.ContainsKey(path + "/" + JsonPathUtil.WildcardSuffix))
                    {
                        path = path + "/" + JsonPathUtil.WildcardSuffix;
                        if (reentering && !this.valueBuffer.IsEmpty() && PathBuilder.S(path, this.valueBuffer.GetCurrentValue()))
                        {
                            this.valueBuffer.PopElement();
                        }
                        this.valueBuffer.PushElement(path);
                        this.pendingColumns = null;
                    }
                }
            }
            // The indexed variants below apply only when the base class reports indexed names.
            if (!this.hasIndexedNames)
            {
                return;
            }
            // PrimaryPath is pushed unless the buffer top already matches it. Every push clears
            // pendingColumns.
            string primary = this.PrimaryPath.ToString();
            if (this.ElementMap.ContainsKey(primary))
            {
                if (this.valueBuffer.IsEmpty() || !PathBuilder.S(this.valueBuffer.GetCurrentValue(), primary))
                {
                    this.valueBuffer.PushElement(primary);
                    this.pendingColumns = null;
                }
            }
            // SecondaryPath is pushed under the same rule, and only when mapped.
            string secondary = this.SecondaryPath.ToString();
            if (!this.ElementMap.ContainsKey(secondary))
            {
                return;
            }
            // Every push sets pendingColumns to null, which stops StoreValue's column bookkeeping.
            if (this.valueBuffer.IsEmpty())
            {
                this.valueBuffer.PushElement(secondary);
                this.pendingColumns = null;
            }
            else
            {
                if (PathBuilder.S(this.valueBuffer.GetCurrentValue(), secondary))
                {
                    return;
                }
                this.valueBuffer.PushElement(secondary);
                this.pendingColumns = null;
            }
        }

        /// <summary>
        /// Handles storing off the opening braces/brackets in weird JSON structures.
        /// </summary>
        private void PushContainer()
        {
            // With nothing being buffered, openers are not recorded.
            if (this.valueBuffer.IsEmpty())
            {
                return;
            }
            // An array opener is recorded with BeginNamedAll and an object opener with
            // BeginObjectAll. Both use the name GetNameAt gives for parser.m() - 2.
            if (this.inArray2)
            {
                this.valueBuffer.BeginNamedAll(this.GetNameAt(base.parser.m() - 2, null));
            }
            else
            {
                if (!this.inObject)
                {
                    return;
                }
                this.valueBuffer.BeginObjectAll(this.GetNameAt(base.parser.m() - 2, null));
            }
        }

        /// <summary>
        /// Cache data to be used for response.
        /// </summary>
        private void TrackCrossRowPath(string path, bool reentering)
        {
            // Only paths in the cross-row map are tracked.
            if (!this.crossRowMap.ContainsKey(path))
            {
                return;
            }
            // A path that already matches the buffer top is not pushed again.
            if (!this.valueBuffer.IsEmpty() && PathBuilder.S(this.valueBuffer.GetCurrentValue(), path))
            {
                return;
            }
            // On reentry, the stale top is popped so the new container starts a fresh buffer.
            if (reentering && !this.valueBuffer.IsEmpty() && this.pathBuilder.E(this.valueBuffer.GetCurrentValue()))
            {
                this.valueBuffer.PopElement();
            }
            this.valueBuffer.PushElement(path);
        }
    }

    /// <summary>
    /// Shared path handling for parsing JSON responses.
    /// </summary>
    internal class JsonPathUtil
    {
        /// <summary>
        /// Character used in place of a '/*' to indicate a wildcard.
        /// </summary>
        public static string WildcardSuffix = "%";

        /// <summary>
        /// Checked once by ValidateContentType and then set to null, so only the first write is
        /// checked against it.
        /// </summary>
        protected internal string ContentType;
        /// <summary>
        /// Written by the callback handlers when they catch an exception. ThrowIfError does not
        /// clear it, so later calls throw again.
        /// </summary>
        public System.Exception pendingError;

        /// <summary>
        /// Sets the character set of the response.
        /// </summary>
        public void SetCharset(string charset)
        {
            // Read by ConfigureParser, so set it before SetPaths or ResetState.
            this.Charset = charset;
        }

        public void SetContentType(string contentType)
        {
            // Stored after StringUtil.NU, and compared by ValidateContentType on the next write.
            this.ContentType = StringUtil.NU(contentType);
        }

        public void ThrowIfError()
        {
            if (this.pendingError != null)
            {
                // Connector exceptions are rethrown as they are; any other exception is wrapped
                // with its message text.
                if (this.pendingError is ConnectorException)
                {
                    throw (ConnectorException)this.pendingError;
                }
                throw new ConnectorException("JSON parsing error.", StringUtil.CJ(this.pendingError));
            }
        }

        /// <summary>
        /// Derives information about the current entity being parsed via its index into the stack.
        /// </summary>
        public static bool IsInsideArray(JsonParser parser, int level)
        {
            // Level 0 has no parent, so it is never inside an array. Otherwise parser.l(level - 1)
            // is compared with [.
            if (level < 1)
            {
                return false;
            }
            else
            {
                return parser.l(level - 1).Equals("[");
            }
        }

        /// <summary>
        /// Derives information about the current entity being parsed via its index into the stack.
        /// </summary>
        public static bool IsInsideNestedArray(JsonParser parser, int level)
        {
            // The same test as IsInsideArray, but two levels up; levels below 2 give false.
            if (level < 2)
            {
                return false;
            }
            else
            {
                return parser.l(level - 2).Equals("[");
            }
        }

        /// <summary>
        /// Properly formats a JSON path to use with SchemaNodes
        /// </summary>
        public static string NormalizePath(string path, bool escape)
        {
            // A null path becomes an empty string, not /json.
            if (path == null)
            {
                return "";
            }
            // A JSONPath starting with $ is first rewritten to slash form. An exception during
            // that step leaves the path as it was.
            try
            {
                path = NormalizeJsonPath(path, true);
            }
            catch (Exception)
            {
                //Ignore, JSON path is already normalized
            }

            // States: 1 starts a segment, 2 is inside a bare name, 4 is inside [name], 5 is inside
            // ['name'], 3 is inside an index that follows a name, and 6 comes after a closing
            // bracket.
            SqlStringBuilder builder = new SqlStringBuilder("/");
            int state = 1;
            int indexStart = -1;
            for (int i = 0; i < path.Length; i++)
            {
                bool hasNext = i + 1 < path.Length;
                char c = path[i];
                char next = hasNext ? path[i + 1] : '?';
                switch (state)
                {
                    // A segment start skips separators, so a//b becomes /a/b. [' opens a quoted
                    // name, [ opens a bracketed name, and any other character starts a bare name.
                    case 1:
                        if ((hasNext) && (c == '[') && (next == '\''))
                        {
                            state = 5;
                            i++;
                            break;
                        }
                        if (c == '[')
                        {
                            state = 4;
                            break;
                        }
                        if ((c == '/') || (c == '.'))
                        {
                            break;
                        }
                        state = 2;
                        builder.OGI(c);
                        break;
                    // A [ after a bare name is re-read in state 6 as an index opener, so a[0]
                    // keeps its brackets, while / or . ends the name.
                    case 2:
                        if (c == '[')
                        {
                            state = 6;
                            i--;
                            break;
                        }
                        if ((c == '/') || (c == '.'))
                        {
                            state = 1;
                            builder.OGI('/');
                            break;
                        }
                        builder.OGI(c);
                        break;
                    // Bracketed names drop their brackets and keep dots, so [a.b] becomes /a.b.
                    // With escape, backslash, slash and [ get a backslash prefix, so [a/b] becomes
                    // /a\/b.
                    case 4:
                        if (c == ']')
                        {
                            state = 6;
                            break;
                        }
                        if (escape && ((c == '\\') || (c == '/') || (c == '[')))
                        {
                            builder.OGI("\\").OGI(c);
                            break;
                        }
                        builder.OGI(c);
                        break;
                    // Quoted names end only at ']. Dots and slashes inside them stay part of the
                    // name, as in ['a.b'].
                    case 5:
                        if (hasNext && (c == '\'') && (next == ']'))
                        {
                            state = 6;
                            i++;
                            break;
                        }
                        if (escape && ((c == '\\') || (c == '/') || (c == '[')))
                        {
                            builder.OGI("\\").OGI(c);
                            break;
                        }
                        builder.OGI(c);
                        break;
                    // After a ], a [ opens an index, and a slash, dot or backslash starts a new
                    // segment. Any other character begins a bare name.
                    case 6:
                        if (c == '[')
                        {
                            state = 3;
                            //array index requiring normalization
                            indexStart = builder.W();
                            builder.OGI('[');
                            break;
                        }
                        if ((c == '/') || (c == '.') || (c == '\\'))
                        {
                            state = 1;
                            builder.OGI("/");
                            break;
                        }
                        // With escape on, a name that directly follows an index first has
                        // builder.nz called with the index position and a backslash.
                        if (escape && indexStart != -1)
                        {
                            builder.nz(indexStart, "\\");
                            indexStart = -1;
                            state = 2;
                            builder.OGI(c);
                            break;
                        }
                        state = 2;
                        builder.OGI(c);
                        break;
                    // Index text is copied as is up to and including ], so [*] later becomes [%].
                    case 3:
                        if (c == ']')
                        {
                            state = 6;
                            builder.OGI(']');
                        }
                        else
                        {
                            builder.OGI(c);
                        }
                        break;
                }
            }
            // An index left open at the end is closed, so a[0 becomes /json/a[0].
            if (state == 3)
            {
                builder.OGI("]");
            }
            path = builder.ToString();
            // Every path is rooted at /json, which is the root name the matching code compares
            // against. A path whose first segment is already json (any letter case) is not given a
            // second prefix.
            string lowerPath = path.ToLower();
            if (!(lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json[")))
            {
                path = "/json" + path;
            }
            // A trailing separator, as produced by a/, is removed after the /json prefix has been
            // added.
            if (path.EndsWith("/"))
            {
                path = StringUtil2.d(path, 0, path.Length - 1);
            }
            return path.Replace("*", "%");
        }

        /// <summary>
        /// Returns a copy of the map keyed by normalized JSON paths.
        /// </summary>
        public ArgumentList CopyNameMap(ArgumentList map, bool lowerCaseValues, bool caseInsensitive)
        {
            // A null map gives an empty map, so lookups simply miss.
            if (map == null)
            {
                return new ArgumentList(1);
            }
            // The capacity is the first TableSizes entry greater than twice the entry count. For
            // 10 entries, 20 gives 23; above 200 entries, twice the count is used.
            int size = map.W() * 2;
            for (int i = 0; i < JsonPathUtil.TableSizes.Length; i++)
            {
                if (JsonPathUtil.TableSizes[i] > size)
                {
                    size = JsonPathUtil.TableSizes[i];
                    break;
                }
            }
            ArgumentList result = new ArgumentList(size);
            KeyEnumerator keys = map.m();
            while (keys.OUI())
            {
                string key = (string)keys.OUL();
                string value = (string)map.B(key);
                // Keys are normalized the same way as the repeat paths, so a key like $.a.b
                // matches the running path /json/a/b.
                string normalized = JsonPathUtil.NormalizePath(key, caseInsensitive);
                result.S(normalized, lowerCaseValues ? value.ToLower() : value);
            }
            return result;
        }

        /// <summary>
        /// Fixes the actual JSON path so that it works with the normalized form, which is easier
        /// to compare without wasting processing time.
        /// </summary>
        public static string NormalizeJsonPath(string path, bool keepBrackets)
        {
            // Only paths that begin with $ are rewritten. Any other path is returned unchanged.
            if (path.IndexOf('$') != 0)
            {
                return path;
            }
            // Example: $.store.book[0] loses its $ and is rebuilt as /store/book[0].
            path = StringUtil2.d(path, 1);
            // This uses the same state numbers as NormalizePath. Unlike NormalizePath, brackets
            // and quotes are written back out, so the later pass can still see them.
            SqlStringBuilder builder = new SqlStringBuilder("/");
            int state = 1;
            for (int i = 0; i < path.Length; i++)
            {
                bool hasNext = i + 1 < path.Length;
                char c = path[i];
                char next = hasNext ? path[i + 1] : '?';
                switch (state)
                {
                    // With keepBrackets set, [' and [ at a segment start are copied and open a
                    // quoted or bracketed name. A dot is skipped.
                    case 1:
                        if (((keepBrackets) && (hasNext)) && (c == '[') && (next == '\''))
                        {
                            state = 5;
                            builder.OGI("['");
                            i++;
                            break;
                        }
                        if ((keepBrackets) && c == '[')
                        {
                            state = 4;
                            builder.OGI("[");
                            break;
                        }
                        if (c == '.')
                        {
                            break;
                        }
                        state = 2;
                        builder.OGI(c);
                        break;
                    // As in NormalizePath, a [ is re-read in state 6, and a dot becomes a slash.
                    case 2:
                        if (c == '[')
                        {
                            state = 6;
                            i--;
                            break;
                        }
                        if (c == '.')
                        {
                            state = 1;
                            builder.OGI('/');
                            break;
                        }
                        builder.OGI(c);
                        break;
                    // Index and bracketed text are copied as is until ], which is written too.
                    case 3:
                    case 4:
                        if (c == ']')
                        {
                            state = 6;
                            builder.OGI(']');
                            break;
                        }
                        builder.OGI(c);
                        break;
                    // Quoted text is copied until ']. The closing quote and bracket are written
                    // back.
                    case 5:
                        if (hasNext && c == '\'' && next == ']')
                        {
                            state = 6;
                            i++;
                            builder.OGI("']");
                            break;
                        }
                        builder.OGI(c);
                        break;
                    // After a closing bracket, a [ opens an index and a dot starts a new segment.
                    // Anything else continues as a bare name.
                    case 6:
                        if (c == '[')
                        {
                            state = 3;
                            builder.OGI('[');
                        }
                        else if (c == '.')
                        {
                            state = 1;
                            builder.OGI("/");
                        }
                        else
                        {
                            state = 2;
                            builder.OGI(c);
                        }
                        break;
                }
            }
            // Unclosed brackets or quotes are closed, so $['a becomes /['a'].
            if (state == 3 || state == 4)
            {
                builder.OGI("]");
            }
            else if (state == 5)
            {
                builder.OGI("']");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Properly formats a path by labeling attribute paths and removing unnecessary characters.
        /// </summary>
        public static string GetPathNameAt(JsonParser parser, int level, string name)
        {
            // Level 0 has no parent to check, so the name is returned as given, even when it is
            // null.
            if (level == 0)
            {
                return name;
            }
            // A null name is replaced with parser.l(level).
            if (name == null)
            {
                name = parser.l(level);
            }
            // A name under a { level for which StringUtil.Nm holds is replaced by
            // JsonNode.EmptyMarker.
            if (("{".Equals(parser.l(level - 1))) && StringUtil.Nm(name))
            {
                return JsonNode.EmptyMarker;
            }
            return name;
        }

        /// <summary>
        /// Throws if the content type of the response is not JSON.
        /// </summary>
        protected internal void ValidateContentType()
        {
            // The content type must contain the text StringUtil.Tf gives for RootElementName and
            // "json".
            if ((this.ContentType != null) && !this.ContentType.Contains(StringUtil.Tf(this.RootElementName, "json")))
            {
                throw LocalizedErrors.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { this.ContentType });
            }
            // Clearing it means the check runs on the first write only, and it stays off until
            // SetContentType is called again.
            if (this.ContentType != null)
            {
                this.ContentType = null;
            }
        }

        /// <summary>
        /// Empty Constructor.
        /// </summary>
        public JsonPathUtil()
        {
        }

        public static int StateNone = 0;

        public static int StateActive = 1;

        /// <summary>
        /// The default character set to assume always.
        /// </summary>
        protected internal string Charset = "utf-8";

        /// <summary>
        /// With the default of true, CopyNameMap lower-cases every mapped column name.
        /// </summary>
        protected internal bool LowerCaseValues = true;

        protected internal string RootElementName = "";

        /// <summary>
        /// An ascending list of capacities, 11 through 401, from which CopyNameMap takes the first
        /// entry above twice the map's entry count.
        /// </summary>
        internal static int[] TableSizes = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };
    }
}
