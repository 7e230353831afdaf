/*
 * Adapts a generic relational data-access base to SQLite. It answers metadata requests, builds the
 * connection string, converts values, and generates SQLite-specific SQL for upserts, table copies
 * and identity lookups. Tables, views and columns are read from the open connection's ADO.NET
 * GetSchema collections, wrapped in a DataRowCursor, and turned into records by the Read*
 * overrides. Catalog and schema are fixed labels ("EvdeFen" and the provider name) rather than
 * values read from the database, and BuildTableName strips them so they never reach generated SQL.
 * A nested rewriter turns INDEXOF calls into zero-based INSTR expressions and can add NOCASE
 * collation to column definitions.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Every metadata lookup here reports exactly one catalog and one schema. GetCatalogName2 and
    /// GetSchemaName2 return those same constants, so key and column records built from schema rows
    /// line up with what GetCatalogs and GetSchemas report.
    /// </summary>
    internal class SqliteMetadataProvider : RealDbDataAccessBase
    {
        /// <summary>
        /// Only hands the connection to the base class; there is no SQLite-specific state to set
        /// up.
        /// </summary>
        public SqliteMetadataProvider(EvdeFen.Sql.IDataConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the options lazily on the first call and caches them in Capabilities, so later
        /// calls return that same instance and any change a caller makes to it persists. Once
        /// Capabilities is non-null the defaults below are never applied again.
        /// </summary>
        public override ProviderOptions ConfigureSettings()
        {
            if (Capabilities == null)
            {
                Capabilities = new ProviderOptions();
                Capabilities.IsEnabled = false;
                // The only supported setting key is "data source", which matches the keyword
                // ApplyUncPathSetting looks for in the connection string.
                Capabilities.SupportedTypes = new String[]
                {
                     "data source"
                };
                Capabilities.UseQuotedIdentifiers = true;
                Capabilities.IsReadOnly = true;
            }
            return Capabilities;
        }

        /// <summary>
        /// Always returns one catalog named "EvdeFen", whatever the database contains. The second
        /// debug line records that a single fixed catalog is being reported.
        /// </summary>
        public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            EnsureConnected();
            LogQuery("Invoking getCatalogs()", RealDbDataAccessBase.DebugLogLevel);
            LogQuery("Single Catalog:EvdeFen", RealDbDataAccessBase.DebugLogLevel);
            return new EvdeFen.Sql.CatalogInfo[]
            {
                new EvdeFen.Sql.CatalogInfo("EvdeFen", null)
            };
        }

        /// <summary>
        /// A null catalog means "any catalog" and gets the single schema, and so does "EvdeFen" in
        /// any letter case. Any other name returns an empty array instead of an error.
        /// </summary>
        public override EvdeFen.Sql.SchemaInfo[] GetSchemas(String catalog)
        {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getSchemas({0})", new String[]
            {
                 catalog
            }), RealDbDataAccessBase.DebugLogLevel);
            // Example: "evdefen" passes the case-insensitive check and gets one schema named
            // "SQLite", while "main" returns an empty array.
            if (catalog != null && !StringUtil2.EqualsIgnoreCase(catalog, "EvdeFen"))
            {
                return new EvdeFen.Sql.SchemaInfo[0];
            }
            LogQuery(StringUtil2.Format("Single Schema. Catalog:{0}, Schema:{1}", new String[]
            {
                 "EvdeFen", GetProviderName()
            }), RealDbDataAccessBase.DebugLogLevel);
            return new EvdeFen.Sql.SchemaInfo[]
            {
                new EvdeFen.Sql.SchemaInfo("EvdeFen", GetProviderName(), null)
            };
        }

        /// <summary>
        /// Catalog and schema are ignored; only the table name reaches the SQLite key reader.
        /// </summary>
        public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, String schema, String table)
        {
            return ReadSqlitePrimaryKeys(table);
        }

        /// <summary>
        /// As with primary keys, only the table name and keyType are passed on, so every catalog or
        /// schema value gives the same result.
        /// </summary>
        public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, String schema, string table, int keyType)
        {
            return ReadSqliteForeignKeys(table, keyType);
        }

        /// <summary>
        /// Clones the options so the caller's flags stay unchanged, then clears two validation bits
        /// before handing off to the base implementation.
        /// </summary>
        public override ValidationResult ApplyColumnTypeChanges(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, ParseOptions options)
        {
            ParseOptions effectiveOptions = options.Clone();
            // The two bits are cleared only when parse flag 1 is set. Without that flag the
            // options pass through unchanged.
            if (effectiveOptions.HasParseFlag(1))
            {
                if (effectiveOptions.HasValidationFlag(32))
                {
                    // ANDing with -33, which is the bitwise complement of 32, clears just that
                    // bit. Example: flags 48 & -33 = 16, and the next step's & -17 then leaves 0.
                    effectiveOptions.validationFlags = (effectiveOptions.validationFlags & -33);
                    WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + GetLogSource() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
                }
                if (effectiveOptions.HasValidationFlag(16))
                {
                    effectiveOptions.validationFlags = (effectiveOptions.validationFlags & -17);
                    WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + GetLogSource() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
                }
            }
            return base.ApplyColumnTypeChanges(resultSet, table, effectiveOptions);
        }

        /// <summary>
        /// Builds a parameterised SQLite REPLACE INTO statement for the mapped columns. It also
        /// returns an empty DataTable whose columns mirror the parameters, and SetUpsertParameters
        /// later fills that table with rows of values.
        /// </summary>
        public override System.Data.Common.DbCommand PrepareUpsertCommand(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns, int[] columnIndexes, out System.Data.DataTable parameterTable)
        {
            EvdeFen.Sql.RebuildOptions rebuildOptions = RebuildOptions;
            TextBuilder columnList = new TextBuilder();
            TextBuilder valueList = new TextBuilder();
            // columnIndexes maps each target position to an index into columns, and -1 means the
            // position is skipped. The placeholder number comes from the position, not from a
            // counter of kept columns, so gaps survive. Example: {2, -1, 0} yields @p1 and @p3.
            for (int i = 0; i < columnIndexes.Length; i++)
            {
                if (columnIndexes[i] != -1)
                {
                    EvdeFen.Sql.ColumnInfo columnInfo = columns[columnIndexes[i]];
                    // A comma goes in only after the first kept column, so a leading -1 does not
                    // produce a leading comma. Both lists grow together, keeping names and values
                    // in the same order.
                    if (columnList.GetLength() > 0)
                    {
                        columnList.Append(",");
                        valueList.Append(",");
                    }
                    columnList.Append(rebuildOptions.QuoteIdentifierWithDot(columnInfo.GetColumnName()));
                    valueList.Append(new EvdeFen.Sql.SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(rebuildOptions));
                }
            }
            // REPLACE INTO is SQLite's insert-or-replace: a row that conflicts with a unique or
            // primary key is deleted and the new row is inserted.
            String text = BuildTableName(table);
            String commandText = "REPLACE INTO " + text + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
            EvdeFen.Sql.RebuildOptions parameterOptions = CreateRebuildOptions();
            System.Data.Common.DbCommand dbCommand = GetDbConnection().CreateCommand();
            dbCommand.CommandText = commandText;
            // None tells ADO.NET not to copy any output values or returned row back into the
            // source DataRow after each execution.
            dbCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;
            parameterTable = new System.Data.DataTable();
            // Repeats the numbering of the first loop with the same j + 1 rule, so each parameter
            // name lines up with its placeholder in the command text. Each SourceColumn holds the
            // column name so the parameter can be filled from the matching DataTable column.
            for (int j = 0; j < columnIndexes.Length; j++)
            {
                if (columnIndexes[j] != -1)
                {
                    EvdeFen.Sql.ColumnInfo columnInfo = columns[columnIndexes[j]];
                    System.Data.Common.DbParameter dbParameter = dbCommand.CreateParameter();
                    dbParameter.SourceColumn = columnInfo.GetColumnName();
                    dbParameter.ParameterName = new EvdeFen.Sql.SqlValueExpression("@p" + (j + 1)).GetValueAsNamedParameter(parameterOptions);
                    dbCommand.Parameters.Add(dbParameter);
                    // The columns are typed object so values of any type can be stored. Their
                    // order matches the parameter order, which SetUpsertParameters depends on.
                    parameterTable.Columns.Add(new System.Data.DataColumn(columnInfo.GetColumnName(), typeof(object)));
                }
            }
            return dbCommand;
        }

        /// <summary>
        /// DataRowCollection.Add(object[]) fills columns by position, so values must follow the
        /// order of the kept entries in columnIndexes. Passing more values than there are columns
        /// makes Add throw.
        /// </summary>
        public override void SetUpsertParameters(System.Data.DataTable parameterTable, object[] values)
        {
            parameterTable.Rows.Add(values);
        }

        /// <summary>
        /// Copies sourceTable into a new table named from targetTable, optionally dropping an
        /// existing table of that name first. It returns the normalised name so callers can refer
        /// to the copy.
        /// </summary>
        public override EvdeFen.Sql.SqlTable CreateTempTable(EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlTable targetTable, bool dropExisting, ParseOptions options)
        {
            // Each part is passed through the base class's NormalizeIdentifier explicitly, because
            // this class hides that name with an unrelated static method.
            EvdeFen.Sql.SqlTable sqlTable = new EvdeFen.Sql.SqlTable(base.NormalizeIdentifier(targetTable.GetCatalog()), base.NormalizeIdentifier(targetTable.GetSchema()), base.NormalizeIdentifier(targetTable.GetName()));
            String text = BuildTableName(sqlTable);
            String text2 = BuildTableName(sourceTable);
            // Without dropExisting, a table that already has the target name makes the CREATE
            // statement fail inside ExecuteNonQuery.
            if (dropExisting)
            {
                String sqlText = StringUtil2.Format("DROP TABLE IF EXISTS {0};\n", new String[]
                {
                     text
                });
                ExecuteNonQuery(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sqlText, null, EvdeFen.Sql.StatementType.DROP), 1), null, 0);
            }
            // CREATE TABLE ... AS SELECT copies column names and all rows. SQLite does not carry
            // keys or constraints over to the new table.
            String sqlText2 = StringUtil2.Format("CREATE TABLE {0} AS SELECT * FROM {1};", new String[]
            {
                 text,
                 text2
            });
            ExecuteNonQuery(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sqlText2, null, EvdeFen.Sql.StatementType.CREATE), 1), null, 0);
            return sqlTable;
        }

        /// <summary>
        /// The tables flag picks between the "Tables" and "Views" schema collections. Catalog and
        /// schema are not used as restrictions and go on to ReadTables unchanged.
        /// </summary>
        protected internal override EvdeFen.Sql.TableInfo[] ReadTableInfos(String catalog, String schema, bool tables)
        {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getTables({0}, {1})", new String[]
            {
                 catalog,
                 schema
            }), RealDbDataAccessBase.DebugLogLevel);
            DataRowCursor cursor;
            if (tables)
            {
                // The fourth restriction value filters on table type, so only entries of type
                // "TABLE" are returned. Views are fetched separately below.
                cursor = new DataRowCursor(Connection.GetSchema("Tables", new String[]
                {
                    null,
                    null,
                    null,
                    "TABLE"
                }));
            }
            else
            {
                // An array of three nulls applies no restriction, so every view is returned.
                cursor = new DataRowCursor(Connection.GetSchema("Views", new String[3]));
            }
            return ReadTables(cursor, catalog, schema, tables);
        }

        /// <summary>
        /// The base handling runs first, then the UNC adjustment on the same open connection.
        /// </summary>
        protected internal override void OnConnectionOpened(System.Data.Common.DbConnection connection)
        {
            base.OnConnectionOpened(connection);
            ApplyUncPathSetting(connection);
        }

        public override EvdeFen.Sql.ColumnInfo[] GetColumns(String catalog, String schema, String table)
        {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getColumns({0}, {1}, {2})", new String[]
            {
                 catalog,
                 schema,
                 table
            }), RealDbDataAccessBase.DebugLogLevel);
            // The third restriction value filters by table name, so a null table returns the
            // columns of every table.
            DataRowCursor cursor = new DataRowCursor(Connection.GetSchema("Columns", new String[]
            {
                null,
                null,
                table
            }));
            return ReadColumns(cursor, new ItemList<String>(), catalog, schema, table);
        }

        /// <summary>
        /// Always returns an empty array after connecting and logging, since SQLite has no stored
        /// procedures. The procedure argument is not even logged.
        /// </summary>
        public override EvdeFen.Sql.SpInfo[] GetProcedures(String catalog, String schema, String procedure)
        {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getProcedures({0}, {1})", new String[]
            {
                 catalog,
                 schema
            }), RealDbDataAccessBase.DebugLogLevel);
            return new EvdeFen.Sql.SpInfo[0];
        }

        /// <summary>
        /// Returns an empty array for the same reason as GetProcedures, so callers see no
        /// parameters for any name.
        /// </summary>
        public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure)
        {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getProcedureParameters({0}, {1}, {2})", new String[]
            {
                 catalog,
                 schema,
                 procedure
            }), RealDbDataAccessBase.DebugLogLevel);
            return new EvdeFen.Sql.SpParameterInfo[0];
        }

        /// <summary>
        /// Despite its name, this answers whether a provider name refers to this provider: false
        /// for null or empty input, true when it matches "sqlite" or "System.Data.SQLite" ignoring
        /// case.
        /// </summary>
        public static new bool NormalizeIdentifier(String providerName)
        {
            return !StringUtil2.IsNullOrEmpty(providerName) && (StringUtil2.MatchesIgnoreCase(providerName, "sqlite") || StringUtil2.MatchesIgnoreCase(providerName, "System.Data.SQLite"));
        }

        protected internal override String GetProviderName()
        {
            return "SQLite";
        }

        /// <summary>
        /// Ignores its arguments and always returns the dialect registered for
        /// "System.Data.SQLite".
        /// </summary>
        protected internal override DataProvider CreateDialect(String catalog, String schema, TypedHashtable<String, String> properties)
        {
            return DataProvider.GetProvider("System.Data.SQLite");
        }

        /// <summary>
        /// Creates a new rewriter on every call, with both base options turned off.
        /// </summary>
        protected internal override CatalogSchemaModifier CreateQueryModifier()
        {
            return new SqliteMetadataProvider.SqliteQueryRewriter(this, false, false);
        }

        /// <summary>
        /// The row is not read; catalog and schema always come back as the same labels GetCatalogs
        /// and GetSchemas report.
        /// </summary>
        protected internal override String GetCatalogName2(DataRowCursor row)
        {
            return "EvdeFen";
        }

        protected internal override String GetSchemaName2(DataRowCursor row)
        {
            return GetProviderName();
        }

        /// <summary>
        /// "database" takes priority, and "datasource" is read only when "database" is missing.
        /// Example: database=orders.db produces "Data Source=orders.db".
        /// </summary>
        protected internal override String BuildConnectionString(TypedHashtable<String, String> properties)
        {
            String text = properties.Get("database");
            if (text == null)
            {
                text = properties.Get("datasource");
            }
            // An empty string is rejected just like a missing key, and both raise a
            // ProviderException.
            if (text == null || text.Length <= 0)
            {
                throw new ProviderException("SQLite", "You must provide a value for the database to connect to.");
            }
            FileEntry databaseFile = new FileEntry(text);
            // The file must already exist, so this path never creates a new database file; a
            // missing file raises a ProviderException.
            if (!databaseFile.Exists())
            {
                throw new ProviderException("SQLite", "The specified database could not be found: " + text + ".");
            }
            TextBuilder builder = new TextBuilder();
            builder.Append("Data Source=").Append(text);
            return builder.ToString();
        }

        /// <summary>
        /// Turns one row of the "Columns" schema collection into a ColumnInfo. Catalog, schema and
        /// table fall back to the caller's arguments when the row has no value for them.
        /// </summary>
        protected internal override EvdeFen.Sql.ColumnInfo ReadColumnInfo(DataRowCursor row, ItemList<String> columns, string catalog, string schema, String table)
        {
            String catalogName = row.GetStringOrDefault("table_catalog", catalog);
            String schemaName = row.GetStringOrDefault("table_schema", schema);
            String tableName = row.GetStringOrDefault("table_name", table);
            String columnName = row.GetString("column_name");
            int typeCode = GetTypeCodeByName(row.GetString("data_type"));
            // Size comes from the first value found in this order: datetime precision, numeric
            // precision, character maximum length, otherwise 2000. Example: a text column with
            // only a maximum length of 50 gets 50.
            int columnSize = row.GetIntOrDefault("datetime_precision", row.GetIntOrDefault("numeric_precision", row.GetIntOrDefault("character_maximum_length", 2000)));
            // -99 is passed as the type code, so searchability is decided from the data type name.
            String isSearchable = this.GetIsSearchable(-99, row.GetString("data_type"));
            // The extras are stored as alternating key and value entries: the system type name for
            // typeCode, then the searchable flag.
            ItemList<String> extraProperties = new ItemList<String>();
            extraProperties.Add("SystemDataType");
            extraProperties.Add(RealDbDataAccessBase.GetTypeNameByCode(typeCode));
            extraProperties.Add("isSearchable");
            extraProperties.Add(isSearchable);
            // Nullability, read-only, primary key and autoincrement flags come straight from the
            // row's boolean columns. The ordinal position becomes the column's position.
            return new EvdeFen.Sql.ColumnInfo(row.GetInt("ordinal_position"), catalogName, schemaName, tableName, columnName, typeCode, 0, columnSize, DataTypeSizing.GetDisplaySize(typeCode, columnSize), row.GetInt("numeric_scale"), false, true, false, row.GetBool("isnullable"), row.GetBool("ISREADONLY"), row.GetBool("PRIMARY_KEY"), row.GetBool("AUTOINCREMENT"), null, null, extraProperties);
        }

        /// <summary>
        /// The catalog and schema arguments are not used; both names come from the fixed labels.
        /// </summary>
        protected internal override EvdeFen.Sql.PrimaryKeyInfo ReadPrimaryKeyInfo(DataRowCursor row, String catalog, String schema)
        {
            return new EvdeFen.Sql.PrimaryKeyInfo(row.GetShort("KEY_SEQ"), row.GetString("PK_NAME"), GetCatalogName2(row), GetSchemaName2(row), row.GetString("TABLE_NAME"), row.GetString("COLUMN_NAME"), null);
        }

        /// <summary>
        /// The primary-key side and the foreign-key side both get the same fixed catalog and
        /// schema, since all tables share one database.
        /// </summary>
        protected internal override EvdeFen.Sql.ForeignKeyInfo ReadForeignKeyInfo(DataRowCursor row, String catalog, String schema)
        {
            return new EvdeFen.Sql.ForeignKeyInfo(row.GetShort("KEY_SEQ"), GetCatalogName2(row), GetSchemaName2(row), row.GetString("PKTABLE_NAME"), row.GetString("PKCOLUMN_NAME"), GetCatalogName2(row), GetSchemaName2(row), row.GetString("FKTABLE_NAME"), row.GetString("FKCOLUMN_NAME"), row.GetString("PK_NAME"), row.GetString("FK_NAME"), row.GetInt("DEFERRABILITY"), null);
        }

        /// <summary>
        /// Returns the largest value in the column as the latest identity. Example: column id on
        /// table T gives "SELECT MAX(id) AS id FROM " plus T as formatted by BuildTableName. The
        /// column name is inserted as given, without quoting.
        /// </summary>
        protected internal override String GetIdentityValueSql(String columnName, String catalog, String schema, String table)
        {
            return StringUtil2.Format("SELECT MAX({0}) AS {1} FROM {2}", new String[]
            {
                 columnName,
                 columnName,
                 BuildTableName(new EvdeFen.Sql.SqlTable(catalog, schema, table))
            });
        }

        /// <summary>
        /// Booleans are sent as Int32, which matches ConvertValue storing bool as 1 or 0. All other
        /// types pass through unchanged.
        /// </summary>
        protected internal override System.Data.DbType MapDbType(System.Data.DbType dbType)
        {
            if (dbType == System.Data.DbType.Boolean)
            {
                return System.Data.DbType.Int32;
            }
            return dbType;
        }

        /// <summary>
        /// Does SQLite-specific conversions first and then hands the result to the base conversion.
        /// Only null returns early, unchanged.
        /// </summary>
        protected internal override Object ConvertValue(Object value, int typeCode, int size)
        {
            if (value == null)
            {
                return null;
            }
            // DateValue is turned into a time value first, according to StoreGmtDateTime, so the
            // type checks below see the converted object.
            if (value is DateValue)
            {
                value = RealDbDataAccessBase.ReadTimeValue((DateValue)value, StoreGmtDateTime);
            }
            // Code 17 is the TIME entry in CreateTypeMappings. Time values become text in
            // hours:minutes:seconds.milliseconds form.
            if (typeCode == 17)
            {
                if (value is TimeBase)
                {
                    return ((TimeBase)value).ToString();
                }
                if (value is TimeSpan)
                {
                    TimeSpan timeSpan = (TimeSpan)value;
                    // Each part is padded: 1 h 2 min 3.45 s gives "01:02:03.450". Days are not
                    // part of the format, so 26 hours gives "02:00:00.000".
                    return string.Format("{0:d2}:{1:d2}:{2:d2}.{3:d3}", new Object[]
                    {
                         timeSpan.Hours,
                         timeSpan.Minutes,
                         timeSpan.Seconds,
                         timeSpan.Milliseconds
                    });
                }
            }
            // Code 3 is the BIT entry in CreateTypeMappings, which is stored as INT, so true
            // becomes 1 and false becomes 0 before the base conversion.
            if (typeCode == 3 && value is bool)
            {
                value = ((bool)value) ? 1 : 0;
            }
            return base.ConvertValue(value, typeCode, size);
        }

        /// <summary>
        /// The log level starts at the error level. It is replaced by the connection's "Verbosity"
        /// property when that property is set and parses.
        /// </summary>
        protected internal override BulkTransfer CreateCacheHandler()
        {
            System.String text = DataConnection.GetConnectionProperty("Verbosity");
            int level = RealDbDataAccessBase.ErrorLogLevel;
            if (!StringUtil2.IsNullOrEmpty(text))
            {
                try
                {
                    // A value that fails to parse either falls back to the current level through
                    // ParseInt's default or throws a ProviderException. That exception is
                    // swallowed, so the error level stays in place either way.
                    level = StringUtil2.ParseInt(text, level);
                }
                catch (ProviderException)
                {
                }
            }
            BulkCacheWriter cacheWriter = new BulkCacheWriter(this, DataConnection.GetLogger(), level, 2);
            // Row deletion is turned off on the writer before it is returned.
            cacheWriter.SetDeleteRows(false);
            return cacheWriter;
        }

        /// <summary>
        /// Maps each generic DataType name to the SQLite column type used to create it. Several
        /// generic types share one SQLite type: BIT, INTEGER and SMALLINT all become INT; FLOAT,
        /// DOUBLE and DECIMAL become REAL; BINARY and UUID become BLOB; TIME and TIMESTAMP become
        /// DATETIME.
        /// </summary>
        protected internal override ObjectList CreateTypeMappings()
        {
            ObjectList typeMappings = new ObjectList();
            ColumnTypeInfo textType = new ColumnTypeInfo();
            textType.TypeName = "TEXT";
            // ProviderDbType is the type code used elsewhere in this class, for example 17 for
            // TIME and 3 for BIT in ConvertValue, and 1 for BLOB in GetTypeCodeByName.
            textType.ProviderDbType = 16;
            textType.ColumnSize = int.MaxValue;
            textType.CreateFormat = "TEXT";
            textType.CreateParameters = null;
            textType.DataType = "VARCHAR";
            textType.IsFixedLength = true;
            textType.IsFixedPrecisionScale = true;
            textType.Prefix = null;
            textType.Suffix = null;
            typeMappings.Add((Object)textType);
            ColumnTypeInfo bitType = new ColumnTypeInfo();
            bitType.TypeName = "INT";
            bitType.ProviderDbType = 3;
            bitType.ColumnSize = 10;
            bitType.CreateFormat = "INT";
            bitType.CreateParameters = null;
            bitType.DataType = "BIT";
            bitType.IsFixedLength = true;
            bitType.IsFixedPrecisionScale = true;
            bitType.Prefix = null;
            bitType.Suffix = null;
            typeMappings.Add((Object)bitType);
            ColumnTypeInfo binaryType = new ColumnTypeInfo();
            binaryType.TypeName = "BLOB";
            binaryType.ProviderDbType = 1;
            binaryType.ColumnSize = int.MaxValue;
            binaryType.CreateFormat = "BLOB";
            binaryType.CreateParameters = null;
            binaryType.DataType = "BINARY";
            binaryType.IsFixedLength = true;
            binaryType.IsFixedPrecisionScale = true;
            binaryType.Prefix = null;
            binaryType.Suffix = null;
            typeMappings.Add((Object)binaryType);
            ColumnTypeInfo bigintType = new ColumnTypeInfo();
            bigintType.TypeName = "BIGINT";
            bigintType.ProviderDbType = 12;
            bigintType.ColumnSize = 10;
            bigintType.CreateFormat = "BIGINT";
            bigintType.CreateParameters = null;
            bigintType.DataType = "BIGINT";
            bigintType.IsFixedLength = true;
            bigintType.IsFixedPrecisionScale = true;
            bigintType.Prefix = null;
            bigintType.Suffix = null;
            typeMappings.Add((Object)bigintType);
            ColumnTypeInfo integerType = new ColumnTypeInfo();
            integerType.TypeName = "INT";
            integerType.ProviderDbType = 11;
            integerType.ColumnSize = 10;
            integerType.CreateFormat = "INT";
            integerType.CreateParameters = null;
            integerType.DataType = "INTEGER";
            integerType.IsFixedLength = true;
            integerType.IsFixedPrecisionScale = true;
            integerType.Prefix = null;
            integerType.Suffix = null;
            typeMappings.Add((Object)integerType);
            ColumnTypeInfo smallintType = new ColumnTypeInfo();
            smallintType.TypeName = "INT";
            smallintType.ProviderDbType = 10;
            smallintType.ColumnSize = 10;
            smallintType.CreateFormat = "INT";
            smallintType.CreateParameters = null;
            smallintType.DataType = "SMALLINT";
            smallintType.IsFixedLength = true;
            smallintType.IsFixedPrecisionScale = true;
            smallintType.Prefix = null;
            smallintType.Suffix = null;
            typeMappings.Add((Object)smallintType);
            ColumnTypeInfo floatType = new ColumnTypeInfo();
            floatType.TypeName = "REAL";
            floatType.ProviderDbType = 15;
            floatType.ColumnSize = 53;
            floatType.CreateFormat = "REAL";
            floatType.CreateParameters = null;
            floatType.DataType = "FLOAT";
            floatType.IsFixedLength = true;
            floatType.IsFixedPrecisionScale = true;
            floatType.Prefix = null;
            floatType.Suffix = null;
            typeMappings.Add((Object)floatType);
            ColumnTypeInfo doubleType = new ColumnTypeInfo();
            doubleType.TypeName = "REAL";
            doubleType.ProviderDbType = 8;
            doubleType.ColumnSize = 53;
            doubleType.CreateFormat = "REAL";
            doubleType.CreateParameters = null;
            doubleType.DataType = "DOUBLE";
            doubleType.IsFixedLength = true;
            doubleType.IsFixedPrecisionScale = true;
            doubleType.Prefix = null;
            doubleType.Suffix = null;
            typeMappings.Add((Object)doubleType);
            ColumnTypeInfo decimalType = new ColumnTypeInfo();
            decimalType.TypeName = "REAL";
            decimalType.ProviderDbType = 7;
            decimalType.ColumnSize = 53;
            decimalType.CreateFormat = "REAL";
            decimalType.CreateParameters = null;
            decimalType.DataType = "DECIMAL";
            decimalType.IsFixedLength = true;
            decimalType.IsFixedPrecisionScale = true;
            decimalType.Prefix = null;
            decimalType.Suffix = null;
            typeMappings.Add((Object)decimalType);
            ColumnTypeInfo dateType = new ColumnTypeInfo();
            dateType.TypeName = "DATE";
            dateType.ProviderDbType = 5;
            dateType.ColumnSize = 3;
            dateType.CreateFormat = "DATE";
            dateType.CreateParameters = null;
            dateType.DataType = "DATE";
            dateType.IsFixedLength = true;
            dateType.IsFixedPrecisionScale = true;
            dateType.Prefix = null;
            dateType.Suffix = null;
            typeMappings.Add((Object)dateType);
            ColumnTypeInfo timeType = new ColumnTypeInfo();
            timeType.TypeName = "DATETIME";
            timeType.ProviderDbType = 17;
            timeType.ColumnSize = 5;
            timeType.CreateFormat = "DATETIME";
            timeType.CreateParameters = null;
            timeType.DataType = "TIME";
            timeType.IsFixedLength = true;
            timeType.IsFixedPrecisionScale = true;
            timeType.Prefix = null;
            timeType.Suffix = null;
            typeMappings.Add((Object)timeType);
            ColumnTypeInfo timestampType = new ColumnTypeInfo();
            timestampType.TypeName = "DATETIME";
            timestampType.ProviderDbType = 6;
            timestampType.ColumnSize = 8;
            timestampType.CreateFormat = "DATETIME";
            timestampType.CreateParameters = null;
            timestampType.DataType = "TIMESTAMP";
            timestampType.IsFixedLength = true;
            timestampType.IsFixedPrecisionScale = true;
            timestampType.Prefix = null;
            timestampType.Suffix = null;
            typeMappings.Add((Object)timestampType);
            // UUID is the only entry marked as neither fixed-length nor fixed precision and scale.
            // Its size is 16, matching the 16 bytes of a GUID.
            ColumnTypeInfo uuidType = new ColumnTypeInfo();
            uuidType.TypeName = "BLOB";
            uuidType.ProviderDbType = 9;
            uuidType.ColumnSize = 16;
            uuidType.CreateFormat = "BLOB";
            uuidType.CreateParameters = null;
            uuidType.DataType = "UUID";
            uuidType.IsFixedLength = false;
            uuidType.IsFixedPrecisionScale = false;
            uuidType.Prefix = null;
            uuidType.Suffix = null;
            typeMappings.Add((Object)uuidType);
            return typeMappings;
        }

        /// <summary>
        /// A "blob" type name, ignoring case, maps to code 1, the BINARY entry's code. Every other
        /// name is resolved by the base class.
        /// </summary>
        protected internal override int GetTypeCodeByName(String typeName)
        {
            if (StringUtil2.MatchesIgnoreCase(typeName, "blob"))
            {
                return 1;
            }
            return base.GetTypeCodeByName(typeName);
        }

        /// <summary>
        /// Rebuilds the table with only its name, so generated SQL never contains the fixed catalog
        /// and schema labels. Every statement built here through BuildTableName depends on this.
        /// </summary>
        protected internal override String BuildTableName(EvdeFen.Sql.SqlTable table)
        {
            EvdeFen.Sql.SqlTable sqlTable = new EvdeFen.Sql.SqlTable(null, null, table.GetName(), null);
            return base.BuildTableName(sqlTable);
        }

        /// <summary>
        /// Looks in the connection string for a data source that starts with a backslash, as a UNC
        /// share path such as \\server\share\db.sqlite does. Only in that case does it try to set
        /// ParseViaFramework to true.
        /// </summary>
        private void ApplyUncPathSetting(System.Data.Common.DbConnection connection)
        {
            System.Data.Common.DbConnectionStringBuilder dbConnectionStringBuilder = new System.Data.Common.DbConnectionStringBuilder();
            dbConnectionStringBuilder.ConnectionString = connection.ConnectionString;
            bool isUncPath = false;
            // Both spellings of the keyword are accepted, ignoring case. If both are present,
            // either one starting with a backslash is enough.
            foreach (String dbConnectionStringBuilderKeyword in dbConnectionStringBuilder.Keys)
            {
                if (StringUtil2.EqualsIgnoreCase("datasource", dbConnectionStringBuilderKeyword) || StringUtil2.EqualsIgnoreCase("data source", dbConnectionStringBuilderKeyword))
                {
                    String dataSource = dbConnectionStringBuilder[dbConnectionStringBuilderKeyword] as String;
                    if (dataSource != null && dataSource.StartsWith("\\"))
                    {
                        isUncPath = true;
                    }
                }
            }
            if (isUncPath)
            {
                try
                {
                    // Reflection is used so any connection type works. A connection without a
                    // public instance ParseViaFramework property is left alone.
                    System.Reflection.PropertyInfo property = connection.GetType().GetProperty("ParseViaFramework", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                    if (property != null)
                    {
                        property.SetValue(connection, true, new Object[0]);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is only logged at debug level. The already opened connection stays
                    // in use, and the exception does not reach the caller.
                    LogQuery(StringUtil2.Format("Setting ParseViaFramework is failed. Error:{0}", new String[]
                    {
                         StringUtil2.GetExceptionMessage(ex)
                    }), RealDbDataAccessBase.DebugLogLevel);
                }
            }
        }

        /// <summary>
        /// Rewrites parsed SQL for SQLite while the base modifier does the rest of the tree walk.
        /// INDEXOF calls are replaced by INSTR(...) - 1, because INSTR counts from 1 and returns 0
        /// when nothing is found. Example: INDEXOF on 'abc' for 'b' becomes INSTR = 2 - 1 = 1, and
        /// a missing value gives -1.
        /// </summary>
        private sealed class SqliteQueryRewriter : CatalogSchemaModifier
        {
            public SqliteQueryRewriter(RealDbDataAccessBase provider, bool firstOption, bool secondOption) : base(provider, firstOption, secondOption)
            {
            }

            /// <summary>
            /// Covers INDEXOF used inside an expression. The replacement keeps the alias,
            /// parameters and OVER clause, and the parameters are not visited further before being
            /// returned.
            /// </summary>
            protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression expression)
            {
                if (expression is EvdeFen.Sql.SqlFormulaColumn)
                {
                    EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)expression;
                    if (StringUtil2.EqualsIgnoreCase(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
                    {
                        EvdeFen.Sql.SqlFormulaColumn value = new EvdeFen.Sql.SqlFormulaColumn("INSTR", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
                        return new EvdeFen.Sql.SqlOperationExpression(EvdeFen.Sql.SqlOperationType.MINUS, value, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1"));
                    }
                }
                return base.Visit(expression);
            }

            /// <summary>
            /// Same rewrite for INDEXOF used as a select column. The MINUS expression is wrapped in
            /// a SqlOperationColumn so the result is still a column.
            /// </summary>
            protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
            {
                if (column is EvdeFen.Sql.SqlFormulaColumn)
                {
                    EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)column;
                    if (StringUtil2.EqualsIgnoreCase(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
                    {
                        EvdeFen.Sql.SqlFormulaColumn value = new EvdeFen.Sql.SqlFormulaColumn("INSTR", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
                        return new EvdeFen.Sql.SqlOperationColumn(new EvdeFen.Sql.SqlOperationExpression(EvdeFen.Sql.SqlOperationType.MINUS, value, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1")));
                    }
                }
                return base.Visit(column);
            }

            /// <summary>
            /// When values are not stored case-sensitively, a clone of the incoming definition gets
            /// COLLATE NOCASE, so SQLite compares that column's text ignoring case. The clone keeps
            /// the caller's definition object unchanged.
            /// </summary>
            protected override EvdeFen.Sql.SqlColumnDefinition Visit(EvdeFen.Sql.SqlColumnDefinition definition)
            {
                EvdeFen.Sql.SqlColumnDefinition sqlColumnDefinition = base.Visit(definition);
                if (!TypeResolver.StoreValueAsCaseSensitive)
                {
                    sqlColumnDefinition = (EvdeFen.Sql.SqlColumnDefinition)definition.Clone();
                    sqlColumnDefinition.COLLATE = "NOCASE";
                }
                return sqlColumnDefinition;
            }
        }
    }
}
