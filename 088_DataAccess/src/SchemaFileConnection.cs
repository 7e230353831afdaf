/*
 * Implements a data-access layer whose work is done by named script files. For each operation it
 * resolves a script such as sys_transaction, sys_tables, sys_tablecolumns, sys_indexes or sys_sps.
 * When the script is found, it runs the script through RunQuery with a ColumnIndex of inputs and
 * turns the returned rows into catalog, schema, table, column, index, procedure or parameter info
 * objects. When a script is absent, several operations hand the call to nextDataAccess, and
 * catalogs, schemas and procedures merge results from both layers. ExecuteQuery sends CREATE, DROP
 * and ALTER TABLE to private helpers and other statements to sys_data.rsd or sys_call.rsd.
 * GetColumns and Connect can also write per-table schema files through CreateSchemaFile, guarded
 * by the generatingSchemaFiles flag.
 */
namespace DataAccess
{
    using global::System;
    using global::System.Collections.Generic;

    /// <summary>
    /// Used to define a class that implements the functionality of a DataAccess object.
    /// </summary>
    internal class SchemaFileConnection : DataAccessBase
    {
        /// <summary>
        /// Names handed to the NameCollector that BuildColumnInfos uses. The field is static, so
        /// one array serves every instance. It stays null until EnsureColumnAttributeNames fills it
        /// on the first BuildColumnInfos call.
        /// </summary>
        private static string[] columnAttributeNames;
        /// <summary>
        /// Set while GetColumns or Connect runs its schema-file generation block, and cleared in
        /// their finally clauses. While it is true, a nested call into either method skips
        /// generation, so generating one file cannot start another round of generation.
        /// </summary>
        private bool generatingSchemaFiles;
        /// <summary>
        /// Holds what ParseHttpMethods returned for the first table script in ExecuteQuery that
        /// yielded method info; -1 means nothing has been parsed yet. Once set, the same value is
        /// used to validate every later table statement on this instance, whichever script that
        /// statement targets.
        /// </summary>
        private int httpMethodFlags = -1;

        /// <summary>
        /// Creates a new SchemaFileConnection instance.
        /// </summary>
        /// <param name="dataConnection">Used to manage the connection between the DataAccess object and the user.</param>
        /// <param name="factory">Used to create new DataAccess objects.</param>
        public SchemaFileConnection(EvdeFen.Sql.IDataConnection dataConnection, EvdeFen.Sql.IDataAccess factory) : base((IConnectionHost) dataConnection, factory)
        {
        }

        /// <summary>
        /// Determines the physical file path from a table/procedure/view name.
        /// </summary>
        private string GetSchemaFilePath(string name)
        {
            // Callers pass script names without the extension, so "sys_tables" is looked up as
            // "sys_tables.rsd".
            string fileName = name + ".rsd";
            // The statement factory decides where the script lives. A null location means the
            // script is not available, and every caller then falls back to delegation, a default
            // value or an exception.
            ObjectLocation location = this.GetStatementFactory().ResolveObject(fileName);
            if (location == null)
            {
                return null;
            }
            // The returned path is built by StringUtil.II from the location's Resource and the
            // file name. Callers test it with IsNullOrEmpty, so an empty result is handled the
            // same as null.
            return StringUtil.II(location.Resource, fileName);
        }

        /// <summary>
        /// Gets the auto-commit setting for the underlying data source.
        /// </summary>
        /// <returns>The auto-commit setting for the underlying data source.</returns>
        public override bool GetAutoCommit()
        {
            // When the sys_transaction script exists, it serves every transaction verb in this
            // class (GETAUTOCOMMIT, SETAUTOCOMMIT, BEGIN, COMMIT, ROLLBACK, SETISOLATIONLEVEL),
            // with the Verb input selecting one. In that case nextDataAccess is not consulted at
            // all for this call.
            string scriptFile = this.GetSchemaFilePath("sys_transaction");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                input.Y("Verb", "GETAUTOCOMMIT");
                // AuthMode.Read is used for all transaction verbs, including the ones that change
                // state.
                ItemList2<ConnectionProperties2> rows = this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
                // Only the first row is examined. If rows is null or tG() is not above zero, the
                // script result is ignored and control falls through to the final return.
                if (rows != null && rows.tG() > 0)
                {
                    // The row's autocommit entry goes to StringUtil.Id with true as the second
                    // argument.
                    return StringUtil.Id(rows.yG(0).dL("autocommit"), true);
                }
            }
            else if (nextDataAccess != null)
            {
                return nextDataAccess.GetAutoCommit();
            }

            // Reached when the script gave no usable row, or when there is neither a script nor a
            // next layer; in both cases auto-commit is reported as on.
            return true;
        }

        /// <summary>
        /// Sets the auto-commit setting for the underlying data source.
        /// </summary>
        /// <param name="autoCommit">The auto-commit setting for the underlying data source.</param>
        public override void SetAutoCommit(bool autoCommit)
        {
            string scriptFile = this.GetSchemaFilePath("sys_transaction");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                input.Y("Verb", "SETAUTOCOMMIT");
                // The flag is sent as the literal text "true" or "false", not as a boolean object.
                input.Y("AutoCommit", autoCommit ? "true" : "false");
                // The returned rows are discarded; only the script's side effects matter.
                this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
            }
            else if (nextDataAccess != null)
            {
                // Without a script the next layer handles the call. With neither, setting
                // auto-commit does nothing and reports no error.
                nextDataAccess.SetAutoCommit(autoCommit);
            }
        }

        /// <summary>
        /// Begins a transaction in the connected data source.
        /// </summary>
        public override void BeginTransaction()
        {
            // Follows the same order as the other transaction calls: the script first, then
            // nextDataAccess, otherwise a silent no-op.
            string scriptFile = this.GetSchemaFilePath("sys_transaction");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                input.Y("Verb", "BEGIN");
                this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
            }
            else if (nextDataAccess != null)
            {
                nextDataAccess.BeginTransaction();
            }
        }

        /// <summary>
        /// Commits a transaction in the underlying data source.
        /// </summary>
        public override void CommitTransaction()
        {
            // A commit with neither a sys_transaction script nor a next layer completes without
            // doing anything.
            string scriptFile = this.GetSchemaFilePath("sys_transaction");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                input.Y("Verb", "COMMIT");
                this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
            }
            else if (nextDataAccess != null)
            {
                nextDataAccess.CommitTransaction();
            }
        }

        /// <summary>
        /// Rolls back a transaction in the underlying data source.
        /// </summary>
        public override void RollbackTransaction()
        {
            // A rollback with neither a sys_transaction script nor a next layer completes without
            // doing anything.
            string scriptFile = this.GetSchemaFilePath("sys_transaction");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                input.Y("Verb", "ROLLBACK");
                this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
            }
            else if (nextDataAccess != null)
            {
                nextDataAccess.RollbackTransaction();
            }
        }

        /// <summary>
        /// Returns the transaction isolation level of the underlying data source.
        /// </summary>
        /// <returns>One of the <see cref="EvdeFen.Sql.IsolationLevels"/> values.</returns>
        public override int GetIsolationLevel()
        {
            // Unlike SetIsolationLevel, reading the level never runs sys_transaction; only the
            // next layer can answer it.
            if (nextDataAccess != null)
            {
                return nextDataAccess.GetIsolationLevel();
            }
            // -1 is the int value of System.Data.IsolationLevel.Unspecified, which
            // SetIsolationLevel maps to REPEATABLE READ.
            return -1;
        }

        /// <summary>
        /// Sets the transaction isolation level of the underlying data source.
        /// </summary>
        /// <param name="level">Used to set the transaction isolation level. One of the <see cref="EvdeFen.Sql.IsolationLevels"/> values.</param>
        public override void SetIsolationLevel(int level)
        {
            string scriptFile = this.GetSchemaFilePath("sys_transaction");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                input.Y("Verb", "SETISOLATIONLEVEL");
                // The integer is compared with System.Data.IsolationLevel members cast to int. For
                // example, (int)IsolationLevel.ReadCommitted sends "READ COMMITTED" as the
                // IsolationLevel input.
                switch (level)
                {
                    case (int) global::System.Data.IsolationLevel.ReadUncommitted:
                        input.Y("IsolationLevel", "READ UNCOMMITTED");
                        break;
                    case (int) global::System.Data.IsolationLevel.RepeatableRead:
                    // Unspecified, the -1 that GetIsolationLevel returns without a next layer, is
                    // treated like RepeatableRead.
                    case (int) global::System.Data.IsolationLevel.Unspecified:
                        input.Y("IsolationLevel", "REPEATABLE READ");
                        break;
                    case (int) global::System.Data.IsolationLevel.ReadCommitted:
                        input.Y("IsolationLevel", "READ COMMITTED");
                        break;
                    case (int) global::System.Data.IsolationLevel.Serializable:
                        input.Y("IsolationLevel", "SERIALIZABLE");
                        break;
                    default:
                        // Any other value, such as Snapshot or Chaos, throws before the script
                        // runs. This check only applies when sys_transaction exists; otherwise the
                        // level goes to the next layer unchecked.
                        throw new ProviderException("ConnectionException", ErrorFactory.a("Feature is not supported.", new object[] {}));
                }

                this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
            }
            else if (nextDataAccess != null)
            {
                nextDataAccess.SetIsolationLevel(level);
            }
        }

        /// <summary>
        /// Resets all current connection properties.
        /// </summary>
        public override void Reset()
        {
            // Returns at once: httpMethodFlags keeps any cached value and nextDataAccess is not
            // told to reset.
            return;
        }

        /// <summary>
        /// Retrieves catalog metadata from the underlying data source.
        /// </summary>
        /// <returns>The catalogs that are returned in the form of a <see cref="EvdeFen.Sql.CatalogInfo"/> array.</returns>
        public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            ItemList2<EvdeFen.Sql.CatalogInfo> catalogs = new ItemList2<EvdeFen.Sql.CatalogInfo>();
            // Catalogs from the next layer are added first, so they come before the script's rows
            // in the returned array.
            if (nextDataAccess != null)
            {
                EvdeFen.Sql.CatalogInfo[] nextCatalogs = nextDataAccess.GetCatalogs();
                if (nextCatalogs != null)
                {
                    foreach (EvdeFen.Sql.CatalogInfo catalog in nextCatalogs)
                    {
                        catalogs.Add(catalog);
                    }
                }
            }

            // A missing sys_catalogs script ends in the exception below even when the next layer
            // supplied catalogs, so the merged list is only returned when the script exists.
            string scriptFile = this.GetSchemaFilePath("sys_catalogs");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                // No inputs are passed, and AuthMode.Metadata is used rather than Read.
                ItemList2<ConnectionProperties2> rows = this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, (ColumnIndex) null, 0, AuthMode.Metadata);
                if (rows != null)
                {
                    // The collector is built with null, unlike the one in BuildColumnInfos. Each
                    // row's CollectNames result becomes that catalog's attribute list.
                    NameCollector collector = new NameCollector(null);
                    using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i())
                    {
                        while (enumerator.MoveNext())
                        {
                            ConnectionProperties2 row = enumerator.Current;
                            string catalogName = row.dL("BaseCatalogName");
                            ItemList2<string> attributes = (ItemList2<string>) collector.CollectNames(row);
                            catalogs.Add(new EvdeFen.Sql.CatalogInfo(catalogName, attributes));
                        }
                    }
                }
            }
            else
            {
                throw ErrorFactory.Y("ConnectionException", "Invalid object name \'{0}\'.", new object[] {"sys_catalogs.rsd"});
            }

            return catalogs.T(typeof (EvdeFen.Sql.CatalogInfo));
        }

        /// <summary>
        /// Retrieves schema metadata from the underlying data source.
        /// </summary>
        /// <param name="catalog">The catalog that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <returns>The schemas that are returned in the form of a <see cref="EvdeFen.Sql.SchemaInfo"/> array.</returns>
        public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
        {
            // Schemas from the next layer come first, and the call fails below when sys_schemas is
            // missing, as GetCatalogs does.
            ItemList2<EvdeFen.Sql.SchemaInfo> schemas = new ItemList2<EvdeFen.Sql.SchemaInfo>();
            if (nextDataAccess != null)
            {
                EvdeFen.Sql.SchemaInfo[] nextSchemas = nextDataAccess.GetSchemas(catalog);
                if (nextSchemas != null)
                {
                    foreach (EvdeFen.Sql.SchemaInfo schema in nextSchemas)
                    {
                        schemas.Add(schema);
                    }
                }
            }

            string scriptFile = this.GetSchemaFilePath("sys_schemas");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                // A null catalog leaves the CatalogName key out of the inputs entirely.
                if (catalog != null)
                {
                    input.Y("CatalogName", catalog);
                }

                ItemList2<ConnectionProperties2> rows = this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Metadata);
                if (rows != null)
                {
                    using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i())
                    {
                        while (enumerator.MoveNext())
                        {
                            ConnectionProperties2 row = enumerator.Current;
                            // Attributes here come from GetAttributePairs, a flat name/value list.
                            // Catalogs, tables and procedures use a NameCollector instead.
                            ItemList2<string> attributes = SchemaFileConnection.GetAttributePairs(row);
                            schemas.Add(new EvdeFen.Sql.SchemaInfo(row.dL("BaseCatalogName"), row.dL("BaseSchemaName"), attributes));
                        }
                    }
                }
            }
            else
            {
                throw ErrorFactory.Y("ConnectionException", "Invalid object name \'{0}\'.", new object[] {"sys_schemas.rsd"});
            }

            return schemas.T(typeof (EvdeFen.Sql.SchemaInfo));
        }

        /// <summary>
        /// Retrieves table metadata from the underlying data source.
        /// </summary>
        /// <param name="catalog">The catalog that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="schema">The schema that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="tableName">The name of the table. Set to null to handle this value as a wildcard.</param>
        /// <param name="types">A list of table types to include. Accepted types are TABLE, VIEW, and SYSTEM_TABLE.</param>
        /// <returns>The tables that are returned in the form of a <see cref="EvdeFen.Sql.TableInfo"/> array.</returns>
        public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string tableName, string[] types)
        {
            // When sys_tables exists, its answer is final even if it is an empty array. The next
            // layer is asked only when GetTablesFromScript returns null, which happens when the
            // script is missing.
            EvdeFen.Sql.TableInfo[] tables = this.GetTablesFromScript(catalog, schema, tableName, types);
            if (tables != null)
            {
                return tables;
            }

            if (nextDataAccess != null)
            {
                return nextDataAccess.GetTables(catalog, schema, tableName, types);
            }

            // Returns an empty array rather than null when no source exists.
            return new EvdeFen.Sql.TableInfo[0];
        }

        /// <summary>
        /// Retrieves column metadata from the underlying data source.
        /// </summary>
        /// <param name="catalog">The catalog that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="schema">The schema that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="tableName">The name of the table. Set to null to handle this value as a wildcard.</param>
        /// <param name="columnName">The name of the column. Set to null to handle this value as a wildcard.</param>
        /// <returns>The columns that are returned in the form of a <see cref="EvdeFen.Sql.ColumnInfo"/> array.</returns>
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string tableName, string columnName)
        {
            // GetColumnsFromScript returns null only when sys_tablecolumns is missing. The next
            // layer is then asked, and columns can still be null if there is no next layer.
            EvdeFen.Sql.ColumnInfo[] columns = this.GetColumnsFromScript(catalog, schema, tableName);
            if (columns == null)
            {
                if (nextDataAccess != null)
                {
                    columns = nextDataAccess.GetColumns(catalog, schema, tableName, columnName);
                }
            }

            // Skipped entirely when this call is nested inside a generation already in progress.
            if (!this.generatingSchemaFiles)
            {
                bool locationChanged = false;
                try
                {
                    this.generatingSchemaFiles = true;

                    string generateSchemaFiles = this.connection.GetConnectionProperty("GenerateSchemaFiles");
                    bool ignoreGenerateSchemaFiles = this.connection.GetBoolSetting("_ignore_generateschemafiles", false);
                    // Generation runs only when IL matches "OnUse" against the GenerateSchemaFiles
                    // property and the _ignore_generateschemafiles setting is false. Connect uses
                    // the same test with "OnStart".
                    if (StringUtil.IL("OnUse", generateSchemaFiles) && !ignoreGenerateSchemaFiles)
                    {
                        // When U() on the schema location is non-null, f() is called here and E()
                        // in the finally block. locationChanged records that E() is owed, so the
                        // pair stays balanced even if generation throws.
                        if (this.GetSchemaLocation().U() != null)
                        {
                            this.GetSchemaLocation().f();
                            locationChanged = true;
                        }

                        // With no table named, one schema file is requested per table found in the
                        // column list. If columns is null, nothing is generated.
                        if (tableName == null && columns != null)
                        {
                            // Create one schema file for each table listed in the columns.
                            string lastCatalog = null;
                            string lastSchema = null;
                            string lastTable = null;
                            foreach (EvdeFen.Sql.ColumnInfo column in columns)
                            {
                                // A new file is requested whenever Iq returns false for the table,
                                // schema or catalog name compared with the previous column's.
                                // Columns of one table yield a single call only when they are
                                // adjacent: tables ordered A, A, B, A give three calls, for A, B
                                // and A again.
                                if (!StringUtil.Iq(lastTable, column.GetTableName()) || !StringUtil.Iq(lastSchema, column.GetSchemaName()) || !StringUtil.Iq(lastCatalog, column.GetCatalogName()))
                                {
                                    this.CreateSchemaFile(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName());
                                    lastCatalog = column.GetCatalogName();
                                    lastSchema = column.GetSchemaName();
                                    lastTable = column.GetTableName();
                                }
                            }
                        }
                        else if (tableName != null)
                        {
                            // A named table gets exactly one request, using the caller's catalog
                            // and schema, even when columns came back null or empty.
                            this.CreateSchemaFile(catalog, schema, tableName);
                        }
                    }
                }
                finally
                {
                    if (locationChanged)
                    {
                        this.GetSchemaLocation().E();
                    }

                    // Clearing the flag in finally lets later calls generate again, even after
                    // CreateSchemaFile throws (it does so when the DDL flag is not set).
                    this.generatingSchemaFiles = false;
                }
            }

            if (columns != null)
            {
                return columns;
            }
            // Never returns null; with neither a script nor a next layer the result is an empty
            // array.
            return new EvdeFen.Sql.ColumnInfo[0];
        }

        /// <summary>
        /// Retrieves primary key metadata from the underlying data source.
        /// </summary>
        /// <param name="catalog">The catalog that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="schema">The schema that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="tableName">The name of the table. Set to null to handle this value as a wildcard.</param>
        /// <returns>The primary keys that are returned in the form of a <see cref="EvdeFen.Sql.PrimaryKeyInfo"/> array.</returns>
        public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName)
        {
            // Primary keys never come from a script; only the next layer can supply them.
            if (nextDataAccess != null)
            {
                return nextDataAccess.GetPrimaryKeys(catalog, schema, tableName);
            }

            // Unlike GetTables and GetColumns, this returns null rather than an empty array when
            // there is no next layer.
            return null;
        }

        /// <summary>
        /// Retrieves foreign key metadata from the underlying data source.
        /// </summary>
        /// <param name="catalog">The catalog that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="schema">The schema that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="tableName">The name of the table. Set to null to handle this value as a wildcard.</param>
        /// <param name="direction">A bitmap of values from the ForeignKeyType enumeration.</param>
        /// <returns>The foreign keys that are returned in the form of a <see cref="EvdeFen.Sql.ForeignKeyInfo"/> array.</returns>
        public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int direction)
        {
            // Foreign keys, like primary keys, come only from the next layer, and the result stays
            // null without one.
            EvdeFen.Sql.ForeignKeyInfo[] foreignKeys = null;
            if (nextDataAccess != null)
            {
                foreignKeys = nextDataAccess.GetForeignKeys(catalog, schema, tableName, direction);
            }

            return foreignKeys;
        }

        /// <summary>
        /// Retrieves index metadata from the underlying data source.
        /// </summary>
        /// <param name="catalog">The catalog that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="schema">The schema that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="tableName">The name of the table. Set to null to handle this value as a wildcard.</param>
        /// <returns>The indexes that are returned in the form of a <see cref="EvdeFen.Sql.IndexInfo"/> array.</returns>
        public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string tableName)
        {
            ItemList2<EvdeFen.Sql.IndexInfo> indexes = new ItemList2<EvdeFen.Sql.IndexInfo>();
            string scriptFile = this.GetSchemaFilePath("sys_indexes");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ItemList2<ConnectionProperties2> rows = null;
                ColumnIndex input = new ColumnIndex();
                // Each filter is added to the inputs only when non-null, so a null argument leaves
                // that key out.
                if (catalog != null)
                {
                    input.Y("CatalogName", catalog);
                }

                if (schema != null)
                {
                    input.Y("SchemaName", schema);
                }

                if (tableName != null)
                {
                    input.Y("TableName", tableName);
                }

                // A ProviderException coded "404" is rethrown with a case-sensitivity hint
                // appended when the CaseSensitive option is on. Every other failure, or any
                // failure with the option off, is rethrown unchanged. GetProcedures,
                // GetProcedureParameters, GetColumnsFromScript and GetTablesFromScript wrap their
                // scripts the same way.
                try
                {
                    rows = this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
                }
                catch (ProviderException ex)
                {
                    if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil.Iq("404", ex.GetErrorCode()))
                    {
                        throw ErrorFactory.Y(ex.GetErrorCode(), ex.GetMessageText() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", (System.Exception) ex, new object[] {ProviderSettings.DatasourceName});
                    }

                    throw;
                }

                // Both options are read once, before the row loop, rather than per row.
                bool multipleSchemas = this.connection.Sx(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas);
                bool multipleCatalogs = this.connection.Sx(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs);
                // Maps each index name to the position of the last column recorded for it, so the
                // columns of a multi-column index are numbered in row order.
                KeyValueMap<string, int> positions = new KeyValueMap<string, int>();
                int position = 0;
                using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i())
                {
                    while (enumerator.MoveNext())
                    {
                        ConnectionProperties2 row = enumerator.Current;
                        // Catalog and schema restart from the connection's defaults on every row.
                        // A row's BaseCatalogName replaces the catalog only when multiple catalogs
                        // or schemas are supported, and BaseSchemaName replaces the schema only
                        // when multiple schemas are.
                        string catalogName = this.connection.GetCatalogName();
                        string schemaName = this.connection.GetSchemaName();
                        if (multipleSchemas | multipleCatalogs)
                        {
                            if (row.dL("BaseCatalogName") != null)
                            {
                                catalogName = row.dL("BaseCatalogName");
                            }

                            if (multipleSchemas && row.dL("BaseSchemaName") != null)
                            {
                                schemaName = row.dL("BaseSchemaName");
                            }
                        }

                        // This overwrites the tableName parameter itself, so a row without
                        // TableName inherits the previous row's table, or the caller's filter
                        // value on the first row.
                        if (row.dL("TableName") != null)
                        {
                            tableName = row.dL("TableName");
                        }

                        string columnName = row.dL("ColumnName");
                        string indexName = row.dL("IndexName");
                        // Kh receives 3 alongside the IndexType entry.
                        int indexType = StringUtil.Kh(row.dL("IndexType"), 3);
                        bool isKey = StringUtil.Id(row.dL("IsKey"), false);
                        // A key column is reported unique whatever its IsUnique entry says.
                        bool isUnique = isKey || StringUtil.Id(row.dL("IsUnique"), false);
                        if (StringUtil.IsNullOrEmpty(indexName))
                        {
                            // Rows without an index name get a generated one from catalog, schema,
                            // table and either "PRIMARYKEY" or the column name. All key columns of
                            // a table therefore share one generated index, while each non-key
                            // column gets its own.
                            indexName = ProviderHelpers.BuildIndexName(catalogName, schemaName, tableName, isKey ? "PRIMARYKEY" : columnName);
                        }

                        // Example: rows (IX_A, col1), (IX_A, col2), (IX_B, col3) get positions 0,
                        // 1 and 0. IX_A is already in the map when col2 arrives, so col2 gets J's
                        // stored value plus one.
                        if (positions.ContainsKey((object) indexName))
                        {
                            position = positions.J(indexName) + 1;
                        }
                        else
                        {
                            position = 0;
                        }

                        string sortOrder = row.dL("IndexSortOrder");
                        if (sortOrder == null)
                        {
                            // A missing sort order is sent as "A".
                            sortOrder = "A";
                        }

                        // Stores this row's position, so the next row with the same index name
                        // continues from it.
                        positions.x(indexName, position);
                        // ResolveCatalogName and ResolveSchemaName are applied only here, at
                        // output; generated index names were built from the unresolved names.
                        indexes.Add(new EvdeFen.Sql.IndexInfo(this.ResolveCatalogName(catalogName), this.ResolveSchemaName(schemaName), tableName, indexName, columnName, isUnique, isKey, indexType, sortOrder, position, null));
                    }
                }

                return indexes.T(typeof (EvdeFen.Sql.IndexInfo));
            }
            else
            {
                // Indexes have no fallback to nextDataAccess: without sys_indexes the call always
                // fails.
                throw new ProviderError("Get_indexes is not supported.");
            }
        }

        /// <summary>
        /// Retrieves procedure metadata from the underlying data source.
        /// </summary>
        /// <param name="catalog">The catalog that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="schema">The schema that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="procedureName">The procedure that this command corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <returns>The procedures that are returned in the form of an <see cref="EvdeFen.Sql.SpInfo"/> array.</returns>
        public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedureName)
        {
            ItemList2<EvdeFen.Sql.SpInfo> procedures = new ItemList2<EvdeFen.Sql.SpInfo>();
            string scriptFile = this.GetSchemaFilePath("sys_sps");
            // A missing sys_sps does not throw here. It simply contributes no rows, and the next
            // layer's procedures are still appended below.
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ItemList2<ConnectionProperties2> rows = null;
                ColumnIndex input = new ColumnIndex();
                if (catalog != null)
                {
                    input.Y("CatalogName", catalog);
                }

                if (schema != null)
                {
                    input.Y("SchemaName", schema);
                }

                if (procedureName != null)
                {
                    input.Y("ProcedureName", procedureName);
                }

                try
                {
                    rows = this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
                }
                catch (ProviderException ex)
                {
                    if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil.Iq("404", ex.GetErrorCode()))
                    {
                        throw ErrorFactory.Y(ex.GetErrorCode(), ex.GetMessageText() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", (System.Exception) ex, new object[] {ProviderSettings.DatasourceName});
                    }

                    throw;
                }

                NameCollector collector = new NameCollector(null);
                using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i())
                {
                    while (enumerator.MoveNext())
                    {
                        ConnectionProperties2 row = enumerator.Current;
                        string catalogName = row.dL("BaseCatalogName");
                        string schemaName = row.dL("BaseSchemaName");
                        string name = row.dL("ProcedureName");
                        string type = row.dL("ProcedureType");
                        if (StringUtil.IsNullOrEmpty(type))
                        {
                            // Rows without a ProcedureType are reported as "PROCEDURE".
                            type = "PROCEDURE";
                        }

                        string description = row.dL("Description");
                        // A row passes the catalog test when the caller gave no catalog, when the
                        // row has none, or when StringSlicer.o accepts the pair. The schema is
                        // tested the same way, and both must pass. The procedure name is not
                        // re-checked here; it only reaches the script as an input.
                        bool catalogMatches = (catalog == null || catalogName == null || StringSlicer.o(catalog, catalogName));
                        bool schemaMatches = (schema == null || schemaName == null || StringSlicer.o(schema, schemaName));
                        if (catalogMatches & schemaMatches)
                        {
                            ItemList2<string> attributes = (ItemList2<string>) collector.CollectNames(row);
                            procedures.Add(new EvdeFen.Sql.SpInfo(this.ResolveCatalogName(catalogName), this.ResolveSchemaName(schemaName), name, type, description, (IList<string>) attributes));
                        }
                    }
                }
            }

            // The next layer's procedures are appended after the script's. Entries are not
            // de-duplicated across the two layers.
            if (nextDataAccess != null)
            {
                EvdeFen.Sql.SpInfo[] nextProcedures = nextDataAccess.GetProcedures(catalog, schema, procedureName);
                if (nextProcedures != null)
                {
                    foreach (EvdeFen.Sql.SpInfo procedure in nextProcedures)
                    {
                        procedures.Add(procedure);
                    }
                }
            }

            return procedures.T(typeof (EvdeFen.Sql.SpInfo));
        }

        /// <summary>
        /// Retrieves procedure parameter metadata from the underlying data source.
        /// </summary>
        /// <param name="catalog">The catalog that this procedure corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="schema">The schema that this procedure corresponds to. Set to null to handle this value as a wildcard.</param>
        /// <param name="procedureName">The name of the procedure. Set to null to handle this value as a wildcard.</param>
        /// <returns>The procedure parameters that are returned in the form of an <see cref="EvdeFen.Sql.SpParameterInfo"/> array.</returns>
        public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName)
        {
            string scriptFile = this.GetSchemaFilePath("sys_spparams");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                ReaderFactory.CreateReader().cH("description", "Stored procedure listing from sys script.");
                // Each filter becomes an input only when non-null, as in the other metadata calls.
                if (procedureName != null)
                {
                    input.Y("ProcedureName", procedureName);
                }

                if (catalog != null)
                {
                    input.Y("CatalogName", catalog);
                }

                if (schema != null)
                {
                    input.Y("SchemaName", schema);
                }

                ItemList2<ConnectionProperties2> rows = null;
                try
                {
                    rows = this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
                }
                catch (ProviderException ex)
                {
                    if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil.Iq("404", ex.GetErrorCode()))
                    {
                        throw ErrorFactory.Y(ex.GetErrorCode(), ex.GetMessageText() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", (System.Exception) ex, new object[] {ProviderSettings.DatasourceName});
                    }

                    throw;
                }

                // The ordinal runs across the whole result, not per procedure: two procedures with
                // two parameters each get ordinals 0, 1, 2 and 3.
                int ordinal = 0;
                ItemList2<EvdeFen.Sql.SpParameterInfo> parameters = new ItemList2<EvdeFen.Sql.SpParameterInfo>();
                NameCollector collector = new NameCollector(null);
                using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i())
                {
                    while (enumerator.MoveNext())
                    {
                        ConnectionProperties2 row = enumerator.Current;
                        string catalogName = row.dL("BaseCatalogName");
                        string schemaName = row.dL("BaseSchemaName");
                        string name = row.dL("ProcedureName");
                        // Rows with an empty ProcedureName are skipped and do not consume an
                        // ordinal.
                        if (!StringUtil.IsNullOrEmpty(name))
                        {
                            string parameterName = row.dL("ParameterName");
                            string direction = row.dL("Direction");
                            string dataTypeName = row.dL("DataTypeName");
                            string columnSize = row.dL("ColumnSize");
                            if (StringUtil.IsNullOrEmpty(columnSize))
                            {
                                // A missing ColumnSize is sent on as the text "2000".
                                columnSize = "2000";
                            }

                            string numericScale = row.dL("NumericScale");
                            string description = row.dL("Description");
                            // Id receives true with IsNullable and false with IsRequired.
                            bool isNullable = StringUtil.Id(row.dL("IsNullable"), true);
                            bool isRequired = StringUtil.Id(row.dL("IsRequired"), false);
                            ItemList2<string> attributes = (ItemList2<string>) collector.CollectNames(row);
                            // Each accepted row's values, its resolved catalog and schema, the
                            // next ordinal and its attributes go to TypeNames.x, whose result is
                            // added to the list.
                            parameters.Add(TypeNames.x(this.ResolveCatalogName(catalogName), this.ResolveSchemaName(schemaName), name, parameterName, direction, isNullable, isRequired, dataTypeName, columnSize, numericScale, description, ordinal++, attributes));
                        }
                    }
                }

                // When the script exists, its result is returned even if it is empty, and the next
                // layer is not asked.
                return parameters.T(typeof (EvdeFen.Sql.SpParameterInfo));
            }

            if (nextDataAccess != null)
            {
                return nextDataAccess.GetProcedureParameters(catalog, schema, procedureName);
            }

            // An empty array, not null, when neither source exists.
            return new EvdeFen.Sql.SpParameterInfo[0];
        }

        /// <summary>
        /// Executes a query against the underlying data source.
        /// </summary>
        /// <param name="dataStatement">The statement that allows this call to access the DataAccess object.</param>
        /// <param name="parameters">The query parameters.</param>
        /// <param name="commandTimeout">The query timeout.</param>
        /// <returns>The query result set.</returns>
        public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.QueryParameterCollection parameters, int commandTimeout)
        {
            EvdeFen.Sql.IResultSet result = null;
            // The statement's SQLQuery and its parser drive every branch below.
            EvdeFen.Sql.SQLQuery query = dataStatement.GetQuery();
            EvdeFen.Sql.SqlParser parser = query.GetQuery();
            // Parameters are bound into the parser with the connection's time formats, unless
            // FlagTests.HasFlag2 is true for commandTimeout.
            if (!FlagTests.HasFlag2(commandTimeout))
            {
                ProviderHelpers.BindParameters(parser, parameters, this.connection.GetTimeFormats());
            }

            // DDL is checked in order: CREATE TABLE, DROP, ALTER TABLE. Each helper returns null
            // when it cannot find its script, which leaves result null and hands the statement to
            // nextDataAccess at the end.
            if (parser.GetCreateTable() != null)
            {
                result = this.CreateTable(query);
            }
            else if (parser.GetDrop() != null)
            {
                result = this.DropTable(query);
            }
            else if (parser.GetAlterTable() != null)
            {
                result = this.AlterTable(query);
            }
            else
            {
                int commandType = query.GetCommandType();
                string target = DataAccessBase.GetTargetName(query, commandType);
                // Targets that IsDeletedTable recognises are rewritten by TypeNames.M before being
                // used as the Table input.
                if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(target))
                {
                    target = TypeNames.M(target);
                }

                string scriptFile;
                // Command type 1 that is not a stored procedure runs through sys_data.rsd; every
                // other case, including type 4, runs through sys_call.rsd. The path is built from
                // the connection's ib() location, not through GetSchemaFilePath.
                if (commandType == 1 && !parser.IsStoredProcedure())
                {
                    scriptFile = StringUtil.o(this.connection.ib(), "sys_data.rsd");
                }
                else
                {
                    scriptFile = StringUtil.o(this.connection.ib(), "sys_call.rsd");
                }

                ColumnIndex values;
                // Pass-through queries get an empty input set and skip both the procedure and the
                // table checks below.
                if (ProviderHelpers.IsPassThroughQuery(this.connection, query))
                {
                    values = new ColumnIndex();
                }
                else if (query.GetCommandType() == 4 || parser.IsStoredProcedure())
                {
                    // Procedure input parameters are taken only when the statement is a
                    // DataStatement whose session is a StoredProcedureStatement; otherwise null is
                    // passed on.
                    ProcedureParameterCollection procedureParameters = null;
                    if (dataStatement is DataStatement)
                    {
                        QueryExecutor session = ((DataStatement) dataStatement).GetSession();
                        if (session != null && session is StoredProcedureStatement)
                        {
                            procedureParameters = ((StoredProcedureStatement) session).GetInputParameters();
                        }
                    }

                    int flags = EngineContext.FlagDatabase | EngineContext.FlagSchema | EngineContext.FlagFileSystem;
                    // A procedure is rejected only when QueryResource finds nothing under these
                    // three flags and the ValidateStoredProcedure option is on. That option falls
                    // back to the ValidateStoredProcedureParameters setting, which is false when
                    // absent. In all other cases the call proceeds.
                    if (this.QueryResource(scriptFile, flags) == null && this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.ValidateStoredProcedure, this.connection.GetBoolSetting("ValidateStoredProcedureParameters", false)))
                    {
                        throw new ProviderException("CoreException", StringUtil.Yh("<{0}> is not a valid stored procedure.", target));
                    }

                    values = this.BuildProcedureParameters(query, parameters, procedureParameters);
                }
                else
                {
                    // For table statements the script must resolve; otherwise the target is
                    // rejected as not a valid table.
                    if (this.GetStatementFactory().ResolveObject(scriptFile) == null)
                    {
                        throw new ProviderException("CoreException", StringUtil.Yh("<{0}> is not a valid table.", target));
                    }

                    // Input values are collected from the query only when RequiresInputArgs is
                    // set. Otherwise the script receives just the Table entry added below.
                    if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.RequiresInputArgs, false))
                    {
                        values = new StatementValueCollector(this.connection).BuildValues(query, parameters);
                    }
                    else
                    {
                        values = new ColumnIndex();
                    }

                    // Method info is parsed once: the runner's info is copied under
                    // "mirorel:methods" into a new reader and passed to ParseHttpMethods. If no
                    // runner or info is found, the field stays -1, no permission check runs, and
                    // the lookup is tried again on the next statement.
                    if (this.httpMethodFlags == -1)
                    {
                        EngineContext context = this.GetStatementFactory();
                        ObjectLocation location = context.ResolveObject(scriptFile);
                        MirorelScriptRunner runner = context.CreateEntry(location);
                        if (runner != null && runner.GetRecordInfo().V() != null)
                        {
                            ConnectionProperties2 reader = ReaderFactory.CreateReader();
                            reader.cH("mirorel:methods", runner.GetRecordInfo().V().k);
                            this.httpMethodFlags = base.ParseHttpMethods(reader);
                            this.ValidateStatementPermissions(query.GetQuery(), this.httpMethodFlags);
                        }
                    }
                    else
                    {
                        // Later statements reuse the cached flags without resolving the script
                        // again.
                        this.ValidateStatementPermissions(query.GetQuery(), this.httpMethodFlags);
                    }
                }

                if (values != null)
                {
                    // Every input set sent to the script carries the target name under Table.
                    values.Y("Table", target);
                }

                // The base ExecuteStatement runs the chosen script; the override in this class
                // only forwards to it.
                result = base.ExecuteStatement(dataStatement, query, parameters, commandTimeout, scriptFile, values);
            }

            // The next layer gets the statement only when this layer produced no result set, for
            // example when a DDL helper found no script.
            if (result == null && nextDataAccess != null)
            {
                result = nextDataAccess.ExecuteQuery(dataStatement, parameters, commandTimeout);
            }

            return result;
        }

        /// <summary>
        /// Tests the underlying data source connection settings.
        /// </summary>
        public override void TestConnection()
        {
            if (nextDataAccess != null)
            {
                // The next layer is tested first; if it throws, this layer's own checks never run.
                nextDataAccess.TestConnection();
            }

            // When the TestConnectionOp option names a handler type, that handler replaces the
            // sys_connect script, and the method returns right after it runs.
            System.Type handlerType = (System.Type) this.connection.GetOption(EvdeFen.Sql.DbOptions.TestConnectionOp);
            // The result of StringUtil.iJ for the type is cast to CacheHandlerBase and later
            // handed to dB on a command from BuildCommand.
            CacheHandlerBase handler = handlerType == (System.Type) null ? null : (CacheHandlerBase) StringUtil.iJ(handlerType);
            if (handler != null)
            {
                this.GetStatementFactory().BuildCommand(null, null).dB(handler);
                return;
            }

            string scriptFile = this.GetSchemaFilePath("sys_connect");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, (ColumnIndex) null, 0, AuthMode.Metadata);
            }
            else
            {
                // With no handler and no sys_connect script, the test fails with code "600", even
                // when the next layer passed its own test.
                throw ErrorFactory.Y("600", "This provider does not support testing connections.", new object[] {});
            }
        }

        /// <summary>
        /// Establishes a connection to the underlying data source.
        /// </summary>
        public override void Connect()
        {
            if (nextDataAccess != null)
            {
                // The next layer connects first, before any script at this layer runs.
                nextDataAccess.Connect();
            }

            // Only with connection pooling on is sys_connect.rsd run at connect time. It runs when
            // StringUtil.C accepts its path under ib() or when the catalog's V reports the file
            // name.
            if (this.connection.Sx(EvdeFen.Sql.DbOptions.UseConnectionPooling))
            {
                string fileName = "sys_connect.rsd";
                if (StringUtil.C(StringUtil.o(this.connection.ib(), fileName)) || this.GetCatalog().V(fileName))
                {
                    string scriptFile = StringUtil.o(this.connection.ib(), fileName);
                    this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, (ColumnIndex) null, 0, AuthMode.Metadata);
                }
            }

            // Same guard and location handling as GetColumns, but it is triggered by "OnStart" and
            // covers every table and view.
            if (!this.generatingSchemaFiles)
            {
                bool locationChanged = false;
                try
                {
                    this.generatingSchemaFiles = true;

                    string generateSchemaFiles = this.connection.GetConnectionProperty("GenerateSchemaFiles");
                    bool ignoreGenerateSchemaFiles = this.connection.GetBoolSetting("_ignore_generateschemafiles", false);
                    if (StringUtil.IL("OnStart", generateSchemaFiles) && !ignoreGenerateSchemaFiles)
                    {
                        if (this.GetSchemaLocation().U() != null)
                        {
                            this.GetSchemaLocation().f();
                            locationChanged = true;
                        }

                        // Passing null for catalog and schema asks CreateSchemaFiles for
                        // everything the connection lists.
                        this.CreateSchemaFiles(null, null);
                    }
                }
                finally
                {
                    if (locationChanged)
                    {
                        this.GetSchemaLocation().E();
                    }

                    this.generatingSchemaFiles = false;
                }
            }
        }

        /// <summary>
        /// Disconnects from the underlying data source.
        /// </summary>
        public override void Disconnect()
        {
            if (nextDataAccess != null)
            {
                // The next layer disconnects first and outside the try below, so its exceptions
                // still propagate.
                nextDataAccess.Disconnect();
            }

            // Failures of this layer's sys_disconnect script are logged through LogEvent and
            // swallowed.
            try
            {
                string scriptFile = this.GetSchemaFilePath("sys_disconnect");
                if (!StringUtil.IsNullOrEmpty(scriptFile))
                {
                    ColumnIndex input = new ColumnIndex();
                    // Sends an empty input set and uses AuthMode.Silent.
                    this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Silent);
                }
            }
            catch (System.Exception ex)
            {
                this.connection.LogEvent(0, LogEntry2.InfoConnect, ExceptionMessages.J(ex), new object[] {});
            }
        }

        /// <summary>
        /// Run a query against the underlying data source.
        /// </summary>
        /// <param name="dataStatement">The statement that allows this call to access the DataAccess object.</param>
        /// <param name="query">The query to run.</param>
        /// <param name="parameters">The parameters for the query.</param>
        /// <param name="commandTimeout">The query timeout.</param>
        /// <param name="sys_file">The RSD file to execute the query against.</param>
        /// <param name="user_props">The user properties.</param>
        /// <returns>The result set returned by the queried data source.</returns>
        protected override EvdeFen.Sql.IResultSet ExecuteStatement(EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int commandTimeout, string sys_file, ColumnIndex user_props)
        {
            return base.ExecuteStatement(dataStatement, query, parameters, commandTimeout, sys_file, user_props);
        }

        /// <summary>
        /// Validates and initializes column info.
        /// </summary>
        internal EvdeFen.Sql.ColumnInfo[] BuildColumnInfos(string tname, ItemList2<ConnectionProperties2> rows, bool includeHidden)
        {
            // Visible and hidden columns are collected separately. Hidden ones are appended at the
            // end, so visible positions stay contiguous from zero.
            ItemList2<EvdeFen.Sql.ColumnInfo> columns = new ItemList2<EvdeFen.Sql.ColumnInfo>();
            ItemList2<EvdeFen.Sql.ColumnInfo> hiddenColumns = new ItemList2<EvdeFen.Sql.ColumnInfo>();
            int ordinal = 0;
            // Catalog and schema defaults are declared outside the loop. Once a row sets
            // BaseCatalogName or BaseSchemaName, later rows that lack them keep that value.
            bool multipleSchemas = this.connection.Sx(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas);
            bool multipleCatalogs = this.connection.Sx(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs);
            bool normalizeSchema = this.connection.GetBoolSetting("Normalizeschema", false);
            string catalogName = this.connection.GetCatalogName();
            string schemaName = this.connection.GetSchemaName();
            bool upperCase = this.connection.UY();
            // Must run before the collector is built, because NameCollector is given the static
            // array.
            SchemaFileConnection.EnsureColumnAttributeNames();
            NameCollector collector = new NameCollector(SchemaFileConnection.columnAttributeNames);
            DataTypeDescriptor descriptor = this.connection.iq();
            for (int index = 0; index < rows.tG(); index++)
            {
                ConnectionProperties2 row = rows.yG(index);
                string dataTypeName = row.dL("DataTypeName");
                // DataTypeName takes precedence; SystemDataType is used only when DataTypeName is
                // null or empty.
                string typeName = StringUtil.IsNullOrEmpty(dataTypeName) ? row.dL("SystemDataType") : dataTypeName;
                string references = row.dL("References");
                // A non-empty References value, combined with IsKey, forms the last argument
                // passed to the descriptor calls below.
                bool hasReferences = !StringUtil.IsNullOrEmpty(references);
                bool isKey = StringUtil.Id(row.dL("IsKey"), false);
                bool isReadOnly = StringUtil.Id(row.dL("IsReadOnly"), false);
                bool isDbGenerated = StringUtil.Id(row.dL("IsDBGenerated"), false);
                bool isAutoIncrement = StringUtil.Id(row.dL("IsAutoIncrement"), false);
                // Scale text is looked up under NumericScale, then decimal_digits, then scale, and
                // the first non-null value is taken.
                string scaleText = row.dL("NumericScale");
                if (scaleText == null)
                {
                    scaleText = row.dL("NumericScale");
                }

                if (scaleText == null)
                {
                    scaleText = row.dL("decimal_digits");
                }

                if (scaleText == null)
                {
                    scaleText = row.dL("scale");
                }

                // Precision text is NumericPrecision, falling back to precision.
                string precisionText = row.dL("NumericPrecision");
                if (precisionText == null)
                {
                    precisionText = row.dL("precision");
                }

                EvdeFen.Sql.ResultDataType resolved;
                int dataType;
                int columnSize;
                int precision;
                int scale;
                // A null result from FilterIgnoredType selects the first branch below, which turns
                // the column into a string column.
                string providerType = this.FilterIgnoredType(typeName);
                string sizeText = row.dL("ColumnSize");
                // A longvarchar column uses defaultLongVarCharSize whatever ColumnSize says.
                // Otherwise a missing ColumnSize gives -1, and present text goes to Kh along with
                // -1.
                int size = StringUtil.Iq("longvarchar", typeName) ? defaultLongVarCharSize : sizeText == null ? -1 : StringUtil.Kh(sizeText, -1);
                if (providerType == null)
                {
                    // The descriptor still resolves the original type, but only its ColumnSize is
                    // kept, passed through CreateType. The column is then fixed at data type 16,
                    // provider type "string", and zero precision and scale.
                    dataType = TypeNames.a(typeName);
                    try
                    {
                        resolved = descriptor.ResolveDescriptorWithOptions(dataType, (object) size, precisionText, scaleText, isKey | hasReferences);
                    }
                    catch (System.Exception ex)
                    {
                        // Descriptor failures are rethrown as a ProviderException coded
                        // "DataTypeDescriptor", with the original as the inner exception.
                        throw new ProviderException("DataTypeDescriptor", StringUtil.sw(ex), ex);
                    }

                    columnSize = descriptor.CreateType(dataType, resolved.ColumnSize, isKey | hasReferences);
                    precision = 0;
                    scale = 0;
                    providerType = "string";
                    dataType = 16;
                }
                else
                {
                    dataType = TypeNames.a(providerType);
                    try
                    {
                        resolved = descriptor.ResolveDescriptorWithOptions(dataType, (object) size, precisionText, scaleText, isKey | hasReferences);
                    }
                    catch (System.Exception ex)
                    {
                        throw new ProviderException("DataTypeDescriptor", StringUtil.sw(ex), ex);
                    }

                    // In this branch size, precision and scale come straight from the resolved
                    // descriptor.
                    columnSize = resolved.ColumnSize;
                    precision = resolved.Precision;
                    scale = resolved.Scale;
                }

                // IsNullable falls back to is_nullable. When both are missing, Id receives !isKey,
                // so key columns default to not nullable.
                string nullableText = row.dL("IsNullable");
                if (nullableText == null)
                {
                    nullableText = row.dL("is_nullable");
                }

                bool isNullable = StringUtil.Id(nullableText, !isKey);
                // IsOwnedByDB defaults to isKey & isReadOnly.
                bool isOwnedByDb = StringUtil.Id(row.dL("IsOwnedByDB"), isKey & isReadOnly);
                bool isHidden = StringUtil.Id(row.dL("IsHidden"), false);
                // With Normalizeschema on, a visible column becomes hidden when its Normalized
                // entry is non-empty and Id, given true as default, returns false for it.
                if (!isHidden & normalizeSchema)
                {
                    string normalized = row.dL("Normalized");
                    if (!StringUtil.IsNullOrEmpty(normalized) && !StringUtil.Id(normalized, true))
                    {
                        isHidden = true;
                    }
                }

                // A row is dropped only when it is hidden and includeHidden is false;
                // GetColumnsFromScript always passes true.
                if (!(!includeHidden & isHidden))
                {
                    // Uses the same override rule as GetIndexes, but here the overridden values
                    // persist into later rows.
                    if (multipleSchemas | multipleCatalogs)
                    {
                        if (row.dL("BaseCatalogName") != null)
                        {
                            catalogName = row.dL("BaseCatalogName");
                        }

                        if (multipleSchemas && row.dL("BaseSchemaName") != null)
                        {
                            schemaName = row.dL("BaseSchemaName");
                        }
                    }

                    string tableName = row.dL("TableName");
                    if (tableName == null)
                    {
                        // Falls back to tname, which is null when GetColumnsFromScript was called
                        // without a table.
                        tableName = tname;
                    }

                    string columnName = row.dL("ColumnName");
                    // When UY() is true, all four names are upper-cased with ToUpper after the
                    // fallbacks. Because catalogName and schemaName persist across rows, the
                    // upper-cased values carry forward too.
                    if (upperCase)
                    {
                        if (catalogName != null)
                        {
                            catalogName = catalogName.ToUpper();
                        }

                        if (schemaName != null)
                        {
                            schemaName = schemaName.ToUpper();
                        }

                        if (tableName != null)
                        {
                            tableName = tableName.ToUpper();
                        }

                        if (columnName != null)
                        {
                            columnName = columnName.ToUpper();
                        }
                    }

                    int position;
                    // Example: rows A visible, H hidden, B visible give A position 0 and B
                    // position 1; H receives position 2 in the loop after this one.
                    if (!isHidden)
                    {
                        position = ordinal;
                        ordinal++;
                    }
                    else
                    {
                        // A placeholder only; hidden columns are rebuilt with real positions after
                        // the loop.
                        position = 0;
                    }

                    // The binary type is derived from providerType, which is "string" for every
                    // column that took the first branch.
                    int binaryType = TypeNames.o(providerType);
                    string description = row.dL("Description");
                    ItemList2<string> attributes = (ItemList2<string>) collector.CollectNames(row);
                    if (isHidden)
                    {
                        hiddenColumns.Add(new EvdeFen.Sql.ColumnInfo(0, catalogName, schemaName, tableName, columnName, dataType, binaryType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, (IList<string>) attributes));
                    }
                    else
                    {
                        columns.Add(new EvdeFen.Sql.ColumnInfo(position, catalogName, schemaName, tableName, columnName, dataType, binaryType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, (IList<string>) attributes));
                    }
                }
            }

            using (ItemEnumerator<EvdeFen.Sql.ColumnInfo> enumerator = hiddenColumns.i())
            {
                while (enumerator.MoveNext())
                {
                    EvdeFen.Sql.ColumnInfo hidden = enumerator.Current;
                    // Each hidden column is copied through CreateFrom with the next ordinal after
                    // the last visible one, keeping all its other properties.
                    EvdeFen.Sql.ColumnInfo column = EvdeFen.Sql.ColumnInfo.CreateFrom(hidden, ordinal++, hidden.GetCatalogName(), hidden.GetSchemaName(), hidden.GetTableName(), hidden.GetTableAlias(), hidden.GetColumnName(), hidden.GetColumnAlias(), hidden.GetDataType(), hidden.GetBinaryDataType(), hidden.GetColumnSize(), hidden.GetPrecision(), hidden.GetScale(), hidden.GetIsDbGenerated(), hidden.GetIsOwnedByDB(), hidden.GetIsHidden(), hidden.GetIsNullable(), hidden.GetIsReadonly(), hidden.GetIsKey(), hidden.GetIsAutoIncrement(), hidden.GetDescription(), hidden.GetReference());
                    columns.Add(column);
                }
            }

            return columns.T(typeof (EvdeFen.Sql.ColumnInfo));
        }

        /// <summary>
        /// Get columns metadata.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] GetColumnsFromScript(string catalog, string schema, string tableName)
        {
            // Starting with an empty list means that a skipped query still yields an empty array
            // rather than null.
            ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
            string scriptFile = this.GetSchemaFilePath("sys_tablecolumns");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                if (tableName != null)
                {
                    input.Y("TableName", tableName);
                }

                if (catalog != null)
                {
                    input.Y("CatalogName", catalog);
                }

                if (schema != null)
                {
                    input.Y("SchemaName", schema);
                }

                // When ia() on the connection is true, the script is not run. The empty, non-null
                // result then also keeps GetColumns from asking the next layer.
                if (rows.tG() == 0 && !this.connection.ia())
                {
                    try
                    {
                        rows = this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
                    }
                    catch (ProviderException ex)
                    {
                        if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil.Iq("404", ex.GetErrorCode()))
                        {
                            throw ErrorFactory.Y(ex.GetErrorCode(), ex.GetMessageText() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", (System.Exception) ex, new object[] {ProviderSettings.DatasourceName});
                        }

                        throw;
                    }
                }

                // The requested table name becomes the fallback for rows without TableName.
                return this.BuildColumnInfos(tableName, rows, true);
            }

            // Null is returned only when the script is missing; that tells GetColumns to delegate.
            return null;
        }

        /// <summary>
        /// Get tables metadata.
        /// </summary>
        private EvdeFen.Sql.TableInfo[] GetTablesFromScript(string catalog, string schema, string tableName, string[] types)
        {
            string scriptFile = this.GetSchemaFilePath("sys_tables");
            if (!StringUtil.IsNullOrEmpty(scriptFile))
            {
                ColumnIndex input = new ColumnIndex();
                if (catalog != null)
                {
                    input.Y("CatalogName", catalog);
                }

                if (schema != null)
                {
                    input.Y("SchemaName", schema);
                }

                if (tableName != null)
                {
                    input.Y("TableName", tableName);
                }

                if (types != null)
                {
                    // The types array is sent under TableType as a new List<string>.
                    input.Y("TableType", new List<string>(types));
                }

                ItemList2<ConnectionProperties2> rows = null;
                ItemList2<EvdeFen.Sql.TableInfo> tables = new ItemList2<EvdeFen.Sql.TableInfo>();
                if (rows == null || rows.tG() < 1)
                {
                    try
                    {
                        rows = this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 0, AuthMode.Read);
                    }
                    catch (ProviderException ex)
                    {
                        if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil.Iq("404", ex.GetErrorCode()))
                        {
                            throw ErrorFactory.Y(ex.GetErrorCode(), ex.GetMessageText() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", (System.Exception) ex, new object[] {ProviderSettings.DatasourceName});
                        }

                        throw;
                    }
                }

                // Names from the ReplicationSkipGetDeleted option become lower-cased keys, each
                // mapped to true.
                ColumnIndex skipGetDeleted = new ColumnIndex();
                foreach (string name in this.connection.Aq(EvdeFen.Sql.DbOptions.ReplicationSkipGetDeleted))
                {
                    skipGetDeleted.Y(name.ToLower(), (object) true);
                }

                NameCollector collector = new NameCollector(null);
                using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i())
                {
                    while (enumerator.MoveNext())
                    {
                        ConnectionProperties2 row = enumerator.Current;
                        string tableType = row.dL("TableType");
                        // With types given, a row is kept only if its TableType is non-empty and
                        // Im accepts it against types, so rows without a type are dropped. With
                        // types null, every row passes this test.
                        if (types == null || !StringUtil.IsNullOrEmpty(tableType) && StringUtil.Im(types, tableType))
                        {
                            string catalogName = row.dL("BaseCatalogName");
                            string schemaName = row.dL("BaseSchemaName");
                            string name = row.dL("TableName");
                            string description = row.dL("Description");
                            bool isHidden = StringUtil.Id(row.dL("IsHidden"), false);
                            // Catalog and schema are matched as in GetProcedures: a null on either
                            // side passes, otherwise StringSlicer.o decides.
                            bool catalogMatches = (catalog == null || catalogName == null || StringSlicer.o(catalog, catalogName));
                            bool schemaMatches = (schema == null || schemaName == null || StringSlicer.o(schema, schemaName));
                            if (catalogMatches & schemaMatches)
                            {
                                // SupportGetDeleted starts from Id with default true, then is
                                // turned off when av(name) is among the skip keys.
                                bool supportGetDeleted = StringUtil.Id(row.dL("SupportGetDeleted"), true);
                                if (supportGetDeleted)
                                {
                                    string key = StringUtil.av(name);
                                    if (skipGetDeleted.ContainsKey((object) key))
                                    {
                                        supportGetDeleted = false;
                                    }
                                }

                                // The final value is written back into the row before CollectNames
                                // runs, so the attribute list carries it rather than the script's
                                // original value.
                                row.cH("SupportGetDeleted", supportGetDeleted ? "true" : "false");
                                ItemList2<string> attributes = (ItemList2<string>) collector.CollectNames(row);
                                tables.Add(new EvdeFen.Sql.TableInfo(this.ResolveCatalogName(catalogName), this.ResolveSchemaName(schemaName), name, tableType, null, description, isHidden, attributes));
                            }
                        }
                    }
                }

                return tables.T(typeof (EvdeFen.Sql.TableInfo));
            }

            // Null tells GetTables that sys_tables is missing and the next layer should answer.
            return null;
        }

        /// <summary>
        /// Create a table.
        /// </summary>
        private EvdeFen.Sql.IResultSet CreateTable(EvdeFen.Sql.SQLQuery query)
        {
            EvdeFen.Sql.SqlParser parser = query.GetQuery();
            string scriptFile = this.GetSchemaFilePath("sys_tables");
            if (StringUtil.IsNullOrEmpty(scriptFile))
            {
                // Null makes ExecuteQuery hand the CREATE TABLE statement to the next layer.
                return null;
            }

            EvdeFen.Sql.SqlCreateTableStatement createTable = parser.GetCreateTable();
            ColumnIndex input = new ColumnIndex();
            // The script receives the table name, the original SQL text and the column lists built
            // by AddColumnDefinitions.
            input.Y("table", createTable.GetTableName());
            input.Y("query", parser.GetOriginal());
            SchemaFileConnection.AddColumnDefinitions(input, createTable.GetColumnDefinitions(), false);
            bool featureEnabled = false;
            // When the "create" feature is enabled, both the method check and the existence check
            // are skipped and the script runs directly.
            if (this.connection.IsFeatureEnabled("create"))
            {
                featureEnabled = true;
            }

            if (!featureEnabled)
            {
                string methods = this.FetchRecords(scriptFile, true).yG(0).dL("info:methods");
                // The first record's info:methods text must contain "post" after lower-casing;
                // otherwise CREATE TABLE is refused.
                if (methods == null || !methods.ToLower().Contains("post"))
                {
                    throw ErrorFactory.Y("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[] {});
                }

                // A table counts as existing when D(...).Y() is above zero. With IF NOT EXISTS, an
                // empty result with no columns is returned instead of an error.
                if (this.connection.D((string) null, (string) null, createTable.GetTableName()).Y() > 0)
                {
                    if (createTable.GetCreateIfNotExists())
                    {
                        return new ResultSetBuilder(this.connection, null).ApplyColumnFilter(new EvdeFen.Sql.ColumnInfo[0], new ItemList<ObjectList>()).GetResultSet();
                    }
                    else
                    {
                        throw ErrorFactory.Y("ExecuteException", "The table [{0}] already exists.", new object[] {createTable.GetTableName()});
                    }
                }
            }

            // A new DataStatement wraps the parser with command type 1. It is closed in finally
            // whether the script succeeds or throws.
            EvdeFen.Sql.IDataStatement statement = new DataStatement(this.connection, new EvdeFen.Sql.SQLQuery(parser, 1, (string) null, (string) null));
            try
            {
                // Runs with operation code 1 and AuthMode.Write; drop uses 3 and alter uses 2.
                this.RunQuery(statement, statement.GetQuery(), (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 1, AuthMode.Write);
                return new ResultSetBuilder(this.connection, null).SetPageSize(0).GetResultSet();
            }
            finally
            {
                statement.Close();
            }
        }

        /// <summary>
        /// Drop a table.
        /// </summary>
        private EvdeFen.Sql.IResultSet DropTable(EvdeFen.Sql.SQLQuery query)
        {
            EvdeFen.Sql.SqlParser parser = query.GetQuery();
            string scriptFile = this.GetSchemaFilePath("sys_tables");
            if (StringUtil.IsNullOrEmpty(scriptFile))
            {
                return null;
            }

            EvdeFen.Sql.SqlDropStatement drop = parser.GetDrop();
            ColumnIndex input = new ColumnIndex();
            input.Y("table", drop.GetTableName());
            input.Y("query", parser.GetOriginal());
            bool featureEnabled = false;
            if (this.connection.IsFeatureEnabled("drop"))
            {
                featureEnabled = true;
            }

            if (!featureEnabled)
            {
                string methods = this.FetchRecords(scriptFile, true).yG(0).dL("info:methods");
                // DROP TABLE requires "delete" in info:methods unless the "drop" feature is
                // enabled.
                if (methods == null || !methods.ToLower().Contains("delete"))
                {
                    throw ErrorFactory.Y("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[] {});
                }

                EvdeFen.Sql.SqlTable table = drop.GetTable();
                // The existence check passes the table's own catalog and schema, whereas
                // CreateTable passes null for both.
                if (this.connection.D(table.GetCatalog(), table.GetSchema(), table.GetName()).Y() <= 0)
                {
                    if (drop.GetDropIfExist())
                    {
                        // IF EXISTS on a missing table returns a result with page size -1, not the
                        // column-filtered empty result used by create and alter.
                        return new ResultSetBuilder(this.connection, null).SetPageSize(-1).GetResultSet();
                    }
                    else
                    {
                        throw ErrorFactory.Y("ExecuteException", "The table [{0}] does not exist.", new object[] {drop.GetTableName()});
                    }
                }
            }

            EvdeFen.Sql.IDataStatement statement = new DataStatement(this.connection, new EvdeFen.Sql.SQLQuery(parser, 1, (string) null, (string) null));
            try
            {
                // Operation code 3 with AuthMode.Write; the statement is closed in finally.
                this.RunQuery(statement, statement.GetQuery(), (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptFile, input, 3, AuthMode.Write);
                return new ResultSetBuilder(this.connection, null).SetPageSize(0).GetResultSet();
            }
            finally
            {
                statement.Close();
            }
        }

        /// <summary>
        /// Alter a table.
        /// </summary>
        private EvdeFen.Sql.IResultSet AlterTable(EvdeFen.Sql.SQLQuery query)
        {
            EvdeFen.Sql.SqlParser parser = query.GetQuery();
            // ALTER passes the bare "sys_tables.rsd" name to FetchRecords and RunQuery. It checks
            // for the file through ContentInspector on the ib() path or the catalog's V, not
            // through GetSchemaFilePath.
            string fileName = "sys_tables.rsd";
            if (!new ContentInspector(StringUtil.o(this.connection.ib(), fileName)).Xtt() && !this.GetCatalog().V(fileName))
            {
                return null;
            }

            EvdeFen.Sql.SqlAlterTableStatement alterTable = parser.GetAlterTable();
            ColumnIndex input = new ColumnIndex();
            input.Y("table", alterTable.GetTableName());
            input.Y("query", parser.GetOriginal());
            EvdeFen.Sql.AlterTableAction action = (EvdeFen.Sql.AlterTableAction) alterTable.GetAlterTableAction();
            // Only ADD, ALTER and DROP COLUMN set alteroption; any other alter option leaves the
            // key absent.
            switch (action.GetAlterOption())
            {
                case EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN:
                    input.Y("alteroption", "ADD COLUMN");
                    break;
                case EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN:
                    input.Y("alteroption", "ALTER COLUMN");
                    break;
                case EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN:
                    input.Y("alteroption", "DROP COLUMN");
                    break;
            }

            SchemaFileConnection.AddColumnDefinitions(input, action.GetColumnDefinitions(), action.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN);
            bool featureEnabled = false;
            if (this.connection.IsFeatureEnabled("alter"))
            {
                featureEnabled = true;
            }

            if (!featureEnabled)
            {
                string methods = this.FetchRecords(fileName, true).yG(0).dL("info:methods");
                // ALTER TABLE requires "merge" in info:methods unless the "alter" feature is
                // enabled.
                if (methods == null || !methods.ToLower().Contains("merge"))
                {
                    throw ErrorFactory.Y("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", new object[] {});
                }

                EvdeFen.Sql.SqlTable table = alterTable.GetTable();
                if (this.connection.D(table.GetCatalog(), table.GetSchema(), table.GetName()).Y() <= 0)
                {
                    if (alterTable.HasIfExists())
                    {
                        return new ResultSetBuilder(this.connection, null).ApplyColumnFilter(new EvdeFen.Sql.ColumnInfo[0], new ItemList<ObjectList>()).GetResultSet();
                    }
                    else
                    {
                        throw ErrorFactory.Y("ExecuteException", "The table [{0}] does not exist.", new object[] {alterTable.GetTableName()});
                    }
                }
            }

            EvdeFen.Sql.IDataStatement statement = new DataStatement(this.connection, new EvdeFen.Sql.SQLQuery(parser, 1, (string) null, (string) null));
            try
            {
                // Operation code 2 with AuthMode.Write.
                this.RunQuery(statement, statement.GetQuery(), (EvdeFen.Sql.QueryParameterCollection) null, 0, fileName, input, 2, AuthMode.Write);
                return new ResultSetBuilder(this.connection, null).SetPageSize(0).GetResultSet();
            }
            finally
            {
                statement.Close();
            }
        }

        /// <summary>
        /// Process columns.
        /// </summary>
        private static void AddColumnDefinitions(ColumnIndex input, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions, bool dropColumn)
        {
            // With null definitions, none of the column keys are added to the inputs.
            if (definitions != null)
            {
                // Builds nine parallel lists in which entry i of every list describes the i-th
                // definition. With two definitions, each list has two entries, and columnname[1]
                // pairs with iskey[1].
                ItemList2<string> columnNames = new ItemList2<string>();
                ItemList2<string> dataTypes = new ItemList2<string>();
                ItemList2<string> providerDataTypes = new ItemList2<string>();
                ItemList2<string> keys = new ItemList2<string>();
                ItemList2<string> columnSizes = new ItemList2<string>();
                ItemList2<string> scales = new ItemList2<string>();
                ItemList2<string> nullables = new ItemList2<string>();
                ItemList2<string> defaults = new ItemList2<string>();
                ItemList2<string> autoIncrements = new ItemList2<string>();
                foreach (EvdeFen.Sql.SqlColumnDefinition definition in definitions)
                {
                    columnNames.Add(definition.ColumnName);
                    dataTypes.Add(definition.DataType);
                    providerDataTypes.Add(definition.ProviderDataType);
                    // Booleans are sent as the text "true" or "false"; the other values are sent
                    // as given.
                    keys.Add(definition.IsKey ? "true" : "false");
                    columnSizes.Add(definition.ColumnSize);
                    scales.Add(definition.Scale);
                    nullables.Add(definition.IsNullable ? "true" : "false");
                    defaults.Add(definition.DefaultValue);
                    autoIncrements.Add(definition.AutoIncrement);
                }

                // Each list is stored under a lower-case key, apart from the rsbdatatype name used
                // for the provider types.
                input.Y("columnname", columnNames);
                input.Y("datatype", dataTypes);
                input.Y("rsbdatatype", providerDataTypes);
                input.Y("iskey", keys);
                input.Y("columnsize", columnSizes);
                input.Y("scale", scales);
                input.Y("isnullable", nullables);
                input.Y("columndefault", defaults);
                input.Y("autoincrement", autoIncrements);
            }
        }

        /// <summary>
        /// Returns each attribute name that has a value, followed by that value.
        /// </summary>
        private static ItemList2<string> GetAttributePairs(ConnectionProperties2 row)
        {
            // Every name returned by Ps is checked with cQ at index 0, and that call is repeated
            // to fetch the value.
            string[] names = row.Ps();
            ItemList2<string> pairs = new ItemList2<string>();
            for (int index = 0; index < names.Length; index++)
            {
                // Example: for names A and B where only A has value v, the result is A, v. A name
                // never appears without the value that follows it.
                if (row.cQ(names[index], 0) != null)
                {
                    pairs.Add(names[index]);
                    pairs.Add(row.cQ(names[index], 0));
                }
            }

            return pairs;
        }

        private static void EnsureColumnAttributeNames()
        {
            // Filled on first use; later calls keep the same array instance.
            if (SchemaFileConnection.columnAttributeNames == null)
            {
                SchemaFileConnection.columnAttributeNames = new string[] {"IsKey", "IsReadOnly", "IsDBGenerated", "IsAutoIncrement", "NumericScale", "ColumnSize", "IsNullable", "TableName", "IsOwnedByDB", "IsHidden", "ColumnName", "BaseCatalogName", "BaseSchemaName", "Description", "References", "DataTypeName", "decimal_digits", "scale"};
            }
        }

        /// <summary>
        /// Create a schema file.
        /// </summary>
        private void CreateSchemaFile(string catalog, string schema, string tableName)
        {
            // Generation requires LocalViewDdlFlag in settings.Hd(). Without it this throws, and
            // the exception escapes GetColumns or Connect after their finally blocks restore
            // state.
            if ((this.settings.Hd() & OperationNames.LocalViewDdlFlag) == 0)
            {
                throw ErrorFactory.Y("CreateSchema", "The provider does not allow the \"{0}\" operation.", new object[] {"CREATE SCHEMA"});
            }

            string scriptName = "CreateSchema";
            string fileName = tableName + ".rsd";
            try
            {
                // When TypeNames.b reports UpToDate for the table, nothing is written. Any
                // exception from that check is ignored, and generation goes ahead.
                if (TypeNames.b(this.connection.ib(), this.GetCatalog(), tableName) == SchemaCheckResult.UpToDate)
                {
                    return;
                }
            }
            catch (System.Exception)
            {
            }

            ColumnIndex input = new ColumnIndex();
            string fileNameKey = "FileName";
            string location = this.connection.ib();
            // When C returns false for the location, U is called with it before the file path is
            // built.
            if (!StringUtil.C(location))
            {
                StringUtil.U(location);
            }

            input.Y("TableName", tableName);
            // FileName is built by StringUtil.o from the location and tableName plus ".rsd".
            input.Y(fileNameKey, StringUtil.o(location, fileName));
            // The schema is sent only when multiple schemas are supported. An empty argument falls
            // back to the "schema" connection property, and the key is omitted if that is empty
            // too.
            if (this.connection.Sx(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas))
            {
                if (StringUtil.IsNullOrEmpty(schema))
                {
                    schema = this.connection.GetConnectionProperty("schema");
                }

                if (!StringUtil.IsNullOrEmpty(schema))
                {
                    input.Y("SchemaName", schema);
                }
            }

            // The catalog follows the same rule, falling back to the "catalog" connection
            // property.
            if (this.connection.Sx(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs))
            {
                if (StringUtil.IsNullOrEmpty(catalog))
                {
                    catalog = this.connection.GetConnectionProperty("catalog");
                }

                if (!StringUtil.IsNullOrEmpty(catalog))
                {
                    input.Y("CatalogName", catalog);
                }
            }

            try
            {
                // Runs CreateSchema.mirorel with operation code 1 and AuthMode.Write. Failures are
                // logged, so one table's failure does not stop CreateSchemaFiles from continuing
                // with the rest.
                this.RunQuery((EvdeFen.Sql.IDataStatement) null, (EvdeFen.Sql.SQLQuery) null, (EvdeFen.Sql.QueryParameterCollection) null, 0, scriptName + ".mirorel", input, 1, AuthMode.Write);
            }
            catch (System.Exception ex)
            {
                this.connection.LogEvent(0, LogEntry2.InfoConnect, StringUtil.sw(ex), new object[] {});
            }
        }

        /// <summary>
        /// Create static schema files.
        /// </summary>
        private void CreateSchemaFiles(string catalog, string schema)
        {
            // Both arrays start empty, so a listing that fails is logged and just yields no files.
            EvdeFen.Sql.TableInfo[] tables = new EvdeFen.Sql.TableInfo[0];
            EvdeFen.Sql.TableInfo[] views = new EvdeFen.Sql.TableInfo[0];
            try
            {
                ReadFlags tableFlags = new ReadFlags();
                // AllowNull follows ExpandCatalogSchemas (default true) and Cacheable is false;
                // the view listing below uses identical flags.
                tableFlags.AllowNull = this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                tableFlags.Cacheable = false;
                tables = this.connection.g(catalog, schema, (string) null, tableFlags);
            }
            catch (System.Exception ex)
            {
                this.connection.LogException(ex, 0);
            }

            try
            {
                ReadFlags viewFlags = new ReadFlags();
                viewFlags.AllowNull = this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                viewFlags.Cacheable = false;
                views = this.connection.l(catalog, schema, null, viewFlags);
            }
            catch (System.Exception ex)
            {
                this.connection.LogException(ex, 0);
            }

            for (int index = 0; index < tables.Length; index++)
            {
                EvdeFen.Sql.TableInfo table = tables[index];
                // Files are generated only for entries the IL check matches against "TABLE" here
                // and against "VIEW" in the view loop; other types are ignored.
                if (StringUtil.IL("TABLE", table.GetTableType()))
                {
                    this.CreateSchemaFile(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
                }
            }

            for (int index = 0; index < views.Length; index++)
            {
                EvdeFen.Sql.TableInfo view = views[index];
                if (StringUtil.IL("VIEW", view.GetTableType()))
                {
                    this.CreateSchemaFile(view.GetCatalogName(), view.GetSchemaName(), view.GetTableName());
                }
            }
        }

    }
}
