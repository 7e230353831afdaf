namespace EvdeFen.Sql
{
	/// <summary>The parsed statement as the kind that 088's statement dispatch asks for (null when it is another kind).</summary>
	public static class SqlParserStatementKinds
	{
		public static SqlAlterViewStatement GetAlterView(this SqlParser parser) { return parser.GetStatement() as SqlAlterViewStatement; }
		public static SqlCreateViewStatement GetCreateView(this SqlParser parser) { return parser.GetStatement() as SqlCreateViewStatement; }
		public static SqlGetDeletedStatement GetGetDeleted(this SqlParser parser) { return parser.GetStatement() as SqlGetDeletedStatement; }
		public static SqlXmlStatement GetXml(this SqlParser parser) { return parser.GetStatement() as SqlXmlStatement; }
		public static SqlKillStatement GetKill(this SqlParser parser) { return parser.GetStatement() as SqlKillStatement; }
	}
}

namespace EvdeFen.Sql
{
	public static class SqlStatementJoins
	{
		/// <summary>Whether the statement's table is joined to another.</summary>
		public static bool IsJoinQuery(this SqlStatement statement) { return statement.GetTable() != null && statement.GetTable().GetJoin() != null; }
	}
}
