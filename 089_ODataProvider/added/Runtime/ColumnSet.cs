// The columns of a table or result as the OData driver keeps them: an
// ordered list of ColumnInfo found by position or by name (names compare ignoring case, as SQL
// names do). t/Size count them, g adds one (g(i) gives the name of column i), K adds several,
// S(i) and u(name) find one, y(name) tells whether one is there, d(name, alias) gives its position
// (-1 when missing); B/m tell a key column, o a nullable one, f its data type and IM/GetExtraInfo
// one of its extra infos; W(name) gives the column's own spelling of its name. It is one of the
// metadata lists (ColumnInfoList, as 087's ColumnInfoCollection is a ComparableList): the listings cast it
// to its base to sort it (catalog, schema, table, column name) and filter it (S, 1001 the columns not
// hidden, 1002 those that are not pseudo columns); its own N, u, f and o hide the base's.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class ColumnSet : ColumnInfoList<ColumnInfo> {
        private ItemList2<ColumnInfo> columns { get { return O; } }

        public ColumnSet() { }

        public ColumnSet(ColumnInfo[] columns) { K(columns); }

        public int Size() { return columns.Count; }
        /// <summary>Whether the set holds no column.</summary>
        public bool o() { return columns.Count == 0; }

        /// <summary>Puts column at position i.</summary>
        public void d(int i, ColumnInfo column) { columns[i] = column; }

        public ColumnInfo S(int i) { return columns[i]; }
        public string g(int i) { return columns[i].GetColumnName(); }
        public new ColumnInfo[] N() { return columns.ToArray(); }

        public override int Compare(ColumnInfo left, ColumnInfo right) {
            if (left == null || right == null) return 0;
            int n = f(left.GetCatalogName(), right.GetCatalogName());
            if (n != 0) return n;
            n = f(left.GetSchemaName(), right.GetSchemaName());
            if (n != 0) return n;
            n = f(left.GetTableName(), right.GetTableName());
            return n != 0 ? n : f(left.GetColumnName(), right.GetColumnName());
        }

        protected internal override string GetDisplayName(ColumnInfo column) { return column == null ? null : column.GetColumnName(); }

        protected internal override string GetFieldValue(ColumnInfo column, string field) {
            switch (field) {
                case "CatalogName": return column.GetCatalogName();
                case "SchemaName": return column.GetSchemaName();
                case "ColumnName": return column.GetColumnName();
                default: return column.GetTableName();
            }
        }

        /// <summary>
        /// 1001 keeps the columns not hidden, 1002 those that are not pseudo columns (an unreadable
        /// flag drops the column), as 087's ColumnInfoCollection; the other kinds as the base.
        /// </summary>
        protected internal override bool ShouldInclude(ColumnInfo c, int kind, string value, string column) {
            if (kind == 1001) return !c.GetIsHidden();
            if (kind == 1002) {
                string flag = c.GetExtraInfo("IsPseudoColumn");
                return flag == null || flag.Length == 0 || (bool.TryParse(flag, out bool pseudo) && !pseudo);
            }
            return base.ShouldInclude(c, kind, value, column);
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

        public new ColumnInfo u(string name) {
            int i = d(name, null);
            return i < 0 ? null : columns[i];
        }

        public bool y(string name) { return d(name, null) >= 0; }
        /// <summary>Whether the set holds a column of the name or of the alias.</summary>
        public bool N(string name, string alias) { return d(name, alias) >= 0; }
        public string W(string name) { ColumnInfo c = u(name); return c == null ? null : c.GetColumnName(); }

        public bool B(int i) { return columns[i].GetIsKey(); }
        public bool m(string name) { ColumnInfo c = u(name); return c != null && c.GetIsKey(); }
        public new bool o(string name) { ColumnInfo c = u(name); return c != null && c.GetIsNullable(); }
        public new int f(int i) { return columns[i].GetDataType(); }

        public string IM(int i, string info) { return columns[i].GetExtraInfo(info); }
        public string IM(string name, string info) { ColumnInfo c = u(name); return c == null ? null : c.GetExtraInfo(info); }
        public string GetExtraInfo(int i, string info) { return IM(i, info); }
    }
}
