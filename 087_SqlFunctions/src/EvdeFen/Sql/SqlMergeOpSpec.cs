/*
 * Base for merge operation specs; keeps the operation type given at construction for later reads.
 */
namespace EvdeFen.Sql {
	public abstract class SqlMergeOpSpec {
		private SqlMergeOpType _mergeOpType;

		public SqlMergeOpSpec(SqlMergeOpType type) {
			this._mergeOpType = type;
		}

		public SqlMergeOpType GetMergeOpType() {
			return this._mergeOpType;
		}
	}
}
