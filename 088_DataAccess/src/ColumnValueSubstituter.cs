/*
 * Rewrites a SQL tree. Each column reference whose table alias and column alias match a bound
 * column is replaced with a literal of that column's current value, and the matches are recorded
 * so a caller can tell whether every bound column was found.
 */
namespace DataAccess
{
	using EvdeFen.Sql;

	internal sealed class ColumnValueSubstituter : SqlModifier
	{
		private ItemList2<BoundColumn> columns;
		/// <summary>
		/// Has one slot for each bound-column position that Visit scans; a slot becomes 1 once that
		/// column has been substituted.
		/// </summary>
		private int[] substituted;

		public ColumnValueSubstituter(ConditionBatch conditions) : base()
		{
			this.columns = conditions.GetNodes();
			this.substituted = new int[this.columns.tG()];
		}

		protected override SqlExpression Visit(SqlExpression expression)
		{
			if (expression is SqlColumn)
			{
				SqlColumn sqlColumn = (SqlColumn)expression;
				if (sqlColumn.GetTable() != null)
				{
					// Only the first matching bound column is used. Returning the literal skips
					// base.Visit, so the replaced node is not descended into.
					for (int i = 0; i < this.columns.tG(); i++)
					{
						BoundColumn column = this.columns.yG(i);
						SqlExpression boundExpression = column.GetColumn().GetMainExpression();
						if (boundExpression is SqlColumn)
						{
							SqlColumn boundColumn = (SqlColumn)boundExpression;
							if (boundColumn.GetTable() != null)
							{
								string tableAlias = boundColumn.GetTable().GetAlias();
								string columnAlias = boundColumn.GetAlias();
								if (SqlNames.NamesEqual(tableAlias, sqlColumn.GetTable().GetAlias()) && SqlNames.NamesEqual(columnAlias, sqlColumn.GetAlias()))
								{
									IRowItem value = column.LoadValue(null);
									SqlValueExpression valueExpression = new SqlValueExpression(new SqlValue(value.GetLength(), value.GetValue(), null));
									this.substituted[i] = 1;
									return valueExpression;
								}
							}
						}
					}
				}
			}
			return base.Visit(expression);
		}

		/// <summary>
		/// True only when every bound column matched at least once; with no bound columns it
		/// returns true.
		/// </summary>
		public bool AllSubstituted()
		{
			for (int i = 0; i < this.substituted.Length; i++)
			{
				if (this.substituted[i] == 0)
				{
					return false;
				}
			}
			return true;
		}
	}
}
