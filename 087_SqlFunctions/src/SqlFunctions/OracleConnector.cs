/*
 * Adapts a generic relational data-access base to an Oracle database. It answers metadata requests
 * for catalogs, schemas, tables, synonyms, columns, keys and procedures from ADO.NET schema
 * collections and data-dictionary queries, and it builds Oracle SQL for paging, MERGE,
 * history-style sync updates and temp tables. Names passed in are cut to MaxIdentifierLength,
 * which OpenConnection caps at 30, and are upper-cased while the rebuild options say identifiers
 * are stored upper case, which is the default from CreateRebuildOptions. GetColumns sets
 * identityColumnName before ReadColumns so that ReadColumnInfo can flag that column. Writes are
 * bracketed by PreWrite, which records a table's indexes and primary key in disabledIndexes and
 * disables them, and PostWrite, which enables them again; both are skipped for tables made by
 * CreateTempTable. Values read back are converted per type code, and very wide decimals are
 * decoded from the provider's binary form by ParseOracleDecimal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using System.Data.Common;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using EvdeFen.Sql;

namespace SqlFunctions {
    internal class OracleConnector : RealDbDataAccessBase {
        /// <summary>
        /// Column name that GetIdentityColumnName found for the table most recently passed to
        /// GetColumns. ReadColumnInfo marks a column as identity when its name equals this,
        /// ignoring case. It is null when that table has no primary key constraint.
        /// </summary>
        private string identityColumnName;
        /// <summary>
        /// Provider name given at construction. CreateDialect looks the data provider up by it.
        /// </summary>
        private string providerName;
        /// <summary>
        /// Names of temp tables created by CreateTempTable, stored after unquoting, truncation and
        /// case adjustment. The list is created on first use. PreWrite and PostWrite skip these
        /// tables, and MergeRows truncates a source whose name is listed here.
        /// </summary>
        private ItemList<String> tempTableNames;
        /// <summary>
        /// Set once CreateTempTable has created any table, and not cleared afterward. Together with
        /// tempTableNames it decides whether PreWrite and PostWrite skip a table.
        /// </summary>
        private bool tempTableCreated;
        /// <summary>
        /// Indexes and primary keys disabled by PreWrite and waiting for PostWrite. Each
        /// ParameterSet holds the truncated table name in Name, the index or constraint name in
        /// Kind and the constraint type in Value; "P" marks a primary key.
        /// </summary>
        private TypedList<ParameterSet> disabledIndexes = new TypedList<ParameterSet>();
        public OracleConnector(IDataConnection connection, string providerName) : base(connection) {
            this.providerName = providerName;
        }

        /// <summary>
        /// Starts from the base settings, then sets the supported types, read-only mode and strict
        /// mode. The result is also stored in Capabilities, so later reads of that property see the
        /// same object.
        /// </summary>
        public override ProviderOptions ConfigureSettings() {
            Capabilities = base.ConfigureSettings();
            Capabilities.SupportedTypes = new string[] { "host", "service_name" };
            Capabilities.IsReadOnly = true;
            Capabilities.IsStrict = true;
            return Capabilities;
        }

        /// <summary>
        /// Reports the single fixed catalog EvdeFen with no further detail. EnsureConnected still
        /// runs first, even though nothing is read from the server here.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            EnsureConnected();
            LogQuery("Invoking getCatalogs()", RealDbDataAccessBase.DebugLogLevel);
            LogQuery("Single Catalog:EvdeFen", RealDbDataAccessBase.DebugLogLevel);
            return new CatalogInfo[] { new CatalogInfo("EvdeFen", null) };
        }

        /// <summary>
        /// Lists every user in the connection's Users schema collection as a schema of the EvdeFen
        /// catalog. A null catalog matches, and so does EvdeFen in any case. Any other catalog
        /// returns an empty array without a server call. The catalog may already have been
        /// upper-cased, so the comparison has to ignore case.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog) {
            EnsureConnected();
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            LogQuery(StringUtil2.Format("Invoking getSchemas({0})", new string[] { catalog }), RealDbDataAccessBase.DebugLogLevel);
            if (catalog != null && !StringUtil2.EqualsIgnoreCase(catalog, "EvdeFen")) {
                return new SchemaInfo[0];
            }
            DataTable users = this.Connection.GetSchema("Users");
            SchemaInfo[] schemas = new SchemaInfo[users.Rows.Count];
            for (int i = 0; i < users.Rows.Count; i++) {
                DataRow row = users.Rows[i];
                // Name is read with as string, so a DBNull or non-string value gives a schema with
                // a null name instead of an exception.
                schemas[i] = new SchemaInfo("EvdeFen", row["Name"] as string, null);
            }
            return schemas;
        }
        /// <summary>
        /// Only normalizes the names before the base lookup. Catalog and schema are upper-cased
        /// when identifiers are stored upper case. The table is first cut to MaxIdentifierLength
        /// and then upper-cased, the same order CreateTempTable uses when naming tables.
        /// </summary>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            table = RealDbDataAccessBase.TruncateName(table, this.MaxIdentifierLength);
            table = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(table) : table;
            return base.GetIndexes(catalog, schema, table);
        }
        /// <summary>
        /// Normalizes names as GetIndexes does, then reads the Columns schema collection filtered
        /// by schema and table. ReadColumns and ReadColumnInfo turn each row into a ColumnInfo.
        /// When no columns come back, the name is tried as a synonym, and its target's columns are
        /// returned under the synonym's name.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            EnsureConnected();
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            table = RealDbDataAccessBase.TruncateName(table, this.MaxIdentifierLength);
            table = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(table) : table;
            // This must run before ReadColumns, because ReadColumnInfo compares every column
            // against identityColumnName and the field must hold this table's value. A later
            // synonym fallback calls GetColumns again and leaves the field set for the synonym's
            // target.
            this.identityColumnName = this.GetIdentityColumnName(table);
            if (this.MaxIdentifierLength > 0 && table != null && table.Length > this.MaxIdentifierLength) {
                table = StringHelper.Substring(table, 0, this.MaxIdentifierLength);
            }
            LogQuery(StringUtil2.Format("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), RealDbDataAccessBase.DebugLogLevel);
            // These key names drive ReadColumnInfo's key flag. An empty or null table name gives
            // an empty list without a query.
            ItemList<String> keyNames = this.GetPrimaryKeyNames(catalog, schema, table);
            DataRowCursor cursor = new DataRowCursor(this.Connection.GetSchema("Columns", new string[] { schema, table }));
            ColumnInfo[] columns = this.ReadColumns(cursor, keyNames, catalog, schema, table);
            // Example: a synonym S in schema A that points at table T in schema B returns B.T's
            // columns relabelled as A.S.
            if (columns == null || columns.Length == 0) {
                return this.GetSynonymColumns(catalog, schema, table);
            }
            return columns;
        }
        /// <summary>
        /// Queries the data dictionary directly instead of a schema collection. :1 is the
        /// normalized table name and :2 is an owner pattern compared with LIKE, with '/' as the
        /// escape character. A null schema becomes "%", which matches every owner. Rows are ordered
        /// by column name, not key position, and ReadPrimaryKeyInfo maps them by the aliases in the
        /// select list.
        /// </summary>
        public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            table = RealDbDataAccessBase.TruncateName(table, this.MaxIdentifierLength);
            table = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(table) : table;
            String sql = "SELECT NULL AS table_cat,\n       c.owner AS table_schem,\n       c.table_name,\n       c.column_name,\n       c.position AS key_seq,\n       c.constraint_name AS pk_name\nFROM all_cons_columns c, all_constraints k\nWHERE k.constraint_type = 'P'\n  AND k.table_name = :1\n  AND k.owner like :2 escape '/'\n  AND k.constraint_name = c.constraint_name \n  AND k.table_name = c.table_name \n  AND k.owner = c.owner \nORDER BY column_name\n";
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("1", table));
            parameters.Add(new QueryParameter("2", schema == null ? "%" : schema));
            DataRowCursor cursor = ExecuteSimpleQuery(sql, parameters);
            return this.ReadPrimaryKeys(cursor, catalog, schema);
        }
        /// <summary>
        /// With direction 2 the table is treated as the referenced primary-key side, giving the
        /// foreign keys that point at it. Any other direction treats it as the referencing side,
        /// giving the keys it holds. Only the filters for the side that is set are appended, each
        /// with its own placeholder.
        /// </summary>
        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction) {
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            table = RealDbDataAccessBase.TruncateName(table, this.MaxIdentifierLength);
            table = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(table) : table;
            String pkSchema = null;
            String pkTable = null;
            String fkSchema = null;
            String fkTable = null;
            if (direction == 2) {
                pkSchema = schema;
                pkTable = table;
            } else {
                fkSchema = schema;
                fkTable = table;
            }
            // Joins each referential constraint f to the primary key p it references and pairs
            // their columns by position, so a composite key yields one row per column with key_seq
            // as its position. delete_rule maps CASCADE to 0, SET NULL to 2 and anything else to
            // 1. Deferrability maps DEFERRABLE to 5, DEFERRED to 6 and NOT DEFERRABLE to 7. Rows
            // are sorted by the side that was not filtered; for direction 2 that is the
            // referencing schema, table and key_seq.
            String sql = "SELECT NULL AS pktable_cat,       p.owner as pktable_schem,       p.table_name as pktable_name,       pc.column_name as pkcolumn_name,       NULL as fktable_cat,       f.owner as fktable_schem,       f.table_name as fktable_name,       fc.column_name as fkcolumn_name,       fc.position as key_seq,       NULL as update_rule,       decode (f.delete_rule, 'CASCADE', 0, 'SET NULL', 2, 1) as delete_rule,       f.constraint_name as fk_name,       p.constraint_name as pk_name,       decode(f.deferrable,       'DEFERRABLE',5      ,'NOT DEFERRABLE',7      , 'DEFERRED', 6      ) deferrability       FROM all_cons_columns pc, all_constraints p,      all_cons_columns fc, all_constraints f WHERE 1 = 1" + (pkTable != null ? "  AND p.table_name = :1" : "") + (fkTable != null ? "  AND f.table_name = :2" : "") + (pkSchema != null ? "  AND p.owner = :3" : "") + (fkSchema != null ? "  AND f.owner = :4" : "") + "  AND f.constraint_type = 'R'  AND p.owner = f.r_owner  AND p.constraint_name = f.r_constraint_name  AND p.constraint_type = 'P'  AND pc.owner = p.owner  AND pc.constraint_name = p.constraint_name  AND pc.table_name = p.table_name  AND fc.owner = f.owner  AND fc.constraint_name = f.constraint_name  AND fc.table_name = f.table_name  AND fc.position = pc.position" + (fkTable == null ? " ORDER BY fktable_schem, fktable_name, key_seq" : " ORDER BY pktable_schem, pktable_name, key_seq");
            QueryParameterCollection parameters = new QueryParameterCollection();
            // Parameters are added in the same :1 to :4 order as their placeholders appear in the
            // text. A null table or schema adds neither its filter nor its parameter, so the two
            // lists stay in step.
            if (pkTable != null) {
                parameters.Add(new QueryParameter("1", pkTable));
            }
            if (fkTable != null) {
                parameters.Add(new QueryParameter("2", fkTable));
            }
            if (pkSchema != null) {
                parameters.Add(new QueryParameter("3", pkSchema));
            }
            if (fkSchema != null) {
                parameters.Add(new QueryParameter("4", fkSchema));
            }
            DataRowCursor cursor = ExecuteSimpleQuery(sql, parameters);
            return this.ReadForeignKeys(cursor, catalog, schema);
        }

        /// <summary>
        /// Reads the Procedures schema collection filtered by schema and procedure name. The
        /// catalog is used only in the log line, and every result reports the EvdeFen catalog.
        /// Catalog and schema are case-adjusted, but the procedure name is passed as given. OWNER
        /// and OBJECT_NAME are cast straight to string, so a DBNull in either throws an
        /// InvalidCastException.
        /// </summary>
        public override SpInfo[] GetProcedures(String catalog, String schema, String procedure) {
            EnsureConnected();
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            LogQuery(StringUtil2.Format("Invoking getProcedures({0}, {1})", new string[] { catalog, schema }), RealDbDataAccessBase.DebugLogLevel);
            DataTable procedures = this.Connection.GetSchema("Procedures", new string[] { schema, procedure });
            SpInfo[] result = new SpInfo[procedures.Rows.Count];
            for (int i = 0; i < procedures.Rows.Count; i++) {
                DataRow row = procedures.Rows[i];
                result[i] = new SpInfo("EvdeFen", (String)row["OWNER"], (String)row["OBJECT_NAME"], (String)null, (String)null, (IList<String>)null);
                LogQuery(StringUtil2.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[] { result[i].GetCatalogName(), result[i].GetSchemaName(), result[i].GetProcedureName() }), RealDbDataAccessBase.DebugLogLevel);
            }
            LogQuery("Success getProcedures. Count:" + result.Length, RealDbDataAccessBase.DebugLogLevel);
            return result;
        }
        /// <summary>
        /// Returns one SpParameterInfo per row of the ProcedureParameters collection, with schema
        /// and procedure upper-cased when identifiers are stored upper case. Missing values get
        /// fallbacks: DATA_LENGTH becomes 2000 and RADIX becomes 0. ARGUMENT_NAME may stay null.
        /// </summary>
        public override SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure) {
            EnsureConnected();
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            procedure = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(procedure) : procedure;
            LogQuery(StringUtil2.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, procedure }), RealDbDataAccessBase.DebugLogLevel);
            DataTable parameters = this.Connection.GetSchema("ProcedureParameters", new string[] { schema, procedure });
            SpParameterInfo[] result = new SpParameterInfo[parameters.Rows.Count];
            for (int i = 0; i < parameters.Rows.Count; i++) {
                DataRow row = parameters.Rows[i];
                string catalogName = "EvdeFen";
                string owner = (String)row["OWNER"];
                string procedureName = (String)row["OBJECT_NAME"];
                string argumentName = row["ARGUMENT_NAME"] as string;
                // A missing DATA_TYPE becomes "" because GetTypeCodeByName calls ToUpper on its
                // argument and would throw on null.
                int typeCode = this.GetTypeCodeByName((row["DATA_TYPE"] as string) ?? "");
                int length = row["DATA_LENGTH"] == DBNull.Value ? 2000 : Convert.ToInt32(row["DATA_LENGTH"]);
                int direction = this.ParseParameterDirection((String)row["IN_OUT"]);
                int radix = row["RADIX"] == DBNull.Value ? 0 : Convert.ToInt32(row["RADIX"]);
                // The display name joins catalog, owner, procedure and argument as bracketed
                // parts, with @ before the argument. For owner S, procedure P and argument X it is
                // [EvdeFen].[S].[P].[@X]. Precision comes from DataTypeSizing using the resolved
                // type code and length.
                result[i] = new SpParameterInfo(Convert.ToInt32(row["POSITION"]), StringUtil2.Format("[{0}].[{1}].[{2}].[@{3}]", new string[] { catalogName, owner, procedureName, argumentName }), catalogName, owner, procedureName, argumentName, direction, typeCode, length, DataTypeSizing.GetPrecision(typeCode, length), radix, false, false, RealDbDataAccessBase.GetTypeNameByCode(typeCode), null, null);
                LogQuery(StringUtil2.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", new string[] { result[i].GetProcedureName(), result[i].GetParameterName(), result[i].GetDataTypeName(), result[i].GetDataType() + "" }), RealDbDataAccessBase.DebugLogLevel);
            }
            LogQuery("Success getProcedureParameters. Count:" + result.Length, RealDbDataAccessBase.DebugLogLevel);
            return result;
        }

        /// <summary>
        /// Finds the table's primary key constraint name in the PrimaryKeys schema collection, then
        /// lists that constraint's columns from ALL_CONS_COLUMNS through ReadPrimaryKeyNames. An
        /// empty or null table returns an empty list before connecting. A table without a named
        /// constraint also gives an empty list.
        /// </summary>
        internal override ItemList<String> GetPrimaryKeyNames(String catalog, String schema, String table) {
            LogQuery(StringUtil2.Format("Invoking GetPrimaryKeysInternal({0}, {1}, {2})", new string[] { catalog, schema, table }), RealDbDataAccessBase.DebugLogLevel);
            ItemList<String> empty = new ItemList<String>();
            if (StringUtil2.IsNullOrEmpty(table)) {
                return empty;
            }
            EnsureConnected();
            DataRowCursor constraints = new DataRowCursor(this.Connection.GetSchema("PrimaryKeys", new string[] { schema, table }));
            // Each filter appears as name=:X or :Y is null, so binding null turns that filter off.
            // Both parameters of a pair hold the same value, so a null schema matches any owner.
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("OWNER1", schema));
            parameters.Add(new QueryParameter("OWNER2", schema));
            parameters.Add(new QueryParameter("TABLE_NAME1", table));
            parameters.Add(new QueryParameter("TABLE_NAME2", table));
            parameters.Add(new QueryParameter("CONSTRAINT_NAME1", null));
            parameters.Add(new QueryParameter("CONSTRAINT_NAME2", null));
            // Only the first row with a non-empty constraint name is used. parameters[4] and [5]
            // are the constraint pair added above, so reordering the Add calls would bind the name
            // to the wrong placeholders.
            while (constraints.ReadNext()) {
                String constraintName = constraints.GetString("CONSTRAINT_NAME");
                if (!StringUtil2.IsNullOrEmpty(constraintName)) {
                    parameters[4].SetValue(constraintName);
                    parameters[5].SetValue(constraintName);
                    return this.ReadPrimaryKeyNames(ExecuteSimpleQuery("select * from ALL_CONS_COLUMNS where (OWNER=:OWNER1 or :OWNER2 is null) and (TABLE_NAME=:TABLE_NAME1 or :TABLE_NAME2 is null) and (CONSTRAINT_NAME=:CONSTRAINT_NAME1 or :CONSTRAINT_NAME2 is null)", parameters), catalog, schema, table);
                }
            }
            return new ItemList<String>();
        }

        /// <summary>
        /// Works on a clone, so the caller's options keep their flags. When parse flag 1 and
        /// validation flag 32 are both set, flag 32 is cleared on the copy and an info line reports
        /// that column type alteration is disabled. The base then runs with the copy.
        /// </summary>
        public override ValidationResult ApplyColumnTypeChanges(IResultSet resultSet, SqlTable table, ParseOptions options) {
            ParseOptions copy = options.Clone();
            if (copy.HasParseFlag(1) && copy.HasValidationFlag(32)) {
                copy.validationFlags &= ~32;
                this.WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + this.GetConnectionTag() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
            }
            return base.ApplyColumnTypeChanges(resultSet, table, copy);
        }
        /// <summary>
        /// Merges source into target with a single MERGE statement keyed on the target's key
        /// columns. The column list comes from GetColumns on the target, so the source must offer
        /// every target column under the same name. Which columns are keys is decided by
        /// TableOperations.IsKeyColumn with the given options.
        /// </summary>
        public override void MergeRows(SqlTable source, SqlTable target, ParseOptions options) {
            // Throws before any SQL is built when IsServerVersionCompatible reports false.
            if (!this.IsServerVersionCompatible()) {
                throw new KeyFormatException(ProviderMessages.GetMessage("The merge operation is not supported in {0} data base.", new Object[] { GetProviderName() }));
            }
            ColumnInfo[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());
            ItemList<String> columnNames = new ItemList<String>();
            ItemList<int> keyIndexList = new ItemList<int>();
            for (int i = 0, count = columns.Length; i < count; i++) {
                ColumnInfo column = columns[i];
                columnNames.Add(column.GetColumnName());
                if (TableOperations.IsKeyColumn(column, options)) {
                    keyIndexList.Add(i);
                }
            }
            // Copies the key positions into an array. Position values refer to indexes in
            // columnNames, which is the pairing BuildMergeStatement expects.
            int[] keyIndexes = new int[keyIndexList.GetCount()];
            for (int k = 0; k < keyIndexes.Length; k++) {
                keyIndexes[k] = keyIndexList.GetAt(k);
            }
            // Both names are truncated to MaxIdentifierLength before BuildTableName, the same
            // limit applied when temp tables are named.
            String targetName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(target, this.MaxIdentifierLength));
            String sourceName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(source, this.MaxIdentifierLength));
            String mergeSql = this.BuildMergeStatement(targetName, sourceName, columnNames, keyIndexes);
            // PreWrite disables the target's indexes and primary key. PostWrite runs in the
            // finally block, so they are re-enabled even when the MERGE throws, and the exception
            // still propagates.
            this.PreWrite(target);
            try {
                this.ExecuteNonQuery(new SQLQuery(new SqlParser(mergeSql, null, StatementType.UNKNOWN), 1), null, 0);
            } finally {
                this.PostWrite(target);
            }
            // A source listed as a temp table is truncated after the merge. The check uses
            // source.GetName() as given against the stored normalized names. A truncate failure is
            // only logged, so the merge result stands.
            if (this.tempTableNames != null && this.tempTableNames.Contains(source.GetName())) {
                try {
                    this.ExecuteNonQuery(new SQLQuery(new SqlParser("TRUNCATE TABLE " + sourceName, null, StatementType.UNKNOWN), 1), null, 0);
                } catch (Exception ex) {
                    this.LogMessage(RealDbDataAccessBase.ErrorLogLevel, "Truncating table is failed, ERROR: {0}", new String[] { StringUtil2.GetErrorMessage(ex) });
                }
            }
        }
        /// <summary>
        /// Applies a history-style sync keyed on the column named by options.alias. Target rows
        /// whose key appears in source are closed by setting _cdatasync_active to 0 and copying the
        /// source row's _cdatasync_start into _cdatasync_end. Source rows are then inserted.
        /// Catalog, schema and name are normalized before the table names are built.
        /// </summary>
        public override void MergeRowsByKey(SqlTable source, SqlTable target, ParseOptions options) {
            SqlTable targetTable = new SqlTable(this.NormalizeIdentifier(target.GetCatalog()), this.NormalizeIdentifier(target.GetSchema()), this.NormalizeIdentifier(target.GetName()));
            SqlTable sourceTable = new SqlTable(this.NormalizeIdentifier(source.GetCatalog()), this.NormalizeIdentifier(source.GetSchema()), this.NormalizeIdentifier(source.GetName()));
            String keyColumn = options.alias;
            String targetName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(targetTable, this.MaxIdentifierLength));
            String sourceName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(sourceTable, this.MaxIdentifierLength));
            String sql = "";
            // There are three modes. Compact with quoted uses BuildTableSyncSql, which lists
            // columns explicitly and quotes the key. Parse flag 4 runs only the update. Otherwise
            // both update and insert come from BuildSyncStatement. The update must come first:
            // inserted rows carry their source active value, and rows with 1 would match the
            // update's filter and be closed at once.
            if (options.compact && options.quoted) {
                sql = this.BuildTableSyncSql(targetTable, sourceTable, keyColumn, false);
                this.ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
                sql = this.BuildTableSyncSql(targetTable, sourceTable, keyColumn, true);
                this.ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
            } else if (options.HasParseFlag(4)) {
                sql = this.BuildSyncStatement(targetName, sourceName, keyColumn, false);
                this.ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
            } else {
                sql = this.BuildSyncStatement(targetName, sourceName, keyColumn, false);
                this.ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
                sql = this.BuildSyncStatement(targetName, sourceName, keyColumn, true);
                this.ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
            }
        }
        /// <summary>
        /// Builds raw SQL by concatenation. Target, source and keyColumn are inserted as given;
        /// only the _cdatasync_ columns are quoted. The insert uses SELECT * without a column list,
        /// so both tables need the same columns in the same order. In the update, the scalar
        /// subquery for _cdatasync_end may return at most one row, so keyColumn has to be unique in
        /// source.
        /// </summary>
        protected internal string BuildSyncStatement(string target, string source, string keyColumn, bool insert) {
            if (insert) {
                return "INSERT INTO " + target + " SELECT * FROM " + source;
            } else {
                return "UPDATE " + target + " SET " + QuoteIdentifier("_cdatasync_active") + " = 0, " + QuoteIdentifier("_cdatasync_end") + " = ( SELECT " + QuoteIdentifier("_cdatasync_start") + " FROM " + source + " WHERE " + source + "." + keyColumn + " = " + target + "." + keyColumn + ") WHERE " + target + "." + QuoteIdentifier("_cdatasync_active") + " = 1 AND " + target + "." + keyColumn + " = ( SELECT " + keyColumn + " FROM " + source + " WHERE " + source + "." + keyColumn + " = " + target + "." + keyColumn + ")";
            }
        }

        /// <summary>
        /// Builds the same two statements as BuildSyncStatement, with three differences: the column
        /// list comes from GetColumns on the target, the key column is quoted, and the insert
        /// copies only source rows whose _cdatasync_active is 1. For target columns A and B the
        /// insert reads INSERT INTO T (A, B) SELECT A, B FROM S WHERE S._cdatasync_active = 1, with
        /// each column passed through QuoteIdentifier.
        /// </summary>
        protected internal string BuildTableSyncSql(SqlTable target, SqlTable source, string keyColumn, bool insert) {
            // This runs once per statement, so a full compact sync reads the target's column
            // metadata twice.
            ColumnInfo[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());
            string targetName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(target, this.MaxIdentifierLength));
            string sourceName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(source, this.MaxIdentifierLength));
            TextBuilder builder = new TextBuilder();
            if (insert) {
                builder.Append("INSERT INTO " + targetName + " (");
                for (int i = 0; i < columns.Length; i++) {
                    builder.Append(QuoteIdentifier(columns[i].GetColumnName()));
                    if (i != columns.Length - 1) {
                        builder.Append(", ");
                    } else {
                        builder.Append(")");
                    }
                }
                builder.Append(" SELECT ");
                for (int j = 0; j < columns.Length; j++) {
                    builder.Append(QuoteIdentifier(columns[j].GetColumnName()));
                    if (j != columns.Length - 1) {
                        builder.Append(", ");
                    }
                }
                builder.Append(" FROM " + sourceName + " WHERE " + sourceName + "." + QuoteIdentifier("_cdatasync_active") + " = 1");
                return builder.ToString();
            }
            builder.Append("UPDATE " + targetName + " SET " + targetName + "." + QuoteIdentifier("_cdatasync_active") + " = 0, " + targetName + "." + QuoteIdentifier("_cdatasync_end") + " = ( SELECT " + QuoteIdentifier("_cdatasync_start") + " FROM " + sourceName + " WHERE " + sourceName + "." + QuoteIdentifier(keyColumn) + " = " + targetName + "." + QuoteIdentifier(keyColumn) + ") WHERE " + targetName + "." + QuoteIdentifier("_cdatasync_active") + " = 1 AND " + targetName + "." + QuoteIdentifier(keyColumn) + " = ( SELECT " + QuoteIdentifier(keyColumn) + " FROM " + sourceName + " WHERE " + sourceName + "." + QuoteIdentifier(keyColumn) + " = " + targetName + "." + QuoteIdentifier(keyColumn) + ")");
            return builder.ToString();
        }

        /// <summary>
        /// ifExists is ignored. The drop always goes through DropTableIfExists, which tolerates a
        /// missing table.
        /// </summary>
        public override void DropTable(SqlTable table, bool ifExists) {
            this.DropTableIfExists(table);
        }
        /// <summary>
        /// Returns an empty keyword for both local and global temp tables; CreateTempTable passes
        /// GLOBAL TEMPORARY itself.
        /// </summary>
        public override String GetTempTableKeyword(bool global) {
            return "";
        }

        /// <summary>
        /// Sets flagColumn to 1 on rows of table that have a matching key in deletedTable, by
        /// updating an inline join view. For table T, flag F, deleted table D and keys K1 and K2,
        /// the result is UPDATE (SELECT T.F FROM T, D DR WHERE T.K1 = DR.K1 AND T.K2 = DR.K2) SET F
        /// = 1. Names are used as given, without quoting.
        /// </summary>
        public override String BuildUpdateJoin(SqlTable table, String flagColumn, String deletedTable, ItemList<String> keyColumns) {
            String tableName = table.GetFullName();
            TextBuilder builder = new TextBuilder().Append("UPDATE (SELECT ").Append(tableName).Append(".").Append(flagColumn).Append(" FROM ").Append(tableName).Append(", ").Append(deletedTable).Append(" DR WHERE ");
            for (int i = 0; i < keyColumns.GetCount(); i++) {
                String keyColumn = keyColumns.GetAt(i);
                if (i > 0) {
                    builder.Append(" AND ");
                }
                builder.Append(tableName).Append(".").Append(keyColumn).Append(" = DR.").Append(keyColumn);
            }
            builder.Append(") SET ").Append(flagColumn).Append(" = 1");
            return builder.ToString();
        }
        /// <summary>
        /// Materializes selectSql into a table named t_temp_delete_ plus the GetHashSuffix value of
        /// catalog, schema and name, in the same catalog and schema. Any leftover table of that
        /// name is dropped first. A unique index named temp_index_ with the same suffix is then
        /// built on the key columns, so duplicate keys among the selected rows make that statement
        /// fail.
        /// </summary>
        public override SqlTable GetDeletedRowTable(SqlTable table, String selectSql, ItemList<String> keyColumns) {
            String hashSuffix = this.GetHashSuffix(table.GetCatalog(), table.GetSchema(), table.GetName());
            String tempName = "t_temp_delete_" + hashSuffix;
            SqlTable tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), tempName);
            // Dropping first replaces a table of the same name left from an earlier call;
            // DropTableIfExists ignores a missing one.
            this.DropTable(tempTable, true);
            this.CreateTempTableAs(tempTable, selectSql, null, true);
            TextBuilder builder = new TextBuilder("CREATE UNIQUE INDEX temp_index_" + hashSuffix + " ON ").Append(BuildTableName(tempTable)).Append("(");
            for (int i = 0; i < keyColumns.GetCount(); i++) {
                String keyColumn = keyColumns.GetAt(i);
                if (i > 0) {
                    builder.Append(",");
                }
                builder.Append(keyColumn);
            }
            builder.Append(")");
            this.ExecuteNonQuery(new SQLQuery(new SqlParser(builder.ToString(), null, StatementType.UNKNOWN), 1), null, 0);
            return tempTable;
        }

        /// <summary>
        /// Reverses PreWrite for one table. Each entry in disabledIndexes whose Name equals the
        /// truncated table name is re-enabled and then removed from the list. A primary key is
        /// re-enabled with ENABLE CONSTRAINT, and any other index with ALTER INDEX ... REBUILD.
        /// </summary>
        public override void PostWrite(SqlTable table) {
            SqlTable target = RealDbDataAccessBase.TruncateTable(table, this.MaxIdentifierLength);
            if (tempTableNames != null && this.tempTableNames.Contains(target.GetName()) && tempTableCreated) {
                this.LogMessage(RealDbDataAccessBase.DebugLogLevel, "Ignore PostWrite when the '{0}' table is the temp table. ", new string[] { target.GetName() });
                return;
            }
            try {
                // Walks backwards so that TakeAt(i) only shifts entries already visited. An entry
                // is removed only after its statement succeeds. On the first failure the remaining
                // entries stay listed, and the error is logged, not rethrown.
                for (int i = this.disabledIndexes.GetCount() - 1; i >= 0; i--) {
                    ParameterSet index = this.disabledIndexes.ItemAt(i);
                    if (StringUtil2.EqualsIgnoreCase(index.Name, target.GetName())) {
                        if (StringUtil2.EqualsIgnoreCase("P", index.Value)) {
                            this.LogMessage(RealDbDataAccessBase.DebugLogLevel, "Enable the '{0}' primary key. ", new string[] { index.Kind });
                            this.ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER TABLE " + this.BuildTableName(target) + " ENABLE CONSTRAINT " + index.Kind, null, StatementType.UNKNOWN), 1), null, 0);
                        } else {
                            this.LogMessage(RealDbDataAccessBase.DebugLogLevel, "Enable the '{0}' index.", new string[] { index.Kind });
                            this.ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER INDEX " + index.Kind + " REBUILD", null, StatementType.UNKNOWN), 1), null, 0);
                        }
                        this.disabledIndexes.TakeAt(i);
                    }
                }
            } catch (Exception ex) {
                this.LogMessage(RealDbDataAccessBase.ErrorLogLevel, "Invoking postWrite is failed, ERROR: {0}", new string[] { StringUtil2.GetErrorMessage(ex) });
            }
        }
        /// <summary>
        /// Looks up every index of the table in ALL_INDEXES, left-joined to USER_CONSTRAINTS so
        /// that an index backing a constraint gets its type. Each one is recorded in
        /// disabledIndexes and disabled: primary keys with DISABLE CONSTRAINT, other indexes by
        /// marking them UNUSABLE. Errors are logged, not thrown, so the write goes ahead even if
        /// nothing was disabled.
        /// </summary>
        public override void PreWrite(SqlTable table) {
            SqlTable target = RealDbDataAccessBase.TruncateTable(table, this.MaxIdentifierLength);
            if (tempTableNames != null && this.tempTableNames.Contains(target.GetName()) && tempTableCreated) {
                this.LogMessage(RealDbDataAccessBase.DebugLogLevel, "Ignore PreWrite when the '{0}' table is the temp table. ", new string[] { target.GetName() });
                return;
            }
            TextBuilder sql = new TextBuilder();
            QueryParameterCollection parameters = new QueryParameterCollection();
            // The WHERE clause is built from whichever of schema and table name are set, joined
            // with AND when both are. For schema S and table T it reads i.TABLE_OWNER=:TABLE_OWNER
            // AND i.TABLE_NAME=:TABLE_NAME.
            if (!StringUtil2.IsNullOrEmpty(target.GetSchema())) {
                sql.Append(" i.TABLE_OWNER=:TABLE_OWNER");
                parameters.Add(new QueryParameter("TABLE_OWNER", target.GetSchema()));
            }
            if (!StringUtil2.IsNullOrEmpty(target.GetName()) && sql.GetLength() > 0) {
                sql.Append(" AND ");
                sql.Append(" i.TABLE_NAME=:TABLE_NAME");
                parameters.Add(new QueryParameter("TABLE_NAME", target.GetName()));
            } else if (!StringUtil2.IsNullOrEmpty(target.GetName()) && sql.GetLength() == 0) {
                sql.Append(" i.TABLE_NAME=:TABLE_NAME");
                parameters.Add(new QueryParameter("TABLE_NAME", target.GetName()));
            }
            sql.Insert(0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.CONSTRAINT_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");
            DataRowCursor cursor = null;
            try {
                try {
                    cursor = ExecuteSimpleQuery(sql.ToString(), parameters);
                    while (cursor.ReadNext()) {
                        ParameterSet index = new ParameterSet();
                        index.Name = target.GetName();
                        index.Kind = cursor.GetStringOrDefault("INDEX_NAME", "");
                        index.Value = cursor.GetStringOrDefault("CONSTRAINT_TYPE", "");
                        this.disabledIndexes.Add(index);
                    }
                } finally {
                    if (cursor != null)
                        cursor.ResetCursor();
                }
                // Goes over the whole list, not just the rows read above. Entries for this table
                // left by an earlier PreWrite without a matching PostWrite are disabled again
                // along with the new ones. Entries for other tables are skipped.
                for (int i = 0; i < this.disabledIndexes.GetCount(); i++) {
                    ParameterSet index = this.disabledIndexes.ItemAt(i);
                    if (StringUtil2.EqualsIgnoreCase(index.Name, target.GetName())) {
                        if (StringUtil2.EqualsIgnoreCase("P", index.Value)) {
                            this.LogMessage(RealDbDataAccessBase.DebugLogLevel, "Disable the '{0}' primary key. ", new string[] { index.Kind });
                            this.ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER TABLE " + this.BuildTableName(target) + " DISABLE CONSTRAINT " + index.Kind, null, StatementType.UNKNOWN), 1), null, 0);
                        } else {
                            this.LogMessage(RealDbDataAccessBase.DebugLogLevel, "Disable the '{0}' index.", new string[] { index.Kind });
                            this.ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER INDEX " + index.Kind + " UNUSABLE", null, StatementType.UNKNOWN), 1), null, 0);
                        }
                    }
                }
            } catch (Exception ex) {
                this.LogMessage(RealDbDataAccessBase.ErrorLogLevel, "Invoking preWrite is failed. ERROR: {0}", new string[] { StringUtil2.GetErrorMessage(ex) });
            }
        }
        /// <summary>
        /// Creates a GLOBAL TEMPORARY table in the source's schema with the source's columns.
        /// Source and temp names are unquoted, truncated to MaxIdentifierLength and case-adjusted,
        /// and the catalog is left out. With dropExisting, an existing temp table is removed first.
        /// Any failure, including a source with no columns, is rethrown as a provider error naming
        /// the temp table.
        /// </summary>
        public override SqlTable CreateTempTable(SqlTable source, SqlTable temp, bool dropExisting, ParseOptions options) {
            String sourceName = QuoteHelper.Unquote(source.GetName(), this.RebuildOptions);
            sourceName = RealDbDataAccessBase.TruncateName(sourceName, this.MaxIdentifierLength);
            sourceName = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(sourceName) : sourceName;
            String schema = QuoteHelper.Unquote(source.GetSchema(), this.RebuildOptions);
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            String tempName = QuoteHelper.Unquote(temp.GetName(), this.RebuildOptions);
            tempName = RealDbDataAccessBase.TruncateName(tempName, this.MaxIdentifierLength);
            tempName = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(tempName) : tempName;
            SqlTable tempTable = new SqlTable(null, schema, tempName, tempName);
            if (dropExisting) {
                this.DropTableIfExists(tempTable);
            }
            try {
                ColumnInfo[] columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), sourceName);
                if (columns == null || columns.Length < 1) {
                    throw new Exception("Lack of the column information.");
                }
                // Once this succeeds, tempTableCreated turns on the PreWrite and PostWrite skip
                // for names in tempTableNames. A failure leaves the flag unchanged and the name
                // unrecorded.
                TableOperations.CreateTable(this, tempTable, columns, "GLOBAL TEMPORARY", "PRESERVE", options);
                this.tempTableCreated = true;
            } catch (Exception ex) {
                throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new Object[] { tempTable == null ? "" : tempTable.GetFullName(), StringUtil2.GetErrorMessage(ex) });
            }
            if (this.tempTableNames == null) {
                this.tempTableNames = new ItemList<String>();
            }
            // The recorded name is the normalized one, which is the form PreWrite and PostWrite
            // compare against after TruncateTable.
            this.tempTableNames.Add(tempTable.GetName());
            return tempTable;
        }
        /// <summary>
        /// Turns a parsed statement into Oracle text in three steps. First the query modifier
        /// rewrites it; this is an IndexOfRewriter bound to MaxIdentifierLength. Then an
        /// OracleDialect carrying the current rebuild options renders it. Finally BuildPagedQuery
        /// wraps it in ROWNUM bounds when a limit or offset is set.
        /// </summary>
        public override String BuildStatementText(SqlStatement statement) {
            SqlParser parser = new SqlParser(statement);
            CatalogSchemaModifier modifier = this.CreateQueryModifier();
            if (modifier != null) {
                modifier.Modify(parser);
            }
            OracleDialect dialect = new OracleDialect();
            dialect.SetRebuildOptions(RebuildOptions);
            return this.BuildPagedQuery(parser, this.RebuildOptions, dialect);
        }
        /// <summary>
        /// Reads the Tables or Views schema collection for the schema. It then appends every
        /// synonym of that schema, reported with type TABLE, whether tables or views were asked
        /// for. If the collection yields nothing, the synonyms alone are returned, which may be an
        /// empty array.
        /// </summary>
        protected internal override TableInfo[] ReadTableInfos(String catalog, String schema, bool tables) {
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            TableInfo[] result = null;
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getTables({0}, {1})", new string[] { catalog, schema }), RealDbDataAccessBase.DebugLogLevel);
            DataRowCursor cursor = new DataRowCursor(this.Connection.GetSchema(tables ? "Tables" : "Views", new string[] { schema }));
            result = this.ReadTables(cursor, catalog, schema, tables);
            TableInfo[] synonyms = this.GetSynonyms(catalog, schema, null);
            if (result != null && result.Length != 0) {
                if (synonyms != null && synonyms.Length != 0) {
                    ItemList<TableInfo> combined = new ItemList<TableInfo>();
                    foreach (TableInfo tableInfo in result) {
                        combined.Add(tableInfo);
                    }
                    foreach (TableInfo synonym in synonyms) {
                        combined.Add(synonym);
                    }
                    return combined.ToArray(typeof(TableInfo));
                }
                return result;
            }
            return synonyms;
        }
        /// <summary>
        /// After the base opens the connection, MaxIdentifierLength is read from the
        /// tablenamemaxsize property, defaulting to 30. A value above 30, or -1, is replaced by 30;
        /// for example, 128 becomes 30 and 20 stays 20.
        /// </summary>
        protected internal override void OpenConnection(bool reopen) {
            base.OpenConnection(reopen);
            MaxIdentifierLength = StringUtil2.ParseInt(GetConnectionProperty("tablenamemaxsize"), 30);
            if (this.MaxIdentifierLength > 30 || this.MaxIdentifierLength == -1) {
                this.MaxIdentifierLength = 30;
            }
        }

        protected internal override string GetProviderName() {
            return "Oracle";
        }

        /// <summary>
        /// Ignores catalog, schema and properties and looks up the provider by the name given to
        /// the constructor.
        /// </summary>
        protected internal override DataProvider CreateDialect(String catalog, String schema, TypedHashtable<String, String> properties) {
            return DataProvider.GetProvider(this.providerName);
        }

        /// <summary>
        /// A new rewriter is built on each call with the current MaxIdentifierLength, so the value
        /// set by OpenConnection reaches later statements.
        /// </summary>
        protected internal override CatalogSchemaModifier CreateQueryModifier() {
            return new IndexOfRewriter(this, this.MaxIdentifierLength, false, true);
        }

        /// <summary>
        /// Every row belongs to the single EvdeFen catalog reported by GetCatalogs, whatever the
        /// cursor holds.
        /// </summary>
        protected internal override string GetCatalogName2(DataRowCursor cursor) {
            return "EvdeFen";
        }

        /// <summary>
        /// The schema is the OWNER column, which the dictionary views and schema collections read
        /// in this class expose.
        /// </summary>
        protected internal override string GetSchemaName2(DataRowCursor cursor) {
            return cursor.GetString("OWNER");
        }

        /// <summary>
        /// Builds an ADO.NET connection string from lower-case property keys. The user comes from
        /// user or, if that is empty, from userid. User and password are passed through
        /// QuoteConnectionValue. A datasource value is used as it is; without one, server, protocol
        /// and port are all required and a connect descriptor is composed from them.
        /// </summary>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
            TextBuilder builder = new TextBuilder();
            string user = properties.Get("user");
            if (user == null || user.Length <= 0) {
                user = properties.Get("userid");
            }
            if (user != null && user.Length > 0) {
                builder.Append("User Id=").Append(QuoteConnectionValue(user)).Append(";");
            }
            string password = properties.Get("password");
            if (password != null && password.Length > 0) {
                builder.Append("Password=").Append(QuoteConnectionValue(password)).Append(";");
            }
            string dataSource = properties.Get("datasource");
            if (dataSource != null && dataSource.Length > 0) {
                builder.Append("Data Source=").Append(dataSource).Append(";");
            } else {
                string server = properties.Get("server");
                if (server == null || server.Length <= 0) {
                    throw new ProviderException("Oracle", "To connect please provide a value for host.");
                }
                string protocol = properties.Get("protocol");
                if (protocol == null || protocol.Length <= 0) {
                    throw new ProviderException("Oracle", "To connect please provide a value for protocol.");
                }
                string port = properties.Get("port");
                if (port == null || port.Length <= 0) {
                    throw new ProviderException("Oracle", "To connect please provide a value for port.");
                }
                // At least one of servicename and sid is required. When both are present, the
                // service name is used.
                string serviceName = properties.Get("servicename");
                string sid = properties.Get("sid");
                if (serviceName == null || serviceName.Length <= 0) {
                    if (sid == null || sid.Length <= 0) {
                        throw new ProviderException("Oracle", "To connect please provide a value for ServiceName or SID.");
                    }
                }
                // For protocol TCP, server h, port 1521 and servicename svc this gives
                // (DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=h)(PORT=1521))(CONNECT_DATA=(SERVICE_NAME=svc))).
                string descriptor = "(DESCRIPTION=(ADDRESS=(PROTOCOL={0})(HOST={1})(PORT={2}))(CONNECT_DATA=({3})))";
                string connectData = "";
                if (serviceName != null && serviceName.Length > 0) {
                    connectData = "SERVICE_NAME=" + serviceName;
                } else {
                    connectData = "SID=" + sid;
                }
                builder.Append("Data Source=");
                builder.Append(StringUtil2.Format(descriptor, new string[] { protocol, server, port, connectData }));
            }
            // Appended only when the property parses as true, with false as the ParseBool default.
            string integratedSecurity = properties.Get("integratedsecurity");
            if (integratedSecurity != null && integratedSecurity.Length >= 0 && StringUtil2.ParseBool(integratedSecurity, false)) {
                builder.Append(";Integrated Security=yes;");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Maps one row of the Columns schema collection. OWNER, TABLE_NAME and LENGTH fall back to
        /// the requested schema, the requested table and 2000 when absent. The column is flagged as
        /// identity when it matches identityColumnName and as key when keyNames contains it.
        /// extraInfo holds alternating key and value entries: SystemDataType with the type name for
        /// the resolved code, then isSearchable. NULLABLE is parsed as a bool, with false as the
        /// default.
        /// </summary>
        protected internal override ColumnInfo ReadColumnInfo(DataRowCursor cursor, ItemList<string> keyNames, string catalog, string schema, string table) {
            string catalogName = catalog;
            string owner = cursor.GetStringOrDefault("OWNER", schema);
            string tableName = cursor.GetStringOrDefault("TABLE_NAME", table);
            string columnName = cursor.GetString("COLUMN_NAME");
            int typeCode = this.GetTypeCodeByName(cursor.GetString("DATATYPE"));
            int length = cursor.GetIntOrDefault("LENGTH", 2000);
            string searchable = this.GetIsSearchable(-99, cursor.GetString("DATATYPE"));
            bool isIdentity = StringUtil2.EqualsIgnoreCase(columnName, this.identityColumnName);
            ItemList<string> extraInfo = new ItemList<string>();
            extraInfo.Add("SystemDataType");
            extraInfo.Add(RealDbDataAccessBase.GetTypeNameByCode(typeCode));
            extraInfo.Add("isSearchable");
            extraInfo.Add(searchable);
            return new ColumnInfo(cursor.GetInt("ID"), catalogName, owner, tableName, columnName, typeCode, 0, length, DataTypeSizing.GetPrecision(cursor.GetInt("PRECISION"), length), cursor.GetInt("SCALE"), false, true, false, StringUtil2.ParseBool(cursor.GetString("NULLABLE"), false), false, keyNames.Contains(columnName), isIdentity, null, null, extraInfo);
        }

        /// <summary>
        /// Returns the first column, by position, of a primary key constraint on any table with
        /// this name, whatever its owner. It returns null when there is none. A null table is bound
        /// as "". Query errors are rethrown as a ProviderException, and the cursor is reset on
        /// every path.
        /// </summary>
        private String GetIdentityColumnName(String table) {
            String sql = "SELECT cols.column_name, cols.position\nFROM all_constraints cons, all_cons_columns cols\nWHERE cols.table_name = :TABLE_NAME\nAND cons.constraint_type = 'P'\nAND cons.constraint_name = cols.constraint_name\nAND cons.owner = cols.owner\nORDER BY cols.table_name, cols.position";
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("TABLE_NAME", table == null ? "" : table));
            DataRowCursor cursor = null;
            try {
                cursor = this.ExecuteSimpleQuery(sql, parameters);
                if (cursor.ReadNext()) {
                    return cursor.GetString("column_name");
                }
            } catch (Exception ex) {
                throw new ProviderException("GetIdentityColumn", ProviderException2.GetExceptionMessage(ex), ex);
            } finally {
                if (cursor != null)
                    cursor.ResetCursor();
            }
            return null;
        }
        /// <summary>
        /// DATE and any type text containing TIMESTAMP(n) map to code 6, BLOB maps to 1, and
        /// everything else goes to the base lookup. The pattern is not anchored, so TIMESTAMP(6)
        /// WITH TIME ZONE also gives 6, while a bare TIMESTAMP goes to the base. typeName must not
        /// be null, because ToUpper is called on it.
        /// </summary>
        protected internal override int GetTypeCodeByName(String typeName) {
            if (Regex.IsMatch(typeName.ToUpper(), "TIMESTAMP\\([0-9]+\\)") || StringUtil2.EqualsIgnoreCase("DATE", typeName))
                return 6;
            if (StringUtil2.EqualsIgnoreCase("BLOB", typeName))
                return 1;
            return base.GetTypeCodeByName(typeName);
        }
        protected internal override DbType MapDbType(DbType type) {
            if (type == DbType.Boolean) {
                // Oracle doesn't support Boolean type
                return DbType.Int32;
            }
            return type;
        }
        /// <summary>
        /// Prepares a value for binding. A DateValue of any type code goes through ReadTimeValue
        /// with StoreGmtDateTime. For code 6 a string is parsed as a DateValue, for code 3 a bool
        /// becomes 1 or 0, and for code 9 the value is turned into text. All other cases go to the
        /// base, including code 6 values that are not strings and code 3 values that are not bools.
        /// A null value with code 9 throws, since ToString is called on it.
        /// </summary>
        protected internal override object ConvertValue(object value, int typeCode, int size) {
            if (value is DateValue) {
                return RealDbDataAccessBase.ReadTimeValue((DateValue)value, StoreGmtDateTime);
            }
            if (typeCode == 6) {
                if (value is string) {
                    return DateValue.Parse((String)value).GetDateTime();
                }
            }
            else if (typeCode == 3) {
                if (value is bool) {
                    return ((bool)value) ? 1 : 0;
                }
            }
            else if (typeCode == 9) {
                return value.ToString();
            }
            return base.ConvertValue(value, typeCode, size);
        }
        /// <summary>
        /// Code 6 columns are read as date-times that honor StoreGmtDateTime, and code 1002 columns
        /// as decoded provider decimals. Other codes use the base reader. If that throws and the
        /// column is a decimal of precision 38 or more, the value is decoded from its binary form
        /// and reduced with ToDecimal(27), logging both forms when a logger is present. Any other
        /// failure is rethrown with throw;, so its stack trace is kept.
        /// </summary>
        protected internal override object ReadDataValue(IDataReader reader, int index, int typeCode) {
            if (typeCode == 6) {
                return ReadDateTimeValue(reader, index, StoreGmtDateTime);
            } else if (typeCode == 1002) {
                return GetOracleDecimal(reader, index);
            }
            else {
                try {
                    return base.ReadDataValue(reader, index, typeCode);
                }
                catch (Exception) {
                    if (IsLargeDecimal(reader, index)) {
                        ScaledNumber value = GetOracleDecimal(reader, index);
                        // Null here means GetOracleDecimal found the provider value null or
                        // flagged by IsNull.
                        if (value == null) {
                            return null;
                        }
                        else {
                            decimal rounded = value.ToDecimal(27);
                            if (this.DataConnection != null && this.DataConnection.GetLogger() != null) {
                                this.WriteLog(RealDbDataAccessBase.InfoLogLevel, "", "The big decimal [{0}] is rounded down as decimal [{1}].", new string[] { value.ToString(), rounded.ToString() });
                            }
                            return rounded;
                        }
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Identifier case rules come from connection properties: lower-case storage defaults to
        /// false and upper-case storage to true. Most metadata methods here upper-case names only
        /// when the upper-case option is on, so with the defaults a lookup for orders searches for
        /// ORDERS.
        /// </summary>
        protected internal override RebuildOptions CreateRebuildOptions() {
            RebuildOptions options = base.CreateRebuildOptions();
            options.SetStoresLowercaseIdentifiers(StringUtil2.ParseBool(GetConnectionProperty("storeslowercaseidentifiers"), false));
            options.SetStoresUpperCaseIdentifiers(StringUtil2.ParseBool(GetConnectionProperty("storesuppercaseidentifiers"), true));
            return options;
        }
        /// <summary>
        /// Bulk writes use ColumnSorter with row deletion turned off.
        /// </summary>
        protected internal override BulkTransfer CreateCacheHandler() {
            OracleConnector.ColumnSorter writer = new OracleConnector.ColumnSorter(this, DataConnection.GetLogger());
            writer.SetDeleteRows(false);
            return writer;
        }

        /// <summary>
        /// Returns SQL that reads the largest value of column. The built table name and the column
        /// are upper-cased together when identifiers are stored upper case. For column id this
        /// gives SELECT MAX("ID") AS "ID" FROM, followed by the upper-cased BuildTableName result.
        /// </summary>
        protected internal override String GetIdentityValueSql(String column, String catalog, String schema, String table) {
            String tableName = this.BuildTableName(new SqlTable(catalog, schema, table));
            tableName = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(tableName) : tableName;
            column = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(column) : column;
            return StringUtil2.Format("SELECT MAX(\"{0}\") AS \"{1}\" FROM {2}", new string[] { column, column, tableName });
        }

        /// <summary>
        /// Declares how logical types are created as Oracle columns. Text up to 4000 maps to
        /// VARCHAR2(length) and larger text to CLOB, both with provider type 16. BIT, BIGINT,
        /// INTEGER, SMALLINT, FLOAT, DOUBLE and DECIMAL all become plain NUMBER with size 38. BLOB
        /// has provider type 1, DATE maps to DATE, TIME and TIMESTAMP both map to TIMESTAMP, and
        /// UUID maps to VARCHAR2(36).
        /// </summary>
        protected internal override ObjectList CreateTypeMappings() {
            ObjectList mappings = new ObjectList();
            ColumnTypeInfo varcharType = new ColumnTypeInfo();
            varcharType.TypeName = "VARCHAR2";
            varcharType.ProviderDbType = 16;
            varcharType.ColumnSize = 4000;
            varcharType.CreateFormat = "VARCHAR2({0})";
            varcharType.CreateParameters = "length";
            varcharType.DataType = "VARCHAR";
            varcharType.IsFixedLength = false;
            varcharType.IsFixedPrecisionScale = true;
            varcharType.Prefix = null;
            varcharType.Suffix = null;
            mappings.Add(varcharType);
            ColumnTypeInfo clobType = new ColumnTypeInfo();
            clobType.TypeName = "CLOB";
            clobType.ProviderDbType = 16;
            clobType.ColumnSize = int.MaxValue;
            clobType.CreateFormat = "CLOB";
            clobType.CreateParameters = null;
            clobType.DataType = "VARCHAR";
            clobType.IsFixedLength = true;
            clobType.IsFixedPrecisionScale = true;
            clobType.Prefix = null;
            clobType.Suffix = null;
            mappings.Add(clobType);
            ColumnTypeInfo bitType = new ColumnTypeInfo();
            bitType.TypeName = "NUMBER";
            bitType.ProviderDbType = 3;
            bitType.ColumnSize = 38;
            bitType.CreateFormat = "NUMBER";
            bitType.CreateParameters = null;
            bitType.DataType = "BIT";
            bitType.IsFixedLength = true;
            bitType.IsFixedPrecisionScale = true;
            bitType.Prefix = null;
            bitType.Suffix = null;
            mappings.Add(bitType);
            ColumnTypeInfo blobType = new ColumnTypeInfo();
            blobType.TypeName = "BLOB";
            blobType.ProviderDbType = 1;
            blobType.ColumnSize = int.MaxValue;
            blobType.CreateFormat = "BLOB";
            blobType.CreateParameters = null;
            blobType.DataType = "BINARY";
            blobType.IsFixedLength = true;
            blobType.IsFixedPrecisionScale = true;
            blobType.Prefix = null;
            blobType.Suffix = null;
            mappings.Add(blobType);
            ColumnTypeInfo bigintType = new ColumnTypeInfo();
            bigintType.TypeName = "NUMBER";
            bigintType.ProviderDbType = 12;
            bigintType.ColumnSize = 38;
            bigintType.CreateFormat = "NUMBER";
            bigintType.CreateParameters = null;
            bigintType.DataType = "BIGINT";
            bigintType.IsFixedLength = true;
            bigintType.IsFixedPrecisionScale = true;
            bigintType.Prefix = null;
            bigintType.Suffix = null;
            mappings.Add(bigintType);
            ColumnTypeInfo integerType = new ColumnTypeInfo();
            integerType.TypeName = "NUMBER";
            integerType.ProviderDbType = 11;
            integerType.ColumnSize = 38;
            integerType.CreateFormat = "NUMBER";
            integerType.CreateParameters = null;
            integerType.DataType = "INTEGER";
            integerType.IsFixedLength = true;
            integerType.IsFixedPrecisionScale = true;
            integerType.Prefix = null;
            integerType.Suffix = null;
            mappings.Add(integerType);
            ColumnTypeInfo smallintType = new ColumnTypeInfo();
            smallintType.TypeName = "NUMBER";
            smallintType.ProviderDbType = 10;
            smallintType.ColumnSize = 38;
            smallintType.CreateFormat = "NUMBER";
            smallintType.CreateParameters = null;
            smallintType.DataType = "SMALLINT";
            smallintType.IsFixedLength = true;
            smallintType.IsFixedPrecisionScale = true;
            smallintType.Prefix = null;
            smallintType.Suffix = null;
            mappings.Add(smallintType);
            ColumnTypeInfo floatType = new ColumnTypeInfo();
            floatType.TypeName = "NUMBER";
            floatType.ProviderDbType = 15;
            floatType.ColumnSize = 38;
            floatType.CreateFormat = "NUMBER";
            floatType.CreateParameters = null;
            floatType.DataType = "FLOAT";
            floatType.IsFixedLength = true;
            floatType.IsFixedPrecisionScale = true;
            floatType.Prefix = null;
            floatType.Suffix = null;
            mappings.Add(floatType);
            ColumnTypeInfo doubleType = new ColumnTypeInfo();
            doubleType.TypeName = "NUMBER";
            doubleType.ProviderDbType = 8;
            doubleType.ColumnSize = 38;
            doubleType.CreateFormat = "NUMBER";
            doubleType.CreateParameters = null;
            doubleType.DataType = "DOUBLE";
            doubleType.IsFixedLength = true;
            doubleType.IsFixedPrecisionScale = true;
            doubleType.Prefix = null;
            doubleType.Suffix = null;
            mappings.Add(doubleType);
            ColumnTypeInfo decimalType = new ColumnTypeInfo();
            decimalType.TypeName = "NUMBER";
            decimalType.ProviderDbType = 7;
            decimalType.ColumnSize = 38;
            decimalType.CreateFormat = "NUMBER";
            decimalType.CreateParameters = null;
            decimalType.DataType = "DECIMAL";
            decimalType.IsFixedLength = true;
            decimalType.IsFixedPrecisionScale = true;
            decimalType.Prefix = null;
            decimalType.Suffix = null;
            mappings.Add(decimalType);
            ColumnTypeInfo dateType = new ColumnTypeInfo();
            dateType.TypeName = "DATE";
            dateType.ProviderDbType = 5;
            dateType.ColumnSize = 7;
            dateType.CreateFormat = "DATE";
            dateType.CreateParameters = null;
            dateType.DataType = "DATE";
            dateType.IsFixedLength = true;
            dateType.IsFixedPrecisionScale = true;
            dateType.Prefix = null;
            dateType.Suffix = null;
            mappings.Add(dateType);
            ColumnTypeInfo timeType = new ColumnTypeInfo();
            timeType.TypeName = "TIMESTAMP";
            timeType.ProviderDbType = 17;
            timeType.ColumnSize = 11;
            timeType.CreateFormat = "TIMESTAMP";
            timeType.CreateParameters = null;
            timeType.DataType = "TIME";
            timeType.IsFixedLength = true;
            timeType.IsFixedPrecisionScale = true;
            timeType.Prefix = null;
            timeType.Suffix = null;
            mappings.Add(timeType);
            ColumnTypeInfo timestampType = new ColumnTypeInfo();
            timestampType.TypeName = "TIMESTAMP";
            timestampType.ProviderDbType = 6;
            timestampType.ColumnSize = 11;
            timestampType.CreateFormat = "TIMESTAMP";
            timestampType.CreateParameters = null;
            timestampType.DataType = "TIMESTAMP";
            timestampType.IsFixedLength = true;
            timestampType.IsFixedPrecisionScale = true;
            timestampType.Prefix = null;
            timestampType.Suffix = null;
            mappings.Add(timestampType);
            ColumnTypeInfo uuidType = new ColumnTypeInfo();
            uuidType.TypeName = "VARCHAR2(36)";
            uuidType.ProviderDbType = 9;
            uuidType.ColumnSize = 36;
            uuidType.CreateFormat = "VARCHAR2(36)";
            uuidType.CreateParameters = null;
            uuidType.DataType = "UUID";
            uuidType.IsFixedLength = false;
            uuidType.IsFixedPrecisionScale = false;
            uuidType.Prefix = null;
            uuidType.Suffix = null;
            mappings.Add(uuidType);
            return mappings;
        }
        /// <summary>
        /// For server versions above 11 the base mapping is used. Otherwise the result lists the
        /// target column indexes to write, with all non-LOB columns first and LOB columns after,
        /// and the remaining slots are filled with -1. Only target columns found in source by name
        /// are counted, using options.isStrict for the match.
        /// </summary>
        protected internal override int[] CreateUpdateMapping(ColumnInfo[] sourceColumns, ColumnInfo[] targetColumns, ParseOptions options) {
            if (this.GetServerVersion().Major > 11) {
                return base.CreateUpdateMapping(sourceColumns, targetColumns, options);
            }
            int[] mapping = new int[targetColumns.Length];
            TypedList<int> lobIndexes = new TypedList<int>();
            TypedList<int> otherIndexes = new TypedList<int>();
            // Parse flag 4 drops the column whose name equals options.suffix and also leaves LOB
            // columns out entirely.
            bool skipKey = options.HasParseFlag(4);
            for (int i = 0; i < targetColumns.Length; i++) {
                ColumnInfo column = targetColumns[i];
                int sourceIndex = TableOperations.FindColumnIndex(sourceColumns, column.GetColumnName(), options.isStrict);
                if (sourceIndex != -1) {
                    ColumnInfo sourceColumn = sourceColumns[sourceIndex];
                    bool include = true;
                    if (skipKey && options.suffix != null && StringUtil2.EqualsIgnoreCase(options.suffix, column.GetColumnName())) {
                        include = false;
                    }
                    if (include) {
                        // A column counts as LOB when its source type is 16 with a size over 4000,
                        // the VARCHAR2 limit in CreateTypeMappings, or when its source type is 1,
                        // the BLOB code there.
                        if ((sourceColumn.GetDataType() == 16 && sourceColumn.GetColumnSize() > 4000) || sourceColumn.GetDataType() == 1) {
                            lobIndexes.Add(i);
                        } else {
                            otherIndexes.Add(i);
                        }
                    }
                }
            }
            // Example: targets ID (an integer), DOC (type 16, size 10000) and NAME (type 16, size
            // 50), all present in source. Without flag 4 the mapping is [0, 2, 1]. With flag 4 and
            // suffix ID it is [2, -1, -1].
            int position = 0;
            for (int j = 0; j < otherIndexes.GetCount(); j++) {
                mapping[position] = otherIndexes.ItemAt(j);
                position++;
            }
            if (!options.HasParseFlag(4)) {
                for (int k = 0; k < lobIndexes.GetCount(); k++) {
                    mapping[position] = lobIndexes.ItemAt(k);
                    position++;
                }
            }
            while (position < mapping.Length) {
                mapping[position] = -1;
                position++;
            }
            return mapping;
        }
        /// <summary>
        /// Parses the connection string into properties. When a data source is present, its
        /// descriptor is also expanded: one pair of outer parentheses is removed, the rest is
        /// parsed, and every string leaf under DESCRIPTION is stored by AddDescriptionValues under
        /// a lower-cased key, overwriting any entry of the same name.
        /// </summary>
        protected internal override SynchronizedHashtable CreateConnectionProperties(string connectionString) {
            SynchronizedHashtable properties = QueryRewriter.ParseConnectionString(connectionString);
            if (properties.ContainsKey("data source")) {
                OracleParameterParser parser = new OracleParameterParser();
                String dataSource = (string)properties.GetValue("data source");
                // Example: (DESCRIPTION=(...)) becomes DESCRIPTION=(...) before parsing. A value
                // without surrounding parentheses is parsed unchanged.
                if (dataSource.StartsWith("(") && dataSource.EndsWith(")")) {
                    dataSource = dataSource.Substring(1, dataSource.Length - 2);
                }
                parser.Parse(dataSource);
                this.AddDescriptionValues(properties, parser.Get("DESCRIPTION"));
            }
            return properties;
        }
        /// <summary>
        /// Reads the aliases of the GetPrimaryKeys query in upper case, because Oracle returns
        /// unquoted aliases such as key_seq as KEY_SEQ. The catalog comes from GetCatalogName2, so
        /// it is EvdeFen.
        /// </summary>
        protected internal override PrimaryKeyInfo ReadPrimaryKeyInfo(DataRowCursor cursor, string catalog, string schema) {
            return new PrimaryKeyInfo(cursor.GetShort("KEY_SEQ"), cursor.GetString("PK_NAME"), this.GetCatalogName2(cursor), cursor.GetString("TABLE_SCHEM"), cursor.GetString("TABLE_NAME"), cursor.GetString("COLUMN_NAME"), null);
        }

        /// <summary>
        /// Uses the same alias mapping for the GetForeignKeys query. Both sides get the EvdeFen
        /// catalog, and update_rule and delete_rule are not read.
        /// </summary>
        protected internal override ForeignKeyInfo ReadForeignKeyInfo(DataRowCursor cursor, string catalog, string schema) {
            return new ForeignKeyInfo(cursor.GetShort("KEY_SEQ"), this.GetCatalogName2(cursor), cursor.GetString("PKTABLE_SCHEM"), cursor.GetString("PKTABLE_NAME"), cursor.GetString("PKCOLUMN_NAME"), this.GetCatalogName2(cursor), cursor.GetString("FKTABLE_SCHEM"), cursor.GetString("FKTABLE_NAME"), cursor.GetString("FKCOLUMN_NAME"), cursor.GetString("PK_NAME"), cursor.GetString("FK_NAME"), cursor.GetInt("DEFERRABILITY"), null);
        }

        /// <summary>
        /// After the base adds the parameter, directions 1 and 2 set Size 8000 on the last added
        /// parameter, and direction 1 also replaces its value with DBNull. Other directions are
        /// left as the base made them.
        /// </summary>
        protected internal override void AddParameter(DbCommand command, int index, String name, int typeCode, Object value, int direction) {
            base.AddParameter(command, index, name, typeCode, value, direction);
            if (direction == 1 || direction == 2) {
                DbParameter parameter = command.Parameters[command.Parameters.Count - 1];
                if (direction == 1) {
                    parameter.Value = DBNull.Value;
                }
                parameter.Size = 8000;
            }
        }

        /// <summary>
        /// The Tables and Views collections name their column differently, table_name versus
        /// view_name. The owner falls back to the requested schema when the row has none.
        /// </summary>
        protected internal override TableInfo ReadTableInfo(DataRowCursor cursor, String catalog, String schema, bool isTable) {
            String name = null;
            String type = null;
            if (isTable) {
                name = cursor.GetString("table_name");
                type = "TABLE";
            } else {
                name = cursor.GetString("view_name");
                type = "VIEW";
            }
            return new TableInfo(catalog, StringUtil2.Coalesce(cursor.GetString("OWNER"), schema), name, type, null, null, false, null);
        }
        /// <summary>
        /// Reads COLUMN_NAME, the column carried by the ALL_CONS_COLUMNS rows that
        /// GetPrimaryKeyNames queries.
        /// </summary>
        protected internal override string ReadPrimaryKeyColumnName(DataRowCursor cursor, String catalog, String schema, String table) {
            return cursor.GetString("COLUMN_NAME");
        }
        /// <summary>
        /// Only string leaves are added, walking nested values recursively. A repeated key keeps
        /// the last value found.
        /// </summary>
        private void AddDescriptionValues(Hashtable properties, NamedValue value) {
            if (value == null) {
                return;
            }
            if (value.IsString()) {
                properties[StringUtil2.ToLower(value.GetKey())] = value.AsString();
                return;
            }
            for (int count = value.GetCount(), i = 0; i < count; i++) {
                this.AddDescriptionValues(properties, value.GetItem(i));
            }
        }
        /// <summary>
        /// Runs one anonymous PL/SQL block that deletes all rows and then drops the table. If
        /// either statement fails with SQLCODE -942, Oracle's code for a missing table or view, the
        /// handler swallows it and the rest of the block is skipped. Any other error is re-raised
        /// to the caller.
        /// </summary>
        private void DropTableIfExists(SqlTable table) {
            SQLQuery query = new SQLQuery(new SqlParser("BEGIN\n  EXECUTE IMMEDIATE 'DELETE FROM " + this.BuildTableName(table) + "';" + "  EXECUTE IMMEDIATE 'DROP TABLE " + this.BuildTableName(table) + "';\n" + "  EXCEPTION\n" + "  WHEN OTHERS THEN\n" + "  IF SQLCODE != -942 THEN\n" + "    RAISE;\n" + "  END IF;\n" + "END;", null, StatementType.UNKNOWN), 1);
            this.ExecuteNonQuery(query, new QueryParameterCollection(), 0);
        }
        private String BuildMergeStatement(String target, String source, ItemList<String> columns, int[] keyIndexes) {
            TextBuilder onClause = new TextBuilder();
            TextBuilder updateClause = new TextBuilder();
            TextBuilder insertColumns = new TextBuilder();
            TextBuilder insertValues = new TextBuilder();
            for (int i = 0; i < columns.GetCount(); i++) {
                String column = columns.GetAt(i);
                if (insertColumns.GetLength() > 0) {
                    insertColumns.Append(",");
                }
                insertColumns.Append(this.QuoteIdentifier(column));
                bool isKey = false;
                for (int k = 0; k < keyIndexes.Length; k++) {
                    if (keyIndexes[k] == i) {
                        isKey = true;
                        if (onClause.GetLength() > 0) {
                            onClause.Append(" AND ");
                        }
                        onClause.Append("A.").Append(this.QuoteIdentifier(column)).Append("=B.").Append(this.QuoteIdentifier(column));
                        break;
                    }
                }
                if (!isKey) {
                    if (updateClause.GetLength() > 0) {
                        updateClause.Append(",");
                    }
                    updateClause.Append("A.").Append(this.QuoteIdentifier(column)).Append("=B.").Append(this.QuoteIdentifier(column));
                }
                if (insertValues.GetLength() > 0) {
                    insertValues.Append(",");
                }
                insertValues.Append("B.").Append(this.QuoteIdentifier(column));
            }
            // When every column is a key the update list is empty, so the WHEN MATCHED branch is
            // left out; an empty SET list is not valid SQL.
            return "MERGE /*+ APPEND */ INTO " + target + " A USING " + source + " B ON (" + onClause.ToString() + ")" + (updateClause.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateClause.ToString() : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
        }
        /// <summary>
        /// Wraps a SELECT that has a limit or offset in a ROWNUM window: the inner query is
        /// numbered as ROW_NUMBER and the outer query filters on it. Limit 10 with offset 20 gives
        /// ROW_NUMBER &gt; 20 and ROW_NUMBER &lt;= 30. Offset 20 alone gives &gt; 20, and limit 10
        /// alone gives &lt;= 10. Without either, or for a statement that is not a SELECT, the
        /// statement is built unchanged.
        /// </summary>
        private string BuildPagedQuery(SqlParser parser, RebuildOptions options, Dialect dialect) {
            SqlQueryStatement select = parser.GetSelect();
            SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetBuildOptions(options);
            if (select != null) {
                // ROWNUM is assigned as rows are produced, so a lower bound only works when the
                // numbering happens in a nested query and the filter is applied outside it.
                string template = "SELECT * FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({0}) \"SQL\" ) WHERE \"ROW_NUMBER\" {1}";
                if (select.GetLimit() > 0 && select.GetOffset() > 0) {
                    string range = "> " + select.GetOffset() + " and \"ROW_NUMBER\" <= " + (select.GetLimit() + select.GetOffset());
                    template = StringUtil2.Format(template, new string[] { builder.Build(parser.GetStatement()), range });
                    return template;
                } else if (select.GetLimit() > 0 || select.GetOffset() > 0) {
                    if (select.GetOffset() > 0) {
                        string lowerBound = "> " + select.GetOffset();
                        template = StringUtil2.Format(template, new string[] { builder.Build(parser.GetStatement()), lowerBound });
                        return template;
                    } else if (select.GetLimit() > 0) {
                        string upperBound = "<= " + select.GetLimit();
                        template = StringUtil2.Format(template, new string[] { builder.Build(parser.GetStatement()), upperBound });
                    }
                    return template;
                }
            }
            return builder.Build(parser.GetStatement());
        }
        /// <summary>
        /// Lists rows of ALL_SYNONYMS filtered by owner, by synonym name, by both or by neither;
        /// catalog is used only in the log line. Each synonym whose TABLE_OWNER is set becomes a
        /// TableInfo of type TABLE in the EvdeFen catalog. Its target table and schema are carried
        /// in extraInfo as SynonymTableName and SynonymTableSchema.
        /// </summary>
        private TableInfo[] GetSynonyms(String catalog, String schema, String synonym) {
            this.EnsureConnected();
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            if (!StringUtil2.IsNullOrEmpty(synonym)) {
                // The synonym name is truncated and case-adjusted the same way table names are
                // elsewhere.
                synonym = RealDbDataAccessBase.TruncateName(synonym, this.MaxIdentifierLength);
                synonym = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(synonym) : synonym;
            }
            this.LogQuery(StringUtil2.Format("Invoking getSynonyms({0}, {1})", new string[] { catalog, schema }), RealDbDataAccessBase.DebugLogLevel);
            QueryParameterCollection parameters = new QueryParameterCollection();
            TextBuilder sql = new TextBuilder();
            sql.Append("SELECT * FROM ALL_SYNONYMS");
            if (!StringUtil2.IsNullOrEmpty(synonym) && !StringUtil2.IsNullOrEmpty(schema)) {
                sql.Append(" WHERE OWNER = :OWNER AND SYNONYM_NAME = :SYNONYM_NAME");
                parameters.Add(new QueryParameter("OWNER", schema));
                parameters.Add(new QueryParameter("SYNONYM_NAME", synonym));
            } else if (!StringUtil2.IsNullOrEmpty(schema)) {
                sql.Append(" WHERE OWNER = :OWNER");
                parameters.Add(new QueryParameter("OWNER", schema));
            } else if (!StringUtil2.IsNullOrEmpty(synonym)) {
                sql.Append(" WHERE SYNONYM_NAME = :SYNONYM_NAME");
                parameters.Add(new QueryParameter("SYNONYM_NAME", synonym));
            }
            DataRowCursor cursor = ExecuteSimpleQuery(sql.ToString(), parameters);
            ItemList<TableInfo> synonyms = new ItemList<TableInfo>();
            while (cursor.ReadNext()) {
                String synonymName = cursor.GetString("SYNONYM_NAME");
                String owner = cursor.GetString("OWNER");
                String tableName = cursor.GetString("TABLE_NAME");
                String tableOwner = cursor.GetString("TABLE_OWNER");
                if (tableOwner != null) {
                    ItemList<String> extraInfo = new ItemList<String>(4);
                    extraInfo.Add("SynonymTableName");
                    extraInfo.Add(tableName);
                    extraInfo.Add("SynonymTableSchema");
                    extraInfo.Add(tableOwner);
                    TableInfo info = new TableInfo(this.GetCatalogName2(cursor), owner, synonymName, "TABLE", null, null, false, extraInfo);
                    synonyms.Add(info);
                }
            }
            return synonyms.ToArray(typeof(TableInfo));
        }
        /// <summary>
        /// Resolves table as a synonym in schema and returns its target's columns, each copied with
        /// schema and table replaced by the synonym's. No match, an empty name, or a target without
        /// columns gives an empty array.
        /// </summary>
        private ColumnInfo[] GetSynonymColumns(String catalog, String schema, String table) {
            this.EnsureConnected();
            catalog = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(catalog) : catalog;
            schema = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(schema) : schema;
            table = RealDbDataAccessBase.TruncateName(table, this.MaxIdentifierLength);
            table = this.RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(table) : table;
            ColumnInfo[] targetColumns = null;
            TableInfo synonym = null;
            if (!StringUtil2.IsNullOrEmpty(table)) {
                TableInfo[] synonyms = this.GetSynonyms(catalog, schema, table);
                if (synonyms != null && synonyms.Length != 0) {
                    // Only the first match is used. With no schema, several owners can match, and
                    // the first row returned wins.
                    synonym = synonyms[0];
                }
            }
            if (synonym != null) {
                string targetTable = synonym.GetExtraInfo("SynonymTableName");
                string targetSchema = synonym.GetExtraInfo("SynonymTableSchema");
                // Calls back into GetColumns with a null catalog. That call overwrites
                // identityColumnName with the target's value, and it may itself fall back to
                // synonyms if the target has no columns.
                targetColumns = this.GetColumns(null, targetSchema, targetTable);
            }
            ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
            if (targetColumns != null && targetColumns.Length != 0) {
                for (int i = 0; i < targetColumns.Length; i++) {
                    ColumnInfo column = targetColumns[i];
                    ColumnInfo copy = ColumnInfo.CreateFrom(column, column.GetOrdinal(), column.GetCatalogName(), schema, table, column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), 0, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
                    columns.Add(copy);
                }
            }
            return columns.ToArray(typeof(ColumnInfo));
        }
        /// <summary>
        /// True for a non-empty name that contains "oracle database", Oracle.DataAccess.Client or
        /// System.Data.OracleClient anywhere, or equals Oracle.ManagedDataAccess.Client, all
        /// ignoring case.
        /// </summary>
        public static bool IsOracleProvider(string name) {
            return !StringUtil2.IsNullOrEmpty(name) && (StringUtil2.ContainsIgnoreCase(name, "oracle database") || StringUtil2.ContainsIgnoreCase(name, "Oracle.DataAccess.Client") || StringUtil2.ContainsIgnoreCase(name, "System.Data.OracleClient") || StringUtil2.ContainsIgnoreCase(name, "Oracle.DataAccess.Client") || StringUtil2.EqualsIgnoreCase(name, "Oracle.ManagedDataAccess.Client"));
        }

        /// <summary>
        /// Decodes length bytes starting at offset into an object[3] holding the sign (bool), the
        /// scale (int) and a digit string, which is the shape GetOracleDecimal passes to
        /// ScaledNumber. The first byte holds the sign in its high bit plus an exponent, and each
        /// later byte is one two-digit group. length must be 1 to 21 and data.Length at least
        /// length; otherwise an exception is thrown.
        /// </summary>
        public static object[] ParseOracleDecimal(byte[] data, int offset, int length) {
            int[] positiveInfinity = new int[] { 255, 101 };
            int negativeInfinity = 0;
            int zeroByte = 128;
            int signMask = 128;
            int terminator = 102;
            int positiveExponentBias = 193;
            int negativeExponentBias = 62;
            int positiveDigitOffset = 1;
            int negativeDigitOffset = 101;
            string maxValue = "99999999999999999999999999999999999999";
            int signIndex = 0;
            int scaleIndex = 1;
            int digitsIndex = 2;
            object[] result = new object[3];
            if (data != null && data.Length >= length && 0 < length && length < 22) {
                bool isPositive = ((((int)data[offset]) & 255) & signMask) > 0;
                // Single-byte and two-byte special forms return before the general decoding. The
                // zero byte gives the digits "0". The single byte 0, or the pair 255 and 101,
                // gives a string of 38 nines with scale 0.
                if (length == 1 && ((((int)data[offset]) & 255) == zeroByte)) {
                    result[signIndex] = (isPositive);
                    result[scaleIndex] = 0;
                    result[digitsIndex] = "0";
                    return result;
                }
                if (length == 1 && ((((int)data[offset]) & 255) == negativeInfinity)) {
                    result[signIndex] = (isPositive);
                    result[scaleIndex] = 0;
                    result[digitsIndex] = maxValue;
                    return result;
                }
                if (length == 2 && ((((int)data[offset]) & 255) == positiveInfinity[0]) && ((((int)data[offset + 1]) & 255) == positiveInfinity[1])) {
                    result[signIndex] = (isPositive);
                    result[scaleIndex] = 0;
                    result[digitsIndex] = maxValue;
                    return result;
                }
                // Example: bytes 194, 2, 24 are positive, so the exponent is 194 - 193 = 1. The
                // groups 2 - 1 = 1 and 24 - 1 = 23 give "01" and "23"; the leading zero of the
                // first group is dropped, so the digits are "123". For negative values both the
                // exponent and the groups are reflected, and a trailing 102 byte is not a digit
                // group.
                var exponent = isPositive ? (((int)data[offset]) & 255) - positiveExponentBias : negativeExponentBias - (((int)data[offset]) & 255);
                var end = offset + length;
                if (!isPositive && (((int)data[end - 1]) & 255) == terminator) {
                    end--;
                }
                TextBuilder digits = new TextBuilder();
                for (var i = offset + 1; i < end; i++) {
                    var digitPair = isPositive ? (((int)data[i]) & 255) - positiveDigitOffset : negativeDigitOffset - (((int)data[i]) & 255);
                    var text = digitPair.ToString("D2");
                    // a leading zero of the first digit pair is dropped
                    if (i == (offset + 1) && text.IndexOf('0') == 0) {
                        text = StringHelper.Substring(text, 1);
                    }
                    digits.Append(text);
                }
                // digitCount counts groups, not digits. Every branch below works out to -2 ×
                // (digitCount - exponent - 1). Bytes 194, 2, 24 have two groups and exponent 1,
                // giving scale 0. Bytes 193, 2, 51 give exponent 0, digits "150" and scale -2.
                // Bytes 194, 2 give one group, digits "1" and scale 2.
                var digitCount = end - offset - 1;
                int scale;
                if (exponent < 0) {
                    scale = -((digitCount + -(exponent + 1)) * 2);
                } else if ((digitCount - (exponent + 1)) > 0) {
                    scale = -((digitCount - (exponent + 1)) * 2);
                } else if ((digitCount - (exponent + 1)) < 0) {
                    scale = -(digitCount - (exponent + 1)) * 2;
                } else {
                    scale = 0;
                }
                result[signIndex] = (isPositive);
                result[scaleIndex] = (scale);
                result[digitsIndex] = (digits.ToString());
                return result;
            }
            throw new Exception("Invalid Oracle Decimal internal format was found.");
        }
        /// <summary>
        /// Reads the column through the reader's GetOracleDecimal method, found by reflection. Only
        /// readers that expose that method, with IsNull and BinData on the value it returns, work;
        /// any missing member throws. A database NULL comes back as null. The first byte of BinData
        /// is taken as the count of bytes that follow, and decoding starts at offset 1.
        /// </summary>
        private static ScaledNumber GetOracleDecimal(IDataReader reader, int index) {
            MethodInfo getter = reader.GetType().GetMethod("GetOracleDecimal");
            if (getter == null) {
                throw new Exception("Unable to get Oracle Decimal.");
            }
            object oracleDecimal = getter.Invoke(reader, new object[] { index });
            if (oracleDecimal == null) {
                return null;
            }
            PropertyInfo isNullProperty = oracleDecimal.GetType().GetProperty("IsNull");
            if (isNullProperty == null) {
                throw new Exception("Unable to get IsNull property from OracleDecimal type.");
            }
            if ((bool)isNullProperty.GetValue(oracleDecimal, null)) {
                return null;
            }
            PropertyInfo binDataProperty = oracleDecimal.GetType().GetProperty("BinData");
            if (binDataProperty == null) {
                throw new Exception("Unable to get binData property from OracleDecimal type.");
            }
            byte[] binData = (byte[])binDataProperty.GetValue(oracleDecimal, null);
            object[] parts = ParseOracleDecimal(binData, 1, binData[0]);
            return new ScaledNumber((string)parts[2], (int)parts[1], (bool)parts[0]);
        }

        /// <summary>
        /// True when the reader's schema row for this ordinal says the column is a decimal with
        /// NumericPrecision of at least 38. A null reader, a missing schema table, or an ordinal
        /// past the schema rows gives false.
        /// </summary>
        private bool IsLargeDecimal(IDataReader reader, int index) {
            if (reader != null) {
                DataTable schema = reader.GetSchemaTable();
                if (schema != null && index < schema.Rows.Count) {
                    return (Type)schema.Rows[index]["DataType"] == (typeof(decimal)) && (short)schema.Rows[index]["NumericPrecision"] >= 38;
                }
            }
            return false;
        }

        /// <summary>
        /// Bulk cache writer that passes 1 to its base. It reports no size change for target
        /// columns of type 16 wider than 255, and leaves every other pair to the base rule.
        /// </summary>
        private sealed class ColumnSorter : BulkCacheWriter {

            public ColumnSorter(RealDbDataAccessBase owner, ILogger logger) : base(owner, logger, 1) {
            }
            protected internal override int GetSizeChange(ColumnInfo source, ColumnInfo target, int size) {
                if (target.GetDataType() == 16 && target.GetColumnSize() > 255) {
                    return 0;
                }
                return base.GetSizeChange(source, target, size);
            }
        }
    }
}
