/*
 * Turns a stream of XML text into rows. Character chunks pass through Write to a ConnectionWrapper
 * built in Configure, which calls back StartElement, WriteString, WriteAttribute and EndElement on
 * this object. Those callbacks keep CurrentPath and ElementPath in step with the open elements and
 * gather each element's text in ValueBuffer. They open a row in ResultWriter when a path matches
 * an exact or wildcard selector, and add columns for paths found in PathValues. FlushOutput hands
 * finished rows to Output or Consumer. Callback errors are parked in PendingException and rethrown
 * by the next Write or by EndDocument, so Configure must run before any input.
 */
using System;

namespace DataAccess
{
    internal partial class XmlStream : XmlStreamBase, ICharSink, IXmlHandler
    {
        /// <summary>
        /// Normalized selector path to column name, built by PrepareSelectors. A path found here is
        /// written under that name whether or not StoreValues is set.
        /// </summary>
        protected internal ColumnIndex PathValues;
        protected internal bool StoreValues;
        /// <summary>
        /// Paths that open a new row when an element's full path equals one of them. Configure adds
        /// "/" when it receives no paths.
        /// </summary>
        protected internal ObjectList2 ExactPaths;
        /// <summary>
        /// Selector paths that hold WildcardChar. Each element path is tested against them through
        /// FindWildcardPath.
        /// </summary>
        protected internal ObjectList2 WildcardPaths;
        /// <summary>
        /// When the current path is found here, WriteNodeContent captures the element's text as
        /// OuterValue until OuterWritten is set.
        /// </summary>
        protected internal ObjectList2 ContentPaths;
        protected internal bool RepeatEnabled;
        private bool preserveWhitespace;
        private bool includeRepeatPath;
        protected internal String ProviderName;
        protected internal bool HasOuterValue;
        /// <summary>
        /// Local names of the open elements, each with its index among same-named siblings.
        /// </summary>
        protected internal XmlStreamBase.PathStack ElementPath;
        protected internal ColumnFlattener ResultWriter;
        /// <summary>
        /// Text and attribute values of the element being read; it is emptied when each element
        /// ends.
        /// </summary>
        protected internal TextBuffer ValueBuffer;
        /// <summary>
        /// Text the parent had gathered before a child began. It is parked with pendingRootDepth so
        /// it does not mix into the child's value.
        /// </summary>
        protected internal String PendingRoot;
        private int pendingRootDepth;
        protected internal bool SuppressValue;
        protected internal PathBuilder CurrentPath;
        protected internal TextBuffer NodeBuffer;
        /// <summary>
        /// For indexed paths, holds the "[@…=…]" suffixes of the open element from its start to its
        /// end.
        /// </summary>
        protected internal XmlStreamBase.RepeatPathMap RepeatPaths;
        protected internal bool HasValueKeys;
        protected internal bool HasWildcardPaths;
        protected internal bool HasIndexedPaths;
        protected internal ColumnIndex IndexedPaths;
        /// <summary>
        /// Cache from a concrete path to the wildcard selector it matched; only hits are stored.
        /// </summary>
        protected internal ColumnIndex WildcardMatches;
        /// <summary>
        /// Parent paths are recorded here when a child starts, so EndElement can tell elements that
        /// had children from leaf elements.
        /// </summary>
        protected internal ColumnIndex SeenPaths;
        protected internal bool HasRootSelector;
        protected internal String OuterValue;
        /// <summary>
        /// Set once EnsureProvider has passed OuterValue on; after that the value is neither
        /// captured nor sent again.
        /// </summary>
        protected internal bool OuterWritten;
        protected internal bool OuterDone;
        protected internal CacheContext Output;
        protected internal ConnectionWrapper Parser;
        protected internal IRowRemover Consumer;
        private IFieldSetter fieldSetter;
        protected internal String CurrentNodePath;
        protected internal String LastElementName;
        protected internal String CurrentName;

        public virtual void Configure(ItemList2<String> e)
        {
            // A new wrapper is made on every call and given this object as its handler.
            Parser = new ConnectionWrapper(this);
            Parser.SetEnabledA(false);

            Parser.SetEnabledB(false);
            // Disable Content Caching
            Parser.LC("CacheContent=False");
            // Set character encoding
            Parser.LC("Charset=" + Charset);
            Parser.LC("StringProcessingOptions=1");
            Parser.LC("DisableEvalEntityEvent=True");
            Parser.LC("PreserveWhitespace=" + preserveWhitespace);

            // With no selector paths, "/" becomes the only exact path, but HasRootSelector is set
            // only when "/" is passed in explicitly below.
            if (e.GetCount() == 0)
            {
                ExactPaths.Add("/");
            }
            else
            {
                using (var it = e.GetCursor())
                {
                    while (it.MoveNext())
                    {
                        String ele = XmlStreamBase.NormalizePath(it.Current, true);
                        if (ele.IndexOf(XmlStreamBase.WildcardChar) > 0)
                        {
                            WildcardPaths.Add(ele);
                        }
                        else
                        {
                            ExactPaths.Add(ele);
                            // Only "/" has length 1, since every other normalized path is "/" plus
                            // at least one character.
                            if (ele.Length == 1)
                            {
                                HasRootSelector = true;
                            }
                        }
                    }
                }
            }
            // Clearing the writer and the path keeps rows or segments from an earlier document out
            // of this one.
            ResultWriter.Reset();
            CurrentPath.Clear();
            // Recomputed here so the flags agree with whatever selectors are already set.
            HasValueKeys = (PathValues != null) && (PathValues.GetCount() > 0);
            HasWildcardPaths = (WildcardPaths != null) && (WildcardPaths.GetCount() > 0);
        }

        public void Finish()
        {
            Parser.q();
        }

        public void Write(char[] e, int q, int r)
        {
            // A failure stored by a callback during the previous chunk is raised before more input
            // is parsed, and then PendingMarkup is checked.
            this.ThrowPending();
            this.CheckMarkup();
            try
            {
                Parser.Y(e, q, r);
            }
            catch (Exception u)
            {
                // Errors whose message contains "Invalid XML" get the "Expected xml" message;
                // every other failure becomes a ProviderException with code "500".
                if (StringUtil.sw(u).Contains("Invalid XML"))
                {
                    throw JsonErrorFactory.CreateError("500", "{0} Expected xml, but could not parse the response.", new Object[] { StringUtil.sw(u) });
                }
                throw new ProviderException("500", StringUtil.sw(u));
            }
        }

        public virtual void EndDocument()
        {
            // An open row or buffered rows are closed and sent. Otherwise, if an outer value is
            // wanted and not yet sent, OuterDone is set first so FlushOutput emits the
            // "@isoutervalue" row.
            if (ResultWriter.HasParent() || ResultWriter.HasRows())
            {
                ResultWriter.LeaveNode();
                this.FlushOutput();
            }
            else if (HasOuterValue && !OuterDone)
            {
                OuterDone = true;
                ResultWriter.CompleteNode();
                this.FlushOutput();
            }
            // Reset runs before ThrowPending, so the writer is cleared even when a stored error is
            // then thrown.
            ResultWriter.Reset();
            this.ThrowPending();
        }

        /// <summary>
        /// Flattening is not supported here; each of these three calls throws.
        /// </summary>
        public virtual KeyValueMap<String, String> GetFlattened()
        {
            throw new ProviderException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual KeyValueMap<String, String> GetFlattenedPairs()
        {
            throw new ProviderException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual KeyValueMap<String, String> GetFlattenedAttributes()
        {
            throw new ProviderException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual void SetSelectors(ColumnIndex e)
        {
            this.PrepareSelectors(e, true);
        }

        protected internal void PrepareSelectors(ColumnIndex e, bool q)
        {
            PathValues = CopyKeys(e, base.LowerCaseKeys, q);
            // HasValueKeys follows the map passed in, e, not its copy.
            HasValueKeys = (e != null) && (e.GetCount() > 0);
            if (HasValueKeys)
            {
                DictionaryEnumerator r = PathValues.GetCursor();
                while (r.HasValue())
                {
                    String a = (String)r.GetValue();
                    if (a.Contains("[@"))
                    {
                        int u = a.LastIndexOf('/');
                        int v = StringSlicer.TailOf(a, u).IndexOf("[@");
                        if (v > 0)
                        {
                            HasIndexedPaths = true;
                            if (IndexedPaths == null)
                            {
                                IndexedPaths = new ColumnIndex();
                            }
                            IndexedPaths.Put(StringSlicer.Range(a, 0, u + v), "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Aggregation calls throw at this level; XmlStreamAggregate overrides both.
        /// </summary>
        public virtual void SetAggregate(bool e)
        {
            throw new ProviderException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        public virtual void SetAggregateSelectors(ColumnIndex e)
        {
            throw new ProviderException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        /// <summary>
        /// Text is appended only while no error is stored. A failure is kept for ThrowPending
        /// instead of escaping the parser callback.
        /// </summary>
        public virtual void WriteString(String e)
        {
            if (PendingException != null)
            {
                return;
            }
            try
            {
                ValueBuffer.Append(e);
            }
            catch (Exception q)
            {
                PendingException = q;
            }
        }

        public virtual void StartElement(String e, String q, String r, bool u)
        {
            if (PendingException != null)
            {
                return;
            }
            // Text gathered before this child belongs to the parent. It is parked together with
            // the stack depth before the push, so RestorePendingRoot can return it when a child at
            // that depth ends.
            if (ValueBuffer.GetLength() > 0)
            {
                PendingRoot = ValueBuffer.ToString();
                pendingRootDepth = ElementPath.Count();
                ValueBuffer.Truncate(0);
                SuppressValue = false;
            }
            // u decides, for this element, whether selected columns receive null instead of its
            // text.
            SuppressValue = u;
            try
            {
            // The namespace prefix is dropped, so "ns:item" becomes "item"; a name starting with
            // ':' is kept whole.
            int v = q.IndexOf(':');
            if (v > 0)
            {
                this.CurrentName = StringSlicer.TailOf(q, v + 1);
            }
            else
            {
                this.CurrentName = q;
            }
        
            ElementPath.Push(this.CurrentName);
            String x = null;
            // Unless this element is a child at the depth where parent text is parked, the parent
            // path is marked in SeenPaths. When it is such a child and u is set, the parent's mark
            // is removed instead, so EndElement can still write the parent's own text.
            if (PendingRoot == null || ElementPath.Count() != pendingRootDepth + 1)
            {
                this.CurrentNodePath = CurrentPath.ToString();
                if (!this.SeenPaths.Contains(this.CurrentNodePath))
                {
                    this.SeenPaths.Put(this.CurrentNodePath, "");
                }
                // When a wildcard row sits at the parent path, the concrete form is marked too.
                // With CurrentNodePath "/a/%" and LastElementName "item", the last character is
                // cut and "/a/item" is added.
                if (HasWildcardPaths && PathBuilder.SameText(ResultWriter.CurrentPath(), this.CurrentNodePath) && PathBuilder.IsRootPath(this.CurrentNodePath, false))
                {
                    x = StringSlicer.Range(this.CurrentNodePath, 0, this.CurrentNodePath.Length - 1) + LastElementName;
                    this.SeenPaths.Put(x, "");
                }
            }
            else if (u && this.SeenPaths.ContainsKey(CurrentPath.ToString()))
            {
                this.SeenPaths.Remove(CurrentPath.ToString());
            }
            // With a "/" selector and no open row, the first top-level element opens a row at "/".
            if (HasRootSelector && !ResultWriter.HasParent() && CurrentPath.GetLength() == 0)
            {
                ResultWriter.PushPath("/");
            }
            CurrentPath.AppendSegment(this.CurrentName);
            x = CurrentPath.ToString();
            // The element's predicate suffixes are kept for WriteRepeatedValues to use when the
            // element ends.
            if (HasIndexedPaths && IndexedPaths.ContainsKey(x))
            {
                RepeatPaths.Register(x, Parser);
            }
            if (HasWildcardPaths)
            {
                String z = FindWildcardPath(x);
                // A new wildcard match flushes the rows of the previous match before opening a row
                // at the wildcard path. A match equal to the open row's path opens nothing.
                if (!StringUtil.IsNullOrEmpty(z) && !PathBuilder.SameText(ResultWriter.CurrentPath(), z))
                {
                    this.FlushOutput();
                    ResultWriter.PushPath(z);
                    // _repeatpath records the concrete names from ElementPath, such as "/a/item",
                    // next to the wildcard form.
                    if (includeRepeatPath)
                    {
                        TextBuffer aa = new TextBuffer();
                        for (int ab = 0; ab < ElementPath.Count(); ab++)
                        {
                            aa.Append("/").Append(ElementPath.NameAt(ab));
                        }
                        ResultWriter.AddPrefixedColumn(z + "[_repeatpath]", "_repeatpath", aa.ToString());
                        ResultWriter.AddPrefixedColumn(z + "[_wildcardrepeatpath]", "_wildcardrepeatpath", StringUtil.CH(z, "%", "*"));
                    }
                    // CurrentPath now holds the wildcard selector instead of the concrete path, so
                    // later segments are appended to the selector text.
                    CurrentPath.SetPath(z);
                    LastElementName = this.CurrentName;
                }
            }
            // An exact match flushes the current rows and pushes x in both branches; _repeatpath
            // is added only when the open row's path differs from x.
            if (ExactPaths.Contains(x))
            {
                this.FlushOutput();
                if (includeRepeatPath && !PathBuilder.SameText(ResultWriter.CurrentPath(), x))
                {
                    ResultWriter.PushPath(x);
                    ResultWriter.AddPrefixedColumn(x + "[_repeatpath]", "_repeatpath", x);
                }
                else
                {
                    ResultWriter.PushPath(x);
                }
            }
            // Attribute columns are written right after the row decision, so they land in any row
            // just opened for this element.
            if (RepeatEnabled)
            {
                WriteChildren();
            }
            if (fieldSetter != null)
            {
                fieldSetter.SetField(NodeBuffer);
            }
            }
            catch(Exception ac)
            {
                PendingException = ac;
            }
        }

        public virtual void EndElement(String e, String q, String r, bool u)
        {
            if (PendingException != null)
            {
                return;
            }
            if (fieldSetter != null)
            {
                fieldSetter.SetFieldValue(NodeBuffer, ValueBuffer.ToString());
            }
            if (q.IndexOf(':') > 0)
            {
                this.CurrentName = StringSlicer.TailOf(q, q.IndexOf(':') + 1);
            }
            else
            {
                this.CurrentName = q;
            }

            // v is the path of the element that is ending, because CurrentPath still includes its
            // segment here.
            String v = CurrentPath.ToString();
            bool x = false;
            // The element that opened the open row is ending. Its own value is written only if its
            // path is not in SeenPaths; then the row is left, and x stops the value from being
            // written again below.
            if (ResultWriter.HasParent() && PathBuilder.SameText(v, ResultWriter.CurrentPath()))
            {
                try
                {
                    if (!this.SeenPaths.ContainsKey(v))
                    {
                        WriteNodeValue(this.CurrentName);
                        WriteRepeatedValues(v);
                    }
                    ResultWriter.LeaveNode();
                    x = true;
                }
                catch(Exception z)
                {
                    PendingException = z;
                }
            }
            // For an element at segment depth 1, with a "/" selector and an open row, its value
            // goes into that row; otherwise OuterDone is set and the rows are flushed. The cleanup
            // here mirrors the tail below. On failure the error is kept and the code continues
            // into that tail.
            if (CurrentPath.GetSegmentDepth() == 1)
            {
                bool failed = false;
                try
                {
                    if (HasRootSelector && ResultWriter.HasParent())
                    {
                        WriteNodeValue(this.CurrentName);
                        WriteRepeatedValues(v);
                    }
                    else
                    {
                        OuterDone = true;
                        this.FlushOutput();
                    }
                    SuppressValue = false;
                    ValueBuffer.Truncate(0);
                    ElementPath.Pop();
                    if (HasIndexedPaths && IndexedPaths.ContainsKey(v))
                    {
                        RepeatPaths.Unregister(v);
                    }
                    CurrentPath.EndSegment();
                }
                catch(Exception aa)
                {
                    PendingException = aa;
                    failed = true;
                }
                if (!failed)
                {
                    return;
                }
            }
            else if (HasWildcardPaths && PathBuilder.IsRootPath(v, false))
            {
                // For a wildcard root path, the concrete form marked in StartElement means the
                // element had children. In that case no value is written; only the parent text and
                // the paths are restored.
                String ab = PathBuilder.ReplaceLastSegment(v, this.CurrentName, false);
                if (this.SeenPaths.ContainsKey(ab))
                {
                    RestorePendingRoot();
                    ElementPath.Pop();
                    if (HasIndexedPaths && IndexedPaths.ContainsKey(v))
                    {
                        RepeatPaths.Unregister(v);
                    }
                    CurrentPath.EndSegment();
                    return;
                }
            }
            else if (this.SeenPaths.ContainsKey(v))
            {
                // An element in SeenPaths is skipped unless it also has its own text; then its
                // mark is dropped and the value is written below.
                if (ValueBuffer.GetLength() != 0)
                {
                    this.SeenPaths.Remove(v);
                }
                else
                {
                    RestorePendingRoot();
                    ElementPath.Pop();
                    if (HasIndexedPaths && IndexedPaths.ContainsKey(v))
                    {
                        RepeatPaths.Unregister(v);
                    }
                    CurrentPath.EndSegment();
                    return;
                }
            }
            try
            {
                // x is set only when the row-owning branch above has already written this element.
                if (!x)
                {
                    WriteNodeValue(this.CurrentName);
                    WriteRepeatedValues(v);
                }
            }
            catch(Exception ac)
            {
                PendingException = ac;
            }
            // The buffer is emptied before RestorePendingRoot, so afterwards it holds only the
            // parent's parked text. ElementPath is popped and the indexed suffixes are
            // unregistered before the path segment is removed.
            SuppressValue = false;
            ValueBuffer.Truncate(0);
            RestorePendingRoot();
            ElementPath.Pop();
            if (HasIndexedPaths && IndexedPaths.ContainsKey(v))
            {
                RepeatPaths.Unregister(v);
            }
            CurrentPath.EndSegment();
        }

        /// <summary>
        /// Restores the parent's text parked in StartElement when its child ends; a deeper element
        /// ending leaves it parked.
        /// </summary>
        private void RestorePendingRoot()
        {
            if (PendingRoot != null && ElementPath.Count() == pendingRootDepth + 1)
            {
                ValueBuffer.Append(PendingRoot);
                PendingRoot = null;
            }
        }

        /// <summary>
        /// Attribute values go into the same buffer as text, so they become part of the element's
        /// value.
        /// </summary>
        public void WriteAttribute(String e, String q)
        {
            if (PendingException != null)
            {
                return;
            }
            ValueBuffer.Append(q);
        }

        /// <summary>
        /// These parser events are ignored; OnError in particular stores nothing in
        /// PendingException.
        /// </summary>
        public void OnComment(String e)
        {
        }

        public void OnEntityReference(int e, String q)
        {
        }

        public void OnDocType(String e, String[] q)
        {
        }

        public void OnEvdefen(String e)
        {
        }

        public void OnProcessingInstruction(String e)
        {
        }

        public void OnWhitespace(String e)
        {
        }

        public void OnEntityDeclaration(String e, String q)
        {
        }

        public void OnError(String e)
        {
        }

        /// <summary>
        /// For each index below Parser.n(), the path made of CurrentPath plus an attribute segment
        /// from Parser.a(e) is captured. The segment is removed again, so CurrentPath is unchanged
        /// when the loop ends.
        /// </summary>
        protected internal virtual void WriteChildren()
        {
            for (int e = 0; e < Parser.n(); e++)
            {
                CurrentPath.AppendAttribute(Parser.a(e));
                String q = CurrentPath.ToString();
                CurrentPath.EndSegment();
                RepeatSiblings(q, e);
                this.WriteSelectedValue(q, Parser.a(e), Parser.w(e));
            }
        }

        /// <summary>
        /// For an indexed attribute path e, every other index r yields the key e + "[@" +
        /// Parser.a(r) + "=" + Parser.w(r) + "]". When that key is a selector, index q's value is
        /// written under it, so a selector can pick this value by a sibling's pair. Passing true
        /// keeps unselected keys out of the plain columns.
        /// </summary>
        protected internal virtual void RepeatSiblings(String e, int q)
        {
            if (HasIndexedPaths && IndexedPaths.ContainsKey(e))
            {
                for (int r = 0; r < Parser.n(); r++)
                {
                    if (q != r)
                    {
                        String u = "[@" + Parser.a(r) + "=" + Parser.w(r) + "]";
                        String v = e + u;
                        if (PathValues.ContainsKey(v))
                        {
                            WriteValueIfSelected(v, Parser.a(q), Parser.w(q), true);
                        }
                    }
                }
            }
        }

        protected internal virtual void WriteNodeValue(String e)
        {
            WriteNodeContent(e, false);
        }

        /// <summary>
        /// The current path decides the column. A selector path gets its mapped name, and null when
        /// SuppressValue is set. Otherwise the path itself becomes the column name, but only with
        /// StoreValues, a false q and an open row. For a wildcard root path, the last segment is
        /// first replaced by the element name e.
        /// </summary>
        protected internal virtual void WriteNodeContent(String e, bool q)
        {
            String r = CurrentPath.ToString();
            if (!OuterWritten && ContentPaths.GetCount() > 0 && PathBuilder.ContainsPath(ContentPaths, r))
            {
                OuterValue = ValueBuffer.ToString();
            }
            if (HasValueKeys && PathValues.ContainsKey(r))
            {
                ResultWriter.AddPrefixedColumn(r, (String)PathValues.GetValue(r), SuppressValue ? null : ValueBuffer.ToString());
                return;
            }
            if (StoreValues && !q && ResultWriter.HasParent())
            {
                if (HasWildcardPaths && WildcardPaths.Contains(r) && PathBuilder.IsRootPath(r, false))
                {
                    r = PathBuilder.ReplaceLastSegment(r, e, false);
                }
                ResultWriter.AddColumn(r, ValueBuffer.ToString());
            }
        }

        protected internal virtual void WriteSelectedValue(String e, String q, String r)
        {
            WriteValueIfSelected(e, q, r, false);
        }

        /// <summary>
        /// A selector match writes r under the mapped name and returns. Otherwise, with
        /// StoreValues, a false u and an open row, the value is stored under e. For a wildcard path
        /// that begins with the open row's path plus "@", v takes q as the column name; otherwise v
        /// stays null.
        /// </summary>
        protected internal virtual void WriteValueIfSelected(String e, String q, String r, bool u)
        {
            String v = null;
            if (HasValueKeys && PathValues.ContainsKey(e))
            {
                ResultWriter.AddPrefixedColumn(e, (String)PathValues.GetValue(e), r);
                return;
            }
            if (StoreValues && !u && ResultWriter.HasParent())
            {
                if (HasWildcardPaths && e.Contains(XmlStreamBase.WildcardChar))
                {
                    if ((e.StartsWith(ResultWriter.CurrentPath() + "@")))
                    {
                        v = q;
                    }
                    e = StringUtil.CH(e, XmlStreamBase.WildcardChar, "");
                }
                ResultWriter.AddPrefixedColumn(e, v, r);
            }
        }

        /// <summary>
        /// Each buffered row is taken from ResultWriter after EnsureProvider and handed, with the
        /// column index, to the object from Output.Pr(). Output.Pu() is called when no Consumer is
        /// set; otherwise Consumer.RemoveRow receives Output.
        /// </summary>
        protected internal virtual void FlushOutput()
        {
            bool e = false;
            while (ResultWriter.HasRows())
            {
                EnsureProvider();
                ConnectionProperties2 q = this.Output.Pr();
                q.dm(true);
                q.dA(ResultWriter.TakeRow());
                q.dF(ResultWriter.GetColumnIndex());
                e = true;
                if (this.Consumer == null)
                {
                    this.Output.Pu();
                }
                else
                {
                    this.Consumer.RemoveRow(this.Output);
                }
            }
            // The outer-value row goes out only when this call sent no other row, and only after
            // EndDocument or a depth-1 EndElement has set OuterDone.
            if (!e && OuterDone && HasOuterValue)
            {
                ConnectionProperties2 r = this.Output.Pr();
                ResultWriter.AddPrefixedColumn("/@isoutervalue", "@isoutervalue", "true");
                ResultWriter.CompleteNode();
                r.dm(true);
                r.dF(ResultWriter.GetColumnIndex());
                r.dA(ResultWriter.TakeRow());
                if (this.Consumer == null)
                {
                    this.Output.Pu();
                    return;
                }
                this.Consumer.RemoveRow(this.Output);
            }
        }

        /// <summary>
        /// Runs before each row is sent, but the OuterWritten check makes the notifier call through
        /// the "PAGEPROVIDER" object happen at most once. It does not happen at all for a null or
        /// empty OuterValue.
        /// </summary>
        protected internal void EnsureProvider()
        {
            if (!OuterWritten && !StringUtil.IsNullOrEmpty(OuterValue))
            {
                ((IErrorNotifier)this.Output.dH("PAGEPROVIDER")).NotifyError(StringUtil.Yh(ProviderName, OuterValue));
                OuterWritten = true;
            }
        }

        /// <summary>
        /// Cached hits return at once. Otherwise selectors are tried in list order, and the first
        /// that StringUtil.aj matches and that passes the check is cached and returned. A selector
        /// ending in WildcardChar needs as many '/' as e, so "/a/%" is not taken for "/a/b/c".
        /// Misses are not cached and are scanned again on each call.
        /// </summary>
        private String FindWildcardPath(String e)
        {
            if (WildcardMatches.ContainsKey(e))
            {
                return (String)WildcardMatches.GetValue(e);
            }
            for (int q = 0; q < WildcardPaths.GetCount(); q++)
            {
                if (StringUtil.aj((String)WildcardPaths.GetAt(q), e))
                {
                    if (!((String)WildcardPaths.GetAt(q)).EndsWith(XmlStreamBase.WildcardChar) || this.SegmentCountsMatch(e, (String)WildcardPaths.GetAt(q)))
                    {
                        WildcardMatches.Put(e, WildcardPaths.GetAt(q));
                        return (String)WildcardPaths.GetAt(q);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts '/' in each string, starting both counts from -1. "/a/b" and "/a/%" both give 1,
        /// so they match.
        /// </summary>
        private bool SegmentCountsMatch(String e, String q)
        {
            int r = -1;
            int u = -1;
            for (int v = 0; v < e.Length; v++)
            {
                if (e[v] == '/')
                {
                    r++;
                }
            }
            for (int x = 0; x < q.Length; x++)
            {
                if (q[x] == '/')
                {
                    u++;
                }
            }
            return (r == u);
        }

        /// <summary>
        /// Runs only for an indexed path whose suffixes were registered at its start. Each
        /// "path[@…=…]" key that is also a selector gets the element's text, or null when
        /// SuppressValue is set.
        /// </summary>
        private void WriteRepeatedValues(String e)
        {
            if (!HasValueKeys || !HasIndexedPaths || !IndexedPaths.ContainsKey(e))
            {
                return;
            }
            String[] q = RepeatPaths.Lookup(e);
            if (q == null)
            {
                return;
            }
            foreach (String v in q)
            {
                if (PathValues.ContainsKey(v))
                {
                    ResultWriter.AddPrefixedColumn(v, (String)PathValues.GetValue(v), SuppressValue ? null : ValueBuffer.ToString());
                }
            }
        }

        /// <summary>
        /// The ICharSink members forward to Write, Finish and EndDocument; WriteChars passes the
        /// whole array.
        /// </summary>
        public void WriteChars(char[] e)
        {
            this.Write(e, 0, e.Length);
        }

        public void WriteCharRange(char[] e, int q, int r)
        {
            this.Write(e, q, r);
        }

        public void FlushChars()
        {
            Finish();
        }

        public void CloseChars()
        {
            EndDocument();
        }
        public static int OpenTagMode = ColumnFlattener.NullKeep;
        public static int CloseTagMode = ColumnFlattener.NullAsText;
    }
}
