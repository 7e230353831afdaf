/*
 * Acts as the XML parser's callback sink and turns the element stream into rows. Initialize builds
 * XmlWriter around this object and sorts the requested paths into exact root paths and wildcard
 * filter paths. WriteChars or WriteString then feed it text. While StartElement and EndElement
 * run, PathBuilder and ElementStack move in step, records in Store are opened and closed at
 * matching paths, and element and attribute values are saved. Values go under mapped names from
 * AttributeMap or, when writing is enabled, under their own paths. EmitItems sends completed rows
 * to Context or ItemConsumer, and Finish, called last, delivers what remains and raises any error
 * a callback stored in ParseError.
 */
using System;

namespace ODataProvider
{
    internal partial class XmlStream : XmlStreamBase, ICharBufferWriter, IXmlSink
    {
        /// <summary>
        /// Normalized element or attribute path mapped to the output field name; ApplyAttributeMap
        /// fills it.
        /// </summary>
        protected internal ArgumentList AttributeMap;
        /// <summary>
        /// When true, each newly opened record gets a "_repeatpath" field, and records opened from
        /// filter paths also get "_wildcardrepeatpath".
        /// </summary>
        private bool addRepeatPaths;
        /// <summary>
        /// When true, IsEmptyElement stays false, so mapped self-closing elements are saved as
        /// empty text instead of null.
        /// </summary>
        private bool ignoreEmpty;
        protected internal bool IsOuterValue;
        /// <summary>
        /// Parent text buffered when a child element started; pendingDepth holds the parent's
        /// ElementStack depth at that moment.
        /// </summary>
        protected internal string PendingText;
        private int pendingDepth;
        protected internal bool IsEmptyElement;
        protected internal PathBuilder PathBuilder;
        protected internal SqlStringBuilder OutputBuffer;
        protected internal bool HasAttributes;
        protected internal bool HasFilters;
        protected internal bool HasAttributePaths;
        protected internal ArgumentList AttributePaths;
        protected internal bool RootPathSet;
        /// <summary>
        /// Text of the element matched by SkipPaths, written once by EnsurePageSent before the
        /// first row goes out.
        /// </summary>
        protected internal string PendingPage;
        protected internal bool PageSent = false;
        protected internal bool OuterValueWritten = false;
        protected internal IStreamContext Context;
        protected internal ComponentWrapper XmlWriter;
        protected internal IFilterVisitor ItemConsumer;
        private IConstraintVisitor constraintVisitor;
        /// <summary>
        /// Path of the parent of the element being started, read before the child is appended to
        /// PathBuilder.
        /// </summary>
        protected internal string PathKey;
        protected internal string LastRepeatName;
        protected internal string ElementName;
        protected internal bool EnableWriting = true;
        protected internal ItemList3 RootPaths = new ItemList3();
        protected internal ItemList3 FilterPaths = new ItemList3();
        protected internal ItemList3 SkipPaths = new ItemList3();
        protected internal bool CopyAttributes = true;
        private bool preserveWhitespace = true;
        /// <summary>
        /// Format string given to StringUtil.rf together with PendingPage when the page line is
        /// written.
        /// </summary>
        protected internal string PageUrlFormat = "{0}";
        /// <summary>
        /// One entry per open element, pushed and popped together with PathBuilder; it supplies the
        /// depth used for parked text and the names used for "_repeatpath".
        /// </summary>
        protected internal XmlStreamBase.PathStack ElementStack = new XmlStreamBase.PathStack();
        protected internal RecordFlattener Store = new RecordFlattener();
        protected internal SqlStringBuilder ValueBuffer = new SqlStringBuilder();
        protected internal SubstringPool PathFormat = new SubstringPool(2, 1);
        protected internal XmlStreamBase.AttributeConditions AttributeConditions2 = new XmlStreamBase.AttributeConditions();
        protected internal ArgumentList FilterCache = new ArgumentList();
        /// <summary>
        /// Paths of elements seen to contain child elements (the values are empty strings);
        /// EndElement does not save such an element's own text unless its buffer is non-empty.
        /// </summary>
        protected internal ArgumentList EmittedPaths = new ArgumentList();

        /// <summary>
        /// The context is required because every emitted row is obtained from it.
        /// </summary>
        public XmlStream(IStreamContext context)
        {
            if (context == null)
            {
                throw new ConnectorException("XmlStream", "The context must be specified for XmlStream to create items.");
            }
            Context = context;
            PathBuilder = new PathBuilder(PathFormat);
            // This buffer is what constraintVisitor receives at each start and end tag.
            OutputBuffer = PathBuilder.H();
            Store.SetOutputMode(RecordFlattener.OutputAttributes);
        }

        /// <summary>
        /// Must run before any text is written: it creates the parser with this object as callback
        /// target and sorts the paths into RootPaths and FilterPaths.
        /// </summary>
        public virtual void Initialize(ItemList2<string> paths)
        {
            XmlWriter = new ComponentWrapper(this);
            XmlWriter.SetBlocking(false);
            XmlWriter.SetFlagEnabled(false);
            XmlWriter.FindValue("CacheContent=False");
            XmlWriter.FindValue("Charset=" + Encoding);
            XmlWriter.FindValue("StringProcessingOptions=1");
            XmlWriter.FindValue("DisableEvalEntityEvent=True");
            XmlWriter.FindValue("PreserveWhitespace=" + preserveWhitespace.ToString());
            // When paths.Ux() is 0, "/" becomes the only root path and RootPathSet stays false.
            if (paths.Ux() == 0)
            {
                RootPaths.Add("/");
            }
            else
            {
                using (ItemEnumerator<string> current = paths.A())
                {
                    while (current.MoveNext())
                    {
                        string path = XmlStreamBase.NormalizePath(current.Current, true);
                        if (path.IndexOf(XmlStreamBase.WildcardSubstitute) > 0)
                        {
                            FilterPaths.Add(path);
                        }
                        else
                        {
                            RootPaths.Add(path);
                            if (path.Length == 1)
                            {
                                RootPathSet = true;
                            }
                        }
                    }
                }
            }

            Store.Reset();
            PathBuilder.C();
            // Both flags are recomputed from the current AttributeMap and FilterPaths.
            HasAttributes = ((AttributeMap != null && AttributeMap.W() > 0));
            HasFilters = (FilterPaths != null && FilterPaths.N() > 0);
        }

        /// <summary>
        /// Hides the base check: here it only resets XmlWriter, and Flush calls it; WriteChars and
        /// WriteString call base.ValidateMarkup explicitly for the markup test.
        /// </summary>
        public void ValidateMarkup()
        {
            XmlWriter.ResetState();
        }

        public void WriteChars(char[] buffer, int offset, int count)
        {
            ThrowIfError();
            base.ValidateMarkup();
            try
            {
                XmlWriter.R(buffer, offset, count);
            }
            catch (Exception ex)
            {
                if (StringUtil.CJ(ex).Contains("Invalid XML"))
                {
                    // Same error translation as in WriteString: "Invalid XML" becomes a localized
                    // "Expected xml" error, and anything else becomes ConnectorException "500".
                    throw LocalizedErrors.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil.CJ(ex) });
                }
                throw new ConnectorException("500", StringUtil.CJ(ex));
            }
        }

        /// <summary>
        /// Whole-string counterpart of WriteChars, feeding the text through XmlWriter.SetValue.
        /// </summary>
        public void WriteString(string text)
        {
            ThrowIfError();
            base.ValidateMarkup();
            try
            {
                XmlWriter.SetValue(text);
            }
            catch (Exception ex)
            {
                if (StringUtil.CJ(ex).Contains("Invalid XML"))
                {
                    throw LocalizedErrors.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil.CJ(ex) });
                }
                throw new ConnectorException("500", StringUtil.CJ(ex));
            }
        }

        public virtual void Finish()
        {
            // An open record or leftover rows are closed and delivered. Otherwise a document that
            // produced nothing can still emit its outer-value row, but only once.
            if (Store.HasCurrentNode() || Store.HasRows())
            {
                Store.ExitPath();
                EmitItems();
            }
            else if (IsOuterValue && !OuterValueWritten)
            {
                // Set before EmitItems, because EmitItems only builds the outer-value row when
                // this flag is true.
                OuterValueWritten = true;
                Store.ForceExitPath();
                EmitItems();
            }
            Store.Reset();
            ThrowIfError();
        }

        /// <summary>
        /// Flattening, like aggregation further down, is not offered by this class; these members
        /// always throw a ConnectorException.
        /// </summary>
        public virtual KeyValueMap<string, string> GetFlatPairs()
        {
            throw new ConnectorException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual KeyValueMap<string, string> GetFlatMap()
        {
            throw new ConnectorException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual KeyValueMap<string, string> GetFlatItems()
        {
            throw new ConnectorException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual void SetAttributeMap(ArgumentList map)
        {
            ApplyAttributeMap(map, true);
        }

        protected internal void ApplyAttributeMap(ArgumentList map, bool stripIndex)
        {
            // HasAttributes is judged from the map passed in, so a null or empty map turns mapped
            // writing off.
            AttributeMap = ConvertMap(map, LowerCaseNames, stripIndex);
            HasAttributes = (map != null && map.W() > 0);
            if (HasAttributes)
            {
                KeyEnumerator enumerator = AttributeMap.m();
                while (enumerator.OUI())
                {
                    string key = (string)enumerator.OUL();
                    // A key whose last segment carries a condition registers its bare element path
                    // in AttributePaths. Example: in "/a/b[@t=x]" the last '/' is at 2 and "[@"
                    // sits at 2 in the tail, so the cut at 4 gives "/a/b". A "[@" right after the
                    // slash, or only in an earlier segment, registers nothing.
                    if (key.Contains("[@"))
                    {
                        int slash = key.LastIndexOf('/');
                        int condition = StringUtil2.d(key, slash).IndexOf("[@");
                        if (condition > 0)
                        {
                            HasAttributePaths = true;
                            if (AttributePaths == null)
                            {
                                AttributePaths = new ArgumentList();
                            }
                            AttributePaths.S(StringUtil2.d(key, 0, slash + condition), "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turning writing off stops unmapped values only; mapped paths are still written by
        /// SaveFlattenedValue and WriteValue.
        /// </summary>
        public void SetWritingEnabled(bool enabled)
        {
            EnableWriting = enabled;
        }

        public virtual void SetAggregate(bool aggregate)
        {
            throw new ConnectorException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        public virtual void SetAggregateMap(ArgumentList map)
        {
            throw new ConnectorException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        public virtual void AppendText(string text)
        {
            if (ParseError != null)
            {
                return;
            }
            try
            {
                ValueBuffer.OGI(text);
            }
            catch (Exception ex)
            {
                ParseError = ex;
            }
        }

        public virtual void StartElement(string namespaceUri, string name, string qualifiedName, bool isEmpty)
        {
            if (ParseError != null)
            {
                return;
            }
            // Text already buffered for the parent is parked with the parent's depth so that the
            // child's text starts from an empty buffer; RestorePendingText brings it back when the
            // child ends.
            if (ValueBuffer.W() > 0)
            {
                PendingText = ValueBuffer.ToString();
                pendingDepth = ElementStack.Depth();
                ValueBuffer.C(0);
            }
            if (ignoreEmpty)
            {
                IsEmptyElement = false;
            }
            else
            {
                IsEmptyElement = isEmpty;
            }
            try
            {
                int colon = name.IndexOf(':');
                if (colon > 0)
                {
                    ElementName = StringUtil2.d(name, colon + 1);
                }
                else
                {
                    ElementName = name;
                }
                // ElementStack is pushed before PathBuilder is extended, so the bookkeeping below
                // still sees the parent's path.
                ElementStack.Push(ElementName);
                string path = null;
                // Unless this child directly follows parked parent text, the parent's path is
                // marked in EmittedPaths so that EndElement treats the parent as a container.
                if (PendingText == null || ElementStack.Depth() != pendingDepth + 1)
                {
                    PathKey = PathBuilder.ToString();
                    if (!EmittedPaths.Contains(PathKey))
                    {
                        EmittedPaths.S(PathKey, "");
                    }
                    // Under a filter record, a path built from PathKey and LastRepeatName is
                    // marked as well, so the concrete repeating element is known as a container.
                    if (HasFilters && PathBuilder.S(Store.GetCurrentPath(), PathKey) && PathBuilder.y(PathKey, false))
                    {
                        path = StringUtil2.d(PathKey, 0, PathKey.Length - 1) + LastRepeatName;
                        EmittedPaths.S(path, "");
                    }
                }
                else if (isEmpty && EmittedPaths.ContainsKey(PathBuilder.ToString()))
                {
                    EmittedPaths.Remove(PathBuilder.ToString());
                }
                // With RootPathSet, the first top-level element opens a record at "/" when none is
                // open and PathBuilder.j() is 0.
                if (RootPathSet && !Store.HasCurrentNode() && PathBuilder.j() == 0)
                {
                    Store.EnterPath("/");
                }
                PathBuilder.l(ElementName);
                path = PathBuilder.ToString();
                // The start tag's attribute conditions are recorded here; WriteConditionValues
                // reads them at the matching EndElement, before they are removed.
                if (HasAttributePaths && AttributePaths.ContainsKey(path))
                {
                    AttributeConditions2.AddConditions(path, XmlWriter);
                }
                if (HasFilters)
                {
                    string filterPath = FindFilterPath(path);
                    // A filter path other than the current record path closes the previous record
                    // (its rows are emitted) and opens a new one at the filter path.
                    if (!StringUtil.Nm(filterPath) && !PathBuilder.S(Store.GetCurrentPath(), filterPath))
                    {
                        EmitItems();
                        Store.EnterPath(filterPath);
                        if (addRepeatPaths)
                        {
                            SqlStringBuilder repeatPath = new SqlStringBuilder();
                            for (int i = 0; i < ElementStack.Depth(); i++)
                            {
                                repeatPath.OGI("/").OGI(ElementStack.NameAt(i));
                            }
                            // "_repeatpath" joins the open element names, for example
                            // "/feed/entry"; "_wildcardrepeatpath" is derived from the filter path
                            // through StringUtil.Ty.
                            Store.AddFieldWithPrefix(filterPath + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
                            Store.AddFieldWithPrefix(filterPath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", StringUtil.Ty(filterPath, "%", "*"));
                        }
                        // The element's concrete name is kept so that later starts can build its
                        // container path.
                        PathBuilder.Q(filterPath);
                        LastRepeatName = ElementName;
                    }
                }
                if (RootPaths.Contains(path))
                {
                    // Reaching a root path emits the rows of the previous record before the new
                    // record opens here.
                    EmitItems();
                    if (addRepeatPaths && !PathBuilder.S(Store.GetCurrentPath(), path))
                    {
                        Store.EnterPath(path);
                        Store.AddFieldWithPrefix(path + "[_repeatpath]", "_repeatpath", path);
                    }
                    else
                    {
                        Store.EnterPath(path);
                    }
                }
                if (CopyAttributes)
                {
                    WriteAttributes();
                }
                if (constraintVisitor != null)
                {
                    // The visitor sees OutputBuffer at each start tag and again, with the element
                    // text, at its end tag.
                    constraintVisitor.VisitConstraint(OutputBuffer);
                }
            }
            catch (Exception ex)
            {
                ParseError = ex;
            }
        }

        public virtual void EndElement(string namespaceUri, string name, string qualifiedName, bool isEmpty)
        {
            if (ParseError != null)
            {
                return;
            }
            if (constraintVisitor != null)
            {
                constraintVisitor.VisitConstraintNamed(OutputBuffer, ValueBuffer.ToString());
            }
            if (name.IndexOf(':') > 0)
            {
                ElementName = StringUtil2.d(name, name.IndexOf(':') + 1);
            }
            else
            {
                ElementName = name;
            }
            string path = PathBuilder.ToString();
            bool saved = false;
            // When this element closes the open record, its value is saved first unless it is a
            // container, and then the record exits; saved keeps the common path below from saving
            // it again.
            if (Store.HasCurrentNode() && PathBuilder.S(path, Store.GetCurrentPath()))
            {
                try
                {
                    if (!EmittedPaths.ContainsKey(path))
                    {
                        SaveElementValue(ElementName);
                        WriteConditionValues(path);
                    }
                    Store.ExitPath();
                    saved = true;
                }
                catch (Exception ex)
                {
                    ParseError = ex;
                }
            }
            // The end of the top-level element either saves its value into the whole-document
            // record or marks the outer value as written and emits the rows.
            if (PathBuilder.N() == 1)
            {
                try
                {
                    if (RootPathSet && Store.HasCurrentNode())
                    {
                        SaveElementValue(ElementName);
                        WriteConditionValues(path);
                    }
                    else
                    {
                        OuterValueWritten = true;
                        EmitItems();
                    }
                    // Every early return repeats the same cleanup (ElementStack.Pop,
                    // RemoveConditions, PathBuilder.m) so that the path, the element stack and the
                    // conditions stay in step.
                    IsEmptyElement = false;
                    ValueBuffer.C(0);
                    ElementStack.Pop();
                    if (HasAttributePaths && AttributePaths.ContainsKey(path))
                    {
                        AttributeConditions2.RemoveConditions(path);
                    }
                    PathBuilder.m();
                    return;
                }
                catch (Exception ex)
                {
                    ParseError = ex;
                }
            }
            else if (HasFilters && PathBuilder.y(path, false))
            {
                // For a repeating element under a filter, the repeat path from PathBuilder.m(path,
                // ElementName, false) is looked up in EmittedPaths; if it is marked as a
                // container, its own value is not saved.
                string repeatPath = PathBuilder.m(path, ElementName, false);
                if (EmittedPaths.ContainsKey(repeatPath))
                {
                    RestorePendingText();
                    ElementStack.Pop();
                    if (HasAttributePaths && AttributePaths.ContainsKey(path))
                    {
                        AttributeConditions2.RemoveConditions(path);
                    }
                    PathBuilder.m();
                    return;
                }
            }
            else if (EmittedPaths.ContainsKey(path))
            {
                // A marked element that still has text is unmarked and saved like a leaf, so text
                // mixed with children is kept; with an empty buffer it is treated as a container
                // only.
                if (ValueBuffer.W() != 0)
                {
                    EmittedPaths.Remove(path);
                }
                else
                {
                    RestorePendingText();
                    ElementStack.Pop();
                    if (HasAttributePaths && AttributePaths.ContainsKey(path))
                    {
                        AttributeConditions2.RemoveConditions(path);
                    }
                    PathBuilder.m();
                    return;
                }
            }

            try
            {
                if (!saved)
                {
                    SaveElementValue(ElementName);
                    WriteConditionValues(path);
                }
            }
            catch (Exception ex)
            {
                ParseError = ex;
            }
            IsEmptyElement = false;
            // The buffer is cleared before RestorePendingText, so parked parent text returns into
            // an empty buffer. The restore comes before Pop because it compares the current depth
            // with pendingDepth + 1, the child's depth.
            ValueBuffer.C(0);
            RestorePendingText();
            ElementStack.Pop();
            if (HasAttributePaths && AttributePaths.ContainsKey(path))
            {
                AttributeConditions2.RemoveConditions(path);
            }
            PathBuilder.m();
        }

        /// <summary>
        /// Restores the parent text parked in StartElement when its child ends; a deeper element
        /// ending leaves it parked.
        /// </summary>
        private void RestorePendingText()
        {
            if (PendingText != null && ElementStack.Depth() == pendingDepth + 1)
            {
                ValueBuffer.OGI(PendingText);
                PendingText = null;
            }
        }

        public void AddAttribute(string name, string value)
        {
            if (ParseError != null)
            {
                return;
            }
            // Attribute values reported this way are appended to the element's text buffer.
            ValueBuffer.OGI(value);
        }

        public void OnComment(string text)
        {
        }

        public void OnIgnorableWhitespace(int count, string text)
        {
        }

        public void OnDeclaration(string name, string[] values)
        {
        }

        public void OnDocumentType(string text)
        {
        }

        public void OnEvdefen(string text)
        {
        }

        public void OnStartDocument(string text)
        {
        }

        public void OnPreserveSpace(string name, string value)
        {
        }

        public void OnEndDocument(string text)
        {
        }

        /// <summary>
        /// For each attribute of the current start tag, reads its path between PathBuilder.o and
        /// PathBuilder.m, offers it to WriteConditionalAttributes and then writes it through
        /// WriteElement.
        /// </summary>
        protected internal virtual void WriteAttributes()
        {
            for (int i = 0; i < XmlWriter.H(); i++)
            {
                PathBuilder.o(XmlWriter.GetHeaderName(i));
                string path = PathBuilder.ToString();
                PathBuilder.m();
                WriteConditionalAttributes(path, i);
                WriteElement(path, XmlWriter.GetHeaderName(i), XmlWriter.GetHeaderOwner(i));
            }
        }

        protected internal virtual void WriteConditionalAttributes(string path, int index)
        {
            if (!HasAttributePaths || !AttributePaths.ContainsKey(path))
            {
                return;
            }
            for (int i = 0; i < XmlWriter.H(); i++)
            {
                if (index != i)
                {
                    string condition = "[@" + XmlWriter.GetHeaderName(i) + "=" + XmlWriter.GetHeaderOwner(i) + "]";
                    string conditionPath = path + condition;
                    if (AttributeMap.ContainsKey(conditionPath))
                    {
                        WriteValue(conditionPath, XmlWriter.GetHeaderName(index), XmlWriter.GetHeaderOwner(index), true);
                    }
                }
            }
        }

        protected internal virtual void SaveElementValue(string name)
        {
            SaveFlattenedValue(name, false);
        }

        protected internal virtual void SaveFlattenedValue(string name, bool skipUnmapped)
        {
            string path = PathBuilder.ToString();
            // The first element matching SkipPaths supplies the page text, until the page line has
            // been sent.
            if (!PageSent && SkipPaths.N() > 0 && PathBuilder.l(SkipPaths, path))
            {
                PendingPage = ValueBuffer.ToString();
            }
            if (HasAttributes && AttributeMap.ContainsKey(path))
            {
                // Mapped paths are saved under their mapped name, with null for an element
                // reported empty.
                Store.AddFieldWithPrefix(path, (string)AttributeMap.B(path), IsEmptyElement ? null : ValueBuffer.ToString());
            }
            else if (EnableWriting && !skipUnmapped && Store.HasCurrentNode())
            {
                // Unmapped values are saved only while writing is enabled, skipUnmapped is false
                // and a record is open; a repeating filter path is first turned into its concrete
                // path.
                if (HasFilters && FilterPaths.Contains(path) && PathBuilder.y(path, false))
                {
                    path = PathBuilder.m(path, name, false);
                }
                Store.AddField(path, ValueBuffer.ToString());
            }
        }

        protected internal virtual void WriteElement(string path, string name, string value)
        {
            WriteValue(path, name, value, false);
        }

        protected internal virtual void WriteValue(string path, string name, string value, bool conditional)
        {
            string fieldName = null;
            // Mapped paths win in both modes; conditional writes (from WriteConditionalAttributes)
            // never fall through to the unmapped branch.
            if (HasAttributes && AttributeMap.ContainsKey(path))
            {
                Store.AddFieldWithPrefix(path, (string)AttributeMap.B(path), value);
            }
            else if (EnableWriting && !conditional && Store.HasCurrentNode())
            {
                if (HasFilters && path.Contains(XmlStreamBase.WildcardSubstitute))
                {
                    // An attribute of the record element itself keeps its attribute name as the
                    // field name; other wildcard paths get a null name.
                    if (path.StartsWith(Store.GetCurrentPath() + "@"))
                    {
                        fieldName = name;
                    }
                    path = StringUtil.Ty(path, XmlStreamBase.WildcardSubstitute, "");
                }
                Store.AddFieldWithPrefix(path, fieldName, value);
            }
        }

        protected internal virtual void EmitItems()
        {
            bool emitted = false;
            while (Store.HasRows())
            {
                // The page line is written before the first row, so page information precedes the
                // items it belongs to.
                EnsurePageSent();
                DataRow2 row = Context.ph();
                row.DI(true);
                row.Dn(Store.TakeRow());
                row.DY(Store.GetColumnMap());
                emitted = true;
                if (ItemConsumer == null)
                {
                    Context.pY();
                }
                else
                {
                    ItemConsumer.VisitExpression(Context);
                }
            }
            // When nothing was emitted but the outer value is due, one row holding only
            // "@isoutervalue" = "true" is built after a forced exit and sent the same way.
            if (!emitted && OuterValueWritten && IsOuterValue)
            {
                DataRow2 outerRow = Context.ph();
                Store.AddFieldWithPrefix("/@isoutervalue", "@isoutervalue", "true");
                Store.ForceExitPath();
                outerRow.DI(true);
                outerRow.DY(Store.GetColumnMap());
                outerRow.Dn(Store.TakeRow());
                if (ItemConsumer == null)
                {
                    Context.pY();
                }
                else
                {
                    ItemConsumer.VisitExpression(Context);
                }
            }
        }

        protected internal void EnsurePageSent()
        {
            // Writes the page text once, formatted through PageUrlFormat, to the object that
            // Context.DV returns for "PAGEPROVIDER", cast to ITextWriter.
            if (!PageSent && !StringUtil.Nm(PendingPage))
            {
                ((ITextWriter)Context.DV("PAGEPROVIDER")).WriteTextLine(StringUtil.rf(PageUrlFormat, PendingPage));
                PageSent = true;
            }
        }

        /// <summary>
        /// Returns the first filter path that StringUtil.II accepts for the given path; a filter
        /// ending in the wildcard must also have the same depth. Hits are cached in FilterCache,
        /// and misses return null without caching.
        /// </summary>
        private string FindFilterPath(string path)
        {
            if (FilterCache.ContainsKey(path))
            {
                return (string)FilterCache.B(path);
            }
            for (int i = 0; i < FilterPaths.N(); i++)
            {
                if (StringUtil.II((string)FilterPaths.N(i), path))
                {
                    if (!((string)FilterPaths.N(i)).EndsWith(XmlStreamBase.WildcardSubstitute) || HasSameDepth(path, (string)FilterPaths.N(i)))
                    {
                        FilterCache.S(path, FilterPaths.N(i));
                        return (string)FilterPaths.N(i);
                    }
                }
            }
            return (string)null;
        }

        /// <summary>
        /// Compares slash counts. "/a/b" and "/a/%" both count 1 and match; "/a/b/c" counts 2 and
        /// does not match "/a/%".
        /// </summary>
        private bool HasSameDepth(string path, string otherPath)
        {
            int depth = -1;
            int otherDepth = -1;
            for (int i = 0; i < path.Length; i++)
            {
                if (path[i] == '/')
                {
                    depth++;
                }
            }
            for (int i = 0; i < otherPath.Length; i++)
            {
                if (otherPath[i] == '/')
                {
                    otherDepth++;
                }
            }
            return depth == otherDepth;
        }

        private void WriteConditionValues(string path)
        {
            // At element end, the element's text is written under the mapped name of each of its
            // attribute conditions, for example "/a/b[@t=x]", with null for an empty element.
            if (!HasAttributes || !HasAttributePaths || !AttributePaths.ContainsKey(path))
            {
                return;
            }
            string[] conditions = AttributeConditions2.GetConditions(path);
            if (conditions == null)
            {
                return;
            }
            for (int i = 0; i < conditions.Length; i++)
            {
                if (AttributeMap.ContainsKey(conditions[i]))
                {
                    Store.AddFieldWithPrefix(conditions[i], (string)AttributeMap.B(conditions[i]), (string)(IsEmptyElement ? null : ValueBuffer.ToString()));
                }
            }
        }

        public void WriteCharsAll(char[] buffer)
        {
            WriteChars(buffer, 0, buffer.Length);
        }

        public void WriteCharRange(char[] buffer, int offset, int count)
        {
            WriteChars(buffer, offset, count);
        }

        /// <summary>
        /// Flush resets the parser through this class's ValidateMarkup rather than pushing any
        /// output.
        /// </summary>
        public void Flush()
        {
            ValidateMarkup();
        }

        public void Close()
        {
            Finish();
        }

        public static int DefaultOption = RecordFlattener.DuplicateAsList;

        public static int DefaultMode = RecordFlattener.DuplicateJoined;
    }
}
