// SoftDeleteResultSet, the change-capture rows of a CACHE statement given a column of their own (QueryNormalization, when the
// statement captures changes with CacheOptions o and aqq: the column CacheOptions.U names, the operation column that the
// change-capture merge, Manager.cs's CdcTransfer, looks up among the staging columns), whose readable twin is 087's
// RowNumberResultSet, made at the same place of 087's CacheStatementExecutor: the source's columns and one more, an integer
// key numbering the rows (1 for the first; the number goes up with each move), after the highest source ordinal.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class SoftDeleteResultSet : IResultSet {
        private readonly IResultSet resultSet;
        private readonly string columnName;
        private ColumnInfo[] columns;
        private int rowNumber = 0;

        public SoftDeleteResultSet(IResultSet resultSet, string columnName) {
            this.resultSet = resultSet;
            this.columnName = columnName;
        }

        public bool Previous() { return resultSet.Previous(); }

        public bool Next() {
            rowNumber++;
            return resultSet.Next();
        }

        public bool Absolute(int row) { return resultSet.Absolute(row); }

        public void Close() { resultSet.Close(); }

        public ColumnInfo[] GetMetadata() {
            if (columns == null) {
                ColumnInfo[] source = resultSet.GetMetadata();
                ColumnInfo[] all = new MetaInfo[source.Length + 1];
                int ordinal = source[0].GetOrdinal();
                for (int i = 0; i < source.Length; i++) {
                    all[i] = source[i];
                    if (source[i].GetOrdinal() > ordinal) ordinal = source[i].GetOrdinal();
                }
                all[source.Length] = new MetaInfo(ordinal + 1, source[0].GetCatalogName(), source[0].GetSchemaName(), source[0].GetTableName(), source[0].GetTableName(), columnName, columnName, 11, 0, 10, 0, 0, false, false, false, false, true, true, true, "", null, null);
                columns = all;
            }
            return columns;
        }

        public object GetValue(int column) {
            return column == columns.Length - 1 ? (object)rowNumber : resultSet.GetValue(column);
        }

        public object GetValue(int column, int dataType) {
            return column == columns.Length - 1 ? (object)rowNumber : resultSet.GetValue(column, dataType);
        }

        public int GetColumnCount() { return resultSet.GetColumnCount() + 1; }

        public int GetRowsAffected() { return resultSet.GetRowsAffected(); }

        public void AddNextPageWatcher(INextPageWatcher watcher) { resultSet.AddNextPageWatcher(watcher); }
    }
}
