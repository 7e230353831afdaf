/*
 * Loads result-set rows into a staging table beside the target, then moves them into the target in
 * one step. Transfer derives the staging name, recreates that table through CreateDryRunTable and
 * fills it through the same bulk-copy or batched path as the direct insert strategy. It then calls
 * MoveToTargetTable and drops the staging table if it still exists. MoveToTargetTable picks
 * between renaming the staging table into place and copying its rows, based on the option flags
 * and on whether the target already has columns. The count returned is the number of rows written
 * to staging.
 */
using System;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;



namespace SqlFunctions
{
    internal sealed class TempTableInsertStrategy : BulkTransferBase
    {
        public TempTableInsertStrategy(RealDbDataAccessBase dataAccess, ILogger iLogger, int level) : base(dataAccess, iLogger, level)
        {
        }

        /// <summary>
        /// Copy into the target table
        /// </summary>
        public override ValidationResult Transfer(IResultSet iResultSet, SqlTable table, ColumnInfo[] columns, int[] indexes, ParseOptions transferContext)
        {
            ValidationResult text2SQLTransferResult = null;

            DbCommand mySQLCommand = null;

            // The suffix comes from the options' label; when StringUtil.ge holds for the label,
            // the fixed suffix evdefen_d_temp is used instead.
            string dryRunTableSuffix = transferContext.label;
            if (StringUtil.ge(dryRunTableSuffix))
            {
                dryRunTableSuffix = "evdefen_d_temp";
            }
            SqlTable dryRunTableName = null;
            // The staging table keeps the target's catalog and schema. When StringUtil.ge does not
            // hold for the schema, the schema is also prefixed to the name: schema dbo, table
            // Orders and suffix x give dbo_Orders_x, and otherwise the name is Orders_x.
            if (StringUtil.ge(table.GetSchema()))
            {
                dryRunTableName = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "_" + dryRunTableSuffix);
            }
            else
            {
                dryRunTableName = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetSchema() + "_" + table.GetName() + "_" + dryRunTableSuffix);
            }

            try
            {
                if (logger != null)
                {
                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[]
                    {
                               table.GetFullName('[', ']'),
                               "SQL ",
                               "Bulk  "
                    }, "SQL ", "Bulk  ");
                }
                // Staging, the move and the cleanup all run while holding the connection lock, so
                // no other transfer that locks on the same object runs in between.
                lock (base.session.GetDbConnection())
                {
                    // Any leftover table with the staging name is dropped before it is created
                    // again, so rows from an earlier run are not mixed in.
                    dryRunTableName = CreateDryRunTable(dryRunTableName, columns, true, transferContext);
                    DataTable datatable = null;
                    // The insert command and its DataTable target the staging table, not the final
                    // table.
                    mySQLCommand = this.CreateInsertCommand(dryRunTableName, columns, indexes, out datatable, transferContext);
                    ParseOptions sQLTransferContext = transferContext.Clone();
                    if (sQLTransferContext.timeout < 0)
                    {
                        sQLTransferContext.timeout = 0;
                    }
                    // As in the direct insert path, a null copier leaves FlushBatch on the base
                    // batched command.
                    this.bulkCopier = base.session.CreateCacheResult(transferContext);
                    if (this.bulkCopier != null)
                    {
                        this.bulkCopier.C(dryRunTableName);
                        this.bulkCopier.m(TableOperations.FilterColumns(columns, indexes));
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[]
                            {
                                this.bulkCopier.b(),
                                "SQL ",
                                "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                    }
                    try
                    {
                        // PreWrite and PostWrite wrap only the writes to staging; the move into
                        // the target happens after PostWrite.
                        base.session.PreWrite(dryRunTableName);
                        text2SQLTransferResult = this.TransferRows(mySQLCommand, datatable, iResultSet, columns, indexes, sQLTransferContext);
                    }
                    finally
                    {
                        base.session.PostWrite(dryRunTableName);
                    }
                    if (logger != null)
                    {
                        // A null result is logged as 0 rows; the same count is logged again for
                        // the target after the move.
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[]
                        {
                                   (text2SQLTransferResult == null) ? "0" : (text2SQLTransferResult.Count + ""),
                                   dryRunTableName.GetFullName('[', ']'),
                                   "SQL ",
                                   "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                    // The result-set metadata is passed so MoveToTargetTable can sync the target's
                    // schema when it copies rows.
                    MoveToTargetTable(dryRunTableName, table, iResultSet.GetMetadata(), transferContext);
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "{0} row(s) is inserted into the table {1}.", new string[]
                        {
                                   (text2SQLTransferResult == null) ? "0" : (text2SQLTransferResult.Count + ""),
                                   table.GetFullName('[', ']'),
                                   "SQL ",
                                   "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                    // After a rename the staging name no longer exists, so TableExists guards the
                    // drop. A cleanup failure is only logged and does not fail a transfer whose
                    // rows have already moved.
                    if (dryRunTableName != null)
                    {
                        try
                        {
                            if (TableOperations.TableExists(base.session, dryRunTableName))
                            {
                                TableOperations.DropTable(base.session, dryRunTableName);
                            }
                            if (logger != null)
                            {
                                logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[]
                                {
                                            dryRunTableName.GetFullName('[', ']'),
                                            "SQL ",
                                            "Bulk  "
                                }, "SQL ", "Bulk  ");
                            }
                        }
                        catch (Exception ex3)
                        {
                            if (logger != null)
                            {
                                logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[]
                                {
                                            dryRunTableName.GetFullName('[', ']'),
                                            StringUtil.QA(ex3),
                                            "SQL ",
                                            "Bulk  "
                                }, "SQL ", "Bulk  ");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    // Logged and rethrown; the finally below still disposes the command.
                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[SQL |Bulk  ] [Insert Temporary Table Mode] ", "Unable to transfer rows. " + StringUtil.QA(ex), "SQL ", "Bulk  ");
                }
                throw;
            }
            finally
            {
                if (mySQLCommand != null)
                {
                    mySQLCommand.Dispose();
                }
            }
            // As in the other strategies, callers always receive a result object.
            if (text2SQLTransferResult == null)
            {
                text2SQLTransferResult = new ValidationResult();
            }
            return text2SQLTransferResult;
        }

        /// <summary>
        /// Generates the insert sql
        /// </summary>
        protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] indexes, ParseOptions transferContext)
        {

            // create the statement needed for inserting the row into the target table
            SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
            // add the values to be inserted into the target table
            for (int i = 0; i < columns.Length; i++)
            {
                // Uses the same 1-based placeholder numbering as the direct insert path, applied
                // to the staging table.
                if (indexes[i] != -1)
                {
                    sqlCollection.Add(new SqlGeneralColumn(columns[indexes[i]].GetColumnName(), new SqlValueExpression($"@p{i + 1}")));
                }
            }

            SqlInsertStatement sqlInsertStatement = new SqlInsertStatement();
            sqlInsertStatement.SetTable(table);
            sqlInsertStatement.SetColumns(sqlCollection);

            // build the SQL string
            return base.session.BuildStatementText(sqlInsertStatement);
        }

        /// <summary>
        /// Inserts rows in datatable using bulk insert, clears datatable when done
        /// </summary>
        protected internal override ValidationResult FlushBatch(System.Data.Common.DbDataAdapter dbDataAdapter, System.Data.Common.DbTransaction dbTransaction, DataTable datatable)
        {
            // use the default method if bulk insert is not possible
            if (bulkCopier == null)
            {
                return base.FlushBatch(dbDataAdapter, dbTransaction, datatable);
            }
            try
            {
                // return the transfer result we store for our bulk insert operation
                ValidationResult sQLTransferResult = new ValidationResult();
                // Each batch goes through the copier under the caller's transaction.
                bulkCopier.n(dbTransaction);
                bulkCopier.B(datatable);
                // The count is read before the finally clears the rows, and the clear also runs
                // when the copy throws.
                sQLTransferResult.Count = datatable.Rows.Count;
                return sQLTransferResult;
            }
            finally
            {
                // clear the datatable back out to ensure any new rows are inserted in it (otherwise duplicate rows produced)
                datatable.Rows.Clear();
            }
        }

        protected internal override void AddRow(DataTable datatable, Object[] array)
        {
            // The array's order must match the DataTable columns built for the staging table.
            datatable.Rows.Add(array);
        }

        /// <summary>
        /// Returns the same table it was given once that table is created, so Transfer keeps using
        /// the derived staging name.
        /// </summary>
        private SqlTable CreateDryRunTable(SqlTable table, ColumnInfo[] columns, bool dropTableIfExists, ParseOptions transferContext)
        {
            // create a temp table store the import data (i.e. tableName+'_'+"dryRun")
            if (dropTableIfExists)
            {
                try
                {
                    // Drop errors are logged and ignored; whether the run can go on is then
                    // settled by CreateTable below.
                    if (TableOperations.TableExists(base.session, table))
                    {

                        TableOperations.DropTable(base.session, table);
                    }
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[]
                        {
                                   table.GetFullName('[', ']'),
                                   "SQL ",
                                   "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                }
                catch (Exception)
                {
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[]
                        {
                                   table.GetFullName('[', ']'),
                                   "SQL ",
                                   "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                }
            }
            // The staging table is built from the transfer's columns; an exception here propagates
            // to Transfer, which logs it and rethrows.
            options.CreateTable(table, columns, transferContext);
            if (logger != null)
            {
                logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} was created.", new string[]
                {
                           table.GetFullName('[', ']'),
                           "SQL ",
                           "Bulk  "
                }, "SQL ", "Bulk  ");
            }
            return table;
        }


        private void MoveToTargetTable(SqlTable dryRunTableName, SqlTable tableName, ColumnInfo[] sqlResultSetMetadata, ParseOptions transferContext)
        {
            // When enabled, the transaction is opened before the target check, so the rollback
            // below covers the drop or delete together with the copy or rename.
            if (transferContext.enabled)
            {
                base.session.BeginTransaction();
            }
            ColumnInfo[] targetTableMetaData;
            try
            {
                // A failed column lookup is treated like a missing target and leads to the rename
                // path.
                targetTableMetaData = base.session.GetColumns(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());
            }
            catch (Exception)
            {
                targetTableMetaData = null;
            }

            try
            {
                // flag is true when the target already has columns. While it stays true, rows are
                // copied into the target; once false, the staging table is renamed into place.
                bool flag = (targetTableMetaData != null) && (targetTableMetaData.Length != 0);
                if (flag)
                {
                    // With parse flag 1 and validation flag 1, the existing target is dropped and
                    // flag is cleared, so the staging table is renamed into its place.
                    if (transferContext.HasParseFlag(1) && transferContext.HasValidationFlag(1))
                    {
                        TableOperations.DropTable(base.session, tableName);
                        flag = false;
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Drop table {0}", new string[]
                            {
                                       tableName.GetFullName('[', ']'),
                                       "SQL ",
                                       "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                    }
                    else if (transferContext.HasParseFlag(2) && transferContext.HasResolveFlag(1))
                    {

                        // With parse flag 2 and resolve flag 1, the target is emptied first, so
                        // the copy below replaces its rows instead of adding to them.
                        TableOperations.DeleteAllRows(base.session, tableName);
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Truncate table {0}", new string[]
                            {
                                       tableName.GetFullName('[', ']'),
                                       "SQL ",
                                       "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                    }
                }
                if (flag)
                {
                    // The schema sync runs only with parse flag 1 and compares the result-set
                    // metadata with the target columns fetched above.
                    if (transferContext.HasParseFlag(1))
                    {
                        options.SyncSchema(tableName, sqlResultSetMetadata, targetTableMetaData, transferContext);
                    }
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Ensure the schema for the table {0}", new string[]
                        {
                                   tableName.GetFullName('[', ']'),
                                   "SQL ",
                                   "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                    // Rows are copied out of the staging table, which remains afterwards and is
                    // dropped by Transfer.
                    TableOperations.CopyTableData(base.session, dryRunTableName, tableName);
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Copy table rows from table {0} to {1}", new string[]
                        {
                                   dryRunTableName.GetFullName('[', ']'),
                                   tableName.GetFullName('[', ']'),
                                   "SQL ",
                                   "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                }
                else
                {
                    // The staging table becomes the target, so Transfer's later TableExists check
                    // finds nothing to drop.
                    TableOperations.RenameTable(base.session, dryRunTableName, tableName);
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Rename table {0} to {1}", new string[]
                        {
                                   dryRunTableName.GetFullName('[', ']'),
                                   tableName.GetFullName('[', ']'),
                                   "SQL ",
                                   "Bulk  "
                        }, "SQL ", "Bulk  ");
                    }
                }
                if (transferContext.enabled)
                {
                    base.session.CommitTransaction();
                }
            }
            catch (Exception)
            {
                if (transferContext.enabled)
                {
                    // Rolled back and rethrown so that Transfer's outer handler logs the failure.
                    base.session.RollbackTransaction();
                }
                throw;
            }
        }
    }
}
