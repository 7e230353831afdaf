/*
 * Lets a SQL formula evaluator reach the connection, converters, comparer, column metadata and
 * function resolution of a running statement through ProviderFormulaContext. That context also
 * builds and caches current date and time values and flushes per-row state. ProviderLogger sends
 * text and hex dumps of byte buffers to a file log channel, rotating or not. CallbackLogger passes
 * that text to a callback object. LocalizedMessages2 swaps default message texts for table entries
 * when the alternate culture is requested.
 */
using System;
using System.Collections;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Formula evaluation context bound to one connection, one statement and the statement's result
    /// columns.
    /// </summary>
    class ProviderFormulaContext : FormulaEvaluationContext
    {
        IDataContext context;
        SqlStatement statement;
        ColumnInfo[] columns;
        /// <summary>
        /// Comparer and converter are built from the connection's naming rules, while the client
        /// converter uses its case rules, so the two converters can behave differently.
        /// </summary>
        ValueComparer comparer;
        ValueConverter clientConverter;
        ValueConverter converter;
        /// <summary>
        /// Null until SetOption supplies a value; while non-null, GetFunction takes the
        /// source-resolution path.
        /// </summary>
        string sourceFunctions;
        /// <summary>
        /// Null until SetRowCounter is called, which makes RowCount report -1.
        /// </summary>
        ILengthSource rowCounter;
        public ProviderFormulaContext(IDataContext connection, SqlStatement stmt, ColumnInfo[] cols)
        {
            context = connection;
            statement = stmt;
            columns = cols;
            comparer = new ValueComparer(connection.GetNamingRules());
            converter = new ValueConverter(connection.GetNamingRules());
            clientConverter = new ValueConverter(connection.GetCaseRules());
            // Read once here, so GetAcceptSourceDateTimeString never queries the connection again;
            // the option defaults to false when absent.
            _acceptSourceDateTimeString = context.GetBoolOption("AcceptDateTimeStringFromSource", false);
        }
        public void SetOption(DbOptions option, object value)
        {
            // Only SourceResolvesFunctions is honoured; any other option is ignored without error.
            // The value is cast to string, so a non-string throws InvalidCastException, and null
            // switches back to statement-based resolution.
            if (DbOptions.SourceResolvesFunctions == option)
            {
                sourceFunctions = (string)value;
            }
        }
        /// <summary>
        /// Returns -1 when no row counter has been set, otherwise whatever length the counter
        /// reports at call time.
        /// </summary>
        public int RowCount()
        {
            if (rowCounter != null)
            {
                return rowCounter.GetLength();
            }
            return -1;
        }
        /// <summary>
        /// Flushes every row-state value that implements IFlushable before the base clears the
        /// state.
        /// </summary>
        public override void ClearRowState()
        {
            if (_rowStates != null)
            {
                IEnumerator enm = _rowStates.Values.GetEnumerator();
                while (enm.MoveNext())
                {
                    object o = enm.Current;
                    if (o is IFlushable)
                    {
                        // Exceptions are swallowed so that one failing flush neither stops the
                        // rest nor skips base.ClearRowState.
                        try
                        {
                            ((IFlushable)o).Flush();
                        }
                        catch (Exception) { }
                    }
                }
            }
            base.ClearRowState();
        }
        public override IDataConnection GetConnection()
        {
            return context;
        }
        public override IValueConverter GetConverter()
        {
            return converter;
        }
        public override IValueConverter GetClientConverter()
        {
            return clientConverter;
        }
        /// <summary>
        /// Finds the column whose alias equals the formula column's alias, ignoring case; the first
        /// match wins, and null is returned when there are no columns or no match.
        /// </summary>
        public override ColumnInfo GetMetadata(SqlColumn c)
        {
            if (columns != null)
            {
                string nm = c.GetAlias();
                for (int i = 0; i < columns.Length; i++)
                {
                    ColumnInfo info = columns[i];
                    if (StringUtil2.EqualsIgnoreCase(nm, info.GetColumnAlias()))
                    {
                        return info;
                    }
                }
            }
            return null;
        }
        public override IFunction GetFunction(SqlFormulaColumn f)
        {
            if (sourceFunctions != null)
            {
                // With source functions set, the resolver is fetched without a statement and cast
                // to FunctionResolver, and the source function string decides resolution.
                // Otherwise the statement-specific resolver handles the column directly.
                return FunctionResolver.ResolveFormulaFunction((FunctionResolver)context.GetFunctionResolver(null), context.GetQueryEvaluation(), statement, f, sourceFunctions);
            }
            return context.GetFunctionResolver(statement).ResolveFunction(f);
        }
        public override bool GetAcceptSourceDateTimeString()
        {
            return _acceptSourceDateTimeString;
        }
        /// <summary>
        /// Builds the pre-evaluated table on first use, so each caller sees the same instants for
        /// the whole life of this context.
        /// </summary>
        public override TypedHashtable<string, object> GetPreEvaluateValues()
        {
            EnsurePreEvaluateValues();
            return _preEvaluateValues;
        }
        public override IValueComparer GetComparer()
        {
            return comparer;
        }
        /// <summary>
        /// Date and time functions are evaluated once, and formulas then read these stored values
        /// rather than calling the functions again.
        /// </summary>
        void EnsurePreEvaluateValues()
        {
            if (_preEvaluateValues == null)
            {
                // If any evaluation throws, the exception is swallowed. The table keeps the
                // entries added before the failure and, being non-null, is not rebuilt on later
                // calls.
                try
                {
                    FunctionEvaluationContext c = new FunctionContext(context, null);
                    _preEvaluateValues = new TypedHashtable<string, object>();
                    _preEvaluateValues.Put("CURRENT_TIMESTAMP", new CurrentTimestampFunction2().Evaluate(c, null));
                    _preEvaluateValues.Put("CURRENT_DATE", new CurrentDateFunction2().Evaluate(c, null));
                    _preEvaluateValues.Put("CURRENT_TIME", new CurrentTimeFunction().Evaluate(c, null));
                    _preEvaluateValues.Put("SYSDATETIME", new SysDateTimeFunction().Evaluate(c, null));
                    _preEvaluateValues.Put("SYSUTCDATETIME", new SysUtcDateTimeFunction().Evaluate(c, null));
                    _preEvaluateValues.Put("GETDATE", new GetDateFunction().Evaluate(c, null));
                    _preEvaluateValues.Put("GETUTCDATE", new GetUtcDateFunction().Evaluate(c, null));
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Internal so the owning code can attach the row source once it exists; until then
        /// RowCount returns -1.
        /// </summary>
        internal void SetRowCounter(ILengthSource stream)
        {
            rowCounter = stream;
        }
    }
}
namespace SqlFunctions
{
    using EvdeFen.Sql;
    /// <summary>
    /// Logger that writes to the LogChannel for filePath and drops every message whose level is
    /// above maxLevel.
    /// </summary>
    class ProviderLogger : ILogger
    {
        string filePath;
        string rotationSetting;
        int maxLevel;
        /// <summary>
        /// When true, each write fetches a rotating channel built from rotationSetting and
        /// rotationLimit (-1 unless changed) instead of the plain channel.
        /// </summary>
        internal bool usesRotation;
        int rotationLimit = -1;

        /// <summary>
        /// Lookup of the sixteen hex digit characters used to render each nibble of a byte.
        /// </summary>
        private static char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        public ProviderLogger(string file, int level)
        {
            this.filePath = file;
            this.maxLevel = level;
        }
        /// <summary>
        /// Lower numbers mean higher importance: a message is enabled only when its level does not
        /// exceed maxLevel.
        /// </summary>
        public bool IsEnabled(int level, ILogModule module) { return level <= this.maxLevel; }
        /// <summary>
        /// string.Format runs only when arguments are present, so a message with literal braces and
        /// no arguments is logged as is instead of throwing FormatException.
        /// </summary>
        public void Log(int level, ILogModule module, string message, params object[] args) { Log(level, module.Name(), args == null || args.Length == 0 ? message : string.Format(message, args)); }
        /// <summary>
        /// Converts offset plus length into the exclusive end index used by the range overloads,
        /// e.g. offset 10 and length 20 give end 30.
        /// </summary>
        public void Log(int level, ILogModule module, byte[] message, int offset, int length) { Log(level, module.Name(), message, offset, offset + length); }
        public void Log(int level, ILogModule module, Exception ex) { LogException(level, module.Name(), ex); }
        public void Log(int level, string label, string msg)
        {
            Log(level, label, msg, (string[])null);
        }
        public void Log(int level, string label, string msg, string warningLabel, string warningMsg)
        {
            Log(level, label, msg, null, warningLabel, warningMsg);
        }
        public void Log(int level, string label, byte[] buffer)
        {
            Log(level, label, buffer, 0, buffer.Length);
        }
        public void Log(int level, string label, byte[] buffer, string warningLabel, string warningMsg)
        {
            Log(level, label, buffer, 0, buffer.Length, warningLabel, warningMsg);
        }
        /// <summary>
        /// Hex dump of buffer[start..end), exclusive end. Each byte becomes two upper-case digits
        /// and a space, e.g. 0xAB gives "AB ", with a line break after every 16 bytes. Output is
        /// split into entries of at most 4096 bytes: 5000 bytes yield one entry of 4096 bytes (256
        /// lines) and one of 904 bytes labelled "label (Continued)". When start &gt;= end nothing
        /// is logged.
        /// </summary>
        public void Log(int level, string label, byte[] buffer, int start, int end)
        {
            if (level > maxLevel)
            {
                return;
            }
            StringBuilder bld = new StringBuilder();
            bld.Append("\r\n");
            bool first = true;
            string lbl = label;
            // The outer loop has no increment; i advances only inside the inner loop, which stops
            // each chunk at 4096 bytes.
            for (int i = start; i < end; )
            {
                // j restarts at 1 for every chunk, so line breaks are counted per entry rather
                // than across the whole buffer.
                for (int j = 1; i < end && j <= 4096; i++, j++)
                {
                    byte x = buffer[i];
                    bld.Append(hexDigits[(x >> 4) & 0x0F]);
                    bld.Append(hexDigits[x & 0x0F]);
                    bld.Append(" ");
                    if ((j % 16) == 0)
                    {
                        bld.Append("\r\n");
                    }
                }
                Log(level, lbl, bld.ToString());
                // The builder is emptied and given a fresh leading line break, so each entry
                // starts on its own line.
                bld.Remove(0, bld.Length);
                bld.Append("\r\n");
                // The continued label is built from the original label only once, so it never
                // becomes "(Continued) (Continued)".
                if (first)
                {
                    lbl = label + " (Continued)";
                }
                first = false;
            }
        }
        /// <summary>
        /// Same chunked hex dump as the overload above, but each chunk also carries the warning
        /// label and message.
        /// </summary>
        public void Log(int level, string label, byte[] buffer, int start, int end, string warningLabel, string warningMsg)
        {
            if (level > maxLevel)
            {
                return;
            }
            StringBuilder bld = new StringBuilder();
            bld.Append("\r\n");
            bool first = true;
            string lbl = label;
            for (int i = start; i < end; )
            {
                for (int j = 1; i < end && j <= 4096; i++, j++)
                {
                    byte x = buffer[i];
                    bld.Append(hexDigits[(x >> 4) & 0x0F]);
                    bld.Append(hexDigits[x & 0x0F]);
                    bld.Append(" ");
                    if ((j % 16) == 0)
                    {
                        bld.Append("\r\n");
                    }
                }
                Log(level, lbl, bld.ToString(), warningLabel, warningMsg);
                bld.Remove(0, bld.Length);
                bld.Append("\r\n");
                if (first)
                {
                    lbl = label + " (Continued)";
                }
                first = false;
            }
        }
        /// <summary>
        /// The channel is looked up on every call rather than held. A null filePath produces no
        /// output, and all exceptions are swallowed so that logging never fails the caller. The
        /// label is joined to the message with no separator.
        /// </summary>
        public virtual void Log(int level, string label, string msg, string[] columns, string warningLabel, string warningMsg)
        {
            if (level > maxLevel)
            {
                return;
            }
            try
            {
                if (filePath != null)
                {
                    LogChannel log;
                    if (usesRotation)
                    {
                        log = LogChannel.GetRotating(filePath, maxLevel, rotationSetting, rotationLimit);
                    }
                    else
                    {
                        log = LogChannel.Get(filePath);
                    }
                    string x = label == null ? msg : label + msg;
                    log.LogFormatted(level, x, columns, warningLabel, warningMsg);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Mirrors the warning overload but writes through LogWithArgs; subclasses override this
        /// one to redirect output.
        /// </summary>
        public virtual void Log(int level, string label, string msg, string[] columns)
        {
            if (level > maxLevel)
            {
                return;
            }
            try
            {
                if (filePath != null)
                {
                    LogChannel l;
                    if (usesRotation)
                    {
                        l = LogChannel.GetRotating(filePath, maxLevel, rotationSetting, rotationLimit);
                    }
                    else
                    {
                        l = LogChannel.Get(filePath);
                    }
                    string x = label == null ? msg : label + msg;
                    l.LogWithArgs(level, x, columns);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// A null exception is ignored. The logged text is the provider message, then the
        /// exception's full type name, then the combined stack traces, one part per line.
        /// </summary>
        public void LogException(int level, string label, Exception e)
        {
            if (level > maxLevel && level != 0)
            {
                return;
            }
            if (e == null)
            {
                return;
            }
            string cnm = e.GetType().FullName;
            Log(level, label, ProviderException2.GetExceptionMessage(e) + "\r\n" + cnm + "\r\n" + GetStackTraces(e));
        }
        /// <summary>
        /// Attaches the writer as event sink on the plain (non-rotating) channel for filePath;
        /// nothing happens if no channel is returned.
        /// </summary>
        public void SubmitEntry(IValueWriter stream)
        {
            LogChannel log = LogChannel.Get(filePath);
            if (log != null)
            {
                log.SetEventSink(stream);
            }
        }
        /// <summary>
        /// Releases the plain channel for filePath.
        /// </summary>
        public void Release()
        {
            LogChannel.Release(filePath);
        }
        /// <summary>
        /// Walks the InnerException chain and inserts each trace at the front. For outer exception
        /// A wrapping B, the result is B's trace, a line break, then A's trace, innermost first.
        /// </summary>
        string GetStackTraces(Exception e)
        {
            StringBuilder bld = new StringBuilder();
            while (e != null)
            {
                bld.Insert(0, (bld.Length == 0 ? e.StackTrace : e.StackTrace + "\r\n"));
                e = e.InnerException;
            }
            return bld.ToString();
        }
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Logger whose text goes to a callback object instead of a file; the base gets an empty path.
    /// </summary>
    sealed class CallbackLogger : ProviderLogger
    {
        ISqlNamer sink;
        int callbackLevel;
        internal CallbackLogger(ISqlNamer queue, int level)
            : base("", level)
        {
            sink = queue;
            callbackLevel = level;
        }
        /// <summary>
        /// Level -1 always passes; any other level must not exceed callbackLevel. Columns are
        /// merged into the text through StringUtil2.FormatMessage only when there is at least one
        /// column, and the text is dropped when sink is null.
        /// </summary>
        public override void Log(int level, string label, string msg, string[] columns)
        {
            if ((level != -1) && level > callbackLevel) { return; }
            string x = (label == null ? msg : label + msg);
            string v = x;
            if (columns != null && columns.Length > 0)
            {
                v = StringUtil2.FormatMessage(x, columns);
            }
            if (sink != null)
            {
                sink.Escape(v);
            }
        }
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Message table used when the alternate culture is requested; each key is the default text a
    /// caller passes in.
    /// </summary>
    class LocalizedMessages2 : IStringCombiner
    {
        /// <summary>
        /// Created once by the static constructor and shared by every Format call.
        /// </summary>
        public static LocalizedMessages2 Instance;
        TypedHashtable<string, string> messages;
        static LocalizedMessages2()
        {
            Instance = new LocalizedMessages2();
        }

        /// <summary>
        /// Some keys contain a doubled space after "Executed", so a caller's default text must
        /// contain it too to find the entry. Values mostly add closing punctuation or spacing.
        /// </summary>
        protected internal LocalizedMessages2()
        {
            messages = new TypedHashtable<string, string>();
            messages.Put("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
            messages.Put("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
            messages.Put("Success: ({0} ms)", "Success: ({0} ms).");
            messages.Put("NextPage: [{0}]", "NextPage: [{0}]. ");
            messages.Put("Executed query: [{0}]", "Executed query: [{0}].");
            messages.Put("Executing query: [{0}]", "Executing query: [{0}].");
            messages.Put("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.");
            messages.Put("Mode: [Schema Only]", " Mode: [Schema Only].");
            messages.Put("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
            messages.Put("Opened {0} connection. Version: {1}.", "Opened {0} connection. Version: {1}.");
            messages.Put("Edition: [{0}].", "Edition: [{0}].");
            messages.Put("Connection String: {0}", "Connection String: {0}");
            messages.Put("Executed  catalog query", "Executed catalog query,");
            messages.Put("Executing catalog query", "Executing catalog query.");
            messages.Put("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
            messages.Put("Executing schema query: [{0}]", "Executing schema query: [{0}].");
            messages.Put("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
            messages.Put("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
            messages.Put("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
            messages.Put("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
            messages.Put("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
            messages.Put("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
            messages.Put("Executed  procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
            messages.Put("Executed  procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
            messages.Put("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
            messages.Put("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
            messages.Put("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
            messages.Put("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
            messages.Put("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
            messages.Put("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
            messages.Put("Args: [{0}].", "Args: [{0}].");
            messages.Put("Error: {0}", "Error: {0}");
            messages.Put("Cache failed: {0}", "Cache failed: {0}");
            messages.Put("Warning: {0}", "Warning: {0}");
            messages.Put("Invalid object name '{0}'", "Invalid object name '{0}'.");
            messages.Put("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
            messages.Put("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
            messages.Put("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
            messages.Put("Packet parsing error", "Packet parsing error");
            messages.Put("Connection: PreLogin", "Connection: PreLogin");
            messages.Put("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
            messages.Put("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
            messages.Put("Connection: Application Data", "Connection: Application Data");
            messages.Put("Connection: Login", "Connection: Login");
            messages.Put("SQL Batch: {0}", "SQL Batch: {0}");
            messages.Put("System Query: {0}", "System query: {0}");
            messages.Put("RPCBatch: {0}", "RPCBatch: {0}");
            messages.Put("Parameter: {0}", "Parameter: {0}");
            messages.Put("Parameter: {0} - {1}", "Parameter: {0} - {1}");
            messages.Put("SMP Request Raw: ", "SMP Request Raw: ");
            messages.Put("SMP Request: {0}", "SMP Request: {0}");
            messages.Put("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
            messages.Put("TDS Request Raw:", "TDS Request Raw: ");
            messages.Put("TDS Request: {0}", "TDS Request: {0} ");
            messages.Put("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
            messages.Put("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
            messages.Put("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
            messages.Put("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
            messages.Put("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
            messages.Put("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
        }
        /// <summary>
        /// Returns the table entry for df only when w equals Localizer.AlternateCulture and an
        /// entry exists; otherwise df is returned unchanged. A null w throws
        /// NullReferenceException.
        /// </summary>
        public string Combine(string w, string df)
        {
            string k = df;
            if (w.Equals(Localizer.AlternateCulture))
            {
                string r = messages.Get(df);
                if (r != null)
                {
                    k = r;
                }
            }
            return k;
        }
        /// <summary>
        /// Passes the shared instance to Localizer.Localize as the combiner along with the key and
        /// arguments.
        /// </summary>
        public static string Format(string k, params object[] W)
        {
            return Localizer.Localize(Instance, k, W);
        }
    }
}
