namespace EvdeFen.Sql
{
	/// <summary>
	/// An EXEC of a stored procedure, whose arguments are its columns (a named one by its column name, a positional one
	/// with none, the value as the column's value), as 088's and 089's BuildCallFromExec read it. Declaration only: nothing
	/// makes one, the engine's parser refuses EXEC/EXECUTE ("Unknown statement"), and reading it would change 087's and
	/// 090's parses too (their built EXEC branches, GetExec), so 089's EXEC paths stay unreached.
	/// </summary>
	public class SqlExecStatement : SqlStatement
	{
		private SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();

		public SqlExecStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
		}

		public override SqlCollection<SqlColumn> GetColumns()
		{
			return columns;
		}

		public override object Clone()
		{
			SqlExecStatement statement = new SqlExecStatement(dialectProcessor);
			statement.Copy(this);
			statement.columns = (SqlCollection<SqlColumn>)columns.Clone();
			return statement;
		}
	}
}
