/*
 * Parses a parenthesised filter expression held as bytes into a tree of FilterNode objects,
 * tagging each node with a numeric operation code. Build parses once and caches the root. Parse
 * handles the outer parenthesis and the '&', '|' and '!' prefixes, pulling each child out through
 * ReadSubFilter; that method returns a fresh FilterParser positioned on the child, so nesting is
 * handled by recursion. Single comparisons go through ParseItem, which walks the value byte by
 * byte as a small state machine over the operation code. Any failure, including running off the
 * array, surfaces as ProtocolException 335.
 */
using System;

namespace ODataProvider
{
    internal sealed class FilterParser
    {
        /// <summary>
        /// Every sub-parser shares this array; each one keeps only its own position.
        /// </summary>
        private byte[] data;

        private int position;

        /// <summary>
        /// Null until Parse succeeds; Build uses it as a cache.
        /// </summary>
        private FilterNode root;

        internal FilterParser(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }
        /// <summary>
        /// Skips whitespace (space and bytes 9 to 13), then returns null unless the next byte is
        /// '('. That null ends the child loop in Parse once it reaches the closing ')' of a
        /// compound filter.
        /// </summary>
        private FilterParser ReadSubFilter()
        {
            while (this.data[this.position] == 32 || (this.data[this.position] >= 9 && this.data[this.position] <= 13))
            {
                this.position++;
            }
            int depth = 0;
            int start = this.position;
            if (this.data[this.position] != 40)
            {
                return null;
            }
            // Counts '(' and ')' to find the matching close, skipping the byte after a backslash
            // so an escaped parenthesis does not change depth. On return this.position sits just
            // past the child, ready for the next sibling.
            while (this.position < this.data.Length)
            {
                byte b = this.data[this.position++];
                switch (b)
                {
                    case 40:
                        depth++;
                        break;
                    default:
                        if (b == 92)
                        {
                            this.position++;
                        }
                        break;
                    case 41:
                        depth--;
                        break;
                }
                // Depth returns to 0 only at the byte that closes the first '('; for "(a=1)(b=2)"
                // that is the first ')'.
                if (depth == 0)
                {
                    return new FilterParser(this.data, start);
                }
            }
            // Reached when the data ends before the parentheses balance.
            throw new ProtocolException(335, "Error in filter.");
        }
        /// <summary>
        /// Splits the text before ":=" of an extensible match. For "cn:dn:r" the ":dn" index is 2,
        /// so Mc gets offset 0 and length 2, Sy gets offset 6 (just past ":dn:"), and dnAttributes
        /// is true. Without ":dn", "cn:r" is split at the first ':' in the same way, and text with
        /// no ':' is all attribute.
        /// </summary>
        private void AddExtensibleMatch(FilterNode node, string description, string matchValue)
        {
            int index = description.IndexOf(":dn", System.StringComparison.Ordinal);
            string rule = "";
            string attribute = "";
            bool dnAttributes = index >= 0;
            if (dnAttributes)
            {
                attribute = StringHelper.Mc(description, 0, index);
                rule = StringHelper.Sy(description, index + 4);
            }
            else
            {
                index = description.IndexOf(":", System.StringComparison.Ordinal);
                if (index > -1)
                {
                    attribute = StringHelper.Mc(description, 0, index);
                    rule = StringHelper.Sy(description, index + 1);
                }
                else
                {
                    attribute = description;
                }
            }
            // Rule and attribute are added only when non-empty, while the match value and the dn
            // flag are always added, using codes 129 to 132; the node itself gets 169.
            if (rule.Length > 0)
            {
                node.m(StringHelper.WT(rule), 129);
            }
            if (attribute.Length > 0)
            {
                node.m(StringHelper.WT(attribute), 130);
            }
            node.m(StringHelper.WT(matchValue), 131);
            node.g(dnAttributes, 132);
            node.Q(169);
        }
        /// <summary>
        /// Stops on the first '=' at or after position; ParseItem relies on the byte just before it
        /// to pick the operator.
        /// </summary>
        private void SkipToEquals()
        {
            while (this.data[this.position] != 61)
            {
                this.position++;
            }
        }
        private FilterNode ParseItem()
        {
            int start = this.position;
            int operation = 0;
            FilterNode item = new FilterNode();
            FilterNode substrings = null;
            try
            {
                this.SkipToEquals();
                // The byte before '=' picks the operation: '>' gives 165, '<' gives 166, '~' gives
                // 168 and ':' starts an extensible match. Any other byte leaves 0, and the value
                // decides the code later.
                byte b = this.data[this.position - 1];
                switch (b)
                {
                    case 62:
                        operation = 165;
                        break;
                    case 60:
                        operation = 166;
                        break;
                    default:
                        if (b == 126)
                        {
                            operation = 168;
                        }
                        break;
                    case 58:
                        {
                            // The description leaves out the ':' before '='. The match value runs
                            // to the end of the data and is cut at its first ')', so "(cn:=x)"
                            // gives the description "cn" and the value "x".
                            string description = StringHelper.Mh(this.data, start, this.position - 1 - start);
                            string matchValue = StringHelper.Mh(this.data, this.position + 1, this.data.Length - (this.position + 1));
                            if (matchValue.IndexOf(")", System.StringComparison.Ordinal) > 0)
                            {
                                matchValue = StringHelper.Mc(matchValue, 0, matchValue.IndexOf(")", System.StringComparison.Ordinal));
                            }
                            this.AddExtensibleMatch(item, description, matchValue);
                            // The extensible node becomes the single child of a new FilterNode,
                            // which is returned with no operation set on it.
                            substrings = new FilterNode();
                            substrings.HC(item);
                            return substrings;
                        }
                }
                // With an operator byte before '=', the attribute ends one byte earlier, so
                // "(age>=5)" yields "age", not "age>".
                int end = ((operation != 0) ? (this.position - 1) : this.position);
                byte[] attribute = new byte[end - start];
                Clock2.A(this.data, start, attribute, 0, end - start);
                item.f(attribute);
                // Steps past '=' onto the first value byte.
                this.position++;
                MemoryOutputStream buffer = new MemoryOutputStream();
                while (true)
                {
                    // The operation code doubles as the state: 0 means nothing read yet, 163 a
                    // plain value, 135 a leading '*', and 164 substrings. Each byte is consumed
                    // until ')' ends the value.
                    byte current = this.data[this.position++];
                    if (current == 42)
                    {
                        // On '*': state 0 goes to 135, and a second '*' from 135 starts substrings
                        // with no first chunk. From 163 the text so far becomes the first chunk
                        // (128); in 164 a non-empty chunk is a middle piece (129). After an
                        // operator such as '>' a '*' is an error.
                        switch (operation)
                        {
                            default:
                                throw new ProtocolException(335, "Error in filter.");
                            case 0:
                                operation = 135;
                                break;
                            case 135:
                                operation = 164;
                                break;
                            case 163:
                                operation = 164;
                                substrings = new FilterNode();
                                substrings.m(buffer.i(), 128);
                                break;
                            case 164:
                                {
                                    byte[] chunk = buffer.i();
                                    if (chunk.Length != 0)
                                    {
                                        substrings.m(chunk, 129);
                                    }
                                    break;
                                }
                        }
                        buffer = new MemoryOutputStream();
                        continue;
                    }
                    if (current == 41)
                    {
                        // On ')': "(cn=*)" still holds 135 and returns a fresh node carrying the
                        // attribute with 135. In 164 a non-empty last chunk becomes the final
                        // piece (130). Comparisons store the collected value through f. Trace
                        // "(cn=a*b*c)": 'a' sets 163, '*' makes "a" the first chunk, the next '*'
                        // adds "b" as a middle piece, and ')' adds "c" as the last and returns
                        // code 164.
                        switch (operation)
                        {
                            case 135:
                                item = new FilterNode();
                                item.m(attribute, operation);
                                return item;
                            case 164:
                                {
                                    byte[] lastChunk = buffer.i();
                                    if (lastChunk.Length != 0)
                                    {
                                        substrings.m(lastChunk, 130);
                                    }
                                    substrings.WF();
                                    item.HC(substrings);
                                    break;
                                }
                            case 163:
                            case 165:
                            case 166:
                            case 168:
                                item.f(buffer.i());
                                break;
                            case 167:
                                break;
                        }
                        item.Q(operation);
                        return item;
                    }
                    // A plain byte with no '*' before it makes the value a plain one (163). After
                    // a single leading '*' it switches to substrings with no first chunk, as in
                    // "(cn=*x)".
                    switch (operation)
                    {
                        case 0:
                            operation = 163;
                            break;
                        case 135:
                            operation = 164;
                            substrings = new FilterNode();
                            break;
                    }
                    // A backslash followed by a hex-digit character passes the two bytes from
                    // there to TemplateWriter.P and skips both; any other byte after the backslash
                    // is taken literally.
                    if (current == 92)
                    {
                        if ((this.data[this.position] >= 48 && this.data[this.position] <= 57) || (this.data[this.position] >= 65 && this.data[this.position] <= 70) || (this.data[this.position] >= 97 && this.data[this.position] <= 102))
                        {
                            current = TemplateWriter.P(this.data, this.position);
                            this.position += 2;
                        }
                        else
                        {
                            current = this.data[this.position++];
                        }
                    }
                    buffer.qb(current);
                }
            }
            catch (System.Exception ex)
            {
                // Every failure, including the ProtocolException for an unexpected '*', is
                // rethrown as code 335 with the inner message appended.
                string message = "Error in filter: " + ProtocolException.K(ex);
                throw new ProtocolException(335, message);
            }
        }
        private void Parse()
        {
            try
            {
                // The start position must hold '('; the byte after it decides between a compound
                // and a single comparison.
                if (this.data[this.position++] != 40)
                {
                    throw new ProtocolException(335, "Error in filter.");
                }
                this.root = new FilterNode();
                // '&', '|' and '!' map to 160, 161 and 162 and collect each parenthesised child.
                // Any other byte means a single comparison, added as the root's only child.
                switch (this.data[this.position])
                {
                    default:
                        this.root.HC(this.ParseItem());
                        break;
                    case 38:
                    case 124:
                    case 33:
                        {
                            int operation = this.data[this.position] == 38 ? 160 : (this.data[this.position] == 124 ? 161 : 162);
                            this.position++;
                            FilterParser subFilter;
                            // Each child gets its own FilterParser whose Build recurses, so
                            // "(&(a=1)(|(b=2)(c=3)))" nests one node per level.
                            while ((subFilter = this.ReadSubFilter()) != null)
                            {
                                this.root.HC(subFilter.Build());
                            }
                            this.root.Q(operation);
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                string message = "Error in filter: " + ProtocolException.K(ex);
                throw new ProtocolException(335, message);
            }
        }
        /// <summary>
        /// Later calls return the same cached root without parsing again.
        /// </summary>
        internal FilterNode Build()
        {
            if (this.root == null)
            {
                this.Parse();
            }
            return this.root;
        }
    }
}
