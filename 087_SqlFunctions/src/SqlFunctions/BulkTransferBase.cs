/*
 * Copies rows from a result set into a database table through a parameterized insert command. Rows
 * are either executed one at a time or cached in a DataTable and flushed through a DbDataAdapter
 * in batches. Subclasses implement Transfer and the insert SQL, get a command and its matching
 * DataTable from CreateInsertCommand, and pass both to TransferRows. TransferRows converts each
 * value, checks sizes, drops rows with repeated keys, and commits its own transactions every so
 * many rows when the options ask for it. AddRow, FlushBatch and CreateInsertCommand are the
 * virtual hooks subclasses change, and pendingKeys and bulkCopier are instance state shared with
 * them.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class BulkTransferBase
    {
        /// <summary>
        /// Set to true in the constructor; when false, the adapter keeps its default
        /// UpdateBatchSize instead of taking parseOptions.maxItems.
        /// </summary>
        protected bool batchEnabled;
        protected internal RealDbDataAccessBase session;
        protected internal ILogger logger;
        protected internal int logLevel;
        protected internal BulkCacheWriter options;
        /// <summary>
        /// A new table is created at the start of each TransferRows call. Keys of accepted rows map
        /// to null. A key seen again maps to a copy of that duplicate row's values, but only when
        /// the row carries non-key values.
        /// </summary>
        protected internal TypedHashtable<string, object> pendingKeys;
        /// <summary>
        /// Stays null in this class; when a subclass sets it, ConvertValue adds
        /// RealDbDataAccessBase.akb to the conversion flags.
        /// </summary>
        protected internal BulkCopier bulkCopier;
        public abstract ValidationResult Transfer(IResultSet results, SqlTable destination, ColumnInfo[] columns, int[] mapping, ParseOptions parseOptions);
        /// <summary>
        /// Placeholders in this SQL must line up with the parameters CreateInsertCommand adds,
        /// which are numbered by column position i + 1.
        /// </summary>
        protected internal abstract string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] mapping, ParseOptions parseOptions);

        protected internal BulkTransferBase(RealDbDataAccessBase session, ILogger logger, int logLevel)
        {
            this.session = session;
            this.logger = logger;
            this.logLevel = logLevel;
            batchEnabled = true;
        }
        public void SetOptions(BulkCacheWriter writer)
        {
            options = writer;
        }

        public void SetBatchEnabled(bool enabled)
        {
            batchEnabled = enabled;
        }

        /// <summary>
        /// Walks the result set once and turns each row into a values array in mapped-column order.
        /// Each array is either executed at once or added to table for batched flushing, and the
        /// merged counts are returned. On failure it rolls back its own transaction, logs and
        /// rethrows. table and the adapter are disposed on every exit, so the DataTable cannot be
        /// used after this call.
        /// </summary>
        protected internal ValidationResult TransferRows(DbCommand command, System.Data.DataTable table, IResultSet results, ColumnInfo[] columns, int[] mapping, ParseOptions parseOptions)
        {
            ValidationResult result = new ValidationResult();
            // maxItems is the batch size and timeout is reused as the commit interval in rows. A
            // positive interval below the batch size is raised to it, so batchSize 1000 with
            // timeout 300 commits every 1000 rows.
            int batchSize = parseOptions.maxItems;
            int commitInterval = parseOptions.timeout;
            if (commitInterval > 0 && commitInterval < batchSize)
                commitInterval = batchSize;
            ColumnInfo[] sourceColumns = results.GetMetadata();
            // The size check for type code 16 values is on only when parse flag 2 is set, the
            // column list is non-empty and the dialect's lS() returns true.
            bool truncateJson = parseOptions.HasParseFlag(2) && columns != null && columns.Length > 0 && session.GetDialect().lS();
            DbTransaction transaction = null;
            DbDataAdapter adapter = session.CreateDataAdapter();
            adapter.InsertCommand = command;
            // The command timeout comes from maxLength, not from timeout.
            session.SetCommandTimeout(adapter.InsertCommand, parseOptions.maxLength);

            if (batchEnabled)
                adapter.UpdateBatchSize = batchSize;
            // values holds only mapped columns, so mapping [2, -1, 0] gives two slots filled in
            // that order.
            int mappedCount = 0;
            for (int i = 0; i < mapping.Length; i++)
                if (mapping[i] != -1)
                    mappedCount++;
            object[] values = new object[mappedCount];
            bool[] warned = null;
            pendingKeys = new TypedHashtable<string, object>();
            int rowCount = 0;
            TextBuilder keyBuilder = null;
            bool hasKeys = HasKeyColumn(columns);
            // Duplicate-key detection needs strict mode, at least one key column, and the RealDB
            // connection default not passing StringUtil2.ch against TRUE. Otherwise keyBuilder
            // stays null and every row is written.
            if (parseOptions.strict && !StringUtil2.ch(ConnectionDefaults.Q("RealDB"), "TRUE") && hasKeys)
                keyBuilder = new TextBuilder();

            // Holds, for each destination column, the position of the same-named column in the
            // result metadata; values are later read from
            // sourceColumns[sourceIndexes[mapping[i]]].
            int[] sourceIndexes = new int[columns.Length];
            for (int i = 0; i < mapping.Length; i++)
                sourceIndexes[i] = TableOperations.FindColumnIndex(results.GetMetadata(), columns[i].GetColumnName(), parseOptions.isStrict);

            // A cast is chosen per mapped column from its source and destination types; where none
            // is chosen, the value goes through ConvertValue instead.
            ValueConverter2[] casts = new ValueConverter2[mapping.Length];
            for (int i = 0; i < mapping.Length; i++)
            {
                if (mapping[i] != -1)
                    casts[i] = ValueCastFactory.SelectValueCast(sourceColumns[sourceIndexes[mapping[i]]], columns[mapping[i]]);
            }
            // Marks source columns whose isUnsigned extra info StringUtil2.cS reads as true,
            // defaulting to false; those columns are read with the type returned by
            // PromoteUnsignedType.
            bool[] unsigned = new bool[sourceColumns.Length];
            for (int i = 0; i < sourceColumns.Length; i++)
            {
                unsigned[i] = StringUtil2.cS(sourceColumns[i].GetExtraInfo("isUnsigned"), false);
            }
            int activeIndex = 0;
            int startIndex = 0;
            int endIndex = 0;
            int timestampIndex = 0;
            // Taken once, so every row whose start column is filled from now shares the same
            // timestamp.
            DateValue now = DateValue.Now();

            // These indexes default to 0 and are compared against the source index of each mapped
            // column, so outside debug mode they are never consulted.
            if (parseOptions.debug)
            {
                // The three bookkeeping columns are found by fixed names; the timestamp column is
                // found by parseOptions.suffix.
                activeIndex = TableOperations.FindColumnIndex(sourceColumns, "_cdatasync_active", parseOptions.isStrict);
                startIndex = TableOperations.FindColumnIndex(sourceColumns, "_cdatasync_start", parseOptions.isStrict);
                endIndex = TableOperations.FindColumnIndex(sourceColumns, "_cdatasync_end", parseOptions.isStrict);
                timestampIndex = TableOperations.FindColumnIndex(sourceColumns, parseOptions.suffix, parseOptions.isStrict);
            }

            try
            {
                // nextTime covers waits in results.Next(), processTime covers per-row work and
                // commitTime covers the latest flush. The first two reset after each batch log
                // line, while the totals feed the final log line.
                long nextTime = 0;
                long processTime = 0;
                long commitTime = 0;
                long totalNext = 0, totalProcess = 0, totalCommit = 0;
                long current = 0, last = SystemHelpers.NowUnixMillis();
                while (results.Next())
                {
                    current = SystemHelpers.NowUnixMillis();
                    nextTime += (current - last);
                    last = current;

                    rowCount++;

                    // Checked on rows 1, 101, 201 and so on. If the registry no longer reports the
                    // prefix as enabled, the exception goes to the catch below, which rolls back
                    // and rethrows.
                    if (parseOptions.prefix != null && (rowCount - 1) % 100 == 0 && !ConnectionRegistry.IsEnabled(parseOptions.prefix))
                        throw new Exception("Operation interrupted.");

                    // With enabled set, a transaction is opened lazily on the first row, and again
                    // on the first row after each interval commit because CommitTransaction nulls
                    // it. Otherwise the command joins the session's current transaction once.
                    if (parseOptions.enabled)
                    {
                        if (transaction == null)
                        {
                            transaction = StartTransaction();
                            if (adapter.InsertCommand != null)
                                adapter.InsertCommand.Transaction = transaction;
                            if (logger != null && logLevel >= RealDbDataAccessBase.DebugLogLevel)
                                logger.Log(RealDbDataAccessBase.DebugLogLevel, "", ProviderMessages.GetMessage("Started transaction", new object[0]));
                        }
                    }
                    else if (adapter.InsertCommand.Transaction == null)
                        adapter.InsertCommand.Transaction = session.GetTransaction();

                    TextBuilder parameterLog = null;
                    int valueIndex = 0;
                    int keyCount = 0;
                    // i walks all of mapping while valueIndex advances only for mapped entries,
                    // which keeps values dense.
                    for (int i = 0; i < mapping.Length; i++)
                        if (mapping[i] != -1)
                        {
                            ColumnInfo column = sourceColumns[sourceIndexes[mapping[i]]];

                            object value = null;
                            // Unsigned source columns skip the debug-mode handling below.
                            if (unsigned[sourceIndexes[mapping[i]]])
                            {
                                value = results.GetValue(sourceIndexes[mapping[i]], TableOperations.PromoteUnsignedType(column.GetDataType()));
                            }
                            else
                            {
                                // In debug mode the active column becomes true and the end column
                                // becomes null. The start column comes from the source when
                                // compact and quoted are both set, becomes now when only compact
                                // is set, and otherwise copies the timestamp column's value.
                                if (parseOptions.debug == true)
                                {
                                    if (sourceIndexes[mapping[i]] == activeIndex)
                                    {
                                        if (parseOptions.compact && parseOptions.quoted)
                                        {
                                            value = results.GetValue(sourceIndexes[mapping[i]], column.GetDataType());
                                        }
                                        else
                                        {
                                            value = true;
                                        }
                                    }
                                    else if (sourceIndexes[mapping[i]] == startIndex)
                                    {
                                        if (parseOptions.compact)
                                        {
                                            if (parseOptions.quoted)
                                            {
                                                value = results.GetValue(sourceIndexes[mapping[i]], column.GetDataType());
                                            }
                                            else
                                            {
                                                value = now;
                                            }
                                        }
                                        else
                                        {
                                            value = results.GetValue(timestampIndex, column.GetDataType());
                                        }
                                    }
                                    else if (sourceIndexes[mapping[i]] == endIndex)
                                    {
                                        value = null;
                                    }
                                    else
                                    {
                                        value = results.GetValue(sourceIndexes[mapping[i]], column.GetDataType());
                                    }
                                }
                                else
                                    value = results.GetValue(sourceIndexes[mapping[i]], column.GetDataType());
                            }
                            // A conversion failure in ConvertValue is logged and replaced by
                            // DBNull, so the row still goes in. An exception from a selected cast
                            // is not caught here and aborts the transfer.
                            if (casts[i] != null)
                                value = casts[i].yC(value, parseOptions);
                            else
                            {
                                try
                                {
                                    value = ConvertValue(value, column, parseOptions);
                                }
                                catch (Exception)
                                {
                                    if (logger != null && logLevel >= RealDbDataAccessBase.ErrorLogLevel)
                                        logger.Log(RealDbDataAccessBase.ErrorLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", ProviderMessages.GetMessage("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new object[] { value == null ? "<NULL>" : value.ToString(), column.GetColumnName(), column.GetDataTypeName() }), "SQL ", "Bulk  ");
                                    value = DBNull.Value;
                                }
                            }

                            // Key columns are never checked, and a column size of -1 disables the
                            // check. The limit is the column size divided by parseOptions.mode, so
                            // size 4000 with mode 2 allows 2000 characters.
                            if (truncateJson && value != null && value != DBNull.Value && column.GetDataType() == 16 && !column.GetIsKey())
                            {
                                ColumnInfo target = columns[mapping[i]];
                                string text = value.ToString();
                                if (target.GetColumnSize() != -1 && text.Length > target.GetColumnSize() / parseOptions.mode)
                                {
                                    bool truncated;
                                    // Only resolve flag 2 replaces the value, with StringHelper.e
                                    // applied over the range 0 to the limit; otherwise the text is
                                    // kept as it is.
                                    if (parseOptions.HasResolveFlag(2))
                                    {
                                        value = StringHelper.e(text, 0, target.GetColumnSize() / parseOptions.mode);
                                        truncated = true;
                                    }
                                    else
                                        truncated = false;
                                    
                                    // The warning is logged at most once per column index per
                                    // call, and warned is created only when a logger exists.
                                    if (logger != null)
                                    {
                                        if (warned == null)
                                            warned = new bool[columns.Length];
                                        
                                        if (!warned[i])
                                        {
                                            warned[i] = true;
                                            if (logLevel >= RealDbDataAccessBase.InfoLogLevel)
                                                logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", "Warning: The size of data for the column '" + target.GetColumnName() + "' with size '" + text.Length
                                                    + "' is too large and " + (truncated ? "is" : "may be") + " truncated to '" + target.GetColumnSize() + "'.", "SQL ", "Bulk  ");
                                        }
                                    }

                                    // Extra flag 1 turns an oversize value that was not truncated
                                    // into a failure of the whole transfer.
                                    if (!truncated && parseOptions.HasExtraFlag(1))
                                        throw new System.Exception("Warning: The size of string data for the column '" + target.GetColumnName() + "' with size '" + text.Length + "' is too large.");
                                }
                            }
                            else if (value != null && value != DBNull.Value && column.GetDataType() == 1 && !column.GetIsKey() && value is byte[])
                            {
                                ColumnInfo target = columns[mapping[i]];
                                byte[] bytes = (byte[])value;
                                if (bytes.Length > target.GetColumnSize())
                                {
                                    if (logger != null)
                                    {
                                        if (warned == null)
                                            warned = new bool[columns.Length];
                                        
                                        if (!warned[i])
                                        {
                                            warned[i] = true;
                                            if (logLevel >= RealDbDataAccessBase.InfoLogLevel)
                                                logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", "Warning: The size of data for the column '" + target.GetColumnName() + "' with size '" + bytes.Length + "' is too large and may be truncated to '" + target.GetColumnSize() + "'.", "SQL ", "Bulk  ");
                                        }
                                    }

                                    if (parseOptions.HasExtraFlag(1))
                                        throw new Exception("Warning: The size of binary data for the column '" + target.GetColumnName() + "' with size '" + bytes.Length + "' is too large.");
                                }
                            }

                            // Null key values add nothing to the key text but still count in
                            // keyCount, so values.Length > keyCount below tests whether the row
                            // carries non-key values.
                            if (column.GetIsKey() && keyBuilder != null)
                            {
                                if (value != null && value != DBNull.Value)
                                    keyBuilder.oS(value.ToString()).oS('\0');
                                keyCount++;
                            }

                            // Parameter text is built only when debug logging is on, and the later
                            // Prepared Parameters log line reads it under the same condition.
                            if (logger != null && logLevel >= RealDbDataAccessBase.DebugLogLevel)
                            {
                                if (parameterLog == null)
                                    parameterLog = new TextBuilder();
                                else
                                    parameterLog.oS(", ");
                                parameterLog.oS(ProviderMessages.GetMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { column.GetColumnAlias(), column.GetDataType(), value == null ? "<NULL>" : value.ToString() }));
                            }

                            values[valueIndex] = value;
                            valueIndex++;
                        }

                    // Rows with empty key text, such as rows whose key values are all null, are
                    // never checked for duplicates.
                    if (keyBuilder != null && keyBuilder.P() > 0)
                    {
                        string key = keyBuilder.ToString();
                        keyBuilder.n(0);

                        // A repeated key skips the row. rowCount is decremented so batch and
                        // commit counts cover only written rows. pendingKeys keeps a copy of the
                        // values because the same array is overwritten on the next row.
                        if (pendingKeys.ContainsKey(key))
                        {
                            rowCount--;
                            if (values.Length > keyCount)
                                pendingKeys.Put(key, ((object[])values.Clone()));
                            if (logger != null && logLevel >= RealDbDataAccessBase.InfoLogLevel)
                                logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", "The current row with key = '" + key + "' is a duplicate.", "SQL ", "Bulk  ");
                            continue;
                        }
                        else
                            pendingKeys.Put(key, null);
                    }

                    // useCache chooses between deferred adapter batching and an immediate
                    // ExecuteNonQuery per row.
                    if (parseOptions.useCache)
                        AddRow(table, values);
                    else
                        result.MergeFrom(ExecuteRow(command, values));
                    // Usage is counted per written row, after duplicates are dropped.
                    if (parseOptions.prefix != null)
                        ConnectionRegistry.AddUsage(parseOptions.prefix, 1L);

                    if (logger != null && logLevel >= RealDbDataAccessBase.DebugLogLevel)
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", ProviderMessages.GetMessage("Prepared Parameters: {0}.", new object[] { parameterLog.ToString() }), "SQL ", "Bulk  ");

                    // Each full batch of batchSize rows is flushed; with a batchSize of 0 or less,
                    // rows are flushed only once, after the loop.
                    if (parseOptions.useCache && batchSize > 0 && rowCount % batchSize == 0)
                    {
                        long flushStart = SystemHelpers.NowUnixMillis();
                        result.MergeFrom(FlushBatch(adapter, transaction, table));
                        current = SystemHelpers.NowUnixMillis();
                        commitTime = (current - flushStart);
                        last = current;
                        if (logger != null)
                            logger.Log(2, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ",
                                    rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms", "SQL ", "Bulk  ");
                        totalNext += nextTime;
                        totalProcess += processTime;
                        totalCommit += commitTime;
                        nextTime = 0;
                        processTime = 0;
                    }

                    // An interval commit first flushes any still-cached rows so they land in the
                    // transaction being committed. When batchSize divides the interval, the table
                    // is already empty here.
                    if (parseOptions.enabled && commitInterval > 0 && rowCount % commitInterval == 0)
                    {
                        if (parseOptions.useCache && table.Rows.Count > 0)
                            result.MergeFrom(FlushBatch(adapter, transaction, table));
                        CommitTransaction(ref transaction);
                        if (logger != null && logLevel >= RealDbDataAccessBase.DebugLogLevel)
                            logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", ProviderMessages.GetMessage("Ended transaction", new object[0]), "SQL ", "Bulk  ");
                    }

                    // last was moved past any flush above, so flush time is not counted as process
                    // time.
                    current = SystemHelpers.NowUnixMillis();
                    processTime += (current - last);
                    last = current;
                }

                // Flushes the partial last batch; FlushBatch is called even when the table is
                // empty.
                if (parseOptions.useCache)
                {
                    long flushStart = SystemHelpers.NowUnixMillis();
                    result.MergeFrom(FlushBatch(adapter, transaction, table));
                    current = SystemHelpers.NowUnixMillis();
                    commitTime = (current - flushStart);
                    if (logger != null)
                        logger.Log(2, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ",
                            rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms", "SQL ", "Bulk  ");
                    totalNext += nextTime;
                    totalProcess += processTime;
                    totalCommit += commitTime;
                }

                // Commits the last open transaction; if no row was read, none was opened and
                // CommitTransaction does nothing.
                if (parseOptions.enabled)
                    CommitTransaction(ref transaction);

                if (logger != null)
                    logger.Log(2, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ",
                        "The transfer is finished. Elapsed time: " + (totalNext + totalProcess + totalCommit) + "ms, Next time: " + totalNext + "ms, Process time: " + totalProcess + "ms, Commit time: " + totalCommit + "ms", "SQL ", "Bulk  ");
            }
            catch (Exception ex)
            {
                TextBuilder message = new TextBuilder();
                // Uses session.L() as the message when StringUtil2.ge rejects it; otherwise
                // reports the failing row number with the exception text.
                if (!StringUtil2.ge(session.L()))
                    message.oS(session.L()).oS(Environment.NewLine);
                else
                    message.oS("Failed to cache row [").oS(rowCount).oS("] ").oS(StringUtil2.QA(ex)).oS(Environment.NewLine);
                message.oS("StackTrace:\r\n").oS(StringUtil2.Qw(ex));
                result.Error = new Exception(message.ToString(), ex);

                // Rollback failure text is appended to message after result.Error was created, so
                // it reaches only the log line.
                if (parseOptions.enabled)
                {
                    try
                    {
                        RollbackTransaction(ref transaction);
                    }
                    catch (Exception rollbackEx)
                    {
                        message.oS("Failed to rollback transaction ").oS(StringUtil2.QA(rollbackEx)).oS(Environment.NewLine);
                    }
                }

                if (logger != null)
                    logger.Log(0, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", message.ToString(), "SQL ", "Bulk  ");
                // Rethrows the wrapped error, so callers get no result on failure.
                throw result.Error;
            }
            finally
            {
                // Runs on both paths, so table and adapter are gone after this call.
                table.Dispose();
                session.DisposeDataAdapter(adapter);
            }

            return result;
        }


        /// <summary>
        /// Builds the SQL with BuildInsertSql and creates a command with one parameter per mapped
        /// column. It also adds one object-typed DataTable column per mapped column, both in column
        /// order, so the positional values from TransferRows line up with them.
        /// </summary>
        protected internal virtual DbCommand CreateInsertCommand(SqlTable table, ColumnInfo[] columns, int[] mapping, out System.Data.DataTable dataTable, ParseOptions parseOptions)
        {
            string sql = BuildInsertSql(table, columns, mapping, parseOptions);

            if (logger != null)
                logger.Log(4, "[" + session.Mt() + "|Q-Id]\t[EXEC|Orignl] ", "Preparing statement: [" + sql + "].", "EXEC", "Orignl");

            RebuildOptions rebuildOptions = session.CreateRebuildOptions();
            DbCommand command = session.GetDbConnection().CreateCommand();
            command.CommandText = sql;
            // UpdateRowSource.None stops the adapter from reading results back into the DataTable
            // rows after each insert.
            command.UpdatedRowSource = System.Data.UpdateRowSource.None;
            dataTable = new System.Data.DataTable();
            bool plainNames = session.ConfigureSettings().P;

            for (int i = 0; i < columns.Length; i++)
            {
                if (mapping[i] != -1)
                {
                    ColumnInfo column = columns[mapping[i]];
                    DbParameter parameter = command.CreateParameter();
                    parameter.SourceColumn = column.GetColumnName();
                    // Numbers use i + 1 over all columns, skipping the numbers of unmapped ones.
                    // Mapping [0, -1, 1] yields p1 and p3, matching the @p placeholders
                    // BuildInsertSql writes.
                    parameter.ParameterName = plainNames ? "p" + (i + 1) : new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(rebuildOptions);
                    command.Parameters.Add(parameter);
                    dataTable.Columns.Add(new System.Data.DataColumn(column.GetColumnName(), typeof(object)));
                }
            }

            return command;
        }

        protected internal virtual void AddRow(System.Data.DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }

        /// <summary>
        /// Sends all cached rows through the adapter's InsertCommand and returns the adapter's
        /// affected count. Rows are cleared even on failure, so a failed batch is not retried.
        /// </summary>
        protected internal virtual ValidationResult FlushBatch(DbDataAdapter adapter, DbTransaction transaction, System.Data.DataTable table)
        {
            ValidationResult result = new ValidationResult();

            try
            {
                result.Count = adapter.Update(table);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                table.Rows.Clear();
            }
            return result;
        }

        protected internal DbTransaction StartTransaction()
        {
            return session.GetDbConnection().BeginTransaction();
        }

        /// <summary>
        /// Commits and disposes, then nulls the caller's variable so TransferRows opens a fresh
        /// transaction on the next row; a null transaction is a no-op.
        /// </summary>
        protected internal void CommitTransaction(ref DbTransaction transaction)
        {
            if (transaction != null)
            {
                transaction.Commit();
                transaction.Dispose();
            }
            transaction = null;
        }

        /// <summary>
        /// Rolls back, disposes and nulls the caller's variable; if Rollback throws, the variable
        /// is left set.
        /// </summary>
        protected internal void RollbackTransaction(ref DbTransaction transaction)
        {
            if (transaction != null)
            {
                transaction.Rollback();
                transaction.Dispose();
            }
            transaction = null;
        }

        /// <summary>
        /// Bulk-copy mode adds the akb flag on top of the invalid-date flag taken from resolve flag
        /// 4.
        /// </summary>
        protected internal object ConvertValue(object value, ColumnInfo column, ParseOptions parseOptions)
        {
            int flags = 0;
            if (parseOptions.HasResolveFlag(4))
                flags = RealDbDataAccessBase.ReplaceInvalidDatesFlag;
            if (bulkCopier != null)
                flags |= RealDbDataAccessBase.akb;
            return session.ConvertValue(value, column.GetDataType(), flags);
        }

        /// <summary>
        /// Assigns values to parameters by position, so values must follow the parameter order
        /// CreateInsertCommand built; returns the ExecuteNonQuery count.
        /// </summary>
        protected internal ValidationResult ExecuteRow(DbCommand command, object[] values)
        {
            for (int i = 0; i < values.Length; i++)
                command.Parameters[i].Value = values[i];
            return new ValidationResult() { Count = command.ExecuteNonQuery()};
        }

        /// <summary>
        /// Returns the key table from the last TransferRows call, or null if none has run.
        /// </summary>
        protected internal TypedHashtable<string, object> GetPendingKeys()
        {
            return pendingKeys;
        }

        /// <summary>
        /// True if any column is a key; a null array counts as having none.
        /// </summary>
        private bool HasKeyColumn(ColumnInfo[] columns)
        {
            if (columns != null)
            {
                for (int i = 0; i < columns.Length; i++)
                {
                    if (columns[i].GetIsKey())
                        return true;
                }
            }
            return false;
        }
    }
}
