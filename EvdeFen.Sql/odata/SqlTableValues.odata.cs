namespace EvdeFen.Sql
{
	/// <summary>The VALUES derived table as 088's and 089's UPDATE commands make it (UpdateCommand2, UpdateCommand: an IN list
	/// of keys read as rows): its name and alias beside its rows and column names (the word partial on
	/// connect/SqlDdlStatements.cs's class).</summary>
	public partial class SqlTableValues
	{
		private readonly string name;
		private readonly string alias;

		public SqlTableValues(string name, string alias, SqlCollection<SqlExpression> values, SqlCollection<SqlExpression> columns) : this(columns, values)
		{
			this.name = name;
			this.alias = alias;
		}

		public string GetName()
		{
			return name;
		}

		public string GetAlias()
		{
			return alias;
		}
	}
}
