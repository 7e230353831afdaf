/*
 * Turns XML parse events into flat records. Inside each record it pairs a key element (ArrayName)
 * with a value element (ObjectPath), and it captures markup nested below the object element as one
 * value. Characters go through WriteChars to XmlWriter, whose callbacks StartElement, AppendText,
 * AddAttribute and EndElement track the path in PathBuilder. A record is opened in Store when an
 * element matches RootPath and closed when that element ends, and EmitItems hands finished rows on
 * at both points. Callbacks never throw: the first exception is kept in ParseError and raised on
 * the next WriteChars or in Finish, which should come last.
 */
using System;

namespace ODataProvider
{
    internal partial class JsonStream2 : XmlStreamBase, ICharBufferWriter, IXmlSink
    {
        protected internal string RootPath;
        protected internal string ArrayName;
        protected internal string ObjectPath;
        protected internal ArgumentList ValueMap;
        /// <summary>
        /// Gates WriteAttributeValues in StartElement; while false, attributes of started elements
        /// are not written anywhere.
        /// </summary>
        protected internal bool EmitEnabled;
        protected internal RecordFlattener Store;
        protected internal SqlStringBuilder ValueBuffer;
        /// <summary>
        /// Taken from the isEmpty flag of StartElement so that a self-closing element is written as
        /// null rather than as empty text; every EndElement clears it again.
        /// </summary>
        protected internal bool ValueIsNull;
        /// <summary>
        /// Holds markup captured below the object element; while it is not empty, WriteValue skips
        /// key/value pairing unless elementStack.IsCurrentEmpty() holds.
        /// </summary>
        private ElementStack2 elementStack;
        protected internal PathBuilder PathBuilder;
        protected internal string CurrentName;
        protected internal bool HasAttributes;
        /// <summary>
        /// When set, the matching RootPath, ArrayName or ObjectPath is tested as a pattern
        /// (StringUtil.Nk or MatchRootPath) in addition to the direct PathBuilder.S comparison.
        /// </summary>
        private bool rootIsPattern;
        private bool arrayIsPattern;
        private bool objectIsPattern;
        /// <summary>
        /// Maps concrete paths that MatchRootPath accepted to RootPath; rejected paths are not
        /// stored, so they are tested again on every element.
        /// </summary>
        protected internal ArgumentList FilterCache;
        /// <summary>
        /// Key text from the last ArrayName element, waiting for its value from an ObjectPath
        /// element; FlushPendingField writes the pair and clears both fields.
        /// </summary>
        private string pendingKey;
        private string pendingValue;
        private string pendingKeyPath;
        /// <summary>
        /// -1 while no object element is open in the current record, 0 at the object element, and
        /// one higher for each element opened below it.
        /// </summary>
        private int nestingLevel;
        protected internal string ObjectName;
        protected internal IStreamContext Context;
        protected internal ComponentWrapper XmlWriter;
        protected internal IFilterVisitor ItemConsumer;
        public void WriteChars(char[] buffer, int offset, int count)
        {
            // Raising a stored callback error first keeps further input from being parsed after a
            // failure.
            ThrowIfError();
            ValidateMarkup();
            try
            {
                XmlWriter.R(buffer, offset, count);
            }
            catch (Exception ex)
            {
                // Parser messages containing "Invalid XML" become a localized error saying JSON
                // was expected; any other failure is wrapped as a ConnectorException with code
                // "500".
                if (StringUtil.CJ(ex).Contains("Invalid XML"))
                {
                    throw LocalizedErrors.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.CJ(ex) });
                }
                throw new ConnectorException("500", StringUtil.CJ(ex));
            }
        }

        public void Finish()
        {
            // Store is reset before the error check, so its state is cleared even when Finish then
            // throws the stored error.
            Store.Reset();
            ThrowIfError();
        }

        public virtual void SetAttributeMap(ArgumentList map)
        {
            // Keys pass through ConvertNames so they match paths as PathBuilder prints them;
            // HasAttributes is judged from the map passed in, and a null map leaves it false.
            ValueMap = ConvertNames(map);
            HasAttributes = (map != null && map.W() > 0);
        }

        public virtual void AppendText(string text)
        {
            // Once ParseError is set, later text is dropped, so the error reported is the first
            // one.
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

        /// <summary>
        /// The attribute value is appended to the element's text buffer, so it becomes part of the
        /// value written at EndElement.
        /// </summary>
        public void AddAttribute(string name, string value)
        {
            AppendText(value);
        }

        private void SetCurrentName(string name)
        {
            // Only a colon after the first character counts as a prefix separator; a name such as
            // ":x" is kept whole.
            int colon = name.IndexOf(':');
            if (colon > 0)
            {
                CurrentName = StringUtil2.d(name, colon + 1);
                return;
            }
            CurrentName = name;
        }

        /// <summary>
        /// For each index below XmlWriter.H(), writes the value from GetHeaderOwner at the path
        /// built by PathBuilder.o with the GetHeaderName result, then calls PathBuilder.m before
        /// the next one. While markup is being captured, the same pairs also go into elementStack.
        /// </summary>
        private void WriteAttributeValues()
        {
            bool collect = !elementStack.IsEmpty();
            int count = XmlWriter.H();
            for (int i = 0; i < count; i++)
            {
                string name = XmlWriter.GetHeaderName(i);
                string value = XmlWriter.GetHeaderOwner(i);
                if (collect)
                {
                    elementStack.AddAttributeAll(name, value);
                }
                PathBuilder.o(name);
                WriteValue(PathBuilder.ToString(), value);
                PathBuilder.m();
            }
        }

        public virtual void StartElement(string namespaceUri, string name, string qualifiedName, bool isEmpty)
        {
            if (ParseError != null)
            {
                return;
            }
            // Text left from the previous element is discarded so this element's value starts
            // empty.
            ValueBuffer.C(0);
            ValueIsNull = isEmpty;
            try
            {
                SetCurrentName(name);
                PathBuilder.l(CurrentName);
                string path = PathBuilder.ToString();
                if (Store.HasCurrentNode())
                {
                    // Reaching the object element resets the nesting count to 0; deeper elements
                    // raise it, and elements seen while it is -1 leave it unchanged.
                    if ((objectIsPattern && StringUtil.Nk(ObjectPath, path, true)) || PathBuilder.S(path, ObjectPath))
                    {
                        ObjectName = CurrentName;
                        nestingLevel = 0;
                    }
                    else if (nestingLevel >= 0)
                    {
                        nestingLevel++;
                    }
                    // The first element below the object element starts a capture rooted at its
                    // path, labelled with ObjectName, so everything beneath it ends up as one
                    // value.
                    if (elementStack.IsEmpty() && nestingLevel > 0)
                    {
                        elementStack.Push(path);
                        elementStack.AddElementAll(ObjectName);
                    }
                }
                else
                {
                    bool matches;
                    if (rootIsPattern)
                    {
                        // With a pattern root, the concrete path is replaced by RootPath when
                        // MatchRootPath accepts it and by an empty string when it does not, before
                        // the comparison.
                        path = MatchRootPath(path);
                        matches = PathBuilder.S(path, RootPath);
                    }
                    else
                    {
                        matches = PathBuilder.S(path, RootPath);
                    }
                    if (matches)
                    {
                        // Rows left from an earlier record are emitted first; the new record then
                        // opens at this path with no object element yet.
                        EmitItems();
                        Store.EnterPath(path);
                        nestingLevel = -1;
                    }
                }
                // Every element started during a capture, including the capture root itself, is
                // added to elementStack.
                if (!elementStack.IsEmpty())
                {
                    elementStack.AddElementAll(name);
                }
                if (EmitEnabled)
                {
                    WriteAttributeValues();
                }
            }
            catch (Exception ex)
            {
                ParseError = ex;
            }
        }

        public void EndElement(string namespaceUri, string name, string qualifiedName, bool isEmpty)
        {
            if (ParseError != null)
            {
                return;
            }
            try
            {
                string subtree = null;
                // When the capture returns to its root, the serialized subtree becomes this
                // element's value and the capture ends.
                if (!elementStack.IsEmpty())
                {
                    elementStack.SetTextAll(ValueBuffer.ToString());
                    elementStack.AscendAll();
                    if (elementStack.IsCurrentEmpty())
                    {
                        subtree = elementStack.GetCurrentValue();
                        elementStack.Pop();
                    }
                }
                // The path is read before PathBuilder.m runs at the end, so the value lands on the
                // ending element's own path.
                string path = PathBuilder.ToString();
                SetCurrentName(name);
                // Order of precedence: a captured subtree, then null for an element reported empty
                // at start, then the buffered text.
                if (subtree != null)
                {
                    WriteValue(path, subtree);
                }
                else if (ValueIsNull)
                {
                    WriteValue(path, null);
                }
                else
                {
                    WriteValue(path, ValueBuffer.ToString());
                }
                if (Store.HasCurrentNode())
                {
                    // The record closes when this element's path matches the record path, either
                    // through the pattern root or directly.
                    bool patternMatch = rootIsPattern && PathBuilder.l(Store.GetCurrentPath(), MatchRootPath(path), false);
                    bool exactMatch = PathBuilder.S(Store.GetCurrentPath(), path);
                    if (patternMatch || exactMatch)
                    {
                        // The pending key is forced out before the record closes, so a key whose
                        // value never arrived is still stored, with a null value.
                        FlushPendingField(true);
                        Store.ExitPath();
                        EmitItems();
                        nestingLevel = -1;
                    }
                    else if (nestingLevel >= 0)
                    {
                        nestingLevel--;
                    }
                }
                // Resetting here keeps the next sibling from inheriting this element's null flag
                // or text.
                ValueIsNull = false;
                ValueBuffer.C(0);
                PathBuilder.m();
            }
            catch (Exception ex)
            {
                ParseError = ex;
            }
        }

        /// <summary>
        /// These parser events carry nothing the records need and are ignored.
        /// </summary>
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

        public void OnEndDocument(string text)
        {
        }

        public void OnComment(string text)
        {
        }

        public void OnPreserveSpace(string name, string value)
        {
        }

        /// <summary>
        /// Stores pendingKey with pendingValue under pendingKeyPath + "/" + pendingKey; without
        /// force it waits until a value exists. Example: key "Name", value "Bob", pendingKeyPath
        /// "/r/o" gives field path "/r/o/Name" named "Name" with value "Bob".
        /// </summary>
        protected internal void FlushPendingField(bool force)
        {
            bool ready = pendingValue != null | force;
            if (pendingKey != null & ready)
            {
                Store.AddFieldWithPrefix(pendingKeyPath + "/" + pendingKey, pendingKey, pendingValue);
                pendingKey = null;
                pendingValue = null;
            }
        }

        protected internal virtual void WriteCurrentValue()
        {
            // Writes the buffered text at the current path, or null when the element was reported
            // empty.
            WriteValue(PathBuilder.ToString(), (string)(ValueIsNull ? null : ValueBuffer.ToString()));
        }

        protected internal virtual void WriteValue(string path, string value)
        {
            // Mapped paths always go straight to Store under their mapped name, whether or not a
            // record or capture is active.
            if (HasAttributes && ValueMap.ContainsKey(path))
            {
                Store.AddFieldWithPrefix(path, (string)ValueMap.B(path), value);
                return;
            }
            if (Store.HasCurrentNode() && (elementStack.IsEmpty() || elementStack.IsCurrentEmpty()))
            {
                bool isKey = (arrayIsPattern && StringUtil.Nk(ArrayName, path, true)) || PathBuilder.S(path, ArrayName);
                bool isValue = (objectIsPattern && StringUtil.Nk(ObjectPath, path, true)) || PathBuilder.S(path, ObjectPath);
                // A new key forces out the previous pair first, so an earlier key without a value
                // is stored with null. Example: key "A", value "1", key "B" stores A=1 when B
                // arrives. With a pattern object path the field path uses ObjectPath rather than
                // the concrete path.
                if (isKey)
                {
                    FlushPendingField(true);
                    pendingKey = value;
                    pendingKeyPath = objectIsPattern ? ObjectPath : path;
                }
                else if (isValue)
                {
                    // If a value is already pending for the current key, that pair is stored
                    // before the new value is held.
                    FlushPendingField(false);
                    pendingValue = value;
                }
            }
        }

        /// <summary>
        /// For each row left in Store, takes it with TakeRow and the column map with GetColumnMap,
        /// attaches both to the object from Context.ph(), and passes it on through
        /// ItemConsumer.VisitExpression, or through Context.pY() when no consumer is set. With no
        /// rows, nothing is called.
        /// </summary>
        private void EmitItems()
        {
            while (Store.HasRows())
            {
                DataRow2 row = Context.ph();
                row.DI(true);
                row.Dn(Store.TakeRow());
                row.DY(Store.GetColumnMap());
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

        /// <summary>
        /// Returns RootPath when StringUtil.Nk accepts the path against it and, if RootPath ends in
        /// WildcardSubstitute, PathBuilder.l agrees as well; otherwise returns an empty string.
        /// Accepted paths are cached in FilterCache.
        /// </summary>
        private string MatchRootPath(string path)
        {
            if (FilterCache.ContainsKey(path))
            {
                return (string)FilterCache.B(path);
            }
            if (StringUtil.Nk(RootPath, path, true) && (!RootPath.EndsWith(XmlStreamBase.WildcardSubstitute) || PathBuilder.l(path, RootPath, false)))
            {
                FilterCache.S(path, RootPath);
                return RootPath;
            }
            return "";
        }

        public void WriteCharsAll(char[] buffer)
        {
            WriteChars(buffer, 0, buffer.Length);
        }

        public void WriteCharRange(char[] buffer, int offset, int count)
        {
            WriteChars(buffer, offset, count);
        }

        public void Flush()
        {
        }

        /// <summary>
        /// Closing the sink runs Finish, so it resets Store and raises any stored parse error.
        /// </summary>
        public void Close()
        {
            Finish();
        }
    }
}
