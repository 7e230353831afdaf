/*
 * Static checks on parsed query trees: whether select columns hold aggregate or window functions,
 * whether a query has several tables, whether it is a scalar aggregate query, and whether a chain
 * of joined and nested-join tables is well formed. The function checks recurse only through
 * SqlFormulaColumn parameters. The join checks walk the chain formed by GetJoin().GetTable() and
 * the nesting formed by GetNestedJoin(), and use the two private helpers at the end to find the
 * tables a join condition must name.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// 検索対象の有無の確認
    /// </summary>
    internal sealed class QueryAnalyzer
    {
        /// <summary>
        /// Returns true as soon as one column contains an aggregate; an empty collection gives
        /// false.
        /// </summary>
        public static bool HasAggregateColumn(SqlCollection<SqlColumn> c)
        {
            bool result = false;
            foreach (SqlColumn column in c)
            {
                result = ContainsAggregate(column);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only formula columns are examined. A name that IsKnownAggragation accepts gives true;
        /// otherwise each parameter is checked recursively, so an aggregate wrapped inside another
        /// function is still found. Any other expression type gives false.
        /// </summary>
        public static bool ContainsAggregate(EvdeFen.Sql.SqlExpression e)
        {
            bool result = false;

            if (e is SqlFormulaColumn)
            {
                SqlFormulaColumn col = (SqlFormulaColumn)e;
                SqlCollection<SqlExpression> parameters = col.GetParameters();
                if (!SqlUtilities.IsKnownAggragation(col.GetColumnName()))
                {
                    foreach (SqlExpression exp in parameters)
                    {
                        result = ContainsAggregate(exp);
                        if (result)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        public static bool HasWindowColumn(SqlCollection<SqlColumn> columns)
        {
            bool result = false;
            foreach (SqlColumn column in columns)
            {
                result = ContainsWindowFunction(column);
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        // OVER句が含まれるかを判定します
        public static bool ContainsWindowFunction(SqlExpression column)
        {
            bool result = false;

            if (column is SqlFormulaColumn)
            {
                SqlFormulaColumn col = (SqlFormulaColumn)column;
                var parameters = col.GetParameters();
                // Recursion works the same way as in ContainsAggregate, with IsWindowFunctions
                // deciding on the function name.
                if (!SqlUtilities.IsWindowFunctions(col.GetColumnName()))
                {
                    foreach (var exp in parameters)
                    {
                        result = ContainsWindowFunction(exp);
                        if (result)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        protected internal static bool HasMultipleTables(SqlQueryStatement stmt)
        {
            bool result = false;
            // Only select statements can count as multi-table; any other query statement gives
            // false.
            if (stmt is SqlSelectStatement && ((SqlSelectStatement)stmt).GetTables().Size() > 1)
            {
                result = true;
            }
            return result;
        }

        protected internal static bool IsScalarAggregateQuery(SqlQueryStatement stmt)
        {
            if (stmt.GetGroupBy().Size() > 0)
            {
                return false;
            }

            bool result = false;
            bool asteriskFlg = false;
            foreach (SqlColumn column in stmt.GetColumns())
            {
                if (column is SqlFormulaColumn)
                {
                    SqlFormulaColumn col = (SqlFormulaColumn)column;
                    string name = col.GetColumnName();
                    // SUM, COUNT and COUNT_BIG rule the query out at once, checked on the name
                    // after StringUtil.ax.
                    if (StringUtil.Iq("SUM", StringUtil.ax(name))
                              || StringUtil.Iq("COUNT", StringUtil.ax(name))
                              || StringUtil.Iq("COUNT_BIG", StringUtil.ax(name)))
                    {
                        return false;
                    }
                    if (EvdeFen.Sql.SqlUtilities.IsKnownAggragation(name))
                    {
                        // A known aggregate counts toward true only when its first parameter is a
                        // SqlValueExpression. Any other argument sets asteriskFlg, which forces
                        // false at the end.
                        if (col.GetParameters().Get(0) is SqlValueExpression)
                        {
                            result = true;
                        }
                        else
                        {
                            asteriskFlg = true;
                        }
                    }
                }
                else if (column is SqlConstantColumn)
                {
                    // A constant column counts only when the statement has no table or the table
                    // name NO_TABLE_QUERY_TABLE; otherwise it changes nothing.
                    if (stmt.GetTable() == null || StringUtil.Iq("NO_TABLE_QUERY_TABLE", stmt.GetTableName()))
                    {
                        result = true;
                    }
                }
                else
                {
                    // Any other column type vetoes the result.
                    asteriskFlg = true;
                }
            }

            // For example, one aggregate over a value plus one plain column sets result true and
            // also asteriskFlg, so false is returned. An empty column list also gives false.
            result = asteriskFlg == true ? false : result;

            return result;
        }

        /// <summary>
        /// Follows only the join chain, without entering nested joins, and returns true if any
        /// table along it is a nested-join table.
        /// </summary>
        protected internal static bool HasNestedJoinTable(SqlTable t)
        {
            bool result = false;
            if (t.IsNestedJoinTable())
            {
                result = true;
            }
            else if (t.HasJoin())
            {
                result = HasNestedJoinTable(t.GetJoin().GetTable());
            }
            return result;
        }

        /// <summary>
        /// A nested-join table first validates its inner chain. If the table then joins onward, the
        /// condition must name the left table (for a nested table, the last table of its inner
        /// chain) and the right table (the innermost nested table of the join target), or be null.
        /// The join type must also equal the target's own next join type, so when A joins B with
        /// one type and B joins C with another, the check at A fails.
        /// </summary>
        protected internal static bool IsJoinChainValid(SqlTable t)
        {
            bool result = false;
            if (t.IsNestedJoinTable())
            {
                result = IsJoinChainValid(t.GetNestedJoin());
            }
            else
            {
                result = true;
            }

            if (result)
            {
                if (t.HasJoin())
                {
                    SqlJoin j = t.GetJoin();
                    SqlTable left = t;
                    if (t.IsNestedJoinTable())
                    {
                        left = GetLastJoinedTable(t.GetNestedJoin());
                    }
                    SqlTable right = GetInnermostNestedTable(j.GetTable());

                    // A null condition is accepted only through the null test, because
                    // IsJoinConditionOnTables returns false for null.
                    bool conditionResult = (IsJoinConditionOnTables(j.GetCondition(), left, right) || j.GetCondition() == null);

                    bool joinResult = right.HasJoin() ? j.GetJoinType() == right.GetJoin().GetJoinType() : true;

                    if (conditionResult && joinResult)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                    if (result)
                    {
                        // Recursion moves on to the join target only when this step passed.
                        result = IsJoinChainValid(j.GetTable());
                    }
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        protected internal static bool IsJoinConditionOnTables(SqlConditionNode condition, SqlTable left, SqlTable right)
        {
            bool result = false;
            // Only a single SqlCriteria that passes CriteriaChecks.R is accepted; the casts below
            // assume both of its sides are then SqlGeneralColumn.
            if (condition is SqlCriteria && CriteriaChecks.R(condition))
            {
                SqlGeneralColumn leftColumn = (SqlGeneralColumn)((SqlCriteria)condition).GetLeft();
                SqlGeneralColumn rightColumn = (SqlGeneralColumn)((SqlCriteria)condition).GetRight();

                // The columns' tables may match the two tables by valid name or by alias, in
                // either orientation. For example, left table a, right table b and the condition
                // b.id = a.id match through the swapped patterns.
                bool pattern1 = StringUtil.Iq(left.GetValidName(), leftColumn.GetTableName()) && StringUtil.Iq(right.GetValidName(), rightColumn.GetTableName());
                bool pattern2 = StringUtil.Iq(left.GetValidName(), rightColumn.GetTableName()) && StringUtil.Iq(right.GetValidName(), leftColumn.GetTableName());
                bool pattern3 = StringUtil.Iq(left.GetAlias(), leftColumn.GetTable().GetAlias()) && StringUtil.Iq(right.GetAlias(), rightColumn.GetTable().GetAlias());
                bool pattern4 = StringUtil.Iq(left.GetAlias(), rightColumn.GetTable().GetAlias()) && StringUtil.Iq(right.GetAlias(), leftColumn.GetTable().GetAlias());

                if (pattern1 || pattern2 || pattern3 || pattern4)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// A null join gives true. Otherwise every condition along the join chain must pass
        /// CriteriaChecks.R, and the walk stops at the first failure without entering nested joins.
        /// </summary>
        protected internal static bool AreJoinConditionsValid(SqlJoin join)
        {
            bool result = true;
            if (join != null)
            {
                result = CriteriaChecks.R(join.GetCondition());
                if (result)
                {
                    result = AreJoinConditionsValid(join.GetTable().GetJoin());
                }
            }
            return result;
        }

        /// <summary>
        /// Follows GetJoin().GetTable() to the last table in the chain.
        /// </summary>
        private static SqlTable GetLastJoinedTable(SqlTable table)
        {
            SqlTable result = table;
            if (table.HasJoin())
            {
                result = GetLastJoinedTable(table.GetJoin().GetTable());
            }
            return result;
        }

        /// <summary>
        /// Follows GetNestedJoin() down to the innermost nested table; a table that is not a nested
        /// join is returned as it is.
        /// </summary>
        private static SqlTable GetInnermostNestedTable(SqlTable table)
        {
            SqlTable result = table;
            if (table.IsNestedJoinTable())
            {
                result = GetInnermostNestedTable(table.GetNestedJoin());
            }
            return result;
        }

    }
}
