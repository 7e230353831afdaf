// The columns of a table or result as the OData driver keeps them, written from its callers: an
// ordered list of ColumnInfo found by position or by name (names compare ignoring case, as SQL
// names do). t/Size count them, g adds one (g(i) gives the name of column i), K adds several,
// S(i) and u(name) find one, y(name) tells whether one is there, d(name, alias) gives its position
// (-1 when missing); B/m tell a key column, o a nullable one, f its data type and IM/GetExtraInfo
// one of its extra infos; W(name) gives the column's own spelling of its name.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class ColumnSet {
        private readonly ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();

        public ColumnSet() { }

        public ColumnSet(ColumnInfo[] columns) { K(columns); }

        public int t() { return columns.Count; }
        public int Size() { return columns.Count; }
        /// <summary>Whether the set holds no column.</summary>
        public bool o() { return columns.Count == 0; }

        public void g(ColumnInfo column) { columns.Add(column); }
        public void K(ColumnInfo[] items) { if (items != null) columns.AddRange(items); }
        /// <summary>Puts column at position i.</summary>
        public void d(int i, ColumnInfo column) { columns[i] = column; }

        public ColumnInfo S(int i) { return columns[i]; }
        public string g(int i) { return columns[i].GetColumnName(); }
        public ColumnInfo[] N() { return columns.ToArray(); }

        /// <summary>
        /// Keeps the columns that every filter keeps (087's ColumnInfoCollection): 1001 the columns
        /// not hidden, 1002 those that are not pseudo columns (an unreadable flag drops the column),
        /// the other kinds on the catalog, schema, table or column name (see PGB).
        /// </summary>
        public void S(ItemList2<PGB> filters) {
            if (filters == null || filters.Count == 0) return;
            columns.RemoveAll(c => !filters.TrueForAll(p => Keeps(c, p)));
        }

        private static bool Keeps(ColumnInfo c, PGB p) {
            if (p.iwf == 1001) return !c.GetIsHidden();
            if (p.iwf == 1002) {
                string flag = c.GetExtraInfo("IsPseudoColumn");
                return flag == null || flag.Length == 0 || (bool.TryParse(flag, out bool pseudo) && !pseudo);
            }
            string text = p.Column == "CatalogName" ? c.GetCatalogName() : p.Column == "SchemaName" ? c.GetSchemaName() : p.Column == "TableName" ? c.GetTableName() : c.GetColumnName();
            return PGB.Matches(p.iwf, p.U, text);
        }

        public int d(string name, string alias) {
            for (int i = 0; i < columns.Count; i++) {
                if (StringUtil.TL(columns[i].GetColumnName(), name)) return i;
            }
            if (alias == null) return -1;
            for (int i = 0; i < columns.Count; i++) {
                if (StringUtil.TL(columns[i].GetColumnName(), alias)) return i;
            }
            return -1;
        }

        public ColumnInfo u(string name) {
            int i = d(name, null);
            return i < 0 ? null : columns[i];
        }

        public bool y(string name) { return d(name, null) >= 0; }
        public string W(string name) { ColumnInfo c = u(name); return c == null ? null : c.GetColumnName(); }

        public bool B(int i) { return columns[i].GetIsKey(); }
        public bool m(string name) { ColumnInfo c = u(name); return c != null && c.GetIsKey(); }
        public bool o(string name) { ColumnInfo c = u(name); return c != null && c.GetIsNullable(); }
        public int f(int i) { return columns[i].GetDataType(); }

        public string IM(int i, string info) { return columns[i].GetExtraInfo(info); }
        public string IM(string name, string info) { ColumnInfo c = u(name); return c == null ? null : c.GetExtraInfo(info); }
        public string GetExtraInfo(int i, string info) { return IM(i, info); }
    }
}
