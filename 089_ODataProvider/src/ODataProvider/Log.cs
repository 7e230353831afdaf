/*
 * Exposes a change log as a forward-only result set. Each row of an inner result set supplies an
 * "xid" value and a "data" string. A ChangeLogParser turns the data string into a queue of
 * ChangeRecords, and Next serves those records one at a time. The result set's metadata is the
 * caller's columns followed by an xid column and, when any key column exists, a _cdatasync_deleted
 * flag. The constructor copies that metadata into the parser's Columns, and both parsers size
 * every record's Values from it. This is why extra slots exist for Next to fill in. Two parsers
 * are provided: one reads a line-oriented "INSERT:/UPDATE:/DELETE:/COMMIT" text format, and the
 * other reacts to JSON reader callbacks according to nesting depth.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// This result set only moves forward: Previous and Absolute always return false.
    /// </summary>
    internal class ReplicationResultSet : IResultSet
    {
        /// <summary>
        /// If this is null, Next returns false at once. Close closes it when it is non-null.
        /// </summary>
        public EvdeFen.Sql.IResultSet innerResultSet;

        /// <summary>
        /// This is the record that GetValue reads. It is replaced by each successful Next.
        /// </summary>
        public ChangeRecord currentRecord;

        public ChangeLogParser logParser;
        private IDataStatement statement;
        public ReplicationResultSet(ColumnInfo[] columns, ColumnInfo[] keyColumns, IDataStatement innerstmt, IResultSet innerresult, ChangeLogParser parser)
        {
            // hasKeys becomes true if any entry in keyColumns reports GetIsKey. Only then is the
            // deleted-flag column added and filled.
            foreach (ColumnInfo col in keyColumns) {
                if (col.GetIsKey()) {
                    hasKeys = true;
                    break;
                }
            }
            // There is one slot per column, plus one for xid, plus one for the deleted flag when
            // keys exist. With 3 columns and a key, the slots are 0-2 for data, 3 for xid and 4
            // for the flag.
            MetaInfo[] tmpMetadata = new MetaInfo[hasKeys ? columns.Length + 2 : columns.Length + 1];
            // columns must not be empty, because columns[0] also supplies the catalog, schema and
            // table of the extra columns.
            int ordinal = columns[0].GetOrdinal();
            for (int i = 0; i < columns.Length; i++)
            {
                tmpMetadata[i] = new EvdeFen.Sql.MetaInfo(
                columns[i].GetOrdinal(),
                columns[i].GetCatalogName(),
                columns[i].GetSchemaName(),
                columns[i].GetTableName(),
                columns[i].GetTableName(),
                columns[i].GetColumnName(),
                columns[i].GetColumnName(),
                columns[i].GetDataType(),
                columns[i].GetBinaryDataType(),
                columns[i].GetColumnSize(),
                columns[i].GetPrecision(),
                columns[i].GetScale(),
                false,
                false,
                false,
                true,
                false,
                false,
                false,
                columns[i].GetDescription(),
                columns[i].GetReference(),
                EvdeFen.Sql.InfoUtilities.GetExtraInfo(columns[i]));
                // This keeps the highest ordinal seen so the extra columns are numbered after it.
                // Ordinals 1, 5 and 3 give xid ordinal 6 and deleted ordinal 7.
                ordinal = columns[i].GetOrdinal() > ordinal ? columns[i].GetOrdinal() : ordinal;
            }
            // xidIndex is both the metadata position and the Values position where Next writes the
            // xid.
            xidIndex = columns.Length;
            // The xid column is typed as DbType.String with size 10.
            tmpMetadata[xidIndex] = new EvdeFen.Sql.MetaInfo(
                ordinal + 1,
                columns[0].GetCatalogName(), 
                columns[0].GetSchemaName(), 
                columns[0].GetTableName(), 
                columns[0].GetTableName(), 
                "xid", 
                "xid", 
                (int)DbType.String, 
                0, 
                10, 
                0, 
                0, 
                false, false, false, true, false, false, false, "", null, null);
            if (hasKeys) {
                // The flag sits right after xid and is typed as DbType.Boolean.
                deletedFlagIndex = columns.Length + 1;
                tmpMetadata[deletedFlagIndex] = new EvdeFen.Sql.MetaInfo(
                    ordinal + 2, 
                    columns[0].GetCatalogName(), 
                    columns[0].GetSchemaName(), 
                    columns[0].GetTableName(), 
                    columns[0].GetTableName(), 
                    "_cdatasync_deleted", 
                    "_cdatasync_deleted", 
                    (int)DbType.Boolean, 
                    0, 
                    5, 
                    0, 
                    0, 
                    false, false, false, true, false, false, false, "", null, null);
            }
            metadata = tmpMetadata;
            statement = innerstmt;
            innerResultSet = innerresult;
            logParser = parser;
            // This must happen before any ParseLog call. Records are sized from Columns, so Values
            // has room for xidIndex and deletedFlagIndex.
            logParser.Columns = metadata;

        }

        public bool Previous()
        {
            return false;
        }

        /// <summary>
        /// This loops with goto instead of recursion. It refills the queue from the next inner row
        /// when the queue is empty, then skips records that must not be served.
        /// </summary>
        public bool Next()
        {
            if (innerResultSet == null)
            {
                return false;
            }
            ChangeRecord next = new ChangeRecord();
            nextRecord:
            if (nextRows == null || nextRows.Count == 0) {
                if (innerResultSet.Next()) {
                    // Source positions are resolved once, on the first inner row, by looking up
                    // the names "xid" and "data" through ColumnSet.d.
                    if (xidSourceIndex < 0 || dataSourceIndex < 0) {
                        ColumnSet map = new ColumnSet(innerResultSet.GetMetadata());
                        xidSourceIndex = map.d("xid", null);
                        dataSourceIndex = map.d("data", null);
                    }
                    string raw = (string)innerResultSet.GetValue(dataSourceIndex);
                    nextRows = logParser.ParseLog(raw);
                    // A data string that yields no records, such as a test-decoding entry with no
                    // tuple data, moves straight on to the next inner row.
                    if (nextRows.Count == 0) {
                        goto nextRecord;
                    }
                }
            }
            // The inner result set is exhausted and nothing is queued.
            if (nextRows == null || nextRows.Count == 0) {
                return false;
            }

            next = nextRows.Dequeue();
            // The xid comes from the inner row currently positioned, so every record parsed from
            // one data string gets the same xid.
            next.Values[xidIndex] = innerResultSet.GetValue(xidSourceIndex);
            if (hasKeys) {
                // A record of Kind 2 (delete) sets the flag to true, and any other kind sets it to
                // false.
                next.Values[deletedFlagIndex] = next.Kind == 2;
            }
            // Without keys, only kinds 0, 1 and 4 are served. Deletes are skipped because they
            // have no flag column to mark them.
            if (!hasKeys && next.Kind != 0 && next.Kind != 1 && next.Kind != 4) {
                goto nextRecord;
            }
            // Kind 3 records are skipped whether or not keys exist.
            if (next.Kind == 3) {
                goto nextRecord;
            }
            // Commit records (Kind 4) are still returned as rows but are counted only for
            // Wal2JsonParser. For example, with the text parser, an insert followed by a commit
            // yields two rows and a count of 1.
            if (next.Kind != 4 || logParser is Wal2JsonParser) {
                rowsAffected++;
            }
            currentRecord = next;
            return true;
        }
        
        public bool Absolute(int arg0)
        {
            return false;
        }

        /// <summary>
        /// Each close is attempted on its own, with exceptions swallowed, so the statement is still
        /// closed if closing the result set throws.
        /// </summary>
        public void Close()
        {
            if (innerResultSet != null) {
                try
                {
                    innerResultSet.Close();
                }
                catch (Exception) { }
            }
            if (statement != null) {
                try {
                    statement.Close();
                } catch (Exception) { }
            }
        }

        public EvdeFen.Sql.ColumnInfo[] GetMetadata()
        {
            // The array itself is returned, including the xid and deleted-flag entries.
            EvdeFen.Sql.ColumnInfo[] value = metadata;
            return value;
        }

        public object GetValue(int i)
        {
            // Each value is converted to the DbType recorded for its column in the metadata.
            return GetValue(i, metadata[i].GetDataType());
        }

        public ValueConverter2 converter = new ValueConverter2();

        /// <summary>
        /// This needs a successful Next first, because currentRecord is read directly. A null
        /// stored value is returned as null for every type.
        /// </summary>
        public object GetValue(int i, int type)
        {
            object raw = currentRecord.Values[i];
            if (raw == null) {
                return null;
            }
            switch (type) {
                case (int)DbType.Int16:
                    // Int16 is read as an int and then narrowed to short.
                    return (short)converter.GetValueAsInt(raw, 0);
                case (int)DbType.Int32:
                    return converter.GetValueAsInt(raw, 0);
                case (int)DbType.Int64:
                    return converter.GetValueAsLong(raw, 0L);
                case (int)DbType.Decimal:
                case (int)DbType.VarNumeric:
                    if (raw is string) {
                        // Decimal text is trimmed of surrounding non-numeric characters before
                        // conversion, so "$12.50" reaches the converter as "12.50".
                        raw = TrimToNumber((string)raw);
                    }
                    return converter.GetValueAsDecimal(raw, decimal.Zero);
                case (int)DbType.Single:
                    return converter.GetValueAsFloat(raw, 0f);
                case (int)DbType.Double:
                    return converter.GetValueAsDouble(raw, 0d);
                case (int)DbType.String:
                case (int)DbType.StringFixedLength:
                    return converter.GetValueAsString(raw, null);
                case (int)DbType.Time:
                    return converter.K(raw, null);
                case (int)DbType.Date:
                case (int)DbType.DateTime:
                    return converter.GetValueAsMIRORELDateTime(raw, null);
                case (int)DbType.Boolean:
                    return converter.GetValueAsBoolean(raw, false);
                // Types not listed are returned exactly as stored in the record.
                default:
                    return raw;
            }
        }

        public int GetColumnCount()
        {
            if (metadata != null)
            {
                // The count includes the xid column and, when present, the deleted-flag column.
                return metadata.Length;
            }
            return 0;
        }

        public int GetRowsAffected()
        {
            // This counts the records Next has served, under the rule that it applies to commits.
            return rowsAffected;
        }

        /// <summary>
        /// Watchers are ignored; there is no paging.
        /// </summary>
        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }

        /// <summary>
        /// Removes leading and trailing characters that cannot belong to a number.
        /// Number may be an integer or a decimal.
        /// </summary>
        /// <param name="text">a string to parse.</param>
        /// <returns>a new string.</returns>
        public static string TrimToNumber(string text)
        {
            // The forward scan stops at the first sign, comma, period or digit. If none is found,
            // start ends at text.Length.
            int start = 0;
            for (bool loop = true; loop && start < text.Length; ) {
                switch (text[start]) {
                    case '+':
                    case ',':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        loop = false;
                        break;
                    default:
                        start++;
                        break;
                }
            }
            int end = text.Length - 1;
            // The backward scan stops at the last such character, but it never tests index 0. For
            // "$1,234.50 USD", start stops at 1 and end stops at 8.
            for (bool loop = true; loop && end > 0; ) {
                switch (text[end]) {
                    case '+':
                    case ',':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        loop = false;
                        break;
                    default:
                        end--;
                        break;
                }
            }
            // For an empty string, start is 0 and end is -1, so the range passed is 0 to 0.
            return StringUtil2.d(text, start, end + 1);
        }

        public string tag;

        /// <summary>
        /// This stays -1 until Next resolves the inner "xid" column on the first inner row.
        /// </summary>
        public int xidSourceIndex = -1;

        /// <summary>
        /// This stays -1 until Next resolves the inner "data" column on the first inner row.
        /// </summary>
        public int dataSourceIndex = -1;

        public int xidIndex = -1;

        public int deletedFlagIndex = -1;
        
        private bool hasKeys;

        private MetaInfo[] metadata;

        /// <summary>
        /// Records parsed but not yet served. With Wal2JsonParser this is the parser's own queue
        /// object, because that object is what ParseLog returns.
        /// </summary>
        private Queue<ChangeRecord> nextRows = new Queue<ChangeRecord>();

        /// <summary>
        /// Incremented by Next and reported by GetRowsAffected.
        /// </summary>
        private int rowsAffected = 0;

    }

    /// <summary>
    ///   Turns one raw log entry into change records.
    /// </summary>
    internal abstract class ChangeLogParser
    {
        /// <summary>
        /// This must be set before ParseLog. Both parsers create Values with Columns.Length slots
        /// and match names against these columns.
        /// </summary>
        public ColumnInfo[] Columns;

        /// <summary>
        /// The returned queue may be empty, and Next then moves on to the next log entry.
        /// </summary>
        public abstract Queue<ChangeRecord> ParseLog(string log);

        public abstract object ConvertValue(string text, string typeName);

        public ValueConverter2 converter = new ValueConverter2();
    }

    /// <summary>
    ///   A single change. Kind is 0 for insert, 1 for update, 2 for delete and 4 for commit.
    /// </summary>
    internal class ChangeRecord
    {
        public int Kind;

        public string Position;

        /// <summary>
        /// Values is indexed like the parser's Columns. Slots that no log field fills stay null.
        /// </summary>
        public object[] Values;
    }

    /// <summary>
    ///   Parses the plain-text output of the test_decoding plugin.
    /// </summary>
    internal class TestDecodingParser : ChangeLogParser
    {
        /// <summary>
        /// For non-COMMIT entries, this is passed to StringUtil2.d before the header is matched.
        /// COMMIT entries are tested without it.
        /// </summary>
        private int prefixLength;

        public TestDecodingParser(int prefixLength)
        {
            this.prefixLength = prefixLength;
        }

        /// <summary>
        /// Sends one character to the name buffer while a name is being read, and otherwise to the
        /// value buffer.
        /// </summary>
        private void Append(bool toName, char character, SqlStringBuilder name, SqlStringBuilder value)
        {
            if (toName)
            {
                name.OGI(character);
                return;
            }
            value.OGI(character);
        }

        /// <summary>
        /// Each entry yields at most one record. Fields are split on spaces outside quotes and
        /// brackets into name[type]:value triples. For example, "UPDATE: old-key: id[integer]:1
        /// new-tuple: id[integer]:2 name[text]:'a b'" stores ConvertValue("2", "integer") at id and
        /// "a b" at name, and ignores the old key.
        /// </summary>
        public override Queue<ChangeRecord> ParseLog(string log)
        {
            Queue<ChangeRecord> returns = new Queue<ChangeRecord>();
            ChangeRecord record = new ChangeRecord();
            int start;
            bool noTupleData = false;

            string headerINSERT = "INSERT: ";
            string headerUPDATE = "UPDATE: ";
            string headerDELETE = "DELETE: ";
            string headerCOMMIT = "COMMIT";

            // A commit is recognised before the prefix step and gets Kind 4 with every value left
            // null.
            if (log.StartsWith(headerCOMMIT)) {
                start = headerCOMMIT.Length;
                record.Kind = 4;
            } else {
                log = StringUtil2.d(log, prefixLength);
                if (log.StartsWith(headerINSERT)) {
                    start = headerINSERT.Length;
                    record.Kind = 0;
                } else if (log.StartsWith(headerUPDATE)) {
                    start = headerUPDATE.Length;
                    record.Kind = 1;
                } else if (log.StartsWith(headerDELETE)) {
                    start = headerDELETE.Length;
                    record.Kind = 2;
                } else {
                    // This is thrown outside the try block, so it is not wrapped in a
                    // ConnectorException.
                    throw new Exception("Unknown operation type, data: " + log);
                }
            }
            record.Values = new object[Columns.Length];
            // Maps each column name to its Values index so fields can be placed by name.
            KeyValueMap<string, int> names = new KeyValueMap<string, int>();
            if (record.Kind == 0 || record.Kind == 1 || record.Kind == 2) {
                bool inSingleQuotes = false;
                bool inDoubleQuotes = false;
                bool inBrackets = false;
                SqlStringBuilder name = new SqlStringBuilder();
                SqlStringBuilder value = new SqlStringBuilder();
                SqlStringBuilder type = new SqlStringBuilder();
                bool readingName = true;
                bool inOldKey = false;
                bool typeRead = false;
                bool valueQuoted = false;
                for (int i = 0; i < Columns.Length; i++) {
                    names.N(Columns[i].GetColumnName(), i);
                }
                try {
                    // The loop runs one step past the end, and that step flushes the last field.
                    for (int pos = start; pos < log.Length + 1; pos++) {
                        // A space past the end flushes the last column.
                        char current = pos < log.Length ? log[pos] : ' ';
                        if (current == '\'') {
                            if (!inDoubleQuotes) {
                                if (!inBrackets) {
                                    if (inSingleQuotes) {
                                        // Inside a single-quoted value, two quotes in a row add
                                        // one quote, so 'O''Brien' becomes O'Brien.
                                        if (pos + 1 < log.Length && log[pos + 1] == '\'') {
                                            // Escaped quote.
                                            value.OGI(current);
                                            pos++;
                                        } else {
                                            inSingleQuotes = false;
                                        }
                                    } else {
                                        inSingleQuotes = true;
                                    }
                                    // A quoted value is marked so that a quoted 'null' stays text
                                    // instead of becoming null.
                                    if (!readingName && inSingleQuotes) {
                                        valueQuoted = true;
                                    }
                                }
                            } else if (!inBrackets) {
                                Append(readingName, '\'', name, value);
                            }
                        } else if (current == '"') {
                            if (!inSingleQuotes) {
                                if (!inBrackets) {
                                    // Double quotes only toggle state and are not kept, so a
                                    // quoted name such as "my col" can contain a space.
                                    inDoubleQuotes = !inDoubleQuotes;
                                }
                            } else if (!inBrackets) {
                                Append(readingName, '"', name, value);
                            }
                        } else if (current == '[') {
                            if (!inDoubleQuotes && !inSingleQuotes) {
                                if (inBrackets) {
                                    // While a type is already open, a '[' is added to the type
                                    // text and does not open a new type.
                                    type.OGI(current);
                                } else {
                                    inBrackets = true;
                                }
                            } else {
                                Append(readingName, '[', name, value);
                            }
                        } else if (current == ']') {
                            if (!inDoubleQuotes && !inSingleQuotes) {
                                inBrackets = false;
                                if (readingName) {
                                    // typeRead is set only while a name is being read. It blocks
                                    // the "(no-tuple-data)", "old-key" and "new-tuple" markers
                                    // once a type has followed the name.
                                    typeRead = true;
                                }
                            } else {
                                Append(readingName, ']', name, value);
                            }
                        } else if (current == ' ') {
                            if (!inDoubleQuotes && !inSingleQuotes && !inBrackets) {
                                string columnName = name.ToString();
                                // "(no-tuple-data)" ends parsing, and the record is not queued.
                                if (!typeRead && columnName.Equals("(no-tuple-data)")) {
                                    noTupleData = true;
                                    break;
                                }
                                string columnValue = value.ToString();
                                string columnType = type.ToString();
                                // Only an unquoted null becomes null, so the value 'null' in
                                // quotes stays the string "null".
                                if (!valueQuoted && columnValue.Equals("null")) {
                                    columnValue = null;
                                }
                                // Fields are stored only if the value is not null, they are
                                // outside the old-key section, and the name matches a column.
                                // Otherwise the field is dropped.
                                if (columnValue != null && !inOldKey && names.ContainsKey(columnName)) {
                                    int position = names.N(columnName);
                                    if (position == -1) {
                                        continue;
                                    }
                                    record.Values[position] = this.ConvertValue(columnValue, columnType);
                                }
                                // All buffers and flags are reset so the next field starts reading
                                // a name.
                                name.C(0);
                                value.C(0);
                                type.C(0);
                                readingName = true;
                                typeRead = false;
                                valueQuoted = false;
                            } else if (!inBrackets) {
                                Append(readingName, ' ', name, value);
                            }
                        } else if (current == ':') {
                            if (!inDoubleQuotes && !inSingleQuotes && !inBrackets) {
                                // "old-key:" opens a section whose fields are parsed but not
                                // stored, and "new-tuple:" closes it. In both cases pos++ skips
                                // the following space.
                                if (!typeRead && name.ToString().Equals("old-key")) {
                                    inOldKey = true;
                                    name.C(0);
                                    pos++;
                                } else if (inOldKey && !typeRead && name.ToString().Equals("new-tuple")) {
                                    inOldKey = false;
                                    name.C(0);
                                    pos++;
                                } else {
                                    // Any other unquoted colon ends the name and starts the value.
                                    readingName = false;
                                }
                            } else if (!inBrackets) {
                                Append(readingName, ':', name, value);
                            }
                        } else if (inBrackets) {
                            type.OGI(current);
                        } else if (readingName) {
                            name.OGI(current);
                        } else {
                            value.OGI(current);
                        }
                    }
                } catch (Exception ex) {
                    // Any failure while splitting fields is rethrown with the whole raw entry
                    // attached.
                    throw new ConnectorException("[TestDecoding]", "Failed to parse log data, raw value: " + log, ex);
                }
            }
            // Commits are queued here as well, with empty values.
            if (!noTupleData) {
                returns.Enqueue(record);
            }
            return returns;
        }

        public override object ConvertValue(string text, string typeName)
        {
            // The type text from the entry is turned into a DbType code by EdmTypeMapper.m.
            // Unknown codes fall to the default case, which returns the text unchanged.
            int type = EdmTypeMapper.m(typeName);
            object value = text;
            if (value == null) {
                return null;
            }
            switch (type) {
                case (int)DbType.Int16:
                    return (short)converter.GetValueAsInt(value, 0);
                case (int)DbType.Int32:
                    return converter.GetValueAsInt(value, 0);
                case (int)DbType.Int64:
                    return converter.GetValueAsLong(value, 0L);
                case (int)DbType.Decimal:
                case (int)DbType.VarNumeric:
                    if (value is string) {
                        // Decimal text is trimmed with the same TrimToNumber that the result set
                        // uses.
                        value = ReplicationResultSet.TrimToNumber((string)value);
                    }
                    return converter.GetValueAsDecimal(value, decimal.Zero);
                case (int)DbType.Single:
                    return converter.GetValueAsFloat(value, 0f);
                case (int)DbType.Double:
                    return converter.GetValueAsDouble(value, 0d);
                case (int)DbType.String:
                    return converter.GetValueAsString(value, null);
                case (int)DbType.Time:
                    return converter.K(value, null);
                case (int)DbType.Date:
                case (int)DbType.DateTime:
                    return converter.GetValueAsMIRORELDateTime(value, null);
                case (int)DbType.Boolean:
                    return converter.GetValueAsBoolean(value, false);
                case (int)DbType.Guid:
                    // Unlike GetValue in the result set, this method also handles DbType.Guid,
                    // through converter.bU.
                    return converter.bU(value);
                default:
                    return value;
            }
        }
    }

    /// <summary>
    ///   Parses the JSON documents produced by the wal2json plugin.
    /// </summary>
    internal partial class Wal2JsonParser : ChangeLogParser, IParserCallbacks, IFeedFilter
    {
        /// <summary>
        /// This one queue is returned by every ParseLog call and is never cleared. Next empties it
        /// by dequeuing before it asks for more.
        /// </summary>
        private Queue<ChangeRecord> records;

        private ChangeRecord current;

        /// <summary>
        /// Nesting depth of the current element. Start callbacks raise it, and end callbacks lower
        /// it after they act, so each case in OnElementEnd is the depth of the element that is
        /// closing.
        /// </summary>
        private int depth;

        /// <summary>
        /// Text of the element being read. It is cleared after every element end.
        /// </summary>
        private SqlStringBuilder text;

        /// <summary>
        /// Set from an element named "timestamp" that ends at depth 2.
        /// </summary>
        public string Timestamp;

        /// <summary>
        /// Name of the list whose items are being read. It is set at depth 4, and at depth 5 only
        /// by a keynames, keyvalues or keytypes element.
        /// </summary>
        private string elementName;

        private string kind;

        /// <summary>
        /// These parallel lists collect one change. Entries that share an index belong to the same
        /// column, and all six lists are cleared after each change is built.
        /// </summary>
        private ItemList2<string> columnNames;

        private ItemList2<string> columnValues;

        private ItemList2<string> columnTypes;

        private ItemList2<string> keyNames;

        private ItemList2<string> keyValues;

        private ItemList2<string> keyTypes;

        public Wal2JsonParser()
        {
            this.records = new Queue<ChangeRecord>();
            depth = 0;
            columnValues = new ItemList2<string>();
            columnNames = new ItemList2<string>();
            columnTypes = new ItemList2<string>();
            keyNames = new ItemList2<string>();
            keyValues = new ItemList2<string>();
            keyTypes = new ItemList2<string>();
            text = new SqlStringBuilder();
        }

        public override Queue<ChangeRecord> ParseLog(string log)
        {
            // The reader is given this object as its callback target, so parsing fills records
            // through OnElementStart, AppendText and OnElementEnd.
            JsonParser parser = (JsonParser)new JsonReader((IParserCallbacks)this);
            parser.d(log);
            parser.H();
            return this.records;
        }

        public void AppendText(string value)
        {
            text.OGI(value);
        }

        public void OnDocumentEnd()
        {
        }

        public void OnElementEnd(string name)
        {
            switch (depth) {
                case 2:
                    if (StringUtil.TL(name, "timestamp")) {
                        Timestamp = ReadText(text);
                    }
                    break;
                // The end of a depth-3 element completes one change, which is turned into a
                // record. A null result, such as a delete without key values, is not queued.
                case 3:
                    try {
                        current = BuildRecord(Columns, kind, columnNames, columnTypes, columnValues, keyNames, keyTypes, keyValues);
                    } catch (Exception ex) {
                        // Build failures are rethrown as a plain Exception with the cause
                        // attached.
                        throw new Exception("Failed to parse log data, raw value: ", ex);
                    }
                    columnValues.Clear();
                    columnNames.Clear();
                    columnTypes.Clear();
                    keyNames.Clear();
                    keyValues.Clear();
                    keyTypes.Clear();
                    if (current != null) {
                        this.records.Enqueue(current);
                    }
                    current = null;
                    break;
                case 4:
                    if (StringUtil.TL(name, "kind")) {
                        kind = ReadText(text);
                    }
                    break;
                // Items ending at depth 5 go to the column lists according to elementName. Names
                // that do not match are ignored.
                case 5:
                    if (StringUtil.TL(elementName, "columnnames")) {
                        columnNames.Add(ReadText(text));
                    } else if (StringUtil.TL(elementName, "columnvalues")) {
                        columnValues.Add(ReadText(text));
                    } else if (StringUtil.TL(elementName, "columntypes")) {
                        columnTypes.Add(ReadText(text));
                    }
                    break;
                // Items ending at depth 6 go to the key lists, which depend on elementName having
                // been set by a key element at depth 5.
                case 6:
                    if (StringUtil.TL(elementName, "keynames")) {
                        keyNames.Add(ReadText(text));
                    } else if (StringUtil.TL(elementName, "keyvalues")) {
                        keyValues.Add(ReadText(text));
                    } else if (StringUtil.TL(elementName, "keytypes")) {
                        keyTypes.Add(ReadText(text));
                    }
                    break;
            }
            depth--;
            text.C(0);
        }

        public void OnAttribute(int index, string value)
        {
        }

        public void OnWhitespace(string value)
        {
        }

        public void OnComment(string value)
        {
        }

        public void OnDocumentStart()
        {
        }

        public void OnElementStart(string name)
        {
            depth++;
            // A new record starts at depth 3, but OnElementEnd replaces it with the result of
            // BuildRecord.
            if (depth == 3) {
                current = new ChangeRecord();
                return;
            }
            if (depth == 4) {
                this.elementName = name;
                return;
            }
            if (depth == 5) {
                if (StringUtil.TL(name, "keynames") || StringUtil.TL(name, "keyvalues") || StringUtil.TL(name, "keytypes")) {
                    this.elementName = name;
                }
            }
        }

        /// <summary>
        /// Builds one record from the collected lists. It matches names against columns through a
        /// name-to-index map, and columns that do not match stay null.
        /// </summary>
        private ChangeRecord BuildRecord(ColumnInfo[] columns, string changeKind, ItemList2<string> names, ItemList2<string> types, ItemList2<string> values, ItemList2<string> oldKeyNames, ItemList2<string> oldKeyTypes, ItemList2<string> oldKeyValues)
        {
            ChangeRecord record = new ChangeRecord();
            object value;
            KeyValueMap<string, int> positions = new KeyValueMap<string, int>();
            record.Values = new object[columns.Length];
            for (int i = 0; i < columns.Length; i++) {
                positions.N(columns[i].GetColumnName(), i);
            }
            if (StringUtil.TL(changeKind, "insert")) {
                record.Kind = 0;
            } else if (StringUtil.TL(changeKind, "update")) {
                record.Kind = 1;
            } else if (StringUtil.TL(changeKind, "delete")) {
                // Any other kind text leaves Kind at its default of 0, so that change is built
                // like an insert.
                record.Kind = 2;
            }
            if (record.Kind == 2) {
                // Deletes take their values only from the key lists. With no key values, no record
                // is produced.
                if (oldKeyValues.Ux() == 0) {
                    return null;
                }
                for (int i = 0; i < oldKeyValues.Ux(); i++) {
                    value = this.ConvertValue(oldKeyValues.VI(i), oldKeyTypes.VI(i));
                    // Key names are matched to values by index. A value without a name at that
                    // index is converted and then dropped.
                    string keyName = i < oldKeyNames.Ux() ? oldKeyNames.VI(i) : null;
                    if (keyName != null && positions.ContainsKey(keyName)) {
                        record.Values[positions.N(keyName)] = value;
                    }
                }
            } else {
                int position = 0;
                int index = 0;
                foreach (ColumnInfo column in columns) {
                    // An insert or update with no values gives null, so it is not queued.
                    if (values.Ux() == 0) {
                        return null;
                    }
                    position = positions.N(column.GetColumnName());
                    if (position != -1 && names.Contains(column.GetColumnName())) {
                        // The index found for the name is also used to read values and types, so
                        // those lists must line up with the names list.
                        index = names.IndexOf(column.GetColumnName());
                        value = this.ConvertValue(values.VI(index), types.VI(index));
                        record.Values[position] = value;
                    }
                }
            }
            return record;
        }

        public override object ConvertValue(string text, string typeName)
        {
            int type = EdmTypeMapper.m(typeName);
            object value = text;
            if (value == null) {
                return null;
            }
            switch (type) {
                case (int)DbType.Int16:
                    return (short)converter.GetValueAsInt(value, 0);
                case (int)DbType.Int32:
                    return converter.GetValueAsInt(value, 0);
                case (int)DbType.Int64:
                    return converter.GetValueAsLong(value, 0L);
                case (int)DbType.Decimal:
                case (int)DbType.VarNumeric:
                    if (value is string) {
                        value = ReplicationResultSet.TrimToNumber((string)value);
                    }
                    return converter.GetValueAsDecimal(value, decimal.Zero);
                case (int)DbType.Single:
                    return converter.GetValueAsFloat(value, 0f);
                case (int)DbType.Double:
                    return converter.GetValueAsDouble(value, 0d);
                case (int)DbType.String:
                    return converter.GetValueAsString(value, null);
                case (int)DbType.Time:
                    return converter.K(value, null);
                case (int)DbType.Date:
                case (int)DbType.DateTime:
                    return converter.GetValueAsMIRORELDateTime(value, null);
                case (int)DbType.Boolean:
                    return converter.GetValueAsBoolean(value, false);
                case (int)DbType.Guid:
                    return converter.bU(value);
                default:
                    return value;
            }
        }

        /// <summary>
        /// Returns null for empty text and for an unquoted null. A value that begins with a double
        /// quote goes through StringUtil.Nd first, so a quoted "null" skips the null check.
        /// </summary>
        private string ReadText(SqlStringBuilder builder)
        {
            if (builder == null || builder.W() == 0) {
                return null;
            }
            string value = builder.ToString();
            if (value.StartsWith("\"")) {
                return StringUtil.Nd(value, true);
            }
            if (StringUtil.TL("null", value)) {
                return null;
            }
            return value;
        }
    }
}
