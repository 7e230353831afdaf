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
