/*
 * Holds the row-copy loop shared by the table writers. A subclass prepares a command and a batch
 * DataTable, then TransferRows reads each source row, converts and size-checks every mapped value,
 * and can drop rows whose key repeats. Each row is then either executed at once or buffered and
 * flushed in batches through a DbDataAdapter. Subclasses override BuildInsertSql, PrepareCommand,
 * AddRow and FlushBatch to change how rows are shaped and written. Transactions are begun,
 * committed and rolled back through Database, and the local handle is re-read from it after each
 * step.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace DataAccess
{
    internal abstract class RowWriterBase
    {
        protected internal RealDbDataAccess Database;
        /// <summary>
        /// Set to true in the constructor; when false, TransferRows leaves the adapter's
        /// UpdateBatchSize unchanged.
        /// </summary>
        protected bool BatchEnabled;
        protected internal ILogger Logger;
        protected internal int LogLevel;
        protected internal CacheTableSynchronizer Interceptor;
        /// <summary>
        /// Replaced by a new map at the start of each TransferRows call, so keys are compared only
        /// within one transfer. Each key maps to null, or to a clone of the latest duplicate row's
        /// values.
        /// </summary>
        protected internal KeyValueMap<string, object> SeenKeys;
        /// <summary>
        /// Assigned by TempTableWriter.Transfer. When non-null, ConvertValue adds
        /// RealDbDataAccess.flagFour and TempTableWriter.FlushBatch loads batches through it
        /// instead of the adapter.
        /// </summary>
        protected internal ITableBuilder BulkCopier;

        protected internal RowWriterBase(RealDbDataAccess database, ILogger logger, int logLevel) {
            this.Database = database;
            this.Logger = logger;
            this.LogLevel = logLevel;
            BatchEnabled = true;
        }

        public void SetInterceptor(CacheTableSynchronizer interceptor) {
            this.Interceptor = interceptor;
        }

        public void SetBatchEnabled(bool enabled) {
            this.BatchEnabled = enabled;
        }

        /// <summary>
        /// Implementations prepare a command, call TransferRows and dispose the command. A
        /// columnMap entry of -1 marks a column that is not written.
        /// </summary>
        public abstract ColumnDataResult Transfer(IResultSet results, SqlTable table, ColumnInfo[] columns, int[] columnMap, ConnectionSettings settings);

        /// <summary>
        /// Returns the summed write counts. On any failure it rolls back (when settings.q is set),
        /// logs, and throws a new Exception wrapping the original. It always disposes batchTable
        /// and the adapter, so callers must not reuse batchTable; the command stays theirs to
        /// dispose.
        /// </summary>
        protected internal ColumnDataResult TransferRows(DbCommand command, DataTable batchTable, IResultSet results, ColumnInfo[] columns, int[] columnMap, ConnectionSettings settings) {
            ColumnDataResult result = new ColumnDataResult();
            // batchSize sets both the adapter's UpdateBatchSize and the interval between flushes
            // below.
            int batchSize = settings.t;
            int transactionSize = settings.B;
            // A positive transaction size below the batch size is raised to it, e.g. batch 100
            // with transaction 50 becomes 100. Zero or negative sizes stay as they are, which
            // disables periodic commits.
            if (transactionSize > 0 && transactionSize < batchSize)
            {
                transactionSize = batchSize;
            }

            ColumnInfo[] sourceMetadata = results.GetMetadata();
            // String-size checks run only when settings.b(2) is set, target columns exist and the
            // dialect's XyQ() is true. The flag is computed once for the whole transfer.
            bool checkStringSize = settings.b(2) && columns != null && columns.Length != 0 && Database.GetDialect().XyQ();
            // Starts from whatever transaction Database already holds; the null check in the loop
            // begins one only when none is held.
            DbTransaction transaction = Database.GetTransaction();
            DbDataAdapter adapter = Database.CreateDataAdapter();
            // Rows buffered in batchTable are written by the adapter's Update through this
            // command, with the timeout taken from settings.K.
            adapter.InsertCommand = command;
            Database.SetCommandTimeout(adapter.InsertCommand, settings.K);

            if (this.BatchEnabled)
            {
                adapter.UpdateBatchSize = batchSize;
            }

            // Counts mapped columns so that values holds one slot per written parameter, e.g. map
            // [0, -1, 1] gives 2 slots.
            int valueCount = 0;
            for (int index = 0; index < columnMap.Length; index++)
            {
                if (columnMap[index] != -1)
                {
                    valueCount++;
                }
            }

            object[] values = new object[valueCount];
            int[] dataTypes = new int[valueCount];
            bool[] warned = null;
            SeenKeys = new KeyValueMap<string, object>();
            int rowCount = 0;
            TextBuffer keyBuffer = null;
            // Duplicate detection is on only with settings.M and at least one key column.
            // Otherwise keyBuffer stays null and every row is written.
            bool hasKey = HasKeyColumn(columns);
            if (settings.M && hasKey)
            {
                keyBuffer = new TextBuffer();
            }

            int[] sourceIndexes = new int[columns.Length];
            for (int index = 0; index < columnMap.Length; index++)
            {
                // Finds each target column's name in the source metadata, with settings.x passed
                // to the match. sourceIndexes is indexed by target column position.
                sourceIndexes[index] = TableHelper.FindColumnIndex(results.GetMetadata(), columns[index].GetColumnName(), settings.x);
            }

            // One mapper per mapped column, built from its source and target column pair. A null
            // entry makes the row loop fall back to ConvertValue.
            IValueMapper[] casters = new IValueMapper[columnMap.Length];
            for (int index = 0; index < columnMap.Length; index++)
            {
                if (columnMap[index] != -1)
                {
                    casters[index] = ValueCasterFactory.GetCaster(sourceMetadata[sourceIndexes[columnMap[index]]], columns[columnMap[index]]);
                }
            }

            // Unsigned flags come from each source column's extra info "isUnsigned", read through
            // StringUtil.Id.
            bool[] isUnsigned = new bool[sourceMetadata.Length];
            for (int index = 0; index < sourceMetadata.Length; index++)
            {
                isUnsigned[index] = StringUtil.Id(sourceMetadata[index].GetExtraInfo("isUnsigned"), false);
            }

            try
            {
                // nextTime measures time spent in results.Next(), processTime the rest of each
                // row's handling, and commitTime one flush. The per-batch figures are logged, then
                // added to the totals.
                long nextTime = 0;
                long processTime = 0;
                long commitTime = 0;
                long totalNextTime = 0;
                long totalProcessTime = 0;
                long totalCommitTime = 0;
                long now = 0;
                long last = Clock.Y();
                while (results.Next())
                {
                    now = Clock.Y();
                    nextTime += now - last;
                    last = now;
                    rowCount++;
                    // Checked on rows 1, 101, 201 and so on. When TempTableManager.f returns false
                    // for settings.arv, the throw takes the rollback path in the catch below.
                    if (settings.arv != null && (rowCount - 1) % 100 == 0 && !TempTableManager.f(settings.arv)) {
                        throw new Exception("Operation interrupted.");
                    }
                    // With settings.q, a transaction is begun whenever the handle is null. It is
                    // then attached to the command, which serves both the adapter and ExecuteRow.
                    if (settings.q) {
                        if (transaction == null) {
                            transaction = StartTransaction();
                            if (this.Logger != null && this.LogLevel >= RealDbDataAccess.api) {
                                this.Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), LocalizedMessages.Format("Started transaction"));
                            }
                        }

                        if (adapter.InsertCommand != null)
                        {
                            adapter.InsertCommand.Transaction = transaction;
                        }
                    }

                    // index walks columnMap while valueIndex walks the compact values array;
                    // keyCount counts key columns seen in this row.
                    TextBuffer parameterLog = null;
                    int valueIndex = 0;
                    int keyCount = 0;
                    for (int index = 0; index < columnMap.Length; index++)
                    {
                        if (columnMap[index] != -1)
                        {
                            ColumnInfo sourceColumn = sourceMetadata[sourceIndexes[columnMap[index]]];
                            object value = null;
                            // Type codes are captured from the first row and reused for every
                            // later row.
                            if (rowCount == 1)
                            {
                                dataTypes[valueIndex] = sourceColumn.GetDataType();
                            }

                            // Unsigned source columns are read with the type code passed through
                            // TableHelper.MapDataTypeCode; the stored code is left unchanged.
                            if (isUnsigned[sourceIndexes[columnMap[index]]])
                            {
                                value = results.GetValue(sourceIndexes[columnMap[index]], TableHelper.MapDataTypeCode(dataTypes[valueIndex]));
                            }
                            else
                            {
                                value = results.GetValue(sourceIndexes[columnMap[index]], dataTypes[valueIndex]);
                            }

                            if (casters[index] != null)
                            {
                                value = casters[index].MapValue(value, settings);
                            }
                            else
                            {
                                // A conversion failure does not stop the transfer: it is logged at
                                // error level and the value becomes DBNull.
                                try
                                {
                                    value = this.ConvertValue(value, sourceColumn, settings);
                                }
                                catch (Exception)
                                {
                                    if (this.Logger != null && this.LogLevel >= RealDbDataAccess.errorLogLevel)
                                    {
                                        this.Logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), LocalizedMessages.Format("The value [{0}] for column [{1}] is not suitable for type: [{2}].", value == null ? "<NULL>" : "" + value, sourceColumn.GetColumnName(), sourceColumn.GetDataTypeName()));
                                    }

                                    value = System.DBNull.Value;
                                }
                            }

                            // Only non-null, non-key values with type code 16 or 23 are
                            // length-checked against the target column. A column size of -1 skips
                            // the limit.
                            if (checkStringSize && value != null && value != System.DBNull.Value && (dataTypes[valueIndex] == 16 || dataTypes[valueIndex] == 23) && !sourceColumn.GetIsKey())
                            {
                                EvdeFen.Sql.ColumnInfo targetColumn = columns[columnMap[index]];
                                string text = value + "";
                                bool[] truncated = new bool[1];
                                truncated[0] = false;
                                // The limit is the column size divided by settings.v, e.g. size
                                // 100 with settings.v 2 allows 50 characters, so 60 characters is
                                // too large.
                                bool tooLarge = targetColumn.GetColumnSize() != -1 && text.Length > targetColumn.GetColumnSize() / settings.v;
                                // Truncation happens only with settings.a(2). The truncated flag
                                // that TruncateString fills in picks the warning's wording and
                                // decides whether the error below fires.
                                if (targetColumn.GetColumnSize() != -1 && settings.a(2))
                                {
                                    value = this.Database.TruncateString(text, targetColumn.GetColumnSize() / settings.v, truncated);
                                }

                                if (this.Logger != null && tooLarge)
                                {
                                    // warned is allocated on first need, so each column warns at
                                    // most once per transfer.
                                    if (warned == null)
                                    {
                                        warned = new bool[columns.Length];
                                    }

                                    if (!warned[index])
                                    {
                                        warned[index] = true;
                                        if (this.LogLevel >= RealDbDataAccess.columnLogLevel)
                                        {
                                            this.Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), "Warning: The size of data for the column '" + targetColumn.GetColumnName() + "' with size '" + text.Length + "' is too large and " + (!truncated[0] ? "may be" : "is") + " truncated to '" + targetColumn.GetColumnSize() + "'.");
                                        }
                                    }
                                }

                                // An oversized string that was not truncated throws when
                                // settings.D(1) is set, ending the transfer through the catch
                                // below.
                                if (!truncated[0] && settings.D(1) && tooLarge)
                                {
                                    throw new Exception("Warning: The size of string data for the column '" + targetColumn.GetColumnName() + "' with size '" + text.Length + "' is too large.");
                                }
                            }

                            if (value != null && value != System.DBNull.Value && (dataTypes[valueIndex] == 1 || dataTypes[valueIndex] == 1 || dataTypes[valueIndex] == 1) && !sourceColumn.GetIsKey())
                            {
                                EvdeFen.Sql.ColumnInfo targetColumn = columns[columnMap[index]];
                                // Oversized byte arrays follow the same warn-once rule, but the
                                // settings.D(1) error is checked before any truncation.
                                if (targetColumn.GetColumnSize() != -1 && value is byte[])
                                {
                                    byte[] bytes = (byte[])value;
                                    if (bytes.Length > targetColumn.GetColumnSize())
                                    {
                                        if (this.Logger != null)
                                        {
                                            if (warned == null)
                                            {
                                                warned = new bool[columns.Length];
                                            }

                                            if (!warned[index])
                                            {
                                                warned[index] = true;
                                                if (this.LogLevel >= RealDbDataAccess.columnLogLevel)
                                                {
                                                    this.Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), "Warning: The size of data for the column '" + targetColumn.GetColumnName() + "' with size '" + bytes.Length + "' is too large and may be truncated to '" + targetColumn.GetColumnSize() + "'.");
                                                }
                                            }
                                        }

                                        if (settings.D(1))
                                        {
                                            throw new Exception("Warning: The size of binary data for the column '" + targetColumn.GetColumnName() + "' with size '" + bytes.Length + "' is too large.");
                                        }

                                        // With settings.a(8), the array is cut to the column size,
                                        // e.g. 14 bytes into a size-10 column keeps the first 10.
                                        if (settings.a(8))
                                        {
                                            byte[] truncatedBytes = new byte[Math.Min(bytes.Length, targetColumn.GetColumnSize())];
                                            Array.Copy(bytes, truncatedBytes, truncatedBytes.Length);
                                            value = truncatedBytes;
                                        }
                                    }
                                }
                            }

                            // Each non-null key value is appended with a char 0 separator, a
                            // DateTime as its Ticks, so key (5, "A") becomes "5\0A\0". Null key
                            // values add nothing but are still counted.
                            if (sourceColumn.GetIsKey() && keyBuffer != null)
                            {
                                if (value != null && value != System.DBNull.Value)
                                {
                                    if (value is DateTime)
                                    {
                                        keyBuffer.Append(((DateTime)value).Ticks).Append((char)0);
                                    }
                                    else
                                    {
                                        keyBuffer.Append(value + "").Append((char)0);
                                    }
                                }

                                keyCount++;
                            }

                            // The parameter text is built only at the api log level and is logged
                            // after the row is stored.
                            if (this.Logger != null && this.LogLevel >= RealDbDataAccess.api)
                            {
                                if (parameterLog == null)
                                {
                                    parameterLog = new TextBuffer();
                                }
                                else
                                {
                                    parameterLog.Append(", ");
                                }

                                parameterLog.Append(LocalizedMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", sourceColumn.GetColumnAlias(), dataTypes[valueIndex], value == null ? "<NULL>" : TableHelper.FormatValue(value, System.Globalization.CultureInfo.InvariantCulture, StringUtil.iof)));
                            }

                            values[valueIndex] = value;
                            valueIndex++;
                        }
                    }

                    // An empty key string, as when every key value in the row is null, skips the
                    // duplicate check.
                    if (keyBuffer != null && keyBuffer.GetLength() > 0)
                    {
                        string key = keyBuffer.ToString();
                        keyBuffer.Truncate(0);
                        if (SeenKeys.ContainsKey(key))
                        {
                            // A duplicate is neither written nor counted, so batch and transaction
                            // boundaries count only written rows.
                            rowCount--;
                            // When the row has non-key values, a clone replaces the stored entry.
                            // The clone is needed because values is reused for the next row, and
                            // GetSeenKeys exposes the map afterwards.
                            if (values.Length > keyCount)
                            {
                                SeenKeys.x(key, values.Clone());
                            }

                            if (this.Logger != null && this.LogLevel >= RealDbDataAccess.columnLogLevel)
                            {
                                this.Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), "The current row with key = '" + key + "' is a duplicate.");
                            }

                            continue;
                        }

                        // The first time a key is seen, it is stored with a null value.
                        SeenKeys.x(key, null);
                    }

                    // settings.arw selects buffering through AddRow with batched flushes;
                    // otherwise ExecuteRow writes each row at once and its count is added to the
                    // result.
                    if (settings.arw) {
                        AddRow(batchTable, values);
                    } else {
                        result.Y(ExecuteRow(command, values));
                    }

                    // Each written row calls TempTableManager.g with settings.arv and 1.
                    if (settings.arv != null) {
                        TempTableManager.g(settings.arv, 1L);
                    }

                    if (this.Logger != null && this.LogLevel >= RealDbDataAccess.api) {
                        this.Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), LocalizedMessages.Format("Prepared Parameters: {0}.", parameterLog.ToString()));
                    }

                    // Flushes after every batchSize written rows, e.g. batch 100 flushes after
                    // rows 100 and 200. Leftover rows are flushed after the loop.
                    if (settings.arw && batchSize > 0 && rowCount % batchSize == 0) {
                        long commitStart = Clock.Y();
                        if (Logger != null) {
                            Logger.Log(2, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithChannel(Database.GetUserName()), rowCount + " rows are being committed.");
                        }

                        result.Y(FlushBatch(adapter, transaction, batchTable));
                        now = Clock.Y();
                        commitTime = now - commitStart;
                        // Resetting last keeps the commit time out of the next processTime.
                        last = now;
                        if (Logger != null) {
                            Logger.Log(2, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms");
                        }

                        totalNextTime += nextTime;
                        totalProcessTime += processTime;
                        totalCommitTime += commitTime;
                        nextTime = 0;
                        processTime = 0;
                    }

                    // Commits after every transactionSize written rows. The handle is re-read from
                    // Database, and the next row begins a new transaction if it is null.
                    if (settings.q && transactionSize > 0 && rowCount % transactionSize == 0) {
                        CommitTransaction(ref transaction);
                        if (this.Logger != null && this.LogLevel >= RealDbDataAccess.api) {
                            this.Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), LocalizedMessages.Format("Ended transaction"));
                        }
                    }

                    now = Clock.Y();
                    processTime += now - last;
                    last = now;
                }

                // The final flush writes the partial batch; it runs even when the batch is empty.
                if (settings.arw) {
                    long commitStart = Clock.Y();
                    if (Logger != null) {
                        Logger.Log(2, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), rowCount + " rows are being committed.");
                    }

                    result.Y(FlushBatch(adapter, transaction, batchTable));
                    now = Clock.Y();
                    commitTime = now - commitStart;
                    if (Logger != null) {
                        Logger.Log(2, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms");
                    }

                    totalNextTime += nextTime;
                    totalProcessTime += processTime;
                    totalCommitTime += commitTime;
                }

                // Commits whatever transaction the last periodic commit left open.
                if (settings.q) {
                    CommitTransaction(ref transaction);
                }

                if (Logger != null) {
                    Logger.Log(2, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), "The transfer is finished. Elapsed time: " + (totalNextTime + totalProcessTime + totalCommitTime) + "ms, Next time: " + totalNextTime + "ms, Process time: " + totalProcessTime + "ms, Commit time: " + totalCommitTime + "ms");
                }
            } catch (Exception ex) {
                // The message uses Database.GetErrorMessages() when it is non-empty. Otherwise it
                // gives the row count reached and the exception text; in both cases the stack
                // trace follows.
                TextBuffer message = new TextBuffer();
                if (!StringUtil.IsNullOrEmpty(Database.GetErrorMessages())) {
                    message.Append(Database.GetErrorMessages()).Append(Environment.NewLine);
                } else {
                    message.Append("Failed to cache row [").Append(rowCount).Append("] ").Append(StringUtil.sw(ex)).Append(Environment.NewLine);
                }
                message.Append("StackTrace:\r\n").Append(StringUtil.sn(ex));
                // The wrapped exception is kept in result.s and thrown after the optional rollback
                // and the log entry.
                result.s = new Exception(message.ToString(), ex);
                if (settings.q) {
                    try {
                        RollbackTransaction(ref transaction);
                    } catch (Exception rollbackError) {
                        // A rollback failure is added to the logged message but does not replace
                        // the thrown exception.
                        message.Append("Failed to rollback transaction " + StringUtil.sw(rollbackError) + Environment.NewLine);
                    }
                }

                if (Logger != null) {
                    Logger.Log(0, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()), message.ToString());
                }

                throw result.s;
            } finally {
                // Runs on success and failure: the batch table and the adapter are released here,
                // not by the caller.
                batchTable.Dispose();
                Database.DisposeDataAdapter(adapter);
            }

            return result;
        }

        /// <summary>
        /// Builds the SQL with BuildInsertSql, then adds one parameter and one batch-table column
        /// per mapped column, in column order, so values line up with parameters by position.
        /// </summary>
        protected internal virtual DbCommand PrepareCommand(SqlTable table, ColumnInfo[] columns, int[] columnMap, out DataTable batchTable, ConnectionSettings settings) {
            string sql = BuildInsertSql(table, columns, columnMap, settings);
            if (Logger != null) {
                Logger.Log(4, LogEntry2.ExecOrigin.WithChannel(Database.GetUserName()), "Preparing statement: [{0}].", sql);
            }

            RebuildOptions options = Database.CreateRebuildOptions();
            DbCommand command = Database.GetDbConnection().CreateCommand();
            command.CommandText = sql;
            // No result values are written back into batchTable rows after each insert.
            command.UpdatedRowSource = UpdateRowSource.None;
            batchTable = new DataTable();
            bool positional = Database.GetCache().R;
            for (int index = 0; index < columns.Length; index++) {
                if (columnMap[index] != -1) {
                    ColumnInfo column = columns[columnMap[index]];
                    DbParameter parameter = command.CreateParameter();
                    parameter.SourceColumn = column.GetColumnName();
                    parameter.DbType = (System.Data.DbType)column.GetDataType();
                    // Parameters are numbered by column position, not by mapped count, to match
                    // BuildInsertSql, e.g. map [0, -1, 1] gives numbers 1 and 3. With the cache's
                    // R set the name is "p" + n; otherwise "@p" + n is rendered through
                    // GetValueAsNamedParameter.
                    parameter.ParameterName = positional ? "p" + (index + 1) : new EvdeFen.Sql.SqlValueExpression("@p" + (index + 1)).GetValueAsNamedParameter(options);
                    command.Parameters.Add(parameter);
                    // Batch columns are typed object and named after target columns, so AddRow can
                    // add the values array directly as a row.
                    batchTable.Columns.Add(new DataColumn(column.GetColumnName(), typeof(object)));
                }
            }

            // The command is prepared only when the same R value is set.
            if (Database.GetCache().R) {
                command.Prepare();
            }

            return command;
        }

        /// <summary>
        /// Rows.Add leaves the row in Added state, so the adapter's Update sends it through
        /// InsertCommand.
        /// </summary>
        protected internal virtual void AddRow(DataTable batchTable, object[] values) {
            batchTable.Rows.Add(values);
        }

        /// <summary>
        /// Returns the adapter's affected-row count. Rows are cleared in finally, so the next batch
        /// starts empty even after a failure, which still propagates.
        /// </summary>
        protected internal virtual ColumnDataResult FlushBatch(DbDataAdapter adapter, DbTransaction transaction, DataTable batchTable) {
            ColumnDataResult result = new ColumnDataResult();
            try {
                result.l = adapter.Update(batchTable);
            } catch (Exception) {
                throw;
            } finally {
                batchTable.Rows.Clear();
            }

            return result;
        }

        /// <summary>
        /// Returns the transaction Database holds after BeginTransaction.
        /// </summary>
        protected internal DbTransaction StartTransaction() {
            Database.BeginTransaction();
            return Database.GetTransaction();
        }

        /// <summary>
        /// Re-reads the caller's handle from Database so that TransferRows tests the current state
        /// after the commit.
        /// </summary>
        protected internal void CommitTransaction(ref DbTransaction transaction) {
            Database.CommitTransaction();
            transaction = Database.GetTransaction();
        }

        /// <summary>
        /// Re-reads the handle the same way after a rollback; TransferRows uses this on its error
        /// path.
        /// </summary>
        protected internal void RollbackTransaction(ref DbTransaction transaction) {
            Database.RollbackTransaction();
            transaction = Database.GetTransaction();
        }

        /// <summary>
        /// Adds RealDbDataAccess.replaceInvalidDates when settings.a(4) is set, and
        /// RealDbDataAccess.flagFour whenever BulkCopier exists. The column's type code goes to
        /// Database.ConvertValue.
        /// </summary>
        protected internal object ConvertValue(object value, ColumnInfo column, ConnectionSettings settings) {
            int flags = 0;
            if (settings.a(4)) {
                flags = RealDbDataAccess.replaceInvalidDates;
            }

            if (BulkCopier != null) {
                flags |= RealDbDataAccess.flagFour;
            }

            return Database.ConvertValue(value, column.GetDataType(), flags);
        }

        /// <summary>
        /// Assigns values to parameters by position. This relies on PrepareCommand adding one
        /// parameter per mapped column in the same order. Returns ExecuteNonQuery's count.
        /// </summary>
        protected internal ColumnDataResult ExecuteRow(DbCommand command, object[] values) {
            for (int index = 0; index < values.Length; index++) {
                command.Parameters[index].Value = values[index];
            }

            return new ColumnDataResult() {
                l = command.ExecuteNonQuery()
            };
        }

        protected internal KeyValueMap<string, object> GetSeenKeys() {
            return this.SeenKeys;
        }

        /// <summary>
        /// False for null or empty arrays; true as soon as any column is a key.
        /// </summary>
        private bool HasKeyColumn(ColumnInfo[] columns) {
            if (columns != null) {
                for (int index = 0; index < columns.Length; index++) {
                    if (columns[index].GetIsKey()) {
                        return true;
                    }
                }
            }

            return false;
        }

        protected internal abstract string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] columnMap, ConnectionSettings settings);
    }
}
