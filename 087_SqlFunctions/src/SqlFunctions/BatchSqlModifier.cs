/*
 * Rewrites the filter of a parsed statement so that, within the criteria clause, only comparisons
 * on key columns of the target table remain. A column that is not a key, or that is missing from
 * the known column list, is replaced by null. A comparison that loses a side is dropped, and a
 * condition that loses one branch collapses to the other branch. Where both branches compare the
 * same column, an equality branch is kept in place of the pair.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class BatchSqlModifier : SqlModifier
    {
        /// <summary>
        /// Column info per table, looked up with the key StringUtil2.gx derives from the table
        /// name; when the table has no entry, columns are left as they are.
        /// </summary>
        private readonly TypedHashtable<string, ColumnInfoCollection> tableColumns;
        private readonly SqlTable table;

        public BatchSqlModifier(TypedHashtable<string, ColumnInfoCollection> tableColumns, SqlTable table)
        {
            this.tableColumns = tableColumns;
            this.table = table;
        }

        protected override SqlConditionNode Visit(SqlConditionNode node)
        {
            if (node is SqlCondition)
            {
                SqlCondition sqlCondition1 = (SqlCondition)node;
                SqlExpression node1 = this.Visit(sqlCondition1.GetLeft());
                SqlExpression node2 = this.Visit(sqlCondition1.GetRight());
                // A side counts as changed when the visit returned a different object, including
                // null; when both sides are null, the whole condition is removed.
                if (node1 != sqlCondition1.GetLeft() || node2 != sqlCondition1.GetRight())
                {
                    if (node1 != null && node2 != null)
                        return (SqlConditionNode)new SqlCondition(node1, sqlCondition1.GetLogicOp(), node2);
                    if (node1 != null)
                        return (SqlConditionNode)(object)node1;
                    return node2 != null ? (SqlConditionNode)(object)node2 : (SqlConditionNode)null;
                }
                // Reached only when neither side changed. Example: "ID = ? AND ID > 5" is reduced
                // to "ID = ?" when StringUtil2.ch accepts the two names; if neither side compares
                // with EQUAL, the pair stays.
                if (node1 is SqlCriteria && node2 is SqlCriteria)
                {
                    SqlCriteria sqlCriteria1 = (SqlCriteria)node1;
                    SqlCriteria sqlCriteria2 = (SqlCriteria)node2;
                    if (sqlCriteria1.GetLeft() is SqlGeneralColumn && sqlCriteria2.GetLeft() is SqlGeneralColumn)
                    {
                        SqlGeneralColumn left1 = (SqlGeneralColumn)sqlCriteria1.GetLeft();
                        SqlGeneralColumn left2 = (SqlGeneralColumn)sqlCriteria2.GetLeft();
                        if (StringUtil2.ch(left1.GetColumnName(), left2.GetColumnName()))
                        {
                            if (sqlCriteria1.GetOperator() == ComparisonType.EQUAL)
                                return (SqlConditionNode)sqlCriteria1;
                            if (sqlCriteria2.GetOperator() == ComparisonType.EQUAL)
                                return (SqlConditionNode)sqlCriteria2;
                        }
                    }
                }
                return (SqlConditionNode)sqlCondition1;
            }
            if (!(node is SqlCriteria))
                return base.Visit(node);
            SqlCriteria sqlCriteria = (SqlCriteria)node;
            SqlExpression node3 = this.Visit(sqlCriteria.GetLeft());
            SqlExpression node4 = this.Visit(sqlCriteria.GetRight());
            // A comparison is dropped, returning null, when either side was removed; otherwise it
            // is rebuilt around the new sides or returned unchanged.
            return node3 != sqlCriteria.GetLeft() || node4 != sqlCriteria.GetRight() ? (node3 == null || node4 == null ? (SqlConditionNode)null : (SqlConditionNode)new SqlCriteria(node3, sqlCriteria.GetOperator(), node4)) : (SqlConditionNode)sqlCriteria;
        }

        protected override SqlColumn Visit(SqlColumn node)
        {
            // Only plain columns inside the criteria clause are checked; columns in other clauses
            // pass through base.Visit.
            if (CLAUSE_TYPE.CRITERIA == this._clause && node is SqlGeneralColumn)
            {
                string key = StringUtil2.gx(this.table.GetName());
                if (this.tableColumns.ContainsKey(key))
                {
                    ColumnInfo columnInfo = this.tableColumns.Get(key).GetColumnByName(node.GetColumnName());
                    if (columnInfo == null || !columnInfo.GetIsKey())
                        return (SqlColumn)null;
                }
            }
            return base.Visit(node);
        }
    }
}
