/*
 * Adds aggregation to the inherited stream handling: repeated matches of a selected path are
 * gathered as text fragments in aggregatedValues and written to the open row as one joined column.
 * Aggregate selectors set through SetAggregateSelectors are followed through elementStack. With
 * aggregate on, ordinary selectors that recur at a sibling index above 0 are recorded in
 * deferredPaths and built up in currentElement. StartElement runs FlushPendingElement before the
 * inherited handler and TrackElement after it. EndElement moves finished fragments into
 * aggregatedValues, and FlushAggregates writes them when the row's element ends, when output is
 * flushed and at document end.
 */
using System;

namespace DataAccess
{
    internal class XmlStreamAggregate : IndexedXmlWriter
    {
        /// <summary>
        /// Set by SetAggregate. Configure turns off pending-key tracking when this is false at the
        /// time it runs.
        /// </summary>
        private bool aggregate;
        private bool indentElements;
        private bool hasAggregateSelectors;
        /// <summary>
        /// Normalized aggregate selector path to column name; "[0]" is kept in these keys.
        /// </summary>
        private ColumnIndex aggregateSelectors;
        protected internal bool HasIndexPredicate;
        protected internal bool HasFirstIndex;
        protected internal bool HasTrailingIndex2;
        /// <summary>
        /// Entries for selector paths that are collecting content. A path is pushed only when it is
        /// not already present.
        /// </summary>
        private ElementStack elementStack;
        /// <summary>
        /// Selector path to the fragments gathered for it. FlushAggregates empties it, and
        /// FlushPendingElement extracts single keys.
        /// </summary>
        private KeyValueMap<String, ItemList<String>> aggregatedValues;
        /// <summary>
        /// When non-empty, each joined column value is wrapped in an element of this name.
        /// </summary>
        private String wrapperName;
        /// <summary>
        /// When set, FlushAggregates takes the column name from aggregateSelectors if the path is
        /// there, and from PathValues otherwise.
        /// </summary>
        private bool preferAggregateSelectors;
        /// <summary>
        /// Selector paths not yet written. ClearPendingKeys removes them as values are written and
        /// stops tracking once none remain.
        /// </summary>
        private ColumnIndex pendingKeys;
        private bool trackPending;
        /// <summary>
        /// Selector path to the row path that was open when the selector was first seen at a
        /// sibling index above 0.
        /// </summary>
        private KeyValueMap<String, String> deferredPaths;
        /// <summary>
        /// Builds the fragment for a deferred selector path; its name is that path.
        /// </summary>
        private ElementCursor currentElement;
        /// <summary>
        /// Attributes of the last tracked element start, replayed onto entries pushed to
        /// elementStack later.
        /// </summary>
        private ItemList<String> attributeNames;
        private ItemList<String> attributeValues;

        /// <summary>
        /// When aggregate is off, pending tracking is turned off here; a later SetSelectors call
        /// turns it on again.
        /// </summary>
        public override void Configure(ItemList2<String> e)
        {
            base.Configure(e);
            if (!aggregate)
            {
                trackPending = false;
                if (pendingKeys != null)
                {
                    pendingKeys.Clear();
                }
                pendingKeys = null;
            }
        }

        /// <summary>
        /// Aggregated columns are added before the inherited EndDocument runs.
        /// </summary>
        public override void EndDocument()
        {
            if (hasAggregateSelectors)
            {
                FlushAggregates();
            }
            base.EndDocument();
        }

        public override void SetAggregate(bool e)
        {
            aggregate = e;
        }

        /// <summary>
        /// Every selector path starts as pending, so tracking continues until each one has been
        /// written once.
        /// </summary>
        public override void SetSelectors(ColumnIndex e)
        {
            base.SetSelectors(e);
            if (HasValueKeys)
            {
                pendingKeys = new ColumnIndex(base.PathValues.GetCount());
                DictionaryEnumerator q = base.PathValues.GetCursor();
                while (q.HasValue())
                {
                    pendingKeys.Put((String)q.GetValue(), "");
                }
                trackPending = true;
             }
            else
            {
                trackPending = false;
            }
        }

        public override void SetAggregateSelectors(ColumnIndex e)
        {
            this.aggregateSelectors = CopyKeys(e, LowerCaseKeys, false);
            hasAggregateSelectors = (this.aggregateSelectors != null) && (this.aggregateSelectors.GetCount() > 0);
            if (hasAggregateSelectors)
            {
                DictionaryEnumerator q = this.aggregateSelectors.GetCursor();
                while (q.HasValue())
                {
                    String r = (String)q.GetValue();
                    String u = "";
                    int v = r.IndexOf('@');
                    if (v > 0)
                    {
                        u = StringSlicer.TailOf(r, v);
                        r = StringSlicer.Range(r, 0, v);
                    }
                    if (!HasTrailingIndex2 && r.EndsWith("]"))
                    {
                        HasTrailingIndex2 = true;
                    }
                    if (r.IndexOf('[') > 0)
                    {
                        this.HasIndexPredicate = true;
                        if (r.IndexOf("[0]") < r.Length - 3)
                        {
                            HasFirstIndex = true;
                            String z = StringUtil.CH(r, "[0]", "");
                            if (r.EndsWith("[0]"))
                            {
                                r = StringSlicer.Range(r, 0, r.Length - 3);
                            }
                            // FirstIndexMap maps the StringUtil.CH form of r plus u to r plus u; a
                            // trailing "[0]" is cut from r before the mapping is stored.
                            FirstIndexMap.Put(z + u, r + u);
                        }
                    }
                }
            }
        }

        public override void StartElement(String e, String q, String r, bool u)
        {
            if (PendingException != null)
            {
                return;
            }
            // v keeps PathState from before this element, because TrackElement needs the state
            // from before the inherited handler ran.
            String v = PathState.ToString();
            try
            {
                // Runs before the inherited StartElement, so a finished deferred fragment is
                // written while the paths still describe the parent.
                if (aggregate)
                {
                    FlushPendingElement(e, q, r, u);
                }
            }
            catch(Exception z)
            {
                PendingException = z;
                return;
            }
            base.StartElement(e, q, r, u);
            // With no open row there is nothing to aggregate into.
            if (!ResultWriter.HasParent())
            {
                return;
            }
            try
            {
                if (hasAggregateSelectors)
                {
                    String aa = CurrentPath.ToString();
                    // Three keys are tried: the element's full path, its PathState mapped through
                    // FirstIndexMap, and, with trailing indexes, PathState plus the index of the
                    // ElementPath entry below the top. Each is pushed when it is an aggregate
                    // selector not already on the stack.
                    if (this.aggregateSelectors.ContainsKey(aa))
                    {
                        if (elementStack.IsEmpty() || !elementStack.ContainsName(aa))
                        {
                            elementStack.Push(aa);
                        }
                    }
                    if (this.HasIndexPredicate)
                    {
                        String ab = PathState.ToString();
                        if (HasFirstIndex && FirstIndexMap.ContainsKey(ab))
                        {
                            ab = (String)FirstIndexMap.Get(ab);
                        }
                        if (this.aggregateSelectors.ContainsKey(ab))
                        {
                            if (elementStack.IsEmpty() || !elementStack.ContainsName(ab))
                            {
                                elementStack.Push(ab);
                            }
                        }
                        if (HasTrailingIndex2)
                        {
                            PathState.AppendIndex(ElementPath.IndexAt(ElementPath.Count() - 2));
                            String ac = PathState.ToString();
                            // The index segment is removed at once, so PathState is left as it
                            // was.
                            PathState.EndSegment();
                            if (this.aggregateSelectors.ContainsKey(ac))
                            {
                                if (elementStack.IsEmpty() || !elementStack.ContainsName(ac))
                                {
                                    elementStack.Push(ac);
                                }
                            }
                        }
                    }
                    // Every collecting entry gets this element's name q and, with RepeatEnabled,
                    // each attribute pair from the wrapper.
                    if (!elementStack.IsEmpty())
                    {
                        elementStack.SetAllNames(q);
                        if (RepeatEnabled)
                        {
                            for (int ad = Parser.n(), ae = 0; ae < ad; ae++)
                            {
                                elementStack.SetAllAttributes(Parser.a(ae), Parser.w(ae));
                            }
                        }
                    }
                }
                if (aggregate)
                {
                    TrackElement(v, e, q, r, u);
                }
            }
            catch(Exception af)
            {
                PendingException = af;
            }
        }

        public override void EndElement(String e, String q, String r, bool u)
        {
            if (PendingException != null)
            {
                return;
            }
            try
            {
                // After RemovePrefixFromAll and ReleaseAll, entries are popped while IsTopEmpty
                // holds. Each popped entry's content is appended to the list for its name, and the
                // list is created on first use.
                if (!elementStack.IsEmpty())
                {
				elementStack.RemovePrefixFromAll(ValueBuffer.ToString());
				elementStack.ReleaseAll();
				while (elementStack.IsTopEmpty())
				{
					if (aggregatedValues.ContainsKey(elementStack.TopName()))
					{
						aggregatedValues.Get(elementStack.TopName()).Add(elementStack.TopContent());
					}
					else
					{
						ItemList<String> v = new ItemList<String>();
						v.Add(elementStack.TopContent());
						aggregatedValues.Put(elementStack.TopName(), v);
					}
					elementStack.Pop();
				}
                }
                // The deferred fragment is updated and moved up. Its text is appended to an
                // existing list, or starts a new list when its name is in deferredPaths.
                if (currentElement != null)
                {
                    currentElement.ClearAttribute(ValueBuffer.ToString());
                    currentElement.MoveUp();
                    if (aggregatedValues.ContainsKey(currentElement.GetName()))
                    {
                        aggregatedValues.Get(currentElement.GetName()).Add(currentElement.ToString());
                    }
                    else if (deferredPaths.ContainsKey(currentElement.GetName()))
                    {
                        ItemList<String> z = new ItemList<String>();
                        z.Add(currentElement.ToString());
                        aggregatedValues.Put(currentElement.GetName(), z);
                    }
                }
                // When the row's own element ends, aggregates are written before the inherited
                // EndElement handles that end, so they land in that row.
                if (ResultWriter.HasParent() && aggregatedValues.GetCount() > 0 && CurrentPath.MatchesBuffer(ResultWriter.CurrentPath()))
                {
                    FlushAggregates();
                }
                base.EndElement(e, q, r, u);
            }
            catch(Exception aa)
            {
                PendingException = aa;
            }
        }

        /// <summary>
        /// Aggregates join the open row before the inherited flush takes it.
        /// </summary>
        protected internal override void FlushOutput()
        {
            if (ResultWriter.HasParent() && (aggregatedValues.GetCount() > 0))
            {
                FlushAggregates();
            }
            base.FlushOutput();
        }

        /// <summary>
        /// Pending keys are cleared first for every value written. For a deferred path, the
        /// inherited WriteNodeContent is called with true instead of WriteNodeValue.
        /// </summary>
        protected internal override void WriteNodeValue(String e)
        {
            ClearPendingKeys();
            if (trackPending)
            {
                String q = PathState.ToString();
                if (FirstIndexMap.ContainsKey(q))
                {
                    q = (String)FirstIndexMap.Get(q);
                }
                if (deferredPaths.ContainsKey(q))
                {
                    base.WriteNodeContent(e, true);
                    return;
                }
            }
            base.WriteNodeValue(e);
        }

        /// <summary>
        /// Fragments for a path are joined in order: with wrapperName "list" and fragments "x" and
        /// "y", the column value is "&lt;list&gt;xy&lt;/list&gt;". All lists are cleared after the
        /// loop.
        /// </summary>
        private void FlushAggregates()
        {
            DictionaryEnumerator e = aggregatedValues.GetCursor();
            while (e.HasValue())
            {
                String q = (String)e.GetValue();
                ItemList<String> ac = aggregatedValues.Get(q);
                TextBuffer r = new TextBuffer();
                bool u = !StringUtil.IsNullOrEmpty(this.wrapperName);
                if (u)
                {
                    r.Append("<").Append(this.wrapperName).Append(">");
                }
                String v;
                foreach (String aa in ac)
                {
                    r.Append(aa);
                }
                if (u)
                {
                    r.Append("</").Append(this.wrapperName).Append(">");
                }
                v = null;
                if (preferAggregateSelectors && this.aggregateSelectors.ContainsKey(q))
                {
                    v = (String)this.aggregateSelectors.GetValue(q);
                }
                else
                {
                    v = (String)base.PathValues.GetValue(q);
                }
                ResultWriter.AddPrefixedColumn(q, v, r.ToString());
            }
            aggregatedValues.Clear();
        }

        /// <summary>
        /// Removes the keys this value satisfies: the current path, the PathState form (mapped
        /// through FirstIndexMap when TrackFirstIndex is set), and, with HasTrailingIndex, that
        /// form plus the current index, so "/a/b" at index 2 gives "/a/b[2]". When nothing is left,
        /// tracking stops.
        /// </summary>
        private void ClearPendingKeys()
        {
            if (trackPending && pendingKeys != null)
            {
                String e = CurrentPath.ToString();
                if (pendingKeys.ContainsKey(e))
                {
                    pendingKeys.Remove(e);
                }
                String q = PathState.ToString();
                if (base.TrackFirstIndex && FirstIndexMap.ContainsKey(q))
                {
                    q = (String)FirstIndexMap.Get(q);
                }
                if (HasTrailingIndex)
                {
                    String r = q + "[" + ElementPath.CurrentIndex() + "]";
                    if (pendingKeys.ContainsKey(r))
                    {
                        pendingKeys.Remove(r);
                    }
                }
                if (HasIndexedItems && this.pendingKeys.ContainsKey(q))
                {
                    pendingKeys.Remove(q);
                }
                if (pendingKeys.GetCount() == 0)
                {
                    pendingKeys = null;
                    trackPending = false;
                }
            }
        }

        /// <summary>
        /// Called before the inherited StartElement, so the top of ElementPath is still the parent.
        /// The new element's path v is built by appending segments and then removing them, which
        /// leaves PathState or CurrentPath as before. When v differs from the deferred fragment's
        /// name, that name's list is joined, written under its mapped column and removed, and
        /// currentElement is released.
        /// </summary>
        private void FlushPendingElement(String e, String q, String r, bool u)
        {
            if (trackPending && deferredPaths.GetCount() > 0 && currentElement != null && aggregatedValues.ContainsKey(currentElement.GetName()))
            {
                String v;
                if (PathState.GetLength() > 0)
                {
                    if (ElementPath.CurrentIndex() > 0)
                    {
                        PathState.AppendIndex(ElementPath.CurrentIndex());
                    }
                    PathState.AppendSegment(q);
                    v = PathState.ToString();
                    PathState.EndSegment();
                    if (ElementPath.CurrentIndex() > 0)
                    {
                        PathState.EndSegment();
                    }
                }
                else
                {
                    CurrentPath.AppendSegment(q);
                    v = CurrentPath.ToString();
                    CurrentPath.EndSegment();
                }
                if (!PathBuilder.SameText(currentElement.GetName(), v) && aggregatedValues.ContainsKey(currentElement.GetName()))
                {
                    ItemList<String> ad = aggregatedValues.Get(currentElement.GetName());
                    TextBuffer z = new TextBuffer();
                    foreach (String ab in ad)
                    {
                        z.Append(ab);
                    }
                    ResultWriter.AddPrefixedColumn(currentElement.GetName(), (String)base.PathValues.GetValue(currentElement.GetName()), z.ToString());
                    aggregatedValues.Extract(currentElement.GetName());
                    currentElement.Release();
                    currentElement = null;
                }
            }
        }

        /// <summary>
        /// Runs only with pending tracking. When the inherited CurrentPath2 is longer than the open
        /// row's path and is in SeenPaths, up to three keys are tried for elementStack:
        /// CurrentPath2 itself, e mapped through FirstIndexMap, and e plus the parent's sibling
        /// index. Each new entry is named after the last segment of CurrentPath2 and gets the
        /// attributes saved earlier. Any push sets z, which drops the deferred fragment.
        /// </summary>
        private void TrackElement(String e, String q, String r, String u, bool v)
        {
            if (trackPending)
            {
                bool z = false;
                if (base.CurrentPath2.Length > ResultWriter.CurrentPath().Length)
                {
                    if (base.SeenPaths.ContainsKey(base.CurrentPath2))
                    {
                        if (base.PathValues.ContainsKey(base.CurrentPath2))
                        {
                            if (elementStack.IsEmpty() || !elementStack.ContainsName(base.CurrentPath2))
                            {
                                elementStack.Push(base.CurrentPath2);
                                elementStack.SetNameAt(StringSlicer.TailOf(base.CurrentPath2, base.CurrentPath2.LastIndexOf('/') + 1), elementStack.Count() - 1);
                                if (attributeNames.GetCount() > 0)
                                {
                                    for (int aa = 0; aa < attributeNames.GetCount(); aa++)
                                    {
                                        elementStack.SetAttributeAt(attributeNames.PeekAt(aa), attributeValues.PeekAt(aa), elementStack.Count() - 1);
                                    }
                                }
                                pendingKeys = null;
                                z = true;
                            }
                        }
                        if (HasIndexedItems)
                        {
                            if (base.TrackFirstIndex && FirstIndexMap.ContainsKey(e))
                            {
                                e = (String)FirstIndexMap.Get(e);
                            }
                            if (base.PathValues.ContainsKey(e))
                            {
                                if (elementStack.IsEmpty() || !elementStack.ContainsName(e))
                                {
                                    elementStack.Push(e);
                                    elementStack.SetNameAt(StringSlicer.TailOf(base.CurrentPath2, base.CurrentPath2.LastIndexOf('/') + 1), elementStack.Count() - 1);
                                    if (attributeNames.GetCount() > 0)
                                    {
                                        for (int ab = 0; ab < attributeNames.GetCount(); ab++)
                                        {
                                            elementStack.SetAttributeAt(attributeNames.PeekAt(ab), attributeValues.PeekAt(ab), elementStack.Count() - 1);
                                        }
                                    }
                                    pendingKeys = null;
                                    z = true;
                                }
                            }
                            if (HasTrailingIndex)
                            {
                                String ac = e + "[" + ElementPath.IndexAt(ElementPath.Count() - 2) + "]";
                                if (base.PathValues.ContainsKey(ac))
                                {
                                    if (elementStack.IsEmpty() || !elementStack.ContainsName(ac))
                                    {
                                        elementStack.Push(ac);
                                        elementStack.SetNameAt(StringSlicer.TailOf(base.CurrentPath2, base.CurrentPath2.LastIndexOf('/') + 1), elementStack.Count() - 1);
                                        if (attributeNames.GetCount() > 0)
                                        {
                                            for (int ad = 0; ad < attributeNames.GetCount(); ad++)
                                            {
                                                elementStack.SetAttributeAt(attributeNames.PeekAt(ad), attributeValues.PeekAt(ad), elementStack.Count() - 1);
                                            }
                                        }
                                        pendingKeys = null;
                                        z = true;
                                    }
                                }
                            }
                        }
                    }
                    // This element's attributes are saved for entries pushed at a later start.
                    if (RepeatEnabled)
                    {
                        attributeNames.Clear();
                        attributeValues.Clear();
                        for (int ae = Parser.n(), af = 0; af < ae; af++)
                        {
                            attributeNames.Add(Parser.a(af));
                            attributeValues.Add(Parser.w(af));
                        }
                    }
                    if (z && currentElement != null)
                    {
                        currentElement.Reset();
                        currentElement = null;
                    }
                }
                // Without a push, a selector at PathState whose current path is not in SeenPaths
                // is tracked as a deferred fragment. The first time it appears at a sibling index
                // above 0, its row path is recorded, ResultWriter.NullifyColumn is called for it,
                // and any earlier fragment becomes the first list entry.
                if (!z)
                {
                    String ag = PathState.ToString();
                    if (FirstIndexMap.ContainsKey(ag))
                    {
                        ag = (String)FirstIndexMap.Get(ag);
                    }
                    if (base.PathValues.ContainsKey(ag) && !base.SeenPaths.ContainsKey(CurrentPath.ToString()))
                    {
                        if (ElementPath.CurrentIndex() > 0 && !deferredPaths.ContainsKey(ag))
                        {
                            deferredPaths.Put(ag, ResultWriter.CurrentPath());
                            ResultWriter.NullifyColumn(ag);
                            if (currentElement != null)
                            {
                                ItemList<String> ah = new ItemList<String>();
                                ah.Add(currentElement.ToString());
                                aggregatedValues.Put(currentElement.GetName(), ah);
                                currentElement.Reset();
                            }
                            pendingKeys = null;
                        }
                        // A fresh ElementCursor starts for each occurrence, holding r as its child
                        // and, with RepeatEnabled, the element's attributes.
                        currentElement = new ElementCursor(ag, indentElements);
                        currentElement.AddChild(r);
                        if (RepeatEnabled)
                        {
                            attributeNames.Clear();
                            attributeValues.Clear();
                            for (int ai = Parser.n(), aj = 0; aj < ai; aj++)
                            {
                                currentElement.AddAttribute(Parser.a(aj), Parser.w(aj));
                                attributeNames.Add(Parser.a(aj));
                                attributeValues.Add(Parser.w(aj));
                            }
                        }
                    }
                    else if (base.PathValues.ContainsKey(CurrentPath.ToString()) && RepeatEnabled)
                    {
                        attributeNames.Clear();
                        attributeValues.Clear();
                        for (int ak = Parser.n(), al = 0; al < ak; al++)
                        {
                            attributeNames.Add(Parser.a(al));
                            attributeValues.Add(Parser.w(al));
                        }
                    }
                }
                // As in StartElement, every collecting entry takes r as its name and the element's
                // attribute pairs.
                if (!elementStack.IsEmpty())
                {
                    elementStack.SetAllNames(r);
                    if (RepeatEnabled)
                    {
                        for (int am = Parser.n(), an = 0; an < am; an++)
                        {
                            elementStack.SetAllAttributes(Parser.a(an), Parser.w(an));
                        }
                    }
                }
            }
        }
    }
}
