/*
 * A result set that carries only the affected-row count passed to its constructor.
 */
namespace ODataProvider {
    internal sealed class RowsAffectedResultSet : EvdeFen.Sql.ResultSetBase {
        private int rowsAffected;

        public RowsAffectedResultSet(int count) {
            rowsAffected = count;
        }

        public override int GetRowsAffected() {
            return rowsAffected;
        }
    }
}
