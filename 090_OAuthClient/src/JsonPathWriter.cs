/*
 * Builds a tree of EmptyMarker nodes from path strings paired with values and JsonNodeKind type
 * codes, and turns the top-level elements into text in ToString. AddPathWithType walks the entries
 * of each path using the shared field current, reusing nodes whose P() matches and creating the
 * rest. Indexed entries go to AddIndexedNodes, which pads with FillNulls before descending. When
 * parseJson is set, a '{' or '[' value of type iai is parsed by FormattedFileParser, and
 * AddParsedJson feeds each of its entries back through AddPathWithType or AddPath; if
 * replaceExisting is set, RemovePath runs first. current is reset when each AddPathWithType call
 * ends, so calls do not depend on one another's position.
 */
using System;

namespace OAuthClient
{
    /// <summary>
    /// Class for writing JSON
    /// </summary>
    internal class JsonPathWriter
    {
        /// <summary>
        /// Keeps track of the elements added to this summary
        /// Top level JSONBuilder is an array list of xpaths
        /// </summary>
        private ItemList2 elements;

        /// <summary>
        /// Node reached by the path being walked; reset to null at the end of each AddPathWithType,
        /// also when the path is refused.
        /// </summary>
        private EmptyMarker current;

        /// <summary>
        /// Makes AddPathWithType and RemovePath apply the same two StringUtil2.JE rewrites with
        /// "/Row[" and "/Row" to the normalized path, so a path passed to RemovePath is walked the
        /// same way it was added.
        /// </summary>
        protected internal bool useRowWrapper = false;

        /// <summary>
        /// Only when this is true, and only for type JsonNodeKind iai, is a value whose trimmed
        /// text starts with '{' or '[' handed to FormattedFileParser instead of being stored as
        /// text.
        /// </summary>
        protected internal bool parseJson = false;

        /// <summary>
        /// Read in two places: before a parsed JSON value is added, its path is first passed to
        /// RemovePath; and a nested end node that already has entries in N() gets r() and a new
        /// value instead of being kept.
        /// </summary>
        protected internal bool replaceExisting = false;

        /// <summary>
        /// Passed to each top-level element's c call in ToString; the two path-and-value
        /// constructors set it from their last argument, while the default constructor leaves it
        /// true.
        /// </summary>
        protected internal bool keepEmpty = true;//Get json value formatting

        /// <summary>
        /// Shared by every ToString call and by Clear, each of which calls t(0) on it before going
        /// on.
        /// </summary>
        private TextBuilder2 output = new TextBuilder2();

        /// <summary>
        /// ToString hands this to W on each top-level element and, when it is not '"', on every
        /// descendant through ApplyQuoteChar.
        /// </summary>
        private char quoteChar = '"';

        private string lastText = "";

        protected internal TextBuilder2 buffer = new TextBuilder2(1024);

        protected internal ItemQueue<int> indexCounts = new ItemQueue<int>();

        /// <summary>
        /// Constructor
        /// </summary>
        public JsonPathWriter()
        {
            this.elements = new ItemList2();
        }

        /// <summary>
        /// Constructor with arrays of xpath and values
        /// </summary>
        /// <param name="xpath">   list of xpath</param>
        /// <param name="values">  list of data values</param>
        /// <param name="nodeType">list of node types</param>
        public JsonPathWriter(ItemQueue<string> xpath, ItemQueue<string> values, ItemQueue<int> nodeType, bool getJSONValueFormatting)
        {
            keepEmpty = getJSONValueFormatting;
            this.elements = new ItemList2();

            if (xpath.H() != values.H() && xpath.H() != nodeType.H())
            {
                return;
            }

            // Paths are added in input order, so a later path that reuses a node name builds on
            // the nodes an earlier one created.
            for (int i = 0; i < xpath.H(); i++)
            {
                string tempXpath = xpath.P(i);
                // Example: "/a/b" becomes "/json/a/b" and "/json/a/b" is kept as is, so both forms
                // reach the same top-level node.
                tempXpath = tempXpath.StartsWith("/json") ? tempXpath : ("/json" + tempXpath);
                try
                {
                    // An exception from one entry is swallowed here, so a bad path or value skips
                    // only that entry and the constructor still adds the rest.
                    AddPathWithType(tempXpath, values.P(i), nodeType.P(i));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xpath">   xpath</param>
        /// <param name="values">  data</param>
        /// <param name="nodeType">node type</param>
        public JsonPathWriter(string xpath, string values, int nodeType, bool getJSONValueFormatting)
        {
            // As in the list constructor, the path is forced under "/json", and an exception from
            // the add is swallowed, which leaves an empty or partial tree.
            xpath = xpath.StartsWith("/json") ? xpath : ("/json" + xpath);

            keepEmpty = getJSONValueFormatting;
            this.elements = new ItemList2();

            try
            {
                AddPathWithType(xpath, values, nodeType);
            }
            catch (Exception)
            {
            }
        }


        public void SetKeepEmpty(bool p0)
        {
            this.keepEmpty = p0;
        }

        /// <summary>
        /// Takes effect only for paths added or removed after the call, because useRowWrapper is
        /// read only inside AddPathWithType and RemovePath.
        /// </summary>
        public void SetRowWrapper(bool p0)
        {
            this.useRowWrapper = p0;
        }

        /// <summary>
        /// Uses JsonNodeKind iai, the only type for which parseJson lets a '{' or '[' value be
        /// parsed. AddParsedJson relies on this to store empty "[]" and "{}", which the check in
        /// AddPathWithType keeps from being parsed again.
        /// </summary>
        public void AddPath(string p0, string p1)
        {
            AddPathWithType(p0, p1, JsonNodeKind<EmptyMarker>.iai);
        }

        /// <summary>
        /// Add a value with an xpath specification
        /// </summary>
        /// <param name="xpath"> To the node</param>
        /// <param name="val">   Value to add to the node defined in the XPath</param>
        /// <param name="nodeType">   The data type of the value </param>
        public void AddPathWithType(string xpath, string val, int nodeType)
        {
            try
            {
                string unEscapeValue = null;
                // Number cleanup runs only when StringUtil2.Tk(val) is false; otherwise
                // unEscapeValue stays null and hideArray ends up false.
                if (!StringUtil2.Tk(val))
                {
                    // For type JsonNodeKind iaj every comma is dropped: "1,234,567" becomes
                    // "1234567".
                    if (nodeType == JsonNodeKind<EmptyMarker>.iaj && val.Contains(","))
                    {
                        val = val.Replace(",", "");
                    }
                    else if (nodeType == JsonNodeKind<EmptyMarker>.A && val.Contains(","))
                    {
                        // For type A the first separator decides. "1,234.5" has its comma before
                        // the dot, so commas go and it becomes "1234.5". "1.234,5" has the dot
                        // first, so dots go and the comma becomes the point, giving "1234.5". With
                        // no dot, IndexOf returns -1, so "12,5" takes the second branch and
                        // becomes "12.5".
                        if (val.IndexOf(",") < val.IndexOf("."))
                        {
                            val = val.Replace(",", "");
                        }
                        else
                        {
                            val = val.Replace(".", "");
                            val = val.Replace(",", ".");
                        }
                    }
                    // The trimmed copy is used only for the '{'/'[' test and for stored
                    // JSON-looking values; other values keep their surrounding spaces in val2.
                    unEscapeValue = val.Trim();
                }
                // hideArray decides both whether the value may be parsed below and whether the end
                // node stores the trimmed text instead of val.
                bool hideArray = !StringUtil2.Tk(unEscapeValue) && (unEscapeValue[0] == '{' || unEscapeValue[0] == '[');
                if (parseJson && nodeType == JsonNodeKind<EmptyMarker>.iai && hideArray)
                {
                    // RemovePath runs before parsing, so the entries added by AddParsedJson land
                    // on the tree as RemovePath left it.
                    if (replaceExisting)
                    {
                        this.RemovePath(xpath);
                    }
                    // Exact "[]" and "{}" are not parsed; they fall through and are stored as the
                    // end node's text, which is also how AddParsedJson writes empty containers
                    // without looping back here.
                    if (!(unEscapeValue.Equals("[]") || unEscapeValue.Equals("{}")))
                    {
                        var res = new FormattedFileParser();
                        res.B("StringProcessingOptions=1");
                        res.E(val);
                        res.x();
                        // The parsed value is walked from its root "$", and each entry becomes its
                        // own add under xpath. This return still runs the finally block, so
                        // current is reset.
                        this.AddParsedJson(res, "$", xpath);
                        return;
                    }
                }
                // The path goes through the same NormalizeRootPath and row rewrite as in
                // RemovePath, so both walk the same entries of xpathSplit.
                xpath = JsonItemParser.NormalizeRootPath(xpath);
                if (useRowWrapper)
                {
                    xpath = StringUtil2.JE(xpath, "/Row[", "[");
                    xpath = StringUtil2.JE(xpath, "/Row", "[0]");
                }
                var xpathSplit = StringUtil2.D(xpath, false, '/', true);

                for (int i = 0; i < xpathSplit.Length; i++)
                {
                    string curXpath = xpathSplit[i];
                    if (curXpath.Equals(""))
                    {
                        continue;
                    }
                    else if (curXpath.IndexOf('/') >= 0)
                    {
                        // The node name is stored with "\/" in place of each '/' it contains;
                        // RemovePath makes the same replacement, so names still match there.
                        curXpath = curXpath.Replace("/", "\\/");
                    }

                    // Only the last array entry counts as the end node. If that entry is empty it
                    // is skipped, and the path then stores no value at all.
                    bool endNode = (i == xpathSplit.Length - 1);
                    string name = this.StripIndex(curXpath);
                    int[] preds = { -1 };
                    // A '[' at position 0 is not taken as an index, so preds stays {-1} and the
                    // entry is handled as a plain name.
                    if (curXpath.IndexOf('[') > 0)
                    {
                        preds = GetIndexes(curXpath);
                    }
                    // For example, entries "a", "b[1]" and "c" get iah, b and iag: an index wins,
                    // then being last, then the default.
                    int elementType = JsonNodeKind<EmptyMarker>.iah;
                    if (preds[0] >= 0)
                    {
                        elementType = JsonNodeKind<EmptyMarker>.b;
                    }
                    else if (endNode)
                    {
                        elementType = JsonNodeKind<EmptyMarker>.iag;
                    }
                    // Intermediate entries carry an empty value; only the end node receives val2.
                    string val2 = "";
                    if (endNode)
                    {
                        if (hideArray)
                        {
                            // use the unescaped array
                            val2 = unEscapeValue;
                        }
                        else
                        {
                            // use the value, it is surrounded with single quotes
                            val2 = val;
                        }
                    }
                    // current is null only for the first non-empty entry, which is matched against
                    // the top-level elements; later entries search the N() of current.
                    if (current == null)
                    {
                        /* Find the first element if it already exists, if it doesn't create a new element */
                        foreach (EmptyMarker element in elements)
                        {
                            // A new element is appended only when no P() matches, so adding
                            // through this method never creates two top-level elements with the
                            // same name.
                            if (element.P().Equals(name))
                            {
                                current = element;
                                break;
                            }
                        }
                        if (current == null)
                        {
                            current = new EmptyMarker(elementType, name, "");
                            elements.Add(current);
                        }
                        // The element is switched to b before AddIndexedNodes, which then moves
                        // current down into the indexed entry.
                        if (preds[0] >= 0)
                        {
                            // we need to get subelement either with index >=0 or id att = value
                            current.t(JsonNodeKind<EmptyMarker>.b);
                            this.AddIndexedNodes(preds, endNode, elementType, val2, nodeType/*dataType*/);
                        }
                        else if (endNode)
                        {
                            // The value is set only when current.N().H() is 0; otherwise the
                            // element keeps its entries and val2 is not stored.
                            if (current.N().H() == 0)
                            {
                                current.t(elementType);
                                current.k(val2);
                            }
                        }
                        else
                        {
                            // A top-level element reached as an intermediate entry is set to iah,
                            // even if an earlier call made it iag.
                            current.t(JsonNodeKind<EmptyMarker>.iah);
                        }
                    }
                    else
                    {
                        /* Find the if it already exists, if it doesn't create a new element */
                        bool hasNode = false;
                        int childIndex = -1;
                        // The search stops at the first child whose P() matches, so with repeated
                        // names only the first is ever descended into.
                        for (int j = 0; !hasNode && j < current.N().H(); j++)
                        {
                            if (current.Y(j).P().Equals(name))
                            {
                                hasNode = true;
                                childIndex = j;
                            }
                        }
                        if (!hasNode)
                        {
                            // we don't have this node
                            EmptyMarker node = null;
                            if (elementType == JsonNodeKind<EmptyMarker>.b)
                            {
                                node = new EmptyMarker(JsonNodeKind<EmptyMarker>.b, name, "");
                                current.x(node);
                                current = node; // Because we've got an array we need next iteration to use this element
                                this.AddIndexedNodes(preds, endNode, elementType, val2, nodeType);
                            }
                            else
                            {
                                // A new plain node takes val2 and nodeType only as the end node;
                                // intermediate nodes get an empty value and type iai.
                                node = new EmptyMarker(elementType, name, endNode ? val2 : "", endNode ? nodeType : JsonNodeKind<EmptyMarker>.iai);
                                current.x(node);
                                current = node;
                            }
                        }
                        else
                        {
                            // Existing item
                            if (preds[0] >= 0)
                            {  // we need to get subelement either with index >=0 or id att = value
                                // For indexed access into an existing child, AddIndexedNodes pads,
                                // converts or descends from that child.
                                current = current.Y(childIndex);
                                AddIndexedNodes(preds, endNode, elementType, val2, nodeType);
                            }
                            else
                            {
                                current = current.Y(childIndex);
                                if (endNode)
                                {
                                    // An existing end node that already has entries keeps them
                                    // unless replaceExisting is set; in that case r() runs first,
                                    // and then the node is retyped and given val2.
                                    if (current.N().H() == 0)
                                    {
                                        current.t(elementType);
                                        current.k(val2);
                                    }
                                    else if (replaceExisting)
                                    {
                                        current.r(); // clean up node children
                                        current.t(elementType);
                                        current.k(val2);
                                    }
                                }
                                else if (current.o() == JsonNodeKind<EmptyMarker>.iag)
                                {
                                    // An existing iag node used as an intermediate step is retyped
                                    // to iah so the next entry can be added under it.
                                    current.t(JsonNodeKind<EmptyMarker>.iah);
                                }
                            }
                        }
                    }
                }
            }
            catch (MelmeTro.MIRORELException ex)
            {
                // Only MIRORELException, such as the one GetIndexes throws for a non-numeric
                // index, is wrapped as TimeParseException with its details; other exceptions pass
                // through unchanged.
                throw new TimeParseException("Error adding XPath: " + ex.GetDetails());
            }
            finally
            {
                // Reset after every call, including the early return for parsed JSON and any
                // exception, so the next call starts at the top-level elements.
                current = null;
            }
        }

        /// <summary>
        /// Close the jsonbuilder object
        /// </summary>
        public void Clear()
        {
            // r() runs on each top-level element before the list is emptied. Then current,
            // lastText and output are reset, so later adds and ToString start from nothing.
            for (int i = 0; i < elements.D(); i++)
            {
                ((EmptyMarker)elements.q(i)).r();
            }
            this.elements.Clear();
            current = null;
            this.lastText = null;
            this.output.t(0);
        }

        /// <summary>
        /// Called only when replaceExisting is set, before a parsed JSON value is added. It walks
        /// the path like AddPathWithType but never creates nodes: a missing name or an out-of-range
        /// index ends the walk with no change.
        /// </summary>
        private void RemovePath(string xpath)
        {
            xpath = JsonItemParser.NormalizeRootPath(xpath);
            if (useRowWrapper)
            {
                xpath = StringUtil2.JE(xpath, "/Row[", "[");
                xpath = StringUtil2.JE(xpath, "/Row", "[0]");
            }
            string[] xpathSplit = StringUtil2.D(xpath, false, '/', true);
            EmptyMarker childRoot = null;

            for (int i = 0; i < xpathSplit.Length; i++)
            {
                string curXpath = xpathSplit[i];
                if (curXpath.Equals(""))
                {
                    continue;
                }
                else if (curXpath.IndexOf('/') >= 0)
                {
                    curXpath = curXpath.Replace("/", "\\/");
                }
                bool endNode = (i == xpathSplit.Length - 1);
                string name = this.StripIndex(curXpath);
                int[] preds = { -1 };
                if (curXpath.IndexOf('[') > 0)
                {
                    preds = GetIndexes(curXpath);
                }
                // At the top level the index predicates in preds are ignored; only the name is
                // matched.
                if (childRoot == null)
                {
                    /* Find the first element if it already exists, if it doesn't create a new element */
                    foreach (EmptyMarker element in elements)
                    {
                        if (element.P().Equals(name))
                        {
                            childRoot = element;
                            break;
                        }
                    }
                    if (childRoot == null)
                    {
                        return;
                    }
                }
                else
                {
                    bool hasNode = false;
                    int childIndex = -1;
                    for (int j = 0; !hasNode && j < childRoot.N().H(); j++)
                    {
                        if (childRoot.Y(j).P().Equals(name))
                        {
                            hasNode = true;
                            childIndex = j;
                        }
                    }
                    if (!hasNode)
                    {
                        return;
                    }
                    else
                    {
                        childRoot = childRoot.Y(childIndex);
                        if (preds[0] >= 0)
                        {  // we need to get subelement either with index >=0 or id att = value
                            // Each index descends one level and is used only while it is below
                            // childRoot.N().H(). For example, preds {3} with H() of 2 returns
                            // without touching anything.
                            for (int k = 0; k < preds.Length; k++)
                            {
                                if (preds[k] < childRoot.N().H())
                                {
                                    childRoot = childRoot.Y(preds[k]);
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
                // Only the node reached by the last entry has r() called on it; nodes along the
                // way stay in place.
                if (endNode)
                {
                    childRoot.r();
                }
            }
        }

        /// <summary>
        /// Reads the position selected by res.OU. For code 1 from res.g(), entry i maps to
        /// targetXpath[i]; for code 0, it maps to targetXpath/name, with the name from res.dX().
        /// Nested codes 1 and 0 recurse, and other codes are stored through AddPathWithType with a
        /// type from MapDataType.
        /// </summary>
        private void AddParsedJson(FormattedFileParser res, string rootPath, string targetXpath)
        {
            string xpath = rootPath;
            res.OU(xpath);
            int size = res.S();
            // An empty container is stored through AddPath as literal "[]" for code 1 or "{}" for
            // code 0; AddPathWithType won't parse these again. Any other code with size 0 adds
            // nothing.
            if (size == 0)
            {
                if (res.g() == 1)
                {
                    this.AddPath(targetXpath, "[]");
                    return;
                }
                else if (res.g() == 0)
                {
                    this.AddPath(targetXpath, "{}");
                }
                return;
            }
            for (int i = 0; i < size; i++)
            {
                if (res.g() == 1)
                {
                    // Example: rootPath "$" and i 2 give the parser path "$.[2]" and the target
                    // targetXpath[2].
                    xpath = xpath + ".[" + i + "]";
                    res.OU(xpath);
                    if (res.g() == 1 || res.g() == 0)
                    {
                        this.AddParsedJson(res, xpath, targetXpath + "[" + i + "]");
                    }
                    else
                    {
                        this.AddPathWithType(targetXpath + "[" + i + "]", res.dp(), this.MapDataType(res.g()));
                    }
                }
                else if (res.g() == 0)
                {
                    // The entry is first selected by position so res.dX() can supply its name. The
                    // parser path then continues by name, as in "$.name", and the target becomes
                    // targetXpath/name.
                    res.OU(xpath + ".[" + i + "]");
                    xpath = xpath + "." + res.dX();
                    if (res.g() == 1 || res.g() == 0)
                    {
                        this.AddParsedJson(res, xpath, targetXpath + "/" + res.dX());
                    }
                    else
                    {
                        this.AddPathWithType(targetXpath + "/" + res.dX(), res.dp(), this.MapDataType(res.g()));
                    }
                }
                // Restoring the root position is needed because OU and the recursive call move the
                // parser; without it, res.g() in the next iteration would read the last child
                // instead of this container.
                xpath = rootPath;
                res.OU(xpath);
            }
        }

        /// <summary>
        /// Maps res.g() codes of leaf values to JsonNodeKind types, and any unlisted code falls to
        /// iai. Codes 0 and 1 never reach here from AddParsedJson because they recurse. Code 3 maps
        /// to iaj, so those values get the comma removal in AddPathWithType.
        /// </summary>
        private int MapDataType(int p0)
        {
            switch (p0)
            {
                case 3:
                    {
                        return JsonNodeKind<EmptyMarker>.iaj;
                    }
                case 4:
                    {
                        return JsonNodeKind<EmptyMarker>.m;
                    }
                case 5:
                    {
                        return JsonNodeKind<EmptyMarker>.iak;
                    }
                case 2:
                    {
                        return JsonNodeKind<EmptyMarker>.F;
                    }
                default:
                    {
                        return JsonNodeKind<EmptyMarker>.iai;
                    }
            }
        }

        /// <summary>
        /// To fill in a JSON element tree to a particular size with null values 
        /// </summary>
        /// <param name="root"> </param>
        /// <param name="size"> </param>
        private void FillNulls(EmptyMarker root, int size, int nodeType)
        {
            // Appends from root.N().H() up to size. With H() of 1 and size 3, two placeholders are
            // added; a size at or below H() adds none. Each placeholder has an empty name, a null
            // value and data type iak.
            for (int i = root.N().H(); i < size; i++)
            {
                EmptyMarker node = new EmptyMarker(nodeType, "", (string)null, JsonNodeKind<EmptyMarker>.iak);
                root.x(node);
            }
        }

        /// <summary>
        /// To add nodes to the JSON element tree according to the index predicate
        /// </summary>
        /// <param name="preds">  The index associated with the xpath </param>
        /// <param name="endNode"> Parameter indicating if this xpath is at the end </param>
        /// <param name="nodeType"> The Node type for a JSONElement: ARRAY, PDEFAULT, OBJECT </param>
        /// <param name="val"> Value for the node </param>
        /// <param name="dataType">The data type for the value</param>
        private void AddIndexedNodes(int[] preds, bool endNode, int nodeType, string val, int dataType)
        {
            // Works on the shared current, which the caller has already moved to the node for the
            // indexed entry, and leaves current on the deepest node reached or created.
            EmptyMarker child = null;
            // A node not yet of type b becomes one. Its content is wrapped in child, built from
            // V() and i() for iag or from N() otherwise, and that child becomes its only entry.
            // child is built before r() runs on current.
            if (current.o() != JsonNodeKind<EmptyMarker>.b)
            {
                if (current.o() == JsonNodeKind<EmptyMarker>.iag)
                {
                    child = new EmptyMarker(JsonNodeKind<EmptyMarker>.iag, "", current.V(), current.i());
                }
                else
                {
                    child = new EmptyMarker(JsonNodeKind<EmptyMarker>.iah, "", "", JsonNodeKind<EmptyMarker>.iai, current.N());
                }
                current.t(JsonNodeKind<EmptyMarker>.b);
                current.r();
                current.x(child);
                child = null;
            }
            // Each entry of preds goes one level deeper. For example, preds {1, 2} pads and
            // descends to entry 1, then pads and descends to entry 2 of that node.
            for (int i = 0; i < preds.Length; i++)
            {
                // Padding uses iag at the last level for an end node, iah at the last level
                // otherwise, and nodeType on intermediate levels.
                if (endNode)
                {
                    FillNulls(current, preds[i], ((i == preds.Length - 1) ? JsonNodeKind<EmptyMarker>.iag : nodeType));
                }
                else
                {
                    FillNulls(current, preds[i], ((i == preds.Length - 1) ? JsonNodeKind<EmptyMarker>.iah : nodeType));
                }
                // After padding, an index equal to current.N().H() is the next free slot and gets
                // a new node; any other index reuses the existing entry through Y.
                if (preds[i] == current.N().H())
                {
                    //there's a node, repeat the top node  but go down a level
                    //there could be a scenario where we don't want the leaf node to be a value
                    //it could be an object or array type

                    if (i == preds.Length - 1)//end node
                    {
                        if (endNode)
                        {
                            // A null val with a data type other than iak creates no child, so
                            // current stays on the container and nothing is appended at that
                            // index.
                            if (val != null || dataType == JsonNodeKind<EmptyMarker>.iak)
                            {
                                child = new EmptyMarker(JsonNodeKind<EmptyMarker>.iag, "", val, dataType);
                            }
                        }
                        else
                        {
                            child = new EmptyMarker(JsonNodeKind<EmptyMarker>.iah, "", "");
                        }
                    }
                    else
                    {
                        // Intermediate levels get a node of the caller's nodeType, which is b when
                        // called from AddPathWithType.
                        child = new EmptyMarker(nodeType, "", "");
                    }
                    if (child != null)
                    {
                        current.x(child);
                        current = child;
                    }
                }
                else
                {
                    current = current.Y(preds[i]);
                    // For a reused entry, the value is set at the last level only if its N().H()
                    // is 0, while entries on intermediate levels are retyped to b.
                    if (i == preds.Length - 1)
                    {
                        if (endNode)
                        {
                            if (current.N().H() == 0)
                            {
                                current.t(JsonNodeKind<EmptyMarker>.iag);
                                current.k(val);
                                current.c(dataType);
                            }
                        }
                        else
                        {
                            current.t(JsonNodeKind<EmptyMarker>.iah);
                        }
                    }
                    else
                    {
                        current.t(JsonNodeKind<EmptyMarker>.b);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index attributes of an xpath; returns -1 if there is no index predicate
        /// </summary>
        /// <param name="xpath"> To get the index predicate for</param>
        /// <returns> The indexes referred to by the predicates </returns>
        private int[] GetIndexes(string xpath)
        {
            int[] preds;
            // Without a ']' after position 0 the result is {-1}, the same no-index marker that
            // AddPathWithType starts from.
            if (xpath.IndexOf(']') > 0)
            {
                string[] preds2 = StringUtil2.EK(xpath, true, ']');
                preds = new int[preds2.Length];
                for (int i = 0; i < preds2.Length; i++)
                {
                    try
                    {
                        // Each piece is read from just after its first '['. Any exception here
                        // becomes a MIRORELException, which AddPathWithType rewraps as
                        // TimeParseException.
                        int start = preds2[i].IndexOf('[');
                        preds[i] = StringUtil2.nc(preds2[i].Substring(start + 1));
                    }
                    catch (Exception)
                    {
                        throw new MelmeTro.MIRORELException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + xpath);
                    }
                }
            }
            else
            {
                preds = new int[] { -1 };
            }
            return preds;
        }

        /// <summary>
        /// Strips the index predicate from a path element string
        /// </summary>
        /// <param name="xpath"> The path element, for example:  "/some_node[3]" </param>
        /// <returns> The name of the node ("/some_node[3]" would return "/some_node") </returns>
        private string StripIndex(string xpath)
        {
            int st = xpath.IndexOf('[');
            // Without '[' the entry is returned unchanged and used as the node name.
            if (st >= 0)
            {
                return StringHelper.S(xpath, 0, st);
            }
            return xpath;
        }

        /// <summary>
        /// toString
        /// </summary>
        /// <returns> JSON Representation of xpaths </returns>
        public override string ToString()
        {
            output.t(0);
            // With a quote other than '"', ApplyQuoteChar sets it on every node in each tree; with
            // '"', only each top-level element gets W(quoteChar) before c writes it into output.
            if (!(quoteChar == '"'))
            {
                for (int i = 0; i < this.elements.D(); i++)
                {
                    EmptyMarker element = (EmptyMarker)elements.q(i);
                    this.ApplyQuoteChar(element);
                    element.c("", output, keepEmpty);
                }
            }
            else
            {
                for (int i = 0; i < this.elements.D(); i++)
                {
                    EmptyMarker element = (EmptyMarker)elements.q(i);
                    element.W(quoteChar);
                    element.c("", output, keepEmpty);
                }
            }
            string res = output.ToString();

            // A result of exactly "[]" or "{}" is returned as "", so a tree that writes only an
            // empty container yields empty text.
            if (res.Equals("[]") || res.Equals("{}"))
            {
                return "";
            }
            return res;
        }

        private void ApplyQuoteChar(EmptyMarker root)
        {
            root.W(quoteChar);//set the quote used to wrap strings used in the element

            // Recurses through every entry of N() depth first, so each nested node gets the same
            // quote character.
            foreach (EmptyMarker child in root.N())
            {
                this.ApplyQuoteChar(child);
            }
        }
    }
}
