// The tables of a metadata listing (ODataConnection2 gathers the tables of each catalog and schema
// in one, sorts them when the listing asks for it, and gives them as an array), as the other
// metadata lists hold theirs: sorted by catalog, schema and table name, ignoring case, and found by
// the table name.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class TableInfoList : ColumnInfoList<TableInfo> {
        public TableInfoList() {
        }

        public TableInfoList(TableInfo[] tables) : base(tables ?? new TableInfo[0]) {
        }

        public override int Compare(TableInfo left, TableInfo right) {
            if (left == null) return right == null ? 0 : -1;
            if (right == null) return 1;
            int n = f(left.GetCatalogName(), right.GetCatalogName());
            if (n != 0) return n;
            n = f(left.GetSchemaName(), right.GetSchemaName());
            if (n != 0) return n;
            return f(left.GetTableName(), right.GetTableName());
        }

        protected internal override string GetDisplayName(TableInfo table) {
            return table == null ? null : table.GetTableName();
        }

        /// <summary>
        /// 1001 keeps the tables not hidden; a table name filter also keeps a table whose internal
        /// name passes it (087's TableInfoCollection).
        /// </summary>
        protected internal override bool ShouldInclude(TableInfo table, int kind, string value, string column) {
            if (kind == 1001) return !table.GetIsHidden();
            if (column == "TableName") {
                string internalName = table.GetExtraInfo("InternalTableName");
                if (!string.IsNullOrEmpty(internalName) && PGB.Matches(kind, value, internalName)) return true;
            }
            return base.ShouldInclude(table, kind, value, column);
        }

        protected internal override string GetFieldValue(TableInfo table, string column) {
            switch (column) {
                case "CatalogName": return table.GetCatalogName();
                case "SchemaName": return table.GetSchemaName();
                case "TableType": return table.GetTableType();
                default: return table.GetTableName();
            }
        }

        /// <summary>Adds the tables of another list (087's AddCollection).</summary>
        public void u(TableInfoList other) { O.AddRange(other.O); }

        /// <summary>Puts table at position i.</summary>
        public void d(int i, TableInfo table) { O[i] = table; }

        /// <summary>The list's tables, in its order.</summary>
        public ItemList2<TableInfo> S() { return O; }

        /// <summary>The position of the first table of the catalog, schema and name (compared as Compare does), -1 when none (087's FindTableIndex).</summary>
        public int N(string catalog, string schema, string table) {
            for (int i = 0; i < O.Count; i++) {
                TableInfo t = O[i];
                if (t != null && f(catalog, t.GetCatalogName()) == 0 && f(schema, t.GetSchemaName()) == 0 && f(table, t.GetTableName()) == 0) return i;
            }
            return -1;
        }

        /// <summary>The tables as an array, in the list's order.</summary>
        public new TableInfo[] N() {
            return O.ToArray();
        }
    }
}
