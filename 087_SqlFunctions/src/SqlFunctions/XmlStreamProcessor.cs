/*
 * Feeds raw XML text to an XmlNavigator, whose callbacks into StartElement, AppendText,
 * AppendValue and EndElement maintain the current path, a stack of sibling occurrence counts and a
 * text buffer. When an element's normalized path is a leaf path or matches a wildcard path,
 * finished rows are emitted and a new row is opened on xmlWriter. Closing elements write their
 * text to mapped columns from pathMap or, with storeValues, as plain values. EmitResults passes
 * each completed row to resultHandler or resultBuilder.BW. Exceptions from callbacks wait in
 * PendingException until the next Write or Flush2, and Initialize must run before Write because it
 * creates the parser.
 */
namespace SqlFunctions {
    using System;

    internal class XmlStreamProcessor : XmlStreamCore, ITextWriter, XmlParserBase {
        protected internal SynchronizedHashtable pathMap;
        protected internal bool storeValues, hasAttributeMappings;
        protected internal ParentList leafPaths;
        protected internal SynchronizedHashtable writtenPaths, repeatPaths;
        protected internal bool hasRootTag, emitRepeats;
        protected internal bool hasWildcardPaths;
        private bool preserveWhitespace, includeRepeatPath;
        protected internal string pageRoot, anchorPath;
        protected internal bool hasValue, skipText;
        protected internal bool hasRepeatPaths, providerBound, outerValueWritten;
        protected internal string pageValue;
        protected internal OutputNodeBuilder xmlWriter;
        protected internal TextBuilder textBuffer;
        protected internal string currentPathKey, lastTagName, pendingText;
        private int pendingDepth;
        protected internal ParentList wildcardPaths;
        protected internal SynchronizedHashtable matchCache;
        protected internal XmlStreamCore.ElementStack repeatStack;
        protected internal XPathBuilder currentPath;
        protected internal XmlStreamCore.RepeatPathIndex repeatPathIndex;
        protected internal ConnectionProperties resultBuilder;
        protected internal XmlNavigator xmlParser;
        protected internal IPacketSink resultHandler;
        protected internal string localName;

        /// <summary>
        /// Each configured path is normalized with "[0]" removed. Paths holding the wildcard
        /// character (any '*' becomes one) go to wildcardPaths, the others to leafPaths, and a bare
        /// "/" sets hasRootTag. When i.CM() returns 0, "/" is added as a leaf path and hasRootTag
        /// is left unchanged.
        /// </summary>
        public virtual void Initialize(ItemList<string> i) {
            this.xmlParser = new XmlNavigator(this);
            this.xmlParser.O(false);
            this.xmlParser.Q(false);
            this.xmlParser.tk("CacheContent=False");
            this.xmlParser.tk("Charset=" + this.Charset);
            this.xmlParser.tk("StringProcessingOptions=1");
            this.xmlParser.tk("DisableEvalEntityEvent=True");
            this.xmlParser.tk("PreserveWhitespace=" + this.preserveWhitespace);
            if(i.CM() == 0) {
                this.leafPaths.Add("/");
            } else {
                using(ItemEnumerator2<string> j = i.i()) {
                    while(j.MoveNext()) {
                        string v = NormalizePath(j.Current, true);
                        if(v.IndexOf(XmlStreamCore.WildcardChar) > 0) {
                            this.wildcardPaths.Add(v);
                        } else {
                            this.leafPaths.Add(v);
                            if(v.Length == 1) {
                                this.hasRootTag = true;
                            }
                        }
                    }
                }
            }
            this.xmlWriter.Reset();
            this.currentPath.Reset();
            this.hasAttributeMappings = (this.pathMap != null) && (this.pathMap.GetCount() > 0);
            this.hasWildcardPaths = (this.wildcardPaths != null) && (this.wildcardPaths.X() > 0);
        }

        public void Finish3() {
            this.xmlParser.L();
        }

        public void Write(char[] i, int j, int k) {
            // An exception left by callbacks from the previous chunk is thrown before more text is
            // parsed.
            ThrowIfError();
            ValidateXml();
            try {
                this.xmlParser.b(i, j, k);
            } catch(System.Exception i0) {
                if(StringUtil2.QA(i0).Contains("Invalid XML")) {
                    throw ErrorMessageProvider.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[]{StringUtil2.QA(i0)});
                }
                throw new ProviderException("500", StringUtil2.QA(i0));
            }
        }

        public virtual void Flush2() {
            // With a row open or rows queued, the row path is popped and everything is emitted.
            // Otherwise, when hasValue is set and no outer value has been written, the writer is
            // force-popped once so EmitResults can produce the outer-value row. The writer is then
            // reset, and any exception deferred from the last callbacks is thrown.
            if(xmlWriter.HasParentPath() || xmlWriter.HasPendingRows()) {
                xmlWriter.PopPath();
                this.EmitResults();
            } else if(this.hasValue && !this.outerValueWritten) {
                this.outerValueWritten = true;
                xmlWriter.ForcePopPath();
                this.EmitResults();
            }
            xmlWriter.Reset();
            ThrowIfError();
        }

        public virtual TypedHashtable<string, string> GetPairs() => throw new ProviderException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");

        public virtual TypedHashtable<string, string> GetAttributePairs() => throw new ProviderException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");

        public virtual TypedHashtable<string, string> GetEntries() => throw new ProviderException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");

        public virtual void SetPaths(SynchronizedHashtable i) {
            this.BuildPathMap(i, true);
        }

        protected internal void BuildPathMap(SynchronizedHashtable i, bool j) {
            this.pathMap = this.CopyMap(i, this.lowerCaseValues, j);
            this.hasAttributeMappings = (i != null) && (i.GetCount() > 0);
            if(this.hasAttributeMappings) {
                ItemEnumerator k = this.pathMap.GetKeyReader();
                while(k.lA()) {
                    string l = (string)k.lV();
                    if(l.Contains("[@")) {
                        int m = l.LastIndexOf('/');
                        int n = l.Substring(m).IndexOf("[@");
                        if(n > 0) {
                            this.hasRepeatPaths = true;
                            if(this.repeatPaths == null) {
                                this.repeatPaths = new SynchronizedHashtable();
                            }
                            this.repeatPaths.Put(l.Substring(0, m + n), "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// XmlStreamAggregate overrides both of these; on this class they throw.
        /// </summary>
        public virtual void SetAggregate(bool i) => throw new ProviderException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");

        public virtual void SetAggregatePaths(SynchronizedHashtable i) => throw new ProviderException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");

        public virtual void AppendText(string i) {
            if(this.PendingException != null) {
                return;
            }
            try {
                this.textBuffer.oS(i);
            } catch(System.Exception j) {
                this.PendingException = j;
            }
        }

        public virtual void StartElement(string i, string j, string k, bool l) {
            if(this.PendingException != null) {
                return;
            }
            // Text gathered for the parent before this child is parked in pendingText, along with
            // the depth before the push, so RestorePendingText can put it back when this child
            // closes.
            if(this.textBuffer.P() > 0) {
                this.pendingText = this.textBuffer.ToString();
                this.pendingDepth = this.repeatStack.Depth();
                this.textBuffer.n(0);
                this.skipText = false;
            }
            // skipText takes the callback's flag l; WriteValue and WriteRepeatPathValues then
            // write a null column value.
            this.skipText = l;
            try {
                // A prefix before a ':' past position 0 is dropped. repeatStack then gives the
                // element its occurrence number among its same-named siblings.
                int m = j.IndexOf(':');
                if(m > 0) {
                    this.localName = j.Substring(m + 1);
                } else {
                    this.localName = j;
                }
                this.repeatStack.Push(this.localName);
                string n = null;
                // Normally the parent's path goes into writtenPaths. For a direct child of the
                // level whose text is parked, the parent path is instead removed when l is set.
                // With a wildcard row, the concrete form is recorded as well, e.g. "/rows/%" with
                // lastTagName "row" gives "/rows/row".
                if(this.pendingText == null || this.repeatStack.Depth() != this.pendingDepth + 1) {
                    this.currentPathKey = this.currentPath.ToString();
                    if(!this.writtenPaths.Contains(this.currentPathKey)) {
                        this.writtenPaths.Put(this.currentPathKey, "");
                    }
                    if(this.hasWildcardPaths && XPathBuilder.IsSamePath(this.xmlWriter.CurrentName(), this.currentPathKey) && XPathBuilder.IsWildcardPath(this.currentPathKey, false)) {
                        n = this.currentPathKey.Substring(0, this.currentPathKey.Length - 1) + this.lastTagName;
                        this.writtenPaths.Put(n, "");
                    }
                } else if(l && this.writtenPaths.ContainsKey(this.currentPath.ToString())) {
                    this.writtenPaths.Remove(this.currentPath.ToString());
                }
                // With a "/" leaf path and no open row, an element starting while currentPath is
                // empty opens the root row "/".
                if(this.hasRootTag && !this.xmlWriter.HasParentPath() && (this.currentPath.GetLength() == 0)) {
                    this.xmlWriter.EnterPath("/");
                }
                this.currentPath.AppendElement(this.localName);
                n = this.currentPath.ToString();
                // For repeat paths, the parser's bracket suffixes are stored; EndElement uses them
                // in WriteRepeatPathValues and then removes them.
                if(this.hasRepeatPaths && this.repeatPaths.ContainsKey(n)) {
                    this.repeatPathIndex.AddRepeatPaths(n, this.xmlParser);
                }
                if(this.hasWildcardPaths) {
                    // A wildcard match that differs from the open row emits pending rows and opens
                    // a row for the wildcard path. currentPath is then set to that path, so nested
                    // paths build on the wildcard form, and lastTagName keeps the concrete name
                    // for the writtenPaths entry above. With includeRepeatPath, the concrete chain
                    // of names from repeatStack is added as _repeatpath.
                    string z = this.FindWildcardPath(n);
                    if(!StringUtil2.ge(z) && !XPathBuilder.IsSamePath(this.xmlWriter.CurrentName(), z)) {
                        this.EmitResults();
                        this.xmlWriter.EnterPath(z);
                        if(this.includeRepeatPath) {
                            TextBuilder aa = new TextBuilder();
                            for(int ab = 0; ab < this.repeatStack.Depth(); ab++) {
                                aa.oS("/").oS(this.repeatStack.NameAt(ab));
                            }
                            this.xmlWriter.AddColumnValue(z + "[_repeatpath]", "_repeatpath", aa.ToString());
                            this.xmlWriter.AddColumnValue(z + "[_wildcardrepeatpath]", "_wildcardrepeatpath", StringUtil2.oT(z, "%", "*"));
                        }
                        this.currentPath.SetPath(z);
                        this.lastTagName = localName;
                    }
                }
                // Pending rows are emitted, and then a row is opened for the leaf path in both
                // branches.
                if(this.leafPaths.Contains(n)) {
                    this.EmitResults();
                    if(this.includeRepeatPath && !XPathBuilder.IsSamePath(this.xmlWriter.CurrentName(), n)) {
                        this.xmlWriter.EnterPath(n);
                        this.xmlWriter.AddColumnValue(n + "[_repeatpath]", "_repeatpath", n);
                    } else {
                        this.xmlWriter.EnterPath(n);
                    }
                }
                if(this.emitRepeats) {
                    this.WriteRepeatAttributes();
                }

            } catch(System.Exception ac) {
                this.PendingException = ac;
            }
        }

        public virtual void EndElement(string i, string j, string k, bool l) {
            if(this.PendingException != null) {
                return;
            }
            if(j.IndexOf(':') > 0) {
                this.localName = j.Substring(j.IndexOf(':') + 1);
            } else {
                this.localName = j;
            }
            // m is this element's full path and is used for every lookup below, before currentPath
            // is truncated.
            string m = this.currentPath.ToString();
            bool n = false;
            // When the element owns the open row, its text is written unless its path is in
            // writtenPaths, and then the row path is popped. n records this so the shared tail
            // does not write the element again.
            if(this.xmlWriter.HasParentPath() && XPathBuilder.IsSamePath(m, this.xmlWriter.CurrentName())) {
                try {
                    if(!this.writtenPaths.ContainsKey(m)) {
                        this.WriteNode(this.localName);
                        this.WriteRepeatPathValues(m);
                    }
                    this.xmlWriter.PopPath();
                    n = true;
                } catch(System.Exception o) {
                    this.PendingException = o;
                }
            }
            // When currentPath reports one mark, the event ends here. With a root row the text is
            // written; otherwise the outer value is flagged and rows are emitted. State is reset
            // and the path truncated before returning.
            if(this.currentPath.GetMarkCount() == 1) {
                try {
                    if(this.hasRootTag && this.xmlWriter.HasParentPath()) {
                        this.WriteNode(this.localName);
                        this.WriteRepeatPathValues(m);
                    } else {
                        this.outerValueWritten = true;
                        this.EmitResults();
                    }
                    this.skipText = false;
                    this.textBuffer.n(0);
                    this.repeatStack.Pop();
                    if(this.hasRepeatPaths && this.repeatPaths.ContainsKey(m)) {
                        this.repeatPathIndex.RemoveRepeatPaths(m);
                    }
                    this.currentPath.TruncateToMark();
                    return;
                } catch(System.Exception p) {
                    this.PendingException = p;
                }
            } else if(this.hasWildcardPaths && XPathBuilder.IsWildcardPath(m, false)) {
                string q = XPathBuilder.ReplaceLastSegment(m, this.localName, false);
                if(this.writtenPaths.ContainsKey(q)) {
                    this.RestorePendingText();
                    this.repeatStack.Pop();
                    if(this.hasRepeatPaths && this.repeatPaths.ContainsKey(m)) {
                        this.repeatPathIndex.RemoveRepeatPaths(m);
                    }
                    this.currentPath.TruncateToMark();
                    return;
                }
            } else if(this.writtenPaths.ContainsKey(m)) {
                if(this.textBuffer.P() != 0) {
                    this.writtenPaths.Remove(m);
                } else {
                    this.RestorePendingText();
                    this.repeatStack.Pop();
                    if(this.hasRepeatPaths && this.repeatPaths.ContainsKey(m)) {
                        this.repeatPathIndex.RemoveRepeatPaths(m);
                    }
                    this.currentPath.TruncateToMark();
                    return;
                }
            }
            try {
                if(!n) {
                    this.WriteNode(this.localName);
                    this.WriteRepeatPathValues(m);
                }
            } catch(System.Exception r) {
                this.PendingException = r;
            }
            // Parked parent text is restored before the pop, because RestorePendingText compares
            // depths while this child is still on repeatStack.
            this.skipText = false;
            this.textBuffer.n(0);
            this.RestorePendingText();
            this.repeatStack.Pop();
            if(this.hasRepeatPaths && this.repeatPaths.ContainsKey(m)) {
                this.repeatPathIndex.RemoveRepeatPaths(m);
            }
            this.currentPath.TruncateToMark();
        }

        /// <summary>
        /// The parent's text that was buffered before this child is put back when the child
        /// closes, so the parent's value continues after it; a deeper element closing leaves it
        /// parked.
        /// </summary>
        private void RestorePendingText() {
            // pendingDepth is the depth before the child was pushed, so a closing element is that
            // direct child exactly when the depth is one more.
            if(this.pendingText != null && this.repeatStack.Depth() == this.pendingDepth + 1) {
                this.textBuffer.oS(this.pendingText);
                this.pendingText = null;
            }
        }

        public void AppendValue(string i, string j) {
            if(this.PendingException != null) {
                return;
            }
            // The first argument is not used; only the value j reaches textBuffer.
            this.textBuffer.oS(j);
        }

        /// <summary>
        /// These callbacks have empty bodies, so comments, whitespace, declarations and similar
        /// events add nothing to the output.
        /// </summary>
        public void OnComment(string i) {
        }

        public void OnWhitespace(int i, string j) {
        }

        public void OnAttributeList(string i, string[] j) {
        }

        public void OnEvdefen(string i) {
        }

        public void OnEntityReference(string i) {
        }

        public void OnSpecialTag(string i) {
        }

        public void OnNotation(string i, string j) {
        }

        public void OnDeclaration(string i) {
        }

        /// <summary>
        /// For each parser entry, a path is built with AppendAttribute using k(i) and truncated at
        /// once. It is then passed to ExpandWildcardRepeats and to WriteAttributeValue along with
        /// k(i) and L(i).
        /// </summary>
        protected internal virtual void WriteRepeatAttributes() {
            for(int i = 0; i < this.xmlParser.b(); i++) {
                this.currentPath.AppendAttribute(this.xmlParser.k(i));
                string j = this.currentPath.ToString();
                this.currentPath.TruncateToMark();
                this.ExpandWildcardRepeats(j, i);
                this.WriteAttributeValue(j, this.xmlParser.k(i), this.xmlParser.L(i));
            }

        }

        protected internal virtual void ExpandWildcardRepeats(string i, int j) {
            // When the path P is a repeat path, every other entry forms P + "[@" + k + "=" + L +
            // "]". A mapped key receives entry j's value with true as the last argument, so only
            // the mapped column can be written.
            if(this.hasRepeatPaths && this.repeatPaths.ContainsKey(i)) {
                for(int k = 0; k < this.xmlParser.b(); k++) {
                    if(j != k) {
                        string l = "[@" + this.xmlParser.k(k) + "=" + this.xmlParser.L(k) + "]";
                        string m = i + l;
                        if(this.pathMap.ContainsKey(m)) {
                            this.WritePathValue(m, this.xmlParser.k(j), this.xmlParser.L(j), true);
                        }
                    }
                }
            }
        }

        protected internal virtual void WriteNode(string i) {
            this.WriteValue(i, false);
        }

        /// <summary>
        /// While the provider is unbound, the text at anchorPath is kept as pageValue for
        /// BindPageProvider. Mapped paths get a column named from pathMap, null when skipText is
        /// set. Unmapped text is stored only with storeValues, j false and an open row, with a
        /// wildcard last step replaced by the element name i.
        /// </summary>
        protected internal virtual void WriteValue(string i, bool j) {
            string k = this.currentPath.ToString();
            if(!this.providerBound && !StringUtil2.ge(this.anchorPath) && XPathBuilder.IsSamePath(this.anchorPath, k)) {
                this.pageValue = this.textBuffer.ToString();
            }
            if(this.hasAttributeMappings && this.pathMap.ContainsKey(k)) {
                this.xmlWriter.AddColumnValue(k, (string) this.pathMap.GetValue(k), this.skipText ? null : this.textBuffer.ToString());
            } else if(this.storeValues && !j && this.xmlWriter.HasParentPath()) {
                if(this.hasWildcardPaths && this.wildcardPaths.Contains(k) && XPathBuilder.IsWildcardPath(k, false)) {
                    k = XPathBuilder.ReplaceLastSegment(k, i, false);
                }
                this.xmlWriter.AddValue(k, this.textBuffer.ToString());
            }
        }

        protected internal virtual void WriteAttributeValue(string i, string j, string k) {
            this.WritePathValue(i, j, k, false);
        }

        /// <summary>
        /// Mapped paths get a column named from pathMap. Otherwise, with storeValues, l false and
        /// an open row, the value goes under i with column name m. m is null, or is the name j when
        /// a wildcard path starts with the row path plus "@".
        /// </summary>
        protected internal virtual void WritePathValue(string i, string j, string k, bool l) {
            string m = null;
            if(this.hasAttributeMappings && this.pathMap.ContainsKey(i)) {
                this.xmlWriter.AddColumnValue(i, (string) this.pathMap.GetValue(i), k);
            } else if(this.storeValues && !l && this.xmlWriter.HasParentPath()) {
                if(this.hasWildcardPaths && i.Contains(XmlStreamCore.WildcardChar)) {
                    if(i.StartsWith(this.xmlWriter.CurrentName() + "@")) {
                        m = j;
                    }
                    i = StringUtil2.oT(i, XmlStreamCore.WildcardChar, "");
                }
                this.xmlWriter.AddColumnValue(i, m, k);
            }
        }

        protected internal virtual void EmitResults() {
            bool i = false;
            while(this.xmlWriter.HasPendingRows()) {
                this.BindPageProvider();
                DataRow2 j = this.resultBuilder.Bg();
                j.SetDirty(true);
                j.SetValues(this.xmlWriter.DequeueRow());
                j.SetAttributes(this.xmlWriter.GetColumnMap());
                i = true;
                if(this.resultHandler == null) {
                    this.resultBuilder.BW();
                } else {
                    this.resultHandler.Send(this.resultBuilder);
                }
            }
            if(!i && this.outerValueWritten && this.hasValue) {
                DataRow2 k = this.resultBuilder.Bg();
                this.xmlWriter.AddColumnValue("/@isoutervalue", "@isoutervalue", "true");
                this.xmlWriter.ForcePopPath();
                k.SetDirty(true);
                k.SetAttributes(this.xmlWriter.GetColumnMap());
                k.SetValues(this.xmlWriter.DequeueRow());
                if(this.resultHandler == null) {
                    this.resultBuilder.BW();
                } else {
                    this.resultHandler.Send(this.resultBuilder);
                }
            }

        }

        /// <summary>
        /// Binds at most once. The PAGEPROVIDER component receives StringUtil2.Qc of pageRoot and
        /// pageValue, and providerBound then also stops WriteValue from capturing pageValue.
        /// </summary>
        protected internal void BindPageProvider() {
            if(!this.providerBound && !StringUtil2.ge(this.pageValue)) {
                ((IIdentifierSink)this.resultBuilder.UR("PAGEPROVIDER")).Accept(StringUtil2.Qc(this.pageRoot, this.pageValue));
                this.providerBound = true;
            }
        }

        /// <summary>
        /// Only matches are cached, so a path without a match is scanned again each time. The first
        /// wildcard path in list order that StringUtil2.Qu accepts wins; one ending in the wildcard
        /// character also needs the same depth.
        /// </summary>
        private string FindWildcardPath(string i) {
            if(this.matchCache.ContainsKey(i)) {
                return (string) this.matchCache.GetValue(i);
            }
            for(int j = 0; j < this.wildcardPaths.X(); j++) {
                if(StringUtil2.Qu((string) this.wildcardPaths.k(j), i)) {
                    if(!((string) this.wildcardPaths.k(j)).EndsWith(XmlStreamCore.WildcardChar) || this.SameDepth(i, (string) this.wildcardPaths.k(j))) {
                        this.matchCache.Put(i, this.wildcardPaths.k(j));
                        return (string) this.wildcardPaths.k(j);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the number of '/' characters: "/a/b" and "/a/%" both have two and match, while
        /// "/a/b/c" has three and does not.
        /// </summary>
        private bool SameDepth(string i, string j) {
            int k = -1;
            int l = -1;
            int m = i.Length;
            for(int n = 0; n < m; n++) {
                if(i[n] == '/') {
                    k++;
                }
            }
            int p = j.Length;
            for(int q = 0; q < p; q++) {
                if(j[q] == '/') {
                    l++;
                }
            }
            return k == l;
        }

        private void WriteRepeatPathValues(string i) {
            if(!this.hasAttributeMappings || !this.hasRepeatPaths || !this.repeatPaths.ContainsKey(i)) {
                return;
            }
            string[] j = this.repeatPathIndex.GetRepeatPaths(i);
            if(j == null) {
                return;
            }
            foreach(string k in j) {
                if(this.pathMap.ContainsKey(k)) {
                    this.xmlWriter.AddColumnValue(k, (string) this.pathMap.GetValue(k), this.skipText ? null : this.textBuffer.ToString());
                }
            }
        }

        public void WriteBuffer(char[] i) {
            this.Write(i, 0, i.Length);
        }

        public void WriteCharRange(char[] i, int j, int k) {
            this.Write(i, j, k);
        }

        public void Flush() {
            this.Finish3();
        }

        public void Finish() {
            this.Flush2();
        }

        public static int DefaultWriterFlags = OutputNodeBuilder.MergeReplace;

        public static int FallbackWriterFlags = OutputNodeBuilder.MergeConcat;
    }
}
