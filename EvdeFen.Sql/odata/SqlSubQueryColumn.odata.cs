namespace EvdeFen.Sql
{
	/// <summary>
	/// A sub-query column named by text (the OData driver's SubQueryColumnWrapper names it with the
	/// sub-query's SQL): isAlias tells whether that name is also the column's alias.
	/// </summary>
	public partial class SqlSubQueryColumn
	{
		public SqlSubQueryColumn(string name, bool isAlias, SqlSubQueryExpression expr) : base(name, isAlias ? name : null)
		{
			this.expr = expr;
		}
	}
}
