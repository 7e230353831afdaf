using EvdeFen.Sql;

/// <summary>
/// SqlParser.GetDialectProcessor() as a static, as 087's ProviderConnection2, 088's ProviderConnection and 089's
/// ODataConnection2 call it for the dialect a connection falls back to: the parser's default, none (null), with which
/// the engine reads and writes the standard grammar (SqlParser(sql), SqlBuilder.CreateBuilder(null)). The instance member
/// of that name (connect/SqlStatements.connect.cs) gives a parsed statement's dialect. In the global namespace, so that
/// the drivers' calls, written with or without "EvdeFen.Sql.", find it without a using.
/// </summary>
public static class SqlParserDefaults
{
	extension(SqlParser)
	{
		public static Dialect GetDialectProcessor()
		{
			return null;
		}
	}
}
