// The Join rule of PushdownStrategy.CreateStrategy, whose readable twin is 088's first-commit JoinRewriter2 (the
// rule 088's CreateRewriter gives the same rank): the leading run of joins the service can run goes into a nested table,
// the first join it cannot run and what follows stay outside, joined to it; a part of an INNER join's ON condition that
// the service cannot run moves to WHERE. Under 089's names: the analyzer's GetStatement3 and GetRankedItems (088's
// GetStatement2 and GetOperations), its FindReferenceMatch, where a reference found (directly or inside an aggregate) is
// what 088 calls Contained, MakeUniqueAlias (088's GenerateAlias), and RequiresClientEvaluation, the place of 088's
// NeedsNestedQuery in the same base.
using EvdeFen.Sql;

namespace ODataProvider
{
	internal class JoinRule : DefaultRule
	{
        public JoinRule(PushdownAnalyzer analyzer)
            : base(analyzer)
        {
        }
        public override bool RequiresClientEvaluation()
        {
            return true;
        }
        protected override SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request)
        {
            SqlStatement statement = analyzer.GetStatement3();
            if (!(statement is SqlSelectStatement))
            {
                return null;
            }
            ItemList2<object> joinOperations = analyzer.GetRankedItems(OperationRank.Join);
            SqlTable table = statement.GetTable();
            if (table == null)
            {
                return null;
            }
            SqlSelectStatement result = (SqlSelectStatement)statement.Clone();
            SqlCollection<SqlJoin> joins = null;
            ItemList2<SqlConditionNode> conditions = null;
            SqlConditionNode extractedCriteria = null;
            SqlTable remainingTable = null;
            JoinType remainingJoinType = JoinType.NONE;
            SqlConditionNode remainingCondition = null;
            while (table != null && table.GetJoin() != null)
            {
                SqlJoin join = table.GetJoin();
                SqlTable nestedJoin = table.GetNestedJoin();
                table = join.GetTable();
                bool pushable = true;
                SqlConditionNode condition = join.GetCondition();
                if (joinOperations != null)
                {
                    using (ItemEnumerator<object> enumerator = joinOperations.A())
                    {
                        while (enumerator.MoveNext())
                        {
                            object operation = enumerator.get_Current();
                            if (operation != null)
                            {
                                if (operation == join || operation == condition)
                                {
                                    pushable = false;
                                    break;
                                }
                                if (nestedJoin != null)
                                {
                                    if (operation == nestedJoin || operation == nestedJoin.GetJoin())
                                    {
                                        pushable = false;
                                        break;
                                    }
                                }
                                // Only an INNER join can have part of its ON condition moved into
                                // WHERE without changing its result. For outer joins this would
                                // change which rows are null-extended.
                                if (PushdownAnalyzer.FindReferenceMatch(condition, operation) != MatchResult.None)
                                {
                                    if (join.GetJoinType() != JoinType.INNER)
                                    {
                                        pushable = false;
                                        break;
                                    }
                                    SqlConditionNode[] parts = SplitCondition(condition, operation);
                                    if (parts == null)
                                    {
                                        pushable = false;
                                        break;
                                    }
                                    // The removed parts are ANDed together and added to WHERE. The
                                    // rest of the condition stays on the join.
                                    extractedCriteria = ((extractedCriteria == null) ? parts[0] : new SqlCondition(extractedCriteria, SqlLogicalOperator.And, parts[0]));
                                    condition = parts[1];
                                }
                            }
                        }
                    }
                }
                if (!pushable)
                {
                    remainingTable = table;
                    remainingCondition = condition;
                    remainingJoinType = join.GetJoinType();
                    // Only the first non-pushable join is kept as remainingJoin. Its own table's
                    // joins go with it unchanged.
                    break;
                }
                if (joins == null)
                {
                    joins = new SqlCollection<SqlJoin>();
                }
                if (conditions == null)
                {
                    conditions = new ItemList2<SqlConditionNode>();
                }
                joins.Add(join);
                conditions.Add(condition);
            }
            if (joins == null)
            {
                return null;
            }
            SqlJoin chain = null;
            // The chain is rebuilt from the last join to the first, so each cloned table carries
            // the joins that follow it.
            for (int index = joins.Size() - 1; index >= 0; index--)
            {
                SqlTable joinedTable = CloneTableWithJoin(joins.Get(index).GetTable(), chain);
                SqlConditionNode joinCondition = conditions.VI(index);
                chain = new SqlJoin(joins.Get(index).GetJoinType(), joinedTable, joinCondition);
            }
            SqlTable baseTable = CloneTableWithJoin(result.GetTable(), chain);
            SqlJoin remainingJoin = (remainingTable == null) ? null : new SqlJoin(remainingJoinType, remainingTable, remainingCondition);
            string alias = PushdownStrategy.MakeUniqueAlias("mj1234567890");
            SqlTable wrapper = new SqlTable(null, null, alias, alias, remainingJoin, baseTable, null, null, null, null);
            result.SetTable(wrapper);
            SqlConditionNode criteria = result.GetCriteria();
            if (extractedCriteria != null)
            {
                if (criteria != null)
                {
                    result.SetCriteria(new SqlCondition(criteria, SqlLogicalOperator.And, extractedCriteria));
                }
                else
                {
                    result.SetCriteria(extractedCriteria);
                }
            }
            return result;
        }
        public static SqlTable CloneTableWithJoin(SqlTable table, SqlJoin join)
        {
            return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
        }
        /// <summary>
        /// Splits an AND tree into [operation, rest]. It returns null if any node on the path is
        /// not an AND, so OR conditions are never split.
        /// </summary>
        private SqlConditionNode[] SplitCondition(SqlConditionNode condition, object operation)
        {
            if ((object)condition is SqlCondition)
            {
                SqlCondition logical = (SqlCondition)(object)condition;
                if (logical.GetLogicOp() != SqlLogicalOperator.And)
                {
                    return null;
                }
                SqlExpression leftExpr = logical.GetLeft();
                if (!(leftExpr is SqlConditionNode))
                {
                    return null;
                }
                SqlConditionNode left = (SqlConditionNode)leftExpr;
                SqlExpression rightExpr = logical.GetRight();
                if (!(rightExpr is SqlConditionNode))
                {
                    return null;
                }
                SqlConditionNode right = (SqlConditionNode)rightExpr;
                if (left == operation)
                {
                    return new SqlConditionNode[]
                    {
                        left,
                        right
                    };
                }
                if (right == operation)
                {
                    return new SqlConditionNode[]
                    {
                        right,
                        left
                    };
                }
                if (PushdownAnalyzer.FindReferenceMatch(left, operation) != MatchResult.None)
                {
                    SqlConditionNode[] leftParts = SplitCondition(left, operation);
                    if (leftParts == null)
                    {
                        return null;
                    }
                    // The rest is rebuilt as (left remainder AND right), which keeps every other
                    // conjunct.
                    return new SqlConditionNode[]
					{
						leftParts[0],
						new SqlCondition(leftParts[1], SqlLogicalOperator.And, right)
					};
                }
                else
                {
                    if (PushdownAnalyzer.FindReferenceMatch(right, operation) != MatchResult.None)
                    {
                        SqlConditionNode[] rightParts = SplitCondition(right, operation);
                        if (rightParts == null)
                        {
                            return null;
                        }
                        return new SqlConditionNode[]
                        {
                            rightParts[0],
                            new SqlCondition(rightParts[1], SqlLogicalOperator.And, left)
                        };
                    }
                }
            }
            return null;
        }
        
	}

	/// <summary>The Where rank uses the join rewriting unchanged (088's WhereRewriter).</summary>
	internal class WhereRule : JoinRule
	{
		public WhereRule(PushdownAnalyzer analyzer)
			: base(analyzer)
		{
		}
	}
}
