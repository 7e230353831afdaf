namespace EvdeFen.Sql
{
	public partial class SqlParser
	{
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
