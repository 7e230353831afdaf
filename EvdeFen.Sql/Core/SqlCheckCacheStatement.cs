namespace EvdeFen.Sql
{
	/// <summary>
	/// CHECKCACHE cache table [AGAINST source table or query] [WITH REPAIR] [START/END date] [SKIP MODIFIED | SKIP DELETED]:
	/// the statement that 088's cache checker (AlterColumnDialect.cs, ExecuteCheckCache) and 087's CacheChecker run,
	/// both reading the same parts: the cache table (the statement's table), the source table and the AGAINST table (a
	/// nested query when the source is one), the date window and the REPAIR and SKIP flags. Held as SqlCacheStatement holds
	/// its parts (connect/SqlDdlStatements.cs); the engine's parser knows the statement kind (StatementType.CHECKCACHE) but
	/// makes none.
	/// </summary>
	public class SqlCheckCacheStatement : SqlStatement
	{
		private SqlTable sourceTable;
		private SqlTable againstTable;
		private SqlExpression startDate;
		private SqlExpression endDate;
		private bool withRepair;
		private bool skipModified;
		private bool skipDeleted;

		public SqlCheckCacheStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public SqlTable GetSourceTable() { return sourceTable; }
		public SqlTable GetAgainstTable() { return againstTable; }

		public SqlExpression GetStartDate() { return startDate; }
		public SqlExpression GetEndDate() { return endDate; }

		public bool IsWithRepair() { return withRepair; }
		public bool IsSkipModified() { return skipModified; }
		public bool IsSkipDeleted() { return skipDeleted; }

		public override object Clone()
		{
			SqlCheckCacheStatement s = new SqlCheckCacheStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlCheckCacheStatement o = (SqlCheckCacheStatement)obj;
			sourceTable = o.sourceTable;
			againstTable = o.againstTable;
			startDate = o.startDate;
			endDate = o.endDate;
			withRepair = o.withRepair;
			skipModified = o.skipModified;
			skipDeleted = o.skipDeleted;
		}
	}
}
