// ChangeCaptureAccess's table and command hooks, as 087's RealDbDataAccessBase has them, under the names the cache data accesses
// override, each name leading to the next and the last doing 087's work: the text of a table's last identity
// (BuildLastInsertIdSql, BuildMaxQuery, BuildMaxValueQuery: 087's GetIdentityValueSql, none), the flag update joined to a
// query (BuildUpdateFlagSql, BuildUpdateJoinSql, BuildUpdateStatement: 087's BuildUpdateJoin), the table of deleted rows
// (CreateTempTableWithIndex, CreateTempTable with a key list: 087's GetDeletedRowTable, none, so the query stands inline),
// DropTempTable (087's DropTable), CreateTempTable with a select (087's CreateTempTableAs; CreateTable as Oracle calls it),
// GetTableIdentifier (087's GetHashSuffix), StripTableAlias (087's TruncateTableName), the connection string built from the
// connection's properties (BuildConnectionString, GetConnectionOptions, GetDefaultCatalogName, ExecuteUnsupported: 087's
// BuildConnectionString, abstract there; none here, as the driver's and Vertica's give), the properties of a connection string
// (ParseConnectionSettings: 087's CreateConnectionProperties), a command parameter
// (ConfigureParameter, BindParameter: 087's AddParameter) and the columns a merge writes (GetMergeColumnOrder: 087's
// CreateUpdateMapping).
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal virtual string BuildLastInsertIdSql(string column, string catalog, string schema, string table) { return BuildMaxQuery(column, catalog, schema, table); }
        protected internal virtual string BuildMaxQuery(string column, string catalog, string schema, string table) { return BuildMaxValueQuery(column, catalog, schema, table); }
        protected internal virtual string BuildMaxValueQuery(string column, string catalog, string schema, string table) { return null; }

        public virtual string BuildUpdateFlagSql(SqlTable table, string column, string sql, ItemList2<string> keyColumns) { return BuildUpdateJoinSql(table, column, sql, keyColumns); }
        public virtual string BuildUpdateJoinSql(SqlTable table, string column, string sql, ItemList2<string> keyColumns) { return BuildUpdateStatement(table, column, sql, keyColumns); }

        /// <summary>"UPDATE t SET column = true FROM (sql) DR WHERE t.k = DR.k AND ...", the key columns quoted by the caller.</summary>
        public virtual string BuildUpdateStatement(SqlTable table, string column, string sql, ItemList2<string> keyColumns) {
            string name = table.GetFullName();
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.Append("UPDATE ").Append(name).Append(" SET ").Append(column).Append(" = ").Append(ConvertValue(true, 3, 0).ToString()).Append(" FROM (").Append(sql).Append(") DR WHERE ");
            for (int i = 0; i < keyColumns.Count; i++) {
                text.Append(i > 0 ? " AND " : "").Append(name).Append(".").Append(keyColumns[i]).Append(" = DR.").Append(keyColumns[i]);
            }
            return text.ToString();
        }

        public virtual SqlTable CreateTempTableWithIndex(SqlTable table, string sql, ItemList2<string> keyColumns) { return CreateTempTable(table, sql, keyColumns); }
        public virtual SqlTable CreateTempTable(SqlTable table, string sql, ItemList2<string> keyColumns) { return null; }

        public virtual void DropTempTable(SqlTable table, bool ifExists) {
            Dialect dialect = aox == null ? null : aox.GetDialect();
            SqlParser parser = new SqlParser(new SqlDropStatement(new EvdeFen.Sql.SqlTokenizer("DROP TABLE " + (ifExists ? "IF EXISTS " : "") + table.GetFullName()), dialect));
            try {
                ExecuteNonQuery(new SQLQuery(parser, 1), null, 0);
            } catch (Exception e) {
                throw new ConnectorException("[CDC Destination]", "Failed to drop table '" + table.GetFullName() + "', error: " + e.Message, e);
            }
        }

        /// <summary>"CREATE [TEMPORARY] TABLE name AS (select)", sent as written; the group-by text is for the overrides.</summary>
        public virtual void CreateTempTable(SqlTable table, string select, string groupBy, bool temporary) {
            string name = table.GetFullName();
            string text = "CREATE " + (temporary ? GetTempTableKeyword(true) : "") + " TABLE " + name + " AS (" + select + ")";
            try {
                ExecuteNonQuery(new SQLQuery(new SqlParser(text, null, StatementType.UNKNOWN), 1), null, 0);
            } catch (Exception e) {
                throw new ConnectorException("[CDC Destination]", "Failed to create the temp table, table: '" + name + "', error: " + e.Message, e);
            }
        }

        protected internal void CreateTable(SqlTable table, string select, string groupBy, bool temporary) { CreateTempTable(table, select, groupBy, temporary); }

        /// <summary>A number for temp-table names from the catalog, schema and table (stable within one process).</summary>
        public string GetTableIdentifier(string catalog, string schema, string table) {
            int hash = (catalog + "_" + schema + "_" + table).GetHashCode();
            return "" + (hash > 0 ? hash : -hash);
        }

        public virtual SqlTable StripTableAlias(SqlTable table, bool isTempTable) {
            return maxIdentifierLength > 0 ? TruncateTableName(table, maxIdentifierLength) : table;
        }

        protected internal virtual string BuildConnectionString(KeyValueMap<string, string> properties) { return GetConnectionOptions(properties); }
        protected internal virtual string GetConnectionOptions(KeyValueMap<string, string> properties) { return GetDefaultCatalogName(properties); }
        protected internal virtual string GetDefaultCatalogName(KeyValueMap<string, string> properties) { return ExecuteUnsupported(properties); }
        protected internal virtual string ExecuteUnsupported(KeyValueMap<string, string> properties) { return null; }

        /// <summary>The properties of a cache connection string (087's CreateConnectionProperties: its ParseProperties, keys in lower case).</summary>
        protected internal virtual ArgumentList ParseConnectionSettings(string connectionString) { return HashUtil.ParseConnectionString(connectionString); }

        protected internal virtual void ConfigureParameter(DbCommand command, int index, string name, int dbType, object value, int direction) { BindParameter(command, index, name, dbType, value, direction); }

        /// <summary>A parameter of the command: its value for directions 0 and 2 (null as DBNull), output for 1 and 3, in/out for 2, a
        /// RETURN_VALUE with direction 2 or 3 the return value.</summary>
        protected internal virtual void BindParameter(DbCommand command, int index, string name, int dbType, object value, int direction) {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = (System.Data.DbType)dbType;
            command.Parameters.Add(parameter);
            if (direction == 0 || direction == 2) {
                parameter.Value = value ?? DBNull.Value;
            }
            if (direction == 1 || direction == 2 || direction == 3) {
                parameter.Direction = "RETURN_VALUE".Equals(name) && (direction == 3 || direction == 2) ? System.Data.ParameterDirection.ReturnValue
                    : direction == 2 ? System.Data.ParameterDirection.InputOutput : System.Data.ParameterDirection.Output;
            }
        }

        /// <summary>For each target column its own index when the source has it, else -1; with flag 4 the excluded column is left
        /// out (flag 4 and the names as OracleDatabaseMetadata's override reads them). No column found is an error.</summary>
        public virtual int[] GetMergeColumnOrder(ColumnInfo[] sourceColumns, ColumnInfo[] targetColumns, CacheOptions options) {
            int[] order = new int[targetColumns.Length];
            for (int i = 0; i < targetColumns.Length; i++) {
                string name = targetColumns[i].GetColumnName();
                bool excluded = options.HasFlag(4) && options.ExcludedColumn != null && string.Equals(options.ExcludedColumn, name, StringComparison.OrdinalIgnoreCase);
                order[i] = !excluded && SqlTableHelper2.FindColumnIndex(sourceColumns, name, options.IgnoreCase) != -1 ? i : -1;
            }
            if (Array.TrueForAll(order, i => i == -1)) {
                throw new ConnectorException("createUpdateMapping", "All columns can not be found in source.");
            }
            return order;
        }
    }
}
