/*
 * Wraps a connection's batch operations. The constructor walks the connection's access chain for
 * the first IBatchOperationMgr and delegates adding, clearing, executing and per-index queries to
 * it; with none found those calls do nothing or return 0, null or an empty array. Around each
 * delegation it hands every distinct original query text to QueryTracker once. At verbosity 4 it
 * writes detailed messages, and at verbosity 2 it records a BatchEntry per added statement,
 * grouped by statement type, which ExecuteBatch summarizes per table. ExecuteBatch may switch
 * auto-commit off for the run, commits or rolls back, and then clears the recorded entries and
 * restores auto-commit.
 */
namespace DataAccess
{
using EvdeFen.Sql;
using System;
using System.Collections.Generic;

internal partial class LoggedBatchManager : IBatchOperationMgr
{
    /// <summary>
    /// Source of settings, logging, auto-commit and transaction calls, and the start of the access
    /// chain searched for the batch manager.
    /// </summary>
    private ProviderConnection connection;
    /// <summary>
    /// Batch operation manager if an instance in the data access chain implements IBatchOperationMgr,
    /// otherwise null.
    /// </summary>
    private IBatchOperationMgr batchManager;
    /// <summary>
    /// Keys are original query texts already handed to QueryTracker.a since the last ClearBatch;
    /// the stored "true" only marks presence.
    /// </summary>
    private KeyValueMap<string, string> preparedQueries;
    /// <summary>
    /// When true, ExecuteBatch runs the batch with auto-commit off if the connection is in
    /// auto-commit mode.
    /// </summary>
    private bool disableAutoCommit;
    /// <summary>
    /// Starts at 1 and goes up by one after every ExecuteBatch call, whether it succeeded or
    /// failed.
    /// </summary>
    internal int batchGeneration = 1;
    private ILogger logger;
    /// <summary>
    /// Logger and verbosity are read once in the constructor, so later changes on the connection
    /// are not seen by this instance.
    /// </summary>
    private int logVerbosity;
    /// <summary>
    /// record batch data operations for logging (information level)
    /// </summary>
    private KeyValueMap<StatementType, ItemList2<BatchEntry>> batchEntries = new KeyValueMap<StatementType, ItemList2<BatchEntry>>();

    public LoggedBatchManager(ProviderConnection connection)
    {
        this.connection = connection;
        this.preparedQueries = new KeyValueMap<string, string>();
        try
        {
            // Any exception during the search is swallowed, leaving batchManager null, so every
            // later call takes its no-batch-manager path.
            this.batchManager = LoggedBatchManager.FindBatchManager(connection);
        }
        catch (Exception ex)
        {
        }

        // The named connection setting is read with the DbOptions value, itself defaulting to
        // true, passed as the second argument.
        this.disableAutoCommit = this.connection.GetBoolSetting("DisableAutoCommitInBatch", this.connection.GetBoolOption(DbOptions.DisableAutoCommitInBatch, true));
        this.logVerbosity = this.connection.GetLogVerbosity();
        this.logger = this.connection.GetLogger();

        //information log if enabled (batch meta data)
        if (this.logger != null && this.logVerbosity >= 2)
        {
            this.batchEntries = new KeyValueMap<StatementType, ItemList2<BatchEntry>>();
        }
    }

    private void RecordBatchEntry(SqlParser parser)
    {
        // This is called right after the delegate's AddBatch, so count minus one is the index of
        // the statement just added; after the third AddBatch the count is 3 and the entry gets
        // index 2, the index later passed to GetBatchAffectedRows and GetBatchError.
        int batchIndex = this.batchManager.GetBatchCount() - 1;
        StatementType type = parser.GetStatementType();
        // A parser without a parsed statement records a null table, which LogBatchSummary reports
        // as "UNKNOWN TABLE".
        SqlTable table = (parser.GetStatement() != null) ? parser.GetStatement().GetTable() : null;
        // The entry list for each statement type is created the first time that type is seen.
        if (!this.batchEntries.ContainsKey(type))
        {
            this.batchEntries.x(type, new ItemList2<BatchEntry>());
        }
        this.batchEntries.J(type).Add(new BatchEntry(batchIndex, table));
    }

    /// <summary>
    /// General wrapping class of add batch operation. Note this method is so general that
    /// it may raise very poor performance comparing to the method which specifies parameters
    /// as List type instead of QueryParams.
    /// </summary>
    /// <param name="statement"> </param>
    /// <param name="parser"> </param>
    public void AddBatch(IDataStatement statement, SqlParser parser)
    {
        // Without a batch manager the statement is not queued anywhere, not registered and not
        // logged.
        if (this.batchManager != null)
        {
            // Registration happens before delegation, so a query is registered even if the
            // delegate's AddBatch throws.
            this.RegisterQuery(parser);

            if (this.logger != null && this.logVerbosity >= 4)
            {
                TextBuffer message = new TextBuffer();
                message.Append("Executing general addbatch operation.");
                {
                    message.Append(" Query:");
                    // Falls back to the raw original text when parsing produced no statement
                    // object.
                    string query = (parser.GetStatement() == null) ? parser.GetOriginal() : parser.GetStatement().ToString();
                    message.Append(query);
                    message.Append(".");
                }
                this.connection.ReportMessage(message.ToString(), 4);
            }


            this.batchManager.AddBatch(statement, parser);

            // Recorded after delegation so that GetBatchCount already includes this statement.
            if (this.logger != null && this.logVerbosity >= 2)
            {
                this.RecordBatchEntry(parser);
            }
        }
    }

    /// <summary>
    /// Same flow as the two-argument overload, but passes the parameters to the delegate and, at
    /// verbosity 4, also logs each parameter's original value after adding.
    /// </summary>
    public void AddBatch(IDataStatement statement, SqlParser parser, QueryParameterCollection parameters)
    {
        if (this.batchManager != null)
        {
            this.RegisterQuery(parser);

            if (this.logger != null && this.logVerbosity >= 4)
            {
                TextBuffer message = new TextBuffer();
                message.Append("Executing general addbatch operation.");
                {
                    message.Append(" Query:");
                    string query = (parser.GetStatement() == null) ? parser.GetOriginal() : parser.GetStatement().ToString();
                    message.Append(query);
                    message.Append(".");
                }
                this.connection.ReportMessage(message.ToString(), 4);
            }

            this.batchManager.AddBatch(statement, parser, parameters);

            if (this.logger != null)
            {
                if (this.logVerbosity >= 4)
                {
                    TextBuffer message = new TextBuffer();
                    message.Append("Inserted data. Parameters:");
                    // Values are joined with a comma and no space; for the values 5 and null the
                    // message reads "Inserted data. Parameters:5,[null]."
                    for (int i = 0; i < parameters.Size(); i++)
                    {
                        if (i != 0)
                        {
                            message.Append(",");
                        }
                        object value = parameters.Get(i).GetOriginalValue();
                        // A null value is written as "[null]", while a value identical to
                        // ExplicitNullMarker.O is written as "EXPLICIT_NULL", so the two stay
                        // apart in the log.
                        if (value == null)
                        {
                            message.Append("[null]");
                        }
                        else if (value == ExplicitNullMarker.O)
                        {
                            message.Append("EXPLICIT_NULL");
                        }
                        else
                        {
                            message.Append(value);
                        }
                    }
                    message.Append(".");
                    this.connection.ReportMessage(message.ToString(), 4);
                }
                if (this.logVerbosity >= 2)
                {
                    this.RecordBatchEntry(parser);
                }
            }

        }
    }

    public void ClearBatch()
    {
        // Forgetting the registered texts means the next AddBatch hands each query to
        // QueryTracker.a again.
        this.preparedQueries.Clear();
        if (this.batchManager != null)
        {
            this.batchManager.ClearBatch();
        }
        if (this.batchEntries != null)
        {
            this.batchEntries.Clear();
        }
    }

    public int[] ExecuteBatch()
    {
        bool autoCommitChanged = false;
        try
        {
            // Auto-commit is switched off only when the option is enabled and the connection is
            // currently auto-committing; autoCommitChanged remembers this so that commit and
            // restore happen only in that case.
            if (this.disableAutoCommit && this.IsAutoCommit())
            {
                autoCommitChanged = this.SetAutoCommit(false);
            }
        }
        catch (Exception ex)
        {
            // A failure while reading or changing auto-commit is logged and the batch still runs,
            // with autoCommitChanged left false.
            this.connection.LogEvent(2, LogEntry2.SqlBulk, ex.Message, Array.Empty<object>());
        }
        try
        {
            // The empty array is what callers get when there is no batch manager.
            int[] array = new int[0];
            if (this.batchManager != null)
            {
                array = this.batchManager.ExecuteBatch();
                if (autoCommitChanged)
                {
                    // The commit is issued only when this method turned auto-commit off; otherwise
                    // no commit happens here.
                    this.connection.CommitTransaction();
                }
            }
            if (this.logger != null && this.logVerbosity >= 2)
            {
                this.LogBatchSummary();
            }
            return array;
        }
        catch (Exception ex)
        {
            // Any exception, including one from writing the summary, rolls the transaction back
            // and is rethrown wrapped in a ProviderException.
            this.connection.RollbackTransaction();
            throw new ProviderException("Batch", ExceptionMessages.J(ex), ex);
        }
        finally
        {
            if (this.batchEntries != null)
            {
                this.batchEntries.Clear();
            }
            // The finally block clears recorded entries and bumps the generation on success and on
            // failure alike, and restores auto-commit only if it was changed above.
            this.batchGeneration++;
            if (autoCommitChanged)
            {
                this.SetAutoCommit(true);
            }
        }
    }

    /// <summary>
    /// log the batch information, so that the users are able to confirm what is going on
    /// </summary>
    private void LogBatchSummary()
    {
        // For each statement type, entries are grouped by table full name and one summary per
        // group is logged, in order of each table's first appearance; for INSERT entries on tables
        // A, B, A this gives A with 2 operations and B with 1.
        DictionaryEnumerator types = StringUtil.ii<StatementType, ItemList2<BatchEntry>>(this.batchEntries);
        while (types.XtN())
        {
            StatementType type = (StatementType) types.XtX();
            ItemList2<BatchEntry> entries = this.batchEntries.J(type);
            // Marks entries already included in a group, so each entry counts toward exactly one
            // summary.
            bool[] counted = new bool[entries.tG()];
            int operations = 0;
            int affectedRows = 0;
            int failures = 0;
            string typeName = type.ToString();
            for (int i = 0; i < entries.tG(); i++)
            {
                if (!counted[i])
                {
                    // Counters restart for every new group, started by the first entry not yet
                    // counted.
                    operations = 0;
                    affectedRows = 0;
                    failures = 0;
                    BatchEntry entry = entries.yG(i);
                    // Entries without a table are grouped together under "UNKNOWN TABLE".
                    string tableName = entry.Table == null ? "UNKNOWN TABLE" : entry.Table.GetFullName();
                    for (int j = i; j < entries.tG(); j++)
                    {
                        if (!counted[j])
                        {
                            BatchEntry other = entries.yG(j);
                            if ((other.Table == null ? "UNKNOWN TABLE" : other.Table.GetFullName()).Equals(tableName))
                            {
                                counted[j] = true;
                                operations++;
                                // Affected rows are summed from the delegate's per-index results,
                                // which is why BatchEntry keeps the batch index.
                                affectedRows += this.GetBatchAffectedRows(other.BatchIndex);
                                // Each failed entry is reported on its own at level 1 and also
                                // counted in the group's failures.
                                if (this.GetBatchError(other.BatchIndex) != null)
                                {
                                    this.connection.ReportMessage("Executing batch failed. Error: " + StringUtil.sw(this.GetBatchError(other.BatchIndex)), 1);
                                    failures++;
                                }
                            }
                        }
                    }
                    // Example: two UPDATE entries on one table with 1 and 3 affected rows and no
                    // errors give "Operations: 2. Affected rows: 4. Failures: 0."
                    string summary = MessageCatalog.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[] { typeName, tableName, operations, affectedRows, failures });
                    this.connection.LogEvent(2, LogEntry2.SqlBulk, summary, Array.Empty<object>());
                }
            }
        }
    }

    /// <summary>
    /// Delegates to the batch manager; without one there is nothing to report, so 0 is returned.
    /// </summary>
    public int GetBatchAffectedRows(int batchIndex)
    {
        if (this.batchManager != null)
        {
            return this.batchManager.GetBatchAffectedRows(batchIndex);
        }
        return 0;
    }

    /// <summary>
    /// Null is returned when there is no batch manager, which LogBatchSummary treats as no failure.
    /// </summary>
    public Exception GetBatchError(int batchIndex)
    {
        if (this.batchManager != null)
        {
            return this.batchManager.GetBatchError(batchIndex);
        }
        return null;
    }

    public int GetBatchCount()
    {
        if (this.batchManager != null)
        {
            return this.batchManager.GetBatchCount();
        }
        return 0;
    }

    /// <summary>
    /// Ignored when there is no batch manager.
    /// </summary>
    public void SetContextVariable(string name, string value)
    {
        if (this.batchManager != null)
        {
            this.batchManager.SetContextVariable(name, value);
        }
    }

    /// <summary>
    /// Starts at the connection's primary access and follows GetNext; the first instance
    /// implementing IBatchOperationMgr wins, and null comes back when the chain ends without one.
    /// </summary>
    private static IBatchOperationMgr FindBatchManager(ProviderConnection connection)
    {
        IDataAccess access;
        for (access = connection.GetPrimaryAccess(); access != null; access = access.GetNext())
        {
            if (access is IBatchOperationMgr)
            {
                return (IBatchOperationMgr) access;
            }
        }
        return null;
    }

    private bool IsAutoCommit()
    {
        return this.connection.GetAutoCommit();
    }

    /// <summary>
    /// Returns true unconditionally, so ExecuteBatch treats any call that does not throw as a
    /// change to undo later.
    /// </summary>
    private bool SetAutoCommit(bool autoCommit)
    {
        this.connection.SetAutoCommit(autoCommit);
        return true;
    }

    private void RegisterQuery(SqlParser parser)
    {
        // A null parser or a parser without original text is skipped.
        if (parser != null && parser.GetOriginal() != null)
        {
            // Only the first occurrence of each original text since the last ClearBatch reaches
            // QueryTracker.a.
            if (this.preparedQueries.ContainsKey(parser.GetOriginal()))
            {
                return;
            }
            QueryTracker.a(parser, this.connection);
            this.preparedQueries.x(parser.GetOriginal(), "true");
        }
    }
}

/// <summary>
/// Metadata for batch dml operations.
/// </summary>
internal sealed class BatchEntry
{
    /// <summary>
    /// Index into the batch manager's results, used with GetBatchAffectedRows and GetBatchError.
    /// </summary>
    public readonly int BatchIndex;
    public readonly SqlTable Table;

    internal BatchEntry(int batchIndex, SqlTable table)
    {
        this.BatchIndex = batchIndex;
        this.Table = table;
    }
}
}
