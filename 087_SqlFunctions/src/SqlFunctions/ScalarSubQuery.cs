/*
 * Runs a subquery whose result must be one value. HasRows accepts a result with exactly one column
 * and at most one affected row. ReadValue then takes column 0 of the first row, or the null
 * literal if there is none. It also records that column's info, which GetColumnInfo returns in
 * place of the base answer. BindTo executes the query as soon as it is bound.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ScalarSubQuery : SqlFunctions.SubQueryNode
	{
		private ColumnInfo columnInfo;

		internal ScalarSubQuery(SqlSubQueryExpression expression, string alias, ICondition condition, bool flag, IDataSession session, IQuerySettings settings) : base(expression, alias, condition, flag, true, session, settings)
		{
		}

		protected override SqlFunctions.QueryNode CreateNode(SqlSubQueryExpression expression, string alias, ICondition condition, bool flag, IDataSession session, IQuerySettings settings)
		{
			return new SqlFunctions.ScalarSubQuery(expression, alias, condition, flag, session, settings);
		}

		protected override bool HasRows(IResultSet results)
		{
			return results.GetColumnCount() == 1 && !(results.GetRowsAffected() > 1);
		}

		protected override IComparableValue ReadValue(IResultSet results)
		{
			int dataType = results.GetMetadata()[0].GetDataType();
			// Recorded before reading any row, so column info exists even when the result is
			// empty.
			this.columnInfo = CreateColumnInfo(0, dataType);
			if (!results.Next())
			{
				return LiteralValue.NullValue;
			}
			return new DataValue2(results.GetValue(0, dataType), dataType, GetBuilder().GetValueFormat());
		}

		public override void BindTo(IQueryContext context)
		{
			this.Execute();
		}

		public override ColumnInfo GetColumnInfo(int row, int column)
		{
			// Falls back to the base until ReadValue has run.
			if (this.columnInfo == null)
			{
				return base.GetColumnInfo(row, column);
			}
			return this.columnInfo;
		}
	}
}
