/*
 * Sub-query that yields the single value of its first column instead of a row-exists flag; whether
 * it is a root source is fixed at construction.
 */
namespace DataAccess
{
	using EvdeFen.Sql;
	using System;

	internal sealed class ScalarSubQueryStatement : SubQueryStatement
	{
		private bool isRootSource;

		public ScalarSubQueryStatement(bool isRootSource, ItemList2<BoundColumn> columns, SqlSubQueryExpression subQuery, string alias, BoundaryEvaluator parent, bool flag, QueryContext context, IQueryContext queryContext) : base(columns, subQuery, alias, parent, flag, context, queryContext)
		{
			this.isRootSource = isRootSource;
		}

		protected override QueryExpressionBase CreateSubQueryCopy(SqlSubQueryExpression subQuery, string alias, BoundaryEvaluator parent, bool flag, QueryContext context, IQueryContext queryContext)
		{
			// The copy keeps the flag and gets a new list holding the same bound columns.
			return new ScalarSubQueryStatement(this.isRootSource, this.CopyInnerStatements(), subQuery, alias, parent, flag, context, queryContext);
		}

		protected override IRowItem ReadResult(IResultSet result)
		{
			TypedValue value;
			// No rows gives ConstantOperand.Null, and one row gives its first column typed by the
			// metadata. A second row throws with the rendered sub-query text; for example, a
			// sub-query that returns 5 and then 7 throws after reading 5.
			if (result.Next())
			{
				value = new TypedValue(result.GetValue(0), result.GetMetadata()[0].GetDataType(), this.GetContext().IsCorrelated());
			}
			else
			{
				value = ConstantOperand.Null;
			}
			if (result.Next())
			{
				throw new Exception(string.Concat("Sub-query result cannot be a set of rows: ", SqlBuilder.CreateBuilder().BuildExpr(this.GetMainExpression())));
			}
			return value;
		}

		public override bool IsRootSource()
		{
			return this.isRootSource;
		}
	}
}
