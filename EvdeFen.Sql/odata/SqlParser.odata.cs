namespace EvdeFen.Sql
{
	/// <summary>
	/// Parse with a dialect (089's AdoConnection parses its schema queries so, with none: the engine's own).
	/// </summary>
	public partial class SqlParser
	{
		public static SqlParser Parse(string sql, Dialect dialect)
		{
			return new SqlParser(sql, dialect);
		}
	}
}
