/*
 * Wraps the batch-capable data access layer of a provider connection so statements can be queued,
 * executed together and inspected. The constructor finds the batch handler by walking the
 * connection's data access chain and reads the auto-commit, verbosity and logger settings. Every
 * public method forwards to that handler and does nothing, or returns an empty result, when none
 * was found. With a logger and verbosity of at least 2, each queued statement is also recorded by
 * type, batch index and table, so ExecuteBatch can log one line per type and table before clearing
 * the records.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class BatchOperationManager : IBatchOperationMgr
    {
        private ProviderConnection2 connection;
        /// <summary>
        /// Stays null when no data access in the chain supports batching or the search throws; the
        /// forwarding methods then return an empty array, zero or null.
        /// </summary>
        private IBatchOperationMgr batchManager;
        /// <summary>
        /// Original query texts that already passed BatchValidator; only the keys matter, and the
        /// set survives ExecuteBatch and is emptied only by ClearBatch.
        /// </summary>
        private TypedHashtable<string, string> validatedQueries;
        private bool disableAutoCommit;
        private ILogger logger;
        private int verbosity;
        /// <summary>
        /// Starts at 1 and grows by one after every ExecuteBatch call, whether the batch succeeded
        /// or threw.
        /// </summary>
        internal int executionCount = 1;
        private TypedHashtable<StatementType, ItemList<BatchOperation>> batchOperations = new TypedHashtable<StatementType, ItemList<BatchOperation>>();

        public BatchOperationManager(ProviderConnection2 providerConnection)
        {
            connection = providerConnection;
            validatedQueries = new TypedHashtable<string, string>();
            try
            {
                // A failure while searching is swallowed, leaving the manager without a batch
                // handler instead of failing construction.
                batchManager = FindBatchManager(providerConnection);
            }
            catch (Exception)
            {
            }
            // The named connection option wins; the DbOptions setting, which defaults to true,
            // only supplies the fallback value.
            disableAutoCommit = connection.GetBoolOption("DisableAutoCommitInBatch", connection.GetBoolOptionFor(DbOptions.DisableAutoCommitInBatch, true));
            verbosity = connection.GetVerbosity();
            logger = connection.GetLogger();
            if (logger != null && verbosity >= 2)
            {
                batchOperations = new TypedHashtable<StatementType, ItemList<BatchOperation>>();
            }
        }

        private void TrackOperation(SqlParser query)
        {
            // Must run after the handler's AddBatch so the count already includes the new entry;
            // e.g. after the third add the count is 3 and the recorded index is 2.
            int index = batchManager.GetBatchCount() - 1;
            StatementType type = query.GetStatementType();
            // Statements without a parsed statement object are recorded with a null table and
            // summarised as UNKNOWN TABLE.
            SqlTable table = query.GetStatement() == null ? null : query.GetStatement().GetTable();
            if (!batchOperations.ContainsKey(type))
            {
                batchOperations.Put(type, new ItemList<BatchOperation>());
            }
            batchOperations.Get(type).Add(new BatchOperation(index, table));
        }

        public void AddBatch(SqlParser query)
        {
            if (batchManager != null)
            {
                // Validation runs before queuing, so a query rejected by BatchValidator is never
                // added to the handler.
                ValidateQuery(query);
                if (logger != null && verbosity >= 4)
                {
                    TextBuilder message = new TextBuilder();
                    message.oS("Executing general addbatch operation.");
                    message.oS(" Query:");
                    message.oS(query.GetStatement().ToString());
                    message.oS(".");
                    connection.WriteMetaLog(message.ToString(), 4);
                }
                batchManager.AddBatch(query);
                if (logger != null && verbosity >= 2)
                {
                    TrackOperation(query);
                }
            }
        }

        public void AddBatch(SqlParser query, QueryParameterCollection parameters)
        {
            if (batchManager != null)
            {
                ValidateQuery(query);
                if (logger != null && verbosity >= 4)
                {
                    TextBuilder message = new TextBuilder();
                    message.oS("Executing general addbatch operation.");
                    message.oS(" Query:");
                    message.oS(query.GetStatement().ToString());
                    message.oS(".");
                    connection.WriteMetaLog(message.ToString(), 4);
                }
                batchManager.AddBatch(query, parameters);
                if (logger != null)
                {
                    if (verbosity >= 4)
                    {
                        TextBuilder values = new TextBuilder();
                        values.oS("Inserted data. Parameters:");
                        for (int index = 0; index < parameters.Size(); index++)
                        {
                            if (index != 0)
                            {
                                values.oS(",");
                            }
                            // A plain null is logged as [null], while the NullMarker.j value is
                            // logged as EXPLICIT_NULL, so the two stay distinguishable in the log.
                            object value = parameters.Get(index).GetOriginalValue();
                            if (value == null)
                            {
                                values.oS("[null]");
                            }
                            else if (value == NullMarker.j)
                            {
                                values.oS("EXPLICIT_NULL");
                            }
                            else
                            {
                                values.oS(value);
                            }
                        }
                        values.oS(".");
                        connection.WriteMetaLog(values.ToString(), 4);
                    }
                    if (verbosity >= 2)
                    {
                        TrackOperation(query);
                    }
                }
            }
        }

        public void ClearBatch()
        {
            // Emptying the validated set here makes the next batch validate every query text
            // again.
            validatedQueries.Clear();
            if (batchManager != null)
            {
                batchManager.ClearBatch();
            }
            if (batchOperations != null)
            {
                batchOperations.Clear();
            }
        }

        public int[] ExecuteBatch()
        {
            bool autoCommitSuspended = false;
            try
            {
                // Auto-commit is switched off only when the option asks for it and the connection
                // is currently auto-committing; a failure here is logged and the batch still runs
                // in the connection's current mode.
                if (disableAutoCommit && IsAutoCommit())
                {
                    // SetAutoCommit returns true whenever it does not throw, so this flag records
                    // whether the batch must be committed and auto-commit restored.
                    autoCommitSuspended = SetAutoCommit(false);
                }
            }
            catch (Exception ex)
            {
                connection.LogMessage(ex.Message, 2, "SQL ", "Bulk  ");
            }
            try
            {
                int[] results = new int[0];
                if (batchManager != null)
                {
                    results = batchManager.ExecuteBatch();
                    if (autoCommitSuspended)
                    {
                        // With auto-commit suspended, the whole batch is committed explicitly as
                        // one unit after the handler returns.
                        connection.CommitChanges();
                    }
                }
                if (logger != null && verbosity >= 2)
                {
                    LogBatchSummary();
                }
                return results;
            }
            catch (Exception ex)
            {
                // Any exception in the try block, including one from the commit or the summary
                // logging, triggers a rollback and is rethrown as a ProviderException carrying the
                // original as inner exception.
                connection.RollbackChanges();
                throw new ProviderException("Batch", ProviderException2.GetExceptionMessage(ex), ex);
            }
            finally
            {
                // Runs on success and failure alike: tracking records are dropped so they cannot
                // leak into the next batch's summary, and auto-commit is turned back on if it was
                // suspended.
                if (batchOperations != null)
                {
                    batchOperations.Clear();
                }
                executionCount++;
                if (autoCommitSuspended)
                {
                    SetAutoCommit(true);
                }
            }
        }

        /// <summary>
        /// For each statement type, tracked operations are grouped by table full name, and each
        /// group reports its size, the sum of the handler's affected rows and the number of entries
        /// with an error. For example, inserts on A, B and A give two lines: A with 2 operations
        /// and B with 1.
        /// </summary>
        private void LogBatchSummary()
        {
            ItemEnumerator types = StringUtil2.QT(batchOperations);
            while (types.lA())
            {
                StatementType type = (StatementType)types.lV();
                ItemList<BatchOperation> operations = batchOperations.Get(type);
                // Marks operations already folded into an earlier group so each one is counted
                // exactly once across the nested scan.
                bool[] counted = new bool[operations.CM()];
                string typeName = type.ToString();
                for (int first = 0; first < operations.CM(); first++)
                {
                    if (!counted[first])
                    {
                        int count = 0;
                        int affectedRows = 0;
                        int failures = 0;
                        BatchOperation operation = operations.hx(first);
                        string tableName = operation.Table == null ? "UNKNOWN TABLE" : operation.Table.GetFullName();
                        string message;
                        for (int next = first; next < operations.CM(); next++)
                        {
                            if (!counted[next])
                            {
                                BatchOperation other = operations.hx(next);
                                // Tables are compared by full name, so two distinct SqlTable
                                // objects naming the same table fall into one group.
                                if ((other.Table == null ? "UNKNOWN TABLE" : other.Table.GetFullName()).Equals(tableName))
                                {
                                    counted[next] = true;
                                    count++;
                                    affectedRows += GetBatchAffectedRows(other.BatchIndex);
                                    if (GetBatchError(other.BatchIndex) != null)
                                    {
                                        failures++;
                                    }
                                }
                            }
                        }
                        message = LocalizedMessages2.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[]{typeName, tableName, count, affectedRows, failures});
                        connection.LogMessage(message, 2, "SQL ", "Bulk  ");
                    }
                }
            }
        }

        public int GetBatchAffectedRows(int index)
        {
            if (batchManager != null)
            {
                return batchManager.GetBatchAffectedRows(index);
            }
            return 0;
        }

        public Exception GetBatchError(int index)
        {
            if (batchManager != null)
            {
                return batchManager.GetBatchError(index);
            }
            return null;
        }

        public int GetBatchCount()
        {
            if (batchManager != null)
            {
                return batchManager.GetBatchCount();
            }
            return 0;
        }

        /// <summary>
        /// Starts at the read access and follows GetNext, returning the first link that also
        /// implements IBatchOperationMgr, or null once the chain ends.
        /// </summary>
        private static IBatchOperationMgr FindBatchManager(ProviderConnection2 providerConnection)
        {
            IDataAccess access = providerConnection.GetReadAccess();
            while (access != null)
            {
                if (access is IBatchOperationMgr)
                {
                    return (IBatchOperationMgr)access;
                }
                access = access.GetNext();
            }
            return null;
        }

        private bool IsAutoCommit()
        {
            return connection.IsAutoCommit();
        }

        private bool SetAutoCommit(bool enabled)
        {
            connection.ApplyAutoCommit(enabled);
            return true;
        }

        private void ValidateQuery(SqlParser query)
        {
            // Null queries and queries without original text are queued without validation.
            if (query != null)
            {
                if (query.GetOriginal() != null)
                {
                    if (validatedQueries.ContainsKey(query.GetOriginal()))
                    {
                        return;
                    }
                    // If EnsureKeyedFilter throws, the text is not recorded, so the same query is
                    // checked again on its next add.
                    BatchValidator.EnsureKeyedFilter(query, connection);
                    validatedQueries.Put(query.GetOriginal(), "true");
                }
            }
        }
    }
}
