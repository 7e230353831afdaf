/*
 * Merge operation spec whose type is fixed to MERGE_DELETE.
 */
namespace EvdeFen.Sql {
	public class SqlMergeDeleteSpec : SqlMergeOpSpec {
		public SqlMergeDeleteSpec() : base(SqlMergeOpType.MERGE_DELETE) {
		}
	}
}
