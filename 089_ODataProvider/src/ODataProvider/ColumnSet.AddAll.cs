// ColumnSet.AddAll, the columns of a listing appended (the sys_tablecolumns rows of each table), and
// C(name), whether the named column is read-only (UpdateCommand refuses to set it unless
// allowreadonlycolumnsinupdate is true); a column the set does not hold is not read-only.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class ColumnSet {
        public void AddAll(ColumnInfo[] items) { K(items); }

        public bool C(string name) {
            ColumnInfo column = u(name);
            return column != null && column.GetIsReadonly();
        }
    }
}

namespace ODataProvider {
    internal abstract partial class ColumnInfoList<T> {
        /// <summary>The item at index (as GetItem), which the sys_tablecolumns listing reads its columns by.</summary>
        public T Get(int index) { return GetItem(index); }
    }
}

namespace ODataProvider {
    internal sealed partial class ColumnSet {
        /// <summary>The columns of a table as a statement sees them (ODataConnection2's statement columns): with pseudoOnly
        /// its pseudo columns alone (IsPseudoColumn), else its columns with those of its pseudo columns that the
        /// statement's pseudo column set names, the rule by which sys_tablecolumns lists them.</summary>
        public ColumnSet C(string table, bool pseudoOnly, PseudoColumnSet pseudoColumns) {
            ColumnSet result = new ColumnSet();
            for (int i = 0; i < Size(); i++) {
                EvdeFen.Sql.ColumnInfo column = S(i);
                bool pseudo = StringUtil.ParseBool(column.GetExtraInfo("IsPseudoColumn"), false);
                if (pseudoOnly ? pseudo : !pseudo || (pseudoColumns != null && pseudoColumns.Matches(table, column.GetColumnName()))) {
                    result.g(column);
                }
            }
            return result;
        }
    }
}
