// HashUtil.X(connection, table, logger): the candidate time-check columns of a table that REPLICATE looks for, in order
// (ReplicateStatementExecutor takes the first the table has), like its readable twin at the same place, 088's
// ProviderHelpers.GetReplicationTimeCheckColumns with ParseColumnList: the connection's ReplicateTimeCheckColumns, then
// the ReplicationTimeCheckColumns option (the connection's, else the process's), each a list of entries separated by ','
// in connection-string form (088's ConnectionStringParser: a name may be quoted): "column" applies to every table, "[table]=col1;col2" to that table (looked up as
// catalog.schema.table, then schema.table, then table); a list with an entry for the table gives only that entry's
// columns. A list that cannot be read is logged as a warning and gives none.
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static string[] X(IDataConnection connection, SqlTable table, ILogger logger) {
            string configured = connection.GetConnectionProperty("ReplicateTimeCheckColumns") ?? "";
            string[] defaultList = connection is ODataConnection2 ? ((ODataConnection2)connection).GetStringArrayOption(DbOptions.ReplicationTimeCheckColumns) : AppConfig.i.GetConfigAsStringArray(DbOptions.ReplicationTimeCheckColumns, new string[] { "" });
            string defaults = string.Join(",", defaultList ?? new string[0]);
            string catalog = table.GetCatalog() ?? connection.GetCatalogName();
            string schema = table.GetSchema() ?? connection.GetSchemaName();
            List<string> result = new List<string>();
            try {
                result.AddRange(ParseColumnList(configured, catalog, schema, table.GetName()));
                result.AddRange(ParseColumnList(defaults, catalog, schema, table.GetName()));
            }
            catch (Exception ex) {
                if (logger != null) {
                    logger.Log(2, LogModules.z, "Warning: {0}", ex.Message);
                }
            }
            return result.ToArray();
        }

        private static List<string> ParseColumnList(string value, string catalog, string schema, string table) {
            List<string> plain = new List<string>();
            Dictionary<string, string> byTable = new Dictionary<string, string>();
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            foreach (string item in SplitEntries(value ?? "")) {
                int eq = item.IndexOf('=');
                string key = (eq < 0 ? item : item.Substring(0, eq)).Trim();
                string entry = eq < 0 ? null : item.Substring(eq + 1).Trim();
                if (key.Length > 1 && key[0] == '"' && key[key.Length - 1] == '"') {
                    key = key.Substring(1, key.Length - 2);
                }
                if (key.Length == 0) {
                    continue;
                }
                if (entry == null) {
                    plain.Add(key);
                }
                else {
                    SqlTable parsed = SqlFunctions.AliasHelper.Y(new EvdeFen.Sql.SqlTokenizer(key));
                    byTable[builder.BuildTable(new SqlTable(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName())).ToLowerInvariant()] = entry;
                }
            }
            string[] keys = {
                builder.BuildTable(new SqlTable(catalog, schema, table)).ToLowerInvariant(),
                builder.BuildTable(new SqlTable((string)null, schema, table)).ToLowerInvariant(),
                builder.BuildTable(new SqlTable(table)).ToLowerInvariant() };
            foreach (string lookup in keys) {
                string columns;
                if (byTable.TryGetValue(lookup, out columns)) {
                    return new List<string>(columns.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            return plain;
        }

        /// <summary>The entries of a list separated by ',', a quoted or bracketed name holding commas of its own.</summary>
        private static List<string> SplitEntries(string value) {
            List<string> entries = new List<string>();
            System.Text.StringBuilder current = new System.Text.StringBuilder();
            char close = '\0';
            foreach (char c in value) {
                if (close != '\0') {
                    if (c == close) close = '\0';
                }
                else if (c == '"') {
                    close = '"';
                }
                else if (c == '[') {
                    close = ']';
                }
                else if (c == ',') {
                    entries.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            entries.Add(current.ToString());
            return entries;
        }
    }
}
