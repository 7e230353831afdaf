/*
 * Builds an EDI document one call at a time and serializes each finished segment to an output
 * stream and to an optional event sink. Callers nest StartInterchange, StartFunctionalGroup,
 * StartTransaction and WriteSegment, then fill the current segment with element, component and
 * sub-component calls. The shared state field tracks the open level: 0 none, 1 interchange, 2
 * group, 3 transaction. Starting a new level or segment first writes the pending segment, and
 * ending a level writes its trailer from counts gathered along the way. The base class's standard
 * number picks the output form: XML-style tags for 2, a JSON writer for 6, and delimited text
 * through the configured delimiters otherwise.
 */
using System;

namespace DataAccess
{
    internal class EdiDocumentWriter : ConversionOptions
    {
        /// <summary>
        /// Line ending appended after each written segment: 0 none, 1 CR, 2 LF, any other value
        /// CRLF; it can only be changed while no level is open.
        /// </summary>
        private int segmentSuffix;
        /// <summary>
        /// 0 refuses an existing output file, and 2 opens FileByteStream with its second argument
        /// true; values outside 0..2 fall back to 0.
        /// </summary>
        private int fileWriteMode;
        /// <summary>
        /// Set once the header text has been written, so later interchanges on the same output skip
        /// it; cleared when a new output path is set.
        /// </summary>
        private bool headerWritten;
        /// <summary>
        /// Open nesting level: 0 none, 1 interchange, 2 functional group, 3 transaction.
        /// </summary>
        private int state;
        /// <summary>
        /// Level to return to when the transaction ends: 2 inside a group, 1 directly in an
        /// interchange, 0 when the transaction started with nothing open.
        /// </summary>
        private int stateBeforeTransaction;
        /// <summary>
        /// Groups written in the current interchange; while it is zero, the interchange trailer
        /// counts transactions instead.
        /// </summary>
        private int groupCount;
        /// <summary>
        /// Transactions in the current group, or in the interchange when no group is open; the
        /// group and interchange trailers use it.
        /// </summary>
        private int transactionCount;
        /// <summary>
        /// Segments in the current transaction, header and trailer included; it is passed to the
        /// transaction trailer.
        /// </summary>
        private int segmentCount;
        /// <summary>
        /// Running index stamped on each segment by BeginSegment; only ResetCounters sets it back
        /// to 0.
        /// </summary>
        private int segmentIndex;
        /// <summary>
        /// Position of the next element in the current segment; CompleteElement advances it and
        /// WriteCurrentSegment resets it to 0.
        /// </summary>
        private int elementIndex;
        /// <summary>
        /// Index of the last component written in the open element, -1 before the first one.
        /// </summary>
        private int componentIndex;
        private int subComponentIndex;
        /// <summary>
        /// True between BeginElement and CompleteElement; RepeatElement and the component writers
        /// check it.
        /// </summary>
        private bool elementOpen;

        /// <summary>
        /// Names of open loops in the current transaction, innermost last; each StartTransaction
        /// creates a new, empty list.
        /// </summary>
        private ObjectList3 loopStack;
        /// <summary>
        /// Segment being filled; WriteCurrentSegment writes it out and clears it.
        /// </summary>
        private EdiSegment currentSegment;
        /// <summary>
        /// Header segments are kept so trailers can be built from them, and so ProcessHeaderSegment
        /// can recognise them by reference.
        /// </summary>
        private EdiSegment interchangeHeader;
        private EdiSegment groupHeader;
        private EdiSegment transactionHeader;
        /// <summary>
        /// Schema loop found for the current transaction's set id; null when none matched, which
        /// makes WriteSegment build segments without a schema.
        /// </summary>
        private EdiSourceSegment transactionLoop;
        /// <summary>
        /// Destination stream; ownsOutput decides whether CloseOutput closes it or only flushes it.
        /// </summary>
        private DataStream output;
        private bool ownsOutput;
        /// <summary>
        /// Optional receiver of errors, messages and every byte written.
        /// </summary>
        private EdiEventSink eventSink;
        /// <summary>
        /// JSON writer for standard 6 loop entries and segment trees; InitializeState creates a new
        /// one each time it runs.
        /// </summary>
        private EdiWriter jsonWriter;
        /// <summary>
        /// These option flags are set in the constructor and through ReadOrWriteOption; ResetState
        /// leaves them unchanged.
        /// </summary>
        private bool includeUna;
        private bool transactionOnly;
        private bool includeEmptyElements;
        private bool expandQualifierValues;
        /// <summary>
        /// Agency passed to the EDIFACT or XML writer before a transaction header is built; "UN" by
        /// default.
        /// </summary>
        private string unhControllingAgency;
        private string encoding;
        private bool crossFieldValidation;
        private bool fieldDatatypeValidation;
        private bool closeStreamAfterInterchange;
        private bool useNullStream;

        /// <summary>
        /// The first argument is kept as the event sink only when it is an EdiEventSink, and the
        /// second goes to the base class. The sink is assigned before InitializeState, so the JSON
        /// writer created there is bound to it.
        /// </summary>
        public EdiDocumentWriter(object d, object j)
            : base(j)
        {
            if (d != null && d is EdiEventSink)
            {
                this.eventSink = (EdiEventSink)d;
            }
            this.InitializeState();
            this.encoding = "ascii";
            this.includeUna = true;
            this.transactionOnly = false;
            this.includeEmptyElements = true;
            this.expandQualifierValues = false;
            this.unhControllingAgency = "UN";
            this.crossFieldValidation = false;
            this.fieldDatatypeValidation = false;
            this.closeStreamAfterInterchange = false;
            this.useNullStream = false;
        }
        /// <summary>
        /// Closes the output only when d is true; any exception raised while closing, including the
        /// 306 error from CloseOutput, is swallowed.
        /// </summary>
        public override void CloseOnDemand(bool d)
        {
            try
            {
                if (d)
                {
                    this.CloseOutput();
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Returns the cross-field validation flag; the base class's numeric GetStrictness is a
        /// separate value, which WriteCurrentSegment checks first.
        /// </summary>
        public bool GetStrictness()
        {
            return this.crossFieldValidation;
        }
        public void CrossFieldValidationEnabled(bool d)
        {
            this.crossFieldValidation = d;
        }
        /// <summary>
        /// Unlike base.GetEdiStandard, which returns the standard number, this returns the field
        /// datatype validation flag.
        /// </summary>
        public bool GetEdiStandard()
        {
            return this.fieldDatatypeValidation;
        }
        public void FieldDatatypeValidationEnabled(bool d)
        {
            this.fieldDatatypeValidation = d;
        }
        public int FileWriteMode()
        {
            return this.fileWriteMode;
        }
        /// <summary>
        /// Stores the file write mode and coerces any out-of-range value to 0; for example, 3 and
        /// -1 both store 0.
        /// </summary>
        public void SetXmlCommentMode(int d)
        {
            this.fileWriteMode = d;
            if (this.fileWriteMode < 0 || this.fileWriteMode > 2)
            {
                this.fileWriteMode = 0;
            }
        }
        public bool TransactionOnly()
        {
            return this.transactionOnly;
        }
        /// <summary>
        /// Stores the TransactionOnly flag, which makes EndTransaction drop to level 0 and close
        /// the output.
        /// </summary>
        public void SetAllowSpaceDelimiter(bool d)
        {
            this.transactionOnly = d;
        }
        public bool IncludeEmptyElements()
        {
            return this.includeEmptyElements;
        }
        public void IncludeEmptyElements(bool d)
        {
            this.includeEmptyElements = d;
        }
        /// <summary>
        /// Returns the ExpandQualifierValues flag, which is passed to the XML and JSON segment
        /// writers.
        /// </summary>
        public bool GetVersionName()
        {
            return this.expandQualifierValues;
        }
        public void ExpandQualifierValues(bool d)
        {
            this.expandQualifierValues = d;
        }
        public string UnhControllingAgency()
        {
            return this.unhControllingAgency;
        }
        public void UnhControllingAgency(string d)
        {
            this.unhControllingAgency = d;
        }
        public string Encoding()
        {
            return this.encoding;
        }
        public void Encoding(string d)
        {
            this.encoding = d;
        }
        /// <summary>
        /// Type name taken from the standard 6 writer at StartInterchange and used as the header of
        /// JSON loop entries.
        /// </summary>
        private string rootName = "";
        /// <summary>
        /// An empty path means no file: OpenOutput then uses a memory stream, or no stream at all
        /// when UseNullStream is set.
        /// </summary>
        private string outputPath = "";
        /// <summary>
        /// Sets the output file path and clears headerWritten, so the header text is written again
        /// into the new file.
        /// </summary>
        public void SetJsonElementPrefix(string d)
        {
            this.outputPath = d;
            this.headerWritten = false;
        }
        public int SegmentSuffix()
        {
            return this.segmentSuffix;
        }
        /// <summary>
        /// Ignored once any level is open, so the suffix stays fixed for the whole interchange.
        /// </summary>
        public void SegmentSuffix(int d)
        {
            if (this.state == 0)
            {
                this.segmentSuffix = d;
            }
        }
        public bool IncludeUNA()
        {
            return this.includeUna;
        }
        public void IncludeUNA(bool d)
        {
            this.includeUna = d;
        }
        public void SetHeaderWritten(bool d)
        {
            this.headerWritten = d;
        }
        /// <summary>
        /// Collects the bytes of each owned memory stream when CloseOutput closes it;
        /// InitializeState clears it.
        /// </summary>
        ByteBuffer2 outputBuffer = new ByteBuffer2();
        /// <summary>
        /// Forwards the flag to the XML writer for standard 2 or to the writer used for standard 6;
        /// other standards, or a null writer, leave it unused.
        /// </summary>
        public void PropagateOption(bool d)
        {
            if (base.GetEdiStandard() == 2 && this.GetWriter() != null)
            {
                ((EdiXmlWriter)this.GetWriter()).SetEscapeValues(d);
            }
            if (base.GetEdiStandard() == 6 && this.GetWriter() != null)
            {
                ((X12Reader)this.GetWriter()).SetPreserveEscapes(d);
            }
        }
        public bool CloseStreamAfterInterchange()
        {
            return this.closeStreamAfterInterchange;
        }
        public void CloseStreamAfterInterchange(bool d)
        {
            this.closeStreamAfterInterchange = d;
        }
        /// <summary>
        /// When no output path is set, true keeps output null, so bytes reach only the event sink.
        /// </summary>
        public void UseNullStream(bool d)
        {
            this.useNullStream = d;
        }
        /// <summary>
        /// Resets counters, state, suffix, write mode and output path, and closes any stream;
        /// encoding, IncludeUNA, TransactionOnly and the other option flags keep their values.
        /// </summary>
        public void ResetState()
        {
            this.InitializeState();
        }
        /// <summary>
        /// Closes any open interchange, opens the output, writes the header text once when
        /// IncludeUNA is on, and begins the interchange header if the writer defines one. An
        /// EdiException is reported through OnError and then rethrown; other exceptions pass
        /// through unreported.
        /// </summary>
        public void StartInterchange(string d)
        {
            EdiWriterBase j = this.GetWriter();
            EdiException z = null;
            this.CloseToState(0);
            if (base.GetEdiStandard() == 6)
            {
                this.rootName = ((X12Reader)j).TypeName;
            }
            try
            {
                this.OpenOutput();
                // With no segment delimiter, some suffix must separate segments, either the
                // writer's own or segmentSuffix. For example, delimiter 0, segmentSuffix 0 and a
                // writer suffix length of 0 raise 1010. The XML form (standard 2) is exempt.
                if (base.GetEdiStandard() != 2 && this.GetDelimiters().GetSegmentDelimiter() == 0 && this.segmentSuffix == 0 && j.GetSuffixLength() <= 0)
                {
                    throw new EdiException(1010, "Suffix is required when segment delimiter is empty.");
                }
                j.ApplyName(d);
                if (this.includeUna && !this.headerWritten)
                {
                    this.headerWritten = true;
                    this.WriteText(j.GetHeaderText());
                }
                // The header segment stays pending and is written when the next segment or level
                // starts.
                this.state = 1;
                if (j.HasInterchangeHeader())
                {
                    this.interchangeHeader = new EdiSegment();
                    j.SetInterchangeSchema(this.interchangeHeader);
                    this.BeginSegment(this.interchangeHeader);
                }
                // Restarts the group count for this interchange even when the output was already
                // open and OpenOutput did not reset counters.
                this.groupCount = 0;
            }
            catch (EdiException aa)
            {
                z = aa;
            }
            finally
            {
                if (z != null)
                {
                    this.OnError(z.GetCode(), z.GetText());
                }
            }
            if (z != null)
            {
                throw z;
            }
        }

        /// <summary>
        /// Closes any open group or transaction, writes the pending segment, begins a new group
        /// header and restarts the transaction count for the group.
        /// </summary>
        public void StartFunctionalGroup()
        {
            EdiException d = null;
            EdiWriterBase j = this.GetWriter();
            this.CloseToState(1);
            try
            {
                this.OpenOutput();
                // For standard 5, a pending interchange-level segment with no fields is not
                // written; BeginSegment below replaces it, so it is dropped.
                if (this.currentSegment != null)
                {
                    if (this.state != 1 || base.GetEdiStandard() != 5 || this.currentSegment.GetFieldCount() > 0)
                    {
                        this.WriteCurrentSegment();
                    }
                }
                this.state = 2;
                this.groupHeader = new EdiSegment();
                j.SetGroupSchema(this.groupHeader);
                this.BeginSegment(this.groupHeader);
                this.transactionCount = 0;
                this.groupCount++;
            }
            catch (EdiException z)
            {
                d = z;
            }
            finally
            {
                if (d != null)
                {
                    this.OnError(d.GetCode(), d.GetText());
                }
            }
            if (d != null)
            {
                throw d;
            }
        }
        /// <summary>
        /// Closes any open transaction, writes the pending segment, finds the schema loop for set
        /// id d and begins the transaction header if the writer has one. A missing schema is
        /// reported as error 1005, but the transaction still opens without a schema.
        /// </summary>
        public void StartTransaction(string d)
        {
            EdiException j = null;
            EdiWriterBase z = this.GetWriter();
            this.CloseToState(2);
            try
            {
                this.OpenOutput();
                if (this.currentSegment != null)
                {
                    if (this.state != 1 || base.GetEdiStandard() != 5 || this.currentSegment.GetFieldCount() > 0)
                    {
                        this.WriteCurrentSegment();
                    }
                }
                this.transactionLoop = this.FindSchemaLoop(d);
                if (this.transactionLoop == null)
                {
                    string aa = "Could not find schema for transaction set " + d;
                    this.OnError(1005, aa);
                }
                // Remembers 2, 1, or 0 when nothing was open, so EndTransaction can return to that
                // level.
                this.stateBeforeTransaction = this.state;
                this.state = 3;
                if (z.HasTransactionHeader())
                {
                    this.transactionHeader = new EdiSegment();
                    // The EDIFACT writer (id 1) and the XML writer (id 2) receive the controlling
                    // agency before the header is built.
                    if (z.GetStandardId() == 1)
                    {
                        ((EdifactStandard)z).SetAgency(this.UnhControllingAgency());
                    }
                    else if (z.GetStandardId() == 2)
                    {
                        ((EdiXmlWriter)z).SetSyntaxOptions(this.UnhControllingAgency());
                    }
                    z.BuildHeader(this.transactionLoop, d, this.transactionHeader);
                    this.BeginSegment(this.transactionHeader);
                    // Counting starts at 1 to include the header; for example, the header plus
                    // four segments plus the trailer gives 6 in the trailer.
                    this.segmentCount = 1;
                }
                else
                {
                    this.segmentCount = 0;
                }
                this.transactionCount++;
                this.loopStack = new ObjectList3();
            }
            catch (EdiException ab)
            {
                j = ab;
            }
            finally
            {
                if (j != null)
                {
                    this.OnError(j.GetCode(), j.GetText());
                }
            }
            if (j != null)
            {
                throw j;
            }
        }
        /// <summary>
        /// Writes the pending segment and begins a new one with tag d, optional name j and
        /// description z. TA1 is allowed only directly at interchange level; any other tag needs an
        /// open transaction unless aa is true.
        /// </summary>
        public void WriteSegment(string d, string j, string z, bool aa)
        {
            if (d.Equals("TA1"))
            {
                if (this.state != 1)
                {
                    throw EdiHelper.CreateError("Cannot create a new TA1 segment before creating a interchange first.");
                }
            }
            else if (this.state != 3 && !aa)
            {
                throw EdiHelper.CreateError("Cannot create a new segment before creating a transaction first.");
            }
            if (this.currentSegment != null)
            {
                this.WriteCurrentSegment();
            }
            if (this.transactionLoop != null)
            {
                // The transaction loop's own definition comes first and the writer's general
                // schema is the fallback; a tag found in neither throws.
                EdiSegmentDefinition ab = this.transactionLoop.FindSegment(d);
                if (ab == null)
                {
                    ab = this.GetWriter().GetSchema(d);
                }
                if (ab == null)
                {
                    throw EdiHelper.UnknownSegment(d);
                }
                EdiSegment ac = new EdiSegment();
                ac.SetSchema(ab);
                if (!EdiHelper.IsEmpty(j))
                {
                    ac.SetName(j);
                }
                if (!EdiHelper.IsEmpty(z))
                {
                    ac.SetDescription(z);
                }
                this.BeginSegment(ac);
            }
            else
            {
                EdiSegment ad = new EdiSegment();
                // Without a schema loop, the segment is named by j, or by the tag when j is empty.
                ad.SetName((EdiHelper.IsEmpty(j) ? d : j));
                if (!EdiHelper.IsEmpty(z))
                {
                    ad.SetDescription(z);
                }
                this.BeginSegment(ad);
            }
            // Counted for every segment, including TA1 and segments written outside a transaction;
            // StartTransaction resets the count.
            this.segmentCount++;
        }
        /// <summary>
        /// Writes the pending segment now instead of waiting for the next start call.
        /// </summary>
        public void FlushSegment()
        {
            this.WriteCurrentSegment();
        }
        /// <summary>
        /// Writes the pending segment and, while a transaction is open, a trailer carrying the
        /// segment count. In TransactionOnly mode it drops straight to level 0 and closes the
        /// output; otherwise it restores the level the transaction started from.
        /// </summary>
        public void EndTransaction()
        {
            this.WriteCurrentSegment();
            EdiWriterBase d = this.GetWriter();
            if (this.state == 3)
            {
                if (d.HasTransactionTrailer())
                {
                    this.segmentCount++;
                    this.currentSegment = new EdiSegment();
                    d.BuildTransactionTrailer(this.transactionLoop, this.transactionHeader, this.currentSegment, this.segmentCount);
                    this.WriteCurrentSegment();
                }
            }
            this.transactionLoop = null;
            this.transactionHeader = null;
            if (this.TransactionOnly())
            {
                this.state = 0;
                this.CloseOutput();
            }
            else
            {
                this.state = this.stateBeforeTransaction;
            }
        }
        /// <summary>
        /// Ends an open transaction first, then requires an open group. Standard 5 writes no group
        /// trailer; other standards get one built from the group header and the transaction count.
        /// </summary>
        public void EndFunctionalGroup()
        {
            this.WriteCurrentSegment();
            if (this.state == 3)
            {
                this.EndTransaction();
            }
            if (this.state != 2)
            {
                throw EdiHelper.CreateError("There is no open functional group");
            }
            EdiWriterBase d = this.GetWriter();
            if (d.GetStandardId() != 5)
            {
                this.currentSegment = new EdiSegment();
                d.BuildGroupTrailer(this.groupHeader, this.currentSegment, this.transactionCount);
                this.WriteCurrentSegment();
            }
            this.state = 1;
            this.groupHeader = null;
        }
        /// <summary>
        /// Ends any open transaction or group, writes the interchange trailer if the writer has
        /// one, then resets to level 0 and closes the output. With nothing open, it only closes the
        /// output.
        /// </summary>
        public void EndInterchange()
        {
            this.WriteCurrentSegment();
            if (this.state == 2)
            {
                this.EndFunctionalGroup();
            }
            else if (this.state == 3)
            {
                // A transaction inside a group is closed together with its group; a transaction
                // opened directly in the interchange is closed alone.
                if (this.stateBeforeTransaction == 2)
                {
                    this.EndFunctionalGroup();
                }
                else
                {
                    this.EndTransaction();
                }
            }
            EdiWriterBase d = this.GetWriter();
            if (this.state == 1 && d.HasInterchangeTrailer())
            {
                this.currentSegment = new EdiSegment();
                // The trailer count is the number of groups, or the number of transactions when no
                // group was written; for example, 0 groups and 3 transactions give 3, while 2
                // groups give 2.
                d.BuildInterchangeTrailer(this.interchangeHeader, this.currentSegment, (this.groupCount == 0 ? this.transactionCount : this.groupCount));
                this.WriteCurrentSegment();
            }
            this.state = 0;
            this.interchangeHeader = null;
            this.CloseOutput();
        }
        /// <summary>
        /// Sets the raw value of a field in the current segment and adds the field if it is
        /// missing. With j true it targets elementIndex - 1, the element just completed: after the
        /// third element (index 2) is written, elementIndex is 3 and the value lands on field 2. A
        /// current segment must exist.
        /// </summary>
        public void SetComponentValue(string d, bool j)
        {
            int z = (j ? this.elementIndex - 1 : this.elementIndex);
            EdiField aa = null;
            if (z < this.currentSegment.GetFieldCount())
            {
                aa = this.currentSegment.GetField(z);
            }
            if (aa == null)
            {
                this.currentSegment.AddField(z);
                aa = this.currentSegment.GetField(z);
            }
            aa.SetRawValue(d);
        }
        /// <summary>
        /// Pushes loop d after writing the pending segment. A loop named "*" is tracked but writes
        /// no markup; otherwise standard 2 writes an opening Loop tag and standard 6 opens a JSON
        /// entry headed by rootName.
        /// </summary>
        public void StartLoop(string d)
        {
            if (this.state != 3)
            {
                throw EdiHelper.CreateError("Cannot start a loop before creating a transaction first.");
            }
            if (this.currentSegment != null)
            {
                this.WriteCurrentSegment();
            }
            this.loopStack.Add(d);
            if (base.GetEdiStandard() == 2)
            {
                if (this.CompareText(d, "*") != 0)
                {
                    string j = "<" + d + " type=\"Loop\">";
                    this.WriteText(j);
                }
            }
            if (base.GetEdiStandard() == 6)
            {
                if (this.CompareText(d, "*") != 0)
                {
                    this.jsonWriter.StartEntry();
                    this.jsonWriter.WriteHeader(this.rootName, "Loop", 2);
                    this.jsonWriter.WriteName(d);
                    this.jsonWriter.StartBody();
                }
            }
        }
        /// <summary>
        /// Pops the innermost loop after writing the pending segment, and closes its markup the
        /// same way StartLoop opened it.
        /// </summary>
        public void EndLoop()
        {
            if (this.loopStack.Count == 0)
            {
                throw EdiHelper.CreateError("No loop need to end.");
            }
            if (this.currentSegment != null)
            {
                this.WriteCurrentSegment();
            }
            string d = (string)CollectionHelper.GetLast(this.loopStack);
            this.loopStack.RemoveAt(this.loopStack.Count - 1);
            if (base.GetEdiStandard() == 2)
            {
                if (this.CompareText(d, "*") != 0)
                {
                    this.WriteText("</" + d + ">");
                }
            }
            if (base.GetEdiStandard() == 6)
            {
                if (this.CompareText(d, "*") != 0)
                {
                    this.jsonWriter.EndBody();
                    this.jsonWriter.EndEntry();
                }
            }
        }
        /// <summary>
        /// Writes a whole simple element at the current position: it opens the element (closing any
        /// open one), sets the value, then advances elementIndex.
        /// </summary>
        public void WriteElement(string d)
        {
            this.EnsureSegment();
            this.BeginElement();
            this.currentSegment.SetElementValue(this.elementIndex, d);
            this.CompleteElement();
        }
        /// <summary>
        /// An element left open is completed first, so each call moves one position forward. When
        /// the segment has a schema, a position with no element rule throws 1010; segments without
        /// a schema accept any position.
        /// </summary>
        public void BeginElement()
        {
            this.EnsureSegment();
            if (this.elementOpen)
            {
                this.CompleteElement();
            }
            if (this.currentSegment.GetElementRule(this.elementIndex) == null && this.currentSegment.GetSchema() != null)
            {
                throw new EdiException(1010, "Transaction schema does not include a data element at position " + this.elementIndex);
            }
            // Set to -1 so the first WriteComponent writes index 0.
            this.componentIndex = -1;
            this.subComponentIndex = -1;
            this.elementOpen = true;
        }
        public void CompleteElement()
        {
            this.EnsureSegment();
            if (this.elementOpen)
            {
                this.elementIndex++;
                this.elementOpen = false;
            }
        }
        /// <summary>
        /// Adds a repeat to the current element. If the element was already completed, elementIndex
        /// steps back first, so the repeat attaches to that element rather than to the next
        /// position.
        /// </summary>
        public void RepeatElement()
        {
            this.EnsureSegment();
            if (!this.GetWriter().SupportsRepetition())
            {
                throw new EdiException(1010, "The current EDI standard/version does not support repeatable elements.");
            }
            if (this.GetDelimiters().GetRepetitionChar() == 0)
            {
                throw new EdiException(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
            }
            if (!this.elementOpen)
            {
                this.elementIndex--;
            }
            this.currentSegment.GetField(this.elementIndex).AddRepeat();
            this.componentIndex = -1;
            this.subComponentIndex = -1;
        }
        /// <summary>
        /// Writes the next component of the open element and resets the sub-component index, so the
        /// next WriteSubComponent fills index 0 under this component.
        /// </summary>
        public void WriteComponent(string d)
        {
            this.EnsureSegment();
            if (!this.elementOpen)
            {
                throw new EdiException(1010, "StartElement must be called before calling WriteComponentString.");
            }
            this.componentIndex++;
            this.currentSegment.SetComponentValue(this.elementIndex, this.componentIndex, d);
            this.subComponentIndex = -1;
        }
        /// <summary>
        /// Writes the next sub-component under the component written last.
        /// </summary>
        public void WriteSubComponent(string d)
        {
            this.EnsureSegment();
            if (!this.elementOpen)
            {
                throw new EdiException(1010, "StartElement must be called before calling WriteComponentString.");
            }
            this.subComponentIndex++;
            this.currentSegment.SetSubComponentValue(this.elementIndex, this.componentIndex, this.subComponentIndex, d);
        }
        /// <summary>
        /// Acts only for standard 2: it writes an opening FunctionalGroup tag when d is true and a
        /// closing one otherwise, first flushing a pending segment that has fields.
        /// </summary>
        public void WriteFunctionalGroupMarker(bool d)
        {
            if (base.GetEdiStandard() == 2)
            {
                if (this.currentSegment != null && this.currentSegment.GetFieldCount() > 0)
                {
                    this.WriteCurrentSegment();
                }
                this.WriteText("<" + (d ? "FunctionalGroup" : "/FunctionalGroup") + ">");
            }
        }
        /// <summary>
        /// Reads or sets a named option. A get returns the value as text (booleans as True/False)
        /// and a set returns an empty string; names not matched here go to the base class.
        /// </summary>
        protected internal override string ReadOrWriteOption(SettingRequest d)
        {
            if (d.Is("ElementDelimiter"))
            {
                if (d.IsGet())
                {
                    return this.ElementDelimiter().ToString() + "";
                }
                // Delimiter setters take effect only at level 0; a set made while an interchange
                // is open is silently ignored.
                this.ElementDelimiter(this.ReadChar(d));
            }
            else if (d.Is("SegmentDelimiter"))
            {
                if (d.IsGet())
                {
                    return this.SegmentDelimiter().ToString() + "";
                }
                // The segment delimiter may be left empty, which makes StartInterchange require a
                // suffix.
                this.SegmentDelimiter(this.ReadCharOrEmpty(d, true));
            }
            else if (d.Is("ComponentDelimiter"))
            {
                if (d.IsGet())
                {
                    return this.ComponentDelimiter().ToString() + "";
                }
                this.ComponentDelimiter(this.ReadChar(d));
            }
            else if (d.Is("ReleaseChar"))
            {
                if (d.IsGet())
                {
                    return this.ReleaseChar().ToString() + "";
                }
                this.ReleaseChar(this.ReadChar(d));
            }
            else if (d.Is("RepetitionChar"))
            {
                if (d.IsGet())
                {
                    return this.RepetitionChar().ToString() + "";
                }
                this.RepetitionChar(this.ReadChar(d));
            }
            else if (d.Is("IncludeUNA"))
            {
                if (d.IsGet())
                {
                    return this.IncludeUNA().ToString() + "";
                }
                this.IncludeUNA(d.GetBoolean());
            }
            else if (d.Is("EdifactSyntaxVersion"))
            {
                if (d.IsGet())
                {
                    // Only the EDIFACT writer has a syntax version; other standards report "1" and
                    // ignore sets.
                    return this.GetSyntaxVersion();
                }
                this.SetSyntaxVersion(d.GetString());
            }
            else if (d.Is("SegmentSuffix"))
            {
                if (d.IsGet())
                {
                    return this.SegmentSuffix() + "";
                }
                this.SegmentSuffix(d.GetInt32());
            }
            else if (d.Is("encoding"))
            {
                if (d.IsGet())
                {
                    return this.Encoding();
                }
                this.Encoding(d.GetString());
            }
            else if (d.Is("CloseStreamAfterInterchange"))
            {
                if (d.IsGet())
                {
                    return this.CloseStreamAfterInterchange().ToString() + "";
                }
                this.CloseStreamAfterInterchange(d.GetBoolean());
            }
            else if (d.Is("CrossFieldValidationEnabled"))
            {
                if (d.IsGet())
                {
                    return this.GetStrictness().ToString() + "";
                }
                this.CrossFieldValidationEnabled(d.GetBoolean());
            }
            else if (d.Is("FieldDatatypeValidationEnabled"))
            {
                if (d.IsGet())
                {
                    // GetEdiStandard here is this class's datatype validation flag, not the base
                    // standard number.
                    return this.GetEdiStandard().ToString() + "";
                }
                this.FieldDatatypeValidationEnabled(d.GetBoolean());
            }
            else if (d.Is("TransactionOnly"))
            {
                if (d.IsGet())
                {
                    return this.TransactionOnly().ToString() + "";
                }
                // SetAllowSpaceDelimiter stores the TransactionOnly flag.
                this.SetAllowSpaceDelimiter(d.GetBoolean());
            }
            else if (d.Is("IncludeEmptyElements"))
            {
                if (d.IsGet())
                {
                    return this.IncludeEmptyElements().ToString() + "";
                }
                this.IncludeEmptyElements(d.GetBoolean());
            }
            else if (d.Is("ExpandQualifierValues"))
            {
                if (d.IsGet())
                {
                    return this.GetVersionName().ToString() + "";
                }
                this.ExpandQualifierValues(d.GetBoolean());
            }
            else if (d.Is("UNH2ControllingAgency"))
            {
                if (d.IsGet())
                {
                    return this.UnhControllingAgency();
                }
                this.UnhControllingAgency(d.GetString());
            }
            else
            {
                return base.ReadOrWriteOption(d);
            }
            return "";
        }
        /// <summary>
        /// Writes a parsed field into the current segment, then sets the raw text j on the field
        /// just written. When both the segment and the field have schemas, elementIndex skips
        /// forward until the segment's rule matches the field's rule, and running past the last
        /// element throws. Composite fields write one component per child (a composite child writes
        /// an empty component and then its sub-components); simple fields go through WriteElement.
        /// Each repeat after the first calls RepeatElement.
        /// </summary>
        public void WriteField(EdiField d, string j)
        {
            EdiSegmentDefinition z = this.currentSegment.GetSchema();
            ElementRuleBase aa = d.GetSchema();
            if (aa != null && z != null)
            {
                ElementRuleBase ab = this.currentSegment.GetElementRule(this.elementIndex);
                // For example, at position 1 with the matching rule at position 3, positions 1 and
                // 2 are skipped and the field is written at 3.
                while (!ab.IsEquivalentTo(aa))
                {
                    this.elementIndex++;
                    if (this.elementIndex >= z.GetElementCount())
                    {
                        throw EdiHelper.UnknownSegment(d.GetValue());
                    }
                    ab = this.currentSegment.GetElementRule(this.elementIndex);
                }
            }
            if (d.HasChildren())
            {
                int ac = d.GetRepeatCount();
                if (ac > 0)
                {
                    this.BeginElement();
                    for (int ad = 0; ad < ac; ad++)
                    {
                        d.SetCurrentRepeat(ad);
                        if (ad > 0)
                        {
                            this.RepeatElement();
                        }
                        ElementList ae = d.GetCurrentGroup();
                        if (ae == null || ae.GetSize() <= 0)
                        {
                            this.WriteComponent(d.GetCurrentText());
                        }
                        else
                        {
                            for (int af = 0; af < ae.GetSize(); af++)
                            {
                                EdiElement ag = ae.GetChild(af);
                                bool ah = ag.IsComposite();
                                this.WriteComponent((ah ? "" : ag.GetValue()));
                                if (ah)
                                {
                                    if (ag.GetChildCount() <= 0)
                                    {
                                        this.WriteSubComponent(ag.GetValue());
                                    }
                                    else
                                    {
                                        for (int ai = 0; ai < ag.GetSize(); ai++)
                                        {
                                            EdiElement aj = ag.GetChild(ai);
                                            this.WriteSubComponent(aj.GetValue());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // CompleteElement runs once after all repeats, because the repeats share one
                    // element.
                    this.CompleteElement();
                }
                else
                {
                    // With no repeats, the current group is written once as a single element.
                    this.BeginElement();
                    ElementList ak = d.GetCurrentGroup();
                    if (ak == null || ak.GetSize() <= 0)
                    {
                        this.WriteComponent(d.GetCurrentText());
                    }
                    else
                    {
                        for (int al = 0; al < ak.GetSize(); al++)
                        {
                            EdiElement am = ak.GetChild(al);
                            bool an = am.IsComposite();
                            this.WriteComponent((an ? "" : am.GetValue()));
                            if (an)
                            {
                                if (am.GetChildCount() <= 0)
                                {
                                    this.WriteSubComponent(am.GetValue());
                                }
                                else
                                {
                                    for (int ao = 0; ao < am.GetSize(); ao++)
                                    {
                                        EdiElement ap = am.GetChild(ao);
                                        this.WriteSubComponent(ap.GetValue());
                                    }
                                }
                            }
                        }
                    }
                    this.CompleteElement();
                }
            }
            else
            {
                int aq = d.GetRepeatCount();
                if (aq > 0)
                {
                    for (int ar = 0; ar < aq; ar++)
                    {
                        d.SetCurrentRepeat(ar);
                        if (ar > 0)
                        {
                            this.RepeatElement();
                        }
                        this.WriteElement(d.GetCurrentText());
                    }
                }
                else
                {
                    this.WriteElement(d.GetCurrentText());
                }
            }
            // elementIndex has already advanced, so true targets the field just written.
            this.SetComponentValue(j, true);
        }
        /// <summary>
        /// Clears everything tied to one output: counters, suffix, write mode, path, collected
        /// bytes and loop state. It closes any stream, ignoring IOException, and creates a new JSON
        /// writer bound to the event sink.
        /// </summary>
        private void InitializeState()
        {
            this.segmentSuffix = 0;
            this.fileWriteMode = 0;
            this.headerWritten = false;
            this.stateBeforeTransaction = 0;
            this.transactionLoop = null;
            this.loopStack = null;
            this.outputPath = "";
            this.outputBuffer.Clear();
            this.SetPosition(0);
            this.ResetCounters();
            if (this.output != null)
            {
                try
                {
                    this.output.Close();
                }
                catch (System.IO.IOException) { }
                this.output = null;
            }
            this.jsonWriter = new EdiWriter(this.eventSink, syncRoot);
        }
        /// <summary>
        /// Returns to level 0 and drops pending and header segments without writing them;
        /// OpenOutput calls it for each new output.
        /// </summary>
        private void ResetCounters()
        {
            this.state = 0;
            this.segmentIndex = 0;
            this.segmentCount = 0;
            this.groupCount = 0;
            this.transactionCount = 0;
            this.currentSegment = null;
            this.groupHeader = null;
            this.interchangeHeader = null;
            this.transactionHeader = null;
            this.elementIndex = 0;
            this.componentIndex = 0;
            this.subComponentIndex = 0;
            this.elementOpen = false;
        }
        protected internal char ComponentDelimiter()
        {
            return this.GetDelimiters().GetComponentDelimiter();
        }
        protected internal void ComponentDelimiter(char d)
        {
            if (this.state == 0)
            {
                this.GetDelimiters().SetComponentDelimiter(d);
            }
        }
        protected internal char ElementDelimiter()
        {
            return this.GetDelimiters().GetElementDelimiter();
        }
        protected internal void ElementDelimiter(char d)
        {
            if (this.state == 0)
            {
                this.GetDelimiters().SetElementDelimiter(d);
            }
        }
        protected internal char SegmentDelimiter()
        {
            return this.GetDelimiters().GetSegmentDelimiter();
        }
        protected internal void SegmentDelimiter(char d)
        {
            if (this.state == 0)
            {
                this.GetDelimiters().SetSegmentDelimiter(d);
            }
        }
        protected internal char RepetitionChar()
        {
            return this.GetDelimiters().GetRepetitionChar();
        }
        protected internal void RepetitionChar(char d)
        {
            if (this.state == 0)
            {
                this.GetDelimiters().SetRepetitionChar(d);
            }
        }
        protected internal char ReleaseChar()
        {
            return this.GetDelimiters().GetReleaseChar();
        }
        protected internal void ReleaseChar(char d)
        {
            if (this.state == 0)
            {
                this.GetDelimiters().SetReleaseChar(d);
            }
        }
        private string GetSyntaxVersion()
        {
            if (base.GetEdiStandard() == 1)
            {
                return ((EdifactStandard)this.GetWriter()).GetVersionText();
            }
            return "1";
        }
        private void SetSyntaxVersion(string d)
        {
            if (base.GetEdiStandard() == 1)
            {
                ((EdifactStandard)this.GetWriter()).SetVersion(d);
            }
        }
        /// <summary>
        /// Does nothing once a level is open, so only the outermost start call opens output. In
        /// mode 0 an existing file is refused with error 306. A stream created here is owned and
        /// closed by CloseOutput; a stream already present is closed there only when
        /// CloseStreamAfterInterchange is set.
        /// </summary>
        private void OpenOutput()
        {
            if (this.state != 0)
            {
                return;
            }
            if (this.outputPath.Length > 0 && this.FileWriteMode() == 0 && EdiHelper.FileExists(this.outputPath))
            {
                throw new EdiException(306, "File \"" + this.outputPath + "\" exists and FileWriteMode is not set to overwrite or append.");
            }
            // Counters and header segments restart for each new output.
            this.ResetCounters();
            this.ownsOutput = false;
            if (this.output == null)
            {
                if (this.outputPath.Length > 0)
                {
                    try
                    {
                        this.output = new FileByteStream(this.outputPath, (this.FileWriteMode() == 2));
                    }
                    catch (System.IO.FileNotFoundException d)
                    {
                        throw new EdiException(306, "An I/O exception has occurred: " + EdiException.DescribeException(d));
                    }
                }
                else if (!this.useNullStream)
                {
                    this.output = new MemoryOutputStream();
                }
                this.ownsOutput = true;
            }
            else
            {
                this.ownsOutput = this.closeStreamAfterInterchange;
            }
        }
        /// <summary>
        /// Ends any open levels, flushes the stream and, when the stream is owned, copies a memory
        /// stream's bytes into outputBuffer before closing it. An IOException becomes EdiException
        /// 306.
        /// </summary>
        private void CloseOutput()
        {
            // EndInterchange and TransactionOnly EndTransaction call this after setting state to
            // 0, so there it does nothing; when called from CloseOnDemand it ends the open levels
            // first.
            this.CloseToState(0);
            try
            {
                if (this.output != null)
                {
                    this.output.Flush();
                    if (this.ownsOutput)
                    {
                        if (this.output is MemoryOutputStream)
                        {
                            this.outputBuffer.Append(((MemoryOutputStream)this.output).ToArray());
                        }
                        this.output.Close();
                        this.output = null;
                    }
                }
            }
            catch (System.IO.IOException)
            {
                throw new EdiException(306, "Error writing data.");
            }
        }
        /// <summary>
        /// Ends levels innermost first until state is at most d. For example, from 3 with d = 1 it
        /// ends the transaction and then the group, unless the transaction returns straight to
        /// level 1.
        /// </summary>
        private void CloseToState(int d)
        {
            while (this.state > d)
            {
                this.CloseCurrentLevel();
            }
        }
        private void EnsureSegment()
        {
            if (this.currentSegment == null)
            {
                throw new EdiException(1010, "A new segment must be started before writing elements or components to it.");
            }
        }
        /// <summary>
        /// Writes the pending segment and ends the level named by state; level 0, or any other
        /// value, returns without a change.
        /// </summary>
        private void CloseCurrentLevel()
        {
            this.WriteCurrentSegment();
            switch (this.state)
            {
                default:
                    {
                        return;
                    }
                case 1:
                    {
                        this.EndInterchange();
                        return;
                    }
                case 2:
                    {
                        this.EndFunctionalGroup();
                        return;
                    }
                case 3:
                    {
                        this.EndTransaction();
                        return;
                    }
            }
        }
        /// <summary>
        /// Serializes the pending segment, if there is one, in the form chosen by the standard
        /// number, sends the bytes to the output and the event sink, and appends the suffix. The
        /// finally block always clears the segment and element indices, so a segment that fails is
        /// discarded rather than retried.
        /// </summary>
        private void WriteCurrentSegment()
        {
            System.Text.StringBuilder d = new System.Text.StringBuilder();
            string j = "";
            int z = 0;
            try
            {
                if (this.currentSegment != null)
                {
                    // Header segments have their control numbers checked before output.
                    this.ProcessHeaderSegment();
                    // Validation runs only when the base strictness is non-zero; cross-field
                    // checks also need CrossFieldValidationEnabled.
                    if (base.GetStrictness() != 0)
                    {
                        this.currentSegment.SetDatatypeValidation(this.GetEdiStandard());
                        this.currentSegment.Validate(this, true);
                        if (this.GetStrictness())
                        {
                            this.currentSegment.ValidateCrossField(this);
                        }
                    }
                    if (base.GetEdiStandard() == 2)
                    {
                        // The XML writer takes the suffix as text: 1 is CR, 2 is LF, and any other
                        // non-zero value is CRLF.
                        if (this.segmentSuffix == 1)
                        {
                            j = "\r";
                        }
                        else if (this.segmentSuffix == 2)
                        {
                            j = "\n";
                        }
                        else if (this.segmentSuffix != 0)
                        {
                            j = "\r\n";
                        }
                        EdiXmlWriter aa = (EdiXmlWriter)this.GetWriter();
                        aa.SetAnnotationMode(this.GetXmlCommentMode());
                        aa.WriteNode(this.currentSegment, j, this.IncludeEmptyElements(), this.GetVersionName(), d);
                    }
                    else if (base.GetEdiStandard() == 6)
                    {
                        ((X12Reader)this.GetWriter()).WriteNodeTree(this.currentSegment, this.IncludeEmptyElements(), this.GetVersionName(), d, this.jsonWriter);
                    }
                    else
                    {
                        if (base.GetEdiStandard() == 5)
                        {
                            // For standard 5, tag FHS at level 1, BHS at level 2 or MSH at level 3
                            // passes 1 to AppendTo instead of 0.
                            if ((this.state == 1 && EdiHelper.SameText(this.currentSegment.GetTag(), "FHS")) || (this.state == 2 && EdiHelper.SameText(this.currentSegment.GetTag(), "BHS")) || (this.state == 3 && EdiHelper.SameText(this.currentSegment.GetTag(), "MSH")))
                            {
                                z = 1;
                            }
                        }
                        this.currentSegment.AppendTo(this.GetDelimiters(), z, this.IncludeEmptyElements(), d);
                    }
                    // Encodes using the charset named by Encoding, which is "ascii" by default.
                    byte[] ab = StringUtil2.GetBytes(d.ToString(), this.Encoding());
                    if (this.output != null)
                    {
                        this.output.Write(ab);
                    }
                    this.SendBytes(ab);
                    this.currentSegment = null;
                    // The JSON form (standard 6) gets no line suffix here.
                    if (base.GetEdiStandard() != 6)
                    {
                        this.WriteSegmentSuffix();
                    }
                }
            }
            catch (System.IO.IOException ac)
            {
                throw EdiHelper.WrapIOException(ac);
            }
            finally
            {
                this.currentSegment = null;
                this.elementIndex = 0;
                this.componentIndex = -1;
                this.subComponentIndex = -1;
            }
        }
        private void ProcessHeaderSegment()
        {
            // Compared by reference, so only the segments created by the start calls count as
            // headers.
            if (this.currentSegment == this.interchangeHeader || this.currentSegment == this.groupHeader || this.currentSegment == this.transactionHeader)
            {
                this.GetWriter().ValidateControlNumber(this.currentSegment);
            }
        }
        /// <summary>
        /// Makes d the pending segment, starting at element 0 with no open element, and stamps it
        /// with the next running index.
        /// </summary>
        private void BeginSegment(EdiSegment d)
        {
            this.currentSegment = d;
            this.subComponentIndex = -1;
            this.componentIndex = -1;
            this.elementIndex = 0;
            this.elementOpen = false;
            d.SetIndex(segmentIndex++);
        }
        /// <summary>
        /// Raw text such as the header or XML tags skips segment formatting but is still followed
        /// by the suffix.
        /// </summary>
        private void WriteText(string d)
        {
            byte[] j = StringUtil2.GetBytes(d, this.Encoding());
            this.WriteRaw(j, 0, j.Length);
        }
        /// <summary>
        /// Writes z bytes from offset j to the output, while the event sink receives the whole
        /// array d; null or empty input writes nothing, not even a suffix.
        /// </summary>
        private void WriteRaw(byte[] d, int j, int z)
        {
            try
            {
                if (d != null && z > 0)
                {
                    if (this.output != null)
                    {
                        this.output.Write(d, j, z);
                    }
                    this.SendBytes(d);
                    this.WriteSegmentSuffix();
                }
            }
            catch (System.IO.IOException aa)
            {
                throw EdiHelper.WrapIOException(aa);
            }
        }
        /// <summary>
        /// For example, segmentSuffix 3 writes CRLF, and 0 returns without writing anything.
        /// </summary>
        private void WriteSegmentSuffix()
        {
            byte[] d;
            if (this.segmentSuffix == 1)
            {
                d = StringUtil2.GetBytes("\r", this.Encoding());
            }
            else if (this.segmentSuffix == 2)
            {
                d = StringUtil2.GetBytes("\n", this.Encoding());
            }
            else if (this.segmentSuffix != 0)
            {
                d = StringUtil2.GetBytes("\r\n", this.Encoding());
            }
            else
            {
                return;
            }
            if (this.output != null)
            {
                this.output.Write(d);
            }
            this.SendBytes(d);
        }
        /// <summary>
        /// Errors reach the caller only through the event sink; with no sink they are dropped.
        /// </summary>
        public override void OnError(int d, string j)
        {
            if (this.eventSink != null)
            {
                this.eventSink.OnError(d, j);
            }
        }
        /// <summary>
        /// Forwards to ReportMessage, passing d, j, z, aa, ac, ad and ae and leaving out ab, af and
        /// ag.
        /// </summary>
        public override void WriteSegment(int d, string j, int z, string aa, string ab, string ac, string ad, int ae, int af, int ag)
        {
            this.ReportMessage(d, j, z, aa, ac, ad, ae);
        }
        public virtual void ReportMessage(int d, string j, int z, string aa, string ab, string ac, int ad)
        {
            if (this.eventSink != null)
            {
                this.eventSink.ReportMessage(d, j, z, aa, ab, ac, ad);
            }
        }
        /// <summary>
        /// Every byte written, including suffixes and raw text, is echoed to the sink's OnData.
        /// </summary>
        public virtual void SendBytes(byte[] d)
        {
            if (this.eventSink != null)
            {
                this.eventSink.OnData(d);
            }
        }
    }
}
