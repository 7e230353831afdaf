namespace EvdeFen.Sql
{
	/// <summary>The actions of a MERGE (WHEN MATCHED THEN UPDATE SET ..., WHEN NOT MATCHED THEN INSERT ..., DELETE), in
	/// their order; the clone keeps its own list of them (Connect driver, 087).</summary>
	public partial class SqlMergeStatement
	{
		private SqlCollection<SqlMergeOpSpec> mergeOpSpecs = new SqlCollection<SqlMergeOpSpec>();

		public SqlCollection<SqlMergeOpSpec> GetMergeOpSpec()
		{
			return mergeOpSpecs;
		}

		public void SetMergeOpSpec(SqlCollection<SqlMergeOpSpec> specs)
		{
			mergeOpSpecs = specs ?? new SqlCollection<SqlMergeOpSpec>();
		}

		partial void CopyMergeParts(SqlMergeStatement clone)
		{
			clone.mergeOpSpecs = new SqlCollection<SqlMergeOpSpec>();
			clone.mergeOpSpecs.AddRange(mergeOpSpecs);
		}
	}

	/// <summary>The update action of a merge: the columns it sets, each with its value.</summary>
	public class SqlMergeUpdateSpec : SqlMergeOpSpec
	{
		private readonly SqlCollection<SqlColumn> updateColumns;

		public SqlMergeUpdateSpec(SqlCollection<SqlColumn> updateColumns) : base(SqlMergeOpType.MERGE_UPDATE)
		{
			this.updateColumns = updateColumns ?? new SqlCollection<SqlColumn>();
		}

		public SqlCollection<SqlColumn> GetUpdateColumns()
		{
			return updateColumns;
		}
	}
}
