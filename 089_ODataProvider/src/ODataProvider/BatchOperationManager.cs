/*
 * Queues parameterized INSERT, UPDATE, DELETE and UPSERT calls in in-memory temp tables and runs
 * each group against the data source as one set-based statement. AddBatch turns a call into rows
 * through a BatchStatement, which ParseStep either fixes for the step or GetEntry caches per SQL
 * text. It writes those rows to the temp table of a BatchTable shared by all statements with the
 * same target table and kind. ExecuteBatch runs the pending BatchTables kind by kind, reads
 * per-row outcomes from the results table and assigns them, in queue order, to the BatchOperation
 * records that AddBatch created. ClearBatch and FinishStep reset the queue.
 */
using EvdeFen.Sql;
using System;
using System.Globalization;

namespace ODataProvider
{
  // Supports the advanced batch operations
  internal partial class BatchOperationManager : EvdeFen.Sql.IBatchOperationMgr, IParserStep, IResultSink, IIndexer {

    private ODataConnection2 model;
    /// <summary>
    /// Keyed by the upper-cased bracketed name of each temp table, so every statement aimed at the
    /// same table with the same kind writes into one shared BatchTable.
    /// </summary>
    private KeyValueMap<string, BatchTable> batchTables;
    /// <summary>
    /// Statements built by GetEntry, keyed by SQL text, so repeated AddBatch calls with the same
    /// text reuse one BatchStatement and its temp table.
    /// </summary>
    private KeyValueMap<string, BatchStatement> statements;
    /// <summary>
    /// One record per AddBatch call in call order, including calls that built no rows;
    /// ExecuteBatch's result array and the GetBatch accessors index into this list.
    /// </summary>
    private ItemList2<BatchOperation> operations;

    /// <summary>
    /// Set after a successful ExecuteBatch; while it is set, ExecuteBatch returns an empty array
    /// and the next AddBatch clears the batch first.
    /// </summary>
    private bool isExecuted;
    private InMemoryDataAccess memoryAccess;
    /// <summary>
    /// Statement fixed by ParseStep for every following AddBatch call; null means each call
    /// resolves its own statement through GetEntry.
    /// </summary>
    private BatchStatement cmd;
    /// <summary>
    /// Insert and update modes from SetIndex, handed to statements when they are initialized, so a
    /// change only affects statements built afterwards.
    /// </summary>
    private int insertMode;
    private int updateMode;
    private System.Globalization.CultureInfo culture;
    /// <summary>
    /// Keeps ExecuteBatch from dropping and recreating the results table on each run until Flush
    /// clears it.
    /// </summary>
    private bool resultsTablePrepared;

    /// <summary>
    /// Cached copy of the results-table rows for GetMessages; Flush discards it.
    /// </summary>
    private ItemList2<DataRow2> messages;

    /// <summary>
    /// Assigned only when log verbosity is 4 or higher, so a null logger turns off the detailed
    /// per-row logging below.
    /// </summary>
    private ILogger logger;
    private readonly bool disableAutoCommit;
    private KeyValueMap<string, string> contextTable;
    /// <summary>
    /// Selects AdvancedBatchStatement over SimpleBatchStatement. ParseStep sets it when validation
    /// fails and advanced batches are allowed, and nothing in this class resets it.
    /// </summary>
    private bool enableTransaction;
    /// <summary>
    /// Incremented after every ExecuteBatch run that gets past the early return, and used as the
    /// tag of each statement that run executes.
    /// </summary>
    private int executionNumber = 1;
    private bool collectMessages = true;
    /// <summary>
    /// Passed to SetTrackPerformance on each statement executed by ExecuteOperations.
    /// </summary>
    private bool keepSession = true;

    public BatchOperationManager(ODataConnection2 connection)
    {
      model = connection;
      batchTables = new KeyValueMap<string, BatchTable>();
      statements = new KeyValueMap<string, BatchStatement>();
      operations = new ItemList2<BatchOperation>();

      isExecuted = false;
      memoryAccess = model.GetMetadata().f();

      insertMode = 0;
      updateMode = 0;
      culture = model.connectionOptions.y();

      // The DisableAutoCommitInBatch property is read with the matching option value as its
      // fallback, and that option is itself read with true as its default.
      disableAutoCommit = model.GetBoolProperty("DisableAutoCommitInBatch", model.GetBoolOption(DbOptions.DisableAutoCommitInBatch, true));

      if (model.GetLogVerbosity() >= 4)
        logger = model.GetLogger();
    }

    /// <summary>
    /// Does work only while no statement is fixed, so within one step the first parsed query
    /// decides the statement, and the simple or advanced mode, for every later AddBatch call.
    /// </summary>
    public void ParseStep(SqlParser sql)
    {
      // If the first query is not supported in the batch mode and the advanced batch is allowed, all batch queries are treated as the advanced batch mode
      if (cmd == null)
      {
        BatchStatement dEngine;

        try
        {
          BatchWriteValidator.ValidateBatchCommand(sql, model);
        }
        catch (Exception ex)
        {
          // A query that fails batch validation is still accepted when AllowAdvancedBatch is on,
          // but it switches this manager to advanced statements for all later queries too.
          if (model.GetBoolOption(DbOptions.AllowAdvancedBatch, false))
            enableTransaction = true;
          else
            throw new Exception(ErrorFactory.m("The query cannot be executed: {0} is not supported.", new object[] { sql.GetOriginal() }), ex);
        }

        dEngine = null;

        // The advanced statement gets the connection because it queries the source table for key
        // values when rows are built.
        if (enableTransaction)
          dEngine = new AdvancedBatchStatement(model, model.GetDateTimeFormats(), culture);
        else
          dEngine = new SimpleBatchStatement(model.GetDateTimeFormats(), culture);

        try
        {
          // Initialize finds or registers the shared BatchTable entry in batchTables before any
          // row is added.
          dEngine.Initialize(sql.GetStatement(), batchTables, insertMode, updateMode);
        } 
        catch (Exception ex)
        {
          throw new Exception(ErrorFactory.m("The query cannot be executed: {0} is not supported.", new object[] { sql.GetOriginal() }), ex);
        }

        // Assigned only after Initialize succeeds, so a failed query leaves cmd null and the next
        // ParseStep starts over.
        cmd = dEngine;

        if (logger != null)
        {
          SqlStringBuilder sb = new SqlStringBuilder();
          sb.OGI("Inserting data into memory table ");
          sb.OGI(dEngine.GetTarget().tempTable.GetFullName());
          sb.OGI(".");

          sb.OGI(" Query:");
          sb.OGI(sql.GetStatement().ToString());
          sb.OGI(".");

          model.WriteNamedCount(sb.ToString(), 4);
        }
      }
    }

    public void SetFlag(bool value)
    {
      collectMessages = true;
    }

    /// <summary>
    /// Forces the next GetMessages call to reread the results table, and the next ExecuteBatch to
    /// drop and recreate it.
    /// </summary>
    public void Flush()
    {
      messages = null;
      resultsTablePrepared = false;
    }

    /// <summary>
    /// Returns null when message collection is off. Otherwise it builds the list once from the
    /// results table in memoryAccess and returns that cached list until Flush.
    /// </summary>
    public ItemList2<DataRow2> GetMessages()
    {
      if (!collectMessages)
        return null;

      if (messages == null)
      {
        // If the results table is absent, an empty list is cached and returned.
        TempTableStore entry = memoryAccess.GetOrCreateTable(BulkRowsManager.ResultInfoTable, false);
        messages = new ItemList2<DataRow2>();

        if (entry != null)
        {
          using (ItemEnumerator<DataRow2> e = entry.m().A())
            while (e.MoveNext())
            {
              DataRow2 matched = e.Current;
              messages.Add(matched);
            }
        }
      }
      return messages;
    }

    /// <summary>
    /// Clearing cmd before ClearBatch makes ClearBatch take its full path, which removes the temp
    /// tables and forgets the cached statements and BatchTables.
    /// </summary>
    public void FinishStep()
    {
      cmd = null;
      ClearBatch();
    }

    public void AddBatch(EvdeFen.Sql.IDataStatement statement, SqlParser sql)
    {
      AddBatch(statement, sql, null);
    }

    /// <summary>
    /// Each call turns one set of parameter values into rows, writes them into the target's temp
    /// table, and appends one BatchOperation that expects as many result slots as rows were built.
    /// </summary>
    public void AddBatch(EvdeFen.Sql.IDataStatement statement, SqlParser sql, QueryParameterCollection parameters)
    {
      // Adding after an executed batch starts a new batch, so the records of the previous run are
      // discarded here.
      if (isExecuted)
        ClearBatch();

      BatchStatement k = cmd;

      // If no statement was parsed beforehand, each query gets its own batch statement
      if (k == null)
      {
        // Without a fixed statement, rows are placed by the temp table's own column layout
        // (useTypeMap true), and no key columns are passed to WriteRows.
        k = GetEntry(sql);

        if (logger != null)
        {
          SqlStringBuilder sb = new SqlStringBuilder();
          sb.OGI("Inserting data into memory table ");
          sb.OGI(k.GetTarget().tempTable.GetFullName());
          sb.OGI(".");

          sb.OGI(" Query:");
          sb.OGI(sql.GetStatement().ToString());
          sb.OGI(".");

          model.WriteNamedCount(sb.ToString(), 4);
        }
      }

      BatchTable entry = k.GetTarget();
      TempTableStore table = entry.GetMetadata(memoryAccess);

      ItemList2<string> column = null;

      ItemList2<ObjectList> stxPItem;

      // With a fixed statement, rows keep the statement's column order, and its key columns are
      // passed to WriteRows.
      if (cmd != null)
      {
        column = k.GetKeyColumns();
        stxPItem = k.BuildRows(table, parameters, false);
      }
      else
        stxPItem = k.BuildRows(table, parameters, true);

      // The expected count comes from the built row list; ExecuteOperations later consumes that
      // many result slots for this record.
      BatchOperation result = new BatchOperation(null, stxPItem.Ux());

      // add results
      if (stxPItem.Ux() > 0)
        entry.AddOperation(result);
      // Only BatchTables whose call produced rows receive the record. Every call is still appended
      // to operations so indexes match call order, and a call with no rows reports 0 affected
      // rows.
      operations.Add(result);

      for (int i = 0; i < stxPItem.Ux(); i++)
      {
        // Each built row is written separately into the temp table.
        ObjectList stxPItem1 = stxPItem.VI(i);
        // Inserts data into the memory table.
        memoryAccess.WriteRows(table, k.GetColumnList(), column, stxPItem1, 1);


        if (logger != null)
        {
          SqlStringBuilder sb = new SqlStringBuilder();
          sb.OGI("Inserted data. Parameters:");
          for (int parameterIndex = 0; parameterIndex < stxPItem1.W(); parameterIndex++)
          {
            if (parameterIndex != 0)
              sb.OGI(",");

            // A value identical to ProviderBase2.SyncRoot is logged as EXPLICIT_NULL so it can be
            // told apart from a plain null.
            if (stxPItem1.W(parameterIndex) == ProviderBase2.SyncRoot)
              sb.OGI("EXPLICIT_NULL");
            else if (stxPItem1.W(parameterIndex) == null)
              sb.OGI("[null]");
            else
              sb.OGI(stxPItem1.W(parameterIndex));
          }
          sb.OGI(".");

          model.WriteNamedCount(sb.ToString(), 4);
        }
      }
    }

    /// <summary>
    /// The path depends on cmd. Without a fixed statement, the temp tables are removed and both
    /// maps are emptied. With one, the BatchTables stay registered because cmd still points at its
    /// BatchTable, and only their queued records and stores are reset.
    /// </summary>
    public void ClearBatch()
    {
      if (cmd == null)
      {
        try
        {
          if (batchTables != null)
          {
            KeyEnumerator e = batchTables.v();
            while (e.OUI())
            {
              string key = (string)e.OUL();
              BatchTable matched = batchTables.N(key);
              if (matched != null)
              {
                TempTableStore table = memoryAccess.GetOrCreateTable(matched.tempTable, false);
                if (table != null)
                  memoryAccess.RemoveTable(table);
              }
            }
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          // Runs even when removal throws, so the maps are emptied regardless and the next
          // AddBatch builds fresh statements and BatchTables.
          statements.Clear();
          batchTables.Clear();
        }
      }
      else
      {
        try
        {
          if (batchTables != null)
          {
            KeyEnumerator rwp = batchTables.v();
            while (rwp.OUI())
            {
              string rwq = (string)rwp.OUL();
              BatchTable vay = batchTables.N(rwq);
              if (vay != null)
              {
                // Emptying the per-table list keeps records of the old batch from receiving
                // results of the next run.
                vay.GetOperations().Clear();
                TempTableStore table = memoryAccess.GetOrCreateTable(vay.tempTable, false);
                if (table != null)
                  table.o();
              }
            }
          }
        }
        catch (Exception)
        {
        }
      }

      // Both paths end with an empty operation list and isExecuted reset, so ExecuteBatch will run
      // again.
      operations.Clear();

      isExecuted = false;
    }

    /// <summary>
    /// Returns one affected-row count per queued call, in call order. Kinds run as insert, upsert,
    /// update, then delete. When this call switched auto-commit off, all of them commit or roll
    /// back together.
    /// </summary>
    public int[] ExecuteBatch()
    {
      // A second call without an intervening ClearBatch or AddBatch returns an empty array and
      // runs nothing.
      if (isExecuted)
        return new int[0];

      if (!resultsTablePrepared)
        PrepareResultsTable();

      bool isAutoCommit = false;
      try
      {
        // isAutoCommit ends up true only when auto-commit was on and this call turned it off; it
        // then drives the commit, rollback and restore below.
        if (disableAutoCommit && IsAutoCommit())
          isAutoCommit = SetAutoCommit(false);
      }
      catch (Exception ex)
      {
        // A failure to switch auto-commit is only logged; the batch still runs, without the commit
        // or rollback below.
        this.model.WriteNamedCount(ex.Message, 2);
      }

      try
      {
        // The kind codes run in the order 1, 4, 2, 3, which Initialize assigns to inserts,
        // upserts, updates and deletes.
        ExecuteOperations(1);
        ExecuteOperations(4);
        ExecuteOperations(2);
        ExecuteOperations(3);

        if (isAutoCommit)
          this.model.CommitTransaction();

        int sz = 0;
        if (operations != null)
          sz = operations.Ux();

        // Built from operations, so entries for calls that produced no rows read 0.
        int[] result = new int[sz];

        for (int i = 0; i < sz; i++)
        {
          result[i] = operations.VI(i).GetAffectedRows();
        }

        // Marked executed only on success; after a failure ExecuteBatch can be called again on the
        // same batch.
        isExecuted = true;

        return result;
      }
      catch (Exception ex)
      {
        // When this call started the transaction, any failure rolls back the whole batch,
        // including tables that had already succeeded.
        if (isAutoCommit)
          this.model.RollbackTransaction();
        // Any failure surfaces as a ConnectorException tagged Batch that wraps the original
        // exception.
        throw new ConnectorException("Batch", ExceptionFormatter.N(ex), ex);
      }
      finally
      {
        // Runs after both success and failure, so each run gets a new tag.
        executionNumber++;

        // Auto-commit is turned back on only if this call turned it off.
        if (isAutoCommit)
          SetAutoCommit(true);
      }
    }

    /// <summary>
    /// Out-of-range indexes, negative ones included, give 0 rather than throwing.
    /// </summary>
    public int GetBatchAffectedRows(int index)
    {
      return index > -1 && index < operations.Ux()
        ? this.operations.VI(index).GetAffectedRows() : 0;
    }

    /// <summary>
    /// Out-of-range indexes give null; for an index in range, null means no failure was recorded
    /// for that call.
    /// </summary>
    public Exception GetBatchError(int index)
    {
      return index > -1 && index < operations.Ux()
        ? this.operations.VI(index).GetError() : null;
    }

    public int GetBatchCount()
    {
      return operations.Ux();
    }

    /// <summary>
    /// The map is created on first use and handed to every statement that ExecuteOperations runs.
    /// </summary>
    public void SetContextVariable(string name, string value)
    {
      if (contextTable == null)
        contextTable = new KeyValueMap<string, string>();

      // Names are lower-cased, so names that differ only by case overwrite each other.
      string key = name.ToLower();
      contextTable.N(key, value);
    }

    /// <summary>
    /// Option 1 sets the insert mode and option 2 the update mode; any other option is ignored. The
    /// modes reach only statements initialized later.
    /// </summary>
    public void SetIndex(int option, int value)
    {
      if (1 == option)
      {
        this.insertMode = value;
        return;
      }

      if (2 == option)
      {
        this.updateMode = value;
      }
    }

    public void SetKeepSession(bool value)
    {
      this.keepSession = value;
    }

    /// <summary>
    /// For each pending BatchTable of the given kind, this runs the SQL built from its temp table.
    /// It then reads the results table row by row and spreads the outcomes over that table's queued
    /// BatchOperation records, in the order they were added.
    /// </summary>
    private void ExecuteOperations(int operationKind)
    {
      int output = this.model.GetLogVerbosity();
      ItemList2<BatchTable> tables = GetPendingTables(operationKind);

      for (int tableIndex = 0; tableIndex < tables.Ux(); tableIndex++)
      {
        BatchTable entry = tables.VI(tableIndex);

        // A table whose store gives 0 from i() is skipped with a warning, and its queued records
        // keep 0 affected rows.
        if (entry.GetMetadata(this.memoryAccess).i() == 0)
        {
          this.model.WriteNamedCount("There is no rows to update/delete in the advanced batch mode!", 2);
          continue;
        }

        StatementBase statement = null;

        try
        {
          string sql;

          try
          {
            sql = entry.BuildBatchSql();

            // Each statement is tagged with the run number and runs without caching or statement
            // reuse. It is closed in the finally block even when reading the results fails.
            statement = new QueryRunner().JV(this.model, 1, sql);
            statement.SetTag(executionNumber.ToString());
            statement.SetUseCache(false);
            statement.SetReuseStatement(false);
            statement.SetTrackPerformance(keepSession);
            statement.SetContextValues(contextTable);
            statement.ExecuteQuery2(QueryParameterCollection.Empty);
          }
          catch (Exception ex)
          {
            // The error is logged when any logging is enabled and is rethrown unchanged, so
            // ExecuteBatch rolls back and wraps it.
            if (output > 0)
              this.model.WriteNamedCount(ExceptionFormatter.N(ex), 0);

            throw;
          }

          ItemList2<BatchOperation> batch = entry.GetOperations();

          var code = batch.Ux();

          TempTableStore table = this.memoryAccess.GetOrCreateTable(BulkRowsManager.ResultInfoTable, false);
          // Without a results table, every queued record of this table is set to 0 rows. The break
          // also leaves any remaining tables of this kind unprocessed.
          if (table == null)
          {
            for (int x = 0; x < code; x++)
            {
              batch.VI(x).SetAffectedRows(0);
            }
            break;
          }
          else
          {
            RowSource reader = null;

            int i1 = -1, i2 = -1, i3 = -1, i4 = -1, i6 = -1;

            // Ordinals are looked up by column name once, before the row loop.
            reader = new CachedRowSource(table);
            i1 = reader.GetOrdinal("Success");
            i2 = reader.GetOrdinal("ErrorMessage");
            i6 = reader.GetOrdinal("ErrorDescription");
            i3 = reader.GetOrdinal("ErrorStatusCode");
            i4 = reader.GetOrdinal("AffectedRows");

            // iApplyCount counts the slots given to the current record, iCurrentItem is the record
            // being filled, and affectedRowsCount counts the successful slots for that record.
            int iApplyCount = 0;
            int iCurrentItem = 0;

            int affectedRowsCount = 0;

            while (reader.Advance())
            {
              Exception ex = null;

              // A reported count of 0 or below is raised to 1, so every result row fills at least
              // one slot.
              int affectedRows = StringUtil.Tk(reader.GetStringValue(i4), 1);
              if (affectedRows <= 0)
                affectedRows = 1;

              bool success = StringUtil.Tx(reader.GetStringValue(i1), false); // { true; query is successfully executed. }, { false; query is failed. }
              if (!success)
              {
                string strErrorStatusCode = StringUtil.Tf(reader.GetStringValue(i3), "BatchException");

                string strErrorMessage = reader.GetStringValue(i2);

                string strErrorInformation = reader.GetStringValue(i6);

                // When Nm holds for ErrorMessage, a generic text is used. Otherwise
                // ErrorDescription is appended after " : " only when Nm does not hold for it.
                if (StringUtil.Nm(strErrorMessage))
                  ex = ErrorFactory.N(strErrorStatusCode, "An unknown exception occurred.", Array.Empty<object>());
                else if (StringUtil.Nm(strErrorInformation))
                  ex = ErrorFactory.N(strErrorStatusCode, strErrorMessage, Array.Empty<object>());
                else
                  ex = ErrorFactory.N(strErrorStatusCode, strErrorMessage + " : " + strErrorInformation, Array.Empty<object>());
              }

              // Example: record A expects 2 rows and record B expects 1, and three result rows
              // each report 1 row with Success true, true, false. Rows one and two fill A, which
              // gets 2 affected rows. Row three fills B, which gets 0 affected rows and the error.
              // A single row reporting 3 would instead fill all three slots at once.
              for (int i = 0; i < affectedRows; i++)
              {
                // Result slots beyond the last queued record are dropped.
                if (iCurrentItem >= code)
                  break;

                // Gets a result object containing information, such as an exception occurred when a query is executed.
                BatchOperation result = batch.VI(iCurrentItem);

                if (success)
                  affectedRowsCount++;

                // The first failure recorded for a record sticks; later slots, including
                // successful ones, do not replace it.
                if (result.GetError() == null)
                  result.SetError(ex);

                iApplyCount++;

                // A record is complete once it has received as many slots as it expects. Its
                // successful-slot count becomes its affected rows, and the counters restart for
                // the next record.
                if (result.GetExpectedRows() == iApplyCount)
                {
                  result.SetAffectedRows(affectedRowsCount);

                  affectedRowsCount = 0;
                  iApplyCount = 0;

                  iCurrentItem++;
                }
              }
            }

            // At verbosity 2 or higher, a summary is logged per table, with one error line for
            // each failed record.
            if (output >= 2)
            {
              string operationName = "UNKNOWN";

              switch (operationKind)
              {
                case 1:
                  operationName = "INSERT"; break;
                case 2:
                  operationName = "UPDATE"; break;
                case 4:
                  operationName = "UPSERT"; break;
                case 3:
                  operationName = "DELETE"; break;
              }

              int totalRowsAffected = 0;
              int failureCount = 0;
              // Displays the summary about an execution of an advanced batch operation.
              using (ItemEnumerator<BatchOperation> e = batch.A())
                while (e.MoveNext())
                {
                  BatchOperation matchedValue = e.Current;

                  totalRowsAffected += matchedValue.GetAffectedRows();

                  if (matchedValue.GetError() != null)
                  {
                    this.model.WriteNamedCount("Executing batch failed. Error: " + StringUtil.CJ(matchedValue.GetError()), 1);
                    failureCount++;
                  }                 
                }

              string successString = LogMessages.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.",
                new object[] { operationName, entry.sourceTable.GetFullName(), code, totalRowsAffected, failureCount });

              this.model.ExecuteWithArgs(2, LogModules.w, successString, Array.Empty<object>());
            }
          }
        }
        finally
        {
          if (statement != null)
            statement.CloseStatement();
        }
      }
    }

    /// <summary>
    /// Collects the BatchTables of one kind in the map's enumeration order. Tables without rows are
    /// included here and are skipped later by ExecuteOperations.
    /// </summary>
    private ItemList2<BatchTable> GetPendingTables(int operationKind)
    {
      ItemList2<BatchTable> allPendingOperations = new ItemList2<BatchTable>();

      if (batchTables != null)
      {
        KeyEnumerator e = batchTables.v();
        while (e.OUI())
        {
          string key = (string)e.OUL();
          BatchTable entry = batchTables.N(key);
          if (entry.operationKind == operationKind)
            allPendingOperations.Add(entry);
        }
      }

      return allPendingOperations;
    }

    /// <summary>
    /// Returns the cached statement for the query text, or builds, initializes and caches a new one
    /// in the current mode. A statement cached earlier keeps its mode even if enableTransaction is
    /// set later.
    /// </summary>
    private BatchStatement GetEntry(SqlParser sql)
    {
      string key;
      
      // With NormalizeBatchStatement on, UPDATE and DELETE queries pass through
      // KeyColumnFilterModifier before their text is read as the cache key.
      if (model.GetBoolProperty("NormalizeBatchStatement", false))
      {
        SqlStatement stmt = sql.GetStatement();
        if (stmt is SqlUpdateStatement || stmt is SqlDeleteStatement)
          sql = Normalize(sql);
      }

      key = sql.GetOriginal();
      if (statements.ContainsKey(key))
        return statements.N(key);
      
      BatchStatement instance = null;
      if (enableTransaction)
        instance = new AdvancedBatchStatement(model, model.GetDateTimeFormats(), culture);
      else
        instance = new SimpleBatchStatement(model.GetDateTimeFormats(), culture);
      
      // Initialize runs before caching, so a statement that throws is not cached, and the same
      // query is attempted afresh on the next call.
      instance.Initialize(sql.GetStatement(), batchTables, insertMode, updateMode);
      
      statements.N(key, instance);
      
      return instance;
    }

    /// <summary>
    /// Returns the parser it was given, after KeyColumnFilterModifier has been applied to it.
    /// </summary>
    private SqlParser Normalize(SqlParser sql)
    {
      var statement = sql.GetStatement();
      var normalizer = new KeyColumnFilterModifier(model.PrepareStatement(statement), statement.GetTable());

      normalizer.Modify(sql);
      return sql;
    }

    private bool IsAutoCommit()
    {
      var dataAccess = model.GetDataAccess();
      return dataAccess != null && dataAccess.GetAutoCommit();
    }

    /// <summary>
    /// Returns true whenever a data access object exists, whatever the previous setting;
    /// ExecuteBatch calls it only after IsAutoCommit returned true.
    /// </summary>
    private bool SetAutoCommit(bool isAutoCommit)
    {
      var dataAccess = model.GetDataAccess();
      if (dataAccess != null)
      {
        dataAccess.SetAutoCommit(isAutoCommit);
        return true;
      }
      else return false;
    }

    /// <summary>
    /// Drops an existing results table, creates it anew, and marks it prepared so later runs skip
    /// this until Flush.
    /// </summary>
    private void PrepareResultsTable()
    {
      BulkRowsManager settings = this.model.GetConnectionSettings();
      if (settings.TableExists(BulkRowsManager.ResultInfoTable))
        settings.DropTable(BulkRowsManager.ResultInfoTable);

      settings.CreateResultsTable();

      resultsTablePrepared = true;
    }

    // Base of the simple and the advanced batch statements. //

    internal abstract class BatchStatement
    {
      /// <summary>
      /// Shared BatchTable for this statement's target and kind, found or registered by Initialize.
      /// </summary>
      protected BatchTable batchTable;
      /// <summary>
      /// Columns written per row: the statement's own columns followed by key columns. values holds
      /// one entry per leading column, and in the advanced statement the trailing key columns have
      /// none.
      /// </summary>
      protected SqlCollection<SqlColumn> columns;
      protected ItemList2<object> values;
      protected ItemList2<string> keyColumns;
      protected SqlTable table;
      /// <summary>
      /// Holds insertMode for inserts, updateMode for updates, and 0 otherwise. BuildRows passes it
      /// with each value to BatchWriteValidator.ApplyNullRule.
      /// </summary>
      protected int affectedCount;
      protected SourceDataTimeFormats dateTimeFormats;
      protected System.Globalization.CultureInfo culture;

      /// <summary>
      /// Set by Initialize to 1 for insert, 2 for update, 3 for delete and 4 for upsert; it becomes
      /// the BatchTable's operation kind.
      /// </summary>
      private int statementKind;
      private SqlTable targetTable;
      /// <summary>
      /// Computed on the first GetKey call and reused afterwards.
      /// </summary>
      private string cachedKey;

      protected BatchStatement(SourceDataTimeFormats formats, System.Globalization.CultureInfo cultureInfo)
      {
        dateTimeFormats = formats;
        this.culture = cultureInfo;
      }

      /// <summary>
      /// Sets the kind from the statement type and names the temp table after the source table plus
      /// the kind suffix. It then finds or registers the shared BatchTable under that name's key
      /// and lets the subclass build its columns. Example: an UPDATE on Orders targets
      /// Orders@UPDATE in the same catalog and schema.
      /// </summary>
      public void Initialize(SqlStatement statement, KeyValueMap<string, BatchTable> tables, int insertMode, int updateMode)
      {
        string operation;

        if (statement is SqlInsertStatement)
        {
          this.statementKind = 1;
          operation = "@INSERT";
        }
        else if (statement is SqlUpdateStatement)
        {
          this.statementKind = 2;
          operation = "@UPDATE";
        }
        else if (statement is SqlDeleteStatement)
        {
          this.statementKind = 3;
          operation = "@DELETE";
        }
        else if (statement is SqlUpsertStatement)
        {
          this.statementKind = 4;
          operation = "@UPSERT";
        }
        else
          throw new Exception(ErrorFactory.m("Unsupported statement type.", Array.Empty<object>()));

        if (1 == this.statementKind)
          affectedCount = insertMode;
        else if (2 == this.statementKind)
          affectedCount = updateMode;

        SqlTable sqlTable = statement.GetTable();

        string catalog = null, schema = null, name = null;

        // Catalog and schema are kept only when the Nm check on them is false; otherwise they stay
        // null in the built name.
        if (!StringUtil.Nm(sqlTable.GetCatalog()))
          catalog = sqlTable.GetCatalog();

        if (!StringUtil.Nm(sqlTable.GetSchema()))
          schema = sqlTable.GetSchema();

        // If Nm holds for the source name, name stays null and no suffix is added.
        if (!StringUtil.Nm(sqlTable.GetName()))
          name = sqlTable.GetName() + operation;

        this.table = sqlTable;
        this.targetTable = SqlTable.CreateBuilder(catalog, schema, name).Build();

        string key = GetKey();
        // A second statement with the same target and kind reuses the registered BatchTable, so
        // their rows share one temp table and one run.
        if (tables.ContainsKey(key))
          batchTable = tables.N(key);
        else
        {
          batchTable = new BatchTable(table, this.targetTable, this.statementKind);
          tables.N(key, batchTable);
        }

        BuildColumns(statement);
      }

      public BatchTable GetTarget()
      {
        return this.batchTable;
      }

      public SqlCollection<SqlColumn> GetColumnList()
      {
        return this.columns;
      }

      public ItemList2<string> GetKeyColumns()
      {
        return this.keyColumns;
      }

      /// <summary>
      /// Copies column names as plain columns and records one value per column. Parameter
      /// expressions are kept for binding in BuildRows. Literals are evaluated now, with a NULL
      /// literal stored as null and any other as a string.
      /// </summary>
      protected void CopyColumns(SqlCollection<SqlColumn> source, SqlCollection<SqlColumn> target, ItemList2<object> valueList)
      {
        for (int i = source.Size(), j = 0; j < i; j++)
        {
          SqlColumn column = source.Get(j);
          target.Add(new SqlGeneralColumn(column.GetColumnName()));

          if (column.IsValueParameter())
            valueList.Add(column.GetValueExpr());
          else
          {
            SqlValue value = column.EvaluateValue();
            if (value.GetValueType() == SqlValueType.NULL)
              valueList.Add(null);
            else
              valueList.Add(value.GetValueAsString(""));
          }
        }
      }

      private string GetKey()
      {
        if (cachedKey == null)
          cachedKey = FormatKey(targetTable);
        return cachedKey;
      }

      private string FormatKey(SqlTable sqlTable)
      {
        return sqlTable.GetFullName('[', ']').ToUpper();
      }

      /// <summary>
      /// Subclasses fill columns, values and keyColumns.
      /// </summary>
      protected abstract void BuildColumns(SqlStatement sql);
      /// <summary>
      /// Returns the rows to write for one call. With useTypeMap, each column is placed at its
      /// position in the temp-table store; otherwise it is placed at its index in columns.
      /// </summary>
      public abstract ItemList2<ObjectList> BuildRows(TempTableStore table, QueryParameterCollection parameters, bool useTypeMap);

    }

    /// <summary>
    /// Resolves target rows up front: it selects the key values of every source row matching the
    /// statement's criteria and emits one temp-table row per match, combined with the statement's
    /// bound column values.
    /// </summary>
    internal sealed class AdvancedBatchStatement : BatchStatement
    {
      private ODataConnection2 driver;
      private SqlConditionNode criteria;

      public AdvancedBatchStatement(ODataConnection2 connection, SourceDataTimeFormats formats, System.Globalization.CultureInfo cultureInfo)
        : base(formats, cultureInfo)
      {
        driver = connection;
      }

      protected override void BuildColumns(SqlStatement sql)
      {
        base.columns = new SqlCollection<SqlColumn>();
        base.values = new ItemList2<object>(); 
        base.keyColumns = new ItemList2<string>();

        // The criteria are kept for BuildSelectSql; the key columns come from the table's
        // metadata, not from the criteria.
        criteria = sql.GetCriteria();

        // populate columns
        CopyColumns(sql.GetColumns(), base.columns, base.values);

        // populate primary keys
        AddKeyColumns(base.columns, base.keyColumns);
      }

      /// <summary>
      /// Builds one template row from the bound column values, then one clone per selected source
      /// row with that row's key values filled in. No match yields an empty list, so the call's
      /// record expects 0 rows.
      /// </summary>
      public override ItemList2<ObjectList> BuildRows(TempTableStore table, QueryParameterCollection parameters, bool useTypeMap)
      {
        ItemList2<ObjectList> result = new ItemList2<ObjectList>();

        int count = base.columns.Size();
        int[] output = new int[count];

        int sz;
        // Example with useTypeMap: if table.H() gives 3 and table.R gives 0, -1 and 2 for columns
        // A, B and C, output becomes 0, 3 and 2, and each row has 4 slots.
        if (useTypeMap)
        {
          sz = table.H();

          for (int row = 0; row < count; row++)
          {
            output[row] = table.R(base.columns.Get(row).GetColumnName());

            if (output[row] < 0)
            {
              output[row] = sz;
              sz++;
            }
          }
        }
        else
        {
          sz = count;

          for (int col = 0; col < count; col++)
          {
            output[col] = col;
          }
        }

        ObjectList ins_getSize = new ObjectList(sz);
        ins_getSize.S(sz);

        // Only the leading value columns are bound here; the key slots stay empty in the template
        // until the select results fill them.
        for (int col = 0; col < values.Ux(); col++)
        {
          object val = values.VI(col);

          // Analyzes query parameters. //
          if (val is SqlValueExpression)
          {
            // The first parameter whose name passes StringUtil.d against the expression's
            // parameter name is used; if none does, binding fails with an exception.
            string paramIdName = ((SqlValueExpression)val).GetParameterName();
            QueryParameter instance = null;
            for (int paramIndex = 0; paramIndex < parameters.Size(); paramIndex++)
            {
              QueryParameter param = parameters.Get(paramIndex);
              if (param != null && StringUtil.d(paramIdName, 1, param.GetName(), 0))
              {
                instance = param;
                break;
              }
            }

            if (instance == null)
              throw new Exception(ErrorFactory.m("Unable to bind the parameter: {0}.", new object[] { ((SqlValueExpression)val).GetParameterName() }));

            // A data type of 1 keeps the original value; any other type is converted to a string
            // with the configured date-time formats and culture.
            int dataType = instance.GetDataType();
            if (dataType == 1)
              val = instance.GetOriginalValue();
            else
              val = SqlValue.GetValueAsString(instance.GetOriginalValue(), null, base.dateTimeFormats, base.culture);
          }
          ins_getSize.K(output[col], BatchWriteValidator.ApplyNullRule(val, base.affectedCount));
        }

        IResultSet ci = null;

        try
        {
          // The select runs with this call's parameters, so parameters inside the criteria bind to
          // this call's values.
          ci = ExecuteSelect(parameters);

          ConverterEngine converter = driver.GetSecondaryAccess();
          while (ci.Next())
          {
            // Selected columns fill the slots after the value columns, which is where
            // AddKeyColumns appended the key columns.
            int count1 = values.Ux();

            // Helps adding primary keys.
            ObjectList r = (ObjectList)ins_getSize.Clone();

            for (int i = 0; i < ci.GetMetadata().Length; i++)
            {
              object iField = ci.GetValue(i);
              r.K(output[count1], converter.NG(iField));
              count1++;
            }

            result.Add(r);
          }
        }
        finally
        {
          if (ci != null)
            ci.Close();
        }

        return result;
      }

      /// <summary>
      /// Appends every key column of the source table, in metadata order, to both the written
      /// columns and the key list.
      /// </summary>
      private void AddKeyColumns(EvdeFen.Sql.SqlCollection<SqlColumn> list, ItemList2<string> keys)
      {
        ColumnSet columnSet = driver.GetColumnSet(this.table.GetCatalog(), this.table.GetSchema(), this.table.GetName());

        for (int i = 0; i < columnSet.t(); i++)
        {
          ColumnInfo column = ((ColumnInfoList<ColumnInfo>)columnSet).f(i);
          if (column.GetIsKey())
          {
            keys.Add(column.GetColumnName());
            list.Add(new SqlGeneralColumn(column.GetColumnName()));
          }
        }
      }

      private IResultSet ExecuteSelect(QueryParameterCollection parameters)
      {
        var select = SqlParser.Parse(BuildSelectSql());

        DataQueryBase query = new DataQueryBase();
        query.SetConnection(driver);
        query.SetParser(select);
        query.SetOptions(1);
        query.ResolveTable();

        return query.ExecuteQuery2(parameters);
      }

      /// <summary>
      /// Builds SELECT &lt;key columns&gt; FROM &lt;source table&gt; WHERE &lt;original
      /// criteria&gt;.
      /// </summary>
      private string BuildSelectSql()
      {
        SqlSelectStatement select = new SqlSelectStatement(null);
        select.SetColumns(this.GetKeyColumnList());
        select.SetTable(this.table);
        select.SetCriteria(criteria);

        return SqlBuilder.CreateBuilder().Build(select);
      }

      private SqlCollection<SqlColumn> GetKeyColumnList()
      {
        SqlCollection<SqlColumn> sqlColumnCollection = new SqlCollection<SqlColumn>();
        for (int i = 0; i < keyColumns.Ux(); i++)
          sqlColumnCollection.Add(new SqlGeneralColumn(keyColumns.VI(i)));
        
        return sqlColumnCollection;
      }
    }

    /// <summary>
    /// Maps one call to exactly one temp-table row without querying the source: the statement's
    /// column values followed by values taken from its criteria.
    /// </summary>
    internal sealed class SimpleBatchStatement : BatchStatement
    {
      public SimpleBatchStatement(SourceDataTimeFormats formats, System.Globalization.CultureInfo cultureInfo)
        : base(formats, cultureInfo)
      {
      }

      protected override void BuildColumns(SqlStatement sql)
      {
        base.columns = new SqlCollection<SqlColumn>();
        base.values = new ItemList2<object>();
        base.keyColumns = new ItemList2<string>();

        // populate columns
        CopyColumns(sql.GetColumns(), base.columns, base.values);

        // populate primary keys
        CollectCriteria(sql.GetCriteria(), base.columns, base.values, base.keyColumns);
      }

      private void CollectCriteria(EvdeFen.Sql.SqlConditionNode node, SqlCollection<SqlColumn> list, ItemList2<object> source, ItemList2<string> result)
      {
        // Only comparisons of a column with a parameter or a value become key columns. The
        // column and its value are taken from either side of the comparison, and nested AND/OR
        // nodes are walked from left to right.
        if (node is SqlCriteria)
        {
          SqlCriteria sqlCriteria = (SqlCriteria)node;
          string columnName = null;

          SqlValueExpression sqlValueExpression = null;
          SqlValue sqlValue = null;
          if (sqlCriteria.IsLeftParameter())
            sqlValueExpression = (SqlValueExpression)sqlCriteria.GetLeft();
          else if (sqlCriteria.GetLeft() is SqlGeneralColumn)
            columnName = ((SqlGeneralColumn)sqlCriteria.GetLeft()).GetColumnName();
          else if (sqlCriteria.GetLeft() is SqlValueExpression)
            sqlValue = ((SqlValueExpression)sqlCriteria.GetLeft()).Evaluate();
          else if (sqlCriteria.GetLeft() is SqlFormulaColumn)
            sqlValue = ((SqlFormulaColumn)(sqlCriteria.GetLeft())).Evaluate();

          if (sqlCriteria.IsRightParameter())
            sqlValueExpression = (SqlValueExpression)sqlCriteria.GetRight();
          else if (sqlCriteria.GetRight() is SqlGeneralColumn)
            columnName = ((SqlGeneralColumn)sqlCriteria.GetRight()).GetColumnName();
          else if (sqlCriteria.GetRight() is SqlValueExpression)
            sqlValue = ((SqlValueExpression)sqlCriteria.GetRight()).Evaluate();
          else if (sqlCriteria.GetRight() is SqlFormulaColumn)
            sqlValue = ((SqlFormulaColumn)(sqlCriteria.GetRight())).Evaluate();

          // When one side is a parameter and the other a literal, the parameter is kept; when both
          // sides are parameters, the right one wins.
          if (!StringUtil.Nm(columnName) && (sqlValueExpression != null || sqlValue != null))
          {
            list.Add(new SqlGeneralColumn(columnName));
            result.Add(columnName);

            if (sqlValueExpression != null)
              source.Add(sqlValueExpression);
            else
            {
              if (sqlValue.GetValueType() == SqlValueType.NULL)
                source.Add(null);
              else
                source.Add(sqlValue.GetValueAsString(null));
            }
            return;
          }
        }
        else if (node is SqlCondition)
        {
          SqlCondition sqlCondition = (SqlCondition)node;
          if (sqlCondition.GetLeft() is SqlConditionNode)
            CollectCriteria((SqlConditionNode)sqlCondition.GetLeft(), list, source, result);

          if (sqlCondition.GetRight() is SqlConditionNode)
            CollectCriteria((SqlConditionNode)sqlCondition.GetRight(), list, source, result);
        }
      }

      /// <summary>
      /// Same column placement as the advanced BuildRows, but no select is run and a single row is
      /// returned.
      /// </summary>
      public override ItemList2<ObjectList> BuildRows(TempTableStore table, QueryParameterCollection parameters, bool useTypeMap)
      {
        int count = base.columns.Size();
        int[] output = new int[count];

        int sz;
        if (useTypeMap)
        {
          sz = table.H();

          for (int row = 0; row < count; row++)
          {
            output[row] = table.R(base.columns.Get(row).GetColumnName());

            if (output[row] < 0)
            {
              output[row] = sz;
              sz++;
            }
          }
        }
        else
        {
          sz = count;

          for (int col = 0; col < count; col++)
          {
            output[col] = col;
          }
        }

        ObjectList operation = new ObjectList(sz);
        operation.S(sz);

        // columns and values have equal length here, because CopyColumns and CollectCriteria add
        // to both together, so every column slot gets a value.
        for (int col = 0; col < count; col++)
        {
          object val = values.VI(col);

          // Analyzes query parameters. //
          if (val is SqlValueExpression)
          {
            string paramIdName = ((SqlValueExpression)val).GetParameterName();
            QueryParameter instance = null;
            for (int paramIndex = 0; paramIndex < parameters.Size(); paramIndex++)
            {
              QueryParameter param = parameters.Get(paramIndex);
              if (param != null && StringUtil.d(paramIdName, 1, param.GetName(), 0))
              {
                instance = param;
                break;
              }
            }

            if (instance == null)
              throw new Exception(ErrorFactory.m("Unable to bind the parameter: {0}.", new object[] { ((SqlValueExpression)val).GetParameterName() }));

            var dataType = instance.GetDataType();
            if (dataType == 1)
              val = instance.GetOriginalValue();
            else
              val = SqlValue.GetValueAsString(instance.GetOriginalValue(), null, base.dateTimeFormats, base.culture);
          }

          operation.K(output[col], BatchWriteValidator.ApplyNullRule(val, base.affectedCount));

        }

        return new ItemList2<ObjectList>() { operation };
        
      }
    }

    // Holds the batch operations queued for one table and operation kind.
    internal sealed class BatchTable
    {
      /// <summary>
      /// Source table in the data source, which the generated SQL writes to.
      /// </summary>
      public readonly SqlTable sourceTable;
      /// <summary>
      /// In-memory table that receives the queued rows; its name carries the kind suffix.
      /// </summary>
      public readonly SqlTable tempTable;
      public readonly int operationKind;

      /// <summary>
      /// Set by GetMetadata and read by BuildBatchSql, so GetMetadata must run before
      /// BuildBatchSql, as ExecuteOperations does.
      /// </summary>
      private TempTableStore table;
      /// <summary>
      /// Records queued by AddBatch in call order; ExecuteOperations assigns result slots to them
      /// in this order.
      /// </summary>
      private ItemList2<BatchOperation> operations = new ItemList2<BatchOperation>();

      public BatchTable(SqlTable source, SqlTable temp, int kind)
      {
        sourceTable = source;
        this.tempTable = temp;
        operationKind = kind;
      }

      /// <summary>
      /// Creates the store on first use and returns that same store afterwards, even if a different
      /// data access is passed.
      /// </summary>
      public TempTableStore GetMetadata(InMemoryDataAccess dataAccess)
      {
        if (table == null)
          table = dataAccess.GetOrCreateTable(this.tempTable, true);
        return table;
      }

      public void AddOperation(BatchOperation result)
      {
        operations.Add(result);
      }

      /// <summary>
      /// Lists the store's columns in brackets and builds one set-based statement over the source
      /// table and the temp table name with a #Temp suffix, such as INSERT INTO &lt;source&gt;
      /// (&lt;cols&gt;) SELECT &lt;cols&gt; FROM &lt;temp&gt;#Temp. An unknown kind throws.
      /// </summary>
      public string BuildBatchSql()
      {
        SqlStringBuilder tempTableBuilder = new SqlStringBuilder();

        ColumnInfo[] columns = table.N();

        for (int i = 0; i < columns.Length; i++)
        {
          if (tempTableBuilder.W() > 0)
            tempTableBuilder.OGI(", ");

          tempTableBuilder.OGI("[").OGI(BracketEscaper.mZ(columns[i].GetColumnName())).OGI("]");
        }

        string originalTableRef = FormatTableName(sourceTable, '[', ']');

        string strTempName = this.tempTable.GetName() + "#Temp";
        SqlTable temp = SqlTable.CreateBuilder(this.tempTable.GetCatalog(), this.tempTable.GetSchema(), strTempName).Build();

        string strReplacedTemp = FormatTableName(temp, '[', ']');

        if (operationKind == 1)
        {
          SqlStringBuilder insertQueryBuilder = new SqlStringBuilder();
          insertQueryBuilder.OGI("INSERT INTO ").OGI(originalTableRef).OGI(" (").OGI(tempTableBuilder.ToString()).OGI(") ");
          insertQueryBuilder.OGI("SELECT ").OGI(tempTableBuilder.ToString()).OGI(" FROM ").OGI(strReplacedTemp);
          return insertQueryBuilder.ToString();
        }
        else if (operationKind == 2)
        {
          SqlStringBuilder updateQueryBuilder = new SqlStringBuilder();
          updateQueryBuilder.OGI("UPDATE ").OGI(originalTableRef).OGI(" (").OGI(tempTableBuilder.ToString()).OGI(") ");
          updateQueryBuilder.OGI("SELECT ").OGI(tempTableBuilder.ToString()).OGI(" FROM ").OGI(strReplacedTemp);
          return updateQueryBuilder.ToString();
        }
        else if (operationKind == 3)
        {
          SqlStringBuilder deleteQueryBuilder = new SqlStringBuilder();
          deleteQueryBuilder.OGI("DELETE FROM ").OGI(originalTableRef).OGI(" ");
          deleteQueryBuilder.OGI("WHERE EXISTS SELECT ").OGI(tempTableBuilder.ToString()).OGI(" FROM ").OGI(strReplacedTemp);
          return deleteQueryBuilder.ToString();
        }
        else if (operationKind == 4)
        {
          SqlStringBuilder upsertQueryBuilder = new SqlStringBuilder();
          upsertQueryBuilder.OGI("UPSERT INTO ").OGI(originalTableRef).OGI(" (").OGI(tempTableBuilder.ToString()).OGI(") ");
          upsertQueryBuilder.OGI("SELECT ").OGI(tempTableBuilder.ToString()).OGI(" FROM ").OGI(strReplacedTemp);
          return upsertQueryBuilder.ToString();
        }
        else
          throw new Exception(ErrorFactory.m("Invalid query [{0}].", new object[] { originalTableRef }));
      }

      public ItemList2<BatchOperation> GetOperations()
      {
        return operations;
      }

      /// <summary>
      /// Joins the catalog, schema and name parts that pass the Nm check with dots, each wrapped in
      /// the given brackets after BracketEscaper.mZ. For example, schema dbo and name Orders with
      /// no catalog give the shape [dbo].[Orders].
      /// </summary>
      private string FormatTableName(SqlTable sqlTable, char open, char close)
      {
        SqlStringBuilder stringBuilder = new SqlStringBuilder();

        string catalogName = sqlTable.GetCatalog();
        if (!StringUtil.Nm(catalogName))
          stringBuilder.OGI(open).OGI(BracketEscaper.mZ(catalogName)).OGI(close);

        string schemaName = sqlTable.GetSchema();
        if (!StringUtil.Nm(schemaName))
        {
          if (stringBuilder.W() != 0)
            stringBuilder.OGI('.');

          stringBuilder.OGI(open).OGI(BracketEscaper.mZ(schemaName)).OGI(close);
        }

        string tableName = sqlTable.GetName();
        if (!StringUtil.Nm(tableName))
        {
          if (stringBuilder.W() != 0)
            stringBuilder.OGI('.');

          stringBuilder.OGI(open).OGI(BracketEscaper.mZ(tableName)).OGI(close);
        }

        return stringBuilder.ToString();
      }
    }
  }
}
