/*
 * In strict mode, strips WHERE-clause comparisons on this table's columns that are neither key
 * columns nor marked IsValidInWhere. A dropped column makes its whole criteria null, and a
 * condition with one null side collapses to the other side. So "Id = 1 AND Name = 'x'", with only
 * Id as a key, becomes "Id = 1". Tables missing from the column map, and non-strict mode, leave
 * everything in place.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class KeyColumnFilter: SqlModifier
	{
		private readonly VariableDictionary<string, ColumnInfoCollection> columnsByTable;

		private readonly bool strict;

		private readonly SqlTable table;

		public KeyColumnFilter(VariableDictionary<string, ColumnInfoCollection> columnsByTable, SqlTable table, bool strict)
		{
			this.columnsByTable = columnsByTable;
			this.strict = strict;
			this.table = table;
		}

		/// <summary>
		/// Returning null is the removal signal; Visit(SqlConditionNode) detects it by comparing
		/// each side with the original by reference.
		/// </summary>
		protected override SqlColumn Visit(SqlColumn column)
		{
			if (CLAUSE_TYPE.CRITERIA == _clause && column is SqlGeneralColumn)
			{
				string tableName = StringUtil2.nY(table.GetName());
				if (columnsByTable.ContainsKey(tableName))
				{
					ColumnInfo info = columnsByTable.N(tableName).GetColumnByName(column.GetColumnName());
					bool allowed = false;
					if (info != null && (info.GetIsKey() || StringUtil2.kd(info.GetExtraInfo("IsValidInWhere"), false)))
					{
						allowed = true;
					}
					if (!allowed && strict)
					{
						return null;
					}
				}
			}
			return base.Visit(column);
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			SqlConditionNode result = node;
			if (node is SqlCondition)
			{
				SqlCondition sqlCondition = (SqlCondition)node;
				SqlExpression left = Visit(sqlCondition.GetLeft());
				SqlExpression right = Visit(sqlCondition.GetRight());
				if (left != sqlCondition.GetLeft() || right != sqlCondition.GetRight())
				{
					if (left != null && right != null)
					{
						return new SqlCondition(left, sqlCondition.GetLogicOp(), right);
					}
					// When both sides are gone the result is null, which removes the condition
					// entirely.
					return (left != null) ? ((SqlConditionNode)(object)left) : ((right == null) ? null : ((SqlConditionNode)(object)right));
				}
			}
			else if (node is SqlCriteria)
			{
				SqlCriteria sqlCriteria = (SqlCriteria)node;
				SqlExpression left2 = Visit(sqlCriteria.GetLeft());
				SqlExpression right2 = Visit(sqlCriteria.GetRight());
				if (left2 != sqlCriteria.GetLeft() || right2 != sqlCriteria.GetRight())
				{
					if (left2 != null && right2 != null)
					{
						return new SqlCriteria(left2, sqlCriteria.GetOperator(), right2);
					}
					return null;
				}
			}
			else
			{
				// Other node types go to the base visitor.
				result = base.Visit(node);
			}
			return result;
		}
	}
}
