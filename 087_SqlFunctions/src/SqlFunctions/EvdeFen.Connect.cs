/*
 * Holds three small helpers and a path-to-rows flattener. XPathJsonBuilder grows a forest of
 * JsonNode3 nodes from path strings with optional bracketed numeric indexes; each AddXPath call
 * walks the path from the root list, reusing nodes with matching names and creating missing ones,
 * and ToString renders the roots. OutputNodeBuilder keeps a stack of OutputPathNode objects driven
 * by EnterPath and PopPath; AddColumn maps each value path to a column index and writes into the
 * current node's row. When the stack returns to its root, the node tree is flattened into
 * pendingRows, which DequeueRow hands out in order. ErrorMessageProvider swaps message text for a
 * stored translation under one culture, and WrappingTextWriter forwards writes to an inner writer.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Calls are not independent: every AddXPath call reuses nodes made by earlier calls whose
    /// names match, so values for "/a/x" and "/a/y" end up under one "a" root.
    /// </summary>
    internal class XPathJsonBuilder
    {
        /// <summary>
        /// Root nodes are matched by X() against the first non-empty segment of a path. A new root
        /// is appended only when no existing root matches.
        /// </summary>
        private ObjectList rootNodes;
        /// <summary>
        /// Walking cursor for a single AddXPath call, also moved by AddIndexedNode. While it is
        /// null, the next segment is looked up among rootNodes instead of among a node's children.
        /// </summary>
        private JsonNode3 currentNode;
        protected internal bool useRowArrays;
        protected internal bool parseJsonValues;
        /// <summary>
        /// When set, a repeated path whose node already has children is cleared with d() and
        /// rewritten. An embedded JSON value also first removes the old subtree through RemovePath.
        /// </summary>
        protected internal bool overwriteDuplicates;
        /// <summary>
        /// Passed to every root's i() call in ToString.
        /// </summary>
        protected internal bool writeEmptyValues = true;
        private TextBuilder output = new TextBuilder();
        private char quoteChar = '"';
        private string lastPath = "";
        protected internal TextBuilder scratchBuffer = new TextBuilder(1024);
        protected internal TypedList<int> pendingIndexes = new TypedList<int>();

        public XPathJsonBuilder()
        {
            rootNodes = new ObjectList();
        }

        public void SetWriteEmptyValues(bool value)
        {
            writeEmptyValues = value;
        }

        public void SetRowArrayMode(bool value)
        {
            useRowArrays = value;
        }

        /// <summary>
        /// Uses data kind x. With parseJsonValues on, x is the only kind whose bracketed text is
        /// expanded into nodes.
        /// </summary>
        public void AddValue(string xpath, string value)
        {
            AddXPath(xpath, value, JsonNodeKind<JsonNode3>.x);
        }

        /// <summary>
        /// Every exit, normal or by exception, clears currentNode in the finally block. A
        /// ProviderException from any step is rethrown as a LocalizedException; other exception
        /// types pass through unchanged.
        /// </summary>
        public void AddXPath(string xpath, string value, int dataType)
        {
            try
            {
                // Comma handling applies only when StringUtil2.ge(value) is false. Kind cwk drops
                // every comma, so "1,234" becomes "1234". Kind E decides by position, see below.
                if (!StringUtil2.ge(value))
                {
                    if (dataType == JsonNodeKind<JsonNode3>.cwk && value.Contains(","))
                    {
                        value = value.Replace(",", "");
                    }
                    else if (dataType == JsonNodeKind<JsonNode3>.E && value.Contains(","))
                    {
                        // If the first comma comes before the first period, commas are grouping
                        // marks: "1,234.5" becomes "1234.5". Otherwise periods are dropped and the
                        // comma becomes the decimal point: "1.234,5" becomes "1234.5". With no
                        // period at all, IndexOf(".") is -1, so the else branch runs and "12,5"
                        // becomes "12.5".
                        if (value.IndexOf(",") < value.IndexOf("."))
                        {
                            value = value.Replace(",", "");
                        }
                        else
                        {
                            value = value.Replace(".", "");
                            value = value.Replace(",", ".");
                        }
                    }
                }
                // Text of kind x that starts with '[' or '{' after trimming is parsed rather than
                // stored. The exact text "[]" is not expanded. It falls through and is kept as
                // trimmed text by the nodeValue step further down.
                if (parseJsonValues && (dataType == JsonNodeKind<JsonNode3>.x))
                {
                    if (value != null && value.Trim().Length > 0 && (value.Trim()[0] == '[' || value.Trim()[0] == '{'))
                    {
                        // Removing first makes the expanded value replace the earlier content at
                        // this path instead of merging into it.
                        if (overwriteDuplicates)
                        {
                            RemovePath(xpath);
                        }
                        if (!value.Trim().Equals("[]"))
                        {
                            IJsonNavigator navigator = new IJsonNavigator();
                            navigator.m("StringProcessingOptions=1");
                            navigator.i(value);
                            navigator.w();
                            // AddJsonNode calls back into AddXPath with a mapped data kind for
                            // each element it does not descend into. The return then skips storing
                            // the raw text here.
                            AddJsonNode(navigator, "$", xpath);
                            return;
                        }
                    }
                }
                xpath = JsonBase.NormalizeRootPath(xpath);
                if (useRowArrays)
                {
                    xpath = StringUtil2.oT(xpath, "/Row[", "[");
                    xpath = StringUtil2.oT(xpath, "/Row", "[0]");
                }
                // Segments that are empty strings are skipped below, so a leading or doubled
                // separator adds no node.
                string[] segments = StringUtil2.v(xpath, false, '/', true);
                for (int i = 0; i < segments.Length; i++)
                {
                    string segment = segments[i];
                    if (!segment.Equals(""))
                    {
                        // A '/' left inside a segment is kept in the node name as "\/".
                        // NormalizePath in OutputNodeBuilder treats that pair as a literal slash.
                        if (segment.IndexOf('/') >= 0)
                        {
                            segment = segment.Replace("/", "\\/");
                        }
                        bool isLast = (i == segments.Length - 1);
                        // indexes stays {-1} unless a '[' appears after the first character. A
                        // value of -1 in slot 0 is the marker for an unindexed segment throughout
                        // this class and RemovePath.
                        string name = GetElementName(segment);
                        int[] indexes = new int[] { -1 };
                        if (segment.IndexOf('[') > 0)
                        {
                            indexes = ParseIndexes(segment);
                        }
                        // Kind choice for "/a/b[1]/c": a gets C, b gets m because it carries an
                        // index, and c gets n because it is the last segment. An indexed last
                        // segment still gets m, and its value is placed by AddIndexedNode.
                        int nodeType = JsonNodeKind<JsonNode3>.C;
                        if (indexes[0] >= 0)
                        {
                            nodeType = JsonNodeKind<JsonNode3>.m;
                        }
                        else if (isLast)
                        {
                            nodeType = JsonNodeKind<JsonNode3>.n;
                        }
                        // Only the last segment receives the value. Intermediate segments get "".
                        // Bracketed text is stored trimmed so that leading spaces do not hide its
                        // first character.
                        string nodeValue = "";
                        if (isLast)
                        {
                            nodeValue = value;
                            if (!StringUtil2.ge(value) && value.Trim().Length > 0)
                            {
                                if (value.Trim()[0] == '[' || value.Trim()[0] == '{')
                                {
                                    nodeValue = value.Trim();
                                }
                            }
                        }
                        // First segment: reuse the first root with the same X() name, or create
                        // and register one.
                        if (this.currentNode == null)
                        {
                            foreach (object node in this.rootNodes)
                            {
                                if (((JsonNode3)node).X().Equals(name))
                                {
                                    this.currentNode = (JsonNode3)node;
                                    break;
                                }
                            }
                            if (this.currentNode == null)
                            {
                                this.currentNode = new JsonNode3(nodeType, name, "");
                                this.rootNodes.Add(this.currentNode);
                            }
                            if (indexes[0] >= 0)
                            {
                                AddIndexedNode(indexes, isLast, nodeType, nodeValue, dataType);
                            }
                            else if (isLast)
                            {
                                // An existing root receives the value only if it has no children
                                // in P(). Otherwise the value is dropped, even when
                                // overwriteDuplicates is set, because that flag is checked only
                                // for non-root nodes below.
                                if (this.currentNode.P().GetCount() == 0)
                                {
                                    this.currentNode.BB(nodeType);
                                    this.currentNode.Bq(nodeValue);
                                }
                            }
                            else
                            {
                                // A root reached again as an intermediate segment is forced to
                                // kind C, even if an earlier call stored it as kind n.
                                this.currentNode.BB(JsonNodeKind<JsonNode3>.C);
                            }
                        }
                        else
                        {
                            // The first child whose X() equals the name wins. Children with
                            // duplicate names after it are never reached by name.
                            bool found = false;
                            int foundIndex = -1;
                            for (int k = 0; !found && k < this.currentNode.P().GetCount(); k++)
                            {
                                if (this.currentNode.BF(k).X().Equals(name))
                                {
                                    found = true;
                                    foundIndex = k;
                                }
                            }
                            if (!found)
                            {
                                JsonNode3 child;
                                // A new indexed child starts with an empty value, and
                                // AddIndexedNode then builds the slot path beneath it. A new plain
                                // child carries the value and data kind only if it is the last
                                // segment; intermediate ones get kind x.
                                if (nodeType == JsonNodeKind<JsonNode3>.m)
                                {
                                    child = new JsonNode3(JsonNodeKind<JsonNode3>.m, name, "");
                                    this.currentNode.BN(child);
                                    this.currentNode = child;
                                    AddIndexedNode(indexes, isLast, nodeType, nodeValue, dataType);
                                }
                                else
                                {
                                    child = new JsonNode3(nodeType, name, isLast ? nodeValue : "", isLast ? dataType : JsonNodeKind<JsonNode3>.x);
                                    this.currentNode.BN(child);
                                    this.currentNode = child;
                                }
                            }
                            else if (indexes[0] >= 0)
                            {
                                // An existing indexed child becomes the cursor, and AddIndexedNode
                                // converts it to kind m if needed before descending by index.
                                this.currentNode = this.currentNode.BF(foundIndex);
                                AddIndexedNode(indexes, isLast, nodeType, nodeValue, dataType);
                            }
                            else
                            {
                                this.currentNode = this.currentNode.BF(foundIndex);
                                // Repeating a leaf path keeps the first value unless the node has
                                // no children, or overwriteDuplicates is set. In that case d() is
                                // called and kind and value are written again.
                                if (isLast)
                                {
                                    if (this.currentNode.P().GetCount() == 0)
                                    {
                                        this.currentNode.BB(nodeType);
                                        this.currentNode.Bq(nodeValue);
                                    }
                                    else if (overwriteDuplicates)
                                    {
                                        this.currentNode.d();
                                        this.currentNode.BB(nodeType);
                                        this.currentNode.Bq(nodeValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (ProviderException ex)
            {
                // The message keeps the text from ex.Q() after a fixed prefix.
                throw new LocalizedException("Error adding XPath: " + ex.Q());
            }
            finally
            {
                // Cleared on every exit, so the next AddXPath call starts again from the roots.
                this.currentNode = null;
            }
        }

        /// <summary>
        /// d() is called on each root before the list is emptied, and the cursor is reset, so the
        /// next AddXPath starts from an empty root list.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < rootNodes.GetCount(); i++)
            {
                ((JsonNode3)rootNodes.Fetch(i)).d();
            }
            rootNodes.Clear();
            currentNode = null;
            lastPath = null;
            this.output.n(0);
        }

        /// <summary>
        /// Follows the same segment rules as AddXPath but never creates anything. It returns
        /// silently at the first missing name or out-of-range index, and calls d() on the node
        /// reached by the last segment.
        /// </summary>
        private void RemovePath(string xpath)
        {
            xpath = JsonBase.NormalizeRootPath(xpath);
            if (useRowArrays)
            {
                xpath = StringUtil2.oT(xpath, "/Row[", "[");
                xpath = StringUtil2.oT(xpath, "/Row", "[0]");
            }
            string[] segments = StringUtil2.v(xpath, false, '/', true);
            JsonNode3 node = null;
            for (int i = 0; i < segments.Length; i++)
            {
                string segment = segments[i];
                if (!segment.Equals(""))
                {
                    if (segment.IndexOf('/') >= 0)
                    {
                        segment = segment.Replace("/", "\\/");
                    }
                    bool isLast = (i == segments.Length - 1);
                    string name = GetElementName(segment);
                    int[] indexes = new int[] { -1 };
                    if (segment.IndexOf('[') > 0)
                    {
                        indexes = ParseIndexes(segment);
                    }
                    // Indexes on the first segment are not followed. Only non-root segments
                    // descend by index.
                    if (node == null)
                    {
                        foreach (object candidate in this.rootNodes)
                        {
                            if (((JsonNode3)candidate).X().Equals(name))
                            {
                                node = (JsonNode3)candidate;
                                break;
                            }
                        }
                        if (node == null)
                        {
                            return;
                        }
                    }
                    else
                    {
                        bool found = false;
                        int foundIndex = -1;
                        for (int k = 0; !found && k < node.P().GetCount(); k++)
                        {
                            if (node.BF(k).X().Equals(name))
                            {
                                found = true;
                                foundIndex = k;
                            }
                        }
                        if (!found)
                        {
                            return;
                        }
                        node = node.BF(foundIndex);
                        // Each index must be below the current node's child count. For "/a/b[3]",
                        // when b has 3 children, 3 < 3 fails and nothing is removed.
                        if (indexes[0] >= 0)
                        {
                            for (int j = 0; j < indexes.Length; j++)
                            {
                                if (indexes[j] < node.P().GetCount())
                                {
                                    node = node.BF(indexes[j]);
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                    if (isLast)
                    {
                        node.d();
                    }
                }
            }
        }

        /// <summary>
        /// Recursive walk over navigator positions. jsonPath tracks the navigator position and
        /// xpath the matching builder path. For a position with s() of 1, element 2 extends "$" to
        /// "$.[2]" and "/r" to "/r[2]". For s() of 0, the element name f() is joined with "." and
        /// "/" instead.
        /// </summary>
        private void AddJsonNode(IJsonNavigator navigator, string jsonPath, string xpath)
        {
            string currentPath = jsonPath;
            navigator.G(currentPath);
            // The element count is read once from X() at the start. The position is restored after
            // each element because nested calls and G() move the navigator.
            for (int count = navigator.X(), index = 0; index < count; index++)
            {
                if (navigator.s() == 1)
                {
                    currentPath = currentPath + ".[" + index + "]";
                    navigator.G(currentPath);
                    if (navigator.s() == 1 || navigator.s() == 0)
                    {
                        AddJsonNode(navigator, currentPath, xpath + "[" + index + "]");
                    }
                    else
                    {
                        AddXPath(xpath + "[" + index + "]", navigator.O(), MapJsonType(navigator.s()));
                    }
                }
                else if (navigator.s() == 0)
                {
                    // The navigator moves to the element before f() is read, so the name used in
                    // both paths is the element's own name.
                    navigator.G(currentPath + ".[" + index + "]");
                    currentPath = currentPath + "." + navigator.f();
                    if (navigator.s() == 1 || navigator.s() == 0)
                    {
                        AddJsonNode(navigator, currentPath, xpath + "/" + navigator.f());
                    }
                    else
                    {
                        AddXPath(xpath + "/" + navigator.f(), navigator.O(), MapJsonType(navigator.s()));
                    }
                }
                // currentPath was extended for this element only. It is reset here, otherwise the
                // next element's path would be built on top of the previous one.
                currentPath = jsonPath;
                navigator.G(currentPath);
            }
        }

        /// <summary>
        /// Translates navigator codes 3, 4, 5 and 2 to data kinds cwk, q, Y and s; any other code
        /// maps to x. Code 3 therefore leads to comma stripping in AddXPath.
        /// </summary>
        private int MapJsonType(int jsonType)
        {
            switch (jsonType)
            {
                case 3:
                    return JsonNodeKind<JsonNode3>.cwk;
                case 4:
                    return JsonNodeKind<JsonNode3>.q;
                case 5:
                    return JsonNodeKind<JsonNode3>.Y;
                case 2:
                    return JsonNodeKind<JsonNode3>.s;
                default:
                    return JsonNodeKind<JsonNode3>.x;
            }
        }

        /// <summary>
        /// Appends filler children until parent holds count children, so slot count becomes the
        /// next free position. Fillers have an empty name, a null value and data kind Y. For count
        /// 3 with one existing child, two fillers are added; for a count at or below the existing
        /// size, none.
        /// </summary>
        private void PadChildren(JsonNode3 parent, int count, int nodeType)
        {
            for (int i = parent.P().GetCount(); i < count; i++)
            {
                JsonNode3 filler = new JsonNode3(nodeType, "", (string)null, JsonNodeKind<JsonNode3>.Y);
                parent.BN(filler);
            }
        }

        /// <summary>
        /// Places a value at nested positions under currentNode, one level per entry in indexes,
        /// leaving the cursor on the final slot. Every call site passes nodeType m, because it is
        /// reached only when indexes[0] is 0 or more.
        /// </summary>
        private void AddIndexedNode(int[] indexes, bool isLast, int nodeType, string value, int dataType)
        {
            JsonNode3 node = null;
            // The first time a node gets an index, its old content becomes slot 0. A kind n node's
            // H() and w() go into a new kind n child. Any other node's P() is handed to a new kind
            // C child. The node then turns into kind m, d() is called, and the new child is
            // attached.
            if (this.currentNode.k() != JsonNodeKind<JsonNode3>.m)
            {
                if (this.currentNode.k() == JsonNodeKind<JsonNode3>.n)
                {
                    node = new JsonNode3(JsonNodeKind<JsonNode3>.n, "", this.currentNode.H(), this.currentNode.w());
                }
                else
                {
                    node = new JsonNode3(JsonNodeKind<JsonNode3>.C, "", "", JsonNodeKind<JsonNode3>.x, this.currentNode.P());
                }
                this.currentNode.BB(JsonNodeKind<JsonNode3>.m);
                this.currentNode.d();
                this.currentNode.BN(node);
                node = null;
            }
            // Example "b[2]" on a kind m node with no children, as the last segment: two kind n
            // fillers are added, the count becomes 2, which equals the index, so a new kind n node
            // with the value is attached at slot 2.
            for (int i = 0; i < indexes.Length; i++)
            {
                if (isLast)
                {
                    // Fillers on the deepest level match what will live there: kind n for a leaf,
                    // kind C for an intermediate node. Shallower levels use nodeType, which is m.
                    PadChildren(currentNode, indexes[i], i == indexes.Length - 1 ? JsonNodeKind<JsonNode3>.n : nodeType);
                }
                else
                {
                    PadChildren(currentNode, indexes[i], i == indexes.Length - 1 ? JsonNodeKind<JsonNode3>.C : nodeType);
                }
                // After padding, the index equals the child count only when the slot is still
                // free. Otherwise the existing child at that index is reused.
                if (indexes[i] == currentNode.P().GetCount())
                {
                    if (i == indexes.Length - 1)
                    {
                        if (isLast)
                        {
                            // A leaf slot is created only for a non-null value or data kind Y.
                            // Otherwise node stays null, nothing is attached, and the cursor does
                            // not move.
                            if (value != null || dataType == JsonNodeKind<JsonNode3>.Y)
                            {
                                node = new JsonNode3(JsonNodeKind<JsonNode3>.n, "", value, dataType);
                            }
                        }
                        else
                        {
                            node = new JsonNode3(JsonNodeKind<JsonNode3>.C, "", "");
                        }
                    }
                    else
                    {
                        node = new JsonNode3(nodeType, "", "");
                    }
                    if (node != null)
                    {
                        currentNode.BN(node);
                        currentNode = node;
                    }
                }
                else
                {
                    // Reusing a slot: a leaf slot takes the value only while it has no children,
                    // an intermediate last-level slot is forced to kind C, and deeper levels are
                    // forced to m.
                    currentNode = currentNode.BF(indexes[i]);
                    if (i == indexes.Length - 1)
                    {
                        if (isLast)
                        {
                            if (currentNode.P().GetCount() == 0)
                            {
                                currentNode.BB(JsonNodeKind<JsonNode3>.n);
                                currentNode.Bq(value);
                                currentNode.BW(dataType);
                            }
                        }
                        else
                        {
                            currentNode.BB(JsonNodeKind<JsonNode3>.C);
                        }
                    }
                    else
                    {
                        currentNode.BB(JsonNodeKind<JsonNode3>.m);
                    }
                }
            }
        }

        /// <summary>
        /// For "b[2][0]" this is meant to produce {2, 0}, one entry per bracket, read as the text
        /// after each part's '['. A segment with '[' but no ']' yields {-1}, so "b[2" is treated as
        /// unindexed.
        /// </summary>
        private int[] ParseIndexes(string segment)
        {
            int[] result;
            if (segment.IndexOf(']') > 0)
            {
                string[] parts = StringUtil2.ou(segment, true, ']');
                result = new int[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    try
                    {
                        int start = parts[i].IndexOf('[');
                        result[i] = StringUtil2.gU(parts[i].Substring(start + 1));
                    }
                    catch (System.Exception)
                    {
                        // Any failure while reading a part becomes a ProviderException that quotes
                        // the whole segment.
                        throw new ProviderException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + segment);
                    }
                }
            }
            else
            {
                result = new int[] { -1 };
            }
            return result;
        }

        /// <summary>
        /// With a '[', the name comes from StringHelper.e using the bracket position; otherwise the
        /// whole segment is the name.
        /// </summary>
        private string GetElementName(string segment)
        {
            int bracket = segment.IndexOf('[');
            if (bracket >= 0)
            {
                return StringHelper.e(segment, 0, bracket);
            }
            return segment;
        }

        /// <summary>
        /// The output buffer is reset on each call and refilled from every root in order. A result
        /// of exactly "[]" or "{}" is returned as "".
        /// </summary>
        public override string ToString()
        {
            output.n(0);
            for (int i = 0; i < rootNodes.GetCount(); i++)
            {
                JsonNode3 node = (JsonNode3)rootNodes.Fetch(i);
                // With the default double quote, only roots get the quote character through Bo.
                // For any other character, the whole tree is updated first by SetQuoteChar.
                if (quoteChar != '"')
                {
                    SetQuoteChar(node);
                }
                node.Bo(quoteChar);
                node.i("", output, writeEmptyValues);
            }
            if (output.ToString().Equals("[]") || output.ToString().Equals("{}"))
            {
                return "";
            }
            return output.ToString();
        }

        /// <summary>
        /// Depth-first: sets the quote character on the node, then recurses through every node in
        /// P().
        /// </summary>
        private void SetQuoteChar(JsonNode3 node)
        {
            node.Bo(quoteChar);
            foreach (JsonNode3 child in node.P())
            {
                SetQuoteChar(child);
            }
        }
    }
}

namespace SqlFunctions
{
    /// <summary>
    /// Singleton created in the static constructor. Combine and CreateError both go through that
    /// one instance and its messages table.
    /// </summary>
    internal class ErrorMessageProvider : IStringCombiner
    {
        public static ErrorMessageProvider Instance;
        private TypedHashtable<string, string> messages;

        static ErrorMessageProvider()
        {
            Instance = new ErrorMessageProvider();
        }

        protected internal ErrorMessageProvider()
        {
            this.messages = new TypedHashtable<string, string>();
        }

        /// <summary>
        /// Returns the stored text for message only when culture equals Localizer.AlternateCulture
        /// and StringUtil2.ge is false for the lookup result. Every other case returns message
        /// unchanged. culture must not be null, since Equals is called on it.
        /// </summary>
        public string Combine(string culture, string message)
        {
            string result = message;
            if (culture.Equals(Localizer.AlternateCulture))
            {
                string translated = this.messages.Get(message);
                if (!StringUtil2.ge(translated))
                {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Passes this singleton as the combiner so Localizer.CreateException can run message text
        /// through Combine.
        /// </summary>
        public static ProviderException CreateError(string category, string message, params object[] args)
        {
            return Localizer.CreateException(Instance, category, message, args);
        }
    }
}

namespace SqlFunctions
{
    /// <summary>
    /// Forwards WriteBuffer, WriteCharRange and Flush to inner unchanged.
    /// </summary>
    internal class WrappingTextWriter : ITextWriter
    {
        private ITextWriter inner;

        public void WriteBuffer(char[] buffer)
        {
            this.inner.WriteBuffer(buffer);
        }

        public void WriteCharRange(char[] buffer, int offset, int count)
        {
            this.inner.WriteCharRange(buffer, offset, count);
        }

        public void Flush()
        {
            this.inner.Flush();
        }

        /// <summary>
        /// Does nothing, so the inner writer is flushed through this wrapper but never finished by
        /// it.
        /// </summary>
        public void Finish()
        {
            return;
        }
    }
}

namespace SqlFunctions
{
    internal partial class OutputNodeBuilder
    {
        private bool trackOriginalNames;
        /// <summary>
        /// Set only by SetColumnMap. It makes RegisterColumn and RegisterPath lock, keeps the map
        /// and pathIndexes through Reset, and lets AddColumn reuse the index of a column name that
        /// already exists.
        /// </summary>
        private bool sharedColumnMap;
        private bool reuseColumns;
        /// <summary>
        /// Number of leading segments removed from the node path before full-path column names are
        /// built in IndexAll mode.
        /// </summary>
        private int parentDepth;
        /// <summary>
        /// Column name to index. Its count is both the next index to hand out and the width every
        /// row is grown to.
        /// </summary>
        private SynchronizedHashtable columnMap;
        /// <summary>
        /// Top of the path stack. The root node has a null parent, which HasParentPath uses to tell
        /// when the stack is back at the bottom.
        /// </summary>
        private OutputPathNode currentNode;
        /// <summary>
        /// Rows produced by Flatten, handed out first-in first-out by DequeueRow.
        /// </summary>
        private TypedList<ObjectList> pendingRows;
        /// <summary>
        /// Caches path to column index, so a path is named and qualified only the first time it is
        /// seen.
        /// </summary>
        private TypedHashtable<string, int> pathIndexes;
        /// <summary>
        /// For each entered path, the column indexes first added while that path was current.
        /// CopyRow and MergeParentValues use them to copy a parent's values into its children's
        /// rows.
        /// </summary>
        private TypedHashtable<string, TypedList<int>> pathColumns;
        /// <summary>
        /// Same list object as the pathColumns entry of the current path, so adding here also
        /// updates that entry.
        /// </summary>
        private TypedList<int> currentColumns;
        private TypedHashtable<string, string> originalNames;
        /// <summary>
        /// True while nullIndexes holds columns of the current row that were written with null. A
        /// later value for such a column keeps both entries.
        /// </summary>
        internal bool hasNullPlaceholders;
        private int outputMode = OutputElements;
        private int mergeMode = MergeReplace;
        private char pathSeparator = '.';
        private string valueSeparator = ",";
        private bool lowerCaseNames = true;
        private int indexMode = IndexNone;
        /// <summary>
        /// Upper bound on rows that one flatten may add to a single output list; CheckRowLimit
        /// throws beyond it.
        /// </summary>
        private int flattenRowLimit = 250000;
        internal TypedList<int> nullIndexes = new TypedList<int>();
        protected internal static int IndexNone = 0;
        protected internal static int IndexSingle = 1;
        protected internal static int IndexAll = 2;
        protected internal static int MergeReplace = 0;
        protected internal static int MergeConcat = 1;
        protected internal static int OutputElements = 0;
        protected internal static int OutputAttributes = 1;

        public OutputNodeBuilder()
        {
            this.columnMap = new SynchronizedHashtable();
            currentNode = new OutputPathNode();
            pendingRows = new TypedList<ObjectList>();
            this.pathIndexes = new TypedHashtable<string, int>();
            pathColumns = new TypedHashtable<string, TypedList<int>>();
            originalNames = new TypedHashtable<string, string>();
        }

        /// <summary>
        /// Used only when mergeMode is MergeConcat.
        /// </summary>
        public void SetValueSeparator(string separator)
        {
            this.valueSeparator = separator;
        }

        public void SetColumnMap(SynchronizedHashtable map)
        {
            this.columnMap = map;
            this.sharedColumnMap = true;
        }

        public string CurrentName()
        {
            return this.currentNode.GetName();
        }

        public SynchronizedHashtable GetColumnMap()
        {
            return this.columnMap;
        }

        public TypedHashtable<string, string> GetOriginalNames()
        {
            return this.originalNames;
        }

        public bool HasPendingRows()
        {
            return (pendingRows.GetCount() > 0);
        }

        /// <summary>
        /// Call only after HasPendingRows returns true. Rows come out in the order Flatten added
        /// them.
        /// </summary>
        public ObjectList DequeueRow()
        {
            ObjectList row = pendingRows.ItemAt(0);
            pendingRows.RemoveAtIndex(0);
            return row;
        }

        public bool HasParentPath()
        {
            return this.currentNode.GetParent() != null;
        }

        /// <summary>
        /// Re-entering the path that is already current changes nothing, so repeated EnterPath
        /// calls do not nest. A new path gets a fresh column list. If the root's current list has
        /// columns, it is first saved under "" so the root's columns are not lost.
        /// </summary>
        public void EnterPath(string path)
        {
            if (this.pathColumns.ContainsKey(path))
            {
                this.currentColumns = this.pathColumns.Get(path);
                if (this.currentNode.GetName().Equals(path))
                {
                    return;
                }
            }
            else
            {
                if (!HasParentPath() && currentColumns != null && currentColumns.GetCount() > 0)
                {
                    this.pathColumns.Put("", currentColumns);
                }
                this.currentColumns = new TypedList<int>();
                this.pathColumns.Put(path, currentColumns);
            }
            OutputPathNode child = new OutputPathNode();
            child.SetName(path);
            child.SetParent(this.currentNode);
            this.currentNode.AddChild(child);
            this.currentNode = child;
        }

        public void PopPath()
        {
            // Ignored at the root. ForcePopPath runs the null cleanup and Flatten there as well.
            this.MoveToParent(this.currentNode.GetName(), false);
        }

        public void ForcePopPath()
        {
            this.MoveToParent(this.currentNode.GetName(), true);
        }

        /// <summary>
        /// The path argument is not read. The cursor moves up first, while currentColumns still
        /// points at the popped path's list, so the null cleanup drops exactly the popped path's
        /// columns.
        /// </summary>
        public void MoveToParent(string path, bool force)
        {
            if (!HasParentPath())
            {
                if (!force)
                {
                    return;
                }
            }
            else
            {
                this.currentNode = this.currentNode.GetParent();
            }
            if (this.hasNullPlaceholders)
            {
                foreach (int index in currentColumns)
                {
                    this.nullIndexes.RemoveItem(index);
                }
                if (this.nullIndexes.GetCount() == 0)
                {
                    this.hasNullPlaceholders = false;
                }
            }
            // Reaching the root turns the whole tree into pendingRows. Otherwise currentColumns
            // switches to the parent's list.
            if (!HasParentPath())
            {
                Flatten(this.currentNode);
                this.currentColumns = null;
                return;
            }
            this.currentColumns = this.pathColumns.Get(this.currentNode.GetName());
        }

        public void AddValue(string path, string value)
        {
            AddColumnValue(path, null, value);
        }

        public void AddColumnValue(string path, string columnName, string value)
        {
            AddColumn(path, null, columnName, value);
        }

        /// <summary>
        /// The index for an already seen path comes from pathIndexes. A new path gets a name from
        /// the caller or from GetColumnName, an optional prefix and lower-casing, and is then
        /// qualified until the name is unique. Only new paths add their index to currentColumns.
        /// </summary>
        public void AddColumn(string path, string prefix, string columnName, string value)
        {
            int index = -1;
            bool useFullPath = false;
            int parentLevels = 0;
            if (!this.pathIndexes.ContainsKey(path))
            {
                if (StringUtil2.ge(columnName))
                {
                    // Without an explicit name, IndexAll qualifies names with every ancestor level
                    // and IndexSingle with one; IndexNone adds levels only on a name clash.
                    useFullPath = indexMode == IndexAll;
                    parentLevels = indexMode == IndexSingle ? 1 : 0;
                    columnName = StringUtil2.oh(GetColumnName(path));
                }
                if (!StringUtil2.ge(prefix))
                {
                    columnName = prefix + columnName;
                }
                if (this.lowerCaseNames)
                {
                    columnName = columnName.ToLower();
                }
                bool known = false;
                if (this.reuseColumns || this.sharedColumnMap)
                {
                    if (this.columnMap.ContainsKey(columnName))
                    {
                        index = (int)this.columnMap.GetValue(columnName);
                        this.RegisterPath(path, index);
                        known = true;
                    }
                }
                if (!known)
                {
                    string nodePath = this.CurrentName();
                    string parentPath, qualifiedName;
                    // position ends at the slash that closes the first parentDepth segments: for
                    // "/a/b/c" with depth 1 it is 2. With fewer slashes it is the path length.
                    // StringHelper.Y then takes nodePath from that position.
                    if (useFullPath && this.parentDepth > 0)
                    {
                        int remaining = this.parentDepth;
                        int position = 0;
                        if (nodePath.StartsWith("/"))
                        {
                            position = 1;
                        }
                        while (remaining > 0)
                        {
                            int next = nodePath.IndexOf('/', position + 1);
                            if (next == -1)
                            {
                                position = nodePath.Length;
                                remaining--;
                                break;
                            }
                            position = next;
                            remaining--;
                        }
                        if (remaining == 0)
                        {
                            nodePath = StringHelper.Y(nodePath, position);
                        }
                    }
                    parentPath = nodePath;
                    qualifiedName = columnName;
                    // Each pass moves parentPath up to its last '/' and rebuilds qualifiedName
                    // from the part of nodePath after that slash, normalized with pathSeparator,
                    // followed by columnName. The name gains one ancestor level per pass. The loop
                    // stops when the name is free and no forced levels remain, or when no slash is
                    // left.
                    while (parentPath.IndexOf('/') > -1 && (parentLevels > 0 | useFullPath || this.columnMap.ContainsKey(qualifiedName)))
                    {
                        parentLevels--;
                        int slash = parentPath.LastIndexOf('/');
                        parentPath = StringHelper.e(parentPath, 0, slash);
                        qualifiedName = NormalizePath(StringHelper.Y(nodePath, slash + 1), pathSeparator) + pathSeparator + columnName;
                        if (lowerCaseNames)
                        {
                            qualifiedName = qualifiedName.ToLower();
                        }
                    }
                    if (useFullPath && qualifiedName.StartsWith("."))
                    {
                        qualifiedName = StringHelper.Y(qualifiedName, 1);
                    }
                    columnName = qualifiedName;
                    // A new column normally gets the next free index. If the name is still taken
                    // after climbing to the top, and more columns exist than cached paths, the
                    // existing column's index is shared instead.
                    index = this.columnMap.GetCount();
                    if (index > this.pathIndexes.GetCount() && this.columnMap.ContainsKey(qualifiedName))
                    {
                        index = (int)this.columnMap.GetValue(qualifiedName);
                    }
                    this.RegisterPath(path, index);
                    this.RegisterColumn(columnName, index);
                }
                // The column count is checked after registering, so the exception fires once the
                // map passes 250000 entries.
                if (this.columnMap.GetCount() > 250000)
                {
                    throw new ProviderException("OutputNode", "Too many columns have been identified.  Please ensure your path is set correctly based on the file structure.");
                }
                if (this.currentColumns == null)
                {
                    this.currentColumns = new TypedList<int>();
                }
                this.currentColumns.Add(index);
                if (this.trackOriginalNames)
                {
                    this.originalNames.Put(lowerCaseNames ? columnName.ToLower() : columnName, path);
                }
            }
            else
            {
                index = this.pathIndexes.Get(path);
            }
            // The row is grown to the current column count, so an index just handed out always
            // fits.
            SetColumnValue(currentNode, index, this.columnMap.GetCount(), value);
        }

        private void RegisterColumn(string name, int index)
        {
            // Locking only when the map is shared, since only then can other builders write to it.
            if (sharedColumnMap)
            {
                lock (columnMap)
                {
                    this.columnMap.Put(lowerCaseNames ? name.ToLower() : name, index);
                }
            }
            else
            {
                this.columnMap.Put(lowerCaseNames ? name.ToLower() : name, index);
            }
        }

        private void RegisterPath(string path, int index)
        {
            if (sharedColumnMap)
            {
                lock (pathIndexes)
                {
                    this.pathIndexes.Put(path, index);
                }
            }
            else
            {
                this.pathIndexes.Put(path, index);
            }
        }

        /// <summary>
        /// Unknown paths are ignored. At the root, pending rows are cleared too, matching
        /// SetColumnValue, which writes into them there.
        /// </summary>
        public void ClearColumn(string path)
        {
            if (this.pathIndexes.ContainsKey(path))
            {
                int index = this.pathIndexes.Get(path);
                if (currentNode.GetValues().GetCount() > index)
                {
                    currentNode.GetValues().SetAt((object)null, index);
                }
                if (!HasParentPath())
                {
                    for (int i = 0; i < pendingRows.GetCount(); i++)
                    {
                        if (pendingRows.ItemAt(i).GetCount() > index)
                        {
                            pendingRows.ItemAt(i).SetAt((object)null, index);
                        }
                    }
                }
            }
        }

        private void SetColumnValue(OutputPathNode node, int index, int columnCount, string value)
        {
            SetRowValue(node.GetValues(), index, columnCount, value, true);
            // At the root, the value is also copied into every row already flattened, without null
            // tracking, so rows still waiting for DequeueRow pick up later root-level values.
            if (!HasParentPath())
            {
                for (int i = 0; i < pendingRows.GetCount(); i++)
                {
                    SetRowValue(pendingRows.ItemAt(i), index, columnCount, value, false);
                }
            }
        }

        /// <summary>
        /// Grows the row to columnCount, then fills the slot. An empty slot takes the value, and a
        /// null value is recorded as a placeholder. A second value never overwrites: MergeConcat
        /// joins with valueSeparator, and MergeReplace collects both in an ObjectList that later
        /// values are appended to.
        /// </summary>
        private void SetRowValue(ObjectList row, int index, int columnCount, string value, bool trackNulls)
        {
            if (columnCount >= row.GetCount())
            {
                row.Capacity = columnCount;
                row.Resize(columnCount);
            }
            object existing = row.Fetch(index);
            if (existing == null)
            {
                int nullPosition = -1;
                if (trackNulls)
                {
                    nullPosition = hasNullPlaceholders ? nullIndexes.IndexOf(index) : -1;
                }
                // A slot written with null earlier and now receiving a value keeps both: "[null]"
                // joined to the value in MergeConcat, or a two-item list starting with null
                // otherwise.
                if (nullPosition >= 0)
                {
                    if (mergeMode == MergeConcat)
                    {
                        if (value == null)
                        {
                            value = "[null]";
                        }
                        row.SetAt("[null]" + valueSeparator + value, index);
                    }
                    else
                    {
                        ObjectList values = new ObjectList(2);
                        values.Add(null);
                        values.Add(value);
                        row.SetAt(values, index);
                    }
                    if (trackNulls)
                    {
                        nullIndexes.TakeAt(nullPosition);
                        if (this.nullIndexes.GetCount() == 0)
                        {
                            this.hasNullPlaceholders = false;
                            return;
                        }
                    }
                }
                else
                {
                    row.SetAt(value, index);
                    if (trackNulls && value == null)
                    {
                        this.nullIndexes.Add(index);
                        this.hasNullPlaceholders = true;
                        return;
                    }
                }
            }
            else
            {
                if (existing is ObjectList)
                {
                    ((ObjectList)existing).Add(value);
                    return;
                }
                // With separator ",", existing "a" and value "b" give "a,b". A null value is
                // written as "[null]", giving "a,[null]".
                if (mergeMode == MergeConcat)
                {
                    if (value == null)
                    {
                        value = "[null]";
                    }
                    row.SetAt((string)existing + valueSeparator + value, index);
                    return;
                }
                ObjectList merged = new ObjectList(2);
                merged.Add((string)existing);
                merged.Add(value);
                row.SetAt(merged, index);
            }
        }

        /// <summary>
        /// Starts at the root node and writes into pendingRows with no earlier sibling rows.
        /// </summary>
        private void Flatten(OutputPathNode node)
        {
            FlattenInto(node, pendingRows, null);
        }

        /// <summary>
        /// A node with children contributes its children's rows, each overlaid with its own path
        /// columns. A leaf adds its own values row, or, when earlier sibling rows exist, one copy
        /// of each overlaid with its values. Clear runs at the end, detaching children once their
        /// rows are built.
        /// </summary>
        private void FlattenInto(OutputPathNode node, TypedList<ObjectList> rows, TypedList<ObjectList> previousRows)
        {
            int childCount = node.GetChildren().GetCount();
            if (childCount > 0)
            {
                // Flattened nodes group consecutive children by name. When the name changes, the
                // finished group becomes previousRows, so leaf children of the next group copy
                // those rows instead of adding their own. Only the last group's rows are added.
                // For children a, a, b with b a leaf: the two a rows are copied once each for b,
                // giving two rows.
                if (node.IsFlattened())
                {
                    TypedList<ObjectList> groupRows = new TypedList<ObjectList>();
                    string groupName = node.GetChildren().ItemAt(0).GetName();
                    int groupCount;
                    for (int i = 0; i < childCount; i++)
                    {
                        OutputPathNode child = node.GetChildren().ItemAt(i);
                        if (!groupName.Equals(child.GetName()))
                        {
                            previousRows = groupRows;
                            groupRows = new TypedList<ObjectList>();
                            groupName = child.GetName();
                        }
                        int start = groupRows.GetCount();
                        FlattenInto(child, groupRows, previousRows);
                        for (int j = start; j < groupRows.GetCount(); j++)
                        {
                            MergeParentValues(groupRows.ItemAt(j), node.GetValues(), node.GetName());
                        }
                    }
                    groupCount = groupRows.GetCount();
                    this.CheckRowLimit(rows, groupCount);
                    for (int k = 0; k < groupCount; k++)
                    {
                        rows.Add(groupRows.ItemAt(k));
                    }
                    groupRows.Clear();
                }
                else
                {
                    // Without flattening, each child's rows are appended in order, and only the
                    // rows that child added receive this node's values.
                    for (int i = 0; i < childCount; i++)
                    {
                        int start = rows.GetCount();
                        FlattenInto(node.GetChildren().ItemAt(i), rows, previousRows);
                        for (int j = start; j < rows.GetCount(); j++)
                        {
                            MergeParentValues(rows.ItemAt(j), node.GetValues(), node.GetName());
                        }
                    }
                }
            }
            else if (previousRows != null)
            {
                int count = previousRows.GetCount();
                this.CheckRowLimit(rows, count);
                for (int i = 0; i < count; i++)
                {
                    rows.Add(CopyRow(previousRows.ItemAt(i), node.GetValues(), node.GetName()));
                }
            }
            else if (this.outputMode == OutputAttributes)
            {
                if (node.GetValues().GetCount() > 0)
                {
                    this.CheckRowLimit(rows, 1);
                    rows.Add(node.GetValues());
                }
            }
            else
            {
                this.CheckRowLimit(rows, 1);
                // The node's own values list is added by reference. OutputPathNode.Clear leaves
                // values alone, so this row survives the Clear below.
                rows.Add(node.GetValues());
            }
            node.Clear();
        }

        /// <summary>
        /// Like MergeParentValues but writes into a new row, so one earlier row can be copied for
        /// several leaves. Columns of path beyond parentValues are set to null.
        /// </summary>
        private ObjectList CopyRow(ObjectList source, ObjectList parentValues, string path)
        {
            ObjectList copy = new ObjectList();
            copy.AppendAll((System.Collections.ICollection)source);
            int parentCount = parentValues.GetCount();
            if (parentCount > copy.GetCount())
            {
                copy.Resize(parentCount);
            }
            TypedList<int> columns = pathColumns.Get(path);
            if (columns != null)
            {
                int columnCount = columns.GetCount();
                if (columnCount > 0 && columns.ItemAt(columnCount - 1) >= copy.GetCount())
                {
                    copy.Resize(columns.ItemAt(columnCount - 1) + 1);
                }
                foreach (int column in columns)
                {
                    if (column >= parentCount)
                    {
                        copy.SetAt((object)null, column);
                    }
                    else
                    {
                        copy.SetAt(parentValues.Fetch(column), column);
                    }
                }
            }
            return copy;
        }

        /// <summary>
        /// In place: grows row to fit parentValues and the last column recorded for path, then
        /// copies each of path's columns from parentValues, or null where parentValues is shorter.
        /// </summary>
        private void MergeParentValues(ObjectList row, ObjectList parentValues, string path)
        {
            int parentCount = parentValues.GetCount();
            if (parentCount > row.GetCount())
            {
                row.Resize(parentCount);
            }
            TypedList<int> columns = pathColumns.Get(path);
            if (columns != null)
            {
                int columnCount = columns.GetCount();
                if (columnCount > 0 && columns.ItemAt(columnCount - 1) >= row.GetCount())
                {
                    row.Resize(columns.ItemAt(columnCount - 1) + 1);
                }
                foreach (int column in columns)
                {
                    if (parentCount <= column)
                    {
                        row.SetAt((object)null, column);
                    }
                    else
                    {
                        row.SetAt(parentValues.Fetch(column), column);
                    }
                }
            }
        }

        private void CheckRowLimit(TypedList<ObjectList> rows, int added)
        {
            // Checked before adding, so the limit is never exceeded: with 249999 rows, adding 2
            // throws.
            if (rows.GetCount() + added > this.flattenRowLimit)
            {
                throw new ProviderException("OutputNode", "Over " + this.flattenRowLimit + " flattened rows would be generated from a single element. Please choose a different DataModel or increase the FlattenRowLimit");
            }
        }

        public void Reset()
        {
            // A shared column map and its path cache survive Reset, so other builders using the
            // map keep their indexes.
            if (!sharedColumnMap)
            {
                this.columnMap = new SynchronizedHashtable();
                this.pathIndexes.Clear();
            }
            pendingRows.Clear();
            pathColumns.Clear();
            if (currentColumns != null)
            {
                currentColumns.Clear();
            }
            currentNode.Clear();
            currentNode = new OutputPathNode();
        }

        public string GetColumnName(string path)
        {
            string name = "/";
            if (HasParentPath())
            {
                int currentSlash = currentNode.GetName().LastIndexOf('/');
                int slash = path.LastIndexOf('/');
                if (currentSlash == slash)
                {
                    // With a current node at "/x" the slash is at 0, so the name is the path
                    // without its first character. Otherwise a name after the last '@' that
                    // follows the slash is returned at once.
                    if (this.outputMode == OutputAttributes)
                    {
                        if (slash == 0)
                        {
                            name = StringHelper.Y(path, 1);
                        }
                        else
                        {
                            int attributeStart = path.LastIndexOf('@') + 1;
                            if (attributeStart > slash)
                            {
                                name = StringHelper.Y(path, attributeStart);
                                return NormalizePath(name, pathSeparator);
                            }
                        }
                    }
                    else if (path.EndsWith("/*"))
                    {
                        name = StringHelper.e(path, 0, slash);
                        slash = name.LastIndexOf('/');
                        name = StringHelper.Y(name, slash + 1);
                    }
                    else
                    {
                        name = StringHelper.Y(path, slash + 1);
                    }
                }
                // A path deeper than the current node and not ending in '/' uses the text after
                // the current node's last slash. The first segment of that text is dropped unless
                // attribute mode is on and the current name is one character long.
                if (slash > currentSlash && slash != path.Length - 1)
                {
                    name = StringHelper.Y(path, currentSlash + 1);
                    if (outputMode != OutputAttributes || currentNode.GetName().Length > 1)
                    {
                        name = StringHelper.Y(name, name.IndexOf('/') + 1);
                    }
                }
            }
            else
            {
                name = path;
            }
            if (outputMode == OutputAttributes && name.IndexOf('@') > 0)
            {
                name = StringUtil2.oT(name, "@", pathSeparator.ToString());
            }
            return NormalizePath(name, this.pathSeparator);
        }

        /// <summary>
        /// With separator '.', "a/b[1]" becomes "a.b.1": '/' and '[' become the separator and ']'
        /// is dropped. A '\' directly before '/' or '\' makes that char literal: "a\/b" becomes
        /// "a/b". The escaped flag stops the char after that pair from pairing again, so "\\\"
        /// gives "\\". The output is never longer than the input.
        /// </summary>
        public static string NormalizePath(string path, char separator)
        {
            char[] buffer = new char[path.Length];
            int length = 0;
            bool escaped = false;
            for (int i = 0; i < path.Length; i++)
            {
                char ch = path[i];
                if (ch == '/' || ch == '\\')
                {
                    if ((length == 0 || !(buffer[length - 1] == '\\')) | escaped)
                    {
                        buffer[length] = ch == '\\' ? '\\' : separator;
                        length++;
                    }
                    else
                    {
                        length--;
                        buffer[length] = ch;
                        length++;
                        escaped = true;
                        continue;
                    }
                }
                else if (ch == '[')
                {
                    buffer[length] = separator;
                    length++;
                }
                else if (ch != ']')
                {
                    buffer[length] = ch;
                    length++;
                }
                escaped = false;
            }
            return new string(buffer, 0, length);
        }
    }

    /// <summary>
    /// Path stack entry: name, parent link, one values row indexed by column, and children in the
    /// order they were entered.
    /// </summary>
    internal sealed class OutputPathNode
    {
        private OutputPathNode parent;
        private bool flattened;
        private string name = "";
        private ObjectList values = new ObjectList();
        private TypedList<OutputPathNode> children = new TypedList<OutputPathNode>();

        public OutputPathNode()
        {
        }

        public string GetName()
        {
            return this.name;
        }

        public void SetName(string value)
        {
            this.name = value;
        }

        public OutputPathNode GetParent()
        {
            return this.parent;
        }

        public void SetParent(OutputPathNode value)
        {
            this.parent = value;
        }

        public TypedList<OutputPathNode> GetChildren()
        {
            return this.children;
        }

        /// <summary>
        /// The first child whose name differs from the previous child's marks this node as
        /// flattened. The root, with no parent, is never marked, so its children are flattened one
        /// after another.
        /// </summary>
        public void AddChild(OutputPathNode child)
        {
            if (this.parent != null && !flattened)
            {
                int count = this.GetChildren().GetCount();
                if (count > 0 && !(this.GetChildren().ItemAt(count - 1).GetName().Equals(child.GetName())))
                {
                    this.SetFlattened(true);
                }
            }
            this.children.Add(child);
        }

        public ObjectList GetValues()
        {
            return this.values;
        }

        public void SetFlattened(bool value)
        {
            this.flattened = value;
        }

        public bool IsFlattened()
        {
            return this.flattened;
        }

        /// <summary>
        /// Only parent and children are dropped; values stay because Flatten may already have
        /// placed this list in an output row.
        /// </summary>
        public void Clear()
        {
            this.parent = null;
            this.children.Clear();
        }
    }
}
