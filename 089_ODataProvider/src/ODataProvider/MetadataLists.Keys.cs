// The primary key and index lists of ODataConnection2's listings (GetPrimaryKeyInfos, GetIndexInfos), like their
// readable twins in 088 (PrimaryKeyInfoList, IndexInfoCollection): keys added by array (K) or one by one (g), kept
// by the listing's catalog, schema and table filters (S, the field values by those names as the index list gives
// them), and given as an array (PrimaryKeyList.m, IndexListBuilder.N). The keys keep the order they came in (Compare 0, as 088's);
// the indexes sort by catalog, schema, table and column name when the listing asks for it. Neither has item keys.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class PrimaryKeyList : ColumnInfoList<PrimaryKeyInfo> {
        public override int Compare(PrimaryKeyInfo left, PrimaryKeyInfo right) { return 0; }

        protected internal override string GetKey(PrimaryKeyInfo key) { return null; }

        protected internal override string GetFieldValue(PrimaryKeyInfo key, string fieldName) {
            if (StringUtil.TL("CatalogName", fieldName)) return key.GetCatalogName();
            if (StringUtil.TL("SchemaName", fieldName)) return key.GetSchemaName();
            return key.GetTableName();
        }

        public PrimaryKeyInfo[] m() { return O.ToArray(); }
    }

    internal sealed class IndexListBuilder : ColumnInfoList<IndexInfo> {
        public override int Compare(IndexInfo left, IndexInfo right) {
            if (left == null) return right == null ? 0 : -1;
            if (right == null) return 1;
            int n = f(left.GetCatalogName(), right.GetCatalogName());
            if (n != 0) return n;
            n = f(left.GetSchemaName(), right.GetSchemaName());
            if (n != 0) return n;
            n = f(left.GetTableName(), right.GetTableName());
            return n != 0 ? n : f(left.GetColumnName(), right.GetColumnName());
        }

        protected internal override string GetKey(IndexInfo index) { return null; }

        protected internal override string GetFieldValue(IndexInfo index, string fieldName) {
            if (StringUtil.TL("CatalogName", fieldName)) return index.GetCatalogName();
            if (StringUtil.TL("SchemaName", fieldName)) return index.GetSchemaName();
            if (StringUtil.TL("ColumnName", fieldName)) return index.GetColumnName();
            return index.GetTableName();
        }

        public new IndexInfo[] N() { return O.ToArray(); }
    }
}
