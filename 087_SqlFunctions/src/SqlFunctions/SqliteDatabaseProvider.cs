/*
 * Adapts the generic data-access base to SQLite. It covers metadata lookup, connection setup,
 * upsert command building, value conversion and SQL rewriting. SQLite has no information schema,
 * so catalog and schema names are fixed values, and tables and columns come from the ADO.NET
 * schema collections. PrepareUpsertCommand builds a REPLACE INTO command whose numbered
 * placeholders match its parameters. It also returns a DataTable with matching columns, which
 * SetUpsertParameters then fills one row per call. The nested rewriter turns INDEXOF calls into
 * INSTR minus one and adds NOCASE collation to column definitions when values are stored
 * case-insensitively.
 */
using System;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using System.Data.Common;

using EvdeFen;
using EvdeFen.Sql;
using EvdeFen.Sql.Cache;

namespace SqlFunctions {
    /// <summary>
    /// The metadata getters each call EnsureConnected before logging and building their result, so
    /// they can run before the caller has opened a connection.
    /// </summary>
    internal class SqliteDatabaseProvider : RealDbDataAccessBase {
        public SqliteDatabaseProvider(IDataConnection conn) : base(conn) {
        }
        /// <summary>
        /// Capabilities is created only on the first call and the same instance is returned
        /// afterwards, so callers that change it affect every later call.
        /// </summary>
        public override ProviderOptions ConfigureSettings() {
            if (Capabilities == null) {
                Capabilities = new ProviderOptions();
                Capabilities.IsEnabled = false;
                Capabilities.SupportedTypes = new string[] { "data source" };
                Capabilities.UseQuotedIdentifiers = true;
                Capabilities.IsReadOnly = true;
            }
            return Capabilities;
        }
        public override CatalogInfo[] GetCatalogs() {
            EnsureConnected();
            LogQuery("Invoking getCatalogs()", DebugLogLevel);
            // SQLite does not have infoschema
            LogQuery("Single Catalog:EvdeFen", DebugLogLevel);
            // No query is issued; the single catalog uses the same fixed name that GetCatalogName2
            // reports for every column row.
            return new CatalogInfo[] { new CatalogInfo("EvdeFen", null) };
        }
        public override DbCommand PrepareUpsertCommand(SqlTable t, ColumnInfo[] columns, int[] indirectColumns, out DataTable sch) {

            // Build the SQL Query that we need to execute to insert
            RebuildOptions options = RebuildOptions;

            TextBuilder columnList = new TextBuilder();
            TextBuilder paramList = new TextBuilder();

            for (int i = 0; i < indirectColumns.Length; i++) {
                if (indirectColumns[i] != -1) {
                    ColumnInfo ci = columns[indirectColumns[i]];

                    // The separator goes to both lists together, so column names and value
                    // placeholders stay paired one to one.
                    if (columnList.P() > 0) {
                        columnList.oS(",");
                        paramList.oS(",");
                    }

                    // In order to support the ability to parameterize the table or column names, the 
                    //   placeholders must be wrapped inside of a SqlValueExpression. This is because 
                    //   all placeholders are set up to be evaluated BEFORE the rebuilder is executed.
                    //   A SqlValueExpression is pre-evaluated, so may be used to encapsulate the 
                    //   parameter placeholder that we're adding.
                    columnList.oS(options.QuoteIdentifierWithDot(ci.GetColumnName()));
                    paramList.oS(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(options));
                }
            }

            // The table name is rendered by BuildTableName, the same helper used for column
            // lookups and identity queries.
            string tableName = BuildTableName(t);
            String sql = "REPLACE INTO"
              + " " + tableName
              + " (" + columnList.ToString() + ")"
              + " VALUES (" + paramList.ToString() + ")";

            RebuildOptions new_options = CreateRebuildOptions();

            // Create a command object		
            DbCommand cmd = GetDbConnection().CreateCommand();
            cmd.CommandText = sql;
            // With UpdateRowSource.None, output values and returned rows are not written back into
            // the source DataRow after execution.
            cmd.UpdatedRowSource = UpdateRowSource.None;

            // Set up our result table, which we do not expect to use much
            sch = new System.Data.DataTable();

            // This loop runs over indirectColumns.Length, the same as the SQL loop, so each
            // placeholder written there gets a matching parameter here.
            for (int i = 0; i < indirectColumns.Length; i++) {
                if (indirectColumns[i] != -1) {
                    ColumnInfo ci = columns[indirectColumns[i]];

                    // Create the parameter placeholders and their meta-data
                    DbParameter param = cmd.CreateParameter();

                    // SourceColumn makes a data adapter read the parameter value from the sch
                    // column of the same name, which is added just below.
                    param.SourceColumn = ci.GetColumnName();

                    // Use the new-styles parameter pattern
                    param.ParameterName = new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(new_options);
                    cmd.Parameters.Add(param);

                    // Add the column to our result set
                    sch.Columns.Add(new System.Data.DataColumn(ci.GetColumnName(), typeof(Object)));
                }
            }

            return cmd;
        }

        /// <summary>
        /// refreshRow must follow the column order of the sch table built by PrepareUpsertCommand.
        /// DataRowCollection.Add throws if the array has more values than the table has columns.
        /// </summary>
        public override void SetUpsertParameters(System.Data.DataTable sch, object[] refreshRow) {
            sch.Rows.Add(refreshRow);
        }

        /// <summary>
        /// A null pattern always yields the single schema. A non-null pattern that fails the
        /// StringUtil2.ch test against the fixed catalog name yields an empty array. The schema
        /// name is GetProviderName(), matching GetSchemaName2.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string schemaPattern) {
            EnsureConnected();
            LogQuery("Invoking getSchemas(" + schemaPattern + ")", DebugLogLevel);
            // SQLite does not have infoschema
            if (schemaPattern != null && !StringUtil2.ch(schemaPattern, "EvdeFen")) {
                return new SchemaInfo[0];
            }
            LogQuery("Single Schema. Catalog:EvdeFen, Schema:" + GetProviderName(), DebugLogLevel);
            return new SchemaInfo[] { new SchemaInfo("EvdeFen", GetProviderName(), null) };
        }
        protected internal override TableInfo[] ReadTableInfos(string catalog, string schema, bool isTableType) {
            EnsureConnected();
            LogQuery("Invoking getTables(" + catalog + ", " + schema + ")", DebugLogLevel);
            // A restriction array holding one null leaves the first restriction open, so catalog
            // and schema filtering is left to ReadTables.
            DataRowCursor rs = new DataRowCursor(Connection.GetSchema(isTableType ? "Tables" : "Views", new string[] { null }));
            return ReadTables(rs, catalog, schema, isTableType);
        }
        public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName) {
            EnsureConnected();
            LogQuery("Invoking getColumns(" + catalog + ", " + schema + ", " + tableName + ")", DebugLogLevel);
            // The table name is passed through BuildTableName before it is used as the restriction
            // for the "Columns" collection.
            string normalizedTableName = BuildTableName(new SqlTable(tableName));
            DataRowCursor rs = new DataRowCursor(Connection.GetSchema("Columns", new string[] { normalizedTableName }));

            return ReadColumns2(rs, new ItemList<string>(), catalog, schema, tableName);
        }
        public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            EnsureConnected();
            LogQuery("Invoking GetPrimaryKeys(" + catalog + ", " + schema + ", " + table + ")", DebugLogLevel);
            // Catalog and schema are only logged; the lookup depends on the table name alone.
            return ReadSqlitePrimaryKeys(table);
        }

        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int type) {
            EnsureConnected();
            LogQuery("Invoking GetForeignKeys(" + catalog + ", " + schema + ", " + table + ")", DebugLogLevel);
            // As with primary keys, catalog and schema reach only the log message; the table and
            // type argument drive the lookup.
            return ReadSqliteForeignKeys(table, type);
        }
        /// <summary>
        /// Stored procedures are not supported, so this and GetProcedureParameters return empty
        /// arrays once the connection check passes.
        /// </summary>
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedureName) {
            EnsureConnected();
            LogQuery("Invoking getProcedures(" + catalog + ", " + schema + ")", DebugLogLevel);
            return new SpInfo[0];
        }

        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName) {
            EnsureConnected();
            LogQuery("Invoking getProcedureParameters(" + catalog + ", " + schema + ", " + procedureName + ")", DebugLogLevel);
            return new SpParameterInfo[0];
        }

        /// <summary>
        /// The options are cloned so the caller's object keeps its flags. When parse flag 1 is set,
        /// validation flags 32 and 16 are cleared and each cleared flag gets its own info log. For
        /// example, flags 48 become 0 and produce two messages before the base method runs.
        /// </summary>
        public override ValidationResult ApplyColumnTypeChanges(IResultSet resultSet, SqlTable table, ParseOptions columnAliasOption) {
            ParseOptions opt = columnAliasOption.Clone();

            // Generate a verbose log message if the option to implement 'type' of 'alter table' is specified.
            if (opt.HasParseFlag(1)) {
                if (opt.HasValidationFlag(32)) {
                    // AND with the complement clears only this bit and leaves the other validation
                    // flags as they were.
                    opt.validationFlags &= ~32;
                    WriteLog(RealDbDataAccessBase.InfoLogLevel, "", "The column data type alteration is disabled.", (String[])null);
                }

                if (opt.HasValidationFlag(16)) {
                    opt.validationFlags &= ~16;

                    WriteLog(RealDbDataAccessBase.InfoLogLevel, "", "The column size alteration is disabled.", (String[])null);
                }
            }

            return base.ApplyColumnTypeChanges(resultSet, table, opt);
        }

        protected internal override void OpenConnection(bool isolationGuaranteed) {
            base.OpenConnection(isolationGuaranteed);
            ExecuteNonQuery(new SQLQuery(new SqlParser("PRAGMA journal_mode = OFF;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
            ExecuteNonQuery(new SQLQuery(new SqlParser("PRAGMA synchronous = OFF;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
            ExecuteNonQuery(new SQLQuery(new SqlParser("PRAGMA auto_vacuum = 1;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
            ExecuteNonQuery(new SQLQuery(new SqlParser("PRAGMA count_changes = 0;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
        }

        /// <summary>
        /// This string is also the reported schema name in GetSchemas and GetSchemaName2, so
        /// changing it changes schema metadata.
        /// </summary>
        protected internal override string GetProviderName() {
            return "SQLite";
        }

        /// <summary>
        /// All arguments are ignored; the dialect is looked up by the same connection class name
        /// that IsSqliteName accepts.
        /// </summary>
        protected internal override DataProvider CreateDialect(string path, string classIsn, TypedHashtable<string, string> external) {
            return DataProvider.GetProvider("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
        }

        protected internal override CatalogSchemaModifier CreateQueryModifier() {
            return new SqliteExpressionRewriter(this, false, false);
        }

        public sealed class SqliteExpressionRewriter : CatalogSchemaModifier {
            public SqliteExpressionRewriter(RealDbDataAccessBase provider, bool strict, bool auto) : base(provider, strict, auto) {
            }

            /// <summary>
            /// An INDEXOF formula becomes INSTR with the same alias, parameters and OVER clause,
            /// minus one. INSTR returns 1 for a match at the first character and 0 for none, so the
            /// result is 0 and -1 respectively. Every other expression goes to the base visitor.
            /// </summary>
            protected override SqlExpression Visit(SqlExpression e) {
                if (e is SqlFormulaColumn) {
                    SqlFormulaColumn c = (SqlFormulaColumn)e;
                    if (StringUtil2.ch(c.GetColumnName(), "INDEXOF")) {
                        SqlFormulaColumn c2 = new SqlFormulaColumn("INSTR", c.GetAlias(), c.GetParameters(), c.HasAlias(), c.GetOverClause());
                        return new SqlOperationExpression(SqlOperationType.MINUS, c2, new SqlValueExpression(SqlValueType.NUMBER, "1"));
                    }
                }
                return base.Visit(e);
            }

            /// <summary>
            /// This is the same rewrite for select-list positions; the arithmetic is wrapped in
            /// SqlOperationColumn because a column must be returned here.
            /// </summary>
            protected override SqlColumn Visit(SqlColumn c) {
                if (c is SqlFormulaColumn) {
                    SqlFormulaColumn f = (SqlFormulaColumn)c;
                    if (StringUtil2.ch(f.GetColumnName(), "INDEXOF")) {
                        SqlFormulaColumn f2 = new SqlFormulaColumn("INSTR", f.GetAlias(), f.GetParameters(), f.HasAlias(), f.GetOverClause());
                        return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, f2, new SqlValueExpression(SqlValueType.NUMBER, "1")));
                    }
                }
                return base.Visit(c);
            }

            /// <summary>
            /// The base result is cloned before COLLATE is set, so a definition object returned
            /// unchanged by the base visitor is not modified in place.
            /// </summary>
            protected override SqlColumnDefinition Visit(SqlColumnDefinition d) {
                SqlColumnDefinition d2 = base.Visit(d);
                // SQLite does not support changing case-sensitivity after column definition
                // Use NOCASE for CaseSensitive=False and nothing for CaseSensitive=True, as this is the SQLite default 
                if (!TypeResolver.StoreValueAsCaseSensitive) {
                    d2 = (SqlColumnDefinition)d2.Clone();
                    d2.COLLATE = "NOCASE";
                }
                return d2;
            }
        }
        /// <summary>
        /// Both name getters ignore the row and return the fixed names used by GetCatalogs and
        /// GetSchemas, so column metadata agrees with them.
        /// </summary>
        protected internal override string GetCatalogName2(DataRowCursor rs) {
            return "EvdeFen";
        }

        protected internal override string GetSchemaName2(DataRowCursor rs) {
            return GetProviderName();
        }

        /// <summary>
        /// "database" is read first and "datasource" only when it is null. An empty "database"
        /// value therefore throws without consulting "datasource". The file must already exist, so
        /// no new database file is created here. A path of app.db yields "Data Source=app.db".
        /// </summary>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> external) {
            // If the user has supplied a 'data source' as opposed to a complete connection string
            // we will need to build it...
            string dbPath = external.Get("database");

            if (dbPath == null) {
                dbPath = external.Get("datasource");
            }

            if (dbPath == null || dbPath.Length <= 0) {
                throw new ProviderException("SQLite", "You must provide a value for the database to connect to.");
            }

            // Verify the file can be found before attempting to connect...
            FileEntry f = new FileEntry(dbPath);

            if (!f.Exists()) {
                throw new ProviderException("SQLite", "The specified database could not be found: " + dbPath + ".");
            }

            TextBuilder sb = new TextBuilder();

            sb.oS("Data Source=").oS(dbPath);

            return sb.ToString();

        }

        /// <summary>
        /// Each row supplies name, cid, notnull and pk. Every column gets the same type code 16 and
        /// size 4000 whatever its declared SQLite type, with a matching "SystemDataType"
        /// extended-info pair. Catalog and schema come from the fixed-name getters, not from the
        /// arguments. A null cursor yields an empty array.
        /// </summary>
        protected internal ColumnInfo[] ReadColumns2(DataRowCursor rset, ItemList<String> Cache, string catalog, string schema, string tableName) {
            ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();

            if (rset != null) {
                while (rset.ReadNext()) {
                    string catalogName = this.GetCatalogName2(rset);
                    string schemaName = this.GetSchemaName2(rset);

                    string columnName = rset.GetString("name");
                    int dataType = 16;
                    int dataSize = 4000;

                    ItemList<string> extendedInfo = new ItemList<string>();
                    extendedInfo.Add("SystemDataType");
                    extendedInfo.Add(RealDbDataAccessBase.GetTypeNameByCode(dataType));

                    ColumnInfo column = new ColumnInfo(rset.GetInt("cid"), catalogName, schemaName, tableName, columnName, dataType, 0, dataSize, 0, 0, false, true, false, rset.GetBool("notnull"), false, rset.GetBool("pk"), false, null, null, extendedInfo);
                    if (column != null) {
                        LogQuery(StringUtil2.QG("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", new string[] { column.GetColumnName(), column.GetDataTypeName(), column.GetDataType().ToString() }), DebugLogLevel);
                        columns.Add(column);
                    }
                }
                rset.ResetCursor();
            }

            LogQuery("Success getColumns. columnCount:" + columns.CM(), DebugLogLevel);
            return (ColumnInfo[])columns.f(typeof(ColumnInfo));
        }
        /// <summary>
        /// Boolean parameters are sent as Int32, matching ConvertValue, which turns bools into 1 or
        /// 0.
        /// </summary>
        protected internal override DbType MapDbType(DbType t) {
            if (t == DbType.Boolean)
                return DbType.Int32;
            else
                return t;
        }
        /// <summary>
        /// The checks run in order: null passes through, then any DateValue goes through
        /// ReadTimeValue with the GMT setting before the target type is looked at. Target 17 yields
        /// ToString(), and a bool with target 3 becomes 1 or 0. For example, true with target 3
        /// gives 1, and everything else is returned unchanged.
        /// </summary>
        protected internal override object ConvertValue(object value, int targetType, int dataSize) {
            if (value == null) {
                return null;
            }
            if (value is DateValue) {
                DateValue time = (DateValue)value;
                return RealDbDataAccessBase.ReadTimeValue(time, StoreGmtDateTime);
            }
            if (17 == targetType) {
                return value.ToString();
            }
            if (3 == targetType && value is bool) {
                return (true == (bool)value) ? 1 : 0;
            }
            return value;
        }
        /// <summary>
        /// Only non-null values of read type 6 take the date-time path with the GMT setting; nulls
        /// and other types use the base reader.
        /// </summary>
        protected internal override object ReadDataValue(IDataReader resultSet, int index, int readType) {
            if (6 == readType && !resultSet.IsDBNull(index)) {
                return this.ReadDateTimeValue(resultSet, index, StoreGmtDateTime);
            }
            else {
                return base.ReadDataValue(resultSet, index, readType);
            }

        }
        /// <summary>
        /// Returns false whenever StringUtil2.ge accepts the name. Otherwise it returns true if cF
        /// matches either "sqlite" or the connection class name.
        /// </summary>
        public static bool IsSqliteName(string severTypeName) {
            return !(StringUtil2.ge(severTypeName)) && (StringUtil2.cF(severTypeName, "sqlite") || StringUtil2.cF(severTypeName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
        }

        /// <summary>
        /// The identity value is read as SELECT MAX(col) AS col FROM table, so it is the largest
        /// value currently in the column.
        /// </summary>
        protected internal override string GetIdentityValueSql(string columnID, string tableName, string s, string t) {
            return StringUtil2.QG("SELECT MAX({0}) AS {1} FROM {2}", new string[] { columnID, columnID, this.BuildTableName(new SqlTable(tableName, s, t)) });
        }

        /// <summary>
        /// Verbosity defaults to ErrorLogLevel. A value that makes StringUtil2.z throw
        /// ProviderException is ignored and the default is kept. The writer is set not to delete
        /// rows.
        /// </summary>
        protected internal override BulkTransfer CreateCacheHandler() {
            string verbosity = DataConnection.GetConnectionProperty("Verbosity");
            int connectorVerbosity = RealDbDataAccessBase.ErrorLogLevel;
            if (!StringUtil2.ge(verbosity)) {
                try {
                    connectorVerbosity = StringUtil2.z(verbosity, connectorVerbosity);
                } catch (ProviderException) {
                }
            }
            BulkCacheWriter cacheWriter = new BulkCacheWriter(this, DataConnection.GetLogger(), connectorVerbosity, 2);
            cacheWriter.SetDeleteRows(false);
            return cacheWriter;
        }

        private string parameterPrefix;
        protected internal override string GetParameterName2(string name) {
            if (parameterPrefix == null) {
                string q = SqlDialect.ParameterFormat();
                if (!StringUtil2.ge(q)) {
                    parameterPrefix = q.Substring(0, 1);
                } else {
                    parameterPrefix = "";
                }
            }
            return parameterPrefix + name;
        }
        /// <summary>
        /// One MetaInfo is built per result column from the reader's schema table. When the parsed
        /// query has a non-wildcard column at that position, its alias, name and resolved table
        /// replace the reader's values. Otherwise ColumnName serves as both name and alias.
        /// </summary>
        protected internal override ItemList<MetaInfo> ReadSchemaMetaInfo(IDataReader resultSet, SqlStatement query) {
            DataTable rs_md = resultSet.GetSchemaTable();
            int columnCount = resultSet.FieldCount;

            ItemList<MetaInfo> columnContainer = new ItemList<MetaInfo>();

            // Get column informations by SqlQuery for reset more sure data type by add decimal point, datetime with offset. 
            SqlCollection<SqlColumn> sqlColumns = null;
            if (query != null) {
                sqlColumns = query.GetColumns();
            }

            for (int currentColumn = 0; currentColumn < columnCount; currentColumn++) {
                int rs_index = currentColumn;
                SqlColumn column = null;
                // The count check leaves column null for result positions beyond the parsed column
                // list, so those use reader metadata only.
                if (sqlColumns != null && sqlColumns.Count > currentColumn) {
                    column = (SqlColumn)sqlColumns.Get(currentColumn);
                }
                DataRow dr = rs_md.Rows[rs_index];

                Type winType = (Type)dr["DataType"];
                string catalog = dr["BaseCatalogName"] as string;
                string schema = dr["BaseSchemaName"] as string;
                string TableName = null;
                string TableAlias = null;
                string column_name = dr["ColumnName"] as string;
                string ColumnAlias = column_name;

                if (column != null && !(column is SqlWildcardColumn)) {
                    ColumnAlias = column.GetAlias();
                    column_name = column.GetColumnName();
                    SqlTable tableObj = RealDbDataAccessBase.GetResolvedTable(query, currentColumn);
                    if (tableObj != null) {
                        TableName = tableObj.GetName();
                        TableAlias = tableObj.GetAlias();
                    }
                }

                // The table falls back to the schema table's TableName, and a missing alias then
                // falls back to the table name.
                if (TableName == null)
                    TableName = dr["TableName"] as string;
                // Use table name as table alias when table alias is null
                if (TableAlias == null)
                    TableAlias = TableName;

                bool isKey = false;
                // Optional schema-table columns are probed with IndexOf, so a provider that omits
                // them gets defaults instead of an exception.
                if (rs_md.Columns.IndexOf("IsKey") > -1)
                    isKey = RealDbDataAccessBase.ToBoolOrDefault(dr["IsKey"], false);
                int jdbcType = GetTypeCodeByClrType(winType);
                string jdbcTypeName = SqlMetadataHelpers.CodeToTypeName(jdbcType);
                // Get SchemaTable to identify on the fly.
                if (resultSet is DataTypeNameReader) {
                    String NativeTypeName = ((DataTypeNameReader)resultSet).GetDataTypeName(rs_index);
                    if (NativeTypeName.IndexOf("(") >= 0) {
                        NativeTypeName = NativeTypeName.Substring(0, NativeTypeName.IndexOf("("));
                    }
                    jdbcType = RealDbDataAccessBase.GetTypeCodeByTypeName(NativeTypeName);
                    jdbcTypeName = SqlMetadataHelpers.CodeToTypeName(jdbcType);
                }

                ItemList<string> extendedInfo = new ItemList<string>();
                extendedInfo.Add("SystemDataType");
                extendedInfo.Add(jdbcTypeName);

                // Ordinal falls back to the reader index. Nullability defaults to the opposite of
                // isKey when IsNullable is absent or unreadable.
                columnContainer.Add(new MetaInfo((rs_md.Columns.IndexOf("Ordinal") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(dr["Ordinal"], rs_index) : rs_index, catalog, schema, TableName, TableAlias, column_name, ColumnAlias, jdbcType, 0, (rs_md.Columns.IndexOf("ColumnSize") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(dr["ColumnSize"], 0) : 0, (rs_md.Columns.IndexOf("NumericPrecision") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(dr["NumericPrecision"], 0) : 0, (rs_md.Columns.IndexOf("NumericScale") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(dr["NumericScale"], 0) : 0, false, false, false, (rs_md.Columns.IndexOf("IsNullable") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dr["IsNullable"], !isKey) : !isKey, (rs_md.Columns.IndexOf("IsReadOnly") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dr["IsReadOnly"], false) : false, isKey, (rs_md.Columns.IndexOf("IsAutoIncrement") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dr["IsAutoIncrement"], false) : false, null, null, extendedInfo));
            }

            return columnContainer;
        }
        protected internal override DbDataAdapter CreateDataAdapter() {
            return SqliteConnectionFactory.H.CreateDataAdapter();
        }
    }
}
