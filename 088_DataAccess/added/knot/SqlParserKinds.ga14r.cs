using EvdeFen.Sql;

namespace DataAccess
{
	internal static class SqlParserKinds
	{
		// at0yz's CHECKCACHE command: the parser's statement as that kind, null for another, as 087's CacheChecker.near14.cs
		// (SqlParserCheckCacheNames) gives it where its twin CheckCacheStatement calls it.
		public static SqlCheckCacheStatement GetCheckCache(this SqlParser parser) { return parser.GetStatement() as SqlCheckCacheStatement; }

		// QueryExecutor3 asks it without the engine's namespace in scope: the engine's own SqlParserStatementKinds.GetGetDeleted.
		public static SqlGetDeletedStatement GetGetDeleted(this SqlParser parser) { return SqlParserStatementKinds.GetGetDeleted(parser); }
	}
}
