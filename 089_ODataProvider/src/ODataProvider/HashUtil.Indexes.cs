// HashUtil.R, the indexes of a table whose data access reports none, which ODataConnection2's
// index listing calls; the readable twin is 088's ProviderHelpers.GetPrimaryKeyIndexes and GetIndexName:
// the table's key columns make one unique primary index, named after the table (catalog_schema_table_
// PRIMARYKEY_INDEX, upper case, dots made underscores), in ascending order, each column at its position
// in the order the columns are listed.
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static IndexInfo[] R(ODataConnection2 connection, string catalog, string schema, string table) {
            ColumnInfo[] columns = connection.GetColumnSet(catalog, schema, table).N();
            List<IndexInfo> indexes = new List<IndexInfo>();
            Dictionary<string, int> positions = new Dictionary<string, int>();
            foreach (ColumnInfo column in columns) {
                if (!column.GetIsKey()) continue;
                string name = IndexName(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), "PRIMARYKEY");
                int position = positions.TryGetValue(name, out int last) ? last + 1 : 0;
                positions[name] = position;
                indexes.Add(new IndexInfo(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), name, column.GetColumnName(), true, true, 3, "A", position, null));
            }
            return indexes.ToArray();
        }

        private static string IndexName(string catalog, string schema, string table, string column) {
            string name = (string.IsNullOrEmpty(catalog) ? "" : catalog + "_") + (string.IsNullOrEmpty(schema) ? "" : schema + "_") + table + "_" + column + "_INDEX";
            return name.ToUpper().Replace(".", "_");
        }
    }
}

namespace ODataProvider {
    internal static partial class HashUtil {
        /// <summary>The name of a column's index (GETDATASOURCEINDEX's IndexName): PRIMARYKEY for a key column, else the
        /// column's own, after its table's location (088's ProviderHelpers.GetIndexName).</summary>
        public static string WW(ColumnInfo column) {
            return IndexName(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetIsKey() ? "PRIMARYKEY" : column.GetColumnName());
        }
    }
}
