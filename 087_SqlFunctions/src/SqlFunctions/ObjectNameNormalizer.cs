/*
 * Query visitor that works on tables in the table clause. It fills a missing catalog and schema
 * from defaults, can truncate table names, and rebuilds a table only when a part changed. Subquery
 * columns are cloned and run through Modify so their tables are normalized the same way.
 */
using EvdeFen.Sql;
using SqlFunctions;
namespace SqlFunctions {
    internal sealed class ObjectNameNormalizer: SqlModifier {
        private int maxNameLength;
        /// <summary>
        /// Bit 4 keeps or defaults the catalog and bit 2 the schema; a cleared bit sets that part
        /// to null. The default of 7 sets both bits.
        /// </summary>
        private int replaceMask;
        private string defaultCatalog;
        private string defaultSchema;
        public ObjectNameNormalizer() {
            this.maxNameLength = -1;
            replaceMask = 7;

            defaultCatalog = null;
            this.defaultSchema = null;
        }
        public void SetReplaceMask(int mask) {
            replaceMask = mask;
        }
        public void SetDefaultCatalog(string catalog) {
            defaultCatalog = catalog;
        }
        public void SetDefaultSchema(string schema) {
            this.defaultSchema = schema;
        }
        protected override SqlTable Visit(SqlTable table) {
            // Tables seen in other clauses pass through unchanged.
            if(_clause == CLAUSE_TYPE.TABLE) {
                string @catalog = null;
                string cat = table.GetCatalog();
                if((replaceMask & 4) > 0) {
                    @catalog = cat;
                    if(@catalog == null) {
                        @catalog = defaultCatalog;
                    }
                }
                string @schema = null;
                string sch = table.GetSchema();
                if((replaceMask & 2) > 0) {
                    @schema = sch;
					if(@schema == null) {
						@schema = defaultSchema;
					}
                }
				string name = table.GetName();
				string name2 = name;
				// A maxNameLength of zero or less, as the constructor sets, turns truncation off.
				if(maxNameLength > 0 && name2 != null && name2.Length > maxNameLength) {
					name2 = StringHelper.e(name2, 0, maxNameLength);
				}
				bool res = false;

                if(!StringUtil2.ch(cat, @catalog) || !StringUtil2.ch(sch, @schema) || !StringUtil2.ch(name, name2)) {
                    res = true;
                }

                if(res) {
                    // Keeps an existing alias, or otherwise uses the original name as the alias.
                    table = new SqlTable(@catalog, @schema, name2, table.HasAlias() ? table.GetAlias() : name, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
                }
            }
            return base.Visit(table);
        }
        protected override SqlColumn Visit(SqlColumn column) {
            if(column is SqlSubQueryColumn) {
                SqlQueryStatement q = (SqlQueryStatement) ((SqlSubQueryExpression) column.GetExpr()).GetQuery().Clone();
                // The clone replaces the subquery only when Modify reports a change.
                if(Modify(q)) {
                    column = new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(q));
                }
            }

            return base.Visit(column);
        }
    }
}
