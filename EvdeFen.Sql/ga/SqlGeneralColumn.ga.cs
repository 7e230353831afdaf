namespace EvdeFen.Sql
{
	public partial class SqlGeneralColumn
	{
		/// <summary>
		/// A column with its alias and value expression (088's rewriters requalify a column this way: LocalViewRewriter,
		/// ColumnBuilder). The flag is whether the alias was written as such (ColumnBuilder: "aliases set here are always
		/// marked as quoted"; LocalViewRewriter passes HasAlias()); the core keeps no such mark, so it is not used.
		/// </summary>
		public SqlGeneralColumn(SqlTable table, string name, string alias, SqlExpression valueExpr, bool aliasWritten) : this(table, name, alias, valueExpr)
		{
		}
	}
}
