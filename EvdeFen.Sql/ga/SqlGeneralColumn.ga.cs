namespace EvdeFen.Sql
{
	public partial class SqlGeneralColumn
	{
		/// <summary>
		/// A column with its value expression whose alias is kept only when hasAlias is set, as connect's five-argument
		/// SqlFormulaColumn (088's rewriters requalify a column with its alias and value: LocalViewRewriter, ColumnBuilder).
		/// </summary>
		public SqlGeneralColumn(SqlTable table, string name, string alias, SqlExpression valueExpr, bool hasAlias) : this(table, name, hasAlias ? alias : null, valueExpr)
		{
		}
	}
}
