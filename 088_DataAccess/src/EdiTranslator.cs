/*
 * Converts a document between an EDI syntax and one of two other forms. Input comes from a stream,
 * a file or a string, and each character is passed in order to an EdiSegmentParser that received
 * this object as its sink. The On* handlers track which envelope levels are open, notify an
 * optional IEdiEventListener and drive an EdiDocumentWriter, whose bytes arrive in OnData and go
 * to a stream or to a text buffer. Options arrive through setters and the named entries of
 * ReadOrWriteOption, and ConfigureFormats turns componentType, inputFormat and outputFormat into a
 * reader standard for this object and a writer standard before each run. Translate cannot be
 * re-entered while busy, and per-run state is cleared at the start of each run. The class can also
 * build a sample XML skeleton from the last loaded schema and look up field values in the most
 * recent segment.
 */
using System;
using System.IO;
using System.Text;

namespace DataAccess {
    internal class EdiTranslator : ConversionOptions, EdiEventSink, IEdiTranslatorEvents {
        /// <summary>
        /// When false, CreateOutputStream refuses to open a file that already exists; ResetState
        /// sets it back to false before each new input.
        /// </summary>
        private bool overwrite;
        /// <summary>
        /// inputFormat 0 is EDI text; ConfigureFormats maps 1 to reader standard 2 and 2 to reader
        /// standard 6, and Translate rejects a conversion between 1 and 2 in either direction.
        /// </summary>
        private int inputFormat;
        /// <summary>
        /// Defaults to 1 after ResetState and is read only when inputFormat is 0: in
        /// ConfigureFormats 1 gives writer standard 2 with an EdiXmlWriter, and 2 gives writer
        /// standard 6 with an X12Reader.
        /// </summary>
        private int outputFormat;
        private string inputData = "";
        private string inputFile = "";
        /// <summary>
        /// Collects decoded output text when no output stream is open; Translate clears it at the
        /// start of each run, so GetOutput holds only the latest result.
        /// </summary>
        private ByteBuffer2 outputBuffer = new ByteBuffer2();
        private string outputFile = "";
        private string renamingRulesData = "";
        /// <summary>
        /// Null means the defaults for the current componentType, which GetDelimiters builds on
        /// demand; a delimiter option stores them here first and then changes one character.
        /// </summary>
        private Delimiters delimiters;
        private bool includeFooters;
        private bool closeStreamAfterTranslate;
        private bool crossFieldValidation;
        private bool fieldDatatypeValidation;
        private bool expandQualifierValues;
        /// <summary>
        /// Name handed to Encoding.GetEncoding or DictionaryUtil.i when reading input; it is also
        /// used for output when outputEncoding is empty.
        /// </summary>
        private string encoding = "ASCII";
        private string outputEncoding = "";
        private int lastIndex;
        /// <summary>
        /// Selects the EDI syntax for ConfigureFormats and GetDelimiters; SetFormat and
        /// SetEdiStandard produce 0 to 4, and any change drops custom delimiters.
        /// </summary>
        private int componentType;
        private int segmentSuffix;
        /// <summary>
        /// Bit flags for open envelopes: 1 interchange, 2 functional group, 4 transaction set. The
        /// On* handlers set and clear them, and ValidateEndOfInput rejects input that leaves any of
        /// them set.
        /// </summary>
        private int openState;
        private string isaDelimiter;
        /// <summary>
        /// Becomes true once any delimiter option has been written; only then are the stored
        /// delimiters pushed to the reader in SetEdiStandard and to the writer in ConfigureFormats.
        /// </summary>
        private bool customDelimiters;
        private bool useSchemaId;
        private bool preserveWhitespace;
        private bool allowShortIsa;
        private bool alwaysOutputFunctionalGroup;
        private bool outputDelimitersAttr;
        private string ixMetaXml = "";
        private string gsMetaXml = "";
        private string txMetaXml = "";
        private string xmlNamespace = "http://www.edi-translator.example";
        private bool includeMeta;
        private bool includeNullAttr;
        private EdiSegmentParser parser;
        private EdiDocumentWriter writer;
        private EdiSegment currentSegment;
        /// <summary>
        /// Stack of open loop names, pushed by OnLoopStart and popped by OnLoopEnd; BuildPath joins
        /// it into the path given to the writer for each segment.
        /// </summary>
        private ObjectList3 loopPath = new ObjectList3();
        private DataStream inputStream;
        /// <summary>
        /// Parallel to renameTo: a name that matches the entry at some index here is replaced by
        /// renameTo's entry at the same index.
        /// </summary>
        ObjectList3 renameFrom = new ObjectList3();
        ObjectList3 renameTo = new ObjectList3();
        private DataStream outputStream;
        private ObjectList3 pendingList = new ObjectList3();
        /// <summary>
        /// Set for the duration of Translate, so a nested call fails in CheckNotBusy; the finally
        /// block clears it even when parsing throws.
        /// </summary>
        private bool busy;
        private ObjectList3 cachedList = new ObjectList3();
        private ByteBuffer2 scratchBuffer = new ByteBuffer2();
        private IEdiEventListener listener;
        /// <summary>
        /// When true, SetFormat maps public format codes to a component type and an input form, and
        /// Translate rejects equal input and output formats.
        /// </summary>
        protected internal bool strictMode;
        /// <summary>
        /// The listener is kept only if it implements IEdiEventListener; otherwise it stays null
        /// and every notify method does nothing. The parser and writer are built before ResetState
        /// runs, because ResetState calls into both.
        /// </summary>
        public EdiTranslator(object eventListener, object owner) : base(owner) {
            if (eventListener != null && eventListener is IEdiEventListener) {
                listener = (IEdiEventListener)eventListener;
            }
            this.parser = new EdiSegmentParser(this);
            this.parser.w(this);
            writer = new EdiDocumentWriter(this, new object());
            currentSegment = null;
            // These settings are assigned only here and are not touched by ResetState, so Reset
            // leaves them as the caller last set them.
            closeStreamAfterTranslate = true;
            crossFieldValidation = false;
            fieldDatatypeValidation = false;
            includeFooters = true;
            encoding = "ASCII";
            xmlNamespace = "http://www.edi-translator.example";
            strictMode = true;
            this.outputDelimitersAttr = true;
            includeMeta = true;
            includeNullAttr = true;
            expandQualifierValues = false;
            this.ClearDelimiters();
            this.ResetState();
        }
        /// <summary>
        /// Returns per-input settings to their defaults and empties every list, the parser and the
        /// writer. Afterwards inputFormat is 0, outputFormat is 1, componentType is 1, and the
        /// delimiters fall back to that type's defaults.
        /// </summary>
        private void ResetState() {
            overwrite = false;
            inputFormat = 0;
            outputFormat = 1;
            inputData = "";
            inputFile = "";
            outputBuffer.l();
            this.outputFile = "";
            inputStream = null;
            outputStream = null;
            lastIndex = -1;
            componentType = 1;
            // Passed unchanged to writer.SegmentSuffix in ConfigureFormats.
            segmentSuffix = 3;
            openState = 0;
            ClearDelimiters();
            useSchemaId = false;
            preserveWhitespace = false;
            allowShortIsa = false;
            isaDelimiter = "";
            alwaysOutputFunctionalGroup = false;
            busy = false;
            currentSegment = null;
            loopPath.Clear();
            renameFrom.Clear();
            renameTo.Clear();
            cachedList.Clear();
            this.parser.R();
            writer.ResetState();
            pendingList.Clear();
            scratchBuffer.l();
        }
        /// <summary>
        /// The argument goes into inputFile, which Translate uses as a file path when no input
        /// stream is set; it is not treated as document text.
        /// </summary>
        public void SetInputText(string fileName) {
            inputFile = fileName;
        }
        /// <summary>
        /// Returns text collected by OnData; it stays empty when the output went to a stream or a
        /// file.
        /// </summary>
        public string GetOutput() {
            return this.outputBuffer.f();
        }
        /// <summary>
        /// Returns the input encoding name set by SetEncoding; the Encoding option and
        /// ConfigureFormats both read it through this method.
        /// </summary>
        public string IsCheckIsaQualifiers() {
            return this.encoding;
        }
        public void SetEncoding(string value) {
            this.encoding = value;
        }
        public string GetOutputEncoding() {
            return this.outputEncoding;
        }
        /// <summary>
        /// With an empty output encoding, ConfigureFormats gives the writer the input encoding
        /// instead.
        /// </summary>
        public void SetOutputEncoding(string value) {
            this.outputEncoding = value;
        }
        public int GetComponentType() {
            return this.componentType;
        }
        /// <summary>
        /// Only a real change clears custom delimiters, so setting the same type again keeps them.
        /// Set the type before any delimiter option.
        /// </summary>
        public void SetComponentType(int type) {
            if (this.componentType != type) {
                this.componentType = type;
                this.ClearDelimiters();
            }
        }
        /// <summary>
        /// In strict mode a public format code is split into a syntax and an input form. Codes 2 to
        /// 6 select component types 0 to 4 with EDI input (inputFormat 0), 0 selects inputFormat 1,
        /// and any other value selects inputFormat 2. For example, SetFormat(4) gives componentType
        /// 2 and inputFormat 0. Without strict mode the code is stored as inputFormat unchanged,
        /// and componentType is left alone.
        /// </summary>
        public void SetFormat(int format) {
            if (strictMode) {
                if (format == 2) {
                    SetComponentType(0);
                    this.inputFormat = 0;
                }
                else if (format == 3) {
                    SetComponentType(1);
                    this.inputFormat = 0;
                }
                else if (format == 4) {
                    SetComponentType(2);
                    this.inputFormat = 0;
                }
                else if (format == 5) {
                    SetComponentType(3);
                    this.inputFormat = 0;
                }
                else if (format == 6) {
                    SetComponentType(4);
                    this.inputFormat = 0;
                }
                else if (format == 0) {
                    this.inputFormat = 1;
                }
                else {
                    // Reached by 1 and by any value below 0 or above 6.
                    this.inputFormat = 2;
                }
            }
            else {
                this.inputFormat = format;
            }
        }
        public void SetOverwrite(bool value) {
            overwrite = value;
        }
        /// <summary>
        /// Stores into useSchemaId, the same flag as the UseSchemaId option: it lets labels replace
        /// element names in the XML skeleton, and it is passed to writer.PropagateOption.
        /// </summary>
        public void SetAllowSpaceDelimiter(bool value) {
            useSchemaId = value;
        }
        /// <summary>
        /// Keeps componentType in step with the chosen standard: 0 gives type 1, 1 gives 0, 3 gives
        /// 2, 4 gives 3 and 5 gives 4, while 2, 6 and 7 leave the type as it is. Because of this,
        /// ConfigureFormats can switch the reader to standard 2 or 6 without clearing custom
        /// delimiters. After the base class applies the standard, an XML reader (IQ() of 2) gets
        /// the meta XML, the annotation mode and the whitespace flag, custom delimiters are handed
        /// over, and the parser receives the writer.
        /// </summary>
        public override void SetEdiStandard(int standard) {
            int type = componentType;
            switch (standard) {
                case 0:
                    type = 1;
                    break;
                case 1:
                    type = 0;
                    break;
                case 3:
                    type = 2;
                    break;
                case 4:
                    type = 3;
                    break;
                case 5:
                    type = 4;
                    break;
            }
            SetComponentType(type);
            base.SetEdiStandard(standard);
            EdiWriterBase standardWriter = this.GetWriter();
            if (standardWriter.IQ() == 2) {
                EdiXmlWriter xmlWriter = (EdiXmlWriter)standardWriter;
                xmlWriter.SetInterchangeXml(this.ixMetaXml);
                xmlWriter.SetGroupXml(this.gsMetaXml);
                xmlWriter.SetTransactionXml(this.txMetaXml);
                xmlWriter.SetAnnotationMode(this.GetXmlCommentMode());
                xmlWriter.SetValidateInput(preserveWhitespace);
            }
            if (this.customDelimiters) {
                standardWriter.GK(this.GetDelimiters());
            }
            this.parser.p(standardWriter);
        }
        /// <summary>
        /// Returns expandQualifierValues; GenerateXmlEdi passes the same flag to the reader before
        /// fetching header definitions.
        /// </summary>
        public bool GetAllowGs6DigitsDate() {
            return expandQualifierValues;
        }
        public void SetExpandQualifierValues(bool value) {
            expandQualifierValues = value;
        }
        /// <summary>
        /// Runs one conversion. It checks the format pair, resets the parser and writer, and
        /// configures the formats. It then opens the output file if one is named and reads input
        /// from the stream, else from inputFile, else from inputData. Finally it checks that no
        /// segment or envelope is left open.
        /// </summary>
        public void Translate() {
            CheckNotBusy();
            // This pair of codes is rejected in either order; strict mode also rejects an input
            // code equal to the output code.
            if (inputFormat == 1 && outputFormat == 2 || inputFormat == 2 && outputFormat == 1) {
                throw new EdiException(1105, "Translation between JSON and XML is not supported.");
            }
            if (strictMode && inputFormat == outputFormat) {
                throw new EdiException(1105, "InputFormat and OutputFormat must be different.");
            }
            this.PrepareTranslation();
            this.ConfigureFormats();
            // Clearing here means GetOutput reflects only this run.
            outputBuffer.l();
            busy = true;
            // Starts from the CloseStreamAfterTranslate option but is forced true for a stream
            // this method opens itself.
            bool closeOutput = closeStreamAfterTranslate;
            bool translated = false;
            try {
                // An output stream already set takes precedence over outputFile. When there is
                // neither, bytes accumulate in outputBuffer (see OnData).
                if (outputStream == null && !EdiHelper.Y(this.outputFile)) {
                    closeOutput = true;
                    outputStream = CreateOutputStream(this.outputFile);
                }
                if (inputStream != null) {
                    ParseStream(inputStream);
                }
                else if (!EdiHelper.Y(inputFile)) {
                    ParseFile(inputFile);
                }
                else {
                    ParseText(inputData);
                }
                // Runs only when parsing finished without throwing; if it throws, translated stays
                // false, so a later close error is swallowed.
                this.ValidateEndOfInput();
                translated = true;
            }
            finally {
                busy = false;
                if (closeOutput && outputStream != null) {
                    try {
                        outputStream.uZ();
                    }
                    catch (IOException ex) {
                        // A failed translation keeps its own error rather than the close error.
                        if (translated) {
                            throw new EdiException(ex, 1000, "Failed to close output stream: " + EdiException.J(ex));
                        }
                    }
                    finally {
                        // Cleared even when closing throws, so the next run does not reuse a
                        // closed stream.
                        outputStream = null;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike ResetState, it also empties the three meta XML strings and restores the default
        /// namespace. Options set only in the constructor, such as IncludeFooters and Encoding,
        /// keep their values.
        /// </summary>
        public virtual void Reset() {
            this.ixMetaXml = "";
            this.gsMetaXml = "";
            txMetaXml = "";
            xmlNamespace = "http://www.edi-translator.example";
            this.ResetState();
        }
        /// <summary>
        /// The writer's Encoding receives base.GetPosition() once the base class has taken the
        /// name, and then the writer gets the same loop name.
        /// </summary>
        public override void SetLoopFromString(string name) {
            base.SetLoopFromString(name);
            this.writer.Encoding(base.GetPosition());
            this.writer.SetLoopFromString(name);
        }
        public override void SetSchemaCollection(SchemaLoader loader) {
            base.SetSchemaCollection(loader);
            this.writer.SetSchemaCollection(loader);
        }
        /// <summary>
        /// Same order as SetLoopFromString, but the writer receives the base class's schema
        /// collection instead of the stream itself.
        /// </summary>
        public override void SetLoopFromStream(DataStream stream) {
            base.SetLoopFromStream(stream);
            this.writer.Encoding(base.GetPosition());
            this.writer.SetSchemaCollection(this.GetSchemaCollection());
        }
        /// <summary>
        /// Dispatches a named option. In most branches a true request.S() returns the current value
        /// as a string; otherwise the value in the request is stored and the method returns an
        /// empty string. Names not matched here go to the base class. Some names are shared with
        /// the writer, and a few can only be read.
        /// </summary>
        protected internal override string ReadOrWriteOption(SettingRequest request) {
            if (request.a("Encoding")) {
                if (request.S()) {
                    return this.IsCheckIsaQualifiers();
                }
                SetEncoding(request.T());
            }
            if (request.a("OutputEncoding")) {
                if (request.S()) {
                    return this.GetOutputEncoding();
                }
                SetOutputEncoding(request.T());
            }
            else if (request.a("CrossFieldValidationEnabled")) {
                if (request.S()) {
                    return this.crossFieldValidation.ToString();
                }
                crossFieldValidation = request.b();
            }
            else if (request.a("FieldDatatypeValidationEnabled")) {
                if (request.S()) {
                    return this.fieldDatatypeValidation.ToString();
                }
                fieldDatatypeValidation = request.b();
            }
            else if (request.a("RenamingRulesData")) {
                if (request.S()) {
                    return this.renamingRulesData;
                }
                renamingRulesData = request.T();
            }
            else if (request.a("CloseStreamAfterTranslate")) {
                if (request.S()) {
                    return this.closeStreamAfterTranslate.ToString();
                }
                closeStreamAfterTranslate = request.b();
            }
            else if (request.a("ComponentType")) {
                if (request.S()) {
                    return this.GetComponentType().ToString();
                }
                SetComponentType(request.J());
            }
            else if (request.a("IXMetaXML")) {
                if (request.S()) {
                    return this.ixMetaXml;
                }
                this.ixMetaXml = request.T();
            }
            else if (request.a("GSMetaXML")) {
                if (request.S()) {
                    return this.gsMetaXml;
                }
                this.gsMetaXml = request.T();
            }
            else if (request.a("TXMetaXML")) {
                if (request.S()) {
                    return this.txMetaXml;
                }
                txMetaXml = request.T();
            }
            else if (request.a("XsdLoopIdentifier") || request.a("XsdRootElement") || request.a("SchemaDictionaryFile") || request.a("UseXMLComments")) {
                this.writer.ReadOrWriteOption(request);
                return base.ReadOrWriteOption(request);
            }
            else if (request.a("IncludeFooters")) {
                if (request.S()) {
                    return this.includeFooters.ToString();
                }
                includeFooters = request.b();
            }
            else if (request.a("AllowShortISA")) {
                if (request.S()) {
                    return this.allowShortIsa.ToString();
                }
                allowShortIsa = request.b();
            }
            else if (request.a("ISADelimiter")) {
                if (request.S()) {
                    return this.isaDelimiter ?? "";
                }
                isaDelimiter = request.T();
            }
            else if (request.a("AllowTrailingSeparator")) {
                if (request.S()) {
                    return this.parser.C().ToString();
                }
                this.parser.D(request.b());
            }
            else if (request.S() && request.a("EDIStandardVersion")) {
                return base.GetVersionName();
            }
            else if (request.a("ElementDelimiter")) {
                if (request.S()) {
                    return GetDelimiters().GetElementSeparator().ToString();
                }
                this.delimiters = GetDelimiters();
                this.delimiters.SetElementSeparator(this.ReadChar(request));
                customDelimiters = true;
            }
            else if (request.a("SegmentDelimiter")) {
                if (request.S()) {
                    return GetDelimiters().GetSegmentTerminator().ToString();
                }
                this.delimiters = GetDelimiters();
                this.delimiters.SetSegmentTerminator(this.ReadCharOrEmpty(request, true));
                customDelimiters = true;
            }
            else if (request.a("ComponentDelimiter")) {
                if (request.S()) {
                    return GetDelimiters().GetComponentSeparator().ToString();
                }
                this.delimiters = GetDelimiters();
                this.delimiters.SetComponentSeparator(this.ReadChar(request));
                customDelimiters = true;
            }
            else if (request.a("ReleaseChar")) {
                if (request.S()) {
                    return GetDelimiters().GetReleaseCharacter().ToString();
                }
                this.delimiters = GetDelimiters();
                this.delimiters.SetReleaseCharacter(this.ReadChar(request));
                customDelimiters = true;
            }
            else if (request.a("RepetitionChar")) {
                if (request.S()) {
                    return GetDelimiters().GetRepetitionSeparator().ToString();
                }
                this.delimiters = GetDelimiters();
                this.delimiters.SetRepetitionSeparator(this.ReadCharOrEmpty(request, true));
                customDelimiters = true;
            }
            else if (request.a("ExpandQualifierValues")) {
                if (request.S()) {
                    return this.GetAllowGs6DigitsDate().ToString();
                }
                SetExpandQualifierValues(request.b());
                this.writer.ExpandQualifierValues(this.GetAllowGs6DigitsDate());
            }
            else if (request.a("IncludeUNA") || request.a("IncludeEmptyElements")) {
                return this.writer.ReadOrWriteOption(request);
            }
            else if (request.a("Namespace")) {
                if (request.S()) {
                    return this.xmlNamespace;
                }
                xmlNamespace = request.T();
            }
            else if (request.a("UseSchemaId")) {
                if (request.S()) {
                    return this.useSchemaId.ToString();
                }
                useSchemaId = request.b();
            }
            else if (request.a("PreserveWhitespace")) {
                if (request.S()) {
                    return this.preserveWhitespace.ToString();
                }
                preserveWhitespace = request.b();
            }
            else if (request.a("GenerateXMLEDI") && request.S()) {
                return this.GenerateXmlEdi();
            }
            else if (request.a("GenerateXMLEDIIncludeMeta")) {
                if (request.S()) {
                    return this.includeMeta.ToString();
                }
                includeMeta = request.b();
            }
            else if (request.a("GenerateXMLEDIIncludeNullAttr")) {
                if (request.S()) {
                    return this.includeNullAttr.ToString();
                }
                includeNullAttr = request.b();
            }
            else if (request.a("GetFieldValue") && request.S()) {
                return this.GetFieldValue(request.Y());
            }
            else if (request.a("AlwaysOutputFunctionalGroup")) {
                if (request.S()) {
                    return this.alwaysOutputFunctionalGroup.ToString();
                }
                alwaysOutputFunctionalGroup = request.b();
            }
            else if (request.a("OutputDelimitersAttrInXML")) {
                if (request.S()) {
                    return this.outputDelimitersAttr.ToString();
                }
                this.outputDelimitersAttr = request.b();
            }
            else if (request.a("LastIXControlNumber")) {
                if (request.S()) {
                    return this.parser.x() ?? "";
                }
            }
            else if (request.a("LastTransactionControlNumber")) {
                if (request.S()) {
                    return this.parser.T() ?? "";
                }
            }
            else {
                return base.ReadOrWriteOption(request);
            }
            return "";
        }
        /// <summary>
        /// Drops custom delimiters, so GetDelimiters falls back to the defaults for the current
        /// componentType.
        /// </summary>
        private void ClearDelimiters() {
            this.customDelimiters = false;
            this.delimiters = null;
        }
        /// <summary>
        /// With nothing stored, a fresh default set for componentType is built and returned without
        /// being kept, so changes to it are lost unless the caller stores it, as the option
        /// branches do. Types 0 to 4 each have their own source of defaults; any other type gets an
        /// unconfigured Delimiters.
        /// </summary>
        private Delimiters GetDelimiters() {
            if (delimiters == null) {
                Delimiters defaults = new Delimiters();
                if (componentType == 0) {
                    new EdifactStandard().ConfigureDelimiters(defaults);
                }
                else if (componentType == 1) {
                    new InterchangeHandler().jA(defaults);
                }
                else if (componentType == 2) {
                    new LoopHandler().jA(defaults);
                }
                else if (componentType == 3) {
                    new ElementGroupHandler().jA(defaults);
                }
                else if (componentType == 4) {
                    new FhsSyntaxWriter().jA(defaults);
                }
                return defaults;
            }
            return delimiters;
        }
        /// <summary>
        /// Returns 0 for a segment with no fields, otherwise the first field's text as converted by
        /// EdiHelper.U; the result goes to the group-end and transaction-end events.
        /// </summary>
        private int GetItemCount(EdiSegment segment) {
            if (segment.i() <= 0) {
                return 0;
            }
            return EdiHelper.U(segment.J(0).GetCurrentText());
        }
        /// <summary>
        /// Guards Translate against re-entry with error 1100.
        /// </summary>
        private void CheckNotBusy() {
            if (this.busy) {
                throw new EdiException(1100, "Component is busy.");
            }
        }
        /// <summary>
        /// The parser is started with E(), given each character of the string in order and finished
        /// with xG(); ParseStream and ParseFile follow the same sequence.
        /// </summary>
        private void ParseText(string text) {
            this.parser.E();
            for (int index = 0; index < text.Length; index++) {
                this.parser.h(text[index]);
            }
            this.parser.xG();
        }
        /// <summary>
        /// Reads in blocks of 10,000 characters, decoded with the encoding named by the encoding
        /// field, so an unknown name fails in Encoding.GetEncoding. I/O errors become EdiException
        /// 303. After each block, rj(0) is called.
        /// </summary>
        private void ParseStream(DataStream stream) {
            StreamReader reader = null;
            try {
                reader = new StreamReader(stream, Encoding.GetEncoding(encoding));
                char[] buffer = new char[10000];
                int count = 0;
                this.parser.E();
                while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
                    for (int index = 0; index < count; index++) {
                        this.parser.h(buffer[index]);
                    }
                    rj(0);
                }
                this.parser.xG();
            }
            catch (IOException ex) {
                throw new EdiException(ex, 303, EdiException.J(ex));
            }
        }
        /// <summary>
        /// Same block loop as ParseStream, but the file is opened here through DictionaryUtil.i
        /// with the input encoding. It is closed in finally, where a close failure is ignored, so
        /// it cannot replace an earlier parsing error.
        /// </summary>
        private void ParseFile(string fileName) {
            TextReader reader = null;
            try {
                reader = DictionaryUtil.i(new FileReadStream2(fileName), encoding);
                char[] buffer = new char[10000];
                int count = 0;
                this.parser.E();
                while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
                    for (int index = 0; index < count; index++) {
                        this.parser.h(buffer[index]);
                    }
                }
                this.parser.xG();
            }
            catch (IOException ex) {
                throw new EdiException(ex, 303, "Could not parse EDI file: " + EdiException.J(ex));
            }
            finally {
                if (reader != null) {
                    try {
                        reader.Close();
                        reader = null;
                    }
                    catch (IOException) {
                    }
                }
            }
        }
        /// <summary>
        /// Runs after parsing. Non-blank text left in parser.a() is reported as incomplete segments
        /// (1014). Open envelopes are then checked from the innermost outward, so input that leaves
        /// openState at 7 reports the open transaction set, not the interchange.
        /// </summary>
        private void ValidateEndOfInput() {
            if (this.parser.a().Trim().Length > 0) {
                throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
            }
            if ((openState & 4) != 0) {
                throw new EdiException(1015, "Invalid input: Document contains an open transaction set.");
            }
            if ((openState & 2) != 0) {
                throw new EdiException(1015, "Invalid input: Document contains an open functional group.");
            }
            if ((openState & 1) != 0) {
                throw new EdiException(1015, "Invalid input: Document contains an open interchange.");
            }
        }
        /// <summary>
        /// For each componentType, chooses the reader standard for this object and the standard the
        /// writer produces. With EDI input (inputFormat 0), this object reads the EDI standard and
        /// the writer gets standard 6 or 2 for outputFormat 2 or 1. With inputFormat 1 this object
        /// reads standard 2, with inputFormat 2 it reads standard 6, and in both cases the writer
        /// produces the EDI standard. The final block copies delimiters and parser flags, so this
        /// must run after all options are set.
        /// </summary>
        private void ConfigureFormats() {
            // Output uses outputEncoding when one is set, otherwise the input encoding.
            this.writer.Encoding(this.outputEncoding.Length > 0 ? this.GetOutputEncoding() : this.IsCheckIsaQualifiers());
            this.writer.SetCheckIsaQualifiers(base.IsCheckIsaQualifiers());
            this.writer.SetAllowGs6DigitsDate(base.GetAllowGs6DigitsDate());
            // componentType 0 pairs with standard and syntax 1, matching the case 1 mapping in
            // SetEdiStandard.
            if (componentType == 0) {
                if (this.inputFormat == 0) {
                    SetEdiStandard(1);
                    if (this.outputFormat == 2) {
                        this.writer.SetEdiStandard(6);
                        ((X12Reader)this.writer.GetWriter()).CreateHandler(1);
                    }
                    else if (outputFormat == 1) {
                        this.writer.SetEdiStandard(2);
                        EdiXmlWriter xmlWriter = (EdiXmlWriter)this.writer.GetWriter();
                        xmlWriter.SelectSyntax(1);
                        xmlWriter.o(xmlNamespace);
                        xmlWriter.SetWriteDelimiterAttribute(outputDelimitersAttr);
                    }
                }
                else if (this.inputFormat == 1) {
                    SetEdiStandard(2);
                    this.writer.SetEdiStandard(1);
                }
                else if (inputFormat == 2) {
                    SetEdiStandard(6);
                    ((X12Reader)this.GetWriter()).CreateHandler(1);
                    this.writer.SetEdiStandard(1);
                }
            }
            else if (componentType == 1) {
                if (this.inputFormat == 0) {
                    SetEdiStandard(0);
                    if (this.outputFormat == 2) {
                        this.writer.SetEdiStandard(6);
                        ((X12Reader)this.writer.GetWriter()).CreateHandler(0);
                    }
                    else if (outputFormat == 1) {
                        this.writer.SetEdiStandard(2);
                        EdiXmlWriter xmlWriter = (EdiXmlWriter)this.writer.GetWriter();
                        xmlWriter.SelectSyntax(0);
                        xmlWriter.o(xmlNamespace);
                        xmlWriter.SetWriteDelimiterAttribute(outputDelimitersAttr);
                    }
                }
                else if (this.inputFormat == 1) {
                    SetEdiStandard(2);
                    this.writer.SetEdiStandard(0);
                }
                else if (inputFormat == 2) {
                    SetEdiStandard(6);
                    ((X12Reader)this.GetWriter()).CreateHandler(0);
                    this.writer.SetEdiStandard(0);
                }
            }
            else if (componentType == 5) {
                if (this.inputFormat == 0) {
                    SetEdiStandard(7);
                    if (this.outputFormat == 2) {
                        this.writer.SetEdiStandard(6);
                        ((X12Reader)this.writer.GetWriter()).CreateHandler(7);
                    }
                    else if (outputFormat == 1) {
                        this.writer.SetEdiStandard(2);
                        EdiXmlWriter xmlWriter = (EdiXmlWriter)this.writer.GetWriter();
                        xmlWriter.SelectSyntax(7);
                        xmlWriter.o(xmlNamespace);
                        xmlWriter.SetWriteDelimiterAttribute(outputDelimitersAttr);
                    }
                }
                else if (this.inputFormat == 1) {
                    SetEdiStandard(2);
                    this.writer.SetEdiStandard(7);
                }
                else if (inputFormat == 2) {
                    SetEdiStandard(6);
                    ((X12Reader)this.GetWriter()).CreateHandler(7);
                    writer.SetEdiStandard(7);
                }
            }
            else if (componentType == 2) {
                if (this.inputFormat == 0) {
                    SetEdiStandard(3);
                    if (this.outputFormat == 2) {
                        this.writer.SetEdiStandard(6);
                        ((X12Reader)this.writer.GetWriter()).CreateHandler(3);
                    }
                    else if (outputFormat == 1) {
                        this.writer.SetEdiStandard(2);
                        EdiXmlWriter xmlWriter = (EdiXmlWriter)this.writer.GetWriter();
                        xmlWriter.SelectSyntax(3);
                        xmlWriter.o(xmlNamespace);
                        xmlWriter.SetWriteDelimiterAttribute(outputDelimitersAttr);
                    }
                }
                else if (this.inputFormat == 1) {
                    SetEdiStandard(2);
                    this.writer.SetEdiStandard(3);
                }
                else if (inputFormat == 2) {
                    SetEdiStandard(6);
                    ((X12Reader)this.GetWriter()).CreateHandler(3);
                    writer.SetEdiStandard(3);
                }
            }
            else if (componentType == 3) {
                if (this.inputFormat == 0) {
                    SetEdiStandard(4);
                    if (this.outputFormat == 2) {
                        this.writer.SetEdiStandard(6);
                        ((X12Reader)this.writer.GetWriter()).CreateHandler(4);
                    }
                    else if (outputFormat == 1) {
                        this.writer.SetEdiStandard(2);
                        EdiXmlWriter xmlWriter = (EdiXmlWriter)this.writer.GetWriter();
                        xmlWriter.SelectSyntax(4);
                        xmlWriter.o(xmlNamespace);
                        xmlWriter.SetWriteDelimiterAttribute(outputDelimitersAttr);
                    }
                }
                else if (this.inputFormat == 1) {
                    SetEdiStandard(2);
                    this.writer.SetEdiStandard(4);
                    ((EdiXmlWriter)this.GetWriter()).SelectSyntax(4);
                }
                else if (inputFormat == 2) {
                    SetEdiStandard(6);
                    ((X12Reader)this.GetWriter()).CreateHandler(4);
                    this.writer.SetEdiStandard(4);
                }
            }
            else if (componentType == 4) {
                if (this.inputFormat == 0) {
                    SetEdiStandard(5);
                    if (this.outputFormat == 2) {
                        this.writer.SetEdiStandard(6);
                        ((X12Reader)this.writer.GetWriter()).CreateHandler(5);
                    }
                    else if (outputFormat == 1) {
                        this.writer.SetEdiStandard(2);
                        EdiXmlWriter xmlWriter = (EdiXmlWriter)this.writer.GetWriter();
                        xmlWriter.SelectSyntax(5);
                        xmlWriter.o(xmlNamespace);
                        xmlWriter.SetWriteDelimiterAttribute(outputDelimitersAttr);
                    }
                }
                else if (inputFormat == 1) {
                    SetEdiStandard(2);
                    writer.SetEdiStandard(5);
                    ((EdiXmlWriter)GetWriter()).SelectSyntax(5);
                }
                else if (inputFormat == 2) {
                    SetEdiStandard(6);
                    ((X12Reader)GetWriter()).CreateHandler(5);
                    writer.SetEdiStandard(5);
                }
            }
            // Only delimiters set explicitly through options override the writer's own defaults.
            if (this.customDelimiters) {
                this.writer.SetDelimiters(this.delimiters);
            }
            this.writer.SegmentSuffix(this.segmentSuffix);
            this.writer.PropagateOption(useSchemaId);
            this.writer.UseNullStream(true);
            this.writer.SetStrictness(0);
            // The parser's validation settings are copied last, so they reflect the options as
            // they stand when Translate runs.
            this.parser.C(base.GetStrictness());
            this.parser.g(this.allowShortIsa);
            this.parser.l(this.isaDelimiter);
            this.parser.n(this.crossFieldValidation);
            this.parser.x(this.fieldDatatypeValidation);
        }
        /// <summary>
        /// Clears parser and writer state from any earlier run and copies the JSON element prefix
        /// and the comment option to the writer, reached through its ConversionOptions side. Open
        /// envelope bits and the loop path restart empty.
        /// </summary>
        private void PrepareTranslation() {
            this.parser.R();
            this.writer.ResetState();
            ((ConversionOptions)this.writer).SetJsonElementPrefix(GetJsonElementPrefix());
            this.writer.SetOutputCommentsToJson(IsOutputCommentsToJson());
            busy = false;
            openState = 0;
            loopPath.Clear();
        }
        // Converts original name to renamed name
        // Returns original name if no match
        private string RenameElement(string name) {
            // Only EDI input is renamed; for other forms the name passes through unchanged. The
            // first match wins, and the replacement may be null.
            if (0 == inputFormat) {
                for (int count = renameFrom.Count, index = 0; index < count; index++) {
                    if (name.Equals(renameFrom[index])) {
                        return (string)renameTo[index];
                    }
                }
            }
            return name;
        }
        // Prefixes the name with the current loop path
        private string BuildPath(string name) {
            // Example: with loopPath holding A then B and the name N1, the result is A/B/N1; with
            // no open loop, the name is returned alone.
            int count = loopPath.Count;
            if (count == 0) {
                return name;
            }
            string path = "";
            for (int index = 0; index < count; index++) {
                path = path + ((string)loopPath[index] + "/");
            }
            path += name;
            return path;
        }
        /// <summary>
        /// Refuses an empty name (1000) and, unless overwrite is on, an existing file (304); any
        /// exception from opening the file becomes 304 with the file name in the message.
        /// </summary>
        private DataStream CreateOutputStream(string fileName) {
            if (EdiHelper.Y(fileName)) {
                throw new EdiException(1000, "The file name cannot be empty.");
            }
            if (!overwrite && EdiHelper.ii(fileName)) {
                throw new EdiException(304, "File exists and overwrite is set to false.");
            }
            DataStream stream = null;
            try {
                stream = new FileByteStream(fileName);
            }
            catch (Exception) {
                throw new EdiException(304, "Failed to create output stream for the file '" + fileName + "'.");
            }
            return stream;
        }
        /// <summary>
        /// Opens the interchange on the writer. When parser.M() and writer.IncludeUNA() both hold,
        /// IncludeUNA(true) is set, and without custom delimiters the input reader's h() value goes
        /// to the output writer's GK, the same call that receives custom delimiters in
        /// SetEdiStandard. The header's fields are written only when the output writer's IL() is
        /// true.
        /// </summary>
        private void BeginInterchange(EdiSegment segment) {
            EdiWriterBase outputWriter = this.writer.GetWriter();
            if (this.parser.M() && this.writer.IncludeUNA()) {
                this.writer.IncludeUNA(true);
                if (!this.customDelimiters) {
                    EdiWriterBase inputWriter = this.GetWriter();
                    outputWriter.GK(inputWriter.h());
                }
            }
            this.writer.StartInterchange("");
            if (outputWriter.IL()) {
                this.WriteFields(segment);
            }
        }
        /// <summary>
        /// The trailer is written when the reader's Is() is true with footers on and EDI input, or
        /// when the inner reader accepts it through Gv; the inner reader is Ic() when present, else
        /// the reader itself. The interchange is then closed and the writer's header flag is reset.
        /// </summary>
        private void EndInterchangeOutput(EdiSegment segment) {
            if (this.parser.M()) {
                this.parser.Y(false);
            }
            EdiWriterBase inputWriter = this.GetWriter();
            EdiWriterBase innerWriter = inputWriter.Ic() != null ? inputWriter.Ic() : inputWriter;
            if ((inputWriter.Is() && includeFooters && inputFormat == 0) || innerWriter.Gv(segment)) {
                this.EmitSegment(segment, true);
            }
            this.writer.EndInterchange();
            this.writer.SetHeaderWritten(false);
        }
        /// <summary>
        /// Unlike interchange and transaction headers, the group header's fields are always
        /// written.
        /// </summary>
        private void BeginGroup(EdiSegment segment) {
            this.writer.StartFunctionalGroup();
            WriteFields(segment);
        }
        /// <summary>
        /// Same trailer rule as EndInterchangeOutput, but without the Is() check.
        /// </summary>
        private void EndGroupOutput(EdiSegment segment) {
            EdiWriterBase inputWriter = this.GetWriter();
            EdiWriterBase innerWriter = inputWriter.Ic() != null ? inputWriter.Ic() : inputWriter;
            if ((includeFooters && inputFormat == 0) || innerWriter.Gv(segment)) {
                this.EmitSegment(segment, true);
            }
            this.writer.EndFunctionalGroup();
        }
        /// <summary>
        /// The transaction name comes from the input reader's GO. The output writer receives the
        /// reader's Iu() value before the transaction starts, and header fields are written only
        /// when the output writer's Ij() is true.
        /// </summary>
        private void BeginTransaction(EdiSegment segment) {
            EdiWriterBase inputWriter = this.GetWriter();
            EdiWriterBase outputWriter = this.writer.GetWriter();
            string transactionName = inputWriter.GO(segment);
            outputWriter.GH(inputWriter.Iu());
            this.writer.StartTransaction(transactionName);
            if (outputWriter.Ij()) {
                this.WriteFields(segment);
            }
        }
        /// <summary>
        /// Unlike the group and interchange trailers, there is no Gv fallback: the trailer is
        /// written only for EDI input with footers on and the reader's IG() true.
        /// </summary>
        private void EndTransactionOutput(EdiSegment segment) {
            if (this.GetWriter().IG() && includeFooters && inputFormat == 0) {
                this.EmitSegment(segment, true);
            }
            this.writer.EndTransaction();
        }
        private void BeginLoop(string name) {
            this.writer.StartLoop(name);
        }
        private void EndLoopOutput() {
            this.writer.EndLoop();
        }
        /// <summary>
        /// Data segments take the same path as trailers, with isTrailer false.
        /// </summary>
        private void WriteDataSegment(EdiSegment segment) {
            this.EmitSegment(segment, false);
        }
        /// <summary>
        /// Writes one segment. If f() is null and R() holds an exception, that exception is thrown,
        /// and a renamed name for which k returns 0 drops the segment. The path is built from the
        /// loop stack, then the fields are written and the segment flushed. For EDI input the
        /// original name forms the path, and the rename is passed along only when Y(renamed, name)
        /// is not 0. For other input RenameElement never renames, so both names agree.
        /// </summary>
        private void EmitSegment(EdiSegment segment, bool isTrailer) {
            if (segment.f() == null && segment.R() != null) {
                throw segment.R();
            }
            string renamed = this.RenameElement(segment.w());
            if (renamed != null && this.k(renamed) == 0) {
                return;
            }
            if (this.inputFormat == 0) {
                string path = this.BuildPath(segment.w());
                if (this.Y(renamed, segment.w()) == 0) {
                    this.writer.WriteSegment(path, null, null, isTrailer);
                }
                else {
                    this.writer.WriteSegment(path, renamed, segment.w(), isTrailer);
                }
            }
            else {
                string path = this.BuildPath(renamed);
                this.writer.WriteSegment(path, null, null, isTrailer);
            }
            WriteFields(segment);
            this.writer.FlushSegment();
        }
        /// <summary>
        /// Each field's GetValue is looked up in the rename list; a null result or a nonzero k
        /// keeps the field. An exception from any field ends the loop and is discarded, so the
        /// later fields of that segment are not written.
        /// </summary>
        private void WriteFields(EdiSegment segment) {
            try {
                for (int count = segment.i(), index = 0; index < count; index++) {
                    EdiField field = segment.J(index);
                    string renamed = this.RenameElement(field.GetValue());
                    if (renamed == null || this.k(renamed) != 0) {
                        this.writer.WriteField(field, renamed);
                    }
                }
            }
            catch (Exception) {
            }
        }
        /// <summary>
        /// Only an optional element that still has a positive minimum length is marked; callers
        /// test the returned text only for emptiness.
        /// </summary>
        private string GetNillableAttribute(SimpleDataElement element) {
            if (element.IsOptional() && element.GetMinLength2() > 0) {
                return "nillable=\"true\"";
            }
            return "";
        }
        /// <summary>
        /// Builds a sample XML document for the last schema in the collection, throwing 1005 when
        /// none is loaded. It uses CRLF line ends and two-space indentation. The interchange and
        /// group headers become Meta blocks only when includeMeta allows, and a FunctionalGroup
        /// wrapper appears only when alwaysOutputFunctionalGroup is set.
        /// </summary>
        private string GenerateXmlEdi() {
            ObjectList3 schemas = GetSchemaCollection().GetSchemas();
            if (schemas.Count == 0) {
                throw new EdiException(1005, "No schema.");
            }
            EdiSourceSegment transaction = (EdiSourceSegment)schemas[schemas.Count - 1];
            EdiWriterBase standardWriter = GetWriter();
            standardWriter.GQ(GetAllowGs6DigitsDate());
            EdiSegmentDefinition interchangeHeader = standardWriter.GN(standardWriter.S());
            EdiSegmentDefinition groupHeader = standardWriter.GN(standardWriter.V());
            StringBuilder builder = new StringBuilder();
            string indent = "  ";
            string newline = "\r\n";
            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            builder.Append(newline);
            builder.Append("<Interchange Delimiters=\"Delimiters1\" xmlns=\"" + xmlNamespace + "\"" + " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" + ">");
            builder.Append(newline);
            if (includeMeta && standardWriter.IL()) {
                builder.Append(indent);
                builder.Append("<Meta>");
                builder.Append(newline);
                this.AppendSegment(builder, indent + indent, indent, newline, interchangeHeader, true);
                builder.Append(indent);
                builder.Append("</Meta>");
                builder.Append(newline);
            }
            if (alwaysOutputFunctionalGroup) {
                builder.Append(indent);
                builder.Append("<FunctionalGroup>");
                builder.Append(newline);
                if (includeMeta) {
                    builder.Append(indent + indent);
                    builder.Append("<Meta>");
                    builder.Append(newline);
                    this.AppendSegment(builder, indent + indent + indent, indent, newline, groupHeader, true);
                    builder.Append(indent + indent);
                    builder.Append("</Meta>");
                    builder.Append(newline);
                }
            }
            // The indent stays at two steps even without the group wrapper, so the transaction set
            // is always indented as if it sat inside a group.
            builder.Append(indent + indent);
            builder.Append("<TransactionSet>");
            builder.Append(newline);
            this.AppendTransactionSet(builder, indent + indent + indent, indent, newline, transaction);
            builder.Append(indent + indent);
            builder.Append("</TransactionSet>");
            builder.Append(newline);
            if (alwaysOutputFunctionalGroup) {
                builder.Append(indent);
                builder.Append("</FunctionalGroup>");
                builder.Append(newline);
            }
            builder.Append("</Interchange>");
            return builder.ToString();
        }
        /// <summary>
        /// Looks up a value in the most recent segment by a comma-separated path of up to four
        /// zero-based indexes: field, repeat, component node and child. For example, "2,0,1"
        /// selects field 2 and repeat 0 and returns node 1's value. A negative or out-of-range
        /// index, an empty path, more than four parts, or no current segment gives null.
        /// </summary>
        private string GetFieldValue(string path) {
            EdiSegment segment = currentSegment;
            if (segment == null || segment.i() <= 0) {
                return null;
            }
            string[] parts = StringUtil2.M(path, ",", true);
            if (0 == parts.Length || parts.Length > 4) {
                return null;
            }
            int index = StringUtil2.xQ(parts[0]);
            if (index < 0 || index >= segment.i()) {
                return null;
            }
            EdiField field = segment.J(index);
            if (1 == parts.Length) {
                return field.GetCurrentText();
            }
            index = StringUtil2.xQ(parts[1]);
            // Repeat 0 is accepted even when the field reports no repeats. Selecting a repeat
            // changes the field's current repeat, which stays selected for later GetCurrentText
            // calls.
            if (index < 0 || (index != 0 && index >= field.GetRepeatCount())) {
                return null;
            }
            field.SetCurrentRepeat(index);
            if (2 == parts.Length) {
                return field.GetCurrentText();
            }
            index = StringUtil2.xQ(parts[2]);
            if (index < 0 || index >= field.GetNodeCount()) {
                return null;
            }
            EdiElement element = field.GetNode(index);
            if (3 == parts.Length) {
                return element.GetValue();
            }
            index = StringUtil2.xQ(parts[3]);
            if (index < 0 || index >= element.GetChildCount()) {
                return null;
            }
            return element.GetChildValue(index);
        }
        /// <summary>
        /// Child 0 of the transaction is its header and is written as Meta. The remaining children
        /// are walked in order: a kind 3 node with children is replaced by its first child, kind 2
        /// is written as a loop, kind 1 as a segment, and any other kind is skipped.
        /// </summary>
        private void AppendTransactionSet(StringBuilder builder, string indent, string step, string newline, EdiSourceSegment transaction) {
            builder.Append(indent);
            builder.Append("<" + EdiXmlWriter.BuildTxName(transaction) + " " + TypeAttribute("TransactionSet") + ">");
            builder.Append(newline);
            EdiSegmentDefinition header = (EdiSegmentDefinition)transaction.GetChild(0);
            builder.Append(indent + step);
            builder.Append("<Meta>");
            builder.Append(newline);
            this.AppendSegment(builder, indent + step + step, step, newline, header, true);
            builder.Append(indent + step);
            builder.Append("</Meta>");
            builder.Append(newline);
            for (int index = 1; index < transaction.ChildCount(); index++) {
                SchemaNode node = transaction.GetChild(index);
                if (node.GetKind() == 3 && node.ChildCount() > 0) {
                    node = node.GetChild(0);
                }
                if (node.GetKind() == 2) {
                    this.AppendLoop(builder, indent + step, step, newline, (LoopNode)node);
                }
                else if (node.GetKind() == 1) {
                    this.AppendSegment(builder, indent + step, step, newline, (EdiSegmentDefinition)node, false);
                }
            }
            builder.Append(indent);
            builder.Append("</" + EdiXmlWriter.BuildTxName(transaction) + ">");
            builder.Append(newline);
        }
        /// <summary>
        /// An omitted loop is left out with all its contents. Unlike the transaction set, every
        /// child from index 0 is walked, with the same kind rules.
        /// </summary>
        private void AppendLoop(StringBuilder builder, string indent, string step, string newline, LoopNode loop) {
            if (loop.IsOmitted()) {
                return;
            }
            builder.Append(indent);
            builder.Append("<" + loop.GetName() + " " + TypeAttribute("Loop") + ">");
            builder.Append(newline);
            for (int index = 0; index < loop.ChildCount(); index++) {
                SchemaNode node = loop.GetChild(index);
                if (node.GetKind() == 3 && node.ChildCount() > 0) {
                    node = node.GetChild(0);
                }
                if (node.GetKind() == 2) {
                    this.AppendLoop(builder, indent + step, step, newline, (LoopNode)node);
                }
                else if (node.GetKind() == 1) {
                    this.AppendSegment(builder, indent + step, step, newline, (EdiSegmentDefinition)node, false);
                }
            }
            builder.Append(indent);
            builder.Append("</" + loop.GetName() + ">");
            builder.Append(newline);
        }
        /// <summary>
        /// With footers off, a segment whose name the reader's U accepts is skipped. Meta segments
        /// write their elements directly at the given indent with no wrapper; other segments get a
        /// tag with type Segment and their elements one step deeper. Rules with GetMinLength() 1
        /// are written as simple elements and 2 as composites; other values are skipped.
        /// </summary>
        private void AppendSegment(StringBuilder builder, string indent, string step, string newline, EdiSegmentDefinition segment, bool isMeta) {
            if (!includeFooters && this.GetWriter().U(segment.GetName())) {
                return;
            }
            string elementIndent = isMeta ? indent : (indent + step);
            if (isMeta == false) {
                builder.Append(indent);
                builder.Append("<" + segment.GetTag() + " " + TypeAttribute("Segment") + ">");
                builder.Append(newline);
            }
            for (int index = 0; index < segment.E(); index++) {
                ElementRuleBase rule = segment.f(index);
                if (rule.GetMinLength() == 1) {
                    this.AppendSimpleElement(builder, elementIndent, step, newline, (SimpleDataElement)rule);
                }
                else if (rule.GetMinLength() == 2) {
                    this.AppendComposite(builder, elementIndent, step, newline, (ComplexElementGroup)rule);
                }
            }
            if (isMeta == false) {
                builder.Append(indent);
                builder.Append("</" + segment.GetTag() + ">");
                builder.Append(newline);
            }
        }
        /// <summary>
        /// The element name is the label when useSchemaId is on and k gives a positive result for
        /// that label, otherwise GetValue; it is then renamed and passed through EdiHelper.o, and
        /// an empty result drops the element. A non-empty sample yields an element with content,
        /// plus xsi:nil="false" when the element is nillable and null attributes are enabled. An
        /// empty sample yields a self-closing tag without that attribute.
        /// </summary>
        private void AppendSimpleElement(StringBuilder builder, string indent, string step, string newline, SimpleDataElement element) {
            string name = EdiHelper.o(RenameElement((useSchemaId && k(element.GetLabel()) > 0) ? element.GetLabel() : element.GetValue()));
            if (name.Length <= 0) {
                return;
            }
            string sample = this.BuildSampleValue(element);
            bool nillable = includeNullAttr && GetNillableAttribute(element).Length > 0;
            if (sample.Length > 0) {
                builder.Append(indent);
                builder.Append("<" + name + (GetXmlCommentMode() == 0 ? " desc=\"\"" : "") + (nillable ? " xsi:nil=\"false\"" : "") + ">");
                builder.Append(sample);
                builder.Append("</" + name + ">");
            }
            else {
                builder.Append(indent);
                builder.Append("<" + name + (GetXmlCommentMode() == 0 ? " desc=\"\"" : "") + "/>");
            }
            builder.Append(newline);
        }
        /// <summary>
        /// Named the same way as simple elements; here GetValue serves as the child count for the
        /// loop. Children whose IsLengthTwo() is true recurse as composites, and the rest are
        /// written as simple elements one step deeper.
        /// </summary>
        private void AppendComposite(StringBuilder builder, string indent, string step, string newline, ComplexElementGroup composite) {
            string name = EdiHelper.o(RenameElement((useSchemaId && k(composite.GetLabel()) > 0) ? composite.GetLabel() : ((ElementRuleBase)composite).GetValue()));
            if (name.Length <= 0) {
                return;
            }
            builder.Append(indent);
            builder.Append("<" + name + " " + TypeAttribute("Composite") + (GetXmlCommentMode() == 0 ? " desc=\"\"" : "") + ">");
            builder.Append(newline);
            for (int index = 0; index < composite.GetValue(); index++) {
                ElementRuleBase child = composite.GetChildAt(index);
                if (child.IsLengthTwo()) {
                    this.AppendComposite(builder, indent + step, step, newline, (ComplexElementGroup)child);
                }
                else {
                    this.AppendSimpleElement(builder, indent + step, step, newline, (SimpleDataElement)child);
                }
            }
            builder.Append(indent);
            builder.Append("</" + name + ">");
            builder.Append(newline);
        }
        private string TypeAttribute(string type) {
            return "type=\"" + type + "\"";
        }
        /// <summary>
        /// Builds a placeholder of the element's length: one lowercase x per required character,
        /// then one uppercase X per optional character, so min 2 and max 5 gives xxXXX. When the
        /// optional span is 128 or more, a fixed run of X characters, "....(" and the span replace
        /// the full run, so min 0 and max 200 ends in "....(200)". With expandQualifierValues on,
        /// an element whose HasEnumValues() is true gets its sample wrapped in a Code element
        /// followed by an empty Value.
        /// </summary>
        private string BuildSampleValue(SimpleDataElement element) {
            StringBuilder sample = new StringBuilder();
            for (int index = 0; index < element.GetMinLength2(); index++) {
                sample.Append('x');
            }
            if ((element.GetMaxLength() - element.GetMinLength2()) < 128) {
                for (int index = element.GetMinLength2(); index < element.GetMaxLength(); index++) {
                    sample.Append('X');
                }
            }
            else {
                sample.Append("XXXXXXXXXXXXXXXX....(").Append(element.GetMaxLength() - element.GetMinLength2()).Append(')');
            }
            if (expandQualifierValues && element.HasEnumValues()) {
                return "<Code>" + sample.ToString() + "</Code>" + "<Value/>";
            }
            return sample.ToString();
        }
        /// <summary>
        /// Marks the interchange open and copies the syntax version across. An EdifactStandard
        /// reader (IQ() 1) passes its version to an XML (2) or X12Reader (6) writer; an
        /// EdifactStandard writer takes the version from an XML or X12Reader reader. The control
        /// number from jP, the tag and parser.a() then go to the listener before the writer opens
        /// the interchange.
        /// </summary>
        public void OnInterchangeStart(EdiSegment segment) {
            currentSegment = segment;
            openState |= 1;
            EdiWriterBase outputWriter = this.writer.GetWriter();
            EdiWriterBase inputWriter = this.GetWriter();
            string controlNumber;
            if (inputWriter.IQ() == 1) {
                EdifactStandard edifact = (EdifactStandard)inputWriter;
                if (outputWriter.IQ() == 2) {
                    ((EdiXmlWriter)outputWriter).SetSyntaxValue(edifact.GetVersionText());
                }
                else if (outputWriter.IQ() == 6) {
                    ((X12Reader)outputWriter).SetSegmentValue(edifact.GetVersionText());
                }
            }
            else if (outputWriter.IQ() == 1) {
                EdifactStandard edifact = (EdifactStandard)outputWriter;
                if (inputWriter.IQ() == 2) {
                    EdiXmlWriter xmlReader = (EdiXmlWriter)inputWriter;
                    edifact.SetVersion(xmlReader.GetSyntaxValue());
                }
                else if (inputWriter.IQ() == 6) {
                    X12Reader jsonReader = (X12Reader)inputWriter;
                    edifact.SetVersion(jsonReader.GetSegmentValue());
                }
            }
            controlNumber = inputWriter.jP(segment);
            this.RaiseStartInterchange(segment.C(), controlNumber, this.parser.a());
            this.BeginInterchange(segment);
        }
        /// <summary>
        /// When alwaysOutputFunctionalGroup is on and the group bit is still set, as
        /// OnTransactionStart leaves it, the group is closed first with a group-end event using the
        /// reader's J() as the tag and a closing marker. A missing control number is reported with
        /// code 10 and an index one past the last field, and processing continues with an empty
        /// number.
        /// </summary>
        public void OnInterchangeEnd(EdiSegment segment) {
            EdiWriterBase inputWriter = GetWriter();
            if (alwaysOutputFunctionalGroup && (openState & 2) != 0) {
                openState &= (~2);
                RaiseSegmentEnd(inputWriter.J(), "", 0, "");
                writer.WriteFunctionalGroupMarker(false);
            }
            this.currentSegment = segment;
            this.openState &= (~1);
            string controlNumber = "";
            try {
                controlNumber = inputWriter.Gr(segment);
            }
            catch (EdiException) {
                this.WriteSegmentChecked(10, "IX End Control Number is missing.", segment.S(), segment.C(), "000", "8", "1", segment.i() + 1, segment.R(segment.i() + 1), segment.E(segment.i() + 1));
            }
            this.RaiseElementStart(segment.C(), controlNumber, this.parser.a());
            this.EndInterchangeOutput(segment);
        }
        /// <summary>
        /// Marks the group open; the group start reaches the listener through RaiseEndInterchange,
        /// with the control number from jd.
        /// </summary>
        public void OnGroupStart(EdiSegment segment) {
            currentSegment = segment;
            openState |= 2;
            string controlNumber = this.GetWriter().jd(segment);
            this.RaiseEndInterchange(segment.C(), controlNumber, this.parser.a());
            this.BeginGroup(segment);
        }
        /// <summary>
        /// Clears the group bit before the control number is read, so a missing number is reported
        /// but does not leave the group counted as open. The listener receives the item count from
        /// GetItemCount.
        /// </summary>
        public void OnGroupEnd(EdiSegment segment) {
            currentSegment = segment;
            openState &= (~2);
            EdiWriterBase inputWriter = this.GetWriter();
            string controlNumber = "";
            try {
                controlNumber = inputWriter.Gr(segment);
            }
            catch (EdiException) {
                this.WriteSegmentChecked(10, "GS End Control Number is missing.", segment.S(), segment.C(), "000", "8", "1", segment.i() + 1, segment.R(segment.i() + 1), segment.E(segment.i() + 1));
            }
            this.RaiseSegmentEnd(segment.C(), controlNumber, this.GetItemCount(segment), this.parser.a());
            this.EndGroupOutput(segment);
        }
        /// <summary>
        /// With alwaysOutputFunctionalGroup on and no group open, a group is opened first: its bit
        /// is set, a start event uses the reader's V() tag, and the writer gets an opening marker.
        /// A transaction therefore always sits inside a group in the output. The transaction bit is
        /// set afterwards.
        /// </summary>
        public void OnTransactionStart(EdiSegment segment) {
            EdiWriterBase inputWriter = this.GetWriter();
            if (alwaysOutputFunctionalGroup && (openState & 2) == 0) {
                openState |= 2;
                RaiseEndInterchange(inputWriter.V(), "", "");
                writer.WriteFunctionalGroupMarker(true);
            }
            this.currentSegment = segment;
            this.openState |= 4;
            // For UNH the controlling agency is reset first, so no value carries over from an
            // earlier transaction, and then it is taken from the fourth node of the second field
            // when that exists. A second field with only three nodes leaves it empty.
            if ("UNH".Equals(segment.C())) {
                this.writer.UnhControllingAgency("");
                if (segment.i() >= 2) {
                    EdiField field = segment.J(1);
                    if (field.GetNodeCount() >= 4) {
                        EdiElement element = field.GetNode(3);
                        this.writer.UnhControllingAgency(element.GetValue());
                    }
                }
            }
            string controlNumber = inputWriter.jZ(segment);
            string transactionName = inputWriter.GO(segment);
            this.RaiseStartTransaction(segment.C(), controlNumber, transactionName, this.parser.a());
            this.BeginTransaction(segment);
        }
        /// <summary>
        /// Same pattern as OnGroupEnd at transaction level: the transaction bit is cleared even
        /// when the control number is missing.
        /// </summary>
        public void OnTransactionEnd(EdiSegment segment) {
            this.currentSegment = segment;
            this.openState &= (~4);
            EdiWriterBase inputWriter = GetWriter();
            string controlNumber = "";
            try {
                controlNumber = inputWriter.Gr(segment);
            }
            catch (EdiException) {
                this.WriteSegmentChecked(10, "TX End Control Number is missing.", segment.S(), segment.C(), "000", "8", "1", segment.i() + 1, segment.R(segment.i() + 1), segment.E(segment.i() + 1));
            }
            this.RaiseSegmentStart(segment.C(), controlNumber, this.GetItemCount(segment), this.parser.a());
            this.EndTransactionOutput(segment);
        }
        /// <summary>
        /// The loop is announced and opened on the writer before its name joins loopPath, so the
        /// segments written inside it get paths that include it.
        /// </summary>
        public void OnLoopStart(string name) {
            this.RaiseStartLoop(name);
            this.BeginLoop(name);
            this.loopPath.Add(name);
        }
        /// <summary>
        /// Pops the most recent loop name, so each call must follow a matching OnLoopStart.
        /// </summary>
        public void OnLoopEnd() {
            this.RaiseEndLoop();
            this.EndLoopOutput();
            this.loopPath.RemoveAt(this.loopPath.Count - 1);
        }
        /// <summary>
        /// Keeps the segment for GetFieldValue, notifies the listener with its tag, its name and
        /// its g() value, and then writes it.
        /// </summary>
        public void OnSegmentRead(EdiSegment segment) {
            this.currentSegment = segment;
            this.RaiseElementEnd(segment.C(), segment.w(), segment.g(), this.parser.a());
            this.WriteDataSegment(segment);
        }
        /// <summary>
        /// Status text and skipped segments are not acted on.
        /// </summary>
        public void OnStatusText(string text) {
        }
        public void OnSegmentSkipped(EdiSegment segment) {
        }
        /// <summary>
        /// If no schema loop matches the name, the listener is told the name and version and the
        /// search is repeated once; the parser receives whatever the second search returns, which
        /// may be null.
        /// </summary>
        public void SetTransactionTemplate(EdiWriterBase standardWriter, string name) {
            EdiSourceSegment loop = this.FindSchemaLoop(name);
            if (loop == null) {
                NotifyTemplateMissing(name, base.GetVersionName());
                loop = FindSchemaLoop(name);
            }
            this.parser.S(loop);
        }
        /// <summary>
        /// With an output stream, bytes are written straight through and any failure becomes error
        /// 1000. Otherwise they are decoded with the writer's Encoding() and appended to
        /// outputBuffer for GetOutput.
        /// </summary>
        public void OnData(byte[] data) {
            if (outputStream != null) {
                try {
                    outputStream.vr(data);
                }
                catch (Exception) {
                    throw new EdiException(1000, "Failed to write output data to output stream.");
                }
            }
            else {
                outputBuffer.x(StringUtil2.Gh(data, this.writer.Encoding()));
            }
        }
        /// <summary>
        /// This and every notify method below do nothing when the constructor was given no usable
        /// listener.
        /// </summary>
        public override void OnError(int code, string message) {
            if (listener != null) {
                listener.rt(code, message);
            }
        }
        public virtual void NotifyTemplateMissing(string name, string version) {
            if (listener != null) {
                listener.rB(name, version);
            }
        }
        /// <summary>
        /// The row and column arguments are not passed on to the listener.
        /// </summary>
        public override void WriteSegment(int code, string message, int line, string tag, string position, string errorCode, string level, int index, int row, int column) {
            if (listener != null) {
                listener.y(code, message, line, tag, position, errorCode, level, index);
            }
        }
        /// <summary>
        /// Makes the same listener call as WriteSegment, with the position fixed at "000".
        /// </summary>
        public virtual void ReportMessage(int code, string message, int line, string tag, string errorCode, string level, int index) {
            if (listener != null) {
                listener.y(code, message, line, tag, "000", errorCode, level, index);
            }
        }
        public virtual void RaiseStartInterchange(string tag, string controlNumber, string text) {
            if (listener != null) {
                listener.Bs(tag, controlNumber, text);
            }
        }
        /// <summary>
        /// Used at group start, including the group that OnTransactionStart opens with an empty
        /// control number and text.
        /// </summary>
        public virtual void RaiseEndInterchange(string tag, string controlNumber, string text) {
            if (listener != null) {
                listener.Bj(tag, controlNumber, text);
            }
        }
        public virtual void RaiseStartTransaction(string tag, string controlNumber, string name, string text) {
            if (listener != null) {
                listener.yd(tag, controlNumber, name, text);
            }
        }
        public virtual void RaiseStartLoop(string name) {
            if (listener != null) {
                listener.Gd(name);
            }
        }
        public virtual void RaiseEndLoop() {
            if (listener != null) {
                listener.IA();
            }
        }
        /// <summary>
        /// Used at transaction end, with the item count from the trailer.
        /// </summary>
        public virtual void RaiseSegmentStart(string tag, string controlNumber, int count, string text) {
            if (listener != null) {
                listener.yZ(tag, controlNumber, count, text);
            }
        }
        /// <summary>
        /// Used at group end, including the closing in OnInterchangeEnd with count 0.
        /// </summary>
        public virtual void RaiseSegmentEnd(string tag, string controlNumber, int count, string text) {
            if (listener != null) {
                listener.tO(tag, controlNumber, count, text);
            }
        }
        /// <summary>
        /// Used at interchange end, with the control number read from the trailer.
        /// </summary>
        public virtual void RaiseElementStart(string tag, string controlNumber, string text) {
            if (listener != null) {
                listener.BG(tag, controlNumber, text);
            }
        }
        /// <summary>
        /// Used for each data segment that OnSegmentRead receives.
        /// </summary>
        public virtual void RaiseElementEnd(string tag, string name, string loop, string text) {
            if (listener != null) {
                listener.tX(tag, name, loop, text);
            }
        }
    }
}
