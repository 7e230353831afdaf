namespace EvdeFen.Sql
{
	public partial class SqlParser
	{
		/// <summary>The error of a statement that could not be parsed, for parsers that keep it instead of throwing it.
		/// The engine's parser throws its error from the constructor, so a parser that was made holds none (null).</summary>
		public System.Exception failedParseException;

		public System.Exception GetFailedParseException()
		{
			return failedParseException;
		}

		public SqlCacheStatement GetCache()
		{
			return statement as SqlCacheStatement;
		}

		public SqlDropStatement GetDrop()
		{
			return statement as SqlDropStatement;
		}

		public SqlCreateTableStatement GetCreateTable()
		{
			return statement as SqlCreateTableStatement;
		}

		public SqlAlterTableStatement GetAlterTable()
		{
			return statement as SqlAlterTableStatement;
		}

		public SqlReplicateStatement GetReplicate()
		{
			return statement as SqlReplicateStatement;
		}
	}
}
