// StatementModifier, the normalizer of a cache statement's object names (QueryNormalization.ModifyCacheStatement),
// as 087's ObjectNameNormalizer (set up the same at the same place: the cache catalog and schema and the mask 7):
// in the FROM clause a table without a catalog or a schema takes the default one (H the catalog, f the schema;
// mask bit 4 keeps the catalog, bit 2 the schema, a part whose bit is off is dropped: S sets the mask); a table is
// made anew only when a part changed, keeping its name as its alias; a scalar sub-query is normalized the same way.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class StatementModifier : SqlModifier {
        private int replaceMask = 7;
        private string defaultCatalog;
        private string defaultSchema;

        public void H(string catalog) { defaultCatalog = catalog; }

        public void f(string schema) { defaultSchema = schema; }

        public void S(int mask) { replaceMask = mask; }

        protected override SqlTable Visit(SqlTable table) {
            if (_clause == CLAUSE_TYPE.TABLE) {
                string catalog = null;
                if ((replaceMask & 4) > 0) {
                    catalog = table.GetCatalog() ?? defaultCatalog;
                }
                string schema = null;
                if ((replaceMask & 2) > 0) {
                    schema = table.GetSchema() ?? defaultSchema;
                }
                if (!StringUtil.TL(table.GetCatalog(), catalog) || !StringUtil.TL(table.GetSchema(), schema)) {
                    table = new SqlTable(catalog, schema, table.GetName(), table.HasAlias() ? table.GetAlias() : table.GetName(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
                }
            }
            return base.Visit(table);
        }

        protected override SqlColumn Visit(SqlColumn column) {
            if (column is SqlSubQueryColumn) {
                // The sub-query is cloned and normalized; the column is replaced only when something changed.
                SqlQueryStatement query = (SqlQueryStatement)((SqlSubQueryExpression)column.GetExpr()).GetQuery().Clone();
                if (Modify(query)) {
                    column = new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(query));
                }
            }
            return base.Visit(column);
        }
    }
}
