/*
 * Static helpers for rewriting parsed SQL trees without altering existing nodes. AddJoin and
 * ReplaceJoin work on a table's chain of joins, where each join points to the next table, and they
 * copy every table on the path they change. RewriteExpression walks an expression tree and lets an
 * ExpressionRewriter2 replace any node; parents are rebuilt only when a child changed by
 * reference. CanJoinAll, CanJoinPair, AliasesMatch and IsColumnOnly decide whether a condition can
 * connect neighbouring tables. SplitCriteria separates column-to-column equalities from other
 * comparisons in an AND tree.
 */
using System;
using EvdeFen.Sql;
using System.Collections;
namespace SqlFunctions
{
    internal sealed class SqlRewriteHelpers
    {
        /// <summary>
        /// ANDs two conditions where null means no condition: if both are null the result is null,
        /// and if one is null the other is returned.
        /// </summary>
        public static SqlExpression CombineConditions(SqlExpression left, SqlExpression right)
        {
            if (left != null && right != null)
                return new SqlCondition(left, EvdeFen.Sql.SqlLogicalOperator.And, right);
            if (left != null)
                return left;
            else
                return right;
        }

        /// <summary>
        /// Appends joinTable to the end of table's join chain. The recursion follows GetJoin until
        /// it reaches a table without a join, attaches the new join there, and rebuilds every table
        /// on the way back with its other parts kept. For A JOIN B, adding C returns a new A whose
        /// join leads to a new B joined to C, with the A-to-B join type and condition unchanged.
        /// </summary>
        public static SqlTable AddJoin(SqlTable table, SqlTable joinTable, EvdeFen.Sql.JoinType joinType, bool hasOuter, bool isEach, SqlConditionNode condition)
        {
            SqlTable sqlTable1 = table;
            if (table.GetJoin() != null)
            {
                SqlJoin join = table.GetJoin();
                SqlTable sqlTable2 = AddJoin(join.GetTable(), joinTable, joinType, hasOuter, isEach, condition);
                // The existing join is recreated around the rebuilt tail. SqlJoin takes isEach
                // before hasOuter, the reverse of this method's parameter order.
                SqlJoin sqlJoin = new SqlJoin(join.GetJoinType(), sqlTable2, join.GetCondition(), join.IsEach(), join.HasOuter());
                sqlTable1 = new SqlTable(sqlTable1.GetCatalog(), sqlTable1.GetSchema(), sqlTable1.GetName(), sqlTable1.GetAlias(), sqlJoin, sqlTable1.GetNestedJoin(), sqlTable1.GetQuery(), sqlTable1.GetTableValueFunction(), sqlTable1.GetCrossApply(), sqlTable1.GetPivot());
            }
            else
            {
                SqlJoin sqlJoin = new SqlJoin(joinType, joinTable, condition, isEach, hasOuter);
                sqlTable1 = new SqlTable(sqlTable1.GetCatalog(), sqlTable1.GetSchema(), sqlTable1.GetName(), sqlTable1.GetAlias(), sqlJoin, sqlTable1.GetNestedJoin(), sqlTable1.GetQuery(), sqlTable1.GetTableValueFunction(), sqlTable1.GetCrossApply(), sqlTable1.GetPivot());
            }
            return sqlTable1;
        }

        /// <summary>
        /// Finds the table in the chain whose join Equals oldJoin and gives that table newJoin
        /// instead. A null table or a null oldJoin returns the input as it is.
        /// </summary>
        public static SqlTable ReplaceJoin(SqlTable table, SqlJoin oldJoin, SqlJoin newJoin)
        {
            if (table == null)
                return table;
            if (oldJoin == null)
                return table;
            // Only the first match along the chain is replaced, because the search stops at this
            // point.
            if (oldJoin.Equals(table.GetJoin()))
                return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), newJoin, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
            if (table.GetJoin() != null)
            {
                SqlJoin join = table.GetJoin();
                SqlTable joinTable = join.GetTable();
                SqlTable replaced = ReplaceJoin(joinTable, oldJoin, newJoin);
                // A reference comparison detects whether anything below changed. If nothing did,
                // the original table object is returned, so callers can test for a change by
                // reference.
                if (replaced != joinTable)
                    return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), new SqlJoin(join.GetJoinType(), replaced, join.GetCondition(), join.IsEach(), join.HasOuter()), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
            }
            return table;
        }

        /// <summary>
        /// Pre-order rewrite: each node is first offered to the rewriter together with its parent,
        /// and a node the rewriter takes is returned without visiting its children. Otherwise the
        /// children are rewritten with this node as their parent. A node is rebuilt only if some
        /// child came back as a different object; otherwise the same instance is returned.
        /// </summary>
        public static SqlExpression RewriteExpression(SqlExpression expression, SqlExpression parent, ExpressionRewriter2 rewriter)
        {
            if (rewriter.ShouldRewrite(expression, parent))
                return rewriter.Rewrite(expression, parent);
            if (expression is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)expression;
                SqlExpression left = condition.GetLeft();
                SqlExpression right = condition.GetRight();
                left = RewriteExpression(left, expression, rewriter);
                right = RewriteExpression(right, expression, rewriter);
                if (left != condition.GetLeft() || right != condition.GetRight())
                    return new SqlCondition(left, condition.GetLogicOp(), right);
            }
            else if (expression is SqlConditionInSelect)
            {
                // Only the left operand of an IN-subquery test is rewritten. The subquery, the ALL
                // flag and the operator are carried over unchanged.
                SqlExpression left = ((SqlConditionInSelect)expression).GetLeft();
                SqlExpression rewritten = RewriteExpression(left, expression, rewriter);
                if (rewritten != left)
                    return new SqlConditionInSelect(rewritten, ((SqlConditionInSelect)expression).GetRightQuery(), ((SqlConditionInSelect)expression).IsAll(), ((SqlConditionInSelect)expression).GetOperator());
            }
            else if (expression is SqlConditionExists)
            {
                // The subquery of an EXISTS node is not descended into.
                if (rewriter.ShouldRewrite(expression, parent))
                    return rewriter.Rewrite(expression, parent);
            }
            else if (expression is SqlConditionNot)
            {
                SqlExpression cond = ((SqlConditionNot)expression).GetCondition();
                SqlExpression rewritten = RewriteExpression(cond, expression, rewriter);
                if (rewritten != cond)
                    return new SqlConditionNot(rewritten);
            }
            else if (expression is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)expression;
                // Both operands are rewritten, and the rebuilt comparison keeps the custom
                // operator and the escape value as well as the operator.
                SqlExpression left = RewriteExpression(criteria.GetLeft(), expression, rewriter);
                SqlExpression expr = RewriteExpression(criteria.GetRight(), expression, rewriter);
                if (left != criteria.GetLeft() || expr != criteria.GetRight())
                    return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), expr, criteria.GetEscape());
            }
            else if (expression is SqlFormulaColumn)
            {
                // Every parameter is rewritten and collected in order. The formula is rebuilt with
                // its name, alias and OVER clause only if at least one parameter changed.
                SqlFormulaColumn formula = (SqlFormulaColumn)expression;
                SqlCollection<SqlExpression> exprs = new SqlCollection<SqlExpression>();
                bool flag = false;
                IEnumerator enumerator = formula.GetParameters().GetEnumerator();
                while (enumerator.MoveNext())
                {
                    SqlExpression sqlExpression1 = (SqlExpression)enumerator.Current;
                    SqlExpression sqlExpression2 = RewriteExpression(sqlExpression1, expression, rewriter);
                    exprs.Add(sqlExpression2);
                    if (sqlExpression2 != sqlExpression1)
                        flag = true;
                }
                if (flag)
                    return new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), exprs, formula.GetOverClause());
            }
            else if (expression is SqlOperationColumn)
            {
                SqlOperationColumn operationColumn = (SqlOperationColumn)expression;
                // The wrapped operation itself is not offered to the rewriter; only its two
                // operands are, with the operation as their parent.
                SqlExpression sqlExpression = RewriteOperation((SqlOperationExpression)operationColumn.GetExpr(), expression, rewriter);
                if (sqlExpression != operationColumn.GetExpr())
                    return new SqlOperationColumn(operationColumn.GetAlias(), (SqlOperationExpression)sqlExpression);
            }
            else if (expression is SqlOperationExpression)
            {
                // A bare operation was already offered to the rewriter at the top of this call, so
                // only its operands are handled here.
                return RewriteOperation((SqlOperationExpression)expression, parent, rewriter);
            }
            return expression;
        }

        /// <summary>
        /// Rewrites both operands with the operation as their parent and returns a new operation
        /// only if either operand changed by reference.
        /// </summary>
        private static SqlExpression RewriteOperation(SqlOperationExpression operation, SqlExpression parent, ExpressionRewriter2 rewriter)
        {
            SqlExpression opereand1 = operation.GetLeft();
            SqlExpression opereand2 = operation.GetRight();
            SqlExpression sqlExpression1 = RewriteExpression(opereand1, operation, rewriter);
            SqlExpression sqlExpression2 = RewriteExpression(opereand2, operation, rewriter);
            if (sqlExpression1 != opereand1 || sqlExpression2 != opereand2)
                return new SqlOperationExpression(operation.GetOperator(), sqlExpression1, sqlExpression2);
            else
                return operation;
        }

        /// <summary>
        /// Checks neighbouring pairs in order, (0,1), (1,2) and so on, and stops at the first pair
        /// that CanJoinPair rejects. With three tables A, B and C it tests A-B and then B-C. With
        /// zero or one table there is no pair, and the result is true.
        /// </summary>
        public static bool CanJoinAll(SqlConditionNode condition, SqlCollection<SqlTable> tables)
        {
            int index = 0;
            bool flag = true;
            while (index + 1 < tables.Size())
            {
                SqlTable sqlTable1 = tables.Get(index);
                SqlTable sqlTable2 = tables.Get(++index);
                flag = CanJoinPair(condition, sqlTable1, sqlTable2);
                if (!flag)
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Decides whether condition can link two tables. An AND succeeds if either of its sides
        /// that IsColumnOnly accepts succeeds, checking the left side first. An OR or any other
        /// node gives false. A column-only comparison between two simple tables needs AliasesMatch.
        /// A simple table next to a nested-query table is accepted without checking aliases, two
        /// nested-query tables are accepted, and any other mix is rejected.
        /// </summary>
        public static bool CanJoinPair(SqlConditionNode condition, SqlTable leftTable, SqlTable rightTable)
        {
            bool flag = false;
            if (condition is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)condition;
                if (sqlCondition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And)
                {
                    SqlExpression left = sqlCondition.GetLeft();
                    SqlExpression right = sqlCondition.GetRight();
                    if (left is SqlConditionNode && IsColumnOnly((SqlConditionNode)left))
                        flag = CanJoinPair((SqlConditionNode)left, leftTable, rightTable);
                    if (!flag && right is SqlConditionNode && IsColumnOnly((SqlConditionNode)right))
                        flag = CanJoinPair((SqlConditionNode)right, leftTable, rightTable);
                }
            }
            else if (condition is SqlCriteria && IsColumnOnly(condition))
            {
                if (EvdeFen.Sql.SqlUtilities.IsSimpleTable(leftTable) && EvdeFen.Sql.SqlUtilities.IsSimpleTable(rightTable))
                    flag = AliasesMatch((SqlCriteria)condition, leftTable.GetAlias(), rightTable.GetAlias());
                else if (EvdeFen.Sql.SqlUtilities.IsSimpleTable(leftTable))
                 {
                    if (rightTable.IsNestedQueryTable())
                        flag = true;
                    }
                else if (EvdeFen.Sql.SqlUtilities.IsSimpleTable(rightTable))
                    {
                    if (leftTable.IsNestedQueryTable())
                        flag = true;
                    }
                else if (leftTable.IsNestedQueryTable() && rightTable.IsNestedQueryTable())
                    flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Both sides are cast to SqlColumn, so the criteria must compare two columns. The first
        /// branch checks the left column's table alias against leftAlias and the right column's
        /// against rightAlias. The second branch checks the swapped pairing, so either order of the
        /// two columns can match. A side with no table never matches.
        /// </summary>
        public static bool AliasesMatch(SqlCriteria criteria, string leftAlias, string rightAlias)
        {
            bool flag = false;
            SqlColumn left = (SqlColumn)criteria.GetLeft();
            SqlColumn right = (SqlColumn)criteria.GetRight();
            if (left.GetTable() != null && StringUtil2.cF(leftAlias, left.GetTable().GetAlias()) && right.GetTable() != null && StringUtil2.cF(rightAlias, right.GetTable().GetAlias()))
                flag = true;
            else if (right.GetTable() != null && StringUtil2.cF(leftAlias, right.GetTable().GetAlias()) && left.GetTable() != null && StringUtil2.cF(rightAlias, left.GetTable().GetAlias()))
                flag = true;
            return flag;
        }


        /// <summary>
        /// Reports whether a condition uses only column-to-column comparisons. A comparison needs a
        /// SqlGeneralColumn on both sides. An AND needs both of its sides, which are cast to
        /// SqlConditionNode, to pass. An OR, and any node of another type, passes without its
        /// contents being inspected.
        /// </summary>
        public static bool IsColumnOnly(SqlConditionNode condition)
        {
            bool flag = true;
            if (condition is SqlCriteria)
            {
                SqlCriteria sqlCriteria = (SqlCriteria)condition;
                SqlExpression left = sqlCriteria.GetLeft();
                SqlExpression right = sqlCriteria.GetRight();
                if (!(left is SqlGeneralColumn) || !(right is SqlGeneralColumn))
                    flag = false;
            }
            else if (condition is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)condition;
                if (EvdeFen.Sql.SqlLogicalOperator.Or == sqlCondition.GetLogicOp())
                    flag = true;
                else
                {
                    flag = IsColumnOnly((SqlConditionNode)sqlCondition.GetLeft());
                    if (flag)
                        flag = IsColumnOnly((SqlConditionNode)sqlCondition.GetRight());
                }
            }
            return flag;
        }

        /// <summary>
        /// Walks the AND tree of expression. Each comparison that is EQUAL between two
        /// SqlGeneralColumn operands that both have a table goes to joinCriteria, every other
        /// comparison goes to otherCriteria, and other node types add nothing. An OR anywhere in
        /// the walk clears joinCriteria, including entries found before it, and its sides are not
        /// examined. For a.x = b.y AND a.z &gt; 3, with both columns of the first comparison bound
        /// to tables, the lists end as [a.x = b.y] and [a.z &gt; 3].
        /// </summary>
        public static void SplitCriteria(SqlExpression expression, SqlCollection<SqlCriteria> joinCriteria, SqlCollection<SqlCriteria> otherCriteria)
        {
            if (expression is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)expression;
                if (sqlCondition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And)
                {
                    SplitCriteria(sqlCondition.GetLeft(), joinCriteria, otherCriteria);
                    SplitCriteria(sqlCondition.GetRight(), joinCriteria, otherCriteria);
                }
                else
                    joinCriteria.Clear();
            }
            if (expression is SqlCriteria)
            {
                SqlCriteria sqlCriteria = (SqlCriteria)expression;
                if (sqlCriteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL && sqlCriteria.GetLeft() is SqlGeneralColumn && ((SqlGeneralColumn)sqlCriteria.GetLeft()).GetTable() != null && sqlCriteria.GetRight() is SqlGeneralColumn && ((SqlGeneralColumn)sqlCriteria.GetRight()).GetTable() != null)
                    joinCriteria.Add((SqlCriteria)expression);
                else
                    otherCriteria.Add((SqlCriteria)expression);
            }
        }
    }
}
