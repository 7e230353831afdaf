namespace EvdeFen.Sql
{
	/// <summary>
	/// The value that a column is given (a column of a SET or VALUES list, or a named value of a select
	/// list), which the drivers' rewriters carry over when they rename or requalify a column (089's
	/// DuplicateAliasRenamer, 087/088 likewise); null for a column read from its table.
	/// </summary>
	public partial class SqlColumn
	{
		private SqlExpression valueExpr;

		public SqlExpression GetValueExpr()
		{
			return valueExpr;
		}

		protected void SetValueExpr(SqlExpression e)
		{
			valueExpr = e;
		}
	}

	public partial class SqlGeneralColumn
	{
		/// <summary>table.column (the table by its alias, else its name), or the column alone.</summary>
		public string GetFullName()
		{
			return GetTable() == null ? GetName() : GetTable().GetValueName() + "." + GetName();
		}

		public SqlGeneralColumn(SqlTable table, string name, string alias, SqlExpression valueExpr) : this(table, name, alias)
		{
			SetValueExpr(valueExpr);
		}
	}

	public partial class SqlFormulaColumn
	{
		/// <summary>The function's name as written (with its schema when one is given), as a CROSS APPLY names its table-valued function.</summary>
		public string GetFullName()
		{
			return GetName();
		}

		public SqlFormulaColumn(string name, string alias, SqlCollection<SqlExpression> parameters, SqlOverClause overClause) : this(name, alias, parameters, alias != null, overClause)
		{
		}
	}

	public static partial class SqlQueryStatementExtensions
	{
		/// <summary>SELECT * (for a union, its first query), as SqlSelectStatement.IsAsteriskQuery.</summary>
		public static bool IsAsteriskQuery(this SqlQueryStatement q)
		{
			SqlSelectUnionStatement u = q as SqlSelectUnionStatement;
			return u != null ? u.GetLeft().IsAsteriskQuery() : q is SqlSelectStatement s && s.IsAsteriskQuery();
		}
	}
}
