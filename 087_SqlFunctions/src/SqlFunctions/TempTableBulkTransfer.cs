/*
 * Loads rows into a staging table and then merges them into the destination while holding a lock
 * on the session's connection. The staging table is either rebuilt from the source result
 * metadata, with every source column mapped to itself, or created from the destination with the
 * caller's mapping. Rows then go in through TransferRows, and a bulk copier replaces adapter
 * flushes when the session provides one. After the merge, the staging table is dropped whether or
 * not the transfer succeeded.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class TempTableBulkTransfer : BulkTransferBase
    {
        public TempTableBulkTransfer(RealDbDataAccessBase session, ILogger logger, int logLevel)
            : base(session, logger, logLevel)
        {
        }

        /// <summary>
        /// Returns the count of rows written to the staging table, not the count of rows merged.
        /// Errors are logged and rethrown after the staging table is dropped.
        /// </summary>
        public override ValidationResult Transfer(IResultSet results, SqlTable destination, ColumnInfo[] columns, int[] mapping, ParseOptions parseOptions)
        {
            ValidationResult result = null;
            DbCommand command = null;
            SqlTable tempTable = null;

            try
            {
                if (logger != null)
                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[] { destination.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                // Staging, loading and merging all happen under this lock, so other threads
                // locking the same connection object wait for the whole transfer.
                lock (session.GetDbConnection())
                {
                    string suffix = parseOptions.label;
                    if (StringUtil2.ge(suffix))
                        suffix = "evdefen_d_temp";

                    // For destination dbo.Orders the staging name is dbo_Orders_<suffix>, but
                    // Orders_<suffix> when StringUtil2.ge accepts the schema; the name then passes
                    // through session.TruncateTableName.
                    if (StringUtil2.ge(destination.GetSchema()))
                        tempTable = new SqlTable(destination.GetCatalog(), destination.GetSchema(), destination.GetName() + "_" + suffix);
                    else
                        tempTable = new SqlTable(destination.GetCatalog(), destination.GetSchema(), destination.GetSchema() + "_" + destination.GetName() + "_" + suffix);
                    
                    tempTable = session.TruncateTableName(tempTable, true);
                    // ordered builds the staging table from source metadata so every source column
                    // is loaded; otherwise only the mapped destination columns are.
                    if (parseOptions.ordered)
                    {
                        tempTable = RecreateTempTable(tempTable, results.GetMetadata(), parseOptions);
                        
                        if (logger != null)
                            logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by source metadata. ", new string[] { tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                        System.Data.DataTable sourceTable;
                        command = CreateInsertCommand(tempTable, results.GetMetadata(), CreateIdentityMapping(results.GetMetadata()), out sourceTable, parseOptions);
                        ParseOptions transferOptions = parseOptions.Clone();
                        // A negative timeout becomes a commit interval of maxItems * 500 rows, so
                        // maxItems 1000 gives 500000.
                        if (transferOptions.timeout < 0)
                            transferOptions.timeout = transferOptions.maxItems * 500;

                        // A non-null copier makes FlushBatch and ConvertValue take the bulk-copy
                        // path; the field stays set on this instance after the call.
                        bulkCopier = session.CreateCacheResult(parseOptions);
                        
                        if (bulkCopier != null)
                        {
                            bulkCopier.C(tempTable);
                            bulkCopier.m(results.GetMetadata());

                            if (logger != null)
                                logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { bulkCopier.b(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }

                        try
                        {
                            // PostWrite runs even if loading fails.
                            session.PreWrite(tempTable);
                            result = TransferRows(command, sourceTable, results, results.GetMetadata(), CreateIdentityMapping(results.GetMetadata()), transferOptions);
                        }
                        finally
                        {
                            session.PostWrite(tempTable);
                        }
                    }
                    else
                    {
                        tempTable = session.CreateTempTable(destination, tempTable, true, parseOptions);
                        if (logger != null)
                            logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by destination metadata. ", new string[] { tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                        System.Data.DataTable destinationTable;
                        command = CreateInsertCommand(tempTable, columns, mapping, out destinationTable, parseOptions);
                        ParseOptions transferOptions = parseOptions.Clone();
                        if (transferOptions.timeout < 0)
                            transferOptions.timeout = transferOptions.maxItems * 500;

                        bulkCopier = session.CreateCacheResult(parseOptions);
                        if (bulkCopier != null)
                        {
                            bulkCopier.C(tempTable);
                            // The copier gets FilterColumns(columns, mapping) here, instead of the
                            // full source metadata used in the ordered branch.
                            bulkCopier.m(TableOperations.FilterColumns(columns, mapping));

                            if (logger != null)
                                logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { bulkCopier.b(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }

                        try
                        {
                            session.PreWrite(tempTable);
                            result = TransferRows(command, destinationTable, results, columns, mapping, transferOptions);
                        }
                        finally
                        {
                            session.PostWrite(tempTable);
                        }
                    }

                    if (logger != null)
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ",
                            "{0} row(s) is inserted into the temporary table {1}", new string[] { result == null ? "0" : result.Count.ToString(), tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                    // Runs while still under the connection lock, after the staging load has
                    // finished.
                    MergeIntoDestination(tempTable, destination, parseOptions);

                    if (logger != null)
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ",
                            "Merge rows from table {0} to {1}", new string[] { tempTable.GetFullName('[', ']'), destination.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }

                if (logger != null)
                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ",
                        "{0} row(s) is inserted/updated into the table {1}.", new string[] { result == null ? "0" : result.Count.ToString(), destination.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
            }
            catch (System.Exception ex)
            {
                if (logger != null)
                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] [Temporary Table Mode] ", "Unable to transfer rows. " + StringUtil2.QA(ex), "SQL ", "Bulk  ");
                throw;
            }
            finally
            {
                // The staging table is dropped on success and on failure; a drop error is only
                // logged, so it cannot replace the original exception.
                if (tempTable != null)
                    try
                    {
                        TableOperations.DropTable(session, tempTable);
                        if (logger != null)
                            logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[] { tempTable.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                    catch (System.Exception dropEx)
                    {
                        if (logger != null)
                            logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + session.Mt() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[] { tempTable.GetFullName('[', ']'), StringUtil2.QA(dropEx), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                if (command != null)
                    command.Dispose();
            }
            if (result == null)
                result = new ValidationResult();
            return result;
        }

        protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] mapping, ParseOptions parseOptions)
        {
            SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();

            for (int i = 0; i < columns.Length; i++)
            {
                if (mapping[i] != -1)
                {
                    sqlColumns.Add(new SqlGeneralColumn(columns[mapping[i]].GetColumnName(), new SqlValueExpression("@p" + (i + 1))));
                }
            }

            SqlInsertStatement statement = new SqlInsertStatement((Dialect)null);
            statement.SetTable(table);
            statement.SetColumns(sqlColumns);
            return session.BuildStatementText(statement);
        }

        /// <summary>
        /// Without a copier, the base adapter path is used. With one, the transaction and the rows
        /// go to the copier, and the reported count is the number of cached rows. Those rows are
        /// cleared afterwards, even on failure.
        /// </summary>
        protected internal override ValidationResult FlushBatch(DbDataAdapter adapter, DbTransaction transaction, System.Data.DataTable table)
        {
            if (bulkCopier == null)
                return base.FlushBatch(adapter, transaction, table);

            try
            {
                ValidationResult result = new ValidationResult();
                bulkCopier.n(transaction);
                bulkCopier.B(table);
                result.Count = table.Rows.Count;
                return result;
            }
            finally
            {
                table.Rows.Clear();
            }
        }

        protected internal override void AddRow(System.Data.DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }

        /// <summary>
        /// Runs the merge inside a session transaction when enabled is set, and debug selects the
        /// key-based merge. Rollback failures are logged, and the merge error is rethrown.
        /// </summary>
        protected internal virtual void MergeIntoDestination(SqlTable source, SqlTable destination, ParseOptions parseOptions)
        {
            bool useTransaction = parseOptions.enabled;
            if (useTransaction)
                session.BeginTransaction();

            try
            {
                if (parseOptions.debug == true)
                {
                    session.MergeRowsByKey(source, destination, parseOptions);
                }
                else
                    session.MergeRows(source, destination, parseOptions);

                if (useTransaction)
                    session.CommitTransaction();
            }
            catch (Exception)
            {
                if (useTransaction)
                    try
                    {
                        session.RollbackTransaction();
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                            logger.Log(RealDbDataAccessBase.ErrorLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", "Unable to rollback transaction. Error: " + StringUtil2.QA(ex), "SQL ", "Bulk  ");
                    }
                throw;
            }
        }

        /// <summary>
        /// Drops any existing table of that name, ignoring failures apart from a log line, then
        /// creates it with the session's temp-table keyword; the table passed in is returned.
        /// </summary>
        private SqlTable RecreateTempTable(SqlTable table, ColumnInfo[] columns, ParseOptions parseOptions)
        {
            try
            {
                if (TableOperations.TableExists(session, table))
                    TableOperations.DropTable(session, table);
                
                if (logger != null)
                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
            }
            catch (Exception)
            {
                if (logger != null)
                    logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
            }

            TableOperations.CreateTable(session, table, columns, session.GetTempTableKeyword(false), null, parseOptions);

            if (logger != null)
                logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + session.Mt() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created.", new string[] { table.GetFullName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
            return table;
        }

        /// <summary>
        /// Maps each column to itself: three columns give [0, 1, 2].
        /// </summary>
        private int[] CreateIdentityMapping(ColumnInfo[] columns)
        {
            int[] mapping = new int[columns.Length];
            for (int i = 0; i < columns.Length; i++)
                mapping[i] = i;
            return mapping;
        }
    }
}
