/*
 * Turns parse events into canonical-form XML text, one event per ProcessEvent call, with each
 * event type routed to its own builder: start tags with sorted namespace declarations and
 * attributes, end tags, characters, processing instructions, and event 3 text in comment modes.
 * Each built piece goes through EmitOutput, which adds line breaks around top-level instructions
 * and event 3 text. In modes 2 and 3 the work is split by pass: with pass at 0, events only build
 * NamespaceFrame entries in frames. FinishOutput then sets pass to 1, so later events are written
 * and FilterNamespaces consults those frames. A second FinishOutput ends the run.
 */
namespace ODataProvider
{
	using System;
	
	
    
    
    internal sealed class CanonicalXmlProcessor : XmlProcessor
    {
        
        /// <summary>
        /// Mode number set through SetMode. TransformPipeline.GetMode yields 0 to 5. Modes 2 and 3
        /// make IsExclusive true, and modes 1, 3 and 5 let event 3 text through ProcessEvent.
        /// </summary>
        private int mode;
        
        /// <summary>
        /// Set after a top-level event 5 or 3 is written, so that the next text with a positive X
        /// gets a newline before it. EmitOutput clears it once that newline has been written.
        /// </summary>
        private bool pendingNewline;
        
        /// <summary>
        /// Becomes true after the first text with a positive X. Until then, a top-level event 5 or
        /// 3 is written with no newline before it.
        /// </summary>
        private bool hasOutput;
        
        /// <summary>
        /// Gates event 4. When false, ProcessEvent drops those events; when true, they go through
        /// ProcessCharacters the same way as event 0.
        /// </summary>
        private bool keepWhitespace;
        
        /// <summary>
        /// Defaults to true in InitializeState. It controls carriage-return handling in both
        /// ProcessCharacters and NormalizeProcessingInstruction.
        /// </summary>
        private bool normalizeNewlines;
        
        /// <summary>
        /// When true, ProcessEvdeFen takes the rawValue branch even for kind EVDEFEN.
        /// SetEscapeEvdefen sets it.
        /// </summary>
        private bool rawEvdefen;
        
        /// <summary>
        /// Used only in exclusive modes: it is 0 while frames are collected and 1 while tags are
        /// written. FinishOutput moves it between the two values.
        /// </summary>
        private int pass;
        
        /// <summary>
        /// Raised on every event 1 in both passes and reset to zero by FinishOutput.
        /// FilterNamespaces and CollectNamespaces use it to pick the frame of the current element.
        /// </summary>
        private int depth;
        
        /// <summary>
        /// Entries from SetInclusivePrefixes. In exclusive mode, FilterNamespaces rebuilds this
        /// list without each entry that resolved for an element, so the list can shrink while
        /// output is written.
        /// </summary>
        private AudienceCollection inclusivePrefixes = new AudienceCollection();
        
        /// <summary>
        /// NamespaceFrame objects, one added per event 1 in the collecting pass. Lookups by level
        /// run from the newest frame backward, and frames whose K() is 0 are taken out.
        /// </summary>
        private ObjectList2 frames = new ObjectList2();
        
        public CanonicalXmlProcessor(object owner, object context) : 
                base(owner, context)
        {
            this.InitializeState();
        }
        /// <summary>
        /// Stores the mode and also passes IsExclusive for the new value to m, so both are updated
        /// by the same call.
        /// </summary>
        public void SetMode(int value)
        {
            mode = value;
            this.m(this.IsExclusive());
        }
        public void ProcessText(string text)
        {
            this.u(text);
        }
        public void SetInclusivePrefixes(string prefixes)
        {
            inclusivePrefixes.t();
            if ((prefixes == null) || (this.X(prefixes) == 0))
            {
                return;
            }
            this.C(prefixes, " ", inclusivePrefixes);
        }
        public void SetKeepWhitespace(bool value)
        {
            keepWhitespace = value;
        }
        public void SetNormalizeNewlines(bool value)
        {
            normalizeNewlines = value;
        }
        public void SetEscapeEvdefen(bool value)
        {
            rawEvdefen = value;
        }
        private void InitializeState()
        {
            mode = 0;
            this.pendingNewline = false;
            this.hasOutput = false;
            pass = 0;
            depth = 0;
            frames.Clear();
            keepWhitespace = false;
            normalizeNewlines = true;
            rawEvdefen = false;
        }
        /// <summary>
        /// Produces the text for events 0 and 4. Carriage returns are handled first when
        /// normalizeNewlines is set, then character references are decoded. When d() is zero,
        /// leading characters that mS accepts are skipped, and text made only of such characters
        /// returns the empty string. The result passes through the base T buffer before it is
        /// returned.
        /// </summary>
        private string ProcessCharacters(string text)
        {
            ByteBuffer2 normalized = new ByteBuffer2();
            int length;
            ByteBuffer2 decoded;
            ByteBuffer2 result;
            // A CR LF pair keeps only the LF, and a lone CR becomes LF: "a\r\nb\rc" turns into
            // "a\nb\nc".
            if (normalizeNewlines)
            {
                length = this.X(text);
                for (int index = 0; index < length; index++)
                {
                    char current = text[index];
                    if ((current == '\r'))
                    {
                        if (((index + 1) < length) && (text[(index + 1)] == '\n'))
                        {
                            continue;
                        }
                        current = '\n';
                    }
                    normalized.Z(current);
                }
                text = normalized.N();
            }
            decoded = new ByteBuffer2();
            // Decoding runs after the newline step, so a carriage return written as a character
            // reference is not turned into LF by that step.
            this.DecodeEntities(text, decoded);
            text = decoded.N();
            if ((this.d() == 0))
            {
                length = this.X(text);
                int start = 0;
                for (; start < length; start++)
                {
                    if (!this.mS(text[start]))
                    {
                        break;
                    }
                }
                if ((start < length))
                {
                    text = StringHelper.Sy(text, start);
                }
                else
                {
                    return "";
                }
            }
            result = new ByteBuffer2();
            length = this.X(text);
            for (int index = 0; index < length; index++)
            {
                char current = text[index];
                if ((current == '\r'))
                {
                    result.N("");
                    continue;
                }
                result.Z(current);
            }
            ((XmlProcessorBase)(this)).T.H(result.N());
            return ((XmlProcessorBase)(this)).T.N();
        }
        /// <summary>
        /// Reshapes instruction text with a state machine. States 0 and 1 skip up to "&lt;" and
        /// then "?". State 2 skips mS characters before the first other character. State 3 copies
        /// the body and sends mS runs to state 5, which writes them as one space. State 4 copies
        /// verbatim after the first line break. State 6 follows a "?", and state 7 ignores
        /// everything after "?&gt;". Text before the first "&lt;" never reaches result.
        /// </summary>
        private string NormalizeProcessingInstruction(string text)
        {
            ByteBuffer2 result = new ByteBuffer2();
            int state = 0;
            int length = this.X(text);
            for (int index = 0; (index < length); index = (index + 1))
            {
                char current = text[index];
                switch (state)
                {
                    case 7:
                        continue;
                    case 0:
                        if ((current != '<'))
                        {
                            continue;
                        }
                        result.Z(current);
                        state = 1;
                        continue;
                    case 1:
                        if ((current != '?'))
                        {
                            continue;
                        }
                        result.Z(current);
                        state = 2;
                        continue;
                    case 2:
                        if (this.mS(current))
                        {
                            continue;
                        }
                        result.Z(current);
                        if ((current == '?'))
                        {
                            state = 6;
                            continue;
                        }
                        state = 3;
                        continue;
                    case 3:
                        // A CR LF pair counts as one break: LF alone when normalizeNewlines is
                        // set, otherwise both characters, and index skips the LF. A lone CR
                        // becomes LF only when normalizeNewlines is set.
                        if ((current == '\r'))
                        {
                            if (((length 
                                        > (index + 1)) 
                                        && (text[(index + 1)] == '\n')))
                            {
                                if (normalizeNewlines)
                                {
                                    result.Z('\n');
                                }
                                else
                                {
                                    result.N("\r\n");
                                }
                                index = (index + 1);
                            }
                            else
                            {
                                result.Z((normalizeNewlines ? '\n' : current));
                            }
                            state = 4;
                            continue;
                        }
                        // After any line break, state 4 copies the rest verbatim, so runs of mS
                        // characters are not collapsed. This lasts until a "?" that is not
                        // followed by ">" sends the machine back to state 3.
                        if ((current == '\n'))
                        {
                            result.Z(current);
                            state = 4;
                            continue;
                        }
                        if (this.mS(current))
                        {
                            state = 5;
                            continue;
                        }
                        result.Z(current);
                        continue;
                    case 4:
                        result.Z(current);
                        if ((current != '?'))
                        {
                            continue;
                        }
                        state = 6;
                        continue;
                    // A "?" followed by ">" ends the instruction. Any other character returns to
                    // state 3, so a lone "?" inside the data is kept.
                    case 6:
                        result.Z(current);
                        if ((current == '>'))
                        {
                            state = 7;
                            continue;
                        }
                        state = 3;
                        continue;
                    // A pending run is written as one space only when another character follows.
                    // When "?" comes next the run is dropped: with mS accepting blanks, "<?a  b
                    // ?>" ends as "<?a b?>".
                    case 5:
                        if (this.mS(current))
                        {
                            continue;
                        }
                        if ((current == '?'))
                        {
                            result.Z(current);
                            state = 6;
                        }
                        else
                        {
                            result.Z(' ');
                            result.Z(current);
                            state = 3;
                        }
                        continue;
                    default:
                        continue;
                }
            }
            ((XmlProcessorBase)(this)).T.H(result.N());
            return ((XmlProcessorBase)(this)).T.N();
        }
        /// <summary>
        /// For kind EVDEFEN with rawEvdefen false, content goes through the "&amp;", "&lt;" and
        /// "&gt;" entity pairs. In every other case rawValue is given to H after content.
        /// ProcessEvent passes name as content and value as rawValue.
        /// </summary>
        private string ProcessEvdeFen(string kind, string content, string rawValue)
        {
            ByteBuffer2 result = new ByteBuffer2();
            result.H(content);
            if ((base.A(kind, "EVDEFEN") 
                        && (rawEvdefen == false)))
            {
                result.TT("&", "&amp;");
                result.TT("<", "&lt;");
                result.TT(">", "&gt;");
            }
            else
            {
                result.H(rawValue);
            }
            ((XmlProcessorBase)(this)).T.H(result.N());
            return ((XmlProcessorBase)(this)).T.N();
        }
        /// <summary>
        /// Fills the four lists for BuildStartTag. The scope from S supplies namespace and
        /// attribute names, FilterNamespaces blanks or extends the declarations, and both name
        /// lists are sorted. Values are then computed in sorted order, so namespaceValues and
        /// attributeValues stay index-aligned with their names. Blank namespace names get an empty
        /// value to keep that alignment.
        /// </summary>
        private void PrepareAttributes(AudienceCollection namespaceNames, AudienceCollection attributeNames, AudienceCollection namespaceValues, AudienceCollection attributeValues)
        {
            ByteBuffer2 escaped = new ByteBuffer2();
            NamespaceScope scope = this.S();
            scope.i(namespaceNames);
            scope.P(attributeNames);
            this.FilterNamespaces(namespaceNames);
            this.SortDeclarations(namespaceNames);
            this.SortAttributes(attributeNames);
            for (int index = 0; (index < namespaceNames.i()); index = (index + 1))
            {
                if (base.A(namespaceNames.j(index), ""))
                {
                    namespaceValues.A("");
                    continue;
                }
                // Namespace values come from W with true, and attribute values from t. Both pass
                // through EscapeAttributeValue into the shared escaped buffer before each value is
                // added.
                this.EscapeAttributeValue(this.W(namespaceNames.j(index), true), escaped);
                namespaceValues.A(escaped.N());
            }
            for (int index = 0; (index < attributeNames.i()); index = (index + 1))
            {
                this.EscapeAttributeValue(this.t(attributeNames.j(index)), escaped);
                attributeValues.A(escaped.N());
            }
        }
        private void BuildEndTag(string name, ByteBuffer2 output)
        {
            output.N("</");
            output.N(name);
            output.N(">");
        }
        /// <summary>
        /// Bubble sort over the declaration names. Each step swaps neighbours for which Ta gives a
        /// positive result, and the inner bound shrinks by one each pass, so n names take n-1
        /// passes. Entries blanked by FilterNamespaces are sorted along with the rest.
        /// </summary>
        private void SortDeclarations(AudienceCollection names)
        {
            ByteBuffer2 first = new ByteBuffer2();
            ByteBuffer2 second = new ByteBuffer2();
            for (int pass = 0; (pass < (names.i() - 1)); pass = (pass + 1))
            {
                for (int index = 0; (index < (names.i() - pass - 1)); index = (index + 1))
                {
                    first.H(names.j(index));
                    second.H(names.j((index + 1)));
                    if ((ByteBuffer2.Ta(first.N(), second.N()) > 0))
                    {
                        names.W(index, second.N());
                        names.W((index + 1), first.N());
                    }
                }
            }
        }
        /// <summary>
        /// Bubble sort of attribute names, using the prefix and local buffers that N fills for each
        /// name. The first test swaps when only the second prefix passes Td(""), or when both pass
        /// and Ta on the local parts is positive. The second test compares what W returns for
        /// "xmlns:" joined with each prefix through y, and then compares the local parts.
        /// </summary>
        private void SortAttributes(AudienceCollection names)
        {
            ByteBuffer2 firstPrefix = new ByteBuffer2();
            ByteBuffer2 firstLocal = new ByteBuffer2();
            ByteBuffer2 secondPrefix = new ByteBuffer2();
            ByteBuffer2 secondLocal = new ByteBuffer2();
            ByteBuffer2 first = new ByteBuffer2();
            ByteBuffer2 second = new ByteBuffer2();
            for (int pass = 0; (pass < (names.i() - 1)); pass = (pass + 1))
            {
                for (int index = 0; (index < (names.i() - pass - 1)); index = (index + 1))
                {
                    first.H(names.j(index));
                    second.H(names.j((index + 1)));
                    this.N(first.N(), firstPrefix, firstLocal);
                    this.N(second.N(), secondPrefix, secondLocal);
                    if (((firstPrefix.Td("") == false) && secondPrefix.Td("")) 
                                || (firstPrefix.Td("") && secondPrefix.Td("") 
                                && (ByteBuffer2.Ta(firstLocal.N(), secondLocal.N()) > 0)))
                    {
                        names.W(index, second.N());
                        names.W((index + 1), first.N());
                    }
                    // The two tests cannot both hold for one pair. The first needs the second
                    // prefix to pass Td(""), while this one needs both prefixes to fail it, so at
                    // most one swap happens per step.
                    if (((firstPrefix.Td("") == false) 
                                && (secondPrefix.Td("") == false)))
                    {
                        firstPrefix.H(this.W(this.y("xmlns:", firstPrefix.N()), true));
                        secondPrefix.H(this.W(this.y("xmlns:", secondPrefix.N()), true));
                        if (((ByteBuffer2.Ta(firstPrefix.N(), secondPrefix.N()) > 0) 
                                    || ((ByteBuffer2.Ta(firstPrefix.N(), secondPrefix.N()) == 0) 
                                        && (ByteBuffer2.Ta(firstLocal.N(), secondLocal.N()) > 0))))
                        {
                            names.W(index, second.N());
                            names.W((index + 1), first.N());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Decodes character references before escaping, so an existing "&amp;quot;" or "&amp;#34;"
        /// becomes a quote and is written back once as "&amp;quot;". Control characters found by
        /// IsControlChar become hex references: a tab, code 9, comes out as "&amp;#x9;". Other
        /// characters, "&lt;" and "&amp;" included, are copied as they stand.
        /// </summary>
        private void EscapeAttributeValue(string value, ByteBuffer2 output)
        {
            ByteBuffer2 input = new ByteBuffer2();
            ByteBuffer2 decoded = new ByteBuffer2();
            output.d();
            input.H(value);
            this.DecodeEntities(input.N(), decoded);
            value = decoded.N();
            int length = this.X(value);
            for (int index = 0; (index < length); index = (index + 1))
            {
                char current = value[index];
                if ((current == '"'))
                {
                    output.N("&quot;");
                    continue;
                }
                if ((this.IsControlChar(current) == true))
                {
                    this.AppendHexReference(output, current);
                    continue;
                }
                output.Z(current);
            }
        }
        /// <summary>
        /// Decides the namespace declarations for the current start tag, editing names in place. In
        /// exclusive modes, the list comes from the frame recorded for depth, plus
        /// inclusivePrefixes entries that resolve to a value. In other modes, declarations from m
        /// that the scope lacks are added when scope.H() holds. Then every name the scope cannot
        /// resolve, or that IsNamespaceRendered reports, is blanked.
        /// </summary>
        private void FilterNamespaces(AudienceCollection names)
        {
            NamespaceScope scope = this.S();
            if ((this.IsExclusive() == true))
            {
                NamespaceFrame frame = this.FindFrame(depth);
                if ((frame == null))
                {
                    names.t();
                }
                else
                {
                    frame.j(names);
                }
                if ((inclusivePrefixes.i() > 0))
                {
                    ByteBuffer2 value = new ByteBuffer2();
                    ByteBuffer2 prefix = new ByteBuffer2();
                    AudienceCollection declared = new AudienceCollection();
                    this.m(declared);
                    AudienceCollection used = new AudienceCollection();
                    for (int index = 0; (index < inclusivePrefixes.i()); index = (index + 1))
                    {
                        prefix.H("");
                        prefix.N(inclusivePrefixes.j(index));
                        value.d();
                        // The entry "xmlns:#default" is looked up under the empty prefix.
                        if (prefix.Td("xmlns:#default"))
                        {
                            prefix.H("");
                        }
                        scope.y(prefix.N(), value);
                        // When the scope gives a value whose f() is not positive, but m lists the
                        // prefix as declared, the value falls back to W with false.
                        if (((value.f() <= 0) 
                                    && (declared.E(prefix.N()) != -1)))
                        {
                            value.H(this.W(prefix.N(), false));
                        }
                        if ((value.f() > 0))
                        {
                            if ((names.E(prefix.N()) < 0))
                            {
                                names.A(prefix.N());
                            }
                            // The index goes into used so that this entry can be left out of
                            // inclusivePrefixes below. The frame and RemoveFromFrames also receive
                            // the prefix.
                            used.l(index);
                            if ((this.IsExclusive() == true))
                            {
                                frame.E(prefix.N());
                                this.RemoveFromFrames(prefix.N(), value.N());
                            }
                        }
                    }
                    // inclusivePrefixes is rebuilt through t() and A from the entries whose index
                    // is not in used, keeping their order. An entry that resolved here is not
                    // offered to later elements.
                    if ((used.i() > 0))
                    {
                        AudienceCollection remaining = new AudienceCollection();
                        for (int index = 0; (index < inclusivePrefixes.i()); index = (index + 1))
                        {
                            bool found = false;
                            for (int usedIndex = 0; (usedIndex < used.i()); usedIndex = (usedIndex + 1))
                            {
                                if ((used.H(usedIndex) == index))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if ((found != true))
                            {
                                remaining.A(inclusivePrefixes.j(index));
                            }
                        }
                        inclusivePrefixes.t();
                        for (int index = 0; (index < remaining.i()); index = (index + 1))
                        {
                            inclusivePrefixes.A(remaining.j(index));
                        }
                        return;
                    }
                }
                return;
            }
            // When scope.H() holds, each name from m that scope.y cannot find is written to the
            // scope with the value from W and added to names, so this tag carries that declaration
            // itself.
            if ((scope.H() == true))
            {
                AudienceCollection declared = new AudienceCollection();
                this.m(declared);
                for (int index = 0; (index < declared.i()); index = (index + 1))
                {
                    string name = declared.j(index);
                    ByteBuffer2 existing = new ByteBuffer2();
                    if ((scope.y(name, existing) == false))
                    {
                        scope.W(name, this.W(name, false));
                        names.A(name);
                    }
                }
            }
            // Names are blanked rather than removed, so positions stay fixed. PrepareAttributes
            // gives blanks an empty value, and BuildStartTag skips them.
            ByteBuffer2 uri = new ByteBuffer2();
            for (int index = 0; (index < names.i()); index = (index + 1))
            {
                string name = names.j(index);
                if (((scope.y(name, uri) == false) 
                            || (this.IsNamespaceRendered(name, uri.N()) == true)))
                {
                    names.W(index, "");
                }
            }
        }
        /// <summary>
        /// Reads the reference at start, where the "&amp;" sits. On success it returns the index
        /// just past the reference, with the character in output; otherwise it returns -1. Only
        /// "&amp;apos;", "&amp;quot;" and numeric forms are read, so "&amp;amp;" and "&amp;lt;"
        /// return -1 and stay as written.
        /// </summary>
        private int DecodeCharReference(string text, int start, ByteBuffer2 output)
        {
            if ((((start + 5) < this.X(text)) 
                        && XmlProcessorBase.P(this.f(text, start, (start + 6)), "&apos;")))
            {
                output.H("'");
                return (start + 6);
            }
            if ((((start + 5) < this.X(text)) 
                        && XmlProcessorBase.P(this.f(text, start, (start + 6)), "&quot;")))
            {
                output.H("\"");
                return (start + 6);
            }
            // From here, at least four characters from start are needed; a shorter tail returns
            // -1.
            if (((start + 3) 
                        >= this.X(text)))
            {
                return -1;
            }
            // Hex form. Each digit, upper or lower case, is added to code times 16, so "&#x41;"
            // gives 4*16+1 = 65, which is 'A', and the return points past the ";". A non-hex
            // character, or a value above 255, returns -1.
            if (XmlProcessorBase.P(this.f(text, start, (start + 3)), "&#x"))
            {
                int end = this.P(text, ";", (start + 3));
                if ((end < 0))
                {
                    return -1;
                }
                int code = 0;
                for (int index = (start + 3); (index < end); index = (index + 1))
                {
                    char digit = text[index];
                    if (((digit >= '0') 
                                && (digit <= '9')))
                    {
                        code = ((code * 16) + (digit - '0'));
                        continue;
                    }
                    if (((digit >= 'a') 
                                && (digit <= 'f')))
                    {
                        code = ((code * 16) + ((digit - 'a') + 10));
                        continue;
                    }
                    if (((digit >= 'A') 
                                && (digit <= 'F')))
                    {
                        code = ((code * 16) + ((digit - 'A') + 10));
                        continue;
                    }
                    return -1;
                }
                if ((code > 255))
                {
                    return -1;
                }
                output.d();
                output.Z((char)code);
                return (end + 1);
            }
            // This test comes after the hex one because "&#x" also begins with "&#". Decimal form:
            // "&#65;" gives 6*10+5 = 65. A non-digit, or a value above 65535, returns -1.
            if (XmlProcessorBase.P(this.f(text, start, (start + 2)), "&#"))
            {
                int end = this.P(text, ";", (start + 2));
                if ((end < 0))
                {
                    return -1;
                }
                int code = 0;
                for (int index = (start + 2); (index < end); index = (index + 1))
                {
                    char digit = text[index];
                    if (((digit < '0') 
                                || (digit > '9')))
                    {
                        return -1;
                    }
                    code = ((code * 10) + (digit - '0'));
                }
                if ((code > 65535))
                {
                    return -1;
                }
                output.d();
                output.Z((char)code);
                return (end + 1);
            }
            return -1;
        }
        /// <summary>
        /// Copies text into output and decodes each reference that DecodeCharReference accepts. An
        /// "&amp;" it rejects is copied alone, and the scan resumes one character later, so
        /// "a&amp;b&amp;#65;" becomes "a&amp;bA". The loop ends when P finds no "&amp;" in the
        /// unread tail.
        /// </summary>
        private void DecodeEntities(string text, ByteBuffer2 output)
        {
            ByteBuffer2 decoded = new ByteBuffer2();
            while (true)
            {
                int ampersand = this.P(text, "&", 0);
                if ((ampersand < 0))
                {
                    output.N(text);
                    return;
                }
                output.N(this.f(text, 0, ampersand));
                int next = this.DecodeCharReference(text, ampersand, decoded);
                if ((next < 0))
                {
                    output.N("&");
                    text = this.j(text, (ampersand + 1));
                    continue;
                }
                output.N(decoded.N());
                text = this.j(text, next);
            }
        }
        /// <summary>
        /// Writes "&amp;#x", then uppercase hex digits, then ";". The mask keeps only the low eight
        /// bits. Digits are taken least significant first and written in reverse: 31 gives F (31 %
        /// 16 = 15), then 1 (31 / 16), so the output is "&amp;#x1F;".
        /// </summary>
        private void AppendHexReference(ByteBuffer2 output, char value)
        {
            output.N("&#x");
            AudienceCollection digits = new AudienceCollection();
            string[] hexDigits = new string[] {
                    "0",
                    "1",
                    "2",
                    "3",
                    "4",
                    "5",
                    "6",
                    "7",
                    "8",
                    "9",
                    "A",
                    "B",
                    "C",
                    "D",
                    "E",
                    "F"};
            int remaining = (value & 255);
            while ((0 < remaining))
            {
                int digit = (remaining % 16);
                remaining = (remaining / 16);
                digits.A(hexDigits[digit]);
            }
            for (int index = (digits.i() - 1); (0 <= index); index = (index - 1))
            {
                output.N(digits.j(index));
            }
            output.N(";");
        }
        private void BuildStartTag(string name, AudienceCollection namespaceNames, AudienceCollection attributeNames, AudienceCollection namespaceValues, AudienceCollection attributeValues, ByteBuffer2 output)
        {
            output.N("<");
            output.N(name);
            for (int index = 0; (index < namespaceNames.i()); index = (index + 1))
            {
                if ((XmlProcessorBase.P(namespaceNames.j(index), "") != true))
                {
                    output.N(" ");
                    output.N(namespaceNames.j(index));
                    output.N("=\"");
                    output.N(namespaceValues.j(index));
                    output.N("\"");
                }
            }
            for (int index = 0; (index < attributeNames.i()); index = (index + 1))
            {
                output.N(" ");
                output.N(attributeNames.j(index));
                output.N("=\"");
                output.N(attributeValues.j(index));
                output.N("\"");
            }
            output.N(">");
        }
        /// <summary>
        /// True for codes 0 through 31 and for 127. The lower bound always holds for a char, so the
        /// test reduces to "at most 31, or exactly 127".
        /// </summary>
        private bool IsControlChar(char value)
        {
            int code = value;
            return ((code == 127) 
                        || ((code >= 0) && !(code > 31)));
        }
        /// <summary>
        /// A true result makes FilterNamespaces blank the name. The result is false when the
        /// current scope's H() holds. Otherwise scopes are walked from d()-2 downward, stopping
        /// after the first one whose H() holds, and the first scope where y finds the prefix
        /// decides through Td against uri. If none has the prefix, only a uri whose X is zero
        /// counts.
        /// </summary>
        private bool IsNamespaceRendered(string prefix, string uri)
        {
            if ((this.S().H() == true))
            {
                return false;
            }
            ByteBuffer2 value = new ByteBuffer2();
            int start = (this.d() - 2);
            bool stop = false;
            for (int index = start; (0 <= index); index = (index - 1))
            {
                if ((stop == true))
                {
                    break;
                }
                NamespaceScope scope = this.E(index);
                if ((scope.H() == true))
                {
                    stop = true;
                }
                if ((scope.y(prefix, value) == true))
                {
                    return value.Td(uri);
                }
            }
            if ((this.X(uri) == 0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Modes 2 and 3 are the ones GetMode assigns to EXC_C14N and EXC_C14N_COMMENTS. They
        /// switch on the pass-based flow in ProcessEvent and FinishOutput.
        /// </summary>
        private bool IsExclusive()
        {
            return ((mode == 3) 
                        || (mode == 2));
        }
        /// <summary>
        /// Searches from the newest frame backward, so when several frames share a level, the
        /// latest one whose u() matches is returned. Returns null when none matches.
        /// </summary>
        private NamespaceFrame FindFrame(int level)
        {
            for (int index = (frames.Count - 1); (0 <= index); index = (index - 1))
            {
                NamespaceFrame frame = ((NamespaceFrame)(frames[index]));
                if ((frame.u() == level))
                {
                    return frame;
                }
            }
            return null;
        }
        /// <summary>
        /// Frames up to and including the first one whose C accepts prefix are left alone. In each
        /// later frame, y receives prefix when B gives a value whose f() is not positive, or one
        /// that passes Td against uri. The second loop walks backward so that RemoveAt does not
        /// shift entries still to be checked.
        /// </summary>
        private void RemoveFromFrames(string prefix, string uri)
        {
            bool found = false;
            for (int index = 0; (index < frames.Count); index = (index + 1))
            {
                NamespaceFrame frame = ((NamespaceFrame)(frames[index]));
                if ((found == false))
                {
                    if ((frame.C(prefix) == true))
                    {
                        found = true;
                    }
                    continue;
                }
                ByteBuffer2 value = new ByteBuffer2();
                frame.B(prefix, value);
                if (((value.f() <= 0) 
                            || (value.Td(uri) == true)))
                {
                    frame.y(prefix);
                }
            }
            for (int index = (frames.Count - 1); (0 <= index); index = (index - 1))
            {
                if (((NamespaceFrame)(frames[index])).K() == 0)
                {
                    frames.RemoveAt(index);
                }
            }
        }
        /// <summary>
        /// Compares by reference, not by contents, and removes only the last matching entry.
        /// </summary>
        private void RemoveFrame(NamespaceFrame frame)
        {
            for (int index = (frames.Count - 1); (0 <= index); index = (index - 1))
            {
                if (object.ReferenceEquals(frames[index], frame))
                {
                    frames.RemoveAt(index);
                    return;
                }
            }
        }
        /// <summary>
        /// Runs only in the collecting pass. On event 1 it adds a frame and gives depth to both the
        /// scope and the frame. The frame receives each prefix key from GetVisiblyUsedPrefixes that
        /// IsPrefixInScope rejects, plus each declared name that matches inclusivePrefixes, and
        /// then frame.N receives the scope. On event 2, the frame found for scope.g() is removed
        /// when its K() is 0.
        /// </summary>
        private void CollectNamespaces(int eventType)
        {
            if ((eventType == 1))
            {
                AudienceCollection prefixes = new AudienceCollection();
                NamespaceFrame created = new NamespaceFrame();
                frames.Add(created);
                NamespaceFrame frame = ((NamespaceFrame)(CollectionUtil.N(frames)));
                NamespaceScope scope = this.S();
                scope.R(depth);
                frame.H(depth);
                this.GetVisiblyUsedPrefixes(scope, prefixes);
                for (int index = 0; (index < prefixes.i()); index = (index + 1))
                {
                    if ((this.IsPrefixInScope(prefixes.j(index)) != true))
                    {
                        frame.E(prefixes.j(index));
                    }
                }
                if ((inclusivePrefixes.i() > 0))
                {
                    AudienceCollection declared = new AudienceCollection();
                    scope.i(declared);
                    for (int index = 0; (index < declared.i()); index = (index + 1))
                    {
                        ByteBuffer2 name = new ByteBuffer2();
                        name.H(declared.j(index));
                        // Declared names are cut through j at 5, and after a ":" test at 1, before
                        // being matched against inclusivePrefixes. The uncut name is what goes
                        // into the frame.
                        if ((name.TA("") == true))
                        {
                            name.H(this.j(name.N(), 5));
                            if ((name.TA(":") == true))
                            {
                                name.H(this.j(name.N(), 1));
                            }
                        }
                        if ((inclusivePrefixes.E(name.N()) != -1))
                        {
                            frame.E(declared.j(index));
                        }
                    }
                }
                frame.N(scope);
                return;
            }
            if ((eventType == 2))
            {
                NamespaceScope scope = this.S();
                NamespaceFrame frame = this.FindFrame(scope.g());
                if ((frame.K() == 0))
                {
                    this.RemoveFrame(frame);
                }
            }
        }
        /// <summary>
        /// Builds prefix keys for one element. Each attribute name whose colon position is above 0
        /// adds ":" plus the text that K(0, colon) leaves, once per key. The element name from
        /// scope.j() adds its own key, which stays as set by H("") when that name has no colon.
        /// </summary>
        private void GetVisiblyUsedPrefixes(NamespaceScope scope, AudienceCollection prefixes)
        {
            ByteBuffer2 name = new ByteBuffer2();
            ByteBuffer2 prefix = new ByteBuffer2();
            AudienceCollection attributes = new AudienceCollection();
            prefixes.t();
            int colon = -1;
            scope.P(attributes);
            for (int index = 0; (index < attributes.i()); index = (index + 1))
            {
                prefix.H("");
                name.H(attributes.j(index));
                colon = name.TH(":");
                if ((0 < colon))
                {
                    name.K(0, colon);
                    prefix.N(":");
                    prefix.N(name.N());
                    if ((prefixes.E(prefix.N()) < 0))
                    {
                        prefixes.A(prefix.N());
                    }
                }
            }
            prefix.H("");
            name.H(scope.j());
            colon = name.TH(":");
            if ((0 < colon))
            {
                name.K(0, colon);
                prefix.N(":");
                prefix.N(name.N());
            }
            if ((prefixes.E(prefix.N()) < 0))
            {
                prefixes.A(prefix.N());
            }
        }
        /// <summary>
        /// Walks scopes from d()-2 downward. The first scope whose frame, found through FindFrame
        /// on g(), accepts prefix through C decides: i(prefix, index) is compared with W(prefix,
        /// true) through Td. With no such frame, the result is A between "" and W(prefix, true).
        /// CollectNamespaces records a prefix only when this returns false.
        /// </summary>
        private bool IsPrefixInScope(string prefix)
        {
            for (int index = (this.d() - 2); (0 <= index); index = (index - 1))
            {
                NamespaceScope scope = this.E(index);
                NamespaceFrame frame = this.FindFrame(scope.g());
                if (((frame != null) 
                            && (frame.C(prefix) == true)))
                {
                    ByteBuffer2 value = new ByteBuffer2();
                    value.H(this.i(prefix, index));
                    return value.Td(this.W(prefix, true));
                }
            }
            if ((base.A("", this.W(prefix, true)) == true))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Dispatches one event by eventType. Event 1 builds a start tag, 2 an end tag and 5 a
        /// processing instruction. Event 3 text is kept only in some modes, 0 is treated as
        /// characters, and 6 is the EVDEFEN case. Event 4 is treated as characters only with
        /// keepWhitespace. Other values write nothing.
        /// </summary>
        protected internal override void ProcessEvent(int eventType, string value, string kind, string name, string endName)
        {
            if ((eventType == 1))
            {
                // depth rises before the pass check, so both passes count elements the same way
                // and frame levels match.
                depth = (depth + 1);
            }
            // In the collecting pass nothing is written; only frames are built.
            if ((this.IsExclusive() 
                        && (pass == 0)))
            {
                this.CollectNamespaces(eventType);
                return;
            }
            if ((eventType == 1))
            {
                AudienceCollection namespaceNames = new AudienceCollection();
                AudienceCollection attributeNames = new AudienceCollection();
                AudienceCollection namespaceValues = new AudienceCollection();
                AudienceCollection attributeValues = new AudienceCollection();
                ByteBuffer2 tag = new ByteBuffer2();
                this.PrepareAttributes(namespaceNames, attributeNames, namespaceValues, attributeValues);
                this.BuildStartTag(name, namespaceNames, attributeNames, namespaceValues, attributeValues, tag);
                this.EmitOutput(eventType, tag.N());
                return;
            }
            if ((eventType == 2))
            {
                ByteBuffer2 tag = new ByteBuffer2();
                this.BuildEndTag(endName, tag);
                this.EmitOutput(eventType, tag.N());
                return;
            }
            if ((eventType == 5))
            {
                ByteBuffer2 instruction = new ByteBuffer2();
                instruction.H(this.NormalizeProcessingInstruction(value));
                // An instruction that passes the "xml version" test is dropped, as is one whose
                // f() is zero.
                if ((instruction.NN("xml version") == true))
                {
                    return;
                }
                if ((instruction.f() == 0))
                {
                    return;
                }
                this.EmitOutput(eventType, instruction.N());
                return;
            }
            if ((eventType == 3))
            {
                // Modes 1, 3 and 5 are the ones GetMode gives to the names ending in _COMMENTS.
                if (((mode == 1) 
                            || ((mode == 3) 
                            || (mode == 5))))
                {
                    this.EmitOutput(eventType, value);
                }
                return;
            }
            if ((eventType == 0))
            {
                this.EmitOutput(eventType, this.ProcessCharacters(value));
                return;
            }
            if ((eventType == 6))
            {
                this.EmitOutput(eventType, this.ProcessEvdeFen(kind, name, value));
                return;
            }
            if (((eventType == 4) 
                        && (keepWhitespace == true)))
            {
                this.EmitOutput(eventType, this.ProcessCharacters(value));
            }
        }
        /// <summary>
        /// In exclusive modes, the first call ends the collecting pass: pass becomes 1, depth
        /// returns to 0 so levels line up with the recorded frames again, and sT and sY run without
        /// finishing the base. The second call resets pass, depth and frames and then finishes
        /// through the base, leaving state ready for another run. Other modes finish at once.
        /// </summary>
        protected internal override void FinishOutput()
        {
            if ((this.IsExclusive() == true))
            {
                if ((pass == 0))
                {
                    pass = 1;
                    depth = 0;
                    this.sT();
                    this.sY();
                    return;
                }
                pass = 0;
                depth = 0;
                frames.Clear();
                base.FinishOutput();
                return;
            }
            base.FinishOutput();
        }
        /// <summary>
        /// At d() zero, event 5 and event 3 text sits on its own line: Z gets a newline before it
        /// once anything has been written, and pendingNewline puts one before the next text with a
        /// positive X. For example, an instruction followed by the root tag gives "&lt;?pi?&gt;",
        /// then "\n", then "&lt;root&gt;".
        /// </summary>
        protected internal override void EmitOutput(int eventType, string text)
        {
            if ((((eventType == 5) 
                        || (eventType == 3)) 
                        && (this.d() == 0)))
            {
                if ((this.hasOutput == true))
                {
                    this.Z("\n");
                }
                this.Z(text);
                this.pendingNewline = true;
            }
            else
            {
                if (((this.pendingNewline == true) && (0 < this.X(text))))
                {
                    this.Z("\n");
                    this.pendingNewline = false;
                }
                this.Z(text);
            }
            if (((this.hasOutput == false) && (0 < this.X(text))))
            {
                this.hasOutput = true;
            }
        }
    }
}
