/*
 * Collects the values of elements whose normalized paths are registered as aggregate paths, and
 * writes each path's collected strings as one column on the current output row instead of one
 * value per occurrence. StartElement pushes matching paths onto nodeStack and feeds it element
 * names and attributes. EndElement moves finished entries into aggregatedValues, keyed by path,
 * and WriteAggregates turns each list into a column through xmlWriter.AddColumnValue and then
 * clears the table. In aggregate mode, TrackAggregate, FlushScopeOnSibling and WriteNode also
 * follow repeated mapped children through currentScope and aggregateParents. Exceptions raised
 * inside these callbacks are stored in PendingException, and each callback returns at once while
 * one is stored.
 */
namespace SqlFunctions {
    using System;

    internal class XmlStreamAggregate : IndexedXmlStream {
        /// <summary>
        /// isAggregate is private and set only by SetAggregate; it switches on TrackAggregate and
        /// FlushScopeOnSibling. hasAggregatePaths is true when SetAggregatePaths produced a
        /// non-empty table.
        /// </summary>
        private bool isAggregate, cacheUntilAggregated, hasAggregatePaths;
        private SynchronizedHashtable aggregatePaths;
        /// <summary>
        /// These flags are raised by SetAggregatePaths and never lowered in this class; they gate
        /// the extra alias and index lookups in StartElement.
        /// </summary>
        protected internal bool hasIndexedPaths;
        protected internal bool hasZeroIndexPaths, hasPredicateKeys;
        /// <summary>
        /// nodeStack holds the aggregate paths that are currently open; each entry keeps receiving
        /// names, attributes and text until EndElement finds it complete and pops it into
        /// aggregatedValues.
        /// </summary>
        private NodeStack nodeStack;
        /// <summary>
        /// aggregatedValues maps a path to the strings collected for it, one per completed
        /// occurrence, in document order. WriteAggregates empties it, and FlushScopeOnSibling
        /// removes a single key.
        /// </summary>
        private TypedHashtable<string, TypedList<string>> aggregatedValues;
        /// <summary>
        /// pendingPaths starts as every pathMap key (see SetPaths) and shrinks as
        /// UpdatePendingPaths meets those paths. TrackAggregate sets it to null without clearing
        /// trackPending, which stops the shrinking but keeps aggregate tracking active.
        /// </summary>
        private SynchronizedHashtable pendingPaths;
        private bool trackPending;
        /// <summary>
        /// aggregateParents maps a mapped path that has repeated under the same parent to the row
        /// path open at that moment. WriteNode and FlushScopeOnSibling treat its keys as
        /// aggregated.
        /// </summary>
        private TypedHashtable<string, string> aggregateParents;
        /// <summary>
        /// The ElementScope of the latest qualifying mapped element opened by TrackAggregate, or
        /// null once it is finished or flushed.
        /// </summary>
        private ElementScope currentScope;
        /// <summary>
        /// Parallel lists holding the attributes of an earlier start tag; they are replayed onto
        /// nodeStack entries that TrackAggregate pushes later.
        /// </summary>
        private TypedList<string> attributeNames, attributeValues;

        public override void Initialize(ItemList<string> i) {
            base.Initialize(i);
            // Without aggregate mode the pending-path set is dropped. If SetPaths ran before
            // Initialize, its tracking therefore survives only when SetAggregate(true) was called
            // beforehand.
            if(!this.isAggregate) {
                this.trackPending = false;
                if(this.pendingPaths != null) {
                    this.pendingPaths.Clear();
                }
                this.pendingPaths = null;
            }
        }

        public override void Flush2() {
            // Collected aggregates are added before the base Flush2 runs; in XmlStreamProcessor,
            // Flush2 pops the open row path and emits the pending rows.
            if(this.hasAggregatePaths) {
                this.WriteAggregates();
            }
            base.Flush2();
        }

        public override void SetAggregate(bool i) {
            this.isAggregate = i;
        }

        public override void SetPaths(SynchronizedHashtable i) {
            base.SetPaths(i);
            // With attribute mappings, every normalized pathMap key starts out pending and
            // trackPending turns on. UpdatePendingPaths then removes keys as their elements are
            // written.
            if(this.hasAttributeMappings) {
                this.pendingPaths = new SynchronizedHashtable(this.pathMap.GetCount());
                ItemEnumerator j = this.pathMap.GetKeyReader();
                while(j.lA()) {
                    this.pendingPaths.Put((string) j.lV(), "");
                }
                this.trackPending = true;
            } else {
                this.trackPending = false;
            }
        }

        public override void SetAggregatePaths(SynchronizedHashtable i) {
            // Keys are normalized without removing "[0]", because the markers are needed below to
            // build IndexAliases. Values are lowercased when lowerCaseValues is set.
            this.aggregatePaths = this.CopyMap(i, this.lowerCaseValues, false);
            this.hasAggregatePaths = (this.aggregatePaths != null) && (this.aggregatePaths.GetCount() > 0);
            if(this.hasAggregatePaths) {
                ItemEnumerator j = this.aggregatePaths.GetKeyReader();
                while(j.lA()) {
                    // Any part from a non-leading '@' onward is split off into l, so the element
                    // path can be examined alone; l is then appended to both sides of an alias.
                    // Example: "/r/a[0]/b@id" gives k "/r/a[0]/b" and l "@id".
                    string k = (string) j.lV();
                    string l = "";
                    int m = k.IndexOf('@');
                    if(m > 0) {
                        l = k.Substring(m);
                        k = k.Substring(0, m);
                    }
                    // When the element part ends with ']', the last step carries a bracket, so
                    // StartElement also tries the path with a count appended.
                    if(!this.hasPredicateKeys && k.EndsWith("]")) {
                        this.hasPredicateKeys = true;
                    }
                    if(k.IndexOf('[') > 0) {
                        this.hasIndexedPaths = true;
                        // Example: in "/r/a[0]/b", "[0]" sits at index 4, which is below the
                        // length 9 minus 3. An IndexAliases entry is stored from n plus l to k
                        // plus l, and a k ending in "[0]" loses that final "[0]" first.
                        if(k.IndexOf("[0]") < k.Length - 3) {
                            this.hasZeroIndexPaths = true;
                            string n = StringUtil2.oT(k, "[0]", "");
                            if(k.EndsWith("[0]")) {
                                k = k.Substring(0, k.Length - 3);
                            }
                            this.IndexAliases.Put(n + l, k + l);
                        }
                    }
                }
            }
        }

        public override void StartElement(string i, string j, string l, bool p) {
            if(base.PendingException != null) {
                return;
            }
            // s is taken before the base call, so TrackAggregate receives the path as it stood
            // before this element.
            string s = this.PathBuilder.ToString();
            try {
                if(this.isAggregate) {
                    // Runs before the base call because it builds the new element's path itself,
                    // from state that does not yet include the element.
                    this.FlushScopeOnSibling(i, j, l, p);
                }
            } catch(System.Exception t) {
                base.PendingException = t;
                return;
            }
            base.StartElement(i, j, l, p);
            // With no open row path nothing is aggregated, even though the base call has already
            // recorded the element.
            if(!this.xmlWriter.HasParentPath()) {
                return;
            }
            try {
                if(this.hasAggregatePaths) {
                    string u = this.currentPath.ToString();
                    // Each matching path is pushed at most once. A nested element that repeats a
                    // path already open feeds the existing entry instead.
                    if(this.aggregatePaths.ContainsKey(u)) {
                        if(this.nodeStack.IsEmpty() || !this.nodeStack.ContainsName(u)) {
                            this.nodeStack.Push(u);
                        }
                    }
                    // Two more forms are tried: the index-aware PathBuilder text (resolved through
                    // IndexAliases for "[0]" keys) and, for bracketed keys, that text with a count
                    // appended.
                    if(this.hasIndexedPaths) {
                        string v = this.PathBuilder.ToString();
                        if(this.hasZeroIndexPaths && this.IndexAliases.ContainsKey(v)) {
                            v = this.IndexAliases.Get(v);
                        }
                        if(this.aggregatePaths.ContainsKey(v)) {
                            if(this.nodeStack.IsEmpty() || !this.nodeStack.ContainsName(v)) {
                                this.nodeStack.Push(v);
                            }
                        }
                        if(this.hasPredicateKeys) {
                            // The count at repeatStack position Depth() minus two is appended only
                            // for the lookup; TruncateToMark removes it, so PathBuilder is left as
                            // it was.
                            this.PathBuilder.AppendIndex(this.repeatStack.CountAt(this.repeatStack.Depth() - 2));
                            string z = this.PathBuilder.ToString();
                            this.PathBuilder.TruncateToMark();
                            if(this.aggregatePaths.ContainsKey(z)) {
                                if(this.nodeStack.IsEmpty() || !this.nodeStack.ContainsName(z)) {
                                    this.nodeStack.Push(z);
                                }
                            }
                        }
                    }
                    // Each open entry receives this element's name j and, when emitRepeats is on,
                    // every parser entry from k and L, so an entry also gathers the start tags of
                    // nested elements.
                    if(!this.nodeStack.IsEmpty()) {
                        this.nodeStack.AddTextToAll(j);
                        if(this.emitRepeats) {
                            for(int aa = 0, ab = base.xmlParser.b(); aa < ab; aa++) {
                                this.nodeStack.AddAttributeToAll(base.xmlParser.k(aa), base.xmlParser.L(aa));
                            }
                        }
                    }
                }
                if(this.isAggregate) {
                    // TrackAggregate runs last so that it sees nodeStack after the pushes above.
                    this.TrackAggregate(s, i, j, l, p);
                }
            } catch(System.Exception ac) {
                base.PendingException = ac;
            }
        }

        public override void EndElement(string i, string j, string l, bool p) {
            if(base.PendingException != null) {
                return;
            }
            try {
                // Each open entry receives the closing element's text. After ClearAllStates,
                // entries that report themselves empty at the top are popped one by one into
                // aggregatedValues, which adds one string per completed occurrence to that path's
                // list.
                if(!this.nodeStack.IsEmpty()) {
                    this.nodeStack.AppendToAll(base.textBuffer.ToString());
                    this.nodeStack.ClearAllStates();
                    while(this.nodeStack.IsCurrentEmpty()) {
                        if(this.aggregatedValues.ContainsKey(this.nodeStack.CurrentName())) {
                            this.aggregatedValues.Get(this.nodeStack.CurrentName()).Add(this.nodeStack.CurrentElementText());
                        } else {
                            TypedList<string> q = new TypedList<string>();
                            q.Add(this.nodeStack.CurrentElementText());
                            this.aggregatedValues.Put(this.nodeStack.CurrentName(), q);
                        }
                        this.nodeStack.Pop();
                    }
                }
                // For an open scope, the text is added and the scope moves up a level. Its string
                // is appended to an existing list, or starts a new one when the scope's path is in
                // aggregateParents; otherwise nothing is stored yet.
                if(this.currentScope != null) {
                    this.currentScope.AddText(base.textBuffer.ToString());
                    this.currentScope.MoveUp();
                    if(this.aggregatedValues.ContainsKey(this.currentScope.GetName())) {
                        this.aggregatedValues.Get(this.currentScope.GetName()).Add(this.currentScope.ToString());
                    } else if(this.aggregateParents.ContainsKey(this.currentScope.GetName())) {
                        TypedList<string> values = new TypedList<string>();
                        values.Add(this.currentScope.ToString());
                        this.aggregatedValues.Put(this.currentScope.GetName(), values);
                    }
                }
                // When the closing element is the open row, aggregates are written before
                // base.EndElement, which in XmlStreamProcessor pops that row path, so the columns
                // go on this row.
                if(this.xmlWriter.HasParentPath() && (this.aggregatedValues.GetCount() > 0) && this.currentPath.EqualsPath(this.xmlWriter.CurrentName())) {
                    this.WriteAggregates();
                }
                base.EndElement(i, j, l, p);
            } catch(System.Exception r) {
                base.PendingException = r;
            }
        }

        protected internal override void EmitResults() {
            // Pending aggregates are attached before the base dequeues finished rows. With no open
            // row path they stay in aggregatedValues.
            if(this.xmlWriter.HasParentPath() && (this.aggregatedValues.GetCount() > 0)) {
                this.WriteAggregates();
            }
            base.EmitResults();
        }

        protected internal override void WriteNode(string i) {
            // Runs first, so this write can end tracking before the check below.
            this.UpdatePendingPaths();
            // While tracking, a path registered in aggregateParents goes through WriteValue with
            // true. In XmlStreamProcessor this writes only a mapped column and skips the
            // plain-value branch, and the base WriteNode is not called.
            if(this.trackPending) {
                string j = this.PathBuilder.ToString();
                if(this.IndexAliases.ContainsKey(j)) {
                    j = this.IndexAliases.Get(j);
                }
                if(this.aggregateParents.ContainsKey(j)) {
                    base.WriteValue(i, true);
                    return;
                }
            }
            base.WriteNode(i);
        }

        private void WriteAggregates() {
            // Each path's strings are passed in list order to TextBuilder.oS, and the builder's
            // text becomes the column value, named by the path's pathMap entry. The table is
            // cleared afterwards so the same values are not written on the next row.
            ItemEnumerator i = this.aggregatedValues.GetKeyReader();
            while(i.lA()) {
                string j = (string) i.lV();
                TypedList<string> aa = this.aggregatedValues.Get(j);
                TextBuilder l = new TextBuilder();
                foreach(string p in aa) {
                    l.oS(p);
                }
                this.xmlWriter.AddColumnValue(j, (string) this.pathMap.GetValue(j), l.ToString());
            }
            this.aggregatedValues.Clear();
        }

        private void UpdatePendingPaths() {
            // Removes the current path, the alias-resolved PathBuilder path and, with a trailing
            // index, that path plus repeatStack.CurrentCount() in brackets. Example: PathBuilder
            // "/r/item" with a count of 2 removes "/r/item[2]". When nothing is left, pendingPaths
            // becomes null and tracking ends.
            if(this.trackPending && (this.pendingPaths != null)) {
                string i = this.currentPath.ToString();
                if(this.pendingPaths.ContainsKey(i)) {
                    this.pendingPaths.Remove(i);
                }
                string j = this.PathBuilder.ToString();
                if(this.HasFirstIndex && this.IndexAliases.ContainsKey(j)) {
                    j = this.IndexAliases.Get(j);
                }
                if(this.HasTrailingIndex) {
                    string l = j + "[" + this.repeatStack.CurrentCount() + "]";
                    if(this.pendingPaths.ContainsKey(l)) {
                        this.pendingPaths.Remove(l);
                    }
                }
                if(this.HasIndexes && this.pendingPaths.ContainsKey(j)) {
                    this.pendingPaths.Remove(j);
                }
                if(this.pendingPaths.GetCount() == 0) {
                    this.pendingPaths = null;
                    this.trackPending = false;
                }
            }
        }

        private void FlushScopeOnSibling(string i, string j, string k, bool l) {
            // Acts only while tracking, with aggregate parents known and an open scope whose path
            // already has collected values.
            if(this.trackPending && (this.aggregateParents.GetCount() > 0) && (this.currentScope != null) && this.aggregatedValues.ContainsKey(this.currentScope.GetName())) {
                string p;
                // The new element's path is built by appending the current occurrence count (when
                // above zero) and the element name to PathBuilder. TruncateToMark is then called
                // once per append to undo them; if PathBuilder is empty, currentPath is used the
                // same way.
                if(this.PathBuilder.GetLength() > 0) {
                    if(this.repeatStack.CurrentCount() > 0) {
                        this.PathBuilder.AppendIndex(this.repeatStack.CurrentCount());
                    }
                    this.PathBuilder.AppendElement(j);
                    p = this.PathBuilder.ToString();
                    this.PathBuilder.TruncateToMark();
                    if(this.repeatStack.CurrentCount() > 0) {
                        this.PathBuilder.TruncateToMark();
                    }
                } else {
                    this.currentPath.AppendElement(j);
                    p = this.currentPath.ToString();
                    this.currentPath.TruncateToMark();
                }
                // A start tag whose path differs from the scope's path flushes the scope: its
                // strings become one column, the key is removed from aggregatedValues, and the
                // scope is closed and dropped so a later element can open a new one.
                if(!XPathBuilder.IsSamePath(this.currentScope.GetName(), p) && this.aggregatedValues.ContainsKey(this.currentScope.GetName())) {
                    TypedList<string> s = this.aggregatedValues.Get(this.currentScope.GetName());
                    TextBuilder u = new TextBuilder();
                    foreach(string z in s) {
                        u.oS(z);
                    }
                    this.xmlWriter.AddColumnValue(this.currentScope.GetName(), (string) this.pathMap.GetValue(this.currentScope.GetName()), u.ToString());
                    this.aggregatedValues.Take(this.currentScope.GetName());
                    this.currentScope.CloseNode();
                    this.currentScope = null;
                }
            }
        }

        /// <summary>
        /// i is the PathBuilder text from before this element and l is the element name; j, p and s
        /// are not read. u records whether the element was attached to nodeStack, which decides
        /// between nodeStack and currentScope below.
        /// </summary>
        private void TrackAggregate(string i, string j, string l, string p, bool s) {
            if(this.trackPending) {
                bool u = false;
                // The nodeStack branch applies only to elements deeper than the open row whose
                // CurrentPath is already in writtenPaths, where XmlStreamProcessor.StartElement
                // records parent paths.
                if(this.CurrentPath.Length > this.xmlWriter.CurrentName().Length) {
                    if(this.writtenPaths.ContainsKey(this.CurrentPath)) {
                        if(this.pathMap.ContainsKey(this.CurrentPath)) {
                            // A mapped path that is not already open is pushed with the last step
                            // of CurrentPath as text, plus the remembered attributes. For example,
                            // "/r/item/name" adds "name". pendingPaths is then set to null to stop
                            // UpdatePendingPaths.
                            if(this.nodeStack.IsEmpty() || !this.nodeStack.ContainsName(this.CurrentPath)) {
                                this.nodeStack.Push(this.CurrentPath);
                                this.nodeStack.AddTextAt(this.CurrentPath.Substring(this.CurrentPath.LastIndexOf('/') + 1), this.nodeStack.Size() - 1);
                                if(this.attributeNames.GetCount() > 0) {
                                    for(int aa = 0; aa < this.attributeNames.GetCount(); aa++) {
                                        this.nodeStack.AddAttributeAt(this.attributeNames.ItemAt(aa), this.attributeValues.ItemAt(aa), this.nodeStack.Size() - 1);
                                    }
                                }
                                this.pendingPaths = null;
                                u = true;
                            }
                        }
                        // With indexes, the earlier path i is resolved through IndexAliases and
                        // tried the same way, and so is i plus a bracketed count.
                        if(this.HasIndexes) {
                            if(this.HasFirstIndex && this.IndexAliases.ContainsKey(i)) {
                                i = this.IndexAliases.Get(i);
                            }
                            if(this.pathMap.ContainsKey(i)) {
                                if(this.nodeStack.IsEmpty() || !this.nodeStack.ContainsName(i)) {
                                    this.nodeStack.Push(i);
                                    this.nodeStack.AddTextAt(this.CurrentPath.Substring(this.CurrentPath.LastIndexOf('/') + 1), this.nodeStack.Size() - 1);
                                    if(this.attributeNames.GetCount() > 0) {
                                        for(int ab = 0; ab < this.attributeNames.GetCount(); ab++) {
                                            this.nodeStack.AddAttributeAt(this.attributeNames.ItemAt(ab), this.attributeValues.ItemAt(ab), this.nodeStack.Size() - 1);
                                        }
                                    }
                                    this.pendingPaths = null;
                                    u = true;
                                }
                            }
                            if(this.HasTrailingIndex) {
                                // Example: i "/r/item" with a count of 1 at Depth() minus two
                                // gives "/r/item[1]".
                                string ac = i + "[" + this.repeatStack.CountAt(this.repeatStack.Depth() - 2) + "]";
                                if(this.pathMap.ContainsKey(ac)) {
                                    if(this.nodeStack.IsEmpty() || !this.nodeStack.ContainsName(ac)) {
                                        this.nodeStack.Push(ac);
                                        this.nodeStack.AddTextAt(this.CurrentPath.Substring(this.CurrentPath.LastIndexOf('/') + 1), this.nodeStack.Size() - 1);
                                        if(this.attributeNames.GetCount() > 0) {
                                            for(int ad = 0; ad < this.attributeNames.GetCount(); ad++) {
                                                this.nodeStack.AddAttributeAt(this.attributeNames.ItemAt(ad), this.attributeValues.ItemAt(ad), this.nodeStack.Size() - 1);
                                            }
                                        }
                                        this.pendingPaths = null;
                                        u = true;
                                    }
                                }
                            }
                        }
                    }
                    // The current start tag's attributes are remembered only after the pushes
                    // above, so those pushes used attributes from an earlier tag.
                    if(this.emitRepeats) {
                        this.attributeNames.Clear();
                        this.attributeValues.Clear();
                        for(int ae = 0, af = base.xmlParser.b(); ae < af; ae++) {
                            this.attributeNames.Add(base.xmlParser.k(ae));
                            this.attributeValues.Add(base.xmlParser.L(ae));
                        }
                    }
                    // Once nodeStack has taken the element, any open scope is finished and
                    // dropped.
                    if(u && (this.currentScope != null)) {
                        this.currentScope.FinishNodes();
                        this.currentScope = null;
                    }
                }
                // Otherwise the element may open a scope. Its alias-resolved PathBuilder path must
                // be mapped, and the current path must not yet be in writtenPaths.
                if(!u) {
                    string ag = this.PathBuilder.ToString();
                    if(this.IndexAliases.ContainsKey(ag)) {
                        ag = this.IndexAliases.Get(ag);
                    }
                    if(this.pathMap.ContainsKey(ag) && !this.writtenPaths.ContainsKey(this.currentPath.ToString())) {
                        // A CurrentCount above zero means at least the second same-named element
                        // under its parent, such as the second tag in
                        // <row><tag>a</tag><tag>b</tag></row>. The first time this happens for a
                        // path, the path is registered with the open row, its column is cleared,
                        // and the earlier scope's text seeds aggregatedValues.
                        if((this.repeatStack.CurrentCount() > 0) && !this.aggregateParents.ContainsKey(ag)) {
                            this.aggregateParents.Put(ag, this.xmlWriter.CurrentName());
                            this.xmlWriter.ClearColumn(ag);
                            if(this.currentScope != null) {
                                TypedList<string> ah = new TypedList<string>();
                                ah.Add(this.currentScope.ToString());
                                this.aggregatedValues.Put(this.currentScope.GetName(), ah);
                                this.currentScope.FinishNodes();
                            }
                            this.pendingPaths = null;
                        }
                        // Every qualifying element opens a new scope; its start tag's attributes
                        // go into the scope and are also remembered.
                        this.currentScope = new ElementScope(ag, this.cacheUntilAggregated);
                        this.currentScope.AddNode(l);
                        if(this.emitRepeats) {
                            this.attributeNames.Clear();
                            this.attributeValues.Clear();
                            for(int ai = 0, aj = base.xmlParser.b(); ai < aj; ai++) {
                                this.currentScope.AddAttribute(base.xmlParser.k(ai), base.xmlParser.L(ai));
                                this.attributeNames.Add(base.xmlParser.k(ai));
                                this.attributeValues.Add(base.xmlParser.L(ai));
                            }
                        }
                    } else if(this.pathMap.ContainsKey(this.currentPath.ToString()) && this.emitRepeats) {
                        this.attributeNames.Clear();
                        this.attributeValues.Clear();
                        for(int ak = 0, al = base.xmlParser.b(); ak < al; ak++) {
                            this.attributeNames.Add(base.xmlParser.k(ak));
                            this.attributeValues.Add(base.xmlParser.L(ak));
                        }
                    }
                }
                // Open entries receive the element name again here, after any push above, together
                // with the parser entries when emitRepeats is on.
                if(!this.nodeStack.IsEmpty()) {
                    this.nodeStack.AddTextToAll(l);
                    if(this.emitRepeats) {
                        for(int am = 0, an = base.xmlParser.b(); am < an; am++) {
                            this.nodeStack.AddAttributeToAll(base.xmlParser.k(am), base.xmlParser.L(am));
                        }
                    }
                }
            }
        }
    }
}
