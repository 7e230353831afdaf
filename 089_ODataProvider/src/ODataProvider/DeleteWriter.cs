using System;
namespace ODataProvider
{
    /// <summary>
    /// The class to delete rows in bulk from target table.
    /// </summary>
    internal sealed class DeleteWriter
        : RowTransferBase
    {
        /// <summary>
        /// Constructs the object of the class.
        /// </summary>
        /// <param name="dataAccess">The DataAccess instance of source table of SELECT command.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="logCategory">The log category.</param>
        public DeleteWriter(ChangeCaptureAccess dataAccess, EvdeFen.Sql.ILogger logger, int logCategory)
            : base(dataAccess, logger, logCategory)
        {
        }

        /// <summary>
        /// Delete all rows of the <code>resultSet</code> from the table <code>tableDest</code>.
        /// </summary>
        /// <param name="resultSet">ResultSet of SELECT command.</param>
        /// <param name="tableDest">Destination table.</param>
        /// <param name="columns">The destination column list.(columns[].GetIsKey() indicates that if the column is key column or not.)</param>
        /// <param name="columnMaps">the column index map between the <code>rsSrc</code> columns and <code>tableDest</code> columns.</param>
        /// <param name="options">The options for bulk copy and comparison.</param>
        /// <returns>The delete count.</returns>
        public override ValueBuffer Transfer(
            EvdeFen.Sql.IResultSet resultSet,
            EvdeFen.Sql.SqlTable tableDest,
            EvdeFen.Sql.ColumnInfo[] columns,
            int[] columnMaps,
            CacheOptions options)
        {
            ValueBuffer ret;
            System.Data.Common.DbCommand cmd = null;
            try
            {
                // Deletes run under the provider lock, in one scope, using the same buffered path
                // as inserts.
                lock (Provider.B())
                {
                    System.Data.DataTable table;
                    cmd = CreateCommand2(tableDest, columns, columnMaps, out table, options);
                    // A negative batch size is clamped to 0 on a copy of the options.
                    CacheOptions opts = options.N();
                    if (opts.aqf < 0)
                    {
                        opts.aqf = 0;
                    }
                    bool doTransResult = true;
                    try
                    {
                        // The scope opens with false and the rollback passes false too, the same
                        // pattern as the insert modes.
                        SqlTableHelper2.BeginTransactionScope(Provider, false, options.u, Logger);
                        try
                        {
                            // rY and rI bracket the deletes, and rI runs even when TransferRows
                            // throws.
                            Provider.rY(tableDest, options);
                            ret = TransferRows(cmd, table, resultSet, columns, columnMaps, opts);
                        }
                        finally
                        {
                            Provider.rI(tableDest, options);
                        }
                        SqlTableHelper2.EndTransactionScope(Provider, false, options.u, Logger);
                    }
                    catch (System.Exception e)
                    {
                        SqlTableHelper2.RollbackTransactionScope(Provider, false, options.u, Logger, e);
                        throw;
                    }
                    finally
                    {
                        // The connection is always released with true, because doTransResult never
                        // changes here.
                        SqlTableHelper2.ReleaseConnection(Provider, doTransResult);
                    }
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }

            if (ret == null)
                ret = new ValueBuffer();
            return ret;
        }

        /// <summary>
        /// Gets the DELETE query (or the soft delete UPDATE query) to remove a row from the destination table.
        /// </summary>
        /// <param name="tableDest">The destination table.</param>
        /// <param name="dataType">The data types of the destination columns.</param>
        /// <param name="columnMaps">The column index map between source result set and destination columns.</param>
        /// <param name="options">The options for CopyTable.</param>
        /// <returns>The query to remove a row from the destination table.</returns>
        protected internal override string BuildInsertSql(
            EvdeFen.Sql.SqlTable tableDest,
            EvdeFen.Sql.ColumnInfo[] dataType,
            int[] columnMaps,
            CacheOptions options)
        {
            // Every mapped column, key or not, becomes an equality test, so a row is removed only
            // when all of its mapped values match. A NULL value never matches under "=", so rows
            // holding NULLs in mapped columns are not affected.
            EvdeFen.Sql.SqlConditionNode criteria = null;
            for (int i = 0; i < dataType.Length; i++)
            {
                // Parameters use destination position plus one, the same as the insert SQL, so the
                // base class fills them the same way.
                if (columnMaps[i] == -1) continue;
                EvdeFen.Sql.SqlGeneralColumn column = new EvdeFen.Sql.SqlGeneralColumn(dataType[columnMaps[i]].GetColumnName());
                EvdeFen.Sql.SqlValueExpression parameter = new EvdeFen.Sql.SqlValueExpression("@p" + (i + 1));
                // When no column is mapped, criteria stays null and the statement is built with no
                // criteria at all.
                if (criteria == null)
                {
                    criteria = new EvdeFen.Sql.SqlCriteria(column, EvdeFen.Sql.ComparisonType.EQUAL, parameter);
                }
                else
                {
                    criteria = new EvdeFen.Sql.SqlCondition(criteria, EvdeFen.Sql.SqlLogicalOperator.And, new EvdeFen.Sql.SqlCriteria(column, EvdeFen.Sql.ComparisonType.EQUAL, parameter));
                }
            }
            // When options.O holds "SoftDelete", matching rows are flagged through the
            // _cdatasync_deleted column instead of being removed, so that column must exist on the
            // destination.
            if (StringUtil.TL(options.O, "SoftDelete"))
            {
                EvdeFen.Sql.SqlUpdateStatement stmt = new EvdeFen.Sql.SqlUpdateStatement();
                stmt.SetTable(tableDest);
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columnsDest = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                // The flag value is the provider's literal for true, so it is written in the
                // destination's own form.
                EvdeFen.Sql.SqlExpression softDeleteFlagValue = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.BOOLEAN, StringUtil.NC(Provider.OF(true, 3, 0)));
                EvdeFen.Sql.SqlColumn softDeleteFlagColumn = new EvdeFen.Sql.SqlGeneralColumn("_cdatasync_deleted", softDeleteFlagValue);
                columnsDest.Add(softDeleteFlagColumn);
                stmt.SetColumns(columnsDest);
                stmt.SetCriteria(criteria);
                return Provider.bq(stmt);
            }
            EvdeFen.Sql.SqlDeleteStatement stmt1 = new EvdeFen.Sql.SqlDeleteStatement();
            stmt1.SetTable(tableDest);
            stmt1.SetCriteria(criteria);
            return Provider.bq(stmt1);
        }
    }
}
