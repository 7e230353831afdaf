/*
 * Turns streamed XML into output items, one per record. Configure builds a StreamClient that
 * reports parse events back to this object and splits the requested paths into exact RootPaths and
 * wildcard patterns. Text given to WriteChars or WriteText drives OnStartElement, OnCharacters and
 * OnEndElement, which keep CurrentPath and NameStack in step, write element and attribute values
 * into Output, and open a record whenever a requested path starts. FlushItems turns each finished
 * row into an item for OutputContext or ItemSink. Exceptions from event handlers wait in Error
 * until the next write or FlushPending.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal class XmlStream : XmlPathBase, ITextWriter, IParserHost
    {
        /// <summary>
        /// Filter table built by ApplyFilters: normalized path keys, with values passed to Output
        /// as names. A value at a listed path is written as a named value and does not also go to
        /// the default output.
        /// </summary>
        protected internal HeaderCollection ResultMap;

        private bool includeRepeatPath;
        private bool forceEmpty;

        // Element generation options
        protected internal bool EmitValues = true;

        protected internal bool EmitOuterValue;

        /// <summary>
        /// Holds the text a parent had collected when a child started, with pendingDepth as the
        /// parent's NameStack size. For &lt;a&gt;hi&lt;b&gt;x&lt;/b&gt;&lt;/a&gt;, "hi" is parked
        /// at &lt;b&gt; with depth 1. It is put back into ValueBuffer when &lt;/b&gt; ends at size
        /// 2 = 1 + 1, so &lt;/a&gt; still sees it.
        /// </summary>
        protected internal string PendingText;

        private int pendingDepth;

        /// <summary>
        /// True for an element reported empty, unless forceEmpty is set. Filtered values for that
        /// element are then written as null instead of the buffer text.
        /// </summary>
        protected internal bool SkipValue;

        // Parsing flags
        protected internal bool HasCachedResults;

        protected internal bool HasWildcardPaths;

        protected internal bool HasPredicates;

        /// <summary>
        /// Element paths that come just before an [@...] step in some filter key. Only elements on
        /// these paths have their attributes pushed to PredicateStack2.
        /// </summary>
        protected internal HeaderCollection PredicateMap;

        /// <summary>
        /// Set when a requested path normalizes to "/". The whole document then forms one record,
        /// entered at the first start tag.
        /// </summary>
        protected internal bool HasRootSegment;

        /// <summary>
        /// Text of the first element on a ValuePaths path. EnsurePageProvider formats it with
        /// PageUrlFormat and sends it to the context's "PAGEPROVIDER" object before the first item
        /// is pushed. PageLoaded stops both the capture and the send from repeating.
        /// </summary>
        protected internal string PageValue;

        protected internal bool PageLoaded;

        protected internal bool OuterWritten;

        // State variables
        protected internal PathList RootPaths = new PathList();

        protected internal PathList WildcardPaths = new PathList();

        protected internal PathList ValuePaths = new PathList();

        protected internal MelmeTro.MIRORELContext OutputContext;

        protected internal StreamClient Parser;

        protected internal IContextReceiver ItemSink;

        private IJoinSink joinSink;

        protected internal string CurrentName;

        protected internal string LastRepeatName;

        protected internal string LocalName;

        protected internal bool WriteAttributes = true;

        private bool preserveWhitespace = true;

        protected internal string PageUrlFormat = "{0}";

        protected internal XmlPathBase.PathStack NameStack = new XmlPathBase.PathStack();

        protected internal OutputFlattener Output = new OutputFlattener();

        protected internal TextBuilder2 ValueBuffer = new TextBuilder2();

        protected internal StringInterner PathLimits = new StringInterner(2, 1);

        protected internal XmlPathBase.PredicateStack PredicateStack2 = new XmlPathBase.PredicateStack();

        protected internal HeaderCollection WildcardCache = new HeaderCollection();

        protected internal TextBuilder2 PathText;

        /// <summary>
        /// Path of the element being handled. Once a wildcard record opens, it is set to the
        /// pattern, so descendants are built under the pattern rather than under the concrete name.
        /// </summary>
        protected internal XPathBuilder CurrentPath;

        /// <summary>
        /// Paths of elements known to have child elements. OnEndElement skips the own value of such
        /// a container unless it has text of its own, so a pure container writes no empty value.
        /// </summary>
        protected internal HeaderCollection EmittedPaths = new HeaderCollection();

        /// <summary>
        /// OutputContext is required because every item comes from its GetOutputItem.
        /// </summary>
        public XmlStream(MelmeTro.MIRORELContext context) {
            if (context == null) {
                throw new MIRORELException("XmlStream", "The context must be specified for XmlStream to create items.");
            }
            OutputContext = context;
            CurrentPath = new XPathBuilder(PathLimits);
            PathText = CurrentPath.GetBuilder();
            Output.SetNodeMode(OutputFlattener.ValueModeSingle);
        }

        /// <summary>
        /// An empty path adds nothing, so Configure falls back to the root "/".
        /// </summary>
        public void Initialize(string path) {
            ItemList<string> paths = new ItemList<string>();
            if (path.Length > 0) {
                paths.Add(path);
            }
            Configure(paths);
        }

        public virtual void Configure(ItemList<string> paths) {
            Parser = new StreamClient(this);
            Parser.SetBlocking(false);
            Parser.SetCompression(false);
            Parser.Resolve("CacheContent=False");
            Parser.Resolve($"Charset={Encoding}");
            Parser.Resolve("StringProcessingOptions=1");
            Parser.Resolve("DisableEvalEntityEvent=True");
            Parser.Resolve($"PreserveWhitespace={preserveWhitespace}");
            // With no requested path, the document root is the only record path.
            if (paths.yC() == 0) {
                RootPaths.Add("/");
            } else {
                using (var enumerator = paths.a()) {
                    while (enumerator.MoveNext()) {
                        var path = NormalizeXPath(enumerator.Current, true);
                        if (path.IndexOf(WildcardToken) > 0) {
                            WildcardPaths.Add(path);
                        } else {
                            RootPaths.Add(path);
                            if (path.Length == 1)
                                HasRootSegment = true;
                        }
                    }
                }
            }
            Output.Reset();
            CurrentPath.ResetBuilder();
            // HasCachedResults is recomputed from ResultMap, so a filter table set before
            // Configure stays in effect.
            HasCachedResults = ResultMap != null && ResultMap.c() > 0;
            HasWildcardPaths = WildcardPaths != null && WildcardPaths.q() > 0;
        }

        public void FinishParsing() {
            Parser.Clear();
        }

        public void WriteChars(char[] buffer, int offset, int count) {
            // A parked handler error is raised first, then the one-time header check runs, and
            // only then does the chunk reach the parser.
            ThrowPendingError();
            ValidateXmlMarkup();
            try {
                Parser.WriteChars(buffer, offset, count);
            } catch (System.Exception ex) {
                // A parser failure whose text contains "Invalid XML" becomes a localized 500 error
                // saying the response was not xml. Any other failure is wrapped as a 500
                // MIRORELException.
                if (StringUtil2.wZ(ex).Contains("Invalid XML")) {
                    throw MessageLocalizer.CreateException("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil2.wZ(ex) });
                }
                throw new MIRORELException("500", StringUtil2.wZ(ex));
            }
        }

        public void WriteText(string text) {
            ThrowPendingError();
            ValidateXmlMarkup();
            try {
                Parser.Append(text);
            } catch (System.Exception ex) {
                if (StringUtil2.wZ(ex).Contains("Invalid XML")) {
                    throw MessageLocalizer.CreateException("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil2.wZ(ex) });
                }
                throw new MIRORELException("500", StringUtil2.wZ(ex));
            }
        }

        /// <summary>
        /// An open record or queued rows are closed and pushed. Failing that, if an outer value is
        /// wanted and not yet written, one row is forced out so the caller still gets an item.
        /// Output is reset before the stored error is thrown, so the next run starts from reset
        /// state either way.
        /// </summary>
        public virtual void FlushPending() {
            if (Output.HasParent() || Output.HasPendingRows()) {
                Output.ExitPath();
                FlushItems();
            } else if (EmitOuterValue && !this.OuterWritten) {
                this.OuterWritten = true;
                Output.ExitPathWithRow();
                FlushItems();
            }
            Output.Reset();
            ThrowPendingError();
        }

        public virtual VariableDictionary<string, string> GetFlatMap() {
            throw new MIRORELException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual VariableDictionary<string, string> GetFlatList() {
            throw new MIRORELException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual VariableDictionary<string, string> GetFlatIndex() {
            throw new MIRORELException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public void SetItemSink(IContextReceiver sink) {
            ItemSink = sink;
        }

        public virtual void SetPredicates(HeaderCollection predicates) {
            ApplyFilters(predicates, true);
        }

        protected internal void ApplyFilters(HeaderCollection filters, bool dropZeroIndex) {
            ResultMap = NormalizeTable(filters, LowerCaseValues, dropZeroIndex);
            // A null table turns filtering off, even though NormalizeTable still returns a new
            // table.
            HasCachedResults = filters != null && filters.c() > 0;
            if (HasCachedResults) {
                AttributeEnumerator keys = ResultMap.E();
                while (keys.nwb()) {
                    String key = (String)keys.nwm();
                    // Marks predicate filters. For "/a/b[@type=x]", the last slash is at 2 and
                    // "[@" sits 2 further on, so slash + predicate = 4 and PredicateMap gets
                    // "/a/b", the element whose attributes must be captured. A "[@" only in an
                    // earlier step does not count, because the search starts at the last slash.
                    if (key.Contains("[@")) {
                        int slash = key.LastIndexOf('/');
                        int predicate = StringHelper.S(key, slash).IndexOf("[@");
                        if (predicate > 0) {
                            HasPredicates = true;
                            if (PredicateMap == null) {
                                PredicateMap = new HeaderCollection();
                            }
                            PredicateMap.t(StringHelper.S(key, 0, slash + predicate), "");
                        }
                    }
                }
            }
        }

        public void SetEmitValues(bool value) {
            EmitValues = value;
        }

        public void SetOutputFlag(bool value) {
            Output.SetLowerCase(value);
        }

        public void AppendOutput(string value) {
            Output.SetFlattenMode(value);
        }

        public void SetCounter(int value) {
            Output.SetMaxDepth(value);
        }

        public void AdvanceCounter(int value) {
            Output.SetFlattenRowLimit(value);
        }

        public void SetLimit(int value) {
            Output.SetConcatMode(value);
        }

        public void AppendChar(char value) {
            Output.SetPathSeparator(value);
        }

        public void AppendRaw(string value) {
            Output.SetValueSeparator(value);
        }

        public void SetWriteAttributes(bool value) {
            WriteAttributes = value;
        }

        /// <summary>
        /// NamespacePrefix is what ValidateXmlMarkup combines with "xml" for the header check.
        /// </summary>
        public void SetRootName(string value) {
            base.NamespacePrefix = value;
        }

        public void SetOuterValue(bool value) {
            EmitOuterValue = value;
        }

        public void SetForceEmpty(bool value) {
            forceEmpty = value;
        }

        /// <summary>
        /// Replaces any earlier value path; NormalizePath keeps "[0]" steps.
        /// </summary>
        public void SetValuePath(string path) {
            ValuePaths = new PathList();
            ValuePaths.Add(XmlPathBase.NormalizePath(path));
        }

        public virtual void SetAggregate(bool value) {
            throw new MIRORELException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        public virtual void SetAggregateFilters(HeaderCollection filters) {
            throw new MIRORELException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        /// <summary>
        /// Text accumulates in ValueBuffer until the element ends or a child starts.
        /// </summary>
        public virtual void OnCharacters(string text) {
            if (base.Error != null) {
                return;
            }
            try {
                ValueBuffer.nwd(text);
            } catch (System.Exception ex) {
                base.Error = ex;
            }
        }

        public virtual void OnStartElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) {
            if (base.Error != null) {
                return;
            }
            // Text the parent gathered before this child is parked, so the child starts with its
            // own value.
            if (ValueBuffer.t() > 0) {
                PendingText = ValueBuffer.ToString();
                pendingDepth = NameStack.Size();
                ValueBuffer.t(0);
            }
            // forceEmpty makes an empty element report its buffer text instead of null.
            if (forceEmpty) {
                SkipValue = false;
            } else {
                SkipValue = isEmpty;
            }
            try {
                // A prefix is stripped only when the colon is past position 0, so "ns:item"
                // becomes "item".
                int colon = qualifiedName.IndexOf(':');
                if (colon > 0) {
                    LocalName = StringHelper.S(qualifiedName, colon + 1);
                }
                else {
                    LocalName = qualifiedName;
                }
                NameStack.Push(LocalName);
                String path = null;
                // Unless this element directly follows text parked from its parent, the parent
                // path is marked in EmittedPaths as a container. That parent path is CurrentPath
                // before this element is appended.
                if (PendingText == null || NameStack.Size() != pendingDepth + 1) {
                    CurrentName = CurrentPath.ToString();
                    if (!EmittedPaths.Contains(CurrentName)) {
                        EmittedPaths.t(CurrentName, "");
                    }
                    // If the parent is the open wildcard record, a second form of its path, built
                    // with LastRepeatName, is marked as well, so the container is recognized under
                    // either form.
                    if (HasWildcardPaths && XPathBuilder.i(Output.CurrentPath(), CurrentName) && XPathBuilder.S(CurrentName, false)) {
                        path = StringHelper.S(CurrentName, 0, CurrentName.Length - 1) + this.LastRepeatName;
                        EmittedPaths.t(path, "");
                    }
                } else if (isEmpty && EmittedPaths.ContainsKey(CurrentPath.ToString())) {
                    EmittedPaths.Remove(CurrentPath.ToString());
                }
                // In "/" mode the record is entered at the document element, when nothing is open
                // and no path has been built yet.
                if (this.HasRootSegment && !Output.HasParent() && CurrentPath.Length() == 0) {
                    Output.EnterPath("/");
                }
                CurrentPath.AppendName(LocalName);
                path = CurrentPath.ToString();
                // Attributes are captured only where some filter key has a predicate on this
                // element.
                if (HasPredicates && PredicateMap.ContainsKey(path)) {
                    PredicateStack2.PushPredicates(path, Parser);
                }
                // When this element matches a wildcard pattern that is not already the open
                // record, rows of the previous record are pushed and a new record opens at the
                // pattern. With includeRepeatPath, _repeatpath records the concrete path from
                // NameStack, e.g. "/items/book".
                if (HasWildcardPaths) {
                    String wildcardPath = FindWildcardPath(path);
                    if (!StringUtil2.Tk(wildcardPath) && !XPathBuilder.i(Output.CurrentPath(), wildcardPath)) {
                        FlushItems();
                        Output.EnterPath(wildcardPath);
                        if (includeRepeatPath) {
                            TextBuilder2 repeatPath = new TextBuilder2();
                            for (int i = 0; i < NameStack.Size(); i++) {
                                repeatPath.nwd("/").nwd(NameStack.NameAt(i));
                            }
                            Output.AddNamedValue(wildcardPath + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
                            Output.AddNamedValue(wildcardPath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", StringUtil2.JE(wildcardPath, "%", "*"));
                        }
                        // CurrentPath switches to the pattern, so a child builds "/items/%/title"
                        // and meets filter keys written with "*". LastRepeatName keeps the
                        // concrete name.
                        CurrentPath.SetPath(wildcardPath);
                        LastRepeatName = LocalName;
                    }
                }
                // An exact requested path starts a record. Pending rows are pushed first, so items
                // keep document order.
                if (RootPaths.Contains(path)) {
                    FlushItems();
                    if (includeRepeatPath && !XPathBuilder.i(Output.CurrentPath(), path)) {
                        Output.EnterPath(path);
                        Output.AddNamedValue(path + "[_repeatpath]", "_repeatpath", path);
                    } else {
                        Output.EnterPath(path);
                    }
                }
                if (WriteAttributes) {
                    EmitAttributes();
                }
                if (joinSink != null) {
                    joinSink.SinkJoin(PathText);
                }
            }
            catch (System.Exception ex) {
                base.Error = ex;
            }
        }

        public virtual void OnEndElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) {
            if (base.Error != null) {
                return;
            }
            if (joinSink != null)
                joinSink.SinkJoinNamed(PathText, ValueBuffer.ToString());
            if (qualifiedName.IndexOf(':') > 0) {
                LocalName = StringHelper.S(qualifiedName, qualifiedName.IndexOf(':') + 1);
            } else {
                LocalName = qualifiedName;
            }
            String path = CurrentPath.ToString();
            bool emitted = false;
            // This element closes the open record. Its own value is written unless it is a marked
            // container, then Output leaves the record, completing the row. emitted prevents a
            // second write below.
            if (Output.HasParent() && XPathBuilder.i(path, Output.CurrentPath())) {
                try {
                    if (!EmittedPaths.ContainsKey(path)) {
                        EmitPathValue(LocalName);
                        EmitPredicateValues(path);
                    }
                    Output.ExitPath();
                    emitted = true;
                } catch (System.Exception ex) {
                    base.Error = ex;
                }
            }
            // One separator left means the outermost element is ending. In "/" mode its value goes
            // into the whole-document record. Otherwise OuterWritten is set and rows are pushed,
            // which lets FlushItems add the outer-value item when none was produced. The same
            // cleanup as at the end of the method follows, then it returns.
            if (CurrentPath.SeparatorCount() == 1) {
                try {
                    if (HasRootSegment && Output.HasParent()) {
                        EmitPathValue(LocalName);
                        EmitPredicateValues(path);
                    } else {
                        OuterWritten = true;
                        FlushItems();
                    }
                    SkipValue = false;
                    ValueBuffer.t(0);
                    NameStack.Pop();
                    if (HasPredicates && PredicateMap.ContainsKey(path)) {
                        PredicateStack2.PopPredicates(path);
                    }
                    CurrentPath.RollbackSeparator();
                    return;
                } catch (System.Exception ex) {
                    base.Error = ex;
                }
            } else if (HasWildcardPaths && XPathBuilder.S(path, false)) {
                String wildcardPath = XPathBuilder.S(path, LocalName, false);
                if (EmittedPaths.ContainsKey(wildcardPath)) {
                    RestorePendingText();
                    NameStack.Pop();
                    if (HasPredicates && PredicateMap.ContainsKey(path)) {
                        PredicateStack2.PopPredicates(path);
                    }
                    CurrentPath.RollbackSeparator();
                    return;
                }
            } else if (EmittedPaths.ContainsKey(path)) {
                if (ValueBuffer.t() != 0) {
                    EmittedPaths.Remove(path);
                } else {
                    RestorePendingText();
                    NameStack.Pop();
                    if (HasPredicates && PredicateMap.ContainsKey(path)) {
                        PredicateStack2.PopPredicates(path);
                    }
                    CurrentPath.RollbackSeparator();
                    return;
                }
            }
            // The value is written here unless the record branch above already did. Cleanup then
            // undoes OnStartElement: the value state is reset, parked parent text is restored, and
            // NameStack, PredicateStack2 and CurrentPath each go back one level. Missing any of
            // these would leave later paths and indexes a level off.
            try {
                if (!emitted) {
                    EmitPathValue(LocalName);
                    EmitPredicateValues(path);
                }
            } catch (System.Exception ex) {
                base.Error = ex;
            }
            SkipValue = false;
            ValueBuffer.t(0);
            RestorePendingText();
            NameStack.Pop();
            if (HasPredicates && PredicateMap.ContainsKey(path)) {
                PredicateStack2.PopPredicates(path);
            }
            CurrentPath.RollbackSeparator();
        }

        /// <summary>
        /// Restores the parent's mixed-content text parked when this child started; a deeper
        /// element ending leaves it parked.
        /// </summary>
        private void RestorePendingText() {
            if (PendingText != null && NameStack.Size() == pendingDepth + 1) {
                ValueBuffer.nwd(PendingText);
                PendingText = null;
            }
        }

        public void OnAttribute(string name, string value) {
            if (base.Error != null) {
                return;
            }
            ValueBuffer.nwd(value);
        }

        /// <summary>
        /// Remaining parser events are accepted and ignored.
        /// </summary>
        public void OnComment(string text) {
        }

        public void OnEntityReference(int type, string name) {
        }

        public void OnProcessingInstruction(string target, string[] data) {
        }

        public void OnDocumentType(string text) {
        }

        public void OnEvdefen(string text) {
        }

        public void OnWhitespace(string text) {
        }

        public void OnEntity(string name, string value) {
        }

        public void OnEndDocument(string text) {
        }

        /// <summary>
        /// Each attribute step is appended only to read its path and is rolled back at once, so
        /// CurrentPath stays at the element while the values are written.
        /// </summary>
        protected internal virtual void EmitAttributes() {
            for (int i = 0; i < Parser.GetHeaderCount(); i++) {
                CurrentPath.AppendAttribute(Parser.GetHeaderName(i));
                String path = CurrentPath.ToString();
                CurrentPath.RollbackSeparator();
                EmitPredicateAttributes(path, i);
                EmitValue(path, Parser.GetHeaderName(i), Parser.GetHeaderData(i));
            }
        }

        protected internal virtual void EmitPredicateAttributes(string path, int index) {
            if (HasPredicates && PredicateMap.ContainsKey(path)) {
                for (int i = 0; i < Parser.GetHeaderCount(); i++) {
                    if (index != i) {
                        String predicate = "[@" + Parser.GetHeaderName(i) + "=" + Parser.GetHeaderData(i) + "]";
                        String key = path + predicate;
                        if (ResultMap.ContainsKey(key)) {
                            EmitFilteredValue(key, Parser.GetHeaderName(index), Parser.GetHeaderData(index), true);
                        }
                    }
                }
            }
        }

        protected internal virtual void EmitPathValue(string name) {
            EmitPathValueCore(name, false);
        }

        protected internal virtual void EmitPathValueCore(string name, bool skipDefault) {
            String path = CurrentPath.ToString();
            // Before the page provider has been called, the first element on a ValuePaths path
            // supplies PageValue.
            if (!PageLoaded && ValuePaths.q() > 0 && XPathBuilder.q(ValuePaths, path)) {
                PageValue = ValueBuffer.ToString();
            }
            // A filtered path wins and returns, writing null when SkipValue is set.
            if (HasCachedResults && ResultMap.ContainsKey(path)) {
                Output.AddNamedValue(path, (String)ResultMap.k(path), SkipValue ? null : ValueBuffer.ToString());
                return;
            }
            // Default output needs EmitValues, no skipDefault and an open record; values outside
            // records are not written.
            if (EmitValues && !skipDefault && Output.HasParent()) {
                if (HasWildcardPaths && WildcardPaths.Contains(path) && XPathBuilder.S(path, false)) {
                    path = XPathBuilder.S(path, name, false);
                }
                Output.AddValue(path, ValueBuffer.ToString());
            }
        }

        protected internal virtual void EmitValue(string path, string name, string value) {
            EmitFilteredValue(path, name, value, false);
        }

        protected internal virtual void EmitFilteredValue(string path, string name, string value, bool skipDefault) {
            String columnName = null;
            if (HasCachedResults && ResultMap.ContainsKey(path)) {
                Output.AddNamedValue(path, (String)ResultMap.k(path), value);
                return;
            }
            if (EmitValues && !skipDefault && Output.HasParent()) {
                // A wildcard pattern path is passed through JE with the token and "". When the
                // path is an attribute directly on the open record (the record path followed by
                // "@"), the attribute name is passed as the column name; otherwise null is passed.
                if (HasWildcardPaths && path.Contains(WildcardToken)) {
                    if (path.StartsWith($"{Output.CurrentPath()}@"))
                        columnName = name;
                    path = StringUtil2.JE(path, WildcardToken, "");
                }
                Output.AddNamedValue(path, columnName, value);
            }
        }

        protected internal virtual void FlushItems() {
            bool pushed = false;
            // Each queued row becomes one item. The page provider is fed before the first one, and
            // each item goes to ItemSink when set, or else is pushed on OutputContext.
            while (Output.HasPendingRows()) {
                EnsurePageProvider();
                MIRORELItem item = OutputContext.GetOutputItem();
                item.UseVectorItem(true);
                item.SetValues(Output.DequeueRow());
                item.SetKeyIndex(Output.GetColumnIndex());
                pushed = true;
                if (ItemSink == null) {
                    OutputContext.PushItem();
                } else {
                    ItemSink.SinkContext(OutputContext);
                }
            }
            // No row came out, but the outermost element has ended and an outer value is wanted. A
            // single "/@isoutervalue" row is forced so the caller still receives one item.
            if (!pushed && OuterWritten && EmitOuterValue) {
                MIRORELItem item = OutputContext.GetOutputItem();
                Output.AddNamedValue("/@isoutervalue", "@isoutervalue", "true");
                this.Output.ExitPathWithRow();
                item.UseVectorItem(true);
                item.SetKeyIndex(Output.GetColumnIndex());
                item.SetValues(Output.DequeueRow());
                if (ItemSink == null) {
                    OutputContext.PushItem();
                    return;
                }
                this.ItemSink.SinkContext(this.OutputContext);
            }
        }

        /// <summary>
        /// Runs until PageLoaded is set, and only once PageValue has been captured.
        /// </summary>
        protected internal void EnsurePageProvider() {
            if (!PageLoaded && !StringUtil2.Tk(PageValue)) {
                ((ITextSink)OutputContext.GetObject("PAGEPROVIDER")).SinkText(StringUtil2.ui(PageUrlFormat, PageValue));
                PageLoaded = true;
            }
        }

        /// <summary>
        /// Patterns are tried in WildcardPaths order, and the first accepted one wins. A pattern
        /// ending in the token also needs the same depth: given an Eu match, "/items/%" is accepted
        /// for "/items/book" but not for "/items/book/title". Only hits are cached, so a miss is
        /// searched again each time.
        /// </summary>
        private String FindWildcardPath(String path) {
            if (WildcardCache.ContainsKey(path))
                return (String)WildcardCache.k(path);
            for (int i = 0; i < WildcardPaths.q(); i++) {
                if (StringUtil2.Eu((String)WildcardPaths.Y(i), path)) {
                    if (!((String)WildcardPaths.Y(i)).EndsWith(WildcardToken) || SameDepth(path, (String)WildcardPaths.Y(i))) {
                        WildcardCache.t(path, WildcardPaths.Y(i));
                        return (String)WildcardPaths.Y(i);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Compares slash counts; starting both at -1 does not change the result. "/a/b" and "/x/y"
        /// are equal, while "/a/b/c" is not.
        /// </summary>
        private bool SameDepth(String first, String second) {
            int firstDepth = -1;
            int secondDepth = -1;
            for (int i = 0; i < first.Length; i++) {
                if (first[i] == '/') {
                    firstDepth++;
                }
            }
            for (int i = 0; i < second.Length; i++) {
                if (second[i] == '/') {
                    secondDepth++;
                }
            }
            return firstDepth == secondDepth;
        }

        private void EmitPredicateValues(String path) {
            if (!HasCachedResults || !HasPredicates || !PredicateMap.ContainsKey(path)) {
                return;
            }
            String[] paths = PredicateStack2.GetPredicatePaths(path);
            if (paths == null) {
                return;
            }
            for (int i = 0; i < paths.Length; i++) {
                String key = paths[i];
                if (ResultMap.ContainsKey(key)) {
                    Output.AddNamedValue(key, (String)ResultMap.k(key), SkipValue ? null : ValueBuffer.ToString());
                }
            }
        }

        public void WriteCharBuffer(char[] buffer) {
            WriteChars(buffer, 0, buffer.Length);
        }

        public void WriteCharRange(char[] buffer, int offset, int count) {
            WriteChars(buffer, offset, count);
        }

        public void FlushText() {
            FinishParsing();
        }

        public void CloseText() {
            FlushPending();
        }

        static public int DefaultAttributeMode = OutputFlattener.ArrayAsList;

        static public int DefaultValueMode = OutputFlattener.ArrayAsJoined;
    }
}
