// Two metadata lists that ODataConnection2 makes (the other lists of the driver
// are ColumnInfoList's subclasses): CatalogList, the catalogs of a listing, found by
// name (u, -1 when missing), added one by one (g) and given as an array (R); ForeignKeyList, the foreign keys that
// a listing gathers (K adds an array, g one key, R gives them as an array).
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class CatalogList : ColumnInfoList<CatalogInfo> {
        public CatalogList(CatalogInfo[] catalogs) : base(catalogs ?? new CatalogInfo[0]) {
        }

        public override int Compare(CatalogInfo left, CatalogInfo right) {
            if (left == null) return right == null ? 0 : -1;
            if (right == null) return 1;
            return f(left.GetCatalogName(), right.GetCatalogName());
        }

        protected internal override string GetDisplayName(CatalogInfo catalog) { return catalog == null ? null : catalog.GetCatalogName(); }

        public CatalogInfo[] R() { return O.ToArray(); }
    }

    internal sealed class ForeignKeyList : ColumnInfoList<ForeignKeyInfo> {
        public override int Compare(ForeignKeyInfo left, ForeignKeyInfo right) {
            if (left == null) return right == null ? 0 : -1;
            if (right == null) return 1;
            int n = f(left.GetFkTableName(), right.GetFkTableName());
            return n != 0 ? n : f(left.GetFkColumnName(), right.GetFkColumnName());
        }

        protected internal override string GetDisplayName(ForeignKeyInfo key) { return key == null ? null : key.GetFkColumnName(); }

        public ForeignKeyInfo[] R() { return O.ToArray(); }
    }
}
