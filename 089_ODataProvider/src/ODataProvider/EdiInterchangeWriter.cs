/*
 * Turns a series of start, end and write calls into serialized EDI output, tracking nesting in
 * level: 0 nothing open, 1 after StartInterchange, 2 after StartGroup, 3 after StartTransaction.
 * Start methods close any deeper open level through CloseToLevel, open the output on first use via
 * EnsureOutput and begin an opening segment. Element, component and repeat calls then fill
 * currentSegment by index until the next segment, loop or end call flushes it. FlushCurrentSegment
 * picks a serializer by W(), encodes the text with Encoding() and sends the bytes to outputStream,
 * when one exists, and to the event handler. End methods write closing segments carrying the
 * counters kept here and release the stream once level is back at 0.
 */
namespace ODataProvider {
    using System;
    using System.Text;

    internal class EdiInterchangeWriter : EdiWriterBase {
        /// <summary>
        /// Line ending written after each segment and each raw write: 0 none, 1 carriage return, 2
        /// line feed, any other value both; it can only be changed while level is 0.
        /// </summary>
        private int segmentSuffix;
        /// <summary>
        /// 0 refuses an existing file, 1 opens it without the append flag, and 2 opens it with the
        /// append flag; other values fall back to 0.
        /// </summary>
        private int fileWriteMode;
        /// <summary>
        /// Set once the wL() text has been written, so it appears once per output; FilePath clears
        /// it so a new file gets it again.
        /// </summary>
        private bool schemaWritten;
        private String filePath;
        /// <summary>
        /// Receives the contents of an owned MemoryOutputStream when CloseOutput releases it.
        /// </summary>
        private ByteBuffer2 outputBuffer;
        private int level;
        /// <summary>
        /// Level in force when the current transaction started, 1 or 2, so EndTransaction can
        /// return either to the interchange or to the group.
        /// </summary>
        private int previousLevel;
        private EdiEventHandler eventHandler;
        /// <summary>
        /// groupCount counts groups in the interchange, transactionCount counts transactions in the
        /// current group (or in the interchange when no group is open), and segmentCount counts
        /// segments in the current transaction; the closing segments receive these numbers.
        /// </summary>
        private int groupCount;
        private int transactionCount;
        private int segmentCount;
        /// <summary>
        /// Sequence number stamped on each begun segment; only ResetCounters restarts it, once per
        /// interchange.
        /// </summary>
        private int segmentSequence;
        /// <summary>
        /// Position of the element being written; componentIndex and repeatIndex start at -1, so
        /// their pre-increments give 0 for the first write.
        /// </summary>
        private int elementIndex;
        private int componentIndex;
        private int repeatIndex;
        /// <summary>
        /// True between BeginElement and EndElement; EndElement only advances elementIndex while
        /// this is set.
        /// </summary>
        private bool elementOpen;

        /// <summary>
        /// Names of open loops, with the innermost loop last; it is recreated for each transaction.
        /// </summary>
        private ObjectList2 loopStack;
        private EdiSegment currentSegment;
        private EdiSegment interchangeHeader;
        private EdiSegment groupHeader;
        private EdiSegment transactionHeader;
        private InterchangeSchema transactionSchema;
        private ByteSink outputStream;
        /// <summary>
        /// Whether CloseOutput may release outputStream: true when EnsureOutput created it,
        /// otherwise the closeStreamAfterInterchange setting.
        /// </summary>
        private bool ownsStream;
        private IX12Writer xmlWriter;
        private bool includeUna;
        private bool transactionOnly;
        private bool includeEmptyElements;
        private bool expandQualifierValues;
        private String controllingAgency;
        private String encoding;
        private bool crossFieldValidation;
        private bool fieldDatatypeValidation;
        private bool closeStreamAfterInterchange;
        private bool suppressMemoryOutput;
        /// <summary>
        /// Copied from the X12Converter at StartInterchange when W() is 6, and passed to xmlWriter
        /// for loop entries.
        /// </summary>
        private String typeTag;

        public EdiInterchangeWriter(Object handler, Object config) : base(config) {
            typeTag = "";
            filePath = "";
            // outputBuffer and eventHandler must exist before ResetWriter runs, because it clears
            // the buffer and hands eventHandler to the new IX12Writer.
            outputBuffer = new ByteBuffer2();
            // A handler of any other type is ignored, which leaves RaiseError, NotifyEvent and
            // EmitBytes without effect.
            if (handler != null && handler is EdiEventHandler) {
                eventHandler = (EdiEventHandler)handler;
            }

            ResetWriter();
            // These defaults are assigned after ResetWriter, so calling Reset later does not
            // restore them.
            encoding = "ascii";
            includeUna = true;
            transactionOnly = false;
            includeEmptyElements = true;
            expandQualifierValues = false;
            controllingAgency = "UN";
            crossFieldValidation = false;
            this.fieldDatatypeValidation = false;
            closeStreamAfterInterchange = false;
            suppressMemoryOutput = false;
        }

        /// <summary>
        /// Closes the output only when close is true; any exception raised while closing is
        /// swallowed, so Finish itself does not throw.
        /// </summary>
        public override void Finish(bool close) {
            try {
                if (close) {
                    CloseOutput();
                }
            }
            catch (System.Exception) {
            }
        }

        public bool CrossFieldValidationEnabled() {
            return crossFieldValidation;
        }

        public void CrossFieldValidationEnabled(bool value) {
            crossFieldValidation = value;
        }

        public bool FieldDatatypeValidationEnabled() {
            return this.fieldDatatypeValidation;
        }

        public void FieldDatatypeValidationEnabled(bool value) {
            this.fieldDatatypeValidation = value;
        }

        public int FileWriteMode() {
            return fileWriteMode;
        }

        public void FileWriteMode(int value) {
            fileWriteMode = value;
            // The value is stored first and then replaced when out of range; for example, 5
            // becomes 0.
            if (fileWriteMode < 0 || fileWriteMode > 2) fileWriteMode = 0;
        }

        public bool TransactionOnly() {
            return transactionOnly;
        }

        public void TransactionOnly(bool value) {
            transactionOnly = value;
        }

        public bool IncludeEmptyElements() {
            return includeEmptyElements;
        }

        public void IncludeEmptyElements(bool value) {
            includeEmptyElements = value;
        }

        public bool ExpandQualifierValues() {
            return expandQualifierValues;
        }

        public void ExpandQualifierValues(bool value) {
            expandQualifierValues = value;
        }

        public String ControllingAgency() {
            return controllingAgency;
        }

        public void ControllingAgency(String value) {
            controllingAgency = value;
        }

        public String Encoding() {
            return encoding;
        }

        public void Encoding(String value) {
            encoding = value;
        }

        public void FilePath(String value) {
            filePath = value;
            // Clearing the flag lets the next StartInterchange write the wL() text into the new
            // file.
            schemaWritten = false;
        }

        public int SegmentSuffix() {
            return segmentSuffix;
        }

        public void SegmentSuffix(int value) {
            // Ignored once an interchange is open, so every segment of one interchange uses the
            // same suffix.
            if (level == 0) segmentSuffix = value;
        }

        public bool IncludeUna() {
            return includeUna;
        }

        public void IncludeUna(bool value) {
            includeUna = value;
        }

        public void SchemaWritten(bool value) {
            schemaWritten = value;
        }

        /// <summary>
        /// Forwards value to the X12Serializer when W() is 2, or to the X12Converter's
        /// SetSuppressEmpty when W() is 6; for other W() values, or when X() is null, it does
        /// nothing.
        /// </summary>
        public void ApplyStandardFlag(bool value) {
            if (this.W() == 2 && this.X() != null) {
                ((X12Serializer)this.X()).C(value);
            }

            if (this.W() == 6 && this.X() != null) {
                ((X12Converter)this.X()).SetSuppressEmpty(value);
            }
        }

        public bool CloseStreamAfterInterchange() {
            return closeStreamAfterInterchange;
        }

        public void SetCloseStreamAfterInterchange(bool value) {
            closeStreamAfterInterchange = value;
        }

        public void SetSuppressMemoryOutput(bool value) {
            suppressMemoryOutput = value;
        }

        public void Reset() {
            ResetWriter();
        }

        public void StartInterchange(String name) {
            EdiWriterContext context;
            ProtocolException error;
            context = X();
            error = null;
            // Finishes any interchange still open, including its closing segments, before another
            // one starts.
            CloseToLevel(0);
            if (this.W() == 6) typeTag = ((X12Converter)context).typeTag;
            try {
                // At level 0 this opens the output and resets the counters, so it has to run
                // before anything is written.
                EnsureOutput();
                // Without a segment delimiter character, a suffix or a positive context.wp(),
                // segments would run together, so this combination is refused with error 1010
                // unless W() is 2.
                if (this.W() != 2 && base.f().y() == 0 && segmentSuffix == 0 && context.wp() <= 0) {
                    throw new ProtocolException(1010, "Suffix is required when segment delimiter is empty.");
                }

                context.TG(name);
                if (includeUna && !schemaWritten) {
                    schemaWritten = true;
                    WriteRaw(context.wL());
                }

                // level is set before BeginSegment, so flushing the opening segment later sees
                // interchange depth.
                level = 1;
                // When context.ww() is false no opening segment is created and interchangeHeader
                // stays null.
                if (context.ww()) {
                    interchangeHeader = new EdiSegment();
                    context.Ta(interchangeHeader);
                    BeginSegment(interchangeHeader);
                }

                groupCount = 0;
            }
            catch (ProtocolException ex) {
                error = ex;
            }
            finally {
                if (error != null) {
                    RaiseError(error.m(), error.l());
                }
            }

            if (error != null) throw error;
        }

        public void StartGroup() {
            ProtocolException error;
            EdiWriterContext context;
            error = null;
            context = X();
            // Closes any open transaction or group but leaves the interchange open; at level 0
            // nothing is closed and EnsureOutput opens a fresh output.
            CloseToLevel(1);
            try {
                EnsureOutput();
                if (currentSegment != null) {
                    // The pending segment is held back only when level is 1, W() is 5 and its Z()
                    // is 0; it is then replaced by the group's opening segment without being
                    // written.
                    if (level != 1 || this.W() != 5 || currentSegment.Z() > 0) FlushCurrentSegment();
                }

                level = 2;
                groupHeader = new EdiSegment();
                context.TO(groupHeader);
                BeginSegment(groupHeader);
                // transactionCount restarts for each group, so the group's closing segment counts
                // only that group's transactions.
                transactionCount = 0;
                groupCount++;
            }
            catch (ProtocolException ex) {
                error = ex;
            }
            finally {
                if (error != null) {
                    RaiseError(error.m(), error.l());
                }
            }

            if (error != null) throw error;
        }

        public void StartTransaction(String name) {
            ProtocolException error;
            EdiWriterContext context;
            error = null;
            context = X();
            // Closes an open transaction but keeps any open group or interchange.
            CloseToLevel(2);
            try {
                EnsureOutput();
                if (currentSegment != null) {
                    if (level != 1 || this.W() != 5 || currentSegment.Z() > 0) FlushCurrentSegment();
                }

                transactionSchema = W(name);
                // A missing schema is reported as error 1005 but does not stop the transaction
                // from opening; transactionSchema stays null, and WriteSegment then builds
                // segments without a schema.
                if (transactionSchema == null) {
                    String message = "Could not find schema for transaction set " + name;
                    RaiseError(1005, message);
                }

                // Example: StartInterchange followed by StartTransaction with no group gives
                // previousLevel 1, so EndTransaction returns to level 1 and EndInterchange counts
                // transactions instead of groups.
                previousLevel = level;
                level = 3;
                if (context.wx()) {
                    transactionHeader = new EdiSegment();
                    // context.wc() selects how the controlling agency is applied: 1 casts the
                    // context to EdifactStandard and 2 casts it to X12Serializer.
                    if (context.wc() == 1) {
                        ((EdifactStandard)context).SetSyntaxIdentifier(ControllingAgency());
                    }
                    else if (context.wc() == 2) {
                        ((X12Serializer)context).Q(ControllingAgency());
                    }

                    context.Gq(transactionSchema, name, transactionHeader);
                    BeginSegment(transactionHeader);
                    // The opening segment counts toward the transaction, so the opening segment,
                    // three WriteSegment calls and the closing segment give segmentCount 5 in
                    // EndTransaction.
                    segmentCount = 1;
                }
                else {
                    segmentCount = 0;
                }

                transactionCount++;
                // Every transaction starts with no open loops.
                loopStack = new ObjectList2();
            }
            catch (ProtocolException ex) {
                error = ex;
            }
            finally {
                if (error != null) {
                    RaiseError(error.m(), error.l());
                }
            }

            if (error != null) throw error;
        }

        public void WriteSegment(String tag, String name, String description, bool allowOutsideTransaction) {
            // TA1 is only accepted directly inside an interchange at level 1; any other tag needs
            // an open transaction unless allowOutsideTransaction is set.
            if (tag.Equals("TA1")) {
                if (level != 1) {
                    throw EdiUtilities.wR("Cannot create a new TA1 segment before creating a interchange first.");
                }
            }
            else if (level != 3 && !allowOutsideTransaction) {
                throw EdiUtilities.wR("Cannot create a new segment before creating a transaction first.");
            }

            // Writing the previous segment first means each WriteSegment implicitly ends the
            // segment before it.
            if (currentSegment != null) FlushCurrentSegment();
            if (transactionSchema != null) {
                // The tag is looked up in the transaction schema first, then through X().nz(tag),
                // and EdiUtilities.ww throws when neither lookup finds it.
                SegmentSchema schema = transactionSchema.P(tag);
                if (schema == null) schema = X().nz(tag);
                if (schema == null) throw EdiUtilities.ww(tag);
                EdiSegment segment = new EdiSegment();
                segment.N(schema);
                if (!EdiUtilities.R(name)) segment.f(name);
                if (!EdiUtilities.R(description)) segment.P(description);
                BeginSegment(segment);
            }
            else {
                EdiSegment plainSegment = new EdiSegment();
                // Without a schema the segment is labelled by name, falling back to the tag when
                // EdiUtilities.R(name) is true.
                plainSegment.f(EdiUtilities.R(name) ? tag : name);
                if (!EdiUtilities.R(description)) plainSegment.P(description);
                BeginSegment(plainSegment);
            }

            // Counted even outside a transaction; StartTransaction resets the count.
            segmentCount++;
        }

        public void FlushSegment() {
            FlushCurrentSegment();
        }

        public void EndTransaction() {
            // The pending segment is written first, so it is counted before the closing segment is
            // built.
            FlushCurrentSegment();
            EdiWriterContext context = X();
            // The closing segment receives segmentCount after adding one for itself; it is built
            // only when level is still 3 and context.wk() is true.
            if (level == 3 && context.wk()) {
                segmentCount++;
                currentSegment = new EdiSegment();
                context.VU(transactionSchema, transactionHeader, currentSegment, segmentCount);
                FlushCurrentSegment();
            }

            // Clearing transactionSchema makes later WriteSegment calls build schema-less
            // segments.
            transactionSchema = null;
            transactionHeader = null;
            // In transaction-only mode level drops to 0 before CloseOutput, so CloseOutput's
            // CloseToLevel(0) has nothing left to close and the output is released after each
            // transaction.
            if (TransactionOnly()) {
                level = 0;
                CloseOutput();
            }
            else {
                level = previousLevel;
            }
        }

        public void EndGroup() {
            FlushCurrentSegment();
            // An open transaction is ended first; if it was started inside a group, that returns
            // level to 2.
            if (level == 3) {
                EndTransaction();
            }

            // This also throws when the transaction was opened directly inside the interchange,
            // because EndTransaction then restores level 1.
            if (level != 2) throw EdiUtilities.wR("There is no open functional group");
            EdiWriterContext context = X();
            // When context.wc() is 5 no closing segment is written; otherwise the closing segment
            // carries transactionCount.
            if (context.wc() != 5) {
                currentSegment = new EdiSegment();
                context.Gc(groupHeader, currentSegment, transactionCount);
                FlushCurrentSegment();
            }

            level = 1;
            groupHeader = null;
        }

        public void EndInterchange() {
            FlushCurrentSegment();
            // Open inner levels are closed first; a transaction opened inside a group is closed
            // through EndGroup, which ends the transaction as well.
            if (level == 2)
                EndGroup();
            else if (level == 3) {
                if (previousLevel == 2)
                    EndGroup();
                else
                    EndTransaction();
            }

            EdiWriterContext context = X();
            if (level == 1 && context.ws()) {
                currentSegment = new EdiSegment();
                // The count is groupCount, or transactionCount when no group was written; for
                // example, 0 groups and 2 transactions gives 2.
                context.GJ(interchangeHeader, currentSegment, groupCount == 0 ? transactionCount : groupCount);
                FlushCurrentSegment();
            }

            // level is 0 before CloseOutput runs, so its CloseToLevel(0) does not call back into
            // EndInterchange.
            level = 0;
            interchangeHeader = null;
            CloseOutput();
        }

        public void SetElementValue(String value, bool previous) {
            // With previous true this targets the element just closed by EndElement, at
            // elementIndex - 1; currentSegment must already be set.
            int index = previous ? elementIndex - 1 : elementIndex;
            EdiCompositeElement element = null;
            if (index < currentSegment.Z()) element = currentSegment.E(index);
            // A position that has no element yet is created through Tk before the value is stored.
            if (element == null) {
                currentSegment.Tk(index);
                element = currentSegment.E(index);
            }

            element.C(value);
        }

        public void StartLoop(String name) {
            if (level != 3) {
                throw EdiUtilities.wR("Cannot start a loop before creating a transaction first.");
            }

            if (currentSegment != null) FlushCurrentSegment();
            // The name is recorded even when no markup is written for it, so EndLoop calls must
            // pair with StartLoop calls.
            loopStack.Add(name);
            // A name for which u(name, "*") returns 0 gets no markup; otherwise W() 2 writes raw
            // tag text and W() 6 writes a loop entry through xmlWriter.
            if (this.W() == 2 && u(name, "*") != 0) {
                String tag = "<" + name + " type=\"Loop\">";
                WriteRaw(tag);
            }

            if (this.W() == 6 && u(name, "*") != 0) {
                xmlWriter.TM();
                xmlWriter.v(typeTag, "Loop", 2);
                xmlWriter.wm(name);
                xmlWriter.TC();
            }
        }

        public void EndLoop() {
            if (loopStack.Count == 0) {
                throw EdiUtilities.wR("No loop need to end.");
            }

            if (currentSegment != null) FlushCurrentSegment();
            // Reads the most recently added name and then removes that last entry, so loops close
            // innermost first.
            String name = (String)CollectionUtil.N(loopStack);
            loopStack.RemoveAt(loopStack.Count - 1);
            if (this.W() == 2 && u(name, "*") != 0) {
                WriteRaw("</" + name + ">");
            }

            if (this.W() == 6 && u(name, "*") != 0) {
                xmlWriter.TL();
                xmlWriter.Ta();
            }
        }

        /// <summary>
        /// Writes a whole simple element at elementIndex and then moves to the next position.
        /// </summary>
        public void WriteElement(String value) {
            RequireSegment();
            BeginElement();
            currentSegment.m(elementIndex, value);
            EndElement();
        }

        public void BeginElement() {
            RequireSegment();
            // An element left open is closed first, so consecutive BeginElement calls each move
            // forward one position.
            if (elementOpen) EndElement();
            // The position is only checked when the segment has a schema from S(); segments
            // without one accept any position.
            if (currentSegment.TN(elementIndex) == null && currentSegment.S() != null) throw new ProtocolException(1010, "Transaction schema does not include a data element at position " +
                elementIndex);
            // -1 makes the first WriteComponentString write to component 0.
            componentIndex = -1;
            repeatIndex = -1;
            elementOpen = true;
        }

        public void EndElement() {
            RequireSegment();
            if (elementOpen) {
                elementIndex++;
                elementOpen = false;
            }
        }

        public void RepeatElement() {
            RequireSegment();
            // Repeating requires X().wh() to allow it and a non-zero repetition character from
            // f().u().
            if (!X().wh()) throw new ProtocolException(1010, "The current EDI standard/version does not support repeatable elements.");
            if (base.f().u() == 0) throw new ProtocolException(1010,
                "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
            // After EndElement the index has already moved on, so it steps back one to repeat the
            // element just written; elementOpen keeps its current value.
            if (!elementOpen) elementIndex--;
            currentSegment.E(elementIndex).TH();
            componentIndex = -1;
            repeatIndex = -1;
        }

        public void WriteComponentString(String value) {
            RequireSegment();
            if (!elementOpen)
                throw new ProtocolException(1010, "StartElement must be called before calling WriteComponentString.");
            // The pre-increment gives components 0, 1, 2 for successive calls, and repeatIndex
            // restarts at -1 for each new component.
            currentSegment.l(elementIndex, ++componentIndex, value);
            repeatIndex = -1;
        }

        public void WriteRepeatString(String value) {
            RequireSegment();
            if (!elementOpen)
                throw new ProtocolException(1010, "StartElement must be called before calling WriteComponentString.");
            // Adds the next repeat to the current component without advancing componentIndex.
            currentSegment.y(elementIndex, componentIndex, ++repeatIndex, value);
        }

        public void WriteFunctionalGroupMarker(bool start) {
            // Only acts when W() is 2: it flushes a pending segment that holds elements and writes
            // a FunctionalGroup start or end tag as raw text, followed by the suffix.
            if (this.W() == 2) {
                if (currentSegment != null && currentSegment.Z() > 0) FlushCurrentSegment();
                WriteRaw("<" + (start ? "FunctionalGroup" : "/FunctionalGroup") + ">");
            }
        }

        protected internal override String ApplyOption(ArgumentReader option) {
            // For each named option, the current value is returned as text when option.pM() is
            // true; otherwise the option's value is stored and an empty string is returned.
            // Unknown names go to the base class.
            if (option.pa("ElementDelimiter")) {
                if (option.pM()) return GetElementDelimiter().ToString() ?? "";
                // The delimiter setters only take effect at level 0, so a change made during an
                // interchange is ignored without an error.
                SetElementDelimiter(Z(option));
            }
            else if (option.pa("SegmentDelimiter")) {
                if (option.pM()) return GetSegmentDelimiter().ToString() ?? "";
                SetSegmentDelimiter(H(option, true));
            }
            else if (option.pa("ComponentDelimiter")) {
                if (option.pM()) return GetComponentDelimiter().ToString() ?? "";
                SetComponentDelimiter(Z(option));
            }
            else if (option.pa("ReleaseChar")) {
                if (option.pM()) return GetReleaseChar().ToString() ?? "";
                SetReleaseChar(Z(option));
            }
            else if (option.pa("RepetitionChar")) {
                if (option.pM()) return GetRepetitionChar().ToString() ?? "";
                SetRepetitionChar(Z(option));
            }
            else if (option.pa("IncludeUNA")) {
                if (option.pM()) return IncludeUna().ToString() ?? "";
                IncludeUna(option.pe());
            }
            else if (option.pa("EdifactSyntaxVersion")) {
                if (option.pM()) return GetEdifactSyntaxVersion();
                SetEdifactSyntaxVersion(option.pq());
            }
            else if (option.pa("SegmentSuffix")) {
                if (option.pM()) return "" + SegmentSuffix();
                SegmentSuffix(option.ph());
            }
            else if (option.pa("encoding")) {
                if (option.pM()) return Encoding();
                Encoding(option.pq());
            }
            else if (option.pa("CloseStreamAfterInterchange")) {
                if (option.pM()) return CloseStreamAfterInterchange().ToString() ?? "";

                SetCloseStreamAfterInterchange(option.pe());
            }
            else if (option.pa("CrossFieldValidationEnabled")) {
                if (option.pM()) return CrossFieldValidationEnabled().ToString() ?? "";
                CrossFieldValidationEnabled(option.pe());
            }
            else if (option.pa("FieldDatatypeValidationEnabled")) {
                if (option.pM()) return FieldDatatypeValidationEnabled().ToString() ?? "";
                FieldDatatypeValidationEnabled(option.pe());
            }
            else if (option.pa("TransactionOnly")) {
                if (option.pM()) return TransactionOnly().ToString() ?? "";
                TransactionOnly(option.pe());
            }
            else if (option.pa("IncludeEmptyElements")) {
                if (option.pM()) return IncludeEmptyElements().ToString() ?? "";
                IncludeEmptyElements(option.pe());
            }
            else if (option.pa("ExpandQualifierValues")) {
                if (option.pM()) return ExpandQualifierValues().ToString() ?? "";
                ExpandQualifierValues(option.pe());
            }
            else if (option.pa("UNH2ControllingAgency")) {
                if (option.pM()) return ControllingAgency();
                ControllingAgency(option.pq());
            }
            else {
                return base.ApplyOption(option);
            }

            return "";
        }

        public void WriteComposite(EdiCompositeElement element, String value) {
            SegmentSchema schema = currentSegment.S();
            SegmentNodeBase node = element.E();
            // When both the element and the segment have schema nodes, elementIndex moves forward
            // until the node at that position IsSameAs the element's node. For example, index 2
            // with the node at 4 leaves positions 2 and 3 unwritten; running past schema.W()
            // throws.
            if (node != null && schema != null) {
                SegmentNodeBase current = currentSegment.TN(elementIndex);
                while (!current.IsSameAs(node)) {
                    elementIndex++;
                    if (elementIndex >= schema.W()) throw EdiUtilities.ww(element.N());
                    current = currentSegment.TN(elementIndex);
                }
            }

            // When element.TC() is true, all values go into one element opened here, with
            // RepeatElement separating repeats and components written in order.
            if (element.TC()) {
                int repeatCount = element.y();
                if (repeatCount > 0) {
                    BeginElement();
                    for (int repeat = 0; repeat < repeatCount; repeat++) {
                        element.m(repeat);
                        // The element stays open across repeats here, so RepeatElement does not
                        // step back and only restarts the component numbering.
                        if (repeat > 0) RepeatElement();
                        ComponentCollection components = element.f();
                        if (components == null || components.C() <= 0) {
                            WriteComponentString(element.H());
                        }
                        else {
                            for (int index = 0; index < components.C(); index++) {
                                EdiDataComponent component = components.d(index);
                                bool hasRepeats = component.X();
                                // A component whose X() is true is written as an empty component,
                                // followed by repeat strings: its own value when N() is 0 or less,
                                // otherwise each of its C() sub-components.
                                WriteComponentString(hasRepeats ? "" : component.m());
                                if (hasRepeats) {
                                    if (component.N() <= 0) {
                                        WriteRepeatString(component.m());
                                    }
                                    else {
                                        for (int sub = 0; sub < component.C(); sub++) {
                                            EdiDataComponent subComponent = ((ComponentCollection)component).d(sub);
                                            WriteRepeatString(subComponent.m());
                                        }
                                    }
                                }
                            }
                        }
                    }

                    EndElement();
                }
                else {
                    BeginElement();
                    ComponentCollection singleComponents = element.f();
                    if (singleComponents == null || singleComponents.C() <= 0) {
                        WriteComponentString(element.H());
                    }
                    else {
                        for (int index = 0; index < singleComponents.C(); index++) {
                            EdiDataComponent component = singleComponents.d(index);
                            bool hasRepeats = component.X();
                            WriteComponentString(hasRepeats ? "" : component.m());
                            if (hasRepeats) {
                                if (component.N() <= 0) {
                                    WriteRepeatString(component.m());
                                }
                                else {
                                    for (int sub = 0; sub < component.C(); sub++) {
                                        EdiDataComponent subComponent = ((ComponentCollection)component).d(sub);
                                        WriteRepeatString(subComponent.m());
                                    }
                                }
                            }
                        }
                    }

                    EndElement();
                }
            }
            else {
                // Otherwise each repeat is a full WriteElement. Example: two repeats at position 3
                // write at 3 and move to 4, RepeatElement steps back to 3, and the second write
                // lands at 3 and ends at 4.
                int simpleRepeatCount = element.y();
                if (simpleRepeatCount > 0) {
                    for (int repeat = 0; repeat < simpleRepeatCount; repeat++) {
                        element.m(repeat);
                        if (repeat > 0) RepeatElement();
                        WriteElement(element.H());
                    }
                }
                else {
                    WriteElement(element.H());
                }
            }

            // value is then stored on the element just written, at elementIndex - 1.
            SetElementValue(value, true);
        }

        /// <summary>
        /// Returns the suffix, file mode, path, loop stack and counters to their initial values,
        /// discards any stream while ignoring IOException, and creates a fresh xmlWriter bound to
        /// eventHandler.
        /// </summary>
        void ResetWriter() {
            segmentSuffix = 0;
            fileWriteMode = 0;
            schemaWritten = false;
            previousLevel = 0;
            transactionSchema = null;
            loopStack = null;
            filePath = "";
            outputBuffer.d();
            t(0);
            ResetCounters();
            if (outputStream != null) {
                try {
                    outputStream.hV();
                }
                catch (System.IO.IOException) {
                }

                outputStream = null;
            }

            xmlWriter = new IX12Writer(eventHandler, s);
        }

        /// <summary>
        /// Called by EnsureOutput for each new output as well as by ResetWriter, so counters and
        /// segment sequence numbers restart with each interchange.
        /// </summary>
        void ResetCounters() {
            level = 0;
            segmentSequence = 0;
            segmentCount = 0;
            groupCount = 0;
            transactionCount = 0;
            currentSegment = null;
            groupHeader = null;
            interchangeHeader = null;
            transactionHeader = null;
            elementIndex = 0;
            componentIndex = 0;
            repeatIndex = 0;
            elementOpen = false;
        }

        protected internal char GetComponentDelimiter() {
            return f().K();
        }

        protected internal void SetComponentDelimiter(char value) {
            // Each delimiter setter is ignored unless level is 0.
            if (level == 0) f().E(value);
        }

        protected internal char GetElementDelimiter() {
            return f().W();
        }

        protected internal void SetElementDelimiter(char value) {
            if (level == 0) f().H(value);
        }

        protected internal char GetSegmentDelimiter() {
            return f().y();
        }

        protected internal void SetSegmentDelimiter(char value) {
            if (level == 0) f().K(value);
        }

        protected internal char GetRepetitionChar() {
            return f().u();
        }

        protected internal void SetRepetitionChar(char value) {
            if (level == 0) f().m(value);
        }

        protected internal char GetReleaseChar() {
            return f().S();
        }

        protected internal void SetReleaseChar(char value) {
            if (level == 0) f().B(value);
        }

        String GetEdifactSyntaxVersion() {
            // Returns "1" when W() is not 1; the matching setter does nothing in that case.
            if (this.W() == 1) {
                return ((EdifactStandard)X()).GetSyntaxVersion();
            }

            return "1";
        }

        void SetEdifactSyntaxVersion(String version) {
            if (this.W() == 1) {
                ((EdifactStandard)X()).SetSyntaxVersion(version);
            }
        }

        void EnsureOutput() {
            // Only acts when nothing is open, so later start calls within the same interchange
            // reuse the stream.
            if (level != 0) return;
            // With file mode 0 an existing file is refused with error 306 before anything is
            // reset.
            if (filePath.Length > 0 && FileWriteMode() == 0 && EdiUtilities.wc(filePath)) {
                throw new ProtocolException(306, "File \"" + filePath +
                    "\" exists and FileWriteMode is not set to overwrite or append.");
            }

            ResetCounters();
            ownsStream = false;
            // A stream supplied from outside is kept, and it is only released at close when
            // closeStreamAfterInterchange is set.
            if (outputStream == null) {
                if (filePath.Length > 0) {
                    try {
                        outputStream = new FileOutputStream(filePath, FileWriteMode() == 2);
                    }
                    catch (System.IO.FileNotFoundException ex) {
                        throw new ProtocolException(306, "An I/O exception has occurred: " + ProtocolException.K(ex));
                    }
                }
                else if (!suppressMemoryOutput) {
                    outputStream = new MemoryOutputStream();
                }

                ownsStream = true;
            }
            else {
                ownsStream = closeStreamAfterInterchange;
            }
        }

        void CloseOutput() {
            // Closes any open levels first, so their closing segments reach the stream before it
            // is released.
            CloseToLevel(0);
            try {
                if (outputStream != null) {
                    outputStream.IJ();
                    // A stream that is not owned stays assigned; an owned MemoryOutputStream has
                    // its contents added to outputBuffer before it is released.
                    if (ownsStream) {
                        if (outputStream is MemoryOutputStream) {
                            outputBuffer.E(((MemoryOutputStream)outputStream).i());
                        }

                        outputStream.hV();
                        outputStream = null;
                    }
                }
            }
            catch (System.IO.IOException) {
                // An IOException from this step becomes ProtocolException 306.
                throw new ProtocolException(306, "Error writing data.");
            }
        }

        /// <summary>
        /// Each CloseCurrentLevel lowers level through an End method, so the loop terminates; for
        /// example, going from 3 to 1 inside a group ends the transaction and then the group.
        /// </summary>
        void CloseToLevel(int target) {
            while (level > target) CloseCurrentLevel();
        }

        void RequireSegment() {
            if (currentSegment == null) {
                throw new ProtocolException(1010,
                    "A new segment must be started before writing elements or components to it.");
            }
        }

        void CloseCurrentLevel() {
            FlushCurrentSegment();
            switch (level) {
                case 1:
                    EndInterchange();
                    break;
                case 2:
                    EndGroup();
                    break;
                case 3:
                    EndTransaction();
                    break;
            }
        }

        /// <summary>
        /// Serializes currentSegment, writes it to outputStream when one exists, passes the bytes
        /// to EmitBytes and then resets the element position; with no pending segment it only
        /// resets the indices.
        /// </summary>
        void FlushCurrentSegment() {
            StringBuilder output = new StringBuilder();
            String suffix = "";
            int headerMode = 0;
            try {
                if (currentSegment != null) {
                    // Opening segments are completed by X().Tr before serialization.
                    PrepareControlSegment();
                    // When l() is non-zero the segment is passed to A with this writer as sink,
                    // with datatype checks set by FieldDatatypeValidationEnabled, and cross-field
                    // checks run through Td when enabled.
                    if (l() != 0) {
                        currentSegment.m(FieldDatatypeValidationEnabled());
                        currentSegment.A((EdiSegmentSink)this, true);
                        if (CrossFieldValidationEnabled()) currentSegment.Td(this);
                    }

                    if (this.W() == 2) {
                        // Uses the same mapping as WriteSuffix: 1 carriage return, 2 line feed,
                        // any other non-zero value both.
                        if (segmentSuffix == 1) {
                            suffix = "\r";
                        }
                        else if (segmentSuffix == 2) {
                            suffix = "\n";
                        }
                        else if (segmentSuffix != 0) {
                            suffix = "\r\n";
                        }

                        X12Serializer serializer = (X12Serializer)X();
                        serializer.E(Q());
                        serializer.S(currentSegment, suffix, IncludeEmptyElements(), ExpandQualifierValues(), output);
                    }
                    else if (this.W() == 6) {
                        ((X12Converter)X()).WriteSegment(currentSegment, IncludeEmptyElements(), ExpandQualifierValues(), output, xmlWriter);
                    }
                    else {
                        if (this.W() == 5) {
                            // For W() 5, an FHS segment at level 1, a BHS at level 2 or an MSH at
                            // level 3 is serialized with headerMode 1.
                            if ((level == 1 && EdiUtilities.S(currentSegment.X(), "FHS")) || (level == 2 && EdiUtilities.S(currentSegment.X(), "BHS")) ||
                                (level == 3 && EdiUtilities.S(currentSegment.X(), "MSH"))) {
                                headerMode = 1;
                            }
                        }

                        currentSegment.A(f(), headerMode, IncludeEmptyElements(), output);
                    }

                    byte[] bytes = StringHelper.Sj(output.ToString(), Encoding());
                    if (outputStream != null) {
                        outputStream.qb(bytes);
                    }

                    EmitBytes(bytes);
                    currentSegment = null;
                    // Output for W() 6 gets no suffix bytes.
                    if (this.W() != 6) {
                        WriteSuffix();
                    }
                }
            }
            catch (System.IO.IOException ex) {
                throw EdiUtilities.wF(ex);
            }
            finally {
                // Resetting in finally drops the segment and its position even when serialization
                // throws, so the next segment starts at element 0.
                currentSegment = null;
                elementIndex = 0;
                componentIndex = -1;
                repeatIndex = -1;
            }
        }

        void PrepareControlSegment() {
            // Reference comparison picks out the interchange, group and transaction opening
            // segments; only those pass through X().Tr.
            if (currentSegment == interchangeHeader || currentSegment == groupHeader || currentSegment == transactionHeader) X().Tr(currentSegment);
        }

        void BeginSegment(EdiSegment segment) {
            currentSegment = segment;
            repeatIndex = -1;
            componentIndex = -1;
            elementIndex = 0;
            elementOpen = false;
            // Each segment takes the next sequence number, and positions restart at element 0 with
            // no component or repeat.
            segment.C(segmentSequence++);
        }

        /// <summary>
        /// Raw text is encoded like a segment and followed by the suffix, so the wL() text and loop
        /// tags each end with it.
        /// </summary>
        void WriteRaw(String text) {
            byte[] bytes = StringHelper.Sj(text, Encoding());
            WriteBytes(bytes, 0, bytes.Length);
        }

        void WriteBytes(byte[] data, int offset, int count) {
            try {
                // Null or empty input writes nothing, not even the suffix.
                if (data != null && count > 0) {
                    if (outputStream != null) {
                        outputStream.rL(data, offset, count);
                    }

                    EmitBytes(data);
                    WriteSuffix();
                }
            }
            catch (System.IO.IOException ex) {
                throw EdiUtilities.wF(ex);
            }
        }

        void WriteSuffix() {
            byte[] bytes;
            if (segmentSuffix == 1) {
                bytes = StringHelper.Sj("\r", Encoding());
            }
            else if (segmentSuffix == 2) {
                bytes = StringHelper.Sj("\n", Encoding());
            }
            else if (segmentSuffix != 0) {
                bytes = StringHelper.Sj("\r\n", Encoding());
            }
            else {
                // With suffix 0 no bytes are written.
                return;
            }

            if (outputStream != null) {
                outputStream.qb(bytes);
            }

            EmitBytes(bytes);
        }

        public override void RaiseError(int code, String message) {
            // Errors are dropped when the constructor received no EdiEventHandler.
            if (eventHandler != null) {
                eventHandler.VL(code, message);
            }
        }

        public override void ReportEvent(int code, String message, int position, String segmentTag, String elementTag, String value, String description, int line, int column,
            int offset) {
            // elementTag, column and offset are not passed on to the handler.
            NotifyEvent(code, message, position, segmentTag, value, description, line);
        }

        public virtual void NotifyEvent(int code, String message, int position, String segmentTag, String value, String description, int line) {
            if (eventHandler != null) {
                eventHandler.L(code, message, position, segmentTag, value, description, line);
            }
        }

        /// <summary>
        /// Receives every written byte block, whether or not an output stream exists.
        /// </summary>
        public virtual void EmitBytes(byte[] data) {
            if (eventHandler != null) {
                eventHandler.nn(data);
            }
        }
    }
}
