/*
 * Rewrites delimited or fixed-width text. Inserts write rows straight to an output stream. Updates
 * and deletes read the whole input, parse it, and copy each row to the output either changed,
 * unchanged or left out. Initialize must run first: it builds the settings item, the parser and
 * the charset converter, and opens the streams. Every operation then goes through initResultSet,
 * which creates one encoder on first use and keeps it. While reading, the parser holds this object
 * as its IMessageSink. SinkMessage collects fields and ClearMessages turns each finished row into
 * a WriteMutation for the encoder. CommitFiles closes everything and, for updates and deletes,
 * runs its steps on the input and output URIs.
 */
namespace OAuthClient
{
    using System;
    using System.Text;


    internal class DelimitedFileProcessor : IMessageSink
    {

        // input stream
        protected internal IDataStream inputStream;

        // output stream
        protected internal IDataStream outputStream;

        // settings handed to the encoder
        protected internal MelmeTro.MIRORELItem itemSettings;

        // does the input start with a header row?
        private bool isHeaderEncoded = true;

        // encoder to use
        private IRecordSink2 encoder;

        /// <summary>
        /// Set by the latest initResultSet. ClearMessages stamps it on each data row, and
        /// CommitFiles skips its URI steps when it is Insert.
        /// </summary>
        private WriteMutation.MutationType mutationType;

        // key values to update or delete on
        private ItemList<string> outputColumns;

        // new column values for each key value
        private VariableDictionary<string, VariableDictionary<string, string>> updateMapping;

        // parser for the contents of the input stream
        private CsvParser tokenizer;

        // charset conversion
        private EncodingConverter utf8;

        // name of the key column
        private string keyColumnName = null;

        // add a row number column if GenerateKey = "True".
        private bool generateKey;

        // FixedLength is specified as the delimiter
        private bool useFixedWidthFields;

        // field widths if FixedLength is specified as the delimiter
        private int[] fieldWidths;

        // exception, if thrown, is passed along at the end of processing.
        protected internal MelmeTro.MIRORELException lastError;

        // a failed flush on close (the operation closes before CommitFiles closes again), thrown
        // by CommitFiles rather than replace the input with incomplete output.
        private MelmeTro.MIRORELException closeError;

        // named parameters coming through from the command...
        protected internal MelmeTro.MIRORELContext context;

        public void Initialize(MelmeTro.MIRORELItem props)
        {
            // The encoders are built from this item, not from props, so the HDR and
            // StartWithNewLine settings chosen below must be written here.
            this.itemSettings = ItemFactory.CreateEmptyItem();

            StringUtil2.Ji(props, this.itemSettings, false);

            var delim = StringUtil2.kq(props.GetAttr("delimiter"), ",");

            if (StringUtil2.kC(delim, "FixedLength"))
            {
                useFixedWidthFields = true;
            }

            // The parser gets only the first character of the delimiter text, plus this object as
            // its IMessageSink, so a multi-character delimiter is cut to one character.
            tokenizer = new CsvParser(this, delim[0]);
            // Set the property for the output stream...
            var charset = StringUtil2.kq(props.GetAttr("Encoding"), StringUtil2.kq(props.GetAttr("Charset"), "UTF-8"));

            utf8 = new EncodingConverter(charset);

            // HDR says whether the input's first row holds column names. When it does not,
            // ClearMessages names the columns Col0, Col1 and so on.
            isHeaderEncoded = StringUtil2.kd(props.GetAttr("HDR"), true);
            generateKey = StringUtil2.kd(props.GetAttr("GenerateKey"), false);

            var inputStreamURI = props.GetAttr("InputStreamURI");
            var outputStreamURI = props.GetAttr("OutputStreamURI");

            // getLastChar returns the output's final byte, or 0 when it can't be read. A final
            // byte other than CR (13) or LF (10) means an appended row would join the last line,
            // so the encoder is told to open with a line break. For example, a file ending in x
            // gets StartWithNewLine.
            byte lastChar = getLastChar(outputStreamURI);
            if (lastChar != 13 && lastChar != 10 && lastChar != 0)
            {
                this.itemSettings.SetAttr("StartWithNewLine", "True");
            }

            // initialize the streams - either from a stream or from a string
            InitializeStreams(inputStreamURI, outputStreamURI);

            // In cases of append operation to file append to the end of the file in the stream
            try
            {
                // A positive result from StringUtil2.cc on the output URI turns the header row off
                // so appended data does not repeat it. Exceptions from that check are ignored and
                // leave HDR as it was.
                if (StringUtil2.cc(outputStreamURI) > 0L)
                {
                    this.itemSettings.SetAttr("HDR", "False");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A null hdr makes a full-row mutation that writes only a header line from columns. A
        /// non-null hdr writes its values as a data row at offset 0. An empty hdr makes Build
        /// throw, because an empty value list counts as none.
        /// </summary>
        public void Insert(ItemList<string> columns, ItemList<string> hdr)
        {
            writeHeaders(columns, hdr, hdr == null);
        }

        private void writeHeaders(ItemList<string> columns, ItemList<string> hdr, bool isInsert)
        {
            initResultSet(null, WriteMutation.MutationType.Insert, false);
            appendToDatabaseRow(columns, hdr, isInsert, 0);
        }

        private void appendToDatabaseRow(ItemList<string> row, ItemList<string> @out, bool isInsert, int colCount)
        {
            /* write a database Row */
            WriteMutation mutationRow = WriteMutation.WriteMutationBuilder.Create().SetFullRow(isInsert).SetColumnNames(row).SetValues(@out).SetOperation(WriteMutation.MutationType.Insert).SetValueOffset(colCount).Build();
            encoder.Encode(mutationRow);
        }

        /// <summary>
        /// The -1 index makes ClearMessages find the key column by searching the headers for
        /// keyColumnValue on the first data row.
        /// </summary>
        public void Update(string keyColumnValue, ItemList<string> keys, VariableDictionary<string, VariableDictionary<string, string>> updateMapping)
        {
            keyColumnName = keyColumnValue;
            PrepareUpdate(-1, keys, updateMapping);
        }

        /// <summary>
        /// keyIndex is either a fixed column position or -1 for a lookup by name. updateMapping is
        /// keyed by the lower-cased key value, then by the lower-cased column name, and gives the
        /// new text. The whole input is read and rewritten before this returns.
        /// </summary>
        public void PrepareUpdate(int keyIndex, ItemList<string> keys, VariableDictionary<string, VariableDictionary<string, string>> updateMapping)
        {
            keyColumnNumber = keyIndex;
            initResultSet(keys, WriteMutation.MutationType.Update, true);

            this.itemSettings.SetAttr("HDR", "FALSE");
            this.updateMapping = updateMapping;

            doUpdateReading();
        }

        public void Delete(string keyColumnValue, ItemList<string> keys)
        {
            keyColumnName = keyColumnValue;
            PrepareDelete(-1, keys);
        }

        /// <summary>
        /// With a null updateMapping, ClearMessages adds no new values. The encoder then writes
        /// back only rows whose key is not among keys, so matching rows are dropped.
        /// </summary>
        public void PrepareDelete(int keyIndex, ItemList<string> keys)
        {
            keyColumnNumber = keyIndex;
            initResultSet(keys, WriteMutation.MutationType.Delete, true);
            itemSettings.SetAttr("HDR", "FALSE");
            updateMapping = null;
            doUpdateReading();
        }

        /// <summary>
        /// checkStream comes first so nothing is built before InitializeStreams has run. A null
        /// keys list becomes empty, and only updates and deletes insist on an input stream.
        /// </summary>
        private void initResultSet(ItemList<string> keys, WriteMutation.MutationType mutationType, bool requireStream)
        {

            checkStream();
            setOutputColumns(keys);
            createEncoder();

            this.mutationType = mutationType;

            if (requireStream)
            {
                if (inputStream == null)
                {
                    throw new MelmeTro.MIRORELException("300", "InputStream required for updates and deletes");
                }
            }
        }

        /// <summary>
        /// The encoder is made once and kept, so SetFixedLengths must be called before the first
        /// operation. The fixed-width encoder stores the fieldWidths array it receives here.
        /// </summary>
        private void createEncoder()
        {
            if (encoder == null)
            {
                if (useFixedWidthFields)
                {
                    encoder = new FixedLengthEncoder(outputStream, itemSettings, fieldWidths);
                }
                else
                {
                    encoder = new DelimitedTextEncoder(outputStream, itemSettings);
                }
            }
        }

        /// <summary>
        /// Feeds the input to the parser in chunks of up to 1024 bytes, each converted by the
        /// charset converter, until nwv returns 0 or less. Conversion or parse failures are
        /// rethrown at once as code 300. Encode failures from the row callbacks are only stored in
        /// lastError.
        /// </summary>
        private void doUpdateReading()
        {
            var buff = new byte[1024];
            int bytesRead = 0;
            while ((bytesRead = inputStream.nwv(buff)) > 0)
            {
                try
                {
                    tokenizer.WriteCharBuffer(utf8.E(buff, 0, bytesRead));
                }
                catch (Exception ex)
                {
                    throw new MelmeTro.MIRORELException("300", StringUtil2.wZ(ex));
                }
            }

            try
            {
                // Errors from CloseText are ignored. lastError, set by ClearMessages or
                // onRowHeaders, is not cleared here, so a stored row error surfaces once the whole
                // input has been read.
                tokenizer.CloseText();
            }
            catch (Exception)
            {
            }

            if (this.lastError != null)
            {
                throw this.lastError;
            }
        }

        /// <summary>
        /// The output URI is checked before anything is opened. The input is opened only when
        /// StringUtil2.Tk does not flag inFile, so an insert-only run needs no input. Any open
        /// failure becomes a code 300 exception with the text from StringUtil2.wZ.
        /// </summary>
        protected internal virtual void InitializeStreams(string inFile, string outFile)
        {
            if (StringUtil2.Tk(outFile))
            {
                throw new MelmeTro.MIRORELException("300", "Invalid output URI, null or empty.");
            }
            try
            {
                if (!StringUtil2.Tk(inFile))
                {
                    inputStream = StreamSourceFactory.OpenSource(inFile, false);
                }
                outputStream = StreamSourceFactory.OpenSource(outFile, true);
            }
            catch (Exception e)
            {
                throw new MelmeTro.MIRORELException("300", StringUtil2.wZ(e));
            }
        }

        /// <summary>
        /// Close records a finish failure instead of throwing, and that failure stops this method
        /// before the URI steps run. Inserts end after closing because they wrote straight to the
        /// output.
        /// </summary>
        public virtual void CommitFiles()
        {
            Close();
            if (closeError != null)
            {
                throw closeError;
            }
            if (mutationType != WriteMutation.MutationType.Insert)
            {
                StringUtil2.ch(itemSettings.GetAttr("InputStreamURI"));
                StringUtil2.i(itemSettings.GetAttr("OutputStreamURI"), itemSettings.GetAttr("InputStreamURI"));
                if (StringUtil2.cT(itemSettings.GetAttr("OutputStreamURI")))
                {
                    StringUtil2.ch(itemSettings.GetAttr("OutputStreamURI"));
                }
            }
        }


        /// <summary>
        /// Opens the file with mode r, positions one byte before the length reported by B, and
        /// reads that byte. Any failure returns 0, which Initialize treats like a line break. The
        /// handle is closed in finally, with close errors ignored.
        /// </summary>
        private byte getLastChar(string streamURI)
        {
            FileHandle f = null;
            byte[] lastChar = new byte[1];
            try
            {
                f = new FileHandle(streamURI, "r");
                f.c(f.B() - 1L);
                f.E(lastChar);
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                if (f != null)
                {
                    try
                    {
                        f.q();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return lastChar[0];

        }


        private void setOutputColumns(ItemList<string> outputColumns)
        {

            if (outputColumns == null)
            {
                outputColumns = new ItemList<string>();
            }
            this.outputColumns = outputColumns;
        }

        private void checkStream()
        {
            if (outputStream == null)
            {
                throw new MelmeTro.MIRORELException("300", "You need to call initializeStreams first.");
            }
        }

        /// <summary>
        /// The encoder is finished before On is called on the input. The output is handled in its
        /// own try, so it still runs when finishing fails. Only the first block's error is kept, in
        /// closeError; output errors are dropped.
        /// </summary>
        public void Close()
        {
            try
            {
                if (encoder != null)
                {
                    encoder.Finish();
                }
                if (inputStream != null)
                {
                    inputStream.On();
                }
            }
            catch (Exception ex)
            {
                closeError = ex as MelmeTro.MIRORELException ?? new MelmeTro.MIRORELException("300", StringUtil2.wZ(ex));
            }
            try
            {
                if (outputStream != null)
                {
                    outputStream.On();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A parsed field goes to headers while the header row is still expected, otherwise to
        /// currentRow. With GenerateKey, each row's first field is preceded by an extra column:
        /// RowNumber in the header, otherwise the current numRows. A header a,b followed by a row
        /// 1,2 gives [RowNumber,a,b] and [1,1,2].
        /// </summary>
        public void SinkMessage(string columnName)
        {
            var list = isHeaderEncoded ? headers : currentRow;
            if (generateKey && firstColumn)
            {
                list.Add(isHeaderEncoded ? "RowNumber" : numRows.ToString());
                firstColumn = false;
            }
            list.Add(columnName);
        }

        /// <summary>
        /// Ends a parsed row. Without an input header, the first row's field count supplies the
        /// names Col0 to ColN-1 (with GenerateKey the row-number column is Col0), and that row then
        /// carries on as data. With a header, the first row only produces the header line.
        /// </summary>
        public void ClearMessages()
        {
            firstColumn = true;
            if (readLists && !isHeaderEncoded)
            {
                for (int i = 0; i < currentRow.yC(); i++)
                {
                    headers.Add("Col" + i);
                }
                readLists = false;
            }

            if (readLists)
            {
                onRowHeaders();
                return;
            }

            var startAtColumnValue = generateKey ? 1 : 0;

            // numRows starts at 1 and rises only for data rows, after SinkMessage has used it, so
            // the first data row is numbered 1 and the next 2.
            numRows++;

            // The key column is looked up by name once, on the first data row, and then kept. If
            // no header matches keyColumnName, column 0 is used, which with GenerateKey is the
            // row-number column.
            if (keyColumnNumber == -1)
            {
                for (int i = 0; i < headers.yC(); i++)
                {
                    if (StringUtil2.kC(headers.bf(i), keyColumnName))
                    {
                        keyColumnNumber = i;
                        break;
                    }
                }
                keyColumnNumber = keyColumnNumber == -1 ? 0 : keyColumnNumber;
            }

            // The row as read becomes the key values, the keys list becomes the selector set, and
            // the offset keeps the generated row number out of the output. ShouldProcess later
            // decides whether the new or the original values are written.
            var mutationRow = WriteMutation.WriteMutationBuilder.Create().SetOperation(mutationType).SetValueOffset(startAtColumnValue).SetKeyIndex(keyColumnNumber).SetKeyColumns(currentRow).SetKeyIndexColumns(outputColumns);

            // Only updates have a mapping. A column gets the mapped text when updateMapping holds
            // the lower-cased key value and, under it, the lower-cased column name; otherwise it
            // keeps its original field. Example: key value A7 and column Price look up
            // updateMapping[a7][price].
            if (updateMapping != null)
            {
                for (int i = 0; i < headers.yC(); i++)
                {
                    var colName = headers.bf(i);
                    var colUpdated = false;

                    string key = currentRow.bf(keyColumnNumber).ToLower();

                    if (updateMapping.ContainsKey(key))
                    {
                        var tableCols = updateMapping.N(key);
                        if (tableCols.ContainsKey(colName.ToLower()))
                        {
                            mutationRow.AddValue(colName, tableCols.N(colName.ToLower()));
                            colUpdated = true;
                        }
                    }
                    if (!colUpdated)
                    {
                        mutationRow.AddValue(colName, currentRow.bf(i));
                    }
                }
            }

            currentRow.Clear();
            // Encode errors are kept in lastError so parsing can continue. These include the one
            // ShouldProcess throws when a row has no field at the key index. doUpdateReading
            // throws the last one after the input ends.
            try
            {
                encoder.Encode(mutationRow.Build());
            }
            catch (MelmeTro.MIRORELException ex)
            {
                this.lastError = ex;
            }
        }

        /// <summary>
        /// Switches SinkMessage over to data rows, then writes the header line as a full-row insert
        /// with one null value per header. With GenerateKey, the offset of 1 leaves RowNumber out
        /// of the written header. A failure is stored in lastError instead of thrown.
        /// </summary>
        private void onRowHeaders()
        {
            isHeaderEncoded = false;
            readLists = false;

            try
            {
                using (ItemEnumerator<string> it = headers.a())
                {
                    while (it.MoveNext())
                    {
                        var colName = it.Current;
                        currentRow.Add(null);
                    }
                }

                appendToDatabaseRow(headers, currentRow, true, generateKey ? 1 : 0);
                currentRow.Clear();
            }
            catch (MelmeTro.MIRORELException re)
            {
                lastError = re;
            }
        }


        /// <summary>
        /// One width per output column, counted in characters. They take effect only if set before
        /// the encoder is created.
        /// </summary>
        public void SetFixedLengths(int[] mFieldWidth)
        {
            this.fieldWidths = mFieldWidth;
        }

        public void SetContext(MelmeTro.MIRORELContext namedParameters)
        {
            this.context = namedParameters;
        }


        // still expecting the header row?
        private bool readLists = true;

        // headers
        private ItemList<string> headers = new ItemList<string>();

        // the current row...
        private ItemList<string> currentRow = new ItemList<string>();

        // position of the key column
        private int keyColumnNumber = -1;

        // to handle generateKey = true
        private bool firstColumn = true;

        // numRows for outputting the row number
        private int numRows = 1;
    }
}
