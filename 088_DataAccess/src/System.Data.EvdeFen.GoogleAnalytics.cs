/*
 * Adapts a shared relational data-access base to a Redshift database: it answers catalog, schema,
 * procedure, column and key queries, builds merge, sync and temp-table SQL, maps type names to
 * numeric codes, and trims strings by UTF-8 byte count. OpenConnection must run first, because it
 * fills catalogName, rebuildOptions and bytesPerCharacter, and most other methods read them. Each
 * metadata method folds its name arguments through StringUtil.ax when rebuildOptions reports
 * upper-case identifiers, otherwise through StringUtil.av, before it queries or delegates. The
 * merge methods read column lists through GetColumns and pass the finished SQL text to o.
 */
namespace DataAccess {
    internal class RedshiftProvider : RealDbDataAccess {
        /// <summary>
        /// Name of the connected database, taken from dbConnection.Database in OpenConnection; it
        /// is the only catalog this provider reports, and the procedure-parameter query filters on
        /// it.
        /// </summary>
        private string catalogName;
        /// <summary>
        /// Divisor for parameter sizes of code 16 in CreateProcedureParameterInfo; OpenConnection
        /// sets it again from the "bytespercharacter" connection property with 1 as the fallback
        /// argument.
        /// </summary>
        private int bytesPerCharacter = 1;
        public RedshiftProvider(EvdeFen.Sql.IDataConnection connection) : base(connection) {
        }
        public override ProviderCapabilities GetCache() {
            // Writes the result into the inherited capabilities field as well as returning it, so
            // later reads of that field see these flag changes.
            capabilities = base.GetCache();
            capabilities.R = true;
            capabilities.f = new string[]{"database", "server"};
            capabilities.v = true;
            capabilities.E = true;
            capabilities.P = true;
            capabilities.asq = true;
            capabilities.I = true;
            return capabilities;
        }
        public override string GetServerName() {
            return "RedShiftDataAccess";
        }
        public override EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
            // No query is run; the single catalog comes from catalogName, which OpenConnection
            // filled.
            this.EnsureConnected();
            n("Invoking getCatalogs()", RealDbDataAccess.api);
            n("Single Catalog:" + catalogName, RealDbDataAccess.api);
            return new EvdeFen.Sql.CatalogInfo[]{new EvdeFen.Sql.CatalogInfo(catalogName, null)};
        }
        public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
            this.EnsureConnected();
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                catalog = StringUtil.ax(catalog);
            } else {
                catalog = StringUtil.av(catalog);
            }
            n(StringUtil.YR("Invoking getSchemas({0})", new string[]{catalog}), RealDbDataAccess.api);
            // Single quotes in catalogName are doubled before it is spliced in as a string
            // literal, so a name such as O'Hara becomes 'O''Hara'. Every namespace row is returned
            // with that same catalog value, and ReadSchemas receives the folded catalog argument
            // along with the rows.
            return ReadSchemas(this.ExecuteSimpleQuery("select '" + (catalogName ?? "").Replace("'", "''") + "' as TABLE_CATALOG, nspname as TABLE_SCHEMA from pg_namespace", (EvdeFen.Sql.QueryParameterCollection)null), catalog);
        }
        protected internal override EvdeFen.Sql.TableInfo[] GetTableInfos(string catalog, string schema, bool includeViews) {
            // There is no EnsureConnected call here, so rebuildOptions must already have been set
            // by an earlier OpenConnection.
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                catalog = StringUtil.ax(catalog);
                schema = StringUtil.ax(schema);
            } else {
                catalog = StringUtil.av(catalog);
                schema = StringUtil.av(schema);
            }
            return base.GetTableInfos(catalog, schema, includeViews);
        }
        public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            this.EnsureConnected();
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                catalog = StringUtil.ax(catalog);
                schema = StringUtil.ax(schema);
            } else {
                catalog = StringUtil.av(catalog);
                schema = StringUtil.av(schema);
            }
            n(StringUtil.YR("Invoking getProcedures({0}, {1})", new string[]{catalog, schema}), RealDbDataAccess.api);
            // The catalog column is always NULL in this query; the joins to pg_description supply
            // the REMARKS column when a description exists. The procedure name is not filtered in
            // SQL; ReadProcedures receives it instead.
            string sql = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type  FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p  LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid)  LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc')  LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog')  WHERE p.pronamespace=n.oid ";
            EvdeFen.Sql.QueryParameterCollection parameters = null;
            // The schema filter uses LIKE, so % and _ in the argument act as wildcards; with a
            // null or empty schema the query runs with no parameters at all.
            if (!string.IsNullOrEmpty(schema)) {
                sql = sql + " AND n.nspname LIKE @schema ";
                parameters = new EvdeFen.Sql.QueryParameterCollection();
                parameters.Add(new EvdeFen.Sql.QueryParameter("schema", (object)schema));
            }
            sql += " ORDER BY specific_schema, specific_name ";
            TableReader reader = this.ExecuteSimpleQuery(sql, parameters);
            return ReadProcedures(reader, catalog, schema, procedure);
        }
        public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            this.EnsureConnected();
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                catalog = StringUtil.ax(catalog);
                schema = StringUtil.ax(schema);
                procedure = StringUtil.ax(procedure);
            } else {
                catalog = StringUtil.av(catalog);
                schema = StringUtil.av(schema);
                procedure = StringUtil.av(procedure);
            }
            n(StringUtil.YR("Invoking getProcedureParameters({0}, {1}, {2})", new string[]{catalog, schema, procedure}), RealDbDataAccess.api);
            string sql = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.PARAMETERS.numeric_scale as numeric_scale, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";
            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
            // @catalog is bound to catalogName, the connected database, not to the catalog
            // argument, so parameters from other catalogs are never returned whatever the caller
            // passes.
            parameters.Add(new EvdeFen.Sql.QueryParameter("catalog", (object)catalogName));
            // Each optional filter adds both a LIKE clause and its parameter, so the SQL text and
            // the parameter collection stay in step; an empty schema or procedure leaves that
            // filter out.
            if (!StringUtil.IsNullOrEmpty(schema)) {
                sql += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
                parameters.Add(new EvdeFen.Sql.QueryParameter("schema", (object)schema));
            }
            if (!StringUtil.IsNullOrEmpty(procedure)) {
                sql += " AND information_schema.routines.routine_name LIKE @procedure ";
                parameters.Add(new EvdeFen.Sql.QueryParameter("procedure", (object)procedure));
            }
            TableReader reader = this.ExecuteSimpleQuery(sql, parameters);
            return ReadProcedureParameters(reader, catalog, schema, procedure);
        }
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
            this.EnsureConnected();
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                catalog = StringUtil.ax(catalog);
                schema = StringUtil.ax(schema);
                table = StringUtil.ax(table);
            } else {
                catalog = StringUtil.av(catalog);
                schema = StringUtil.av(schema);
                table = StringUtil.av(table);
            }
            n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", new string[]{catalog, schema, table}), RealDbDataAccess.columnLogLevel);
            // The folded names are passed on as they are; the column argument is not used by this
            // method.
            return this.ReadEvdeFenColumns(catalog, schema, table);
        }
        public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            // Like GetTableInfos, this does not call EnsureConnected and so relies on
            // rebuildOptions already being set.
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                catalog = StringUtil.ax(catalog);
                schema = StringUtil.ax(schema);
                table = StringUtil.ax(table);
            } else {
                catalog = StringUtil.av(catalog);
                schema = StringUtil.av(schema);
                table = StringUtil.av(table);
            }
            return base.GetIndexes(catalog, schema, table);
        }
        public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            this.EnsureConnected();
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                catalog = StringUtil.ax(catalog);
                schema = StringUtil.ax(schema);
                table = StringUtil.ax(table);
            } else {
                catalog = StringUtil.av(catalog);
                schema = StringUtil.av(schema);
                table = StringUtil.av(table);
            }
            n(StringUtil.YR("Invoking getPrimaryKeys({0}, {1}, {2})", new string[]{catalog, schema, table}), RealDbDataAccess.api);
            return ReadEvdeFenPrimaryKeys(catalog, schema, table);
        }
        public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int foreignKeyType) {
            this.EnsureConnected();
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                catalog = StringUtil.ax(catalog);
                schema = StringUtil.ax(schema);
                table = StringUtil.ax(table);
            } else {
                catalog = StringUtil.av(catalog);
                schema = StringUtil.av(schema);
                table = StringUtil.av(table);
            }
            // The integer key type is turned into text with string.Concat only to fill the
            // placeholder; the unchanged int is what ReadEvdeFenForeignKeys receives.
            n(StringUtil.YR("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[]{catalog, schema, table, string.Concat((object)foreignKeyType)}), RealDbDataAccess.api);
            return this.ReadEvdeFenForeignKeys(catalog, schema, table, foreignKeyType);
        }
        public override EvdeFen.Sql.SqlTable ShortenTableName(EvdeFen.Sql.SqlTable table, bool nameOnly) {
            EvdeFen.Sql.SqlTable shortened = base.ShortenTableName(table, nameOnly);
            // With nameOnly, the catalog and schema are dropped and only the base name is kept,
            // with the alias carried over when there is one; otherwise the base result is returned
            // untouched.
            if (nameOnly) {
                if (shortened.HasAlias()) {
                    return new EvdeFen.Sql.SqlTable((string)null, (string)null, shortened.GetName(), shortened.GetAlias());
                }
                return new EvdeFen.Sql.SqlTable((string)null, (string)null, shortened.GetName(), (string)null);
            }
            return shortened;
        }
        public override string ProviderName() {
            return "Redshift";
        }
        protected internal override AssemblyLoader CreateDialect(string providerName, string connectionString, KeyValueMap<string, string> properties) {
            // The arguments are ignored; the result always comes from AssemblyLoader.Y for one
            // fixed assembly name, the same name IsRedshiftName accepts.
            return AssemblyLoader.Y("System.Data.CData.Redshift");
        }
        protected internal override void OpenConnection(bool open) {
            base.OpenConnection(open);
            // When shouldOpen is set, the database name is required, because catalog reporting and
            // the procedure-parameter query both depend on it; an empty name fails the open.
            if (shouldOpen) {
                catalogName = dbConnection.Database;
                if (StringUtil.IsNullOrEmpty(catalogName)) {
                    throw CreateException("The database name is empty.");
                }
            }
            // rebuildOptions and bytesPerCharacter are refreshed on every call, even when
            // shouldOpen is false.
            rebuildOptions = CreateRebuildOptions();
            bytesPerCharacter = StringUtil.Kh(GetConnectionProperty("bytespercharacter"), 1);
        }
        public override void CreateTempTable(EvdeFen.Sql.SqlTable table, string selectSql, string unused, bool temporary) {
            string tableName = table.GetName();
            string temporaryKeyword = temporary ? GetTemporaryKeyword(true) : "";
            // The table name is used as table.GetName() returns it and selectSql is wrapped in
            // parentheses; with temporary set the keyword comes from GetTemporaryKeyword(true),
            // otherwise the string is empty and a regular table is created. The third parameter
            // plays no part.
            string sql = "CREATE " + temporaryKeyword + " TABLE " + tableName + " AS (" + selectSql + ")";
            try {
                o(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (EvdeFen.Sql.QueryParameterCollection)null, 0);
            } catch (System.Exception ex) {
                // Any failure is rethrown as a ProviderException naming the table, with the
                // original exception kept as the inner exception.
                throw new ProviderException("[CDC Destination]", "Failed to create the temp table, table: '" + tableName + "', error: " + StringUtil.sw(ex), ex);
            }
        }
        public override ColumnDataResult MapRow(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, ConnectionSettings settings) {
            ConnectionSettings effectiveSettings = settings.Y();
            // Within the branch where flag 1 is set, bits 32 and 16 are cleared from N with the
            // masks -33 and -17, the two's-complement forms of ~32 and ~16; for example N = 49
            // (32+16+1) becomes 1. A message is passed to i for each bit that was cleared.
            if (effectiveSettings.b(1)) {
                if (effectiveSettings.C(32)) {
                    effectiveSettings.N &= -33;
                    i(RealDbDataAccess.columnLogLevel, (EvdeFen.Sql.ILogModule)LogEntry2.SqlCache.WithChannel(GetUserName()), "The column data type alteration is disabled.", System.Array.Empty<object>());
                }
                if (effectiveSettings.C(16)) {
                    effectiveSettings.N &= -17;
                    i(RealDbDataAccess.columnLogLevel, (EvdeFen.Sql.ILogModule)LogEntry2.SqlCache.WithChannel(GetUserName()), "The column size alteration is disabled.", System.Array.Empty<object>());
                }
            }
            // The base receives the adjusted settings object from settings.Y(), not the original
            // argument.
            return base.MapRow(resultSet, table, effectiveSettings);
        }
        public override void MergeTables(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target, ConnectionSettings settings) {
            // Only the target's parts are normalized; the source name is quoted as given.
            EvdeFen.Sql.SqlTable normalizedTarget = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
            string sourceName = GetQuotedTableName(source);
            string targetName = GetQuotedTableName(normalizedTarget);
            string targetAlias = normalizedTarget.GetName();
            string sourceAlias = "S";
            // The target alias is the bare target name, folded and quoted, and it is used on the
            // left of each ON comparison; the source is always aliased S.
            if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                targetAlias = rebuildOptions.QuoteIdentifier(StringUtil.ax(targetAlias));
            } else {
                targetAlias = rebuildOptions.QuoteIdentifier(StringUtil.av(targetAlias));
            }
            TextBuffer matchCondition = new TextBuffer();
            TextBuffer updateList = new TextBuffer();
            TextBuffer insertColumns = new TextBuffer();
            TextBuffer insertValues = new TextBuffer();
            EvdeFen.Sql.ColumnInfo[] sourceColumns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
            string sql;
            // Only target columns also found in the source take part. Match columns go into the ON
            // condition; every other shared column goes into the UPDATE SET list; all shared
            // columns go into the INSERT lists. For example, with target columns id, name, note,
            // source columns id, name, and id as the match column, ON compares id, SET updates
            // name, INSERT covers id and name, and note is left out.
            foreach (EvdeFen.Sql.ColumnInfo column in GetColumns(normalizedTarget.GetCatalog(), normalizedTarget.GetSchema(), normalizedTarget.GetName(), null)) {
                if (TableHelper.FindColumnIndex(sourceColumns, column.GetColumnName(), true) != -1) {
                    string columnName = rebuildOptions.QuoteIdentifierWithDot(rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ax(column.GetColumnName()) : StringUtil.av(column.GetColumnName()));
                    if (insertColumns.GetLength() > 0) {
                        insertColumns.Append(",");
                    }
                    if (insertValues.GetLength() > 0) {
                        insertValues.Append(",");
                    }
                    insertColumns.Append(columnName);
                    insertValues.Append(sourceAlias).Append(".").Append(columnName);
                    if (TableHelper.IsMatchColumn(column, settings)) {
                        if (matchCondition.GetLength() > 0) {
                            matchCondition.Append(" AND ");
                        }
                        matchCondition.Append(targetAlias).Append(".").Append(columnName);
                        matchCondition.Append("=");
                        matchCondition.Append(sourceAlias).Append(".").Append(columnName);
                    } else {
                        if (updateList.GetLength() > 0) {
                            updateList.Append(", ");
                        }
                        updateList.Append(columnName).Append("=").Append(sourceAlias).Append(".").Append(columnName);
                    }
                }
            }
            // The WHEN MATCHED clause appears only when at least one shared column is not a match
            // column; without it, matched rows are left unchanged and only unmatched source rows
            // are inserted.
            sql = string.Concat(new object[]{"MERGE INTO ", targetName, " USING ", sourceName, " AS ", sourceAlias, " ON ", matchCondition, updateList.GetLength() > 0 ? string.Concat((object)" WHEN MATCHED THEN UPDATE SET ", (object)updateList) : "", " WHEN NOT MATCHED THEN INSERT (", insertColumns, ") VALUES (", insertValues, ");"});
            o(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (EvdeFen.Sql.QueryParameterCollection)null, 0);
        }
        public override void MergeTableRows(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target, ConnectionSettings settings) {
            EvdeFen.Sql.SqlTable normalizedTarget = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
            EvdeFen.Sql.SqlTable normalizedSource = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(source.GetCatalog()), NormalizeIdentifier(source.GetSchema()), NormalizeIdentifier(source.GetName()));
            // Key column names come from settings.asi as they stand; both table names are
            // normalized and then shortened to maxTableNameLength before quoting.
            string[] keys = settings.asi;
            string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(normalizedTarget, maxTableNameLength));
            string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(normalizedSource, maxTableNameLength));
            string sql = "";
            // The full merge SQL is built only when both settings.L and settings.ase are true;
            // otherwise the update SQL is used, and its insert step runs only when bit 4 of
            // settings is not set.
            if (settings.L && settings.ase) {
                sql = this.BuildSyncMergeSql(normalizedTarget, normalizedSource, keys);
            } else {
                sql = this.BuildSyncUpdateSql(targetName, sourceName, keys, !settings.b(4));
            }
            o(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (EvdeFen.Sql.QueryParameterCollection)null, 0);
        }
        protected internal string BuildSyncUpdateSql(string targetTable, string sourceTable, string[] keys, bool insertRows) {
            TextBuffer sql = new TextBuffer();
            // Matching target rows that are still active (_cdatasync_active = 1) are closed:
            // active is set to 0 and _cdatasync_end takes the source row's _cdatasync_start. Key
            // columns and the sync columns are written without quoting.
            sql.Append("UPDATE ").Append(targetTable).Append(" SET _cdatasync_active = 0, _cdatasync_end = ").Append(sourceTable).Append("._cdatasync_start FROM ").Append(sourceTable).Append(" WHERE ");
            for (int index = 0; index < keys.Length; index++) {
                if (index != 0) {
                    sql.Append(" AND ");
                }
                // Keys are joined with AND, one equality per key; with keys {a, b} this gives T.a
                // = S.a AND T.b = S.b.
                sql.Append(targetTable).Append(".").Append(keys[index]).Append(" = ").Append(sourceTable).Append(".").Append(keys[index]);
            }
            sql.Append(" AND ").Append(targetTable).Append("._cdatasync_active = 1;");
            if (insertRows) {
                // The two statements share one string, separated by the semicolon above. SELECT *
                // inserts every source row, and the columns are matched by position, so source and
                // target must have the same column order.
                sql.Append("INSERT INTO ").Append(targetTable).Append(" SELECT * FROM ").Append(sourceTable);
            }
            return sql.ToString();
        }
        protected internal string BuildSyncMergeSql(EvdeFen.Sql.SqlTable target, EvdeFen.Sql.SqlTable source, string[] keys) {
            // The target's column list, read through GetColumns, sets the INSERT column order; the
            // SELECT lists the same names from alias A, so each source table must have every
            // target column under the same name.
            EvdeFen.Sql.ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
            string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, maxTableNameLength));
            string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, maxTableNameLength));
            TextBuffer sql = new TextBuffer();
            // This first statement matches BuildSyncUpdateSql's update, except that every
            // identifier is quoted with QuoteIdentifier.
            sql.Append("UPDATE ").Append(targetName).Append(" SET ").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 0, ").Append(QuoteIdentifier("_cdatasync_end")).Append(" = ").Append(sourceName).Append(".").Append(QuoteIdentifier("_cdatasync_start")).Append(" FROM ").Append(sourceName).Append(" WHERE ");
            for (int index = 0; index < keys.Length; index++) {
                if (index != 0) {
                    sql.Append(" AND ");
                }
                sql.Append(targetName).Append(".").Append(QuoteIdentifier(keys[index])).Append(" = ").Append(sourceName).Append(".").Append(QuoteIdentifier(keys[index]));
            }
            sql.Append(" AND ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1;");
            sql.Append("INSERT INTO ").Append(targetName).Append(" (");
            for (int index = 0; index < columns.Length; index++) {
                sql.Append(QuoteIdentifier(columns[index].GetColumnName()));
                if (index != columns.Length - 1) {
                    sql.Append(", ");
                } else {
                    sql.Append(")");
                }
            }
            sql.Append(" SELECT ");
            for (int index = 0; index < columns.Length; index++) {
                sql.Append("\"A\".");
                sql.Append(QuoteIdentifier(columns[index].GetColumnName()));
                if (index != columns.Length - 1) {
                    sql.Append(", ");
                }
            }
            sql.Append(" FROM ").Append(sourceName).Append(" AS \"A\" ");
            // Subquery B holds, for each key combination in the source, the largest
            // _cdatasync_start, named T. Joining A to B on the keys and requiring A's start to
            // equal T keeps only the newest source row per key; for example, rows for key 7 with
            // starts 10 and 20 give T = 20, and only the row started at 20 is inserted, and only
            // if it is active.
            sql.Append("INNER JOIN (SELECT ");
            for (int index = 0; index < keys.Length; index++) {
                if (index != 0) {
                    sql.Append(", ");
                }
                sql.Append(QuoteIdentifier(keys[index]));
            }
            sql.Append(", max(").Append(QuoteIdentifier("_cdatasync_start")).Append(") AS \"T\" FROM ").Append(sourceName).Append(" GROUP BY ");
            for (int index = 0; index < keys.Length; index++) {
                if (index != 0) {
                    sql.Append(", ");
                }
                sql.Append(QuoteIdentifier(keys[index]));
            }
            sql.Append(") AS \"B\" ");
            sql.Append("ON ");
            for (int index = 0; index < keys.Length; index++) {
                if (index != 0) {
                    sql.Append(" AND ");
                }
                sql.Append("\"A\".").Append(QuoteIdentifier(keys[index])).Append(" = \"B\".").Append(QuoteIdentifier(keys[index]));
            }
            sql.Append(" WHERE \"A\".").Append(QuoteIdentifier("_cdatasync_start")).Append(" = \"B\".\"T\" AND \"A\".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1;");
            return sql.ToString();
        }
        public override EvdeFen.Sql.SqlTable CreateTempTableFrom(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable temp, bool dropExisting, ConnectionSettings settings) {
            // The temp table is named by its normalized name alone, with no catalog or schema, and
            // that is the object returned.
            EvdeFen.Sql.SqlTable tempTable = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(temp.GetName()));
            string tempName = GetQuotedTableName(tempTable);
            string sourceName = GetQuotedTableName(source);
            // A failed drop is only passed to l; creation is attempted anyway.
            if (dropExisting) {
                string dropSql = StringUtil.YR("DROP TABLE IF EXISTS {0};\n", new string[]{tempName});
                try {
                    o(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(dropSql, (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (EvdeFen.Sql.QueryParameterCollection)null, 0);
                } catch (System.Exception ex) {
                    l(RealDbDataAccess.columnLogLevel, "Unable to drop the temp table[{0}], error: {1}", new object[]{tempName, StringUtil.sw(ex)});
                }
            }
            try {
                // WHERE 1=0 selects no rows, so the new temp table copies the source's column
                // layout but starts empty.
                string createSql = "CREATE LOCAL TEMP TABLE {0} AS SELECT * FROM {1} WHERE 1=0";
                o(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(StringUtil.YR(createSql, new string[]{tempName, sourceName}), (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (EvdeFen.Sql.QueryParameterCollection)null, 0);
                return tempTable;
            } catch (System.Exception ex) {
                throw LocalizedMessages.CreateException(ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]{tempTable == null ? "" : tempTable.GetFullName(), StringUtil.sw(ex)});
            }
        }
        protected internal override string[] ReadIdentifierInfoFromServer() {
            System.Data.Common.DbConnection connection = GetDbConnection();
            // These defaults name the connection properties to look for; a sys_options row named
            // CatalogProperty or SchemaProperty can replace them.
            string catalogProperty = "catalog";
            string schemaProperty = "schema";
            string sql = "select * from sys_options";
            System.Data.Common.DbCommand command = null;
            System.Data.Common.DbDataReader reader = null;
            try {
                command = connection.CreateCommand();
                command.CommandText = sql;
                reader = command.ExecuteReader();
                while (reader.Read()) {
                    // Rows are matched by their Name column through StringUtil.Iq, and the current
                    // default is passed to StringUtil.II alongside the row's Value.
                    if (StringUtil.Iq(reader["Name"].ToString(), "CatalogProperty")) {
                        catalogProperty = StringUtil.II(reader["Value"].ToString(), catalogProperty);
                    }
                    if (StringUtil.Iq(reader["Name"].ToString(), "SchemaProperty")) {
                        schemaProperty = StringUtil.II(reader["Value"].ToString(), schemaProperty);
                    }
                }
            } catch (System.Exception ex) {
                n("Failed to get the sys_options info, error message: " + StringUtil.sw(ex), 3);
                // A read failure is passed to n with level 3 and then rethrown; a failure while
                // closing, in the finally block, is only passed to n, so it never hides the
                // original exception.
                throw;
            } finally {
                try {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (command != null) {
                        command.Dispose();
                    }
                } catch (System.Exception ex) {
                    n("Failed to close the result set after getting the sys_options info, error message: " + StringUtil.sw(ex), 3);
                }
            }
            // The second query reuses the same connection and the command and reader variables;
            // the first reader and command were closed in the finally block above before these are
            // assigned.
            sql = "select * from sys_connection_properties";
            try {
                command = connection.CreateCommand();
                command.CommandText = sql;
                reader = command.ExecuteReader();
                // catalog stays null if no row matches catalogProperty; schema stays null if no
                // row matches schemaProperty. When a row does match, the catalog read passes null
                // as II's second argument and the schema read passes "public".
                string catalog = null;
                string schema = null;
                while (reader.Read()) {
                    if (StringUtil.Iq(reader["Name"].ToString(), catalogProperty)) {
                        catalog = StringUtil.II(reader["Value"].ToString(), null);
                    } else if (StringUtil.Iq(reader["Name"].ToString(), schemaProperty)) {
                        schema = StringUtil.II(reader["Value"].ToString(), "public");
                    }
                }
                // The result is a two-element array, catalog first and schema second.
                return new string[]{catalog, schema};
            } catch (System.Exception ex) {
                n("Failed to get the sys_connection_properties info, error message: " + StringUtil.sw(ex), 3);
                throw;
            } finally {
                try {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (command != null) {
                        command.Dispose();
                    }
                } catch (System.Exception ex) {
                    n("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil.sw(ex), 3);
                }
            }
        }
        protected internal override NameAndTypeNormalizer CreateSqlModifier() {
            return new NameAndTypeNormalizer(this, true, true);
        }
        protected internal override string GetCatalogName2(TableReader reader) {
            // The reader row is ignored; every catalog value reported is the connected database
            // name.
            return catalogName;
        }
        protected internal override string GetProcedureCatalog(TableReader reader) {
            return catalogName;
        }
        public override void SetCommandTimeout(System.Data.Common.DbCommand command, int timeout) {
            command.CommandTimeout = timeout;
        }
        protected internal override string BuildConnectionString(KeyValueMap<string, string> properties) {
            TextBuffer connectionString = new TextBuffer();
            string host = properties.J("host");
            // Host and port are both required; a null or empty value for either throws before any
            // text is returned.
            if (host == null || host.Length <= 0) {
                throw new ProviderException("PostgreSQL", "You must provide a server to connect.");
            }
            // Values are appended as given, each followed by a semicolon; for example host h and
            // port 1234 with nothing else set give "Host=h;Port=1234;". Database, user id and
            // password are added only when non-empty.
            connectionString.Append("Host=").Append(host).Append(";");
            string port = properties.J("port");
            if (port == null || port.Length <= 0) {
                throw new ProviderException("PostgreSQL", "To connect please provide a value for port.");
            }
            connectionString.Append("Port=").Append(port).Append(";");
            string database = properties.J("database");
            if (database != null && database.Length > 0) {
                connectionString.Append("Database=").Append(database).Append(";");
            }
            string userId = properties.J("userid");
            if (userId != null && userId.Length > 0) {
                connectionString.Append("UserName=").Append(userId).Append(";");
            }
            string password = properties.J("password");
            if (password != null && password.Length > 0) {
                connectionString.Append("Password=").Append(password).Append(";");
            }
            return connectionString.ToString();
        }
        protected internal override EvdeFen.Sql.SpParameterInfo CreateProcedureParameterInfo(TableReader reader, string catalog, string schema, string procedure) {
            string procedureName = reader.GetString("specific_name");
            string procedureSchema = reader.GetString("specific_schema", schema);
            string parameterName = reader.GetString("parameter_name");
            int dataType = MapTypeNameToCode(reader.GetString("data_type"));
            // The size is taken from the first of datetime_precision, numeric_precision and
            // character_maximum_length, through nested GetInt calls, and 2000 is the innermost
            // fallback.
            int size = reader.GetInt("datetime_precision", reader.GetInt("numeric_precision", reader.GetInt("character_maximum_length", 2000)));
            // Code 3, registered as boolean in the type map, always gets size 1. Code 16,
            // registered as varchar, is divided by bytesPerCharacter using integer division, so
            // 300 with a value of 3 becomes 100.
            if (dataType == 3) {
                size = 1;
            } else if (dataType == 16) {
                size /= bytesPerCharacter;
            }
            int mode = ParseParameterMode(reader.GetString("parameter_mode"));
            // The parameter's full name is built as [catalog].[schema].[procedure].[@name], with
            // the schema falling back to the schema argument when the row has none.
            return new EvdeFen.Sql.SpParameterInfo(reader.GetInt("ordinal_position"), StringUtil.YR("[{0}].[{1}].[{2}].[@{3}]", new string[]{catalog, procedureSchema, procedureName, parameterName}), catalog, procedureSchema, procedureName, parameterName, mode, dataType, size, ColumnSizing.q(dataType, size), reader.GetInt("numeric_scale", 0), false, false, RealDbDataAccess.GetTypeNameForCode(dataType), null, null);
        }
        public override object ConvertValue(object value, int dataType, int size) {
            // Non-boolean values for code 3 become true only when they equal a boxed int 1 under
            // Equals; every other value becomes false. Null skips this branch and goes on to the
            // base.
            if (value != null && dataType == 3 && !(value is bool)) {
                return value.Equals((object)1);
            }
            // Code 9, the UUID entry stored as varchar(36), is turned into its string form, and
            // null stays null.
            if (dataType == 9) {
                return value?.ToString();
            }
            return base.ConvertValue(value, dataType, size);
        }
        protected internal override object ReadColumnValue(System.Data.IDataReader reader, int index, int dataType) {
            // Code 6, the timestamp entry, is read through ReadValue with storeGmtDateTime; all
            // other codes go to the base.
            if (dataType == 6) {
                return ReadValue(reader, index, storeGmtDateTime);
            }
            return base.ReadColumnValue(reader, index, dataType);
        }
        protected internal override string BuildMaxValueQuery(string column, string catalog, string schema, string table) {
            // The column text is used both inside MAX and as its alias, so column id gives SELECT
            // MAX(id) AS id FROM the quoted table.
            return StringUtil.YR("SELECT MAX({0}) AS {1} FROM {2}", new string[]{column, column, GetQuotedTableName(new EvdeFen.Sql.SqlTable(catalog, schema, table))});
        }
        protected internal override IRowMapper CreateTransferLogger() {
            // The cast throws InvalidCastException if the base returns an object that is not a
            // CacheTableSynchronizer.
            return (CacheTableSynchronizer)base.CreateTransferLogger();
        }
        public override EvdeFen.Sql.RebuildOptions CreateRebuildOptions() {
            EvdeFen.Sql.RebuildOptions options = dialect.rH();
            // The lower-case flag is read with true as the second argument to StringUtil.Id and
            // the upper-case flag with false. The upper-case flag is the one every method here
            // checks to choose between StringUtil.ax and StringUtil.av.
            options.SetStoresLowercaseIdentifiers(StringUtil.Id(GetConnectionProperty("storeslowercaseidentifiers"), true));
            options.SetStoresUpperCaseIdentifiers(StringUtil.Id(GetConnectionProperty("storesuppercaseidentifiers"), false));
            return options;
        }
        public override string TruncateString(string value, int maxBytes, bool[] truncated) {
            // The string is encoded to UTF-8 and cut at maxBytes; truncated[0] records whether any
            // bytes were dropped, so the caller must pass an array of at least one element.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
            int limit = System.Math.Min(maxBytes, bytes.Length);
            int end = limit;
            truncated[0] = limit < bytes.Length;
            // When the last kept byte has its high bit set, the cut may fall inside a multi-byte
            // character. The loop walks back over continuation bytes (10xxxxxx) to the lead byte,
            // and end then points at that lead byte. The lead byte's pattern gives the character
            // length: 2 by default, 3 for 1110xxxx, and 4 for 11110xxx.
            if (end > 0 && (bytes[end - 1] & 128) != 0) {
                for (; (bytes[end - 1] & 64) == 0; end--) {
                }
                end--;
                int charLength = 2;
                if ((bytes[end] & 240) == 224) {
                    charLength = 3;
                } else if ((bytes[end] & 248) == 240) {
                    charLength = 4;
                }
                // The character is kept only if it ends exactly at limit; otherwise the cut moves
                // before its lead byte. For example, "héllo" is 6 bytes: maxBytes 3 keeps "hé",
                // and maxBytes 2 returns "h", because é needs bytes 1 and 2.
                if (end + charLength == limit) {
                    end = limit;
                }
            }
            return System.Text.Encoding.UTF8.GetString(bytes, 0, end);
        }
        protected internal override ObjectList CreateTypeMap() {
            // Entries are added in a fixed order, and each pairs a type name and SQL template with
            // a numeric code. Some codes and names repeat: two VARBYTE entries both use code 1,
            // and two entries use the string varchar.
            ObjectList typeMap = new ObjectList();
            DataTypeInfo2 varcharType = new DataTypeInfo2();
            varcharType.G = "varchar";
            varcharType.X = 16;
            varcharType.N = 65535;
            varcharType.y = "varchar({0})";
            varcharType.i = "length";
            varcharType.C = "VARCHAR";
            varcharType.Y = false;
            varcharType.p = true;
            varcharType.m = null;
            varcharType.T = null;
            varcharType.asl = 1;
            typeMap.Add((object)varcharType);
            DataTypeInfo2 charType = new DataTypeInfo2();
            charType.G = "char";
            charType.X = 23;
            charType.N = 4096;
            charType.y = "char({0})";
            charType.i = "length";
            charType.C = "CHAR";
            charType.Y = false;
            charType.p = true;
            charType.m = null;
            charType.T = null;
            charType.asl = 2;
            typeMap.Add((object)charType);
            DataTypeInfo2 charAsVarcharType = new DataTypeInfo2();
            charAsVarcharType.G = "varchar";
            charAsVarcharType.O = 16;
            charAsVarcharType.X = 23;
            charAsVarcharType.N = 65535;
            charAsVarcharType.y = "varchar({0})";
            charAsVarcharType.i = "length";
            charAsVarcharType.C = "CHAR";
            charAsVarcharType.Y = false;
            charAsVarcharType.p = true;
            charAsVarcharType.m = null;
            charAsVarcharType.T = null;
            charAsVarcharType.asl = 1;
            typeMap.Add((object)charAsVarcharType);
            DataTypeInfo2 booleanType = new DataTypeInfo2();
            booleanType.G = "boolean";
            booleanType.X = 3;
            booleanType.N = 5;
            booleanType.y = "boolean";
            booleanType.i = null;
            booleanType.C = "BIT";
            booleanType.Y = true;
            booleanType.p = true;
            booleanType.m = null;
            booleanType.T = null;
            booleanType.asl = 2;
            typeMap.Add((object)booleanType);
            DataTypeInfo2 binaryType = new DataTypeInfo2();
            binaryType.G = "VARBYTE";
            binaryType.X = 1;
            binaryType.N = int.MaxValue;
            binaryType.y = "VARBYTE({0})";
            binaryType.i = "length";
            binaryType.C = "BINARY";
            binaryType.Y = false;
            binaryType.p = true;
            binaryType.m = null;
            binaryType.T = null;
            binaryType.asl = 2;
            typeMap.Add((object)binaryType);
            DataTypeInfo2 varbinaryType = new DataTypeInfo2();
            varbinaryType.G = "VARBYTE";
            varbinaryType.X = 1;
            varbinaryType.N = int.MaxValue;
            varbinaryType.y = "VARBYTE({0})";
            varbinaryType.i = "length";
            varbinaryType.C = "VARBINARY";
            varbinaryType.Y = false;
            varbinaryType.p = true;
            varbinaryType.m = null;
            varbinaryType.T = null;
            varbinaryType.asl = 2;
            typeMap.Add((object)varbinaryType);
            DataTypeInfo2 bigintType = new DataTypeInfo2();
            bigintType.G = "bigint";
            bigintType.X = 12;
            bigintType.N = 19;
            bigintType.y = "bigint";
            bigintType.i = null;
            bigintType.C = "BIGINT";
            bigintType.Y = true;
            bigintType.p = true;
            bigintType.m = null;
            bigintType.T = null;
            bigintType.asl = 2;
            typeMap.Add((object)bigintType);
            DataTypeInfo2 integerType = new DataTypeInfo2();
            integerType.G = "integer";
            integerType.X = 11;
            integerType.N = 10;
            integerType.y = "integer";
            integerType.i = null;
            integerType.C = "INTEGER";
            integerType.Y = true;
            integerType.p = true;
            integerType.m = null;
            integerType.T = null;
            integerType.asl = 2;
            typeMap.Add((object)integerType);
            DataTypeInfo2 smallintType = new DataTypeInfo2();
            smallintType.G = "smallint";
            smallintType.X = 10;
            smallintType.N = 5;
            smallintType.y = "smallint";
            smallintType.i = null;
            smallintType.C = "SMALLINT";
            smallintType.Y = true;
            smallintType.p = true;
            smallintType.m = null;
            smallintType.T = null;
            smallintType.asl = 2;
            typeMap.Add((object)smallintType);
            DataTypeInfo2 floatType = new DataTypeInfo2();
            floatType.G = "float";
            floatType.X = 15;
            floatType.N = 24;
            floatType.y = "float({0})";
            floatType.i = "precision";
            floatType.C = "FLOAT";
            floatType.Y = true;
            floatType.p = true;
            floatType.m = null;
            floatType.T = null;
            floatType.asl = 2;
            typeMap.Add((object)floatType);
            DataTypeInfo2 doubleType = new DataTypeInfo2();
            doubleType.G = "float";
            doubleType.X = 8;
            doubleType.N = 53;
            doubleType.y = "float";
            doubleType.i = null;
            doubleType.C = "DOUBLE";
            doubleType.Y = true;
            doubleType.p = true;
            doubleType.m = null;
            doubleType.T = null;
            doubleType.asl = 2;
            typeMap.Add((object)doubleType);
            DataTypeInfo2 decimalType = new DataTypeInfo2();
            decimalType.G = "decimal";
            decimalType.X = 7;
            decimalType.N = 38;
            // This is the only template here with two placeholders, filled from precision and
            // scale.
            decimalType.y = "decimal({0}, {1})";
            decimalType.i = "precision, scale";
            decimalType.C = "DECIMAL";
            decimalType.Y = true;
            decimalType.p = false;
            decimalType.m = "37";
            decimalType.T = "0";
            decimalType.asl = 2;
            typeMap.Add((object)decimalType);
            DataTypeInfo2 dateType = new DataTypeInfo2();
            dateType.G = "date";
            dateType.X = 5;
            dateType.N = 3;
            dateType.y = "date";
            dateType.i = null;
            dateType.C = "DATE";
            dateType.Y = true;
            dateType.p = true;
            dateType.m = null;
            dateType.T = null;
            dateType.asl = 2;
            typeMap.Add((object)dateType);
            DataTypeInfo2 timeType = new DataTypeInfo2();
            timeType.G = "time";
            timeType.X = 17;
            timeType.N = 6;
            timeType.y = "time";
            timeType.i = null;
            timeType.C = "TIME";
            timeType.Y = true;
            timeType.p = true;
            timeType.m = null;
            timeType.T = null;
            timeType.asl = 2;
            typeMap.Add((object)timeType);
            DataTypeInfo2 timestampType = new DataTypeInfo2();
            timestampType.G = "timestamp";
            timestampType.X = 6;
            timestampType.N = 8;
            timestampType.y = "timestamp";
            timestampType.i = null;
            timestampType.C = "TIMESTAMP";
            timestampType.Y = true;
            timestampType.p = true;
            timestampType.m = null;
            timestampType.T = null;
            timestampType.asl = 2;
            typeMap.Add((object)timestampType);
            DataTypeInfo2 uuidType = new DataTypeInfo2();
            // UUID values are kept as fixed-width text of 36 characters, which is why ConvertValue
            // turns code 9 into a string.
            uuidType.G = "varchar(36)";
            uuidType.X = 9;
            uuidType.N = 36;
            uuidType.y = "varchar(36)";
            uuidType.i = null;
            uuidType.C = "UUID";
            uuidType.Y = false;
            uuidType.p = false;
            uuidType.m = null;
            uuidType.T = null;
            uuidType.asl = 2;
            typeMap.Add((object)uuidType);
            return typeMap;
        }
        protected internal override int MapTypeNameToCode(string typeName) {
            // Names are tested with StringUtil.IL in order. int2, int4 and int8 map to the
            // smallint, integer and bigint codes (10, 11, 12); float4 and float8 map to codes 15
            // and 8, the float and double entries. Any other name goes to the base.
            if (StringUtil.IL(typeName, "int2")) {
                return 10;
            }
            if (StringUtil.IL(typeName, "int4")) {
                return 11;
            }
            if (StringUtil.IL(typeName, "int8")) {
                return 12;
            }
            if (StringUtil.IL(typeName, "float4")) {
                return 15;
            }
            if (StringUtil.IL(typeName, "float8")) {
                return 8;
            }
            return base.MapTypeNameToCode(typeName);
        }
        public static bool IsRedshiftName(string name) {
            // Null or empty names are rejected first; otherwise a name counts if StringUtil.IL
            // accepts it against either "redshift" or the assembly name used by CreateDialect.
            return !StringUtil.IsNullOrEmpty(name) && (StringUtil.IL(name, "redshift") || StringUtil.IL(name, "System.Data.CData.Redshift"));
        }
    }
}
