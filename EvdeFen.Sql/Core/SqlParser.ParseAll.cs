namespace EvdeFen.Sql
{
	public partial class SqlParser
	{
		/// <summary>ParseAll with the connection's dialect: 088's StatementFactory parses a batch text with the dialect it
		/// parses one statement with (the same split as ParseAll, each statement parsed by the SqlParser(string, Dialect) form).</summary>
		public static SqlParser[] ParseAll(string sql, Dialect dialect)
		{
			System.Collections.Generic.List<SqlParser> parsers = new System.Collections.Generic.List<SqlParser>();
			foreach (string statement in SplitStatements(sql ?? ""))
			{
				parsers.Add(new SqlParser(statement, dialect));
			}
			return parsers.ToArray();
		}
	}
}
