/*
 * Exposes batches of DataRow2 rows as result sets, wraps inner result sets so row advances and
 * stored procedure reads are reported to a TelemetryReporter, and runs page requests with retries
 * and per-user throttling. SchemaResultSet splits each batch from an IRecordStatus at rows whose
 * UM("@isschema") is non-null, and builds one inner result set per run. RetryingRequestExecutor
 * and DynamicInvokeRetrier repeat failed calls, taking wait and retry limits from a connection
 * property, then configuration, then built-in defaults. The page request classes follow
 * IReaderStepper's order of Step and then GetRecords. IteratorPageRequest also holds a semaphore
 * permit for each user and query, and a slot in a per-user IteratorSlotPool, from Step until
 * GetRecords.
 */
using System;
using System.Data.Common;
using System.Threading;
using EvdeFen.Sql;
using SqlFunctions;
namespace SqlFunctions
{
    sealed class SchemaResultSet : PagedResultSetBase, IMultipleResultSet
    {
        /// <summary>
        /// GetRows is called again only after IsFinished returns true, both in AdvanceBatch and in
        /// Next.
        /// </summary>
        IRecordStatus
             recordStatus;
        /// <summary>
        /// The current batch. AdvanceBatch sets it to null when the batch is used up and IsFinished
        /// is false, and NextResult reports that as the end of results.
        /// </summary>
        ItemList<DataRow2> rows;
        SqlParser parser;
        ColumnInfoCollection
             columnInfos;
        SqlTable table;
        /// <summary>
        /// Index of the next unread row in rows. ReadSchemaRows and ReadDataRows move it forward,
        /// and AdvanceBatch and ResetRows set it back to 0 for a new batch.
        /// </summary>
        int rowIndex = -1;// at the beginning we push forward before reading 0 index element from metadata
        /// <summary>
        /// Nothing is read here. The inner result set, the table and the columns all stay unset
        /// until Initialize runs.
        /// </summary>
        public SchemaResultSet(IDataContext context, IRecordStatus status, SqlParser sqlParser)
             : base(context, null)
        {
            recordStatus = status;
            parser = sqlParser;
        }
        public void Initialize()
        {
            // Because rows is still null, this takes the first batch from recordStatus and sets
            // rowIndex to 0.
            AdvanceBatch();
            // The table is resolved before CreateResultSet because CreateResultSet hands it to the
            // builder and, for flagged rows, reads its name.
            table = ResolveTable(parser);
            _innerRS = CreateResultSet();
            if (_innerRS != null)
            {
                base.columns = _innerRS.GetMetadata();
            }
        }
        /// <summary>
        /// Returns false once AdvanceBatch leaves rows null. Otherwise the next result is built
        /// from rowIndex onward, either in the same batch or in a newly fetched one.
        /// </summary>
        public bool NextResult()
        {
            if (_innerRS != null)
            {
                _innerRS.Close();
                _innerRS = null;
                base.columns = null;
            }
            // Example: a batch has flagged rows at 0 and 3 with data after each. The first result
            // reads rows 0 to 2, leaving rowIndex at 3. AdvanceBatch then keeps the batch, and
            // CreateResultSet builds the second result from rows 3 and 4.
            AdvanceBatch();
            if (rows == null)
            {
                return false;
            }
            _innerRS = CreateResultSet();
            base.columns = _innerRS.GetMetadata();
            return true;
        }
        /// <summary>
        /// True only while an inner set exists and that inner set implements ISPResultSet.
        /// </summary>
        public bool IsSPResult()
        {
            if (_innerRS != null && _innerRS is ISPResultSet)
            {
                return true;
            }
            return false;
        }
        public override bool Previous()
        {
            return base.Previous();
        }
        /// <summary>
        /// Returns true only when an inner set reached a row. A false return can mean that
        /// NextResult should be called, either for unread rows in the current batch or for a batch
        /// that opens with a flagged row.
        /// </summary>
        public override bool Next()
        {
            if (_innerRS == null)
            {
                return false;
            }
            if (_innerRS.Next())
            {
                return true;
            }
            // Unread rows of the current batch open the next result set, which NextResult reads.
            if (rows != null && rowIndex < rows.CM())
            {
                return false;
            }
            // The loop runs while IsFinished is true. An empty batch, or a built row set with no
            // first row, sends it round again.
            while (true)
            {
                if (recordStatus.IsFinished())
                {
                    ItemList<DataRow2> batch = recordStatus.GetRows();
                    if (batch.CM() > 0)
                    {
                        ResetRows(batch);
                        // A batch that opens with a flagged row starts a new result with new
                        // columns. Returning here leaves that batch in rows with rowIndex at 0,
                        // and the inner set already closed by ResetRows, so NextResult's
                        // CreateResultSet reads it from the start.
                        if (batch.hx(0).UM("@isschema") != null)
                        {
                            return false;
                        }
                        // A data-only batch continues the current result. It reuses columnInfos
                        // and table from the last CreateResultSet, and ReadDataRows consumes it
                        // from index 0 up to any flagged row.
                        _innerRS = new ResultSetBuilder(connection, null).CreateRowSetFromTable(columnInfos, ReadDataRows(), table);
                        if (_innerRS.Next())
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Once IsFinished is false, no more batches are taken. The inner set is closed
                    // and cleared, so later calls to Next and IsSPResult return false.
                    if (_innerRS != null)
                    {
                        _innerRS.Close();
                        _innerRS = null;
                    }
                    return false;
                }
            }
            return true;
        }
        public override bool Absolute(int row)
        {
            return base.Absolute(row);
        }
        public override void Close()
        {
            base.Close();
        }
        /// <summary>
        /// There are three cases. On the first call it takes a batch. If unread rows remain, it
        /// changes nothing. If the batch is used up, it either sets rows to null (when IsFinished
        /// is false) or fetches a new batch and sets rowIndex to 0.
        /// </summary>
        void AdvanceBatch()
        {
            if (rows == null)
            {
                rows = recordStatus.GetRows();
                rowIndex = 0;
                return;
            }
            if (rowIndex >= rows.CM())
            {
                if (!recordStatus.IsFinished())
                {
                    rows = null;
                    return;
                }
                rows = recordStatus.GetRows();
                rowIndex = 0;
            }
        }
        /// <summary>
        /// Builds one result from rowIndex. With no leading flagged rows, the columns come from
        /// recordStatus.GetResult. With flagged rows, AliasColumnResolver loads the columns from
        /// the table name and those rows, and the builder works from the parser. columnInfos is
        /// kept for Next's data-only batches.
        /// </summary>
        IResultSet CreateResultSet()
        {
            // ReadSchemaRows must run first. It consumes the leading flagged rows and leaves
            // rowIndex at the first data row for ReadDataRows.
            ItemList<DataRow2> schemaRows = ReadSchemaRows();
            ItemList<DataRow2> dataRows = ReadDataRows();
            ResultSetBuilder builder = new ResultSetBuilder(connection, null);
            if (schemaRows == null)
            {
                columnInfos = recordStatus.GetResult();
                // When columnInfos.r() holds, the data rows are wrapped in a QueryResultSet with
                // rows affected set to -1, instead of being built against the table.
                if (columnInfos.r())
                {
                    QueryResultSet result = new QueryResultSet(connection, null, dataRows);
                    result.SetRowsAffected(-1);
                    return result;
                }
                return builder.CreateRowSetFromTable(columnInfos, dataRows, table);
            }
            ColumnInfo[] columnArray = AliasColumnResolver.LoadColumns(connection, table.GetName(), schemaRows);
            columnInfos = new ColumnInfoCollection(columnArray);
            return builder.CreateRowSetFromParser(parser, columnInfos, dataRows, table);
        }
        /// <summary>
        /// Any exception from closing the old inner set is ignored. The finally block always clears
        /// the field, so the old set is never left in place for Next to reuse.
        /// </summary>
        void ResetRows(ItemList<DataRow2> batch)
        {
            rows = batch;
            rowIndex = 0;
            if (_innerRS != null)
            {
                try
                {
                    _innerRS.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _innerRS = null;
                }
            }
        }
        ItemList<DataRow2> ReadSchemaRows()
        {
            ItemList<DataRow2> schemaRows = null;
            while (rowIndex < rows.CM())
            {
                DataRow2 row = rows.hx(rowIndex);
                if (row.UM("@isschema") == null)
                {
                    break;
                }
                if (schemaRows == null)
                {
                    schemaRows = new ItemList<DataRow2>();
                }
                if (row.UM("@start") != null && schemaRows.CM() > 0)
                {
                    break;
                }
                schemaRows.Add(row);
                rowIndex++;
            }
            return schemaRows;
        }
        /// <summary>
        /// Never returns null. It stops at the next flagged row, or at the end of the batch,
        /// leaving rowIndex on that row.
        /// </summary>
        ItemList<DataRow2> ReadDataRows()
        {
            ItemList<DataRow2> dataRows = new ItemList<DataRow2>();
            while (rowIndex < rows.CM())
            {
                DataRow2 row = rows.hx(rowIndex);
                if (row.UM("@isschema") != null)
                {
                    break;
                }
                dataRows.Add(row);
                rowIndex++;
            }
            return dataRows;
        }
        /// <summary>
        /// Takes the table from the callable statement first, then from the exec statement.
        /// Otherwise it parses the original text with AliasHelper.Y and copies catalog, schema and
        /// name into a new SqlTable. Any exception there yields a table named DUMMY, so Initialize
        /// still completes.
        /// </summary>
        static SqlTable ResolveTable(SqlParser sqlParser)
        {
            if (sqlParser.GetCallable() != null)
            {
                return sqlParser.GetCallable().GetTable();
            }
            if (sqlParser.GetExec() != null)
            {
                return sqlParser.GetExec().GetTable();
            }
            SqlTable parsed;
            try
            {
                parsed = AliasHelper.Y(new SqlTokenizer(sqlParser.GetOriginal()));
            }
            catch (Exception)
            {
                return new SqlTable("DUMMY");
            }
            return new SqlTable(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName());
        }
    }
    /// <summary>
    /// Forwards to the inner result set through ResultSetBase. Each successful Next records one
    /// event with the arguments 3 and 1, and the context must implement IDataConnection or that
    /// cast throws InvalidCastException.
    /// </summary>
    internal class ResultSetWrapperBase : ResultSetBase, IRangeChecker
    {
        protected internal IDataContext connection;
        protected internal TelemetryReporter
             listener;
        protected internal ResultSetWrapperBase(IDataContext context, IResultSet inner, TelemetryReporter reporter)
             : base(inner)
        {
            connection = context;
            listener = reporter;
        }
        public override bool Next()
        {
            if (base.Next())
            {
                if (listener != null)
                {
                    listener.Record((IDataConnection)connection, 3, 1);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clearing the listener after base.Close makes any later Next skip recording.
        /// </summary>
        public override void Close()
        {
            base.Close();
            connection = null;
            listener = null;
        }
        /// <summary>
        /// Returns false when the inner set does not implement IRangeChecker.
        /// </summary>
        public bool IsInRange(int start, int end)
        {
            return (_innerRS is IRangeChecker && ((IRangeChecker)_innerRS).IsInRange(start, end));
        }
        /// <summary>
        /// Unlike IsInRange, this casts without checking, so an inner set without IRangeChecker
        /// raises InvalidCastException.
        /// </summary>
        public bool TryReadBuffer(int column, out byte[] buffer, out int offset, out int length, out System.Text.Encoding encoding)
        {
            return ((IRangeChecker)_innerRS).TryReadBuffer(column, out buffer, out offset, out length, out encoding);
        }
    }
    /// <summary>
    /// Each read of an output value or the return value records one event, but listing the output
    /// parameters records nothing. When the inner set lacks ISPResultSet, the results are an empty
    /// array or null, and nothing is recorded.
    /// </summary>
    sealed class StoredProcResultSet : ResultSetWrapperBase, ISPResultSet
    {
        protected internal StoredProcResultSet(IDataContext context, IResultSet inner, TelemetryReporter reporter)
            : base(context, inner, reporter)
        {
        }
        public SpParameterInfo[] GetOutputParameters()
        {
            if (_innerRS is ISPResultSet)
            {
                return ((ISPResultSet)_innerRS).GetOutputParameters();
            }
            return new SpParameterInfo[0];
        }
        public object GetOutputValue(string name, int type)
        {
            if (_innerRS is ISPResultSet)
            {
                if (listener != null)
                {
                    listener.Record((IDataConnection)connection, 3, 1);
                }
                return ((ISPResultSet)_innerRS).GetOutputValue(name, type);
            }
            return null;
        }
        public object GetReturnValue(int type)
        {
            if (_innerRS is ISPResultSet)
            {
                if (listener != null)
                {
                    listener.Record((IDataConnection)connection, 3, 1);
                }
                return ((ISPResultSet)_innerRS).GetReturnValue(type);
            }
            return null;
        }
    }
    /// <summary>
    /// Adds result switching to the wrapper. Both methods return false when the inner set does not
    /// implement IMultipleResultSet, and switching records no event.
    /// </summary>
    sealed class MultipleResultSetWrapper : ResultSetWrapperBase, IMultipleResultSet
    {
        protected internal MultipleResultSetWrapper(IDataContext context, IResultSet inner, TelemetryReporter reporter)
            : base(context, inner, reporter)
        {
        }
        public bool NextResult()
        {
            return (_innerRS is IMultipleResultSet && ((IMultipleResultSet)_innerRS).NextResult());
        }
        public bool IsSPResult()
        {
            return (_innerRS is IMultipleResultSet && ((IMultipleResultSet)_innerRS).IsSPResult());
        }
    }
    /// <summary>
    /// Combines result switching with stored procedure output reads, recording events the same way
    /// StoredProcResultSet does.
    /// </summary>
    sealed class MultipleStoredProcResultSet : ResultSetWrapperBase, IMultipleResultSet, ISPResultSet
    {
        protected internal MultipleStoredProcResultSet(IDataContext context, IResultSet inner, TelemetryReporter reporter)
            : base(context, inner, reporter)
        {
        }
        public bool NextResult()
        {
            if (_innerRS is IMultipleResultSet && ((IMultipleResultSet)_innerRS).NextResult())
            {
                // IsSPResult is asked after the switch, so an event is recorded only when the
                // newly current result is a stored procedure result.
                if (((IMultipleResultSet)_innerRS).IsSPResult() && listener != null)
                {
                    listener.Record((IDataConnection)connection, 3, 1);
                }
                return true;
            }
            return false;
        }
        public bool IsSPResult()
        {
            return (_innerRS is IMultipleResultSet && ((IMultipleResultSet)_innerRS).IsSPResult());
        }
        public SpParameterInfo[] GetOutputParameters()
        {
            if (_innerRS is ISPResultSet)
            {
                return ((ISPResultSet)_innerRS).GetOutputParameters();
            }
            return new SpParameterInfo[0];
        }
        public object GetOutputValue(string name, int type)
        {
            if (_innerRS is ISPResultSet)
            {
                if (listener != null)
                {
                    listener.Record((IDataConnection)connection, 3, 1);
                }
                return ((ISPResultSet)_innerRS).GetOutputValue(name, type);
            }
            return null;
        }
        public object GetReturnValue(int type)
        {
            if (_innerRS is ISPResultSet)
            {
                if (listener != null)
                {
                    listener.Record((IDataConnection)connection, 3, 1);
                }
                return ((ISPResultSet)_innerRS).GetReturnValue(type);
            }
            return null;
        }
    }
    /// <summary>
    /// Wraps an IReaderStepper so that Step and GetRecords retry until they succeed or IsExhausted
    /// holds. The attempt count, transient failure count and current wait persist across calls and
    /// are reset only on success. errors holds the ExecutionErrors recorded since the last success.
    /// </summary>
    internal class RetryingRequestExecutor : IReaderStepper
    {
        IDataConnection connection;
        int attempts;
        int waitMillis;
        int maxRetries;
        int transientFailures;
        IReaderStepper inner;
        ItemList<ExecutionError> errors;
        public RetryingRequestExecutor(IDataConnection dataConnection, IReaderStepper stepper)
        {
            connection = dataConnection;
            inner = stepper;
            errors = new ItemList<ExecutionError>();
            attempts = 0;
            waitMillis = GetRetryWaitMilliseconds(dataConnection);
            maxRetries = GetMaxRetries(dataConnection);
            transientFailures = 0;
        }
        /// <summary>
        /// When retries run out, the method returns without throwing, and the recorded errors stay
        /// in GetRecordedErrors. Example with a 2000 ms wait, four retries and a() always -1: four
        /// tries fail, with sleeps of 2000, 4000, 8000 and 16000 ms.
        /// </summary>
        public void Step()
        {
            bool succeeded = false;
            while (!IsExhausted())
            {
                ExecutionError error = null;
                try
                {
                    inner.Step();
                    succeeded = true;
                    attempts = 0;
                    waitMillis = GetRetryWaitMilliseconds(connection);
                    transientFailures = 0;
                    break;
                }
                catch (ExecutionError ex)
                {
                    error = ex;
                }
                catch (ProviderException ex)
                {
                    // Errors for which StringUtil2.QW returns non-null do not sleep and do not
                    // count as attempts. The second one since the last success is rethrown.
                    Exception transient = StringUtil2.QW(ex, typeof(TransientError));
                    if (transient != null)
                    {
                        if (transient is ExpiredTokenException)
                        {
                            // The first RetryingDataAccess2 in the connection's read-access chain
                            // is asked to refresh and then authenticate with the Refresh flag.
                            // Without one, the retry goes ahead unchanged.
                            RetryingDataAccess2 tokenAccess = FindTokenAccess(connection);
                            if (tokenAccess != null)
                            {
                                tokenAccess.RequestRefresh();
                                tokenAccess.Authenticate(ExecuteFlags.Refresh);
                            }
                        }
                        transientFailures++;
                        if (transientFailures >= 2)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        // Other provider errors are retried only when an ExecutionError sits in
                        // their InnerException chain. Otherwise the original exception propagates.
                        error = FindExecutionError(ex);
                        if (error == null)
                        {
                            throw;
                        }
                    }
                }
                if (error != null)
                {
                    if (error.a() > 0)
                    {
                        waitMillis = error.a();
                    }
                    // A positive a() replaces waitMillis and becomes the base for later doubling.
                    // A value of 0 keeps the current wait unchanged, and RecordRetry does not
                    // double it either.
                    System.Threading.Thread.Sleep(waitMillis);
                    RecordRetry(error);
                }
            }
            if (succeeded)
            {
                errors.Clear();
            }
        }
        /// <summary>
        /// Calls inner.Step with no retry handling of its own, so whatever it throws goes to the
        /// try that encloses the call.
        /// </summary>
        public void RetryInnerExecute()
        {
            inner.Step();
        }
        /// <summary>
        /// Returns null when no try succeeds and nothing is thrown. Unlike Step, a recorded error
        /// sets rerun so the request is issued again before the next read.
        /// </summary>
        public ItemList<DataRow2> GetRecords()
        {
            bool succeeded = false;
            bool rerun = false;
            ItemList<DataRow2> records = null;
            while (!IsExhausted())
            {
                ExecutionError error = null;
                try
                {
                    // Because the reissue runs inside this try, its failure is handled like a
                    // failed read.
                    if (rerun)
                    {
                        rerun = false;
                        RetryInnerExecute();
                    }
                    records = inner.GetRecords();
                    succeeded = true;
                    attempts = 0;
                    transientFailures = 0;
                    waitMillis = GetRetryWaitMilliseconds(connection);
                    break;
                }
                catch (ExecutionError ex)
                {
                    error = ex;
                }
                catch (ProviderException ex)
                {
                    // The RetryInnerExecute call in this branch runs inside the catch block, so an
                    // exception it throws leaves GetRecords without retry handling.
                    Exception transient = StringUtil2.QW(ex, typeof(TransientError));
                    if (transient != null)
                    {
                        if (transient is ExpiredTokenException)
                        {
                            RetryingDataAccess2 tokenAccess = FindTokenAccess(connection);
                            if (tokenAccess != null)
                            {
                                tokenAccess.RequestRefresh();
                                tokenAccess.Authenticate(ExecuteFlags.Refresh);
                            }
                        }
                        // A failed read needs the request issued again before the next GetRecords
                        // try, so the inner step is rerun here, and inside the next try after each
                        // recorded error below.
                        RetryInnerExecute();
                        transientFailures++;
                        if (transientFailures >= 2)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        error = FindExecutionError(ex);
                        if (error == null)
                        {
                            throw;
                        }
                    }
                }
                if (error != null)
                {
                    if (error.a() > 0)
                    {
                        waitMillis = error.a();
                    }
                    System.Threading.Thread.Sleep(waitMillis);
                    RecordRetry(error);
                    rerun = true;
                }
            }
            if (succeeded)
            {
                errors.Clear();
            }
            return records;
        }
        /// <summary>
        /// Returns the list itself. The next successful Step or GetRecords empties it.
        /// </summary>
        public ItemList<ExecutionError> GetRecordedErrors()
        {
            return errors;
        }
        /// <summary>
        /// Example: a configured maximum of 0 becomes 1, so a single ExecutionError ends the loop.
        /// </summary>
        bool IsExhausted()
        {
            if (transientFailures >= 2)
            {
                return true;
            }
            if (attempts >= maxRetries)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Doubles the wait only when a() is negative. The log message is written only when the
        /// connection is a ProviderConnection2.
        /// </summary>
        void RecordRetry(ExecutionError error)
        {
            attempts++;
            if (error.a() < 0)
            {
                waitMillis = waitMillis * 2;
            }
            errors.Add(error);
            if (connection is ProviderConnection2)
            {
                ((ProviderConnection2)connection).LogMessage(LocalizedMessages2.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
				{
					attempts,
					StringUtil2.QA(error)
				}), 2, "INFO", "Connec");
            }
        }
        /// <summary>
        /// A connection property read that throws ProviderException counts as unset. Any value
        /// above -1 is accepted, so 0 at either level means retries do not sleep. The fallback is
        /// 2000 ms.
        /// </summary>
        public static int GetRetryWaitMilliseconds(IDataConnection dataConnection)
        {
            int waitTime;
            int configured = 0;
            try
            {
                configured = StringUtil2.z(dataConnection.GetConnectionProperty("RetryWaitTime"), -1);
            }
            catch (ProviderException)
            {
                configured = -1;
            }
            if (configured > -1)
            {
                waitTime = configured;
            }
            else
            {
                if (ConfigStore.ConfigSource.GetConfigAsInteger(DbOptions.RetryWaitTime) > -1)
                {
                    waitTime = ConfigStore.ConfigSource.GetConfigAsInteger(DbOptions.RetryWaitTime);
                }
                else
                {
                    waitTime = 2000;
                }
            }
            return waitTime;
        }
        /// <summary>
        /// Uses the same precedence as GetRetryWaitMilliseconds, with a default of 4. A result of 0
        /// or below becomes 1.
        /// </summary>
        public static int GetMaxRetries(IDataConnection dataConnection)
        {
            int retries;
            int configured = 0;
            try
            {
                configured = StringUtil2.z(dataConnection.GetConnectionProperty("MaximumRequestRetries"), -1);
            }
            catch (ProviderException)
            {
                configured = -1;
            }
            if (configured > -1)
            {
                retries = configured;
            }
            else
            {
                if (ConfigStore.ConfigSource.GetConfigAsInteger(DbOptions.MaximumRequestRetries) > -1)
                {
                    retries = ConfigStore.ConfigSource.GetConfigAsInteger(DbOptions.MaximumRequestRetries);
                }
                else
                {
                    retries = 4;
                }
            }
            if (retries <= 0)
            {
                retries = 1;
            }
            return retries;
        }
        /// <summary>
        /// Starts at the InnerException, so a ProviderException that is itself an ExecutionError is
        /// not matched here.
        /// </summary>
        ExecutionError FindExecutionError(ProviderException exception)
        {
            for (Exception current = exception.InnerException; current != null; current = current.InnerException)
            {
                if (current is ExecutionError)
                {
                    return (ExecutionError)current;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null when the connection is not a ProviderConnection2 or when its read-access
        /// chain holds no RetryingDataAccess2.
        /// </summary>
        RetryingDataAccess2 FindTokenAccess(IDataConnection dataConnection)
        {
            if (!(dataConnection is ProviderConnection2))
            {
                return null;
            }
            for (IDataAccess access = ((ProviderConnection2)dataConnection).GetReadAccess(); access != null; access = access.GetNext())
            {
                if (access is RetryingDataAccess2)
                {
                    return (RetryingDataAccess2)access;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// NextAccess and Connection are assigned before calling Shutdown because Shutdown captures
    /// both in the retrier, and the retrier reads its settings from Connection. Shutdown installs
    /// the retrier only when NextAccess implements IExceptionFilter, and sets it to null otherwise.
    /// </summary>
    internal class RetryingDataAccess : ForwardingDataAccess2
    {
        public RetryingDataAccess(IDataConnection dataConnection, IDataAccess access)
        {
            NextAccess = access;
            Connection = dataConnection;
            Shutdown();
        }
        public override void Shutdown()
        {
            if (NextAccess is IExceptionFilter)
            {
                forwarder = new DynamicInvokeRetrier(NextAccess, (IExceptionFilter)NextAccess, Connection);
                return;
            }
            forwarder = null;
        }
        /// <summary>
        /// The wait and retry limit are read once, when the retrier is constructed. Unlike
        /// RetryingRequestExecutor, the wait is never doubled; only a positive a() from an
        /// ExecutionError replaces it.
        /// </summary>
        internal sealed class DynamicInvokeRetrier : CallDispatcher
        {
            int retryWaitMillis;
            int maxRetries;
            IDataAccess access;
            IExceptionFilter filter;
            IDataConnection connection = null;
            public DynamicInvokeRetrier(IDataAccess dataAccess, IExceptionFilter exceptionFilter, IDataConnection dataConnection)
            {
                access = dataAccess;
                filter = exceptionFilter;
                connection = dataConnection;
                retryWaitMillis = RetryingRequestExecutor.GetRetryWaitMilliseconds(dataConnection);
                maxRetries = RetryingRequestExecutor.GetMaxRetries(dataConnection);
            }
            /// <summary>
            /// DynamicInvoke wraps exceptions thrown by the target in TargetInvocationException,
            /// which is why the inner exception is the one reported and thrown.
            /// </summary>
            public override object Dispatch(Delegate method, object[] args)
            {
                object result = null;
                int attempt = 0;
                int wait = retryWaitMillis;
                Exception failure = null;
                Exception retryable = null;
                while (true)
                {
                    try
                    {
                        attempt++;
                        result = method.DynamicInvoke(args);
                        failure = null;
                    }
                    catch (Exception ex)
                    {
                        // attempt is incremented before each call, so up to maxRetries + 1 calls
                        // are made. Example: with maxRetries 4, the fifth failure gives up after
                        // four sleeps.
                        if (attempt > maxRetries || (!StringUtil2.QP(ex, typeof(ExecutionError)) && !StringUtil2.QP(ex, typeof(TransientError))))
                        {
                            if (ex.InnerException != null)
                            {
                                filter.ReportError(ex.InnerException);
                                failure = ex.InnerException;
                            }
                            else
                            {
                                filter.ReportError(ex);
                                failure = ex;
                            }
                            break;
                        }
                        retryable = StringUtil2.QW(ex, typeof(ExecutionError));
                        if (retryable != null)
                        {
                            if (((ExecutionError)retryable).a() > 0)
                            {
                                wait = ((ExecutionError)retryable).a();
                            }
                        }
                        else
                        {
                            retryable = StringUtil2.QW(ex, typeof(TransientError));
                        }
                        if (retryable == null)
                        {
                            filter.ReportError(ex);
                            break;
                        }
                        // The log message is written before sleeping, and only when the connection
                        // has a logger.
                        if (connection.GetLogger() != null)
                        {
                            connection.GetLogger().Log(1, "Core ", LocalizedMessages2.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
							{
								attempt,
								StringUtil2.QA(retryable)
							}));
                        }
                        System.Threading.Thread.Sleep(wait);
                        // ShouldRetry is consulted only after the sleep. A refusal throws the
                        // exception without a ReportError call.
                        if (!filter.ShouldRetry(retryable))
                        {
                            if (ex.InnerException != null)
                            {
                                failure = ex.InnerException;
                            }
                            else
                            {
                                failure = ex;
                            }
                            break;
                        }
                        continue;
                    }
                    break;
                }
                // Rethrowing the unwrapped exception means callers see the target's own exception
                // type.
                if (failure != null)
                {
                    throw failure;
                }
                return result;
            }
        }
    }
    /// <summary>
    /// Holds what a page request needs. The connection is taken from the provider when the request
    /// is constructed, and subclasses start work in Step and collect rows in GetRecords.
    /// </summary>
    internal abstract class PageRequestBase : IReaderStepper
    {
        protected internal ProviderConnection2
             connection;
        protected internal MetadataCacheManager pageProvider;
        protected internal ConnectionProperties queryName;
        protected internal object requestKey;
        protected internal SynchronizedHashtable requestOptions;
        public abstract void Step();
        public abstract ItemList<DataRow2> GetRecords();
        protected internal PageRequestBase(MetadataCacheManager provider, ConnectionProperties properties, object key, SynchronizedHashtable options)
        {
            queryName = properties;
            requestKey = key;
            requestOptions = options;
            pageProvider = provider;
            connection = pageProvider.GetDataConnection();
        }
        public ProviderConnection2 GetConnection()
        {
            return connection;
        }
    }
    sealed class SimplePageRequest : PageRequestBase
    {
        StatementCollector
             collector;
        public SimplePageRequest(MetadataCacheManager provider, ConnectionProperties properties, object key, SynchronizedHashtable options)
             : base(provider, properties, key, options)
        {
        }
        /// <summary>
        /// The collector is created, and registered through the OperationContext cast of queryName,
        /// before the submit call. A string key with no matching file and no OperationBase key
        /// leaves the request unsent.
        /// </summary>
        public override void Step()
        {
            SchemaLocation location = null;
            if (requestKey is string)
            {
                location = pageProvider.FindFile((string)requestKey);
            }
            if (location != null || requestKey is OperationBase)
            {
                collector = new StatementCollector();
                ((OperationContext)queryName).n().RM(new ItemCollector(collector));
            }
            if (requestKey is OperationBase)
            {
                pageProvider.SubmitResultWithOptions(queryName, (OperationBase)requestKey, requestOptions);
                return;
            }
            if (location != null)
            {
                pageProvider.ExecuteFileLoadWithOptions(queryName, location, requestOptions);
            }
        }
        /// <summary>
        /// Never returns null. It returns an empty list when Step created no collector or when
        /// TakeStatements returns null.
        /// </summary>
        public override ItemList<DataRow2> GetRecords()
        {
            ItemList<DataRow2> records = null;
            if (collector != null)
            {
                records = collector.TakeStatements();
            }
            if (records == null)
            {
                return new ItemList<DataRow2>();
            }
            return records;
        }
    }
    /// <summary>
    /// Throttles concurrent iterator requests per user and query, using the static semaphores and
    /// slot pools below.
    /// </summary>
    sealed class IteratorPageRequest : PageRequestBase
    {
        IFeedBase feed;
        MirorelIterator iterator;
        string queryId;
        int slotKey;
        System.Threading.Semaphore semaphore;
        public IteratorPageRequest(MetadataCacheManager provider, ConnectionProperties properties, object key, SynchronizedHashtable options, SQLQuery query, IFeedBase feedBase)
             : base(provider, properties, key, options)
        {
            feed = feedBase;
            if (query != null)
            {
                queryId = query.GetQueryId();
                return;
            }
            // Without a query, the id is empty, so all such requests from one user share the
            // semaphore keyed "user:".
            queryId = "";
        }
        public override void Step()
        {
            // Takes a semaphore permit and a slot here; GetRecords gives them back in its finally
            // block, and Step gives them back itself when it fails after taking them. Every
            // successful Step on this type must therefore be followed by a GetRecords call, or
            // the permit for this user and query stays held.
            slotKey = AcquireIterator((IDataConnection)connection, queryId, out semaphore);
            try
            {
            SchemaLocation location = null;
            SynchronizedHashtable options = null;
            if (requestKey is string)
            {
                location = pageProvider.FindFile((string)requestKey);
            }
            if (location != null || requestKey is OperationBase)
            {
                options = requestOptions;
                if (options == null)
                {
                    options = new SynchronizedHashtable();
                }
                // The slot number is written as a string. When requestOptions was supplied, it is
                // written into that same table.
                options.Put("iterator@key", string.Concat(slotKey));
            }
            if (requestKey is OperationBase)
            {
                iterator = pageProvider.CreateResultRequest(queryName, (OperationBase)requestKey, options, feed);
            }
            else
            {
                if (location != null)
                {
                    iterator = pageProvider.CreateFileRequest(queryName, location, options, feed);
                }
            }
            if (iterator != null)
            {
                // The queue size comes from the connection's ParallelPageProviderQueueSize option,
                // with 5000 passed as the fallback.
                iterator.SetQueueSize(GetConnection().GetIntOptionFor(DbOptions.ParallelPageProviderQueueSize, 5000));
                iterator.SetOverflowPolicy(1);
                iterator.SetTimeout(-1);
                if (feed is IPageEventSink)
                {
                    iterator.SetStateListener((IPageEventSink)feed);
                }
            }
            }
            catch (Exception)
            {
                ReleaseIterator((IDataConnection)connection, slotKey, semaphore);
                throw;
            }
        }
        /// <summary>
        /// Reads items until the iterator finishes or TryWait fails. The finally block releases the
        /// permit and slot even when there is no iterator or reading throws.
        /// </summary>
        public override ItemList<DataRow2> GetRecords()
        {
            try
            {
                ItemList<DataRow2> records = new ItemList<DataRow2>();
                if (iterator != null)
                {
                    while (!(iterator.IsFinished()) && iterator.TryWait(-1))
                    {
                        records.Add(iterator.ReadItem());
                    }
                }
                return records;
            }
            finally
            {
                ReleaseIterator((IDataConnection)connection, slotKey, semaphore);
            }
        }
        /// <summary>
        /// GetKeys marks each Free slot Reserved and returns their indices. Those slots are not
        /// handed out again until ClearIterator or ReleaseSlot frees them. Returns an empty list
        /// when the user has no pool.
        /// </summary>
        public static ItemList<string> GetActiveIteratorKeys(IDataConnection dataConnection)
        {
            string user = dataConnection.GetConnectionProperty("_userconnection");
            if (StringUtil2.ge(user))
            {
                throw ErrorFactory2.d("CoreException", "Unknown connection: _userconnection is not defined", new object[0]);
            }
            lock (slotPools)
            {
                if (slotPools.ContainsKey(user))
                {
                    return (slotPools.Get(user)).GetKeys();
                }
            }
            return new ItemList<string>();
        }
        /// <summary>
        /// Uses 5 when StringUtil2.z throws ProviderException. An exception from reading the
        /// property itself is outside the try and propagates.
        /// </summary>
        static int GetMaxThreads(IDataConnection dataConnection)
        {

            int maxThreads = 5;
            string value = dataConnection.GetConnectionProperty("MaxThreads");
            try
            {
                maxThreads = StringUtil2.z(value, 5);
                return maxThreads;
            }
            catch (ProviderException)
            {
                maxThreads = 5;
                return maxThreads;
            }
        }
        /// <summary>
        /// Semaphores are keyed by user and query, while pools are keyed by user alone. A semaphore
        /// is created with MaxThreads permits the first time its key is used, so a later change to
        /// MaxThreads takes effect only after ClearIterator or ClearUserSlots removes it. Neither
        /// lock is held while waiting.
        /// </summary>
        static int AcquireIterator(IDataConnection dataConnection, string query, out System.Threading.Semaphore semaphore)
        {
            semaphore = null;
            string user = dataConnection.GetConnectionProperty("_userconnection");
            if (StringUtil2.ge(user))
            {
                throw ErrorFactory2.d("mirorel:pageresult:acquire page", "Unknown connection: _userconnection is not defined", new object[0]);
            }
            string key = user + ":" + query;
            lock (semaphores)
            {
                if (!semaphores.ContainsKey(key))
                {
                    int maxThreads = GetMaxThreads(dataConnection);
                    semaphore = new System.Threading.Semaphore(maxThreads, maxThreads);
                    semaphores.Put(key, semaphore);

                }
                else
                {
                    semaphore = (semaphores.Get(key));
                }
            }
            IteratorSlotPool pool = null;
            lock (slotPools)
            {
                if (!slotPools.ContainsKey(user))
                {
                    pool = new IteratorSlotPool();
                    slotPools.Put(user, pool);
                }
                else
                {
                    pool = (slotPools.Get(user));
                }
            }
            try
            {
                // Example: with MaxThreads 2, a third concurrent Step for the same user and query
                // blocks until a GetRecords releases a permit, or fails after 120000 ms.
                if (!semaphore.WaitOne(120000))
                {
                    throw ErrorFactory2.d("mirorel:iterator", "Timeout when acquiring iterator semaphore.", new object[0]);
                }
            }
            catch (Exception ex)
            {
                // The timeout error thrown above is also caught here, so a timeout surfaces
                // wrapped as the cause of this failure.
                throw ErrorFactory2.c("mirorel:iterator", "Failed to acquire iterator semaphore.", ex, new object[0]);
            }
            // The slot is taken only after the permit is held.
            int slot = pool.AcquireSlot();
            return slot;
        }
        static void ReleaseIterator(IDataConnection dataConnection, int slot, System.Threading.Semaphore semaphore)
        {
            // The semaphore acquired is released even if a clear removed it in the meantime, so a
            // newer one under the same key is not over-released.
            string user = dataConnection.GetConnectionProperty("_userconnection");
            // If the user's pool still exists, the slot goes back to it as Free.
            lock (slotPools)
            {
                if (slotPools.ContainsKey(user))
                {
                    (slotPools.Get(user)).ReleaseSlot(slot);
                }
            }
            if (semaphore != null)
            {
                semaphore.Release(1);
            }
        }
        /// <summary>
        /// Removes every semaphore whose key starts with the user and a colon, and empties the
        /// user's slot list. With a null user the prefix is just a colon, and the pool step is
        /// skipped.
        /// </summary>
        public static void ClearUserSlots(IDataConnection dataConnection)
        {
            string user = dataConnection.GetConnectionProperty("_userconnection");
            lock (semaphores)
            {
                ItemEnumerator semaphoreKeys = semaphores.GetKeyReader();
                while (semaphoreKeys.lA())
                {
                    string key = (string)semaphoreKeys.lV();
                    if (key.StartsWith(user + ":"))
                    {
                        semaphores.Take(key);
                    }
                }
            }
            lock (slotPools)
            {
                if (user != null && slotPools.ContainsKey(user))
                {
                    (slotPools.Get(user)).Clear();
                }
            }
        }
        /// <summary>
        /// Drops one query's semaphore, but frees every Reserved slot in the user's pool, not only
        /// that query's.
        /// </summary>
        public static void ClearIterator(IDataConnection dataConnection, string query)
        {
            string user = dataConnection.GetConnectionProperty("_userconnection");
            string key = user + ":" + query;
            lock (semaphores)
            {
                if (semaphores.ContainsKey(key))
                {
                    semaphores.Take(key);
                }
            }
            lock (slotPools)
            {
                if (slotPools.ContainsKey(user))
                {
                    (slotPools.Get(user)).ReleaseReserved();
                }
            }
        }
        /// <summary>
        /// Static, so these tables are shared by every request in the process. Each one is guarded
        /// by locking the table itself.
        /// </summary>
        static TypedHashtable<string, IteratorSlotPool> slotPools = new TypedHashtable<string, IteratorSlotPool>();
        static TypedHashtable<string, System.Threading.Semaphore> semaphores = new TypedHashtable<string, System.Threading.Semaphore>();
    }
    /// <summary>
    /// Slot states live in a list indexed by slot number, and every access happens under sync.
    /// Slots are never removed except by Clear. Example: for states InUse, Free, InUse, AcquireSlot
    /// returns 1; with no Free entry, it appends a new state and returns 3.
    /// </summary>
    sealed class IteratorSlotPool
    {
        static int InUse = 1;
        static int Reserved = 2;
        static int Free = 3;
        ItemList<int> states;
        object sync = new object();
        public IteratorSlotPool()
        {
            states = new ItemList<int>();
        }
        public ItemList<string> GetKeys()
        {
            ItemList<string> keys = new ItemList<string>();
            lock (sync)
            {
                for (int index = 0; index < states.CM(); index++)
                {
                    if (states.hx(index) == Free)
                    {
                        keys.Add(StringUtil2.gN(index));
                        states.b(index, Reserved);
                    }
                }
            }
            return keys;
        }
        public int AcquireSlot()
        {
            int slot = -1;
            lock (sync)
            {
                for (int index = 0; index < states.CM(); index++)
                {
                    if (states.hx(index) == Free)
                    {
                        slot = index;
                        break;
                    }
                }
                if (slot < 0)
                {
                    states.Add(InUse);
                    slot = states.CM() - 1;
                }
                else
                {
                    states.b(slot, InUse);
                }
                return slot;
            }
        }
        /// <summary>
        /// An index outside the list throws. Any index inside it becomes Free, whatever its
        /// previous state.
        /// </summary>
        public void ReleaseSlot(int slot)
        {
            lock (sync)
            {
                if (slot < 0 || slot >= states.CM())
                {
                    throw ErrorFactory2.d("MIRORELIterator", "Should not happen.", new object[0]);
                }
                states.b(slot, Free);
            }
        }
        public void ReleaseReserved()
        {
            lock (sync)
            {
                for (int index = 0; index < states.CM(); index++)
                {
                    if (states.hx(index) == Reserved)
                    {
                        states.b(index, Free);
                    }
                }
            }
        }
        public void Clear()
        {
            lock (sync)
            {
                states = new ItemList<int>();
            }
        }
    }
    /// <summary>
    /// Like IteratorPageRequest but without semaphore, slot or queue size. The key is cast to
    /// string, so a key of another type throws InvalidCastException.
    /// </summary>
    sealed class ProviderPageRequest : PageRequestBase
    {
        IFeedBase feed;
        MirorelIterator iterator;
        public ProviderPageRequest(MetadataCacheManager provider, ConnectionProperties properties, object key, SynchronizedHashtable options, IFeedBase feedBase)
             : base(provider, properties, key, options)
        {
            feed = feedBase;
        }
        public override void Step()
        {
            SchemaLocation location = pageProvider.FindFile((string)requestKey);
            if (location != null)
            {
                SynchronizedHashtable options = requestOptions;
                if (options == null)
                {
                    options = new SynchronizedHashtable();
                }
                iterator = pageProvider.CreateFileRequest(queryName, location, options, feed);
            }
            if (iterator != null)
            {
                iterator.SetOverflowPolicy(1);
                iterator.SetTimeout(-1);
                if (feed is IPageEventSink)
                {
                    iterator.SetStateListener((IPageEventSink)feed);
                }
            }
        }

        /// <summary>
        /// Returns an empty list when Step created no iterator. Nothing is released here.
        /// </summary>
        public override ItemList<DataRow2> GetRecords()
        {
            ItemList<DataRow2> records = new ItemList<DataRow2>();
            if (iterator != null)
            {
                while (!(iterator.IsFinished()) && iterator.TryWait(-1))
                {
                    records.Add(iterator.ReadItem());
                }
                return records;
            }
            return records;
        }
    }
    /// <summary>
    /// The base message is the message alone. fullMessage joins the area and the message with " --
    /// ", treating a null area as empty; for example, "Cluster" and "No more channels." give
    /// "Cluster -- No more channels.".
    /// </summary>
    class ContextualException : Exception
    {
        string context;
        string fullMessage;
        public ContextualException(string area, string message)
            : base(message)
        {
            context = area;
            fullMessage = ((area == null) ? "" : area) + " -- " + message;
        }
        public ContextualException(string area, string message, Exception inner)
            : base(message, inner)
        {
            context = area;
            fullMessage = ((area == null) ? "" : area) + " -- " + message;
        }
    }
    /// <summary>
    /// Uses a fixed area and message and keeps the given exception as the inner exception.
    /// </summary>
    sealed class ClusterChannelException : ContextualException
    {
        public ClusterChannelException(Exception inner)
            : base("Cluster", "No more channels.", inner)
        {
        }
    }
}
