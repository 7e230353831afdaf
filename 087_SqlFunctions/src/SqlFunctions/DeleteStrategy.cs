/*
 * Removes target rows that match incoming result-set rows by reusing the base batch pipeline. The
 * command built from BuildInsertSql holds either a DELETE or an UPDATE that marks rows as deleted,
 * and TransferRows supplies each row's parameters to it. No bulk copier is set up, so every batch
 * goes through the inherited FlushBatch.
 */
using EvdeFen.Sql;



namespace SqlFunctions
{
    internal sealed class DeleteStrategy : BulkTransferBase
    {
        public DeleteStrategy(RealDbDataAccessBase dataAccess, ILogger iLogger, int level) : base(dataAccess, iLogger, level)
        {
        }

        public override ValidationResult Transfer(IResultSet iResultSet, SqlTable table, ColumnInfo[] columns, int[] indexes, ParseOptions transferContext)
        {
            ValidationResult sQLTransferResult = null;

            System.Data.Common.DbCommand mySQLCommand = null;
            try
            {
                // Uses the same lock and PreWrite/PostWrite pairing as the insert path, so writes
                // on the shared connection stay serialized.
                lock (base.session.GetDbConnection())
                {
                    System.Data.DataTable datatable = null;
                    mySQLCommand = this.CreateInsertCommand(table, columns, indexes, out datatable, transferContext);
                    // Only the clone gets the clamp of a negative timeout to 0; the caller's
                    // options are unchanged.
                    ParseOptions sQLTransferContext = transferContext.Clone();
                    if (sQLTransferContext.timeout < 0)
                    {
                        sQLTransferContext.timeout = 0;
                    }
                    try
                    {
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
            if (sQLTransferResult == null)
            {
                sQLTransferResult = new ValidationResult();
            }
            return sQLTransferResult;
        }

        protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] indexes, ParseOptions transferContext)
        {
            // create the statement needed for deleting the row in the target table
            SqlConditionNode sqlConditionNode = null;

            // Build the conditions for deleting the row
            for (int i = 0; i < columns.Length; i++)
            {
                // Each mapped column adds one equality test, chained left-deep with AND. For
                // indexes {1,-1,0} the criteria become columns[1]=@p1 AND columns[0]=@p3, the same
                // 1-based placeholder numbering as the insert path.
                if (indexes[i] != -1)
                {

                    SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn(columns[indexes[i]].GetColumnName());
                    SqlValueExpression sqlValueExpression = new SqlValueExpression($"@p{i + 1}");

                    if (sqlConditionNode == null)
                    {
                        sqlConditionNode = new SqlCriteria(sqlGeneralColumn, ComparisonType.EQUAL, sqlValueExpression);
                    }
                    else
                    {
                        sqlConditionNode = new SqlCondition(sqlConditionNode, SqlLogicalOperator.And, new SqlCriteria(sqlGeneralColumn, ComparisonType.EQUAL, sqlValueExpression));
                    }
                }
            }

            // When StringUtil.ch holds for the filter and "SoftDelete", rows are kept and instead
            // get _cdatasync_deleted set to the session's converted true value, under the same
            // criteria.
            if (StringUtil.ch(transferContext.filter, "SoftDelete"))
            {
                SqlUpdateStatement update = new SqlUpdateStatement();
                update.SetTable(table);

                SqlCollection<SqlColumn> columns2204 = new SqlCollection<SqlColumn>();
                SqlExpression val2204 = new SqlValueExpression(SqlValueType.BOOLEAN, StringUtil.gl(session.ConvertValue(true, 3, 0)));
                SqlColumn column2204 = new SqlGeneralColumn("_cdatasync_deleted", val2204);
                columns2204.Add(column2204);

                update.SetColumns(columns2204);
                update.SetCriteria(sqlConditionNode);

                return session.BuildStatementText(update);
            }

            // Otherwise a DELETE with the same equality criteria is built.
            SqlDeleteStatement sqlDeleteStatement = new SqlDeleteStatement();
            sqlDeleteStatement.SetTable(table);
            sqlDeleteStatement.SetCriteria(sqlConditionNode);

            // build the SQL string
            return session.BuildStatementText(sqlDeleteStatement);
        }
    }
}
