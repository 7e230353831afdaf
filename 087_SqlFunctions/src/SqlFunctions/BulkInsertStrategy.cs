/*
 * Writes result-set rows straight into a target table, using the session's bulk copier when one
 * exists and the base class's batched command otherwise. Transfer builds the insert command and a
 * staging DataTable, then hands the rows to TransferRows from BulkTransferBase. TransferRows fills
 * the table through AddRow and pushes it out through FlushBatch. The bulkCopier field set in
 * Transfer decides, for each batch, which path FlushBatch takes.
 */
using System;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;



namespace SqlFunctions
{
    internal sealed class BulkInsertStrategy : BulkTransferBase
    {
        public BulkInsertStrategy(RealDbDataAccessBase dataAccess, ILogger iLogger, int level) : base(dataAccess, iLogger, level)
        {
        }

        /// <summary>
        /// Copy into the target table
        /// </summary>
        public override ValidationResult Transfer(IResultSet iResultSet, SqlTable table, ColumnInfo[] columns, int[] indexes, ParseOptions transferContext)
        {
            ValidationResult sQLTransferResult = null;
            System.Data.Common.DbCommand mySQLCommand = null;

            try
            {

                // Serializes this transfer with any other code that locks on the same connection
                // object.
                lock (base.session.GetDbConnection())
                {
                    System.Data.DataTable datatable = null;
                    mySQLCommand = this.CreateInsertCommand(table, columns, indexes, out datatable, transferContext);
                    // Works on a clone, so clamping a negative timeout to 0 leaves the caller's
                    // options unchanged.
                    ParseOptions sQLTransferContext = transferContext.Clone();
                    if (sQLTransferContext.timeout < 0)
                    {
                        sQLTransferContext.timeout = 0;
                    }
                    // A null copier is allowed; FlushBatch then falls back to the base batched
                    // command.
                    this.bulkCopier = base.session.CreateCacheResult(transferContext);
                    if (this.bulkCopier != null)
                    {
                        this.bulkCopier.C(table);
                        // Only the columns that FilterColumns keeps from columns and indexes are
                        // passed to the copier.
                        this.bulkCopier.m(TableOperations.FilterColumns(columns, indexes));
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] [Insert Mode] ", "Use the BulkCopy mode to insert data to table {0}", new string[]
                            {
                                this.bulkCopier.b(),
                                "SQL ",
                                "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                    }
                    try
                    {
                        // PostWrite sits in the finally, so it runs even when TransferRows throws
                        // and every PreWrite gets its PostWrite.
                        base.session.PreWrite(table);
                        sQLTransferResult = this.TransferRows(mySQLCommand, datatable, iResultSet, columns, indexes, sQLTransferContext);
                    }
                    finally
                    {
                        base.session.PostWrite(table);
                    }
                }
            }
            finally
            {
                if (mySQLCommand != null)
                {
                    mySQLCommand.Dispose();
                }
            }
            // Callers never receive null; an empty result is returned when no transfer result was
            // produced.
            if (sQLTransferResult == null)
            {
                sQLTransferResult = new ValidationResult();
            }
            return sQLTransferResult;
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
                // indexes maps each position i to a column in columns, or to -1 to skip it.
                // Placeholders are numbered by 1-based position, so indexes {2,-1,0} gives
                // columns[2]=@p1 and columns[0]=@p3, with no @p2. indexes must be at least as long
                // as columns.
                if (indexes[i] != -1)
                {
                    sqlCollection.Add(new SqlGeneralColumn(columns[indexes[i]].GetColumnName(), new SqlValueExpression($"@p{i + 1}")));
                }
            }

            SqlInsertStatement sqlInsertStatement = new SqlInsertStatement();
            sqlInsertStatement.SetTable(table);
            sqlInsertStatement.SetColumns(sqlCollection);

            // build the SQL string
            return session.BuildStatementText(sqlInsertStatement);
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
                // The batch runs under the caller's transaction, which is handed to the copier.
                bulkCopier.n(dbTransaction);
                bulkCopier.B(datatable);
                // The count is read before the finally clears the rows. The clear also runs when
                // the copy throws, so the rows of a failed batch are discarded.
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
            // The array's order must match the DataTable columns set up by CreateInsertCommand.
            datatable.Rows.Add(array);
        }
    }
}
