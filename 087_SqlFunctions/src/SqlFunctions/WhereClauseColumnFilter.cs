/*
 * Prunes from a statement's WHERE criteria any columns that the known table metadata does not mark
 * as usable there. Column visits decide whether each column survives. Condition visits then
 * rebuild the tree: a comparison that lost a side is dropped, and a logical condition that lost
 * one branch collapses to the other. An unchanged node is returned as the same instance, which is
 * how a parent detects that nothing was removed.
 */
namespace SqlFunctions {
#nullable disable


    using EvdeFen.Sql;


    internal class WhereClauseColumnFilter : SqlModifier {

        /// <summary>
        /// Column metadata keyed by normalized table name; when a table is absent from it, all of
        /// that table's columns stay in place.
        /// </summary>
        private readonly TypedHashtable<string, ColumnInfoCollection> columnsByTable;

        private readonly bool dropUnsupported;

        private readonly SqlTable table;

        public WhereClauseColumnFilter(TypedHashtable<string, ColumnInfoCollection> columns, SqlTable sqlTable, bool dropUnsupportedColumns){
            columnsByTable = columns;
            dropUnsupported = dropUnsupportedColumns;
            table = sqlTable;
        }


        protected override SqlColumn Visit(SqlColumn column){
            // Only general columns inside the criteria clause are checked.
            if (CLAUSE_TYPE.CRITERIA == _clause && column is SqlGeneralColumn){
                string tableKey = StringUtil2.NormalizeName(table.GetName());
                if (columnsByTable.ContainsKey(tableKey)){
                    ColumnInfo info = columnsByTable.Get(tableKey).GetColumnByName(column.GetColumnName());
                    bool isValid = false;
                    // A column is usable if it is a key or if its IsValidInWhere extra info
                    // converts to true. A column missing from the metadata is not usable.
                    if (info != null){
                        if (info.GetIsKey()){
                            isValid = true;
                        }
                        if (StringUtil2.ToBoolean(info.GetExtraInfo("IsValidInWhere"), false)){
                            isValid = true;
                        }
                    }
                    // Returning null removes the column. When dropping is off, unusable columns
                    // are kept.
                    if (!isValid && dropUnsupported){
                        return null;
                    }
                }
            }
            return base.Visit(column);
        }

        protected override SqlConditionNode Visit(SqlConditionNode node){
            if (node is SqlCondition){
                SqlCondition condition = (SqlCondition)node;
                SqlExpression left = Visit(condition.GetLeft());
                SqlExpression right = Visit(condition.GetRight());
                if ((object)left != condition.GetLeft() || (object)right != condition.GetRight()){
                    if (left != null && right != null){
                        return new SqlCondition(left, condition.GetLogicOp(), right);
                    }
                    // If one branch was removed, the other branch is returned alone, so with b
                    // unsupported, a = 1 AND b = 2 reduces to a = 1. If both branches were
                    // removed, null carries the removal up to the parent.
                    if (left != null){
                        return (SqlConditionNode)left;
                    }
                    if (right != null){
                        return (SqlConditionNode)right;
                    }
                    return null;
                }
                return condition;
            }
            if (node is SqlCriteria){
                SqlCriteria criteria = (SqlCriteria)node;
                SqlExpression criteriaLeft = Visit(criteria.GetLeft());
                SqlExpression criteriaRight = Visit(criteria.GetRight());
                if ((object)criteriaLeft != criteria.GetLeft() || (object)criteriaRight != criteria.GetRight()){
                    if (criteriaLeft != null && criteriaRight != null){
                        return new SqlCriteria(criteriaLeft, criteria.GetOperator(), criteriaRight);
                    }
                    // A comparison that lost either side is removed as a whole.
                    return null;
                }
                return criteria;
            }
            return base.Visit(node);
        }
    }
}
