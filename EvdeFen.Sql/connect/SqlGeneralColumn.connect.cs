namespace EvdeFen.Sql
{
	public partial class SqlGeneralColumn
	{
		/// <summary>A column of a table with its value, the alias kept only when hasAlias is set (as the drivers pass
		/// the column's own HasAlias when they requalify it), like SqlFormulaColumn's hasAlias form.</summary>
		public SqlGeneralColumn(SqlTable table, string name, string alias, SqlExpression valueExpr, bool hasAlias) : this(table, name, hasAlias ? alias : null, valueExpr)
		{
		}

		/// <summary>A column of no table with its value and no alias (a column set to a value or a parameter).</summary>
		public SqlGeneralColumn(string name, SqlExpression valueExpr) : this((SqlTable)null, name, (string)null, valueExpr)
		{
		}

		/// <summary>A column of no table with its alias and value (the drivers' system-table and pass-through columns).</summary>
		public SqlGeneralColumn(string name, string alias, SqlExpression valueExpr) : this((SqlTable)null, name, alias, valueExpr)
		{
		}

		/// <summary>A column of a table with its value and no alias (a column requalified or bound to a parameter).</summary>
		public SqlGeneralColumn(SqlTable table, string name, SqlExpression valueExpr) : this(table, name, (string)null, valueExpr)
		{
		}
	}
}
