/*
 * Writes rows straight into the destination table through an upsert command that Database
 * prepares. It reuses the base TransferRows loop with no temporary table or merge step.
 * PrepareCommand and AddRow hand command creation and row buffering to Database, so this writer
 * builds no INSERT text of its own. The transfer runs under the connection lock inside
 * TableHelper's verify-transaction calls.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace DataAccess
{
    internal sealed class UpsertRowWriter : RowWriterBase
    {
        public UpsertRowWriter(RealDbDataAccess database, ILogger logger, int logLevel) : base(database, logger, logLevel) {}

        /// <summary>
        /// Returns TransferRows' result; the command is disposed in finally on every path.
        /// </summary>
        public override ColumnDataResult Transfer(IResultSet results, SqlTable table, ColumnInfo[] columns, int[] columnMap, ConnectionSettings settings) {
            ColumnDataResult result;
            DbCommand command = null;
            try {
                lock (Database.GetDbConnection()) {
                    DataTable batchTable;
                    command = PrepareCommand(table, columns, columnMap, out batchTable, settings);
                    ConnectionSettings transferSettings = settings.Y();
                    // A negative B becomes 0, which turns off periodic commits in TransferRows.
                    // With settings.q, a single commit then follows the last row.
                    if (transferSettings.B < 0) {
                        transferSettings.B = 0;
                    }

                    bool hookFlag = true;
                    try {
                        TableHelper.BeginVerifyTransaction(Database, false, settings.q, Logger);
                        try
                        {
                            // PrepareTableAccess in finally runs even when the transfer throws.
                            Database.ReleaseTableAccess(table);
                            result = this.TransferRows(command, batchTable, results, columns, columnMap, transferSettings);
                        }
                        finally
                        {
                            Database.PrepareTableAccess(table);
                        }

                        TableHelper.CommitVerifyTransaction(Database, false, settings.q, Logger);
                    } catch (Exception ex)
                    {
                        TableHelper.RollbackVerifyTransaction(Database, false, settings.q, Logger, ex);
                        throw;
                    } finally {
                        TableHelper.NoOpHook(Database, hookFlag);
                    }
                }
            } finally {
                if (command != null) {
                    command.Dispose();
                }
            }

            if (result == null) {
                result = new ColumnDataResult();
            }

            return result;
        }

        protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] columnMap, ConnectionSettings settings) {
            return null;
        }

        protected internal override DbCommand PrepareCommand(SqlTable table, ColumnInfo[] columns, int[] columnMap, out DataTable batchTable, ConnectionSettings settings) {
            if (Logger != null) {
                Logger.Log(4, LogEntry2.SqlTransaction.WithChannel(Database.GetUserName()), "Preparing upsert statement.");
            }

            // Database creates both the command and batchTable; TransferRows disposes that batch
            // table when it finishes.
            return Database.PrepareUpsertCommand(table, columns, columnMap, out batchTable);
        }

        protected internal override void AddRow(DataTable batchTable, object[] values) {
            // Each row goes through Database.SetUpsertParameters instead of being added to
            // batchTable directly.
            Database.SetUpsertParameters(batchTable, values);
        }
    }
}
