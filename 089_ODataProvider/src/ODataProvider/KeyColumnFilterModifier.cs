/*
 * Rewrites a WHERE clause so only comparisons on key columns of one table remain. Visit(SqlColumn)
 * returns null for a non-key column in the criteria clause. Visit(SqlConditionNode) drops each
 * comparison whose side came back null, collapses conditions left with one side, and can return
 * null when nothing survives. Key information comes from the column set stored under the table's
 * normalized name; a table without an entry keeps all its columns.
 */
using EvdeFen.Sql;
namespace ODataProvider
{
    internal sealed class KeyColumnFilterModifier : EvdeFen.Sql.SqlModifier
	{
		private readonly KeyValueMap<string, ColumnSet> columnSets;
		private readonly EvdeFen.Sql.SqlTable table;
        public KeyColumnFilterModifier(KeyValueMap<string, ColumnSet> columnSets, EvdeFen.Sql.SqlTable table)
		{
			this.columnSets = columnSets;
			this.table = table;
		}
        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
		{
            // Only general columns in the criteria clause are filtered. Columns elsewhere, and all
            // columns of a table missing from columnSets, go to the base visitor unchanged. An
            // unknown column is treated like a non-key column.
            if (EvdeFen.Sql.CLAUSE_TYPE.CRITERIA == this._clause && column is EvdeFen.Sql.SqlGeneralColumn)
			{
				string tableName = StringUtil.Nq(this.table.GetName());
                if (this.columnSets.ContainsKey(tableName))
				{
					EvdeFen.Sql.ColumnInfo info = this.columnSets.N(tableName).u(column.GetColumnName());
					if (info == null || !info.GetIsKey())
					{
						return null;
					}
				}
			}
			return base.Visit(column);
		}
        protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode node)
		{
            if (node is EvdeFen.Sql.SqlCondition)
			{
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
				EvdeFen.Sql.SqlExpression left = this.Visit(condition.GetLeft());
				EvdeFen.Sql.SqlExpression right = this.Visit(condition.GetRight());
				// A changed side means something below was dropped or rebuilt, so the condition is
				// rebuilt from what remains. Example: Id = 5 AND Name = 'x', with Name not a key,
				// comes back as just Id = 5. If neither side survives, the result is null.
				if (left != condition.GetLeft() || right != condition.GetRight())
				{
					if (left != null && right != null)
					{
                        return new EvdeFen.Sql.SqlCondition(left, condition.GetLogicOp(), right);
					}
					if (left != null)
					{
                        return (EvdeFen.Sql.SqlConditionNode)left;
					}
					if (right != null)
					{
                        return (EvdeFen.Sql.SqlConditionNode)right;
					}
					return null;
				}
                else if (left is EvdeFen.Sql.SqlCriteria && right is EvdeFen.Sql.SqlCriteria)
				{
					EvdeFen.Sql.SqlCriteria leftCriteria = (EvdeFen.Sql.SqlCriteria)left;
					EvdeFen.Sql.SqlCriteria rightCriteria = (EvdeFen.Sql.SqlCriteria)right;
                    if (leftCriteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && rightCriteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn)
					{
                        EvdeFen.Sql.SqlGeneralColumn leftColumn = (EvdeFen.Sql.SqlGeneralColumn)leftCriteria.GetLeft();
						EvdeFen.Sql.SqlGeneralColumn rightColumn = (EvdeFen.Sql.SqlGeneralColumn)rightCriteria.GetLeft();
						if (StringUtil.TL(leftColumn.GetColumnName(), rightColumn.GetColumnName()))
						{
							if (leftCriteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL)
							{
								return leftCriteria;
							}
							if (rightCriteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL)
							{
								return rightCriteria;
							}
						}
					}
				}
				return condition;
			}
            else if (node is EvdeFen.Sql.SqlCriteria)
			{
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
				EvdeFen.Sql.SqlExpression left = this.Visit(criteria.GetLeft());
				EvdeFen.Sql.SqlExpression right = this.Visit(criteria.GetRight());
				// If either operand changed, the comparison is rebuilt only when both operands
				// still exist. A dropped column removes the whole comparison.
				if (left != criteria.GetLeft() || right != criteria.GetRight())
				{
					if (left != null && right != null)
					{
                        return new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), right);
					}
					return null;
				}
				else
				{
					return criteria;
				}
			}
			return base.Visit(node);
		}
	}
}
