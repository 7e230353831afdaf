// A table that the OData driver holds in memory (temporary tables, results forwarded into one),
// written from its callers: the table, its columns (m(column) adds one, R(name) gives the
// position of one, -1 when missing) and its rows (m() lists them, d(values) adds a row of values).
namespace ODataProvider {
    internal sealed class TempTableStore {
        private readonly EvdeFen.Sql.SqlTable table;
        private readonly ItemList2<EvdeFen.Sql.ColumnInfo> columns;
        private readonly ItemList2<DataRow2> rows = new ItemList2<DataRow2>();

        public TempTableStore(EvdeFen.Sql.SqlTable table, ItemList2<EvdeFen.Sql.ColumnInfo> columns) {
            this.table = table;
            this.columns = columns ?? new ItemList2<EvdeFen.Sql.ColumnInfo>();
        }

        public EvdeFen.Sql.SqlTable l() { return table; }

        public void m(EvdeFen.Sql.ColumnInfo column) { columns.Add(column); }

        public ItemList2<DataRow2> m() { return rows; }

        public void d(ObjectList values) {
            DataRow2 row = new DataRow2();
            row.Dn(values);
            row.DI(true);
            rows.Add(row);
        }

        public int R(string name) {
            for (int i = 0; i < columns.Count; i++) {
                if (StringUtil.TL(columns[i].GetColumnName(), name)) return i;
            }
            return -1;
        }
    }
}
