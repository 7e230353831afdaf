/*
 * Converts EDI segment containers to an XML form and parses that XML back into segment containers.
 * On output, WriteNode writes one element per segment; envelope headers put their fields in a Meta
 * child and leave the envelope element open, and the two assembleField overloads write composite
 * and simple fields with optional descriptions and Code/Value expansion. On input, LookupNode
 * feeds text to a DOM-building XmlTextParser whose OnStartElement and OnEndElement callbacks run a
 * three-state machine; transferNVL turns each finished element into an EdiSegment, which is left
 * in segmentContainer for the caller. The interchange header's first field name chooses a
 * syntax-specific inner writer through SelectSyntax, and most overrides forward to it when it
 * exists. Group, transaction and segment counters are reset at each header and passed to the inner
 * writer when it builds the trailers.
 */
using System;
using System.Text;

namespace DataAccess {
    internal sealed partial class EdiXmlWriter : EdiWriterBase, IEdiWriter {
        /// <summary>
        /// Syntax kinds passed to SelectSyntax and compared with the inner writer's
        /// GetWriterKind(); SYNTAX_XML is the value GetStandardId reports for this writer itself.
        /// </summary>
        private const int SYNTAX_X12 = 0;
        private const int SYNTAX_EDIFACT = 1;
        private const int SYNTAX_XML = 2;
        private const int SYNTAX_TRADACOMS = 3;
        private const int SYNTAX_GROUPED = 4;
        private const int SYNTAX_HL7 = 5;
        private const int SYNTAX_DXS = 7;

        /// <summary>
        /// Parser states: STATE_SKIPPING is entered when a segment element opens inside a
        /// transaction set, and it lasts until that segment's own end tag arrives.
        /// </summary>
        private const int STATE_ENVELOPE = 0;
        private const int STATE_TRANSACTION = 1;
        private const int STATE_SKIPPING = 2;

        /// <summary>
        /// Values for annotationMode; any other value writes neither a desc attribute nor a
        /// comment.
        /// </summary>
        private const int ANNOTATE_ATTRIBUTE = 0;
        private const int ANNOTATE_COMMENT = 1;

        /// <summary>
        /// Passed to assembleField when a field has no counted repeats, so that the field's current
        /// repeat is not changed.
        /// </summary>
        private const int NO_INDEX = -1;

        // Reader internal variables.
        private EdiWriterBase reader;
        /// <summary>
        /// Counts only segments completed in the skipping state; the transaction trailer receives
        /// segmentCount + 2, so three body segments give a count of 5.
        /// </summary>
        private int segmentCount; // Segments in the current transaction set.
        private int transCount; // Transaction sets in the current functional group.
        /// <summary>
        /// Used for the interchange trailer count unless it is zero, in which case transCount is
        /// used instead.
        /// </summary>
        private int groupCount; // Functional groups in the current interchange.
        /// <summary>
        /// Set by createInterchange; createControlGroup and saveTransactionSet throw when it is
        /// still null, and it is cleared after the interchange trailer is built.
        /// </summary>
        private EdiSegment interchangeHeaderContainer;
        /// <summary>
        /// Set by createControlGroup and handed to WriteGroupName when the FunctionalGroup element
        /// closes; saveTransactionSet checks it to detect a transaction set nested in a group whose
        /// header was never read.
        /// </summary>
        private EdiSegment groupHeaderContainer;
        private EdiSegment transactionSetContainer;
        /// <summary>
        /// Holds a trailer segment read from the XML, so that prepareSegmentContainer can reuse its
        /// fields when the closing envelope element is reached.
        /// </summary>
        private EdiSegment messageContainer;
        /// <summary>
        /// Becomes true when the Interchange element carries a Delimiters attribute long enough to
        /// parse; it also makes createInterchange clear the release character for X12 and DXS.
        /// </summary>
        private bool readUNA;
        private bool strictSyntax;
        private bool includeMeta;
        private int annotationMode; // 0 -> desc attribute, 1 -> XML comment.
        /// <summary>
        /// Passed to SetSchemaFlag and SetUseSchemaDefault on each field and component before its
        /// value is read for output.
        /// </summary>
        private bool escapeValues;
        /// <summary>
        /// Used as the preserve-whitespace setting of the main parser and of the envelope fragment
        /// parsers.
        /// </summary>
        private bool validateInput;
        /// <summary>
        /// Result slot for LookupNode; it is cleared before each fed line and filled by whichever
        /// callback completes a segment.
        /// </summary>
        private EdiSegment segmentContainer;
        /// <summary>
        /// Set by OnStartElement on an unknown type attribute; LookupNode then returns null and
        /// copies the text to the caller.
        /// </summary>
        private string errorString;
        private bool writeDelimiterAttribute;
        /// <summary>
        /// Created lazily on the first parse and kept across calls, so one document can be fed line
        /// by line while its DOM and parseState carry over.
        /// </summary>
        private XmlTextParser parser;
        private int parseState; // 0 -> envelope, 1 -> inside a transaction set, 2 -> collecting a segment.
        /// <summary>
        /// Number of elements currently open inside the segment being collected; it rises on each
        /// start tag and falls on each end tag until the segment itself closes.
        /// </summary>
        private int skipDepth;
        /// <summary>
        /// Name of the TX-... element opened for the current transaction set; the next document
        /// header written by WriteNode closes it.
        /// </summary>
        private string firstSegment = "";
        /// <summary>
        /// These three fragments, when non-empty, are parsed as the envelope header as soon as the
        /// matching start tag is seen, instead of waiting for its Meta child to close.
        /// </summary>
        private string interchangeXml = "";
        private string groupXml = "";
        private string transactionXml = "";

        /// <summary>
        /// setXWDefault installs the generic envelope tag names; Reset(false) clears the parse
        /// state, and strict syntax then ends up true no matter what Reset set.
        /// </summary>
        public EdiXmlWriter() : base() {
            setXWDefault();
            Reset(false);
            segmentCount = 0;
            transCount = 0;
            groupCount = 0;
            readUNA = false;
            strictSyntax = true;
            includeMeta = true;
            annotationMode = ANNOTATE_ATTRIBUTE;
            escapeValues = false;
            validateInput = false;
            writeDelimiterAttribute = true;
        }

        /// <summary>
        /// Same as the default constructor, except that strict is kept; SelectSyntax passes it on
        /// to the X12 handler it creates.
        /// </summary>
        public EdiXmlWriter(bool strict) : base() {
            setXWDefault();
            Reset(strict);
            segmentCount = 0;
            transCount = 0;
            groupCount = 0;
            readUNA = false;
            strictSyntax = strict;
            includeMeta = true;
            annotationMode = ANNOTATE_ATTRIBUTE;
            escapeValues = false;
            validateInput = false;
            writeDelimiterAttribute = true;
        }

        /// <summary>
        /// Drops the inner writer, the envelope containers and the parser, so the next LookupNode
        /// starts a fresh parser in the envelope state; counters, readUNA, the XML fragments and
        /// writeDelimiterAttribute are left as they were.
        /// </summary>
        public void Reset(bool strict) {
            base.resetDefaults();
            ResetState();
            reader = null;

            interchangeHeaderContainer = null;
            groupHeaderContainer = null;
            transactionSetContainer = null;

            messageContainer = null;

            strictSyntax = strict;
            includeMeta = true;
            annotationMode = ANNOTATE_ATTRIBUTE;
            escapeValues = false;
            validateInput = false;
            segmentContainer = null;
            errorString = null;
            parser = null;

            parseState = STATE_ENVELOPE;
            skipDepth = 0;
        }

        public void SetStrictSyntax(bool strict) {
            strictSyntax = strict;
        }

        public void SetIncludeMeta(bool include) {
            includeMeta = include;
        }

        /// <summary>
        /// Passes the setting on only when it changes, and then applies it to the inner writer too,
        /// so both stay in step.
        /// </summary>
        public override void SetWrapped(bool wrapped) {
            if (wrapped != isWrapped()) {
                base.SetWrapped(wrapped);

                if (reader != null) {
                    reader.SetWrapped(wrapped);
                }
            }
        }

        /// <summary>
        /// Expects ANNOTATE_ATTRIBUTE or ANNOTATE_COMMENT; in comment mode, enum lookups also run
        /// on output even without code expansion.
        /// </summary>
        public void SetAnnotationMode(int mode) {
            annotationMode = mode;
        }

        public void SetEscapeValues(bool escape) {
            escapeValues = escape;
        }

        public void SetValidateInput(bool validate) {
            validateInput = validate;
        }

        /// <summary>
        /// The fragment's first child name later picks the syntax, as createInterchange does for a
        /// Meta block.
        /// </summary>
        public void SetInterchangeXml(string xml) {
            interchangeXml = xml;
        }

        public void SetGroupXml(string xml) {
            groupXml = xml;
        }

        public void SetTransactionXml(string xml) {
            transactionXml = xml;
        }

        /// <summary>
        /// Reports whether the last Interchange element supplied a Delimiters attribute that was
        /// parsed.
        /// </summary>
        public bool IsDelimitersWritten() {
            return readUNA;
        }

        /// <summary>
        /// Has an effect only when the inner writer is the EDIFACT one; otherwise the value is
        /// ignored.
        /// </summary>
        public void SetSyntaxValue(string value) {
            if (reader != null && reader.GetWriterKind() == SYNTAX_EDIFACT) {
                ((EdifactStandard) reader).SetVersion(value);
            }
        }

        /// <summary>
        /// Falls back to "1" when there is no EDIFACT inner writer.
        /// </summary>
        public string GetSyntaxValue() {
            if (reader != null && reader.GetWriterKind() == SYNTAX_EDIFACT) {
                return ((EdifactStandard) reader).GetVersionText();
            }

            return "1";
        }

        /// <summary>
        /// Like SetSyntaxValue, this applies only to an EDIFACT inner writer and is otherwise
        /// ignored.
        /// </summary>
        public void SetSyntaxOptions(string value) {
            if (reader != null && reader.GetWriterKind() == SYNTAX_EDIFACT) {
                ((EdifactStandard) reader).SetAgency(value);
            }
        }

        public void SetWriteDelimiterAttribute(bool write) {
            writeDelimiterAttribute = write;
        }

        public override int GetStandardId() {
            return SYNTAX_XML;
        }

        /// <summary>
        /// All delimiters are set to the NUL character, because the XML form has no separators or
        /// terminators.
        /// </summary>
        public override void ConfigureDelimiters(Delimiters ts) {
            ts.SetElementSeparator('\0');
            ts.SetSegmentTerminator('\0');
            ts.SetComponentSeparator('\0');
            ts.SetRepetitionSeparator('\0');
            ts.SetReleaseCharacter('\0');
        }

        /// <summary>
        /// This accessor and the three after it forward to the inner writer chosen by SelectSyntax
        /// and return an empty string until one exists.
        /// </summary>
        public override string GetSenderId(EdiSegment sct) {
            if (reader != null) {
                return reader.GetRequiredText(sct);
            }

            return "";
        }

        public override string GetSenderQualifier(EdiSegment sct) {
            if (reader != null) {
                return reader.GetOptionalText(sct);
            }

            return "";
        }

        public override string GetReceiverId(EdiSegment sct) {
            if (reader != null) {
                return reader.GetNodeValue(sct);
            }

            return "";
        }

        public override string GetSegmentTag(EdiSegment sct) {
            if (reader != null) {
                return reader.GetTextForNode(sct);
            }

            return "";
        }

        /// <summary>
        /// Without an inner writer, the base class supplies the raw text.
        /// </summary>
        public override string ReadRawText() {
            if (reader != null) {
                return reader.GetRootName();
            }
            return base.ReadRawText();
        }

        /// <summary>
        /// The name goes to both the inner writer and the base class, so both keep the same value.
        /// </summary>
        protected internal override void ApplyRawText(string name) {
            if (reader != null) {
                reader.ApplyName(name);
            }
            base.ApplyRawText(name);
        }

        /// <summary>
        /// Returns null until an inner writer exists, since no schema lookup is available then.
        /// </summary>
        public override EdiSegmentDefinition GetSchema(string name) {
            if (reader != null) {
                return reader.FindRecord(name);
            }

            return null;
        }

        public override string ReadContentText(EdiSegment sct) {
            if (reader != null) {
                return reader.GetNodeName(sct);
            }
            return base.ReadContentText(sct);
        }

        /// <summary>
        /// With an inner writer present, the answer is that writer's HasPendingOutput() result
        /// instead of the base check.
        /// </summary>
        public override bool IsVersionSupported() {
            if (reader == null) {
                return base.IsVersionSupported();
            }

            return reader.HasPendingOutput();
        }

        public override EdiWriterBase GetInnerHandler() {
            return reader;
        }

        public override void ValidateSegment(EdiSegment sct) {
            if (reader != null) {
                reader.ApplyNode(sct);
            }
        }

        /// <summary>
        /// Ignores the lookup context and parses the line as XML; errors are dropped because no
        /// message array is passed.
        /// </summary>
        public override EdiSegment ParseEnvelope(EdiLookupContext context, string targetDataLine) {
            return LookupNode(targetDataLine, null);
        }

        public override string GetControlHeader() {
            return "";
        }

        /// <summary>
        /// The inner writer fills the header first, then the name is overwritten with the generic
        /// interchange header tag, so the XML element uses the envelope name.
        /// </summary>
        public override void SetOpeningSchema(EdiSegment sct) {
            if (reader != null) {
                reader.WriteSenderId(sct);
            }
            sct.setName(getInterchangeHeaderTag());
        }

        /// <summary>
        /// Same pattern as SetOpeningSchema: the inner writer fills the segment, then it is renamed
        /// with the group header tag.
        /// </summary>
        public override void ResetClosing(EdiSegment sct) {
            if (reader != null) {
                reader.WriteVersion(sct);
            }
            sct.setName(getGroupHeaderTag());
        }

        /// <summary>
        /// The inner writer builds the transaction header, which is then renamed with the
        /// transaction header tag.
        /// </summary>
        public override void BuildHeader(EdiSourceSegment loop, string name, EdiSegment sct) {
            if (reader != null) {
                reader.WriteDocumentName(loop, name, sct);
            }
            sct.setName(getTransactionHeaderTag());
        }

        /// <summary>
        /// Control numbers are not checked for the XML form.
        /// </summary>
        public override void ValidateControlNumber(EdiSegment sct) {
        }

        /// <summary>
        /// The inner writer fills the interchange trailer from the header and count, then the
        /// trailer is renamed with the generic interchange trailer tag.
        /// </summary>
        public override void SwapLeadingElements(EdiSegment header, EdiSegment trailer, int count) {
            if (reader != null) {
                reader.WriteTrailerName(header, trailer, count);
            }
            trailer.setName(getInterchangeTrailerTag());
        }

        /// <summary>
        /// The group trailer is built the same way and renamed with the group trailer tag.
        /// </summary>
        public override void WriteLengthValue(EdiSegment header, EdiSegment trailer, int count) {
            if (reader != null) {
                reader.WriteGroupName(header, trailer, count);
            }
            trailer.setName(getGroupTrailerTag());
        }

        /// <summary>
        /// The transaction trailer is built the same way and renamed with the transaction trailer
        /// tag.
        /// </summary>
        public override void WriteAnnotation(EdiSourceSegment loop, EdiSegment header, EdiSegment trailer, int count) {
            if (reader != null) {
                reader.WriteSegmentName(loop, header, trailer, count);
            }
            trailer.setName(getTransactionTrailerTag());
        }

        /// <summary>
        /// Resets all internal variables.
        /// </summary>
        public override void Reset() {
            // Returns counters, fragments and options to their constructor defaults, including
            // strictSyntax = true; unlike Reset(bool), this keeps the inner writer and the
            // envelope containers.
            base.Reset();

            firstSegment = "";
            interchangeXml = "";
            transactionXml = "";
            groupXml = "";

            segmentCount = 0;
            transCount = 0;
            groupCount = 0;
            readUNA = false;
            strictSyntax = true;
            includeMeta = true;
            annotationMode = ANNOTATE_ATTRIBUTE;
            escapeValues = false;
            validateInput = false;
            segmentContainer = null;
            errorString = null;
            parser = null;

            parseState = STATE_ENVELOPE;
            skipDepth = 0;
        }

        /// <summary>
        /// Creates the reader for the given syntax.
        /// </summary>
        /// <param name="syntax">Syntax kind.</param>
        public void SelectSyntax(int syntax) {
            // The X12 handler takes the current strictSyntax and includeMeta values and copies the
            // wrapped state; only the X12 and EDIFACT handlers receive the wrapped state.
            if (syntax == SYNTAX_X12) {
                reader = new InterchangeHandler(strictSyntax);
                reader.SetWrapped(isWrapped());
                InterchangeHandler r = (InterchangeHandler) reader;
                r.setAutoCreateIterate(false);
                r.setMaintainMode(includeMeta);
                return;
            }
            if (syntax == SYNTAX_DXS) {
                reader = new DxsStandard();
                return;
            }
            if (syntax == SYNTAX_EDIFACT) {
                reader = new EdifactStandard();
                reader.SetWrapped(isWrapped());
                return;
            }
            if (syntax == SYNTAX_TRADACOMS) {
                reader = new LoopHandler();
                return;
            }
            if (syntax == SYNTAX_GROUPED) {
                reader = new ElementGroupHandler();
                return;
            }
            if (syntax == SYNTAX_HL7) {
                reader = new FhsSyntaxWriter();
                return;
            }

            // Any other value, such as -1 from createInterchange, leaves no inner writer, so the
            // overrides fall back to their defaults.
            reader = null;
        }

        /// <summary>
        /// Returns the segment completed by this piece of text, or null when the text finishes none
        /// (for example an opening tag alone); EdiException from the callbacks is not caught here.
        /// </summary>
        public EdiSegment LookupNode(string targetDataLine, string[] errMsg) {
            segmentContainer = null;
            errorString = null;

            parseLine(targetDataLine);

            if (errorString != null) {
                // The error text is copied only into a non-empty array; a null or empty array just
                // gets the null return.
                if (errMsg != null && errMsg.Length > 0) {
                    errMsg[0] = errorString;
                }
                return null;
            }
            return segmentContainer;
        }

        /// <summary>
        /// Writes a segment container as XML.
        /// </summary>
        /// <param name="sc">Segment Container.</param>
        /// <param name="indent">Text written between elements.</param>
        /// <param name="allElements">Whether all elements are written, including trailing empty ones.</param>
        /// <param name="expandCodes">Whether coded values are written as Code and Value elements.</param>
        /// <param name="sBuf">A StringBuilder to receive the output.</param>
        public void WriteNode(EdiSegment sc, string indent, bool allElements, bool expandCodes, StringBuilder sBuf) {
            // Set for envelope headers: their fields go inside a Meta element, and only Meta is
            // closed, so later segments are written inside the still-open envelope element.
            bool metaMode = false;

            string rootTag = sc.getName();
            string temp = rootTag;
            // Tags recognised by isDocumentRoot or isDocumentType are written as a bare opening
            // tag with no fields.
            if (isDocumentRoot(rootTag) || isDocumentType(rootTag)) {
                sBuf.Append('<').Append(rootTag).Append('>');
                return;
            }
            // Closes the TX-... element left open by the previous transaction set before opening
            // the new header element.
            if (isDocumentHeader(rootTag)) {
                if (firstSegment.Length > 0) {
                    sBuf.Append("</").Append(firstSegment).Append('>').Append(indent);
                }
                firstSegment = "";
                sBuf.Append('<').Append(rootTag).Append('>');

                return;
            }
            // The header root gets the Delimiters attribute, an optional default namespace and the
            // XML Schema instance namespace needed by xsi:nil on empty fields.
            if (isHeaderRoot(rootTag)) {
                sBuf.Append('<').Append(rootTag);
                addAttributesOnHeaderRoots(sBuf);
                if (!EdiHelper.isEmpty(getDefaultNS()))
                {
                    sBuf.Append(" xmlns=\"");
                    sBuf.Append(getDefaultNS());
                    sBuf.Append("\"");
                }
                sBuf.Append(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");

                // With an inner writer whose validation is disabled, no Meta block is written;
                // OnStartElement then builds the header from the inner writer alone when reading
                // it back.
                if (reader != null && !reader.isValidationEnable()) {
                    return;
                }
                sBuf.Append(indent);
                sBuf.Append('<').Append("Meta").Append('>').Append(indent);

                metaMode = true;
            } else if (isHeaderDedicatedTag(rootTag)) {
                sBuf.Append('<').Append(rootTag).Append('>');
                sBuf.Append(indent);
                sBuf.Append('<').Append("Meta").Append('>').Append(indent);

                metaMode = true;
            } else if (isTransactionSetRoot(rootTag)) {
                sBuf.Append('<').Append(rootTag).Append('>');
                sBuf.Append(indent);

                firstSegment = findTransactionSetName(sc.getNameNodeInfo());
                if (firstSegment.Length > 0) {
                    sBuf.Append('<').Append(firstSegment).Append(' ')
                        .Append("type").Append("=\"").Append("TransactionSet").Append("\">").Append(indent);
                }
                sBuf.Append('<').Append("Meta").Append('>').Append(indent);

                metaMode = true;
            } else {
                EdiSegmentDefinition node = sc.getNameNodeInfo();
                if (node != null && annotationMode == ANNOTATE_COMMENT) {
                    addCommentIfNecessary(node.getDescription(), indent, sBuf);
                }

                // When the helper changes the tag, the original name is stored as SegmentName, so
                // it is written as an attribute and transferNVL restores it on input.
                temp = EdiHelper.replaceFirstCharIfExist(rootTag, 'S');
                if (EdiHelper.isEmpty(sc.getSegmentName()) && !temp.Equals(rootTag)) {
                    sc.setSegmentName(rootTag);
                }
                sBuf.Append('<').Append(temp);
                sBuf.Append(' ')
                    .Append("type").Append("=\"").Append("Segment")
                    .Append('\"');
                if (EdiHelper.isEmpty(sc.getSegmentName()) == false) {
                    sBuf.Append(' ')
                        .Append("SegmentName").Append("=\"")
                        .Append(sc.getSegmentName())
                        .Append('\"');
                }

                // The description attribute must be appended before the closing '>', which is why
                // this comes after SegmentName.
                if (node != null && annotationMode == ANNOTATE_ATTRIBUTE) {
                    addDescriptionIfNecessary(node.getDescription(), sBuf);
                }

                sBuf.Append('>');
                sBuf.Append(indent);
            }

            // A one-slot array shared by every assembleField call, holding the last field tag
            // written so that a new field with the same tag can be marked repeat="false".
            string[] xpath = new string[1];
            {
                // allElements chooses between the full element count and the used count.
                int i = allElements ? sc.getElementCount() : sc.getUsedElementCount();
                for (int j = 0; j < i; j++) {
                    EdiField el = sc.getElement(j);
                    // Each repeat is written as its own sibling element with the same tag; when no
                    // repeat is counted, one element is still written without selecting a repeat.
                    int count = allElements ? el.GetRepeatCount() : el.CountValidRepeats();
                    if (el.HasChildren()) {
                        if (count > 0) {
                            for (int k = 0; k < count; k++) {
                                assembleField(sBuf, el, k, indent, xpath, allElements, expandCodes);
                            }
                        } else {
                            assembleField(sBuf, el, NO_INDEX, indent, xpath, allElements, expandCodes);
                        }
                    } else {
                        if (count > 0) {
                            for (int k = 0; k < count; k++) {
                                assembleField(sBuf, el, k, indent, xpath, expandCodes);
                            }
                        } else {
                            assembleField(sBuf, el, NO_INDEX, indent, xpath, expandCodes);
                        }
                    }
                }
            }
            // In meta mode, only Meta is closed; the envelope element stays open for the content
            // that follows.
            if (metaMode) {
                sBuf.Append("</").Append("Meta").Append('>');
                return;
            }
            // Closes temp, the possibly renamed tag, to match the opening tag written above.
            sBuf.Append("</").Append(temp).Append('>');
        }

        /// <summary>
        /// Takes the pending trailer container if it has the given name; otherwise creates a new one.
        /// </summary>
        private EdiSegment prepareSegmentContainer(string name) {
            // Always empties messageContainer, so a stored trailer is used at most once; it is
            // reused only if its name matches, otherwise an empty segment with that name is
            // returned.
            EdiSegment ret = messageContainer;
            messageContainer = null;

            if (ret == null || !EdiHelper.isEqual(ret.getName(), name)) {
                ret = new EdiSegment();
                ret.setName(name);
            }

            return ret;
        }

        private void setXWDefault() {
            // Six generic tag names: the three opening envelope levels, then their closing forms
            // in reverse order; createInterchange replaces them with the inner writer's
            // getTagTypes().
            tagTypeArray = new string[] { "Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange" };
        }

        /// <summary>
        /// Inserts the description of the component or segment into sBuf as an XML comment if necessary.
        /// </summary>
        private void addCommentIfNecessary(string description, string indent, StringBuilder sBuf) {
            // Empty or null descriptions produce nothing; otherwise the description is escaped and
            // written as a comment, followed by indent.
            if (description == null || description.Length <= 0) {
                return;
            }
            sBuf.Append("<!--");
            EscapeXml(description, sBuf);
            sBuf.Append("-->");
            sBuf.Append(indent);
        }

        /// <summary>
        /// code is text the caller has already escaped, and value is the description from the enum
        /// lookup; code "A" with an empty value and expandCodes gives
        /// &lt;Code&gt;A&lt;/Code&gt;&lt;Value/&gt;.
        /// </summary>
        private void assembleElementOnlyContainerIfNecessary(string code, string value, bool expandCodes, StringBuilder sBuf) {
            // In comment mode, the description comes first as a comment, with no indent after it.
            if (annotationMode == ANNOTATE_COMMENT) {
                addCommentIfNecessary(value, "", sBuf);
            }

            if (expandCodes) {
                if (code == null || code.Length == 0) {
                    sBuf.Append('<').Append("Code").Append("/>");
                } else {
                    sBuf.Append('<').Append("Code").Append('>').Append(code)
                        .Append("</").Append("Code").Append('>');
                }
                if (value == null || value.Length == 0) {
                    sBuf.Append('<').Append("Value").Append("/>");
                    return;
                }
                sBuf.Append('<').Append("Value").Append('>');
                EscapeXml(value, sBuf);
                sBuf.Append("</").Append("Value").Append('>');
                return;
            }

            // Without expansion, only the escaped code is written.
            sBuf.Append(code);
        }

        /// <summary>
        /// Inserts the description of the component or segment into sBuf as an attribute if necessary.
        /// </summary>
        private void addDescriptionIfNecessary(string description, StringBuilder sBuf) {
            // Null or empty descriptions add no attribute; otherwise an escaped desc attribute is
            // appended to the tag still being opened.
            if (description == null || description.Length <= 0) {
                return;
            }
            sBuf.Append(' ')
                .Append("desc").Append("=\"");
            EscapeXml(description, sBuf);
            sBuf.Append('\"');
        }

        /// <summary>
        /// Builds an EdiSegment from a DOM element; the name is the element name without its
        /// prefix, replaced by a SegmentName attribute when present, and each child element becomes
        /// a field or a repeat of the previous one.
        /// </summary>
        private EdiSegment transferNVL(EdiDocumentNode node) {
            EdiSegment nvlObject = new EdiSegment();
            nvlObject.setName(stripPrefix(node.getName()));

            string segmentName = node.getAttribute("SegmentName");
            if (!EdiHelper.isEmpty(segmentName)) {
                nvlObject.setName(segmentName);
            }

            EdiField lObject = null;
            string preName = "";
            bool preLoop = false;
            bool shareWithPrevious = true;
            // Children A=1, A=2 and then A with repeat="false" set to 3 give one field A with
            // repeats 1 and 2, followed by a separate field A holding 3.
            for (EdiDocumentNode a = node.getFirstChild(); a != null; a = a.getNextSibling()) {
                EdiField vLine = null;
                string curName = stripPrefix(a.getName());
                // A child is treated as composite when it is typed Composite or has children that
                // are not exactly a Code element followed by a Value element.
                bool curLoop = EdiHelper.equals(a.getAttribute("type"), "Composite")
                        || (a.getChildCount() > 0 && (a.getChildCount() != 2 || !"Code".Equals(a.getChild(0).getName()) || !"Value"
                        .Equals(a.getChild(1).getName())));
                bool noRepeat = EdiHelper.equals(a.getAttribute("repeat"), "false");

                shareWithPrevious = true;
                // Adjacent children merge into repeats only if they share both name and
                // composite-ness and the later one is not marked repeat="false".
                if (noRepeat == false && lObject != null && preName.Equals(curName) && preLoop == curLoop) {
                    vLine = lObject;
                    vLine.AddRepeat();
                    // A repeat belongs to a field already added to the segment, so it must not be
                    // added again.
                    shareWithPrevious = false;
                } else {
                    vLine = new EdiField();
                    vLine.SetRawValue(curName);
                    lObject = vLine;
                    preName = curName;
                    preLoop = curLoop;
                }

                if (curLoop) {
                    for (int i = 0; i < a.getChildCount(); i++) {
                        EdiDocumentNode eObject = a.getChild(i);
                        EdiElement vEle = new EdiElement();
                        vEle.SetRawValue(stripPrefix(eObject.getName()));
                        // Components follow the same composite test; a nested composite's
                        // sub-components keep only their own text or the text of their first
                        // child.
                        if (EdiHelper.equals(eObject.getAttribute("type"), "Composite") ? true
                            : (eObject.getChildCount() > 0 && (eObject.getChildCount() != 2 || !"Code".Equals(eObject.getChild(0).getName()) || !"Value"
                            .Equals(eObject.getChild(1).getName())))) {

                            for (int j = 0; j < eObject.getChildCount(); j++) {
                                EdiDocumentNode cObject = eObject.getChild(j);
                                EdiElement vCom = new EdiElement();
                                vCom.SetRawValue(stripPrefix(cObject.getName()));
                                vCom.SetValue(cObject.getChildCount() <= 0 ? cObject.getValue() : cObject.getChild(0).getValue());
                                vEle.AddChildWithSchema(vCom);
                            }
                        } else {
                            if (eObject.getChildCount() <= 0) {
                                vEle.SetValue(eObject.getValue());
                            } else {
                                vEle.SetValue(eObject.getChild(0).getValue());
                            }
                        }
                        vLine.AddNode(vEle);
                    }
                } else {
                    // A simple field takes its text, or its first child's text, which for a
                    // Code/Value pair is the code.
                    if (a.getChildCount() <= 0) {
                        vLine.SetCurrentValue(a.getValue());
                    } else {
                        vLine.SetCurrentValue(a.getChild(0).getValue());
                    }
                }
                if (shareWithPrevious) {
                    nvlObject.add(vLine);
                }
            }
            return nvlObject;
        }

        /// <summary>
        /// Writes one repeat of a composite field; the field element always carries
        /// type="Composite", and each component is named from its value or from a fallback such as
        /// X.3 for the third unnamed component of field X.
        /// </summary>
        private void assembleField(StringBuilder sBuf, EdiField vLine, int index, string indent, string[] xpath, bool allElements, bool expandCodes) {
            ElementRuleBase vln = vLine.GetSchema();
            vLine.SetSchemaFlag(escapeValues);

            string tag = EdiHelper.toTagName(vLine.GetValue());
            if (vln != null && annotationMode == ANNOTATE_COMMENT) {
                addCommentIfNecessary(vln.GetPattern(), indent, sBuf);
            }

            sBuf.Append('<').Append(tag);
            sBuf.Append(' ').Append("type").Append("=\"").Append("Composite").Append('\"');
            // A field with a new tag updates the shared slot; a same-tag field starting at its
            // first repeat gets repeat="false", so transferNVL keeps it separate.
            if (!EdiHelper.isEqual(xpath[0], tag)) {
                xpath[0] = tag;
            } else if (index == NO_INDEX || index == 0) {
                sBuf.Append(' ').Append("repeat").Append("=\"").Append("false").Append('\"');
            }
            if (vln != null && annotationMode == ANNOTATE_ATTRIBUTE) {
                addDescriptionIfNecessary(vln.GetPattern(), sBuf);
            }

            sBuf.Append('>').Append(indent);

            // The repeat is selected before any component is read, so the values come from that
            // repeat.
            if (index != NO_INDEX) {
                vLine.SetCurrentRepeat(index);
            }
            int occurrence = allElements ? vLine.GetNodeCount() : vLine.GetEffectiveNodeCount();
            for (int j = 0; j < occurrence; j++) {
                EdiElement vCom = vLine.GetNode(j);
                vCom.SetUseSchemaDefault(escapeValues);
                string com = EdiHelper.toTagName(vCom.GetEffectiveValue());
                if (com.Length <= 0) {
                    com = tag + "." + (j + 1);
                }
                ElementRuleBase vat = vCom.GetSchema();

                // A component whose schema reports IsLengthTwo() is written as a nested composite
                // with sub-elements.
                bool composite = vat != null && vat.IsLengthTwo();

                if (vat != null && annotationMode == ANNOTATE_COMMENT) {
                    addCommentIfNecessary(vat.GetPattern(), indent, sBuf);
                }
                sBuf.Append('<').Append(com);

                if (vat != null && annotationMode == ANNOTATE_ATTRIBUTE) {
                    addDescriptionIfNecessary(vat.GetPattern(), sBuf);
                }
                if (composite) {
                    sBuf.Append(' ').Append("type").Append("=\"").Append("Composite").Append('\"');
                }
                sBuf.Append('>');

                // The escaped value is kept aside so the Code/Value form can replace it; a null
                // buffer means that output has already been written.
                StringBuilder elOnly = new StringBuilder();
                if (!composite) {
                    EscapeXml(vCom.GetValue(), elOnly);
                    if (vat != null && (annotationMode == ANNOTATE_COMMENT || expandCodes)) {
                        // The enum lookup gives the description for the value; only schemas with
                        // enum values switch to assembleElementOnlyContainerIfNecessary.
                        string n = ((SimpleDataElement) vat).GetAttribute(vCom.GetValue());
                        if (((SimpleDataElement) vat).HasEnumValues()) {
                            assembleElementOnlyContainerIfNecessary(elOnly.ToString(), n, expandCodes, sBuf);
                            elOnly = null;
                        }
                    }
                } else {
                    // The indent is written only when at least one sub-component follows.
                    int n = allElements ? vCom.GetChildCount() : vCom.GetTrimmedCount();
                    if (n > 0) {
                        sBuf.Append(indent);
                    }
                    for (int k = 0; k < n; k++) {
                        EdiElement vSubCom = vCom.GetChildOrNull(k);
                        vSubCom.SetUseSchemaDefault(escapeValues);
                        string subCom = EdiHelper.toTagName(vSubCom.GetEffectiveValue());
                        if (subCom.Length <= 0) {
                            // An unnamed sub-component gets its parent name plus its 1-based
                            // position.
                            subCom = com + "." + (k + 1);
                        }
                        SimpleDataElement cat = (SimpleDataElement) vSubCom.GetSchema();
                        if (cat != null && annotationMode == ANNOTATE_COMMENT) {
                            addCommentIfNecessary(cat.GetPattern(), indent, sBuf);
                        }
                        sBuf.Append('<').Append(subCom);
                        if (cat != null && annotationMode == ANNOTATE_ATTRIBUTE) {
                            addDescriptionIfNecessary(cat.GetPattern(), sBuf);
                        }
                        sBuf.Append('>');

                        StringBuilder subEl = new StringBuilder();
                        EscapeXml(vSubCom.GetValue(), subEl);
                        if (cat != null && (annotationMode == ANNOTATE_COMMENT || expandCodes)) {
                            string n1 = cat.GetAttribute(vSubCom.GetValue());
                            if (cat.HasEnumValues()) {
                                assembleElementOnlyContainerIfNecessary(subEl.ToString(), n1, expandCodes, sBuf);
                                subEl = null;
                            }
                        }
                        if (subEl != null) {
                            sBuf.Append(subEl.ToString());
                        }
                        sBuf.Append("</").Append(subCom).Append('>').Append(indent);
                    }
                }
                if (elOnly != null) {
                    sBuf.Append(elOnly.ToString());
                }
                sBuf.Append("</").Append(com).Append('>').Append(indent);
            }

            sBuf.Append("</").Append(tag).Append('>').Append(indent);
        }

        /// <summary>
        /// Writes one repeat of a simple field as a single element, using the same repeat="false"
        /// rule as the composite overload.
        /// </summary>
        private void assembleField(StringBuilder sBuf, EdiField vLine, int index, string indent, string[] xpath, bool expandCodes) {
            if (index != NO_INDEX) {
                vLine.SetCurrentRepeat(index);
            }

            SimpleDataElement cata = (SimpleDataElement) vLine.GetSchema();
            if (cata != null && annotationMode == ANNOTATE_COMMENT) {
                addCommentIfNecessary(cata.GetPattern(), indent, sBuf);
            }

            vLine.SetSchemaFlag(escapeValues);

            string prefix = EdiHelper.toTagName(vLine.GetValue());
            sBuf.Append('<').Append(prefix);

            if (prefix.Equals(xpath[0]) == false) {
                xpath[0] = prefix;
            } else if (index == NO_INDEX || index == 0) {
                sBuf.Append(' ').Append("repeat").Append("=\"").Append("false").Append('\"');
            }
            if (cata != null && annotationMode == ANNOTATE_ATTRIBUTE) {
                addDescriptionIfNecessary(cata.GetPattern(), sBuf);
            }

            StringBuilder eleOnly = new StringBuilder();
            EscapeXml(vLine.GetCurrentText(), eleOnly);
            // An empty value becomes an empty Code/Value pair for coded fields being expanded, and
            // otherwise a self-closing tag.
            if (eleOnly.Length <= 0) {

                if (expandCodes && cata != null && cata.HasEnumValues()) {
                    sBuf.Append('>');
                    assembleElementOnlyContainerIfNecessary("", "", expandCodes, sBuf);
                    sBuf.Append("</").Append(prefix).Append('>');
                } else {
                    // xsi:nil="true" is added when the schema is optional and GetMinLength2() is
                    // above zero.
                    sBuf.Append((cata != null && cata.IsOptional() && cata.GetMinLength2() > 0) ? " xsi:nil=\"true\"/>" : "/>");
                }
            } else {
                sBuf.Append('>');
                // Code lookup is skipped for schemas that report IsLengthTwo(), so their text is
                // written as it is.
                if (cata != null && (annotationMode == ANNOTATE_COMMENT || expandCodes) && !cata.IsLengthTwo()) {
                    SimpleDataElement ta = cata;
                    string n = ta.GetAttribute(vLine.GetCurrentText());
                    if (ta.HasEnumValues()) {
                        assembleElementOnlyContainerIfNecessary(eleOnly.ToString(), n, expandCodes, sBuf);
                        eleOnly = null;
                    }
                }
                if (eleOnly != null) {
                    sBuf.Append(eleOnly.ToString());
                }
                sBuf.Append("</").Append(prefix).Append('>');
            }
            sBuf.Append(indent);
        }

        /// <summary>
        /// Writes the Delimiters attribute only when enabled and the delimiter set is non-empty;
        /// the string is read back by OnStartElement.
        /// </summary>
        private void addAttributesOnHeaderRoots(StringBuilder sBuf) {
            if (!writeDelimiterAttribute) {
                return;
            }
            Delimiters ts = getDelimiter();
            if (ts != null && !ts.IsEmpty()) {
                // The release position is a space for X12 and DXS; a missing repetition separator
                // also becomes a space, so each position keeps one character.
                char et = (reader.GetWriterKind() == SYNTAX_X12 || reader.GetWriterKind() == SYNTAX_DXS) ? ' ' : ts.GetReleaseCharacter();
                char se = ts.GetRepetitionSeparator();
                if (se == '\0') {
                    se = ' ';
                }
                // Order is component, element, '.', release, repetition, then the terminator if
                // set, as in an EDIFACT UNA string; ':', '+', '?', '*' and an apostrophe give
                // :+.?*&apos; after escaping.
                string cSeps = ts.GetComponentSeparator().ToString() + ts.GetElementSeparator().ToString() + "." + et.ToString() + se.ToString();
                char re = ts.GetSegmentTerminator();
                if (re != '\0') {
                    cSeps = cSeps + re.ToString();
                }
                sBuf.Append(' ')
                    .Append("Delimiters").Append("=\"");
                EscapeXml(cSeps, sBuf);
                sBuf.Append('\"');
            }
        }

        /// <summary>
        /// Walks up from the segment's schema node to the first ancestor of kind 0; with none
        /// found, or a null node, the name is TX-NoSchema.
        /// </summary>
        private string findTransactionSetName(SchemaNode transactionSet) {
            for (; transactionSet != null; transactionSet = transactionSet.GetParent()) {
                if (transactionSet.GetKind() == 0) {
                    return BuildTxName((EdiSourceSegment) transactionSet);
                }
            }
            return "TX-NoSchema";
        }

        /// <summary>
        /// Removes a namespace prefix only when the colon is not the first character: "ns:ISA"
        /// becomes "ISA", while ":ISA" stays as it is.
        /// </summary>
        private string stripPrefix(string name) {
            int idx = name.IndexOf(':');
            if (idx > 0) {
                return name.Substring(idx + 1);
            }
            return name;
        }

        /// <summary>
        /// Replaces the five XML special characters and every control character up to 31, including
        /// tab and newline, with references, while unchanged runs are copied as whole substrings
        /// between replacements.
        /// </summary>
        public static void EscapeXml(string value, StringBuilder sBuf) {
            int start = 0;
            int offset = 0;
            int len = value.Length;
            for (; offset < len; offset++) {
                char ch = value[offset];
                string replacement;
                if (ch == '<') {
                    replacement = "&lt;";
                } else if (ch == '>') {
                    replacement = "&gt;";
                } else if (ch == '&') {
                    replacement = "&amp;";
                } else if (ch == '\'') {
                    replacement = "&apos;";
                } else if (ch == '\"') {
                    replacement = "&quot;";
                } else if (ch <= 31) {
                    replacement = "&#x" + StringUtil2.toHexString(ch) + ";";
                } else {
                    continue;
                }
                if (offset > start) {
                    sBuf.Append(value.Substring(start, offset - start));
                }
                sBuf.Append(replacement);
                start = offset + 1;
            }
            // start stays zero only when nothing was replaced, so the whole value is appended at
            // once; "a<b" instead copies "a", appends &lt; and then the tail "b".
            if (start == 0) {
                sBuf.Append(value);
                return;
            }
            if (offset > start) {
                sBuf.Append(value.Substring(start, offset - start));
            }
        }

        public static string BuildTxName(EdiSourceSegment transactionSet) {
            return "TX-" + transactionSet.getText();
        }

        /// <summary>
        /// The parser is built once with this object as its handler; it must build a DOM, since the
        /// callbacks read the DOM cursor, and its whitespace setting is fixed when it is created.
        /// </summary>
        private void parseLine(string targetDataLine) {
            if (parser == null) {
                parser = new XmlTextParser(this, new object());
                parser.SetBuildDom(true);
                parser.SetTrackElements(false);
                parser.SetPreserveWhitespace(validateInput);
                parser.SetCacheContent(false);
            }
            parser.FeedString(targetDataLine);
        }

        public void OnStartElement(string uri, string localName, string qName, bool selfClosing) {
            // Inside a segment being collected, only the nesting depth is tracked; the subtree is
            // read from the DOM when the segment ends.
            if (parseState == STATE_SKIPPING) {
                skipDepth++;
                return;
            }

            if (parseState == STATE_ENVELOPE) {
                localName = stripPrefix(localName);
                if (localName.Equals("Interchange")) {
                    readUNA = false;
                    string una = parser.FindAttributeValue("Delimiters");
                    // The attribute needs at least five characters (8 minus the length of "UNA")
                    // to be parsed as a UNA string.
                    if (una.Length >= (8 - "UNA".Length)) {
                        Delimiters ts = getDelimiter();
                        EdifactStandard.ParseUnaString("UNA" + una, ts);
                        setDelimiter(ts);
                        readUNA = true;
                    }

                    // With an inner writer whose validation is disabled, WriteNode wrote no Meta
                    // block, so the header is built from the inner writer right away; with a
                    // fragment, the fragment is the header.
                    bool fromReader = reader != null && !reader.isValidationEnable();
                    if (fromReader || interchangeXml.Length > 0) {
                        EdiDocumentNode child = null;
                        if (!fromReader) {
                            child = parseFragment(interchangeXml, validateInput);
                        }
                        createInterchange(child, fromReader);
                        if (child != null) {
                            child.finalizeChildren();
                        }
                    }
                    return;
                }
                if (groupXml.Length > 0 && localName.Equals("FunctionalGroup")) {
                    EdiDocumentNode child = parseFragment(groupXml, validateInput);
                    createControlGroup(child);
                    child.finalizeChildren();
                    return;
                }
                // A TX element with a transaction fragment starts the set immediately; otherwise
                // the set starts when its Meta block closes.
                if (transactionXml.Length > 0 && EdiHelper.equals(parser.FindAttributeValue("type"), "TransactionSet")) {
                    EdiDocumentNode child = parseFragment(transactionXml, validateInput);
                    saveTransactionSet(child, parser.GetDomCursor());
                    child.finalizeChildren();
                    parseState = STATE_TRANSACTION;
                }
                return;
            }

            // Start tags that arrive in the envelope state and match none of the cases above are
            // left for their end tags to handle.
            if (parseState != STATE_TRANSACTION) {
                return;
            }

            string type = parser.FindAttributeValue("type");
            // An untyped element whose name contains "Loop" is treated as a loop.
            if (type.Length == 0 && localName.Contains("Loop")) {
                type = "Loop";
            }
            if (EdiHelper.equals(type, "Loop") == false) {
                // Loops keep the transaction state, so their children are handled one by one; an
                // unknown type only records an error, and an empty or Segment type starts
                // collecting at depth 0.
                if (type.Length > 0 && EdiHelper.equals(type, "Segment") == false) {
                    errorString = "Invalid type value (" + type + "), it must be TransactionSet, Loop, or Segment.";
                    return;
                }
                parseState = STATE_SKIPPING;
                skipDepth = 0;
            }
        }

        public void OnEndElement(string uri, string localName, string qName, bool selfClosing) {
            // A segment with one composite of two components counts start tags from 1 to 2; the
            // composite's end brings the depth to 0, and the segment's own end falls through to
            // convert it.
            if (parseState == STATE_SKIPPING) {
                if (skipDepth-- > 0) {
                    return;
                }
            }

            switch (parseState) {
                case STATE_ENVELOPE:
                    localName = stripPrefix(localName);
                    // When Meta closes, its parent decides the kind of header it holds; a Meta
                    // block without a recognised parent is returned as an ordinary segment.
                    if (EdiHelper.equals(localName, "Meta")) {
                        EdiDocumentNode parent = parser.GetDomCursor().getParentNode();
                        if (parent != null) {
                            localName = stripPrefix(parent.getName());
                            if (localName.Equals("Interchange")) {
                                createInterchange(parser.GetDomCursor(), reader != null && !reader.isValidationEnable());
                            } else if (localName.Equals("FunctionalGroup")) {
                                createControlGroup(parser.GetDomCursor());
                            } else if (EdiHelper.equals(parent.getAttribute("type"), "TransactionSet")) {
                                saveTransactionSet(parser.GetDomCursor(), parent);
                                parseState = STATE_TRANSACTION;
                            } else {
                                segmentContainer = transferNVL(parser.GetDomCursor());
                            }
                        } else {
                            segmentContainer = transferNVL(parser.GetDomCursor());
                        }

                        parser.MoveDomCursor(true);
                        return;
                    }

                    // A segment closing outside a transaction set is accepted only as a group or
                    // interchange trailer, kept for reuse, or as an X12 TA1, which is returned;
                    // anything else throws.
                    if (EdiHelper.equals(parser.GetDomCursor().getAttribute("type"), "Segment")) {
                        EdiSegment tmpNvl = transferNVL(parser.GetDomCursor());
                        if (localName.Equals(getGroupTrailerTag()) || localName.Equals(getInterchangeTrailerTag())) {
                            messageContainer = tmpNvl;
                            return;
                        }

                        if (reader != null && reader.GetWriterKind() == SYNTAX_X12 && localName.Equals("TA1")) {
                            segmentContainer = tmpNvl;
                            return;
                        }
                        throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
                    }
                    if (localName.Equals("TransactionSet")) {
                        parser.MoveDomCursor(true);
                        return;
                    }
                    // The group trailer reuses any stored trailer and is completed by the inner
                    // writer with the number of transaction sets in the group.
                    if (localName.Equals("FunctionalGroup")) {
                        segmentContainer = prepareSegmentContainer(getGroupTrailerTag());
                        reader.WriteGroupName(groupHeaderContainer, segmentContainer, transCount);
                        parser.MoveDomCursor(true);
                        groupHeaderContainer = null;
                        return;
                    }
                    if (localName.Equals("Interchange")) {
                        segmentContainer = prepareSegmentContainer(getInterchangeTrailerTag());
                        // Without groups, the trailer counts transaction sets instead: zero groups
                        // and three sets give 3.
                        reader.WriteTrailerName(interchangeHeaderContainer, segmentContainer, groupCount == 0 ? transCount : groupCount);
                        parser.MoveDomCursor(true);
                        interchangeHeaderContainer = null;
                    }
                    return;

                case STATE_TRANSACTION:
                    // Only the end of the TX element closes the set and writes its trailer; loop
                    // end tags just move the DOM cursor.
                    if (EdiHelper.equals(parser.GetDomCursor().getAttribute("type"), "TransactionSet")) {
                        segmentContainer = prepareSegmentContainer(getTransactionTrailerTag());
                        reader.WriteSegmentName(null, transactionSetContainer, segmentContainer, segmentCount + 2);
                        parseState = STATE_ENVELOPE;
                        transactionSetContainer = null;
                    }
                    parser.MoveDomCursor(true);
                    return;

                case STATE_SKIPPING:
                    // Trailer segments are kept for prepareSegmentContainer and are not counted;
                    // every other segment is returned and adds one to segmentCount.
                    EdiSegment segment = transferNVL(parser.GetDomCursor());
                    if (segment.getName().Equals(getTransactionTrailerTag()) || segment.getName().Equals(getGroupTrailerTag()) || segment.getName().Equals(getInterchangeTrailerTag())) {
                        messageContainer = segment;
                    } else {
                        segmentContainer = segment;
                        segmentCount++;
                    }
                    parseState = STATE_TRANSACTION;
                    parser.MoveDomCursor(true);
                    return;
            }
        }

        /// <summary>
        /// These handler callbacks do nothing, because parsing relies only on start and end tags
        /// and on the DOM the parser builds.
        /// </summary>
        public void OnDocumentStart(string name) {
        }

        public void OnDocumentEnd(string name) {
        }

        public void OnTextSegment(string data) {
        }

        public void OnError(int code, string message) {
        }

        public void OnSkipped(string name, string[] values) {
        }

        public void OnWhitespace(string data) {
        }

        public void OnEvdefen(string data) {
        }

        public void OnEntity(string name) {
        }

        public void OnDoctype(string name, string value) {
        }

        public void OnNamespace(string prefix, string uri) {
        }

        private void createInterchange(EdiDocumentNode header, bool fromReader) {
            // With header data, the name of its first child picks the syntax, such as a name
            // starting with ISA for X12; a header with no children is allowed only for an existing
            // HL7 inner writer.
            if (!fromReader && header != null) {
                string tag = "";
                EdiDocumentNode first = header.getChild(0);
                if (first == null) {
                    if (reader != null && reader.GetWriterKind() == SYNTAX_HL7) {
                        tag = "FHS";
                    } else {
                        throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
                    }
                } else {
                    tag = stripPrefix(first.getName());
                }
                if (tag.StartsWith("ISA", StringComparison.Ordinal)) {
                    SelectSyntax(SYNTAX_X12);
                    tagTypeArray = reader.getTagTypes();
                    // For X12 and DXS, the release character parsed from the UNA string is cleared
                    // on a copy of the delimiters.
                    if (readUNA) {
                        Delimiters ts = new Delimiters();
                        ts.CopyFrom(getDelimiter());
                        ts.SetReleaseCharacter('\0');
                        setDelimiter(ts);
                    }
                } else if (tag.StartsWith("DXS", StringComparison.Ordinal)) {
                    SelectSyntax(SYNTAX_DXS);
                    tagTypeArray = reader.getTagTypes();
                    if (readUNA) {
                        Delimiters ts = new Delimiters();
                        ts.CopyFrom(getDelimiter());
                        ts.SetReleaseCharacter('\0');
                        setDelimiter(ts);
                    }
                } else if (tag.StartsWith("UNB", StringComparison.Ordinal)) {
                    SelectSyntax(SYNTAX_EDIFACT);
                    tagTypeArray = reader.getTagTypes();
                } else if (tag.StartsWith("STX", StringComparison.Ordinal)) {
                    SelectSyntax(SYNTAX_TRADACOMS);
                    tagTypeArray = reader.getTagTypes();
                } else if (tag.StartsWith("FHS", StringComparison.Ordinal)) {
                    SelectSyntax(SYNTAX_HL7);
                    tagTypeArray = reader.getTagTypes();
                } else {
                    SelectSyntax(-1);
                }
                // An unrecognised tag, or one that does not start with the chosen writer's header
                // tag, leaves the interchange unopened.
                if (reader == null || !tag.StartsWith(reader.getInterchangeHeaderTag(), StringComparison.Ordinal)) {
                    return;
                }
            } else if (fromReader) {
                tagTypeArray = reader.getTagTypes();
            } else {
                return;
            }

            // The header takes its fields from the XML, or is an empty segment when built from the
            // inner writer alone, and it always gets the inner writer's header tag.
            interchangeHeaderContainer = header == null ? new EdiSegment() : transferNVL(header);
            interchangeHeaderContainer.setName(reader.getInterchangeHeaderTag());
            messageContainer = null;
            // For EDIFACT, the second component of the first field, when not blank, sets the inner
            // writer's version.
            if (reader is EdifactStandard) {
                EdiField syntax = interchangeHeaderContainer.getElement(0);
                if (syntax != null && syntax.HasChildren()) {
                    string version = syntax.GetNode(1).GetValue();
                    if (!StringUtil2.isBlank(version)) {
                        ((EdifactStandard) reader).SetVersion(version);
                    }
                }
            }
            // A new interchange restarts all three counters and returns its header as the parsed
            // segment.
            groupCount = transCount = segmentCount = 0;
            segmentContainer = interchangeHeaderContainer;
        }

        /// <summary>
        /// Requires an open interchange and a header with a first child; a missing group node is
        /// ignored, and a first tag that does not match the group header tag leaves no group open.
        /// </summary>
        private void createControlGroup(EdiDocumentNode group) {
            if (interchangeHeaderContainer == null) {
                throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
            }
            if (group != null) {
                EdiDocumentNode first = group.getChild(0);
                if (first == null) {
                    throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
                }
                string tag = stripPrefix(first.getName());
                if (reader != null && tag.StartsWith(reader.getGroupHeaderTag(), StringComparison.Ordinal)) {
                    groupHeaderContainer = transferNVL(group);
                    groupHeaderContainer.setName(reader.getGroupHeaderTag());
                    messageContainer = null;
                    groupCount++;
                    transCount = segmentCount = 0;
                    segmentContainer = groupHeaderContainer;
                }
            }
        }

        private void saveTransactionSet(EdiDocumentNode transactionSetNode, EdiDocumentNode ancestor) {
            if (interchangeHeaderContainer == null) {
                throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
            }
            // Without an open group, finding a FunctionalGroup among the ancestors means the group
            // header was never read, so the input is rejected.
            if (groupHeaderContainer == null && ancestor != null) {
                do {
                    if ("FunctionalGroup".Equals(stripPrefix(ancestor.getName()))) {
                        throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
                    }
                    ancestor = ancestor.getParentNode();
                } while (ancestor != null);
            }

            // The set is opened only with an inner writer and header data; it counts one more
            // transaction and restarts the segment count.
            if (reader != null && transactionSetNode != null) {
                transactionSetContainer = transferNVL(transactionSetNode);
                transactionSetContainer.setName(reader.getTransactionHeaderTag());
                messageContainer = null;
                transCount++;
                segmentCount = 0;
                segmentContainer = transactionSetContainer;
            }
        }

        /// <summary>
        /// Parses an envelope fragment with a separate parser that has no handler, so the main
        /// parser's state is not touched, and returns the node found at path "/[1]".
        /// </summary>
        private static EdiDocumentNode parseFragment(string xml, bool preserveWhitespace) {
            XmlTextParser fragmentParser = new XmlTextParser(null, new object());
            fragmentParser.SetBuildDom(true);
            fragmentParser.SetTrackElements(false);
            fragmentParser.SetPreserveWhitespace(preserveWhitespace);
            fragmentParser.FeedString(xml);
            return fragmentParser.FindNode("/[1]");
        }
    }
}
