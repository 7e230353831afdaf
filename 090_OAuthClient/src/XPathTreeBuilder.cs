using System;

namespace OAuthClient
{
    /// <summary>
    /// Class for writing XML
    /// </summary>
    internal class XPathTreeBuilder
    {
        /// <summary>
        /// Top level JSONBuilder is an array list of JSONElements
        /// </summary>
        private ItemList2 elements;

        /// <summary>
        /// Node reached by the path being walked; reset to null after each path so the next path
        /// starts its search at the top-level elements.
        /// </summary>
        private JsonValueType current;

        /// <summary>
        /// Whether values of the encoded node type are encoded
        /// </summary>
        protected internal bool encodeValues = false;

        /// <summary>
        /// Flag that determines whether or not to create an array for elements by default
        /// </summary>
        protected internal bool emitArrays = false;

        /// <summary>
        /// Passed to each element when rendering in ToString, which controls whether empty values
        /// are written.
        /// </summary>
        protected internal bool keepEmpty = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public XPathTreeBuilder()
        {
            elements = new ItemList2();
        }

        /// <summary>
        /// Add a value with an xpath specification
        /// </summary>
        /// <param name="xpath">XPath to the node</param>
        /// <param name="val">Value to add to the node defined in the XPath</param>
        /// <param name="nodeType">The element type per RDBDataType</param>
        public void AddPath(string xpath, string val, int nodeType)
        {
            // AddPath always passes true for decodeValue, so in the non-array branch a type P end
            // node always gets its value in a nameless child.
            AddValue(xpath, val, nodeType, true);
        }

        /// <summary>
        /// Add a value with an xpath specification
        /// </summary>
        /// <param name="xpath">XPath to the node</param>
        /// <param name="val">Value to add to the node defined in the XPath</param>
        /// <param name="nodeType">The element type per RDBDataType</param>
        /// <param name="decodeValue"></param>
        public void AddValue(string xpath, string val, int nodeType, bool decodeValue)
        {
            try
            {
                // Empty segments from a leading or doubled '/' are skipped in the loop below, so
                // "/a/b" and "a/b" both walk the nodes a and b.
                string[] xpathSplit = StringUtil2.EK(xpath, false, '/');

                var hX = val;
                // The value is encoded or trimmed only when it is not empty; EncodeValue changes
                // it only when encodeValues is set.
                if (!StringUtil2.Tk(hX))
                {
                    if(nodeType == JsonValueType.w)
                    {
                        hX = EncodeValue(val);
                    }
                    else if(nodeType == JsonValueType.t)
                    {
                        hX = hX.Trim();
                    }
                }

                for (int i = 0; i < xpathSplit.Length; i++)
                {
                    string curXpath = xpathSplit[i];
                    if (curXpath.Equals(""))
                    {
                        continue;
                    }

                    // A segment without a predicate keeps size 0, so "a" and "a[0]" address the
                    // same first occurrence.
                    int size = 0;
                    bool endNode = (i == xpathSplit.Length - 1);
                    string name = StripIndex(curXpath);
                    // The check is greater than 0 rather than at least 0, so a segment that starts
                    // with '[' gets no index and keeps size 0.
                    if (curXpath.IndexOf('[') > 0)
                    {
                        size = GetIndex(curXpath);
                    }
                    // The first segment of a path is matched against the top-level elements by
                    // name only; any index on it is used only for type P values below.
                    if (current == null)
                    {
                        /* Find the first element if it already exists, if it doesn't create a new element */
                        foreach (JsonValueType element in elements)
                        {
                            if (element.q().Equals(name))
                            {
                                current = element;
                                break;
                            }
                        }

                        if (current == null)
                        {
                            current = new JsonValueType(name, "");
                            if (endNode)
                            {
                                // A type P value goes into a nameless child, not into the node
                                // itself, so repeated values for the same path can gather as
                                // entries under one node.
                                if (nodeType == JsonValueType.P && hX != null)//EVDEFEN
                                {
                                    var cd = new JsonValueType("", hX);
                                    current.S(cd);
                                }
                                else
                                {
                                    current.c(hX);
                                }
                                current.M(nodeType);
                            }
                            else if (emitArrays && nodeType <= JsonValueType.w)//It's an "intermediate" node and the output should be a JSONArray at this node
                            {
                                // This reads the next segment, which always exists because the
                                // node is not the end node; a following "Row" makes this node an
                                // array of rows.
                                if (StripIndex(xpathSplit[i + 1]).Equals("Row"))
                                {
                                    current.M(JsonValueType.P);
                                }
                                else
                                {
                                    current.M(JsonValueType.t);
                                }
                            }
                            elements.Add(current);
                        }
                        else
                        {
                            // A repeated top-level type P value adds another entry; when the node
                            // already holds Row children, the entry is wrapped in a new Row so all
                            // children stay Row.
                            if (nodeType == JsonValueType.P && size > 0)
                            {
                                //CD inside of an array
                                JsonValueType cd = new JsonValueType("", hX);
                                if (current.N().D() > 0 && current.u(0).q().Equals("Row"))
                                {
                                    JsonValueType rE = new JsonValueType("Row", "", JsonValueType.P);
                                    rE.S(cd);
                                    current.S(rE);
                                }
                                else
                                {
                                    current.S(cd);
                                }
                            }
                            else if (endNode && nodeType > JsonValueType.w)
                            {
                                // add the node type to the existing node
                                current.M(nodeType);
                            }
                        }
                    }
                    else
                    {
                        /* Find the if it already exists, if it doesn't create a new element */
                        bool hasNode = false;
                        int childIndex = -1;
                        int childNameIndex = -1;
                        // childIndex counts name matches starting at -1, so the loop stops once
                        // the match for position 'size' is found. For example, with size 2 it
                        // stops at the third child named like the segment.
                        for (int j = 0; childIndex < size && j < current.N().D(); j++)
                        {
                            if (current.u(j).q().Equals(name))
                            {
                                hasNode = true;
                                childNameIndex = j;
                                if (endNode)
                                {
                                    // For array values the child index jumps to the last entry of
                                    // the matched child, so the test against size reflects how
                                    // many entries the array holds.
                                    if ((nodeType == JsonValueType.P && !name.Equals("Row")) || (emitArrays && current.u(j).l() == JsonValueType.P))
                                    {
                                        childIndex = current.u(j).N().D() - 1;
                                        continue;
                                    }
                                }
                                childIndex++;
                            }
                        }

                        // When emitArrays is set, intermediate nodes and Row wrappers are reshaped
                        // into arrays; otherwise the branch below builds a plain tree.
                        if (emitArrays)
                        {
                            if (!hasNode)
                            {
                                //This branch handles the passing of a value at the end of a path and adds it to
                                //an existing branch that doesn't have that node.
                                // we don't have this node   
                                JsonValueType node = new JsonValueType(name, endNode ? hX : "", nodeType);
                                // A Row that gains a named child holds an object and not a value,
                                // so it is switched to type t.
                                if (current.q().Equals("Row"))
                                {
                                    current.M(JsonValueType.t);
                                }
                                current.S(node);
                                current = node;
                            }
                            else
                            {
                                //The branch handles adding nodes that do exist within an existing structure
                                // Existing item
                                if (childIndex == size)
                                {                        //there's a node, repeat the top node  but go down a level
                                    if (endNode)
                                    {       // end node, existing node, set the value  and end parsing
                                        current = current.u(childNameIndex);
                                        current.c(hX);
                                    }
                                    else
                                    {     // middle node, existing node, descend and continue parsing
                                        current = current.u(childNameIndex);
                                    }
                                }
                                else if (childNameIndex >= 0 && childNameIndex < current.N().D())
                                {
                                    JsonValueType child = current.u(childNameIndex);
                                    if (endNode)
                                    {
                                        //validate that there is a value node in the position  0  of the children, if not, move it in and make child a JsonArray
                                        if (child.N().D() == 0 && child.l() != JsonValueType.P)
                                        {
                                            JsonValueType tempChild = new JsonValueType("", child.B(), child.l());
                                            child.c("");
                                            child.M(JsonValueType.P);
                                            child.S(tempChild);
                                        }
                                        // When the array already holds Row entries, the plain
                                        // value is not added, so a Row array never gets a mix of
                                        // Row and nameless entries.
                                        if (!child.u(0).q().Equals("Row"))
                                        {
                                            JsonValueType tempChild = new JsonValueType("", hX, nodeType);
                                            child.S(tempChild);
                                        }
                                    }
                                    else if (name.Equals("Row"))
                                    {
                                        JsonValueType tempChild = new JsonValueType("Row", "", nodeType < JsonValueType.t ? JsonValueType.t : nodeType);
                                        if (endNode)
                                        {
                                            tempChild.S(new JsonValueType("", hX, nodeType));
                                        }
                                        current.S(tempChild);
                                        current = tempChild;
                                    }
                                    else
                                    {
                                        //validate that there are rows in child
                                        if (!child.u(0).q().Equals("Row"))
                                        {
                                            //validate that there is a single child, put it into a new element
                                            //create a new child element, and copy the parts of child to that  element.
                                            //reset child to be an array
                                            //   set it as the parent
                                            JsonValueType tempChild = new JsonValueType("Row", JsonValueType.t, new ItemList2(child.N()));
                                            child.k();
                                            child.M(JsonValueType.P);
                                            child.S(tempChild);
                                            tempChild = new JsonValueType("Row", "", JsonValueType.t);
                                            child.S(tempChild);
                                            current = tempChild;
                                        }
                                        else if (size == child.N().D())
                                        {
                                            //status quo of row
                                            JsonValueType tempChild = new JsonValueType("Row", "", JsonValueType.P);
                                            child.S(tempChild);
                                            current = tempChild;
                                        }
                                        else
                                        {
                                            // Otherwise the path continues inside the last row.
                                            current = child.u(child.N().D() - 1);
                                        }
                                    }
                                }
                                else
                                {
                                    // The index is more than one past the last match, so the path
                                    // would leave a gap in the repeated elements.
                                    throw new MelmeTro.MIRORELException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                                }
                            }
                        }
                        else
                        {
                            if (!hasNode)
                            {
                                JsonValueType node;
                                if (endNode && nodeType == JsonValueType.P && hX != null)//EVDEFEN
                                {
                                    current.M(JsonValueType.t);
                                    // With decodeValue, or with an empty value, the value goes
                                    // into a nameless child; otherwise it is stored on the node
                                    // itself.
                                    if (decodeValue || StringUtil2.Tk(hX))
                                    {
                                        node = new JsonValueType(name, "", nodeType);
                                        JsonValueType proc = new JsonValueType("", hX);//EVDEFEN
                                        node.S(proc);
                                    }
                                    else
                                    {
                                        node = new JsonValueType(name, hX, nodeType);
                                    }
                                }
                                else if (name.Equals("Row"))
                                {
                                    // if we're adding a row node, all parents have to be arrays and all their children have to be rows
                                    for (int rows = 0; rows < current.N().D(); rows++)
                                    {
                                        if (!current.u(rows).q().Equals("Row"))
                                        {
                                            node = current.u(rows);
                                            JsonValueType temp = new JsonValueType(node.q(), node.B(), node.l());
                                            node.E("Row");
                                            node.c("");
                                            node.M(JsonValueType.P);
                                            node.S(temp);
                                        }
                                    }
                                    if (current.l() == JsonValueType.t)
                                    {
                                        current.M(JsonValueType.P);
                                    }

                                    // The type is raised to at least t, so a Row is never created
                                    // as a plain value.
                                    node = new JsonValueType(name, endNode ? hX : "", nodeType < JsonValueType.t ? JsonValueType.t : nodeType);
                                }
                                else if (!endNode)
                                {
                                    if (current.q().Equals("Row"))
                                    {
                                        current.M(JsonValueType.t);
                                    }
                                    node = new JsonValueType(name, "", JsonValueType.t);
                                }
                                else
                                {         // the end node MUST be a type P element for us to process it
                                    if (nodeType == JsonValueType.P)
                                    {
                                        current.M(JsonValueType.t);
                                    }
                                    node = new JsonValueType(name, hX, nodeType);
                                }

                                current.S(node);
                                current = node;
                            }
                            else
                            {
                                // When the match count reached the index, the existing node is
                                // reused: an end node has its value overwritten and a middle node
                                // is walked into.
                                if (childIndex == size)
                                {                        //there's a node, repeat the top node  but go down a level
                                    if (endNode)
                                    {       // end node, existing node, set the value  and end parsing
                                        current = current.u(childNameIndex);
                                        current.c(hX);
                                    }
                                    else
                                    {     // middle node, existing node, descend and continue parsing
                                        current = current.u(childNameIndex);
                                    }
                                }
                                else if (childIndex == size - 1)
                                {                // meaning previous iteration found a node with the matching name, valid index to repeat
                                    //                         but the array isn't an array yet
                                    JsonValueType node;
                                    JsonValueType child = current.u(childNameIndex);
                                    if (name.Equals("Row"))
                                    {
                                        node = new JsonValueType("Row", "", nodeType < JsonValueType.t ? JsonValueType.t : nodeType);
                                        if (endNode)
                                        {
                                            node.S(new JsonValueType("", hX, nodeType));
                                        }
                                        current.S(node);
                                        current = node;
                                    }
                                    else if (endNode && nodeType == JsonValueType.P)
                                    {
                                        node = current.u(childNameIndex);
                                        // When the node holds Row entries, the new value is
                                        // wrapped in a Row to keep all entries as Row.
                                        if (node.N().D() > 0 && node.u(0).q().Equals("Row"))
                                        {
                                            node = new JsonValueType("Row", "", JsonValueType.P);
                                            node.S(new JsonValueType("", hX));
                                        }
                                        else
                                        {
                                            node = new JsonValueType("", hX);
                                        }
                                        current.u(childNameIndex).S(node);
                                    }
                                    else if (endNode && child.N().D() == 0 && child.l() != JsonValueType.P)
                                    {
                                        JsonValueType tempChild = new JsonValueType("", child.B(), child.l());
                                        child.c("");
                                        child.M(JsonValueType.P);
                                        child.S(tempChild);

                                        node = new JsonValueType("", hX, nodeType);
                                        child.S(node);
                                    }
                                    else
                                    {
                                        node = new JsonValueType(name, hX, nodeType);
                                        current.S(node);
                                        current = node;
                                    }
                                }
                                else
                                {                    //there's an error, a value can't have children, a parent doesn't have enough   children
                                    // A middle segment whose index skips occurrences is an error.
                                    // An end segment instead falls back to the last match and only
                                    // updates its type.
                                    if (!endNode)
                                    {
                                        throw new MelmeTro.MIRORELException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                                    }
                                    current = current.u(childNameIndex);
                                    current.M(nodeType);
                                }
                            }
                        }
                    }
                }
            }
            catch (MelmeTro.MIRORELException ex)
            {
                // MIRORELException is rethrown as TimeParseException carrying its details; other
                // exceptions pass through as they are.
                throw new TimeParseException("Error adding XPath: " + ex.GetDetails());
            }
            finally
            {
                // Cleared even after an exception, so the next call starts its search at the
                // top-level elements.
                current = null;
            }
        }

        /// <summary>
        /// Returns the index attribute of an xpath; returns 0 if there is no index predicate
        /// </summary>
        /// <param name="xpath">XPath to get the index predicate for</param>
        /// <returns>The index referred to by the predicate</returns>
        private int GetIndex(string xpath)
        {            
            var start = xpath.IndexOf('[');
            var end = xpath.IndexOf(']');
            // Without both brackets, the text "0" is parsed and the index is 0.
            string intString = "0";
            if (start >= 0 && end >= 0)
            {
                intString = StringHelper.S(xpath, start + 1, end);
            }
            try
            {
                return StringUtil2.nc(intString);
            }
            catch (Exception)
            {
                // Any parse failure, such as "a[x]", is reported as an illegal predicate together
                // with the full segment.
                throw new MelmeTro.MIRORELException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + xpath);
            }
        }

        /// <summary>
        /// Encodes a string to the XML Schema standard.  Used for instances when the node names are user
        /// specified and use invalid characters for an XML element name.
        /// </summary>
        /// <param name="node"> The node name</param>
        /// <returns> The node name encoded for Xml</returns>
        private string EncodeValue(string node)
        {
            // A null value is returned as it is, so the encoding call never gets null.
            if (node == null)
            {
                return node;
            }
            if (encodeValues)
            {
                return StringUtil2.Ew(node);
            }
            return node;
        }

        /// <summary>
        /// Strips the index predicate from a path element string
        /// </summary>
        /// <param name="element">The path element, for example:  "/some_node[3]"</param>
        /// <returns>The name of the node ("/some_node[3]" would return "/some_node")</returns>
        private string StripIndex(string element)
        {
            var index = element.IndexOf('[');
            if (index >= 0)
            {
                return StringHelper.S(element, 0, index);
            }
            return element;
        }

        /// <summary>
        /// toString
        /// </summary>
        /// <returns> JSON Representation of xpaths</returns>
        public override string ToString()
        {
            var res = new TextBuilder2();
            for (int i = 0; i < elements.D(); i++)
            {
                JsonValueType element = (JsonValueType)elements.q(i);
                element.Y("", res, keepEmpty);
            }

            // A tree that renders as only an empty array or empty object gives an empty string
            // rather than "[]" or "{}".
            if (res.ToString().Equals("[]") || res.ToString().Equals("{}"))
            {
                return "";
            }
            return res.ToString();
        }

    }
}
