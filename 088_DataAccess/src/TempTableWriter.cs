/*
 * Loads rows into a temporary table and then merges them into the destination table. Transfer
 * names the temporary table and creates it from source metadata (settings.asc) or from the
 * destination table. It fills the table through the base TransferRows loop, runs MergeTempTable
 * when any row was written, and finally drops the temporary table. Each schema or data step sits
 * inside TableHelper's Begin/Commit/RollbackVerifyTransaction calls, and the whole sequence runs
 * under a lock on the connection. When Database supplies a table builder, batches are loaded
 * through BulkCopier instead of the data adapter.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// Subclasses such as CdcTempTableWriter replace only MergeTempTable; the load and cleanup
    /// sequence stays here.
    /// </summary>
    internal class TempTableWriter : RowWriterBase
    {
        public TempTableWriter(RealDbDataAccess database, ILogger logger, int logLevel) : base(database, logger, logLevel) {}

        /// <summary>
        /// The returned count is the number of rows loaded into the temporary table. Errors are
        /// logged and rethrown after the cleanup in finally.
        /// </summary>
        public override ColumnDataResult Transfer(IResultSet results, SqlTable table, ColumnInfo[] columns, int[] columnMap, ConnectionSettings settings) {
            ColumnDataResult result = null;
            DbCommand command = null;
            SqlTable tempTable = null;
            try {
                if (Logger != null) {
                    Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", new object[] {
                        table.GetFullName('[', ']')
                    });
                }

                // The connection lock keeps creation, loading and merging from interleaving with
                // other code that locks the same connection object.
                lock (Database.GetDbConnection()) {
                    // settings.ary supplies the suffix, with a fixed default when it is empty. A
                    // schema is folded into the name, e.g. schema dbo, table Orders and suffix tmp
                    // give dbo_Orders_tmp in schema dbo.
                    string suffix = settings.ary;
                    if (StringUtil.IsNullOrEmpty(suffix)) {
                        suffix = "cdata_d_temp";
                    }

                    if (StringUtil.IsNullOrEmpty(table.GetSchema()))
                    {
                        tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "_" + suffix);
                    }
                    else
                    {
                        tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetSchema() + "_" + table.GetName() + "_" + suffix);
                    }

                    // The database may return a changed name, so later logs, the load and the drop
                    // all use the returned table.
                    tempTable = Database.ShortenTableName(tempTable, true);
                    if (settings.asc)
                    {
                        // Source mode maps column types from the result set metadata and writes
                        // every source column through an identity map.
                        ColumnInfo[] sourceColumns = TableHelper.MapColumnTypes(results.GetMetadata(), Database);
                        bool hookFlag = true;
                        try
                        {
                            try
                            {
                                TableHelper.BeginVerifyTransaction(Database, true, settings.q, Logger);
                                // RecreateTempTable first drops any leftover table of the same
                                // name. A failure here rolls back and aborts before any row is
                                // read.
                                tempTable = this.RecreateTempTable(tempTable, sourceColumns, settings);
                                TableHelper.CommitVerifyTransaction(Database, true, settings.q, Logger);
                            }
                            catch (Exception ex)
                            {
                                TableHelper.RollbackVerifyTransaction(Database, true, settings.q, Logger, ex);
                                throw;
                            }
                        }
                        finally
                        {
                            TableHelper.NoOpHook(Database, hookFlag);
                        }

                        if (Logger != null)
                        {
                            Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "The temporary table {0} was created by source metadata. ", new object[]
                            {
                                    tempTable.GetFullName('[', ']')
                            });
                        }

                        DataTable batchTable;
                        command = PrepareCommand(tempTable, sourceColumns, CreateIdentityMap(sourceColumns), out batchTable, settings);
                        // transferSettings is what TransferRows receives. A negative B becomes 500
                        // times t, e.g. t 100 gives 50000.
                        ConnectionSettings transferSettings = settings.Y();
                        if (transferSettings.B < 0)
                        {
                            transferSettings.B = transferSettings.t * 500;
                        }

                        // A non-null builder is bound to the temporary table and its columns;
                        // FlushBatch and ConvertValue then use it.
                        BulkCopier = Database.CreateTableBuilder(settings);
                        if (BulkCopier != null)
                        {
                            BulkCopier.AddTable(tempTable);
                            BulkCopier.SetColumns(sourceColumns);
                            if (Logger != null)
                            {
                                Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", new object[]
                                {
                                        BulkCopier.GetTableName()
                                });
                            }
                        }

                        hookFlag = true;
                        try
                        {
                            try
                            {
                                TableHelper.BeginVerifyTransaction(Database, false, settings.q, Logger);
                                try
                                {
                                    // ReleaseTableAccess before the load is paired with
                                    // PrepareTableAccess in finally, so the second call runs even
                                    // when the load throws.
                                    Database.ReleaseTableAccess(tempTable);
                                    result = this.TransferRows(command, batchTable, results, sourceColumns, CreateIdentityMap(sourceColumns), transferSettings);
                                }
                                finally
                                {
                                    Database.PrepareTableAccess(tempTable);
                                }

                                TableHelper.CommitVerifyTransaction(Database, false, settings.q, Logger);
                            }
                            catch (Exception ex)
                            {
                                TableHelper.RollbackVerifyTransaction(Database, false, settings.q, Logger, ex);
                                throw;
                            }
                        }
                        finally
                        {
                            TableHelper.NoOpHook(Database, hookFlag);
                        }
                    }
                    else
                    {
                        bool hookFlag = true;
                        try
                        {
                            try
                            {
                                TableHelper.BeginVerifyTransaction(Database, true, settings.q, Logger);
                                // Destination mode creates the temporary table from the
                                // destination table's definition and uses the caller's columns and
                                // columnMap unchanged.
                                tempTable = Database.CreateTempTableFrom(table, tempTable, true, settings);
                                TableHelper.CommitVerifyTransaction(Database, true, settings.q, Logger);
                            }
                            catch (Exception ex)
                            {
                                TableHelper.RollbackVerifyTransaction(Database, true, settings.q, Logger, ex);
                                throw;
                            }
                        }
                        finally
                        {
                            TableHelper.NoOpHook(Database, hookFlag);
                        }

                        if (Logger != null)
                        {
                            Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "The temporary table {0} was created by destination metadata. ", new object[]
                            {
                                    tempTable.GetFullName('[', ']')
                            });
                        }

                        DataTable batchTable;
                        command = PrepareCommand(tempTable, columns, columnMap, out batchTable, settings);
                        ConnectionSettings transferSettings = settings.Y();
                        if (transferSettings.B < 0)
                        {
                            transferSettings.B = transferSettings.t * 500;
                        }

                        BulkCopier = Database.CreateTableBuilder(settings);
                        if (BulkCopier != null)
                        {
                            BulkCopier.AddTable(tempTable);
                            // The builder receives only the mapped columns, as picked by
                            // TableHelper.SelectColumns.
                            BulkCopier.SetColumns(TableHelper.SelectColumns(columns, columnMap));
                            if (Logger != null)
                            {
                                Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", new object[]
                                {
                                        BulkCopier.GetTableName()
                                });
                            }
                        }

                        hookFlag = true;
                        try
                        {
                            try
                            {
                                TableHelper.BeginVerifyTransaction(Database, false, settings.q, Logger);
                                try
                                {
                                    Database.ReleaseTableAccess(tempTable);
                                    result = this.TransferRows(command, batchTable, results, columns, columnMap, transferSettings);
                                }
                                finally
                                {
                                    Database.PrepareTableAccess(tempTable);
                                }

                                TableHelper.CommitVerifyTransaction(Database, false, settings.q, Logger);
                            }
                            catch (Exception ex)
                            {
                                TableHelper.RollbackVerifyTransaction(Database, false, settings.q, Logger, ex);
                                throw;
                            }
                        }
                        finally
                        {
                            TableHelper.NoOpHook(Database, hookFlag);
                        }
                    }

                    if (Logger != null)
                    {
                        Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", new object[]
                        {
                                result == null ? "0" : "" + result.l,
                                tempTable.GetFullName('[', ']')
                        });
                    }

                    // The merge runs only when at least one row was loaded. A failed merge rolls
                    // back, and the exception reaches the outer catch.
                    if (result != null && result.l > 0)
                    {
                        bool hookFlag = true;
                        try
                        {
                            try
                            {
                                TableHelper.BeginVerifyTransaction(Database, false, settings.q, Logger);
                                // Virtual, so subclasses can choose which merge calls run.
                                MergeTempTable(tempTable, table, settings);
                                TableHelper.CommitVerifyTransaction(Database, false, settings.q, Logger);
                            }
                            catch (Exception ex)
                            {
                                TableHelper.RollbackVerifyTransaction(Database, false, settings.q, Logger, ex);
                                throw;
                            }
                        }
                        finally
                        {
                            TableHelper.NoOpHook(Database, hookFlag);
                        }

                        if (Logger != null)
                        {
                            Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "Merge rows from table {0} to {1}", new object[]
                            {
                                    tempTable.GetFullName('[', ']'),
                                    table.GetFullName('[', ']')
                            });
                        }
                    }
                    else if (Logger != null)
                    {
                        Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "No changes found in source table. Skip merging rows.");
                    }
                }

                if (Logger != null)
                {
                    Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "{0} row(s) is inserted/updated into the table {1}.", new object[]
                    {
                            result == null ? "0" : "" + result.l,
                            table.GetFullName('[', ']')
                    });
                }
            } catch (Exception ex)
            {
                // Logs at api level and rethrows the original exception; the temporary-table drop
                // in finally still runs.
                if (Logger != null)
                {
                    Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "Unable to transfer rows. " + StringUtil.sw(ex));
                }

                throw;
            }
            finally
            {
                // The drop is attempted whenever a name was built, even if creation or loading
                // failed. A failed drop is only logged, so the original exception, if any, still
                // propagates.
                if (tempTable != null)
                {
                    try
                    {
                        bool hookFlag = true;
                        // The drop takes the connection lock again because the first lock has
                        // already been released by the time finally runs.
                        lock (Database.GetDbConnection())
                        try
                        {
                            try
                            {
                                TableHelper.BeginVerifyTransaction(Database, true, settings.q, Logger);
                                TableHelper.DropTable(Database, tempTable);
                                TableHelper.CommitVerifyTransaction(Database, true, settings.q, Logger);
                            }
                            catch (Exception ex)
                            {
                                TableHelper.RollbackVerifyTransaction(Database, true, settings.q, Logger, ex);
                                throw;
                            }
                        }
                        finally
                        {
                            TableHelper.NoOpHook(Database, hookFlag);
                        }

                        if (Logger != null)
                        {
                            Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "The temporary table {0} is deleted.", new object[]
                            {
                                    tempTable.GetFullName('[', ']')
                            });
                        }
                    } catch (Exception ex)
                    {
                        if (Logger != null)
                        {
                            Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", new object[]
                            {
                                    tempTable.GetFullName('[', ']'),
                                    StringUtil.sw(ex)
                            });
                        }
                    }
                }

                // The command belongs to this method; TransferRows disposed only the adapter and
                // the batch table.
                if (command != null)
                {
                    command.Dispose();
                }
            }

            if (result == null)
            {
                result = new ColumnDataResult();
            }

            return result;
        }

        protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] columnMap, ConnectionSettings settings) {
            SqlCollection<SqlColumn> insertColumns = new SqlCollection<SqlColumn>();
            for (int index = 0; index < columns.Length; index++) {
                if (columnMap[index] != -1) {
                    insertColumns.Add(new SqlGeneralColumn(columns[columnMap[index]].GetColumnName(), new SqlValueExpression("@p" + (index + 1))));
                }
            }

            SqlInsertStatement statement = new SqlInsertStatement(null);
            statement.SetTable(table);
            statement.SetColumns(insertColumns);
            return Database.BuildSqlText(statement);
        }

        /// <summary>
        /// With a builder, the batch is loaded under the current transaction and the adapter is
        /// bypassed. The row count, read before the rows are cleared, becomes the result.
        /// </summary>
        protected internal override ColumnDataResult FlushBatch(DbDataAdapter adapter, DbTransaction transaction, DataTable batchTable) {
            if (BulkCopier == null) {
                return base.FlushBatch(adapter, transaction, batchTable);
            }

            try {
                ColumnDataResult result = new ColumnDataResult();
                BulkCopier.SetTransaction(transaction);
                BulkCopier.LoadTable(batchTable);
                result.l = batchTable.Rows.Count;
                return result;
            } finally {
                batchTable.Rows.Clear();
            }
        }

        protected internal override void AddRow(DataTable batchTable, object[] values) {
            batchTable.Rows.Add(values);
        }

        /// <summary>
        /// settings.V selects Database.MergeTableRows; otherwise Database.MergeTables is used.
        /// </summary>
        protected internal virtual void MergeTempTable(SqlTable tempTable, SqlTable table, ConnectionSettings settings) {
            if (settings.V) {
                Database.MergeTableRows(tempTable, table, settings);
            } else {
                Database.MergeTables(tempTable, table, settings);
            }
        }

        /// <summary>
        /// A failed existence check or drop is only logged, and creation is attempted anyway.
        /// settings.j decides whether Database.GetTemporaryKeyword(false) or an empty string goes
        /// to CreateTableFromColumns.
        /// </summary>
        private SqlTable RecreateTempTable(SqlTable tempTable, ColumnInfo[] columns, ConnectionSettings settings) {
            try {
                if (TableHelper.TableExists(Database, tempTable)) {
                    TableHelper.DropTable(Database, tempTable);
                }

                if (Logger != null) {
                    Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "The temporary table {0} was dropped.", new object[] {
                        tempTable.GetFullName('[', ']')
                    });
                }
            } catch (Exception) {
                if (Logger != null) {
                    Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "Unable to drop the temporary table {0}.", tempTable.GetFullName('[', ']'));
                }
            }

            TableHelper.CreateTableFromColumns(Database, tempTable, columns, settings.j ? Database.GetTemporaryKeyword(false) : "", null, settings);
            if (Logger != null) {
                Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Temporary Table Mode]"), "The temporary table {0} was created.", new object[] {
                    tempTable.GetFullName('[', ']')
                });
            }

            return tempTable;
        }

        /// <summary>
        /// Maps each position to itself, e.g. three columns give [0, 1, 2], so every source column
        /// is written.
        /// </summary>
        private int[] CreateIdentityMap(ColumnInfo[] columns) {
            int[] map = new int[columns.Length];
            for (int index = 0; index < columns.Length; index++) {
                map[index] = index;
            }

            return map;
        }
    }
}
