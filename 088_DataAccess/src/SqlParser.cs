namespace DataAccess
{
	internal static class SqlParserCopies
	{
		// 090's ChainNames.CloneInternal: a copy of the parsed statement (SqlParser.Clone) that SqlQueryFilterBase rewrites per IN value.
		public static EvdeFen.Sql.SqlParser CloneInternal(this EvdeFen.Sql.SqlParser parser) { return (EvdeFen.Sql.SqlParser)parser.Clone(); }
	}
}
