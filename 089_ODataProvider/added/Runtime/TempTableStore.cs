// A table that the OData driver holds in memory (temporary tables, results forwarded into one):
// the table, its columns (m(column) adds one, R(name) gives the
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

        // What InMemoryDataAccess, BatchOperationManager and CachedRowSource (ODataProvider.BulkRowsAndCache.cs) call:
        // a column is registered by name (u) or from a statement's column (v) when the table has none of
        // that name, as text; H counts the columns, N gives them, W maps each name to its position (null
        // until the key columns are set by P), C gives the key columns; f adds a row, o drops every row.
        private ArgumentList positions;
        private readonly ItemList2<string> keys = new ItemList2<string>();

        public void u(string name) {
            if (R(name) == -1) {
                columns.Add(new EvdeFen.Sql.ColumnInfo(name, null));
                if (positions != null) positions.S(name, columns.Count - 1);
            }
        }

        public void v(EvdeFen.Sql.SqlColumn column) { u(column.GetColumnName()); }

        public int H() { return columns.Count; }

        public EvdeFen.Sql.ColumnInfo[] N() { return columns.ToArray(); }

        public void P(ItemList2<string> keyNames) {
            keys.Clear();
            if (keyNames != null) keys.AddRange(keyNames);
            positions = new ArgumentList();
            for (int i = 0; i < columns.Count; i++) positions.S(columns[i].GetColumnName(), i);
        }

        public ArgumentList W() { return positions; }

        public ItemList2<string> C() { return keys; }

        public void f(DataRow2 row) { rows.Add(row); }

        public void o() { rows.Clear(); }
    }
}
