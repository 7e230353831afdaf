// The column metadata cache of a pushdown analysis (PushdownAnalyzer makes one per statement over its connection and gives
// it out as GetResolverCache; the join planner of EvdeFen.Sql.OperationPushdownImpl.cs takes it), like its readable twin,
// 088's ColumnMetaCache, which StatementOperationAnalyzer makes at the same place (GetAdapter): ResolveColumn (087's
// ColumnMetaCache.ResolveColumn, which the join plan's column reads its type by), a column node's column read from the
// connection's metadata, all of its table's columns kept by "table.column[@schema[@catalog]]" lower-cased.
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class PlanContext {
        private readonly IDataConnection2 connection;
        private readonly KeyValueMap<string, ColumnInfo> columns = new KeyValueMap<string, ColumnInfo>();

        public PlanContext(IDataConnection2 connection) {
            this.connection = connection;
        }

        /// <summary>The schema is added when the table names one, the catalog then when the table names one.</summary>
        private static string KeyOf(string table, string column, SqlTable of, string schema, string catalog) {
            StringBuilder key = new StringBuilder(table).Append('.').Append(column);
            if (!string.IsNullOrWhiteSpace(of.GetSchema())) {
                key.Append('@').Append(schema);
                if (!string.IsNullOrWhiteSpace(of.GetCatalog())) {
                    key.Append('@').Append(catalog);
                }
            }
            return key.ToString().ToLower();
        }

        /// <summary>The column of the node's table (its name is the node's GetTableName); a miss reads the whole table; null
        /// without a table, for an unknown column, or when two columns of the table share the key.</summary>
        public ColumnInfo ResolveColumn(IRowSource2 column) {
            SqlTable table = column.GetTable();
            if (table == null) {
                return null;
            }
            string key = KeyOf(table.GetName(), column.GetTableName(), table, table.GetSchema(), table.GetCatalog());
            if (columns.ContainsKey(key)) {
                return columns.N(key);
            }
            ColumnInfo result = null;
            bool found = false;
            foreach (ColumnInfo info in connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())) {
                string infoKey = KeyOf(info.GetTableName(), info.GetColumnName(), table, info.GetSchemaName(), info.GetCatalogName());
                columns.N(infoKey, info);
                if (string.Equals(infoKey, key, System.StringComparison.OrdinalIgnoreCase)) {
                    if (found) {
                        return null;
                    }
                    result = info;
                    found = true;
                }
            }
            return result;
        }
    }
}
