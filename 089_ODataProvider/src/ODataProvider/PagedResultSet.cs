/*
 * Reads paged OData responses as SQL result sets and adds retries, telemetry and concurrency
 * limits around that reading. PagedResultSet walks row batches from an IResultSet2. It splits each
 * batch into groups of schema rows followed by data rows and turns each group into one inner
 * result set. The telemetry wrappers forward calls to an inner result set and report row reads and
 * stored-procedure output reads. RetryingRequestExecutor and RetryingInvoker repeat failing
 * requests with a wait between tries. The page iterators pull rows from a page provider, and
 * QueryPageIterator holds a per-query semaphore and a per-connection slot from static maps between
 * Start and GetMessages.
 */
using System;
using System.Text;
using System.Threading;
using static ODataProvider.ODataConnection2;

namespace ODataProvider
{
  /// <summary>
  /// Exposes a stream of row batches as a sequence of results. Initialize must be called first,
  /// NextResult moves to the next schema group, and Next continues into later batches that hold
  /// only data rows for the current columns.
  /// </summary>
  internal sealed class PagedResultSet : BatchResultSetBase, EvdeFen.Sql.IMultipleResultSet
  {
    /// <summary>
    /// Next and AdvanceBatch fetch a further batch from it with GetRowsCurrent only after HasRows
    /// returns true.
    /// </summary>
    private IResultSet2 results;

    /// <summary>
    /// Batch being read, with batchIndex pointing at its next unread row; null after AdvanceBatch
    /// finds no further batch.
    /// </summary>
    private ItemList2<DataRow2> currentBatch;

    private EvdeFen.Sql.SQLQuery query;

    /// <summary>
    /// Columns of the latest inner result set; Next reuses them for continuation batches that carry
    /// no schema rows of their own.
    /// </summary>
    private ColumnSet columns;

    /// <summary>
    /// Resolved once in Initialize and passed to every result set the factory builds.
    /// </summary>
    private EvdeFen.Sql.SqlTable table;

    /// <summary>
    /// Stays -1 until the first batch is loaded, then runs from 0 up to the batch's row count.
    /// </summary>
    private int batchIndex = -1;

    public PagedResultSet(IDataConnection2 g, IResultSet2 e, EvdeFen.Sql.SQLQuery rs) : base(g, null)
    {
      results = e;
      query = rs;
    }

    public void Initialize()
    {
      // The table is resolved after the first batch is loaded but before the inner result set is
      // built, because CreateInnerResultSet passes it to the factory and to ColumnInfoBuilder.
      AdvanceBatch();
      table = ResolveTable(query);
      _innerRS = CreateInnerResultSet();
      if (_innerRS != null) {
        K = _innerRS.GetMetadata();
      }
    }

    public bool NextResult()
    {
      // The current result is closed and its metadata K cleared before advancing, so a false
      // return leaves no stale result or metadata behind.
      if (_innerRS != null) {
        _innerRS.Close();
        _innerRS = null;
        K = null;
      }
      // When unread rows remain, AdvanceBatch keeps the current batch, so the next schema group in
      // that same batch starts the new result.
      AdvanceBatch();
      // Null here means the source has run out of batches.
      if (currentBatch == null) {

        return false;
      }
      _innerRS = CreateInnerResultSet();
      K = _innerRS.GetMetadata();
      return true;
    }

    public bool IsSPResult()
    {
      if (_innerRS != null && _innerRS is EvdeFen.Sql.ISPResultSet) {

        return true;
      }
      return false;
    }

    public override bool Previous()
    {
      return base.Previous();
    }

    public override bool Next()
    {
      // Null after Next has drained every batch or after ResetBatch, so Next keeps returning false
      // until NextResult builds a new inner result set.
      if (_innerRS == null) {

        return false;
      }
      if (_innerRS.Next()) {

        return true;
      }
      // When the inner result set is used up, later batches are fetched. An empty batch is
      // skipped, and the loop ends only when the source has no more rows.
      for (; ; ) {
        if (!results.HasRows()) {

          break;
        }
        ItemList2<DataRow2> rows = results.GetRowsCurrent();
        if (rows.Ux() > 0) {
          ResetBatch(rows);
          // A batch that opens with a schema row belongs to the next result. It stays loaded at
          // index 0, and ResetBatch has already closed the inner result set, so NextResult reads
          // its schema rows from there.
          if (rows.VI(0).Dq("@isschema") != null) {

            return false;
          }
          // A continuation batch is read with the columns of the current result. ReadDataRows
          // stops at the first schema row and leaves the rest of the batch for NextResult; if the
          // new result set has no row, the loop tries the next batch.
          _innerRS = new ResultFactory(M, null).N(columns, ReadDataRows(), table);
          if (_innerRS.Next()) {

            return true;
          }
        }
      }
      // Reached only when the source has no more rows; clearing the inner result set makes later
      // calls return false at once.
      if (_innerRS != null) {
        _innerRS.Close();
        _innerRS = null;
      }
      return false;
    }

    public override bool Absolute(int rowCount)
    {
      return base.Absolute(rowCount);
    }

    public override void Close()
    {
      base.Close();
    }

    /// <summary>
    /// Loads the first batch on the first call, and after that fetches a new batch only once
    /// batchIndex has passed the end of the current one. Example: a 10-row batch whose first result
    /// used rows 0 to 5 keeps batchIndex at 6, so no fetch happens.
    /// </summary>
    private void AdvanceBatch()
    {
      if (currentBatch == null) {
        currentBatch = results.GetRowsCurrent();
        batchIndex = 0;
        return;
      }
      if (batchIndex >= currentBatch.Ux()) {
        // With no further batch, currentBatch becomes null, which NextResult reports as no more
        // results.
        if (!results.HasRows()) {
          currentBatch = null;
          return;
        }
        currentBatch = results.GetRowsCurrent();
        batchIndex = 0;
      }
    }

    /// <summary>
    /// Consumes the schema rows and then the data rows at batchIndex, so each call moves past one
    /// schema group. Both paths assign columns, which Next relies on for continuation batches.
    /// </summary>
    private EvdeFen.Sql.IResultSet CreateInnerResultSet()
    {
      ItemList2<DataRow2> schemaRows = ReadSchemaRows();
      ItemList2<DataRow2> dataRows = ReadDataRows();
      ResultFactory factory = new ResultFactory(M, null);
      // Without schema rows the columns come from results.GetResultRow(). When columns.o() is
      // true, the data rows go into a ListResultSet instead of the factory.
      if (schemaRows == null) {
        columns = results.GetResultRow();
        if (columns.o()) {
          ListResultSet empty = new ListResultSet(M, null, dataRows);
          empty.t(-1);
          return empty;
        }
        return factory.N(columns, dataRows, table);
      }
      // With schema rows, the column infos are built from them under the resolved table's name,
      // and factory.W also receives the parsed query.
      EvdeFen.Sql.ColumnInfo[] columnInfos = ColumnInfoBuilder.N((EvdeFen.Sql.IDataConnection)M, table.GetName(), schemaRows);
      columns = new ColumnSet(columnInfos);
      return factory.W(query.GetQuery(), columns, dataRows, table);
    }

    /// <summary>
    /// Switches to a freshly fetched batch at its first row and closes the old inner result set. An
    /// exception from Close is discarded, and finally still clears the field, so the caller starts
    /// from a null inner result set.
    /// </summary>
    private void ResetBatch(ItemList2<DataRow2> rows)
    {
      this.currentBatch = rows;
      batchIndex = 0;
      if (_innerRS != null) {
        try {
          _innerRS.Close();
        }
        catch (Exception) {
        }
        finally {
          _innerRS = null;
        }
      }
    }

    private ItemList2<DataRow2> ReadSchemaRows()
    {
      ItemList2<DataRow2> rows = null;
      while (batchIndex < currentBatch.Ux()) {
        DataRow2 row = currentBatch.VI(batchIndex);
        if (row.Dq("@isschema") == null) {

          break;
        }
        if (rows == null) {
          rows = new ItemList2<DataRow2>();
        }
        if (row.Dq("@start") != null && rows.Ux() > 0) {

          break;
        }
        rows.Add(row);
        batchIndex++;
      }
      return rows;
    }

    /// <summary>
    /// Collects rows up to the next schema row or the end of the batch; the list is never null but
    /// may be empty.
    /// </summary>
    private ItemList2<DataRow2> ReadDataRows()
    {
      ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
      while (batchIndex < currentBatch.Ux()) {
        DataRow2 row = currentBatch.VI(batchIndex);
        if (row.Dq("@isschema") != null) {

          break;
        }
        rows.Add(row);
        batchIndex++;
      }
      return rows;
    }

    /// <summary>
    /// Tries the parsed query's callable, then its exec statement, then the SpName setting. Any
    /// exception from reading or casting that setting falls through to a placeholder table named
    /// DUMMY.
    /// </summary>
    private static EvdeFen.Sql.SqlTable ResolveTable(EvdeFen.Sql.SQLQuery q)
    {
      EvdeFen.Sql.SqlParser parser = q.GetQuery();
      if (parser.GetCallable() != null) {

        return parser.GetCallable().GetTable();
      }
      if (parser.GetExec() != null) {

        return parser.GetExec().GetTable();
      }
      try {

        return (EvdeFen.Sql.SqlTable)q.GetSettings().N("SpName");
      }
      catch (Exception) {
      }
      return EvdeFen.Sql.SqlTable.CreateBuilder("DUMMY").Build();
    }
  }

  /// <summary>
  /// Forwards reads to the wrapped result set and reports each successful Next through telemetry.Q.
  /// It skips reporting when telemetry is null or the connection's DisableTelemetry property is
  /// true.
  /// </summary>
  internal class TelemetryResultSet : EvdeFen.Sql.ResultSetBase, IDecoder
  {
    protected internal IDataConnection2 connection;

    protected internal ITelemetryReporter telemetry;

    /// <summary>
    /// Read once in the constructor, so changing the property later does not affect an open result
    /// set.
    /// </summary>
    protected internal bool telemetryDisabled;

    protected internal TelemetryResultSet(IDataConnection2 t, EvdeFen.Sql.IResultSet s, ITelemetryReporter y) : base(s)
    {
      connection = t;
      telemetry = y;
      telemetryDisabled = t.GetBoolProperty("DisableTelemetry", false);
    }

    public override bool Next()
    {
      if (base.Next()) {

        if (telemetry != null && !telemetryDisabled) {
          telemetry.Q(connection, 3, 1);
        }
        return true;
      }
      return false;
    }

    public override void Close()
    {
      // After Close both references are null, so any later read skips reporting.
      base.Close();
      connection = null;
      telemetry = null;
    }

    /// <summary>
    /// False when the inner result set does not implement IDecoder, and then nothing is forwarded.
    /// </summary>
    public bool CanDecode(int bufferIndex, int size)
    {
      return _innerRS is IDecoder && ((IDecoder)_innerRS).CanDecode(bufferIndex, size);
    }

    /// <summary>
    /// Unlike CanDecode, this casts without a type check, so an inner result set that is not an
    /// IDecoder raises InvalidCastException.
    /// </summary>
    public bool TryDecode(int index, out byte[] buffer, out int offset, out int length, out Encoding encoding)
    {
      return ((IDecoder)_innerRS).TryDecode(index, out buffer, out offset, out length, out encoding);
    }
  }

  /// <summary>
  /// Forwards the stored-procedure calls when the inner result set implements ISPResultSet. Reading
  /// an output or return value reports telemetry, while listing the parameters does not.
  /// </summary>
  internal sealed class StoredProcResultSet : TelemetryResultSet, EvdeFen.Sql.ISPResultSet
  {
    internal protected StoredProcResultSet(IDataConnection2 y, EvdeFen.Sql.IResultSet r, ITelemetryReporter f) : base(y, r, f)
    {
    }

    public EvdeFen.Sql.SpParameterInfo[] GetOutputParameters()
    {
      if (_innerRS is EvdeFen.Sql.ISPResultSet) {

        return ((EvdeFen.Sql.ISPResultSet)_innerRS).GetOutputParameters();
      }
      // An inner result set without stored-procedure support yields an empty array rather than
      // null.
      return new EvdeFen.Sql.SpParameterInfo[0];
    }

    public object GetOutputValue(string paramName, int paramIndex)
    {
      if (_innerRS is EvdeFen.Sql.ISPResultSet) {

        if (telemetry != null && !telemetryDisabled) {
          telemetry.Q(connection, 3, 1);
        }
        return ((EvdeFen.Sql.ISPResultSet)_innerRS).GetOutputValue(paramName, paramIndex);
      }
      // This null cannot be told apart from a null value returned by the inner result set.
      return null;
    }

    public object GetReturnValue(int paramIndex)
    {
      if (_innerRS is EvdeFen.Sql.ISPResultSet) {

        if (telemetry != null && !telemetryDisabled) {
          telemetry.Q(connection, 3, 1);
        }
        return ((EvdeFen.Sql.ISPResultSet)_innerRS).GetReturnValue(paramIndex);
      }
      return null;
    }
  }

  /// <summary>
  /// Forwards NextResult and IsSPResult, both false when the inner result set does not implement
  /// IMultipleResultSet; telemetry comes only from Next.
  /// </summary>
  internal sealed class MultipleResultSetWrapper : TelemetryResultSet, EvdeFen.Sql.IMultipleResultSet
  {
    internal protected MultipleResultSetWrapper(IDataConnection2 g, EvdeFen.Sql.IResultSet e, ITelemetryReporter b) : base(g, e, b)
    {
    }

    public bool NextResult()
    {
      return _innerRS is EvdeFen.Sql.IMultipleResultSet && ((EvdeFen.Sql.IMultipleResultSet)_innerRS).NextResult();
    }

    public bool IsSPResult()
    {
      return _innerRS is EvdeFen.Sql.IMultipleResultSet && ((EvdeFen.Sql.IMultipleResultSet)_innerRS).IsSPResult();
    }
  }

  /// <summary>
  /// The two interfaces are checked separately on the inner result set, so each group of calls
  /// falls back to its own default.
  /// </summary>
  internal sealed class MultiStoredProcResultSet : TelemetryResultSet, EvdeFen.Sql.IMultipleResultSet, EvdeFen.Sql.ISPResultSet
  {
    internal protected MultiStoredProcResultSet(IDataConnection2 f, EvdeFen.Sql.IResultSet u, ITelemetryReporter o) : base(f, u, o)
    {
    }

    public bool NextResult()
    {
      if (_innerRS is EvdeFen.Sql.IMultipleResultSet && ((EvdeFen.Sql.IMultipleResultSet)_innerRS).NextResult()) {

        // Moving to a result reports telemetry only when the new result is a stored-procedure
        // result.
        if (((EvdeFen.Sql.IMultipleResultSet)_innerRS).IsSPResult() && telemetry != null && !telemetryDisabled) {
          telemetry.Q(connection, 3, 1);
        }
        return true;
      }
      return false;
    }

    public bool IsSPResult()
    {
      return _innerRS is EvdeFen.Sql.IMultipleResultSet && ((EvdeFen.Sql.IMultipleResultSet)_innerRS).IsSPResult();
    }

    public EvdeFen.Sql.SpParameterInfo[] GetOutputParameters()
    {
      if (_innerRS is EvdeFen.Sql.ISPResultSet) {

        return ((EvdeFen.Sql.ISPResultSet)_innerRS).GetOutputParameters();
      }
      return new EvdeFen.Sql.SpParameterInfo[0];
    }

    public object GetOutputValue(string paramName, int paramIndex)
    {
      if (_innerRS is EvdeFen.Sql.ISPResultSet) {

        if (telemetry != null && !telemetryDisabled) {
          telemetry.Q(connection, 3, 1);
        }
        return ((EvdeFen.Sql.ISPResultSet)_innerRS).GetOutputValue(paramName, paramIndex);
      }
      return null;
    }

    public object GetReturnValue(int paramIndex)
    {
      if (_innerRS is EvdeFen.Sql.ISPResultSet) {

        if (telemetry != null && !telemetryDisabled) {
          telemetry.Q(connection, 3, 1);
        }
        return ((EvdeFen.Sql.ISPResultSet)_innerRS).GetReturnValue(paramIndex);
      }
      return null;
    }
  }

  /// <summary>
  /// Runs another IMessageSource and repeats Start or GetMessages when it fails with a FilterRule,
  /// a ConnectorException wrapping one, or a transient failure. Both methods share the counters and
  /// wait time, which reset after each success.
  /// </summary>
  internal class RetryingRequestExecutor : IMessageSource
  {
    private EvdeFen.Sql.IDataConnection connection;

    /// <summary>
    /// Retries recorded by RecordRetry since the last success.
    /// </summary>
    private int attempts;

    /// <summary>
    /// Current wait in milliseconds, as passed to Thread.Sleep; a FilterRule can replace or double
    /// it.
    /// </summary>
    private int waitTime;

    private int maxRetries;

    /// <summary>
    /// Transient failures since the last success; the second one is rethrown.
    /// </summary>
    private int transientFailures;

    private IMessageSource inner;

    /// <summary>
    /// FilterRules met during the current run of retries. The list is cleared when a call succeeds
    /// and kept when retries run out, for GetErrors.
    /// </summary>
    private ItemList2<FilterRule> errors;

    public RetryingRequestExecutor(EvdeFen.Sql.IDataConnection c, IMessageSource e)
    {
      connection = c;
      inner = e;
      errors = new ItemList2<FilterRule>();
      attempts = 0;
      this.waitTime = GetRetryWaitTime(c);
      maxRetries = GetMaxRetries(c);
      transientFailures = 0;
    }

    public void Start()
    {
      bool succeeded = false;
      // The loop ends on success, when the retries run out, or when an exception leaves it.
      while (!IsExhausted()) {
        FilterRule retryRule = null;
        try {
          inner.Start();
          succeeded = true;
          attempts = 0;
          this.waitTime = GetRetryWaitTime(connection);
          transientFailures = 0;
          break;
        }
        catch (FilterRule ex) {
          retryRule = ex;
        }
        catch (ConnectorException ex) {
          // A non-null result from Iq makes this a transient failure, which is retried at once
          // without a wait or a recorded attempt.
          Exception transient = StringUtil.Iq(ex, typeof(TransientException));
          bool concurrency = false;
          if (transient != null) {
            // For a ConcurrencyException, wZ() and then P(ConnectionStage.Ifc) are called on the
            // first RetryingDataAccess in the connection's chain before the retry.
            if (transient is ConcurrencyException) {

              concurrency = true;
              RetryingDataAccess dataAccess = FindRetryingDataAccess(connection);
              if (dataAccess != null) {
                dataAccess.wZ();
                dataAccess.P(ConnectionStage.Ifc);
              }
            }
            transientFailures++;
            // Example: the first transient failure sets the count to 1 and retries, and the second
            // reaches 2 and ends the method. A concurrency failure is rethrown as a new
            // ConnectorException with the same source and error codes, without the original as its
            // cause.
            if (transientFailures >= 2) {
              if (concurrency) {
                throw new ConnectorException(ex.GetSourceCode(), ex.GetErrorCode());
              }
              throw;
            }
          }
          else {

            // Other connector failures are retried only when a FilterRule sits in their
            // InnerException chain.
            retryRule = FindRetryRule(ex);
            if (retryRule == null) {
              throw;
            }
          }
        }
        if (retryRule != null) {
          // Example with maxRetries 4: four retries are recorded, and the fifth retryable failure,
          // with attempts at 4, adds its rule and leaves the loop. inner.Start thus runs five
          // times, and Start returns normally, leaving the failure visible only through GetErrors.
          if (attempts >= maxRetries) {
            errors.Add(retryRule);
            break;
          }
          // A positive m() replaces the wait, a negative one doubles it after the sleep, and zero
          // keeps it. Example: starting from 2000 with m() negative, the sleeps are 2000, 4000 and
          // 8000 milliseconds.
          if (retryRule.m() > 0) {
            this.waitTime = retryRule.m();
          }
          Thread.Sleep(this.waitTime);
          if (retryRule.m() < 0) {
            this.waitTime *= 2;
          }
          RecordRetry(retryRule);
        }
      }
      // Rules from retries that came before a success are dropped.
      if (succeeded) {
        errors.Clear();
      }
    }

    /// <summary>
    /// Starts the inner source once, with no retry; GetMessages uses it to resend the request.
    /// </summary>
    public void ExecuteInner()
    {
      inner.Start();
    }

    /// <summary>
    /// Uses the same retry rules as Start, but each retry first restarts the inner source so the
    /// messages come from a new request. Returns null when the retries run out.
    /// </summary>
    public ItemList2<DataRow2> GetMessages()
    {
      bool succeeded = false;
      bool rerun = false;
      ItemList2<DataRow2> messages = null;
      while (!IsExhausted()) {
        FilterRule retryRule = null;
        try {
          if (rerun) {
            rerun = false;
            this.ExecuteInner();
          }
          messages = inner.GetMessages();
          succeeded = true;
          attempts = 0;
          transientFailures = 0;
          this.waitTime = GetRetryWaitTime(this.connection);
          break;
        }
        catch (FilterRule ex) {
          retryRule = ex;
        }
        catch (ConnectorException ex) {
          Exception transient = StringUtil.Iq(ex, typeof(TransientException));
          if (transient != null) {
            if (transient is ConcurrencyException) {

              RetryingDataAccess dataAccess = FindRetryingDataAccess(connection);
              if (dataAccess != null) {
                dataAccess.wZ();
                dataAccess.P(ConnectionStage.Ifc);
              }
            }
            // This restart runs in the catch block, outside the try, so an exception from it
            // leaves GetMessages directly instead of being retried.
            this.ExecuteInner();
            transientFailures++;
            if (transientFailures >= 2) {

              throw;
            }
          }
          else {

            retryRule = FindRetryRule(ex);
            if (retryRule == null) {

              throw;
            }
          }
        }
        if (retryRule != null) {

          if (attempts >= maxRetries) {
            errors.Add(retryRule);
            break;
          }
          if (retryRule.m() > 0) {
            this.waitTime = retryRule.m();
          }
          Thread.Sleep(this.waitTime);
          if (retryRule.m() < 0) {
            this.waitTime *= 2;
          }
          RecordRetry(retryRule);
          // The request is started again after the wait, inside the try, so that the next
          // GetMessages call reads a fresh response and a failed start is retried too.
          rerun = true;
        }
      }
      if (succeeded) {
        errors.Clear();
      }
      return messages;
    }

    /// <summary>
    /// Returns the executor's own list, so a later success empties what the caller holds.
    /// </summary>
    public ItemList2<FilterRule> GetErrors()
    {
      return errors;
    }

    /// <summary>
    /// Checked before every try; the counters it reads are reset after each success.
    /// </summary>
    private bool IsExhausted()
    {
      if (transientFailures > 2) {

        return true;
      }
      if (attempts > maxRetries) {

        return true;
      }
      return false;
    }

    /// <summary>
    /// attempts is incremented before logging, so the first retry is logged as attempt 1. The log
    /// call is made only for an ODataConnection2.
    /// </summary>
    private void RecordRetry(FilterRule rule)
    {
      attempts++;
      errors.Add(rule);
      if (connection is ODataConnection2) {
        ((ODataConnection2)connection).ExecuteWithArgs(2, LogModules.Y, LogMessages.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] {attempts, StringUtil.CJ(rule)}), Array.Empty<object>());
      }
    }

    /// <summary>
    /// Uses the connection's RetryWaitTime property when it gives a value above -1, then the
    /// application-wide option when that is above -1, and otherwise 2000 milliseconds. A
    /// ConnectorException while reading the property counts as unset, and zero is accepted and
    /// means no wait.
    /// </summary>
    public static int GetRetryWaitTime(EvdeFen.Sql.IDataConnection c)
    {
      int result;
      int configured = 0;
      try {
        configured = StringUtil.Tk(c.GetConnectionProperty("RetryWaitTime"), -1);
      }
      catch (ConnectorException) {
        configured = -1;
      }
      if (configured > -1) {

        result = configured;
      }
      else if (AppConfig.i.GetConfigAsInteger(EvdeFen.Sql.DbOptions.RetryWaitTime) > -1) {

        result = AppConfig.i.GetConfigAsInteger(EvdeFen.Sql.DbOptions.RetryWaitTime);
      }
      else {
        result = 2000;
      }
      return result;
    }

    /// <summary>
    /// Follows the same order of sources as GetRetryWaitTime, with 4 as the last default; a value
    /// of 0 lets the first retryable failure end the retries.
    /// </summary>
    public static int GetMaxRetries(EvdeFen.Sql.IDataConnection c)
    {
      int result;
      int configured = 0;
      try {
        configured = StringUtil.Tk(c.GetConnectionProperty("MaximumRequestRetries"), -1);
      }
      catch (ConnectorException) {
        configured = -1;
      }
      if (configured > -1) {

        result = configured;
      }
      else if (AppConfig.i.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaximumRequestRetries) > -1) {

        result = AppConfig.i.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaximumRequestRetries);
      }
      else {
        result = 4;
      }
      return result;
    }

    /// <summary>
    /// Starts at the first inner exception, so ex itself is not checked, and returns the first
    /// FilterRule found down the chain.
    /// </summary>
    private FilterRule FindRetryRule(ConnectorException ex)
    {
      for (Exception cause = ex.InnerException; cause != null; cause = cause.InnerException) {

        if (cause is FilterRule) {

          return (FilterRule)cause;
        }
      }
      return null;
    }

    /// <summary>
    /// Walks the data-access chain from GetDataAccess through GetNext. Other connection types give
    /// null, and the concurrency step is then skipped.
    /// </summary>
    private RetryingDataAccess FindRetryingDataAccess(EvdeFen.Sql.IDataConnection c)
    {
      if (!(c is ODataConnection2)) {

        return null;
      }
      for (EvdeFen.Sql.IDataAccess access = ((ODataConnection2)c).GetDataAccess(); access != null; access = access.GetNext()) {
        if (access is RetryingDataAccess) {

          return (RetryingDataAccess)access;
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Builds a RetryingInvoker only when field a also implements IErrorHandler, passing it both as
  /// the data access and as the error handler; otherwise s is set to null.
  /// </summary>
  internal class RetryInvokerProvider : InvokerProviderBase
  {
    public override void CreateInvoker()
    {
      if (a is IErrorHandler) {

        s = new RetryInvokerProvider.RetryingInvoker(this.a, (IErrorHandler)this.a, iwc);
      }
      else {
        s = null;
      }
    }

    /// <summary>
    /// Calls a delegate again after a wait when it fails with a FilterRule or a transient failure.
    /// The wait time and retry limit are read once, at construction, through
    /// RetryingRequestExecutor.
    /// </summary>
    internal sealed class RetryingInvoker : InvokerBase
    {
      private int waitTime;

      private int maxRetries;

      private EvdeFen.Sql.IDataAccess dataAccess;

      private IErrorHandler errorHandler;

      private EvdeFen.Sql.IDataConnection connection;

      public RetryingInvoker(EvdeFen.Sql.IDataAccess e, IErrorHandler l, EvdeFen.Sql.IDataConnection c)
      {
        this.dataAccess = e;
        errorHandler = l;
        connection = c;
        waitTime = RetryingRequestExecutor.GetRetryWaitTime(c);
        this.maxRetries = RetryingRequestExecutor.GetMaxRetries(c);
      }

      /// <summary>
      /// DynamicInvoke wraps exceptions from the target in a TargetInvocationException, so the
      /// inner exception is preferred when handling and rethrowing.
      /// </summary>
      public override object InvokeWithRetry(Delegate b, object[] a)
      {
        object result = null;
        int attempt = 0;
        int wait = waitTime;
        Exception failure = null;
        Exception cause = null;
        for (; ; ) {
          try {
            // attempt counts calls, so with maxRetries 4 the fifth failure is handled and
            // rethrown, for at most five calls.
            attempt++;
            result = b.DynamicInvoke(a);
            failure = null;
          }
          catch (Exception ex) {
            // Stops once the limit is passed, or when StringUtil.Ix matches neither FilterRule nor
            // TransientException. The error handler sees the unwrapped exception, which is then
            // rethrown.
            if (attempt > this.maxRetries || !StringUtil.Ix(ex, typeof(FilterRule)) && !StringUtil.Ix(ex, typeof(TransientException))) {
              if (ex.InnerException != null) {
                errorHandler.Handle(ex.InnerException);
                failure = ex.InnerException;
              }
              else {
                errorHandler.Handle(ex);
                failure = ex;
              }
              break;
            }
            cause = StringUtil.Iq(ex, typeof(FilterRule));
            if (cause != null) {
              // A positive m() sets the wait for this and every later retry of the call; unlike
              // RetryingRequestExecutor, the wait is never doubled.
              if (((FilterRule)cause).m() > 0) {
                wait = ((FilterRule)cause).m();
              }
            }
            else {

              cause = StringUtil.Iq(ex, typeof(TransientException));
            }
            // With no cause found, the exception is handled but failure stays null, so the method
            // returns result without throwing.
            if (cause == null) {
              errorHandler.Handle(ex);
              break;
            }
            if (connection.GetLogger() != null) {
              connection.GetLogger().Log(1, LogModules.U.C("Core"), LogMessages.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] {attempt, StringUtil.CJ(cause)}), System.Array.Empty<object>());
            }
            System.Threading.Thread.Sleep(wait);
            // The check comes after the sleep. When the handler cannot take the cause, the
            // unwrapped exception is rethrown without being passed to Handle.
            if (!errorHandler.CanHandle(cause)) {
              if (ex.InnerException != null) {
                failure = ex.InnerException;
              }
              else {
                failure = ex;
              }
              break;
            }
            continue;
          }
          break;
        }
        if (failure != null) {

          throw failure;
        }
        return result;
      }
    }
  }

  /// <summary>
  /// Holds the request, the source to read (a path string or a CommandBase), its arguments and the
  /// entity provider. Start sends the request and GetMessages returns the rows it produced.
  /// </summary>
  internal abstract class PageIteratorBase : IMessageSource
  {
    protected internal ODataConnection2 loggingConnection;

    protected internal EntityProvider pageContext;

    protected internal IStreamContext request;

    protected internal object source;

    protected internal ArgumentList requestParams;

    public abstract void Start();

    public abstract ItemList2<DataRow2> GetMessages();

    protected internal PageIteratorBase(EntityProvider r, IStreamContext t, object e, ArgumentList l)
    {
      request = t;
      source = e;
      requestParams = l;
      pageContext = r;
      // The connection is taken from the entity provider once, at construction.
      this.loggingConnection = pageContext.GetConnectionContext();
    }

    public ODataConnection2 GetConnection()
    {
      return this.loggingConnection;
    }
  }

  internal sealed class SimplePageIterator : PageIteratorBase
  {
    private PendingChangeSet pending;

    public SimplePageIterator(EntityProvider d, IStreamContext e, object o, ArgumentList t) : base(d, e, o, t)
    {
    }

    /// <summary>
    /// A string source is resolved to a location first. A sink over a new PendingChangeSet is
    /// attached only when something will be sent, and request must then be a SourceHost.
    /// </summary>
    public override void Start()
    {
      ResourceLocation location = null;
      if (source is string) {
        location = pageContext.ResolveLocation((string)source);
      }
      if (location != null || source is CommandBase) {

        pending = new PendingChangeSet();
        ((SourceHost)request).N().yG(new PageResultSink(pending));
      }
      // A CommandBase source takes precedence over a location; when neither applies, nothing is
      // sent.
      if (source is CommandBase) {
        pageContext.SendErrorWithHeaders(request, (CommandBase)source, requestParams);
      }
      else if (location != null) {
        pageContext.SendResult(request, location, requestParams);
      }
    }

    /// <summary>
    /// Takes the rows gathered since the last call, and returns an empty list, never null, when
    /// nothing is pending or Start sent nothing.
    /// </summary>
    public override ItemList2<DataRow2> GetMessages()
    {
      ItemList2<DataRow2> rows = null;
      if (pending != null) {
        rows = pending.TakePending();
      }
      if (rows == null) {
        return new ItemList2<DataRow2>();
      }
      return rows;
    }
  }

  /// <summary>
  /// Reads a query's result stream through a page provider. Between Start and GetMessages it holds
  /// one count of the semaphore for its user connection and query, plus one slot from the
  /// connection's IteratorSlotPool.
  /// </summary>
  internal sealed class QueryPageIterator : PageIteratorBase
  {
    private IPageLimiter limiter;

    private PageProvider pageProvider;

    private string queryId;

    private int iteratorKey;

    private Semaphore semaphore;

    public QueryPageIterator(EntityProvider q, IStreamContext e, object v, ArgumentList u, EvdeFen.Sql.SQLQuery g, IPageLimiter t) : base(q, e, v, u)
    {
      limiter = t;
      // Iterators without a query share one semaphore key per user connection.
      if (g != null) {
        queryId = g.GetQueryId();
      }
      else {
        queryId = "";
      }
    }

    public override void Start()
    {
      // A slot is taken before the request is sent and given back in GetMessages, or here when
      // Start fails, so GetMessages must be called once for each Start that succeeds or the
      // semaphore count is lost.
      iteratorKey = AcquireIterator(this.loggingConnection, queryId, out semaphore);
      ResourceLocation location = null;
      ArgumentList args = null;
      try {
        if (source is string) {
          location = pageContext.ResolveLocation((string)source);
        }
        if (location != null || source is CommandBase) {
          args = requestParams;
          if (args == null) {
            args = new ArgumentList();
          }
          // The slot number goes out with the request as iterator@key; when requestParams was
          // given, it is set on that same list.
          args.S("iterator@key", iteratorKey + "");
        }
        if (source is CommandBase) {
          pageProvider = pageContext.OpenErrorStream(request, (CommandBase)source, args, limiter);
        }
        else if (location != null) {
          pageProvider = pageContext.OpenResultStream(request, location, args, limiter);
        }
      }
      catch (Exception) {
        ReleaseIterator(this.loggingConnection, iteratorKey, semaphore);
        throw;
      }
      // The provider is set up with the ParallelPageProviderQueueSize option, default 5000, and
      // with the limiter when it is a PageSettings.
      if (pageProvider != null) {
        pageProvider.d(this.GetConnection().GetIntOption(EvdeFen.Sql.DbOptions.ParallelPageProviderQueueSize, 5000));
        pageProvider.f(1);
        pageProvider.P(-1);
        if (limiter is PageSettings) {
          pageProvider.A((PageSettings)limiter);
        }
      }
    }

    public override ItemList2<DataRow2> GetMessages()
    {
      try {
        ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
        if (pageProvider == null) {

          return rows;
        }
        // Reads rows until the provider reports its end. The finally releases the slot and
        // semaphore even when there is no provider or reading throws.
        while (!pageProvider.f() && pageProvider.m(-1)) {
          rows.Add(pageProvider.A());
        }
        return rows;
      }
      finally {
        ReleaseIterator(this.loggingConnection, iteratorKey, semaphore);
      }
    }

    /// <summary>
    /// Returns the numbers of slots marked ready for this user connection and marks them claimed,
    /// so a second call returns only slots made ready since. Throws when StringUtil.Nm is true for
    /// the _userconnection property, and returns an empty list when the connection has no pool yet.
    /// </summary>
    public static ItemList2<string> GetActiveKeys(EvdeFen.Sql.IDataConnection c)
    {
      string userConnection = c.GetConnectionProperty("_userconnection");
      if (StringUtil.Nm(userConnection)) {

        throw ErrorFactory.N("CoreException", "Unknown connection: _userconnection is not defined");
      }
      lock (slotPools) {
        if (slotPools.ContainsKey(userConnection)) {

          return slotPools.N(userConnection).TakeReady();
        }
      }
      return new ItemList2<string>();
    }

    /// <summary>
    /// Reads the MaxThreads property, falling back to 5 when StringUtil.Tk raises a
    /// ConnectorException.
    /// </summary>
    private static int GetMaxThreads(EvdeFen.Sql.IDataConnection w)
    {
      int maxThreads = 5;
      string value = w.GetConnectionProperty("MaxThreads");
      try {
        maxThreads = StringUtil.Tk(value, 5);
      }
      catch (ConnectorException) {
        maxThreads = 5;
      }
      return maxThreads;
    }

    /// <summary>
    /// Finds or creates the semaphore for the key userConnection:queryId, sized by MaxThreads when
    /// first created, and the slot pool for the user connection. Each map lock is released before
    /// waiting, so a blocked wait holds neither.
    /// </summary>
    private static int AcquireIterator(EvdeFen.Sql.IDataConnection z, string s, out Semaphore semaphore)
    {
      semaphore = null;
      string userConnection = z.GetConnectionProperty("_userconnection");
      if (StringUtil.Nm(userConnection)) {

        throw ErrorFactory.N("mirorel:pageresult:acquire page", "Unknown connection: _userconnection is not defined");
      }
      string key = userConnection + ":" + s;
      KeyValueMap<string, Semaphore> semaphoreLock = semaphores;
      bool locked = false;
      try {
        Monitor.Enter(semaphoreLock, ref locked);
        if (!semaphores.ContainsKey(key)) {
          int maxThreads = GetMaxThreads(z);
          semaphore = new Semaphore(maxThreads, maxThreads);
          semaphores.N(key, semaphore);
        }
        else {

          semaphore = semaphores.N(key);
        }
      }
      finally {
        if (locked) {
          Monitor.Exit(semaphoreLock);
        }
      }
      IteratorSlotPool pool = null;
      KeyValueMap<string, IteratorSlotPool> poolLock = slotPools;
      locked = false;
      try {
        Monitor.Enter(poolLock, ref locked);
        if (!slotPools.ContainsKey(userConnection)) {
          pool = new IteratorSlotPool();
          slotPools.N(userConnection, pool);
        }
        else {

          pool = slotPools.N(userConnection);
        }
      }
      finally {
        if (locked) {
          Monitor.Exit(poolLock);
        }
      }
      try {
        // Example with MaxThreads 5: a sixth concurrent Start on the same key waits up to 120000
        // milliseconds. The timeout exception is thrown inside the try and caught below, so it
        // reaches the caller wrapped, with the timeout as its cause.
        if (!semaphore.WaitOne(120000)) {
          throw ErrorFactory.N("mirorel:iterator", "Timeout when acquiring iterator semaphore.");
        }
      }
      catch (Exception ex) {
        throw ErrorFactory.N("mirorel:iterator", "Failed to acquire iterator semaphore.", ex);
      }
      // The slot is taken only after the semaphore count is held.
      return pool.Acquire();
    }

    /// <summary>
    /// Releases the semaphore that was acquired, even if a clear removed it in the meantime, so a
    /// newer one under the same key is not over-released.
    /// </summary>
    private static void ReleaseIterator(EvdeFen.Sql.IDataConnection z, int p, Semaphore semaphore)
    {
      // The slot is marked ready only when the connection's pool still exists, and the semaphore
      // is released outside the map lock.
      string userConnection = z.GetConnectionProperty("_userconnection");
      KeyValueMap<string, IteratorSlotPool> poolLock = slotPools;
      bool locked = false;
      try {
        Monitor.Enter(poolLock, ref locked);
        if (slotPools.ContainsKey(userConnection)) {
          slotPools.N(userConnection).MarkReady(p);
        }
      }
      finally {
        if (locked) {
          Monitor.Exit(poolLock);
        }
      }
      if (semaphore != null) {
        semaphore.Release(1);
      }
    }

    /// <summary>
    /// Drops every semaphore whose key starts with the user connection and a colon, and empties the
    /// connection's slot pool so slot numbers restart at 0. Iterators already running keep their
    /// own semaphore reference for release, while later acquires create fresh semaphores.
    /// </summary>
    public static void ClearConnectionPools(EvdeFen.Sql.IDataConnection w)
    {
      string userConnection = w.GetConnectionProperty("_userconnection");
      KeyValueMap<string, Semaphore> semaphoreLock = semaphores;
      bool locked = false;
      KeyValueMap<string, Semaphore> unused = null;
      KeyEnumerator semaphoreKeys;
      string key;
      try {
        Monitor.Enter(semaphoreLock, ref locked);
        semaphoreKeys = semaphores.v();
        while (semaphoreKeys.OUI()) {
          key = (string)semaphoreKeys.OUL();
          if (key.StartsWith(userConnection + ":")) {
            semaphores.C(key);
          }
        }
      }
      finally {
        if (locked) {
          Monitor.Exit(semaphoreLock);
        }
      }
      KeyValueMap<string, IteratorSlotPool> poolLock = slotPools;
      locked = false;
      try {
        Monitor.Enter(poolLock, ref locked);
        if (userConnection != null && slotPools.ContainsKey(userConnection)) {
          slotPools.N(userConnection).Clear();
        }
      }
      finally {
        if (locked) {
          Monitor.Exit(poolLock);
        }
      }
    }

    /// <summary>
    /// Drops the semaphore of one query and turns every claimed slot of the user connection back to
    /// ready, so GetActiveKeys can return them again.
    /// </summary>
    public static void ClearPool(EvdeFen.Sql.IDataConnection z, string s)
    {
      string userConnection = z.GetConnectionProperty("_userconnection");
      string key = userConnection + ":" + s;
      KeyValueMap<string, Semaphore> semaphoreLock = semaphores;
      bool locked = false;
      try {
        Monitor.Enter(semaphoreLock, ref locked);
        if (semaphores.ContainsKey(key)) {
          semaphores.C(key);
        }
      }
      finally {
        if (locked) {
          Monitor.Exit(semaphoreLock);
        }
      }
      KeyValueMap<string, IteratorSlotPool> poolLock = slotPools;
      locked = false;
      try {
        Monitor.Enter(poolLock, ref locked);
        if (slotPools.ContainsKey(userConnection)) {
          slotPools.N(userConnection).ResetClaimed();
        }
      }
      finally {
        if (locked) {
          Monitor.Exit(poolLock);
        }
      }
    }

    /// <summary>
    /// Shared by all instances, and each map is locked on itself while read or changed. slotPools
    /// is keyed by user connection, semaphores by user connection, colon and query id.
    /// </summary>
    private static KeyValueMap<string, IteratorSlotPool> slotPools = new KeyValueMap<string, IteratorSlotPool>();

    private static KeyValueMap<string, Semaphore> semaphores = new KeyValueMap<string, Semaphore>();
  }

  /// <summary>
  /// Tracks iterator slots for one user connection as a list of states indexed by slot number. A
  /// slot is in use after Acquire, ready after MarkReady and claimed after TakeReady, and every
  /// method works under syncRoot.
  /// </summary>
  internal sealed class IteratorSlotPool
  {
    private ItemList2<int> slots;

    private object syncRoot = new object();

    public IteratorSlotPool()
    {
      slots = new ItemList2<int>();
    }

    public ItemList2<string> TakeReady()
    {
      ItemList2<string> keys = new ItemList2<string>();
      lock (syncRoot) {
        for (int index = 0; index < slots.Ux(); index++) {
          if (slots.VI(index) == StateReady) {

            keys.Add(StringUtil.NO(index));
            slots.C(index, StateClaimed);
          }
        }
      }
      return keys;
    }

    /// <summary>
    /// Reuses the lowest ready slot or else appends one, so claimed slots are not reused until
    /// ResetClaimed. Example: states [in use, claimed, ready] give 2, and states [in use, claimed]
    /// append a slot and also give 2.
    /// </summary>
    public int Acquire()
    {
      int slot = -1;
      lock (syncRoot) {
        for (int index = 0; index < slots.Ux(); index++) {
          if (slots.VI(index) == StateReady) {

            slot = index;
            break;
          }
        }
        if (slot < 0) {
          slots.Add(StateInUse);
          slot = slots.Ux() - 1;
        }
        else {

          slots.C(slot, StateInUse);
        }
        return slot;
      }
    }

    public void MarkReady(int t)
    {
      lock (syncRoot) {
        // An index outside the list, such as one handed out before Clear, throws.
        if (t < 0 || t >= slots.Ux()) {
          throw ErrorFactory.N("MIRORELIterator", "Should not happen.");
        }
        slots.C(t, StateReady);
      }
    }

    public void ResetClaimed()
    {
      lock (syncRoot) {
        for (int index = 0; index < slots.Ux(); index++) {
          if (slots.VI(index) == StateClaimed) {
            slots.C(index, StateReady);
          }
        }
      }
    }

    /// <summary>
    /// Replaces the list, so slot numbering restarts at 0.
    /// </summary>
    public void Clear()
    {
      lock (syncRoot) {
        slots = new ItemList2<int>();
      }
    }

    /// <summary>
    /// State codes stored in the slot list.
    /// </summary>
    private static int StateInUse = 1;

    private static int StateClaimed = 2;

    private static int StateReady = 3;
  }

  /// <summary>
  /// Works like QueryPageIterator without the semaphore, slot or iterator@key, and it does not set
  /// the queue size. The source is cast to string, so a CommandBase source throws
  /// InvalidCastException.
  /// </summary>
  internal sealed class ProviderPageIterator : PageIteratorBase
  {
    private IPageLimiter limiter;

    private PageProvider pageProvider;

    public ProviderPageIterator(EntityProvider g, IStreamContext e, object v, ArgumentList u, IPageLimiter t) : base(g, e, v, u)
    {
      limiter = t;
    }

    public override void Start()
    {
      ResourceLocation location = pageContext.ResolveLocation((string)source);
      if (location != null) {
        ArgumentList args = requestParams;
        if (args == null) {
          args = new ArgumentList();
        }
        this.pageProvider = pageContext.OpenResultStream(request, location, args, limiter);
      }
      if (this.pageProvider != null) {
        this.pageProvider.f(1);
        this.pageProvider.P(-1);
        if (limiter is PageSettings) {
          this.pageProvider.A((PageSettings)limiter);
        }
      }
    }

    public override ItemList2<DataRow2> GetMessages()
    {
      ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
      if (this.pageProvider == null) {
        return rows;
      }
      while (!this.pageProvider.f() && this.pageProvider.m(-1)) {
        rows.Add(this.pageProvider.A());
      }
      return rows;
    }
  }

  internal class ProviderException2 : Exception
  {
    private string module;

    private string fullMessage;

    /// <summary>
    /// fullMessage joins module and message with " -- ", using an empty module when it is null.
    /// Example: Cluster and No more channels. give Cluster -- No more channels.
    /// </summary>
    public ProviderException2(string module, string message) : base(message)
    {
      this.module = module;
      fullMessage = (module == null ? "" : module) + " -- " + message;
    }

    public ProviderException2(string module, string message, Exception r) : base(message, r)
    {
      this.module = module;
      fullMessage = (module == null ? "" : module) + " -- " + message;
    }
  }

  internal sealed class ClusterChannelException : ProviderException2
  {
    /// <summary>
    /// Uses a fixed module and message and keeps the causing failure as the inner exception.
    /// </summary>
    public ClusterChannelException(Exception r) : base("Cluster", "No more channels.", r)
    {
    }
  }
}
