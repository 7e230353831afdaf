namespace EvdeFen.Sql
{
	/// <summary>
	/// USE name: the statement that 087's UseStatement and 088's StatementR run (088's DataAccess.AggregatesAndModifiers.cs picks its executor by
	/// GetUseStatement), changing the catalog of a relational data access to the database named. The parser reads it
	/// (ParseUseStatement).
	/// </summary>
	public class SqlUseStatement : SqlStatement
	{
		private string databaseName;

		public SqlUseStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
		{
			// "USE"
			tokenizer.NextToken();
			databaseName = tokenizer.NextIdentifier().Value;
		}

		private SqlUseStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
		}

		public string GetDatabaseName()
		{
			return databaseName;
		}

		public override object Clone()
		{
			SqlUseStatement s = new SqlUseStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			databaseName = ((SqlUseStatement)obj).databaseName;
		}
	}

	public partial class SqlParser
	{
		public SqlUseStatement GetUseStatement()
		{
			return statement as SqlUseStatement;
		}

		static partial void ParseUseStatement(SqlToken t, SqlTokenizer tokenizer, Dialect dialect, ref SqlStatement s)
		{
			if (t.Equals("USE"))
			{
				s = new SqlUseStatement(tokenizer, dialect);
			}
		}
	}
}
