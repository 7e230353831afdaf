// ChangeCaptureAccess's metadata readers, as 087's RealDbDataAccessBase has them (ReadTableInfos, ReadTables, ReadColumns,
// ReadPrimaryKeys, ReadForeignKeys, ReadIndexInfo, ReadPrimaryKeyNames, ReadProcedures, ReadProcedureParameters, ReadCatalogs,
// ReadSchemas and their row hooks), over the driver's RowReader (087's DataRowCursor). Each hook has several names in the
// cache data accesses, each leading to the next, the last doing 087's work; the short names are those the subclasses call
// at the places where 087's twins (RedshiftMetadata, VerticaMetadataProvider, OracleConnector) call the readable ones:
// B ReadTables/ReadForeignKeys, Q ReadPrimaryKeys, d ReadSchemas, OX ReadCatalogs, I ReadProcedures, K ReadProcedureParameters
// and GetParameterDirection, bx GetProcedureCatalog, OY ReadProcedureInfo, VO GetIsSearchable, Ks GetTypeNameByCode.
// CreateColumnInfo also writes IsLocalDateTime as 088's twin does (IsTimestampNtzType, Snowflake's hook).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        // A row's catalog: GetCatalogName (Redshift), GetDefaultCatalog (Oracle), ReadCatalogName (Vertica): 087's GetCatalogName2.
        protected internal virtual string GetCatalogName(RowReader reader) { return GetDefaultCatalog(reader); }
        protected internal virtual string GetDefaultCatalog(RowReader reader) { return ReadCatalogName(reader); }
        protected internal virtual string ReadCatalogName(RowReader reader) { return reader.GetString("TABLE_CATALOG"); }

        // A row's schema: GetSchemaFromRow (Oracle), ReadSchemaName (Vertica): 087's GetSchemaName2.
        protected internal virtual string GetSchemaFromRow(RowReader reader) { return ReadSchemaName(reader); }
        protected internal virtual string ReadSchemaName(RowReader reader) { return reader.GetString("TABLE_SCHEMA"); }

        // A procedure row's catalog, 087's GetProcedureCatalog (Redshift overrides it second, after the catalog hook, as 087's RedshiftMetadata does).
        protected internal virtual string GetCatalogQualifier(RowReader reader) { return reader.GetString("specific_catalog"); }
        protected internal string bx(RowReader reader) { return GetCatalogQualifier(reader); }

        protected internal CatalogInfo[] OX(RowReader reader) {
            ItemList2<string> catalogs = new ItemList2<string>();
            while (reader != null && reader.Read()) {
                string catalog = GetCatalogName(reader);
                if (!string.IsNullOrEmpty(catalog) && !catalogs.Contains(catalog)) {
                    catalogs.Add(catalog);
                }
            }
            LogQuery("Success getCatalogs. CatalogCount:" + catalogs.Count, DebugLevel);
            return CatalogInfo.Build(catalogs.ToArray());
        }

        /// <summary>The schemas of the rows, of the given catalog only when one is given, each catalog and schema once (without case).</summary>
        protected internal SchemaInfo[] d(RowReader reader, string catalogName) {
            ItemList2<SchemaInfo> schemas = new ItemList2<SchemaInfo>();
            while (reader != null && reader.Read()) {
                string catalog = GetCatalogName(reader);
                string schema = GetSchemaFromRow(reader);
                if ((catalogName == null || string.Equals(catalogName, catalog, StringComparison.OrdinalIgnoreCase))
                    && !schemas.Exists(s => string.Equals(s.GetCatalogName(), catalog, StringComparison.OrdinalIgnoreCase) && string.Equals(s.GetSchemaName(), schema, StringComparison.OrdinalIgnoreCase))) {
                    schemas.Add(new SchemaInfo(catalog, schema, null));
                }
            }
            LogQuery("Success getSchemas. SchemaCount:" + schemas.Count, DebugLevel);
            return schemas.ToArray();
        }

        // The tables or views of a schema: GetTables (Redshift, Vertica), GetTablesInternal (Oracle), GetTableInfos (SQL Anywhere): 087's ReadTableInfos.
        protected internal virtual TableInfo[] GetTables(string catalog, string schema, bool isTable) { return GetTablesInternal(catalog, schema, isTable); }
        protected internal virtual TableInfo[] GetTablesInternal(string catalog, string schema, bool isTable) { return GetTableInfos(catalog, schema, isTable); }
        protected internal virtual TableInfo[] GetTableInfos(string catalog, string schema, bool isTable) {
            return ReadTables(new RowReader(Connection.GetSchema("Tables", new string[] { catalog, schema, null, isTable ? "BASE TABLE" : "VIEW" })), catalog, schema, isTable);
        }

        protected internal TableInfo[] ReadTables(RowReader reader, string catalog, string schema, bool isTable) {
            LogQuery("Invoking getTables(" + catalog + ", " + schema + ", " + isTable + ")", DebugLevel);
            ItemList2<TableInfo> tables = new ItemList2<TableInfo>();
            while (reader != null && reader.Read()) {
                TableInfo table = CreateTableInfo(reader, GetCatalogName(reader), GetSchemaFromRow(reader), isTable);
                if (table != null) {
                    tables.Add(table);
                }
            }
            LogQuery("Success getTables. tableCount:" + tables.Count, DebugLevel);
            return tables.ToArray();
        }

        protected internal TableInfo[] B(RowReader reader, string catalog, string schema, bool isTable) { return ReadTables(reader, catalog, schema, isTable); }

        protected internal virtual TableInfo CreateTableInfo(RowReader reader, string catalog, string schema, bool isTable) {
            return new TableInfo(catalog, schema, reader.GetString("table_name"), isTable ? "TABLE" : "VIEW", null, null, false, null);
        }

        protected internal ColumnInfo[] ReadColumns(RowReader reader, ItemList2<string> keys, string catalog, string schema, string table) {
            ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
            while (reader != null && reader.Read()) {
                ColumnInfo column = CreateColumnInfo(reader, keys, GetCatalogName(reader), GetSchemaFromRow(reader), table);
                if (column != null) {
                    columns.Add(column);
                }
            }
            LogQuery("Success getColumns. columnCount:" + columns.Count, DebugLevel);
            return columns.ToArray();
        }

        // A column row: CreateColumnInfo (Oracle), BuildColumnInfo (Vertica): 087's ReadColumnInfo.
        protected internal virtual ColumnInfo CreateColumnInfo(RowReader reader, ItemList2<string> keys, string catalog, string schema, string table) { return BuildColumnInfo(reader, keys, catalog, schema, table); }
        protected internal virtual ColumnInfo BuildColumnInfo(RowReader reader, ItemList2<string> keys, string catalog, string schema, string table) {
            string columnName = reader.GetString("column_name");
            int dataType = GetDataTypeCode(reader.GetString("data_type"));
            int size = dataType == 3 ? 1 : reader.GetIntOrDefault("datetime_precision", reader.GetIntOrDefault("numeric_precision", reader.GetIntOrDefault("character_maximum_length", 2000)));
            ItemList2<string> extra = new ItemList2<string>();
            extra.Add("SystemDataType");
            extra.Add(Ks(dataType));
            extra.Add("isSearchable");
            extra.Add(VO(-99, reader.GetString("data_type")));
            return new ColumnInfo(reader.GetInt("ordinal_position"), reader.GetStringOrDefault("table_catalog", catalog), reader.GetStringOrDefault("table_schema", schema), reader.GetStringOrDefault("table_name", table), columnName, dataType, 0, size, TypeNameResolver.K(dataType, size), reader.GetInt("numeric_scale"), false, true, false,
                StringUtil.ToBool(reader.GetString("is_nullable"), false), reader.GetBool("ISREADONLY"), keys != null && keys.Contains(columnName), reader.GetIntOrDefault("is_identity", 0) > 0, (string)null, (string)null, extra);
        }

        /// <summary>A row of the driver's sys_tablecolumns (087's ReadColumnInfoFromSchema; OracleConnector and SqlServerDataAccess
        /// override it): its own names, type code and length (-99 and 2000 when absent), each extra column after the type name
        /// as a name and its value, a key when the row says so or the key list names it.</summary>
        protected internal virtual ColumnInfo CreateColumnInfo(RowReader reader, string catalog, string schema, string table, ItemList2<string> keys, ItemList2<string> extraColumns) {
            string columnName = reader.GetString("ColumnName");
            ItemList2<string> extra = new ItemList2<string>();
            extra.Add("SystemDataType");
            extra.Add(reader.GetString("DataTypeName"));
            extra.Add("IsLocalDateTime");
            extra.Add(IsTimestampNtzType(reader.GetString("DataTypeName")) + "");
            for (int i = 0; extraColumns != null && i < extraColumns.Count; i++) {
                extra.Add(extraColumns[i]);
                extra.Add(reader.GetString(extraColumns[i]));
            }
            extra.Add("isSearchable");
            extra.Add(VO(reader.GetIntOrDefault("DataType", -99), ""));
            return new ColumnInfo(reader.GetInt("Ordinal"), reader.GetStringOrDefault("CatalogName", catalog), reader.GetStringOrDefault("SchemaName", schema), reader.GetStringOrDefault("TableName", table), columnName,
                reader.GetIntOrDefault("DataType", -99), 0, reader.GetIntOrDefault("Length", 2000), reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"),
                StringUtil.ToBool(reader.GetString("IsNullable"), true), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey") || (keys != null && keys.Contains(columnName)), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), (string)null, extra);
        }

        /// <summary>Whether a type name is a time stamp without time zone (SnowflakeDataAccess's name of 088's
        /// IsLocalDateTimeType, which 088's twin of CreateColumnInfo writes as the column's IsLocalDateTime); none here.</summary>
        protected internal virtual bool IsTimestampNtzType(string typeName) {
            return false;
        }

        protected internal PrimaryKeyInfo[] ReadPrimaryKeys(RowReader reader, string catalog, string schema) {
            ItemList2<PrimaryKeyInfo> keys = new ItemList2<PrimaryKeyInfo>();
            while (reader != null && reader.Read()) {
                PrimaryKeyInfo key = CreatePrimaryKeyInfo(reader, catalog, schema);
                if (key != null) {
                    keys.Add(key);
                }
            }
            return keys.ToArray();
        }

        protected internal PrimaryKeyInfo[] Q(RowReader reader, string catalog, string schema) { return ReadPrimaryKeys(reader, catalog, schema); }

        protected internal virtual PrimaryKeyInfo CreatePrimaryKeyInfo(RowReader reader, string catalog, string schema) {
            return new PrimaryKeyInfo(reader.GetShort("KEY_SEQ"), reader.GetString("PK_NAME"), reader.GetString("TABLE_CAT"), reader.GetString("TABLE_SCHEM"), reader.GetString("TABLE_NAME"), reader.GetString("COLUMN_NAME"), null);
        }

        protected internal ForeignKeyInfo[] ReadForeignKeys(RowReader reader, string catalog, string schema) {
            ItemList2<ForeignKeyInfo> keys = new ItemList2<ForeignKeyInfo>();
            while (reader != null && reader.Read()) {
                ForeignKeyInfo key = CreateForeignKeyInfo(reader, catalog, schema);
                if (key != null) {
                    keys.Add(key);
                }
            }
            return keys.ToArray();
        }

        protected internal ForeignKeyInfo[] B(RowReader reader, string catalog, string schema) { return ReadForeignKeys(reader, catalog, schema); }

        protected internal virtual ForeignKeyInfo CreateForeignKeyInfo(RowReader reader, string catalog, string schema) {
            return new ForeignKeyInfo(reader.GetShort("KEY_SEQ"), reader.GetString("PKTABLE_CAT"), reader.GetString("PKTABLE_SCHEM"), reader.GetString("PKTABLE_NAME"), reader.GetString("PKCOLUMN_NAME"), reader.GetString("FKTABLE_CAT"), reader.GetString("FKTABLE_SCHEM"), reader.GetString("FKTABLE_NAME"), reader.GetString("FKCOLUMN_NAME"), reader.GetString("PK_NAME"), reader.GetString("FK_NAME"), reader.GetInt("DEFERRABILITY"), null);
        }

        /// <summary>Every index row as one ascending column, 087's ReadIndexInfo.</summary>
        protected internal IndexInfo[] ReadIndexes(RowReader reader, string catalog, string schema) {
            ItemList2<IndexInfo> indexes = new ItemList2<IndexInfo>();
            while (reader != null && reader.Read()) {
                indexes.Add(new IndexInfo(reader.GetString("table_catalog"), reader.GetString("table_schema"), reader.GetString("table_name"), reader.GetString("index_name"), reader.GetString("column_name"), true, true, 3, "A", 0, null));
            }
            return indexes.ToArray();
        }

        protected internal ItemList2<string> ReadPrimaryKeyColumns(RowReader reader, string catalog, string schema, string table) {
            ItemList2<string> keys = new ItemList2<string>();
            while (reader != null && reader.Read()) {
                string column = GetColumnNameFromRow(reader, catalog, schema, table);
                if (!string.IsNullOrEmpty(column)) {
                    keys.Add(column);
                }
            }
            return keys;
        }

        protected internal virtual string GetColumnNameFromRow(RowReader reader, string catalog, string schema, string table) { return reader.GetString("column_name"); }

        /// <summary>The procedures of the rows, each row's catalog its own, only the named one when a name is given (without case).</summary>
        protected internal virtual SpInfo[] ReadProcedures(RowReader reader, string catalog, string schema, string procedure) {
            ItemList2<SpInfo> procedures = new ItemList2<SpInfo>();
            while (reader != null && reader.Read()) {
                SpInfo info = OY(reader, bx(reader), schema);
                if (info != null && (string.IsNullOrEmpty(procedure) || string.Equals(info.GetProcedureName(), procedure, StringComparison.OrdinalIgnoreCase))) {
                    procedures.Add(info);
                }
            }
            return procedures.ToArray();
        }

        protected internal SpInfo[] I(RowReader reader, string catalog, string schema, string procedure) { return ReadProcedures(reader, catalog, schema, procedure); }

        protected internal SpInfo OY(RowReader reader, string catalog, string schema) {
            string name = reader.GetString("specific_name");
            return new SpInfo(catalog, reader.GetStringOrDefault("specific_schema", schema), string.IsNullOrEmpty(name) ? reader.GetString("PROCEDURE_NAME") : name, reader.GetString("routine_type"), (string)null, null);
        }

        protected internal SpParameterInfo[] K(RowReader reader, string catalog, string schema, string procedure) {
            ItemList2<SpParameterInfo> parameters = new ItemList2<SpParameterInfo>();
            while (reader != null && reader.Read()) {
                SpParameterInfo parameter = CreateProcedureParameter(reader, bx(reader), schema, procedure);
                if (parameter != null) {
                    parameters.Add(parameter);
                }
            }
            return parameters.ToArray();
        }

        // A parameter row: CreateProcedureParameter (Redshift), BuildParameterInfo (Vertica): 087's ReadProcedureParameterInfo.
        protected internal virtual SpParameterInfo CreateProcedureParameter(RowReader reader, string catalog, string schema, string procedure) { return BuildParameterInfo(reader, catalog, schema, procedure); }
        protected internal virtual SpParameterInfo BuildParameterInfo(RowReader reader, string catalog, string schema, string procedure) {
            string name = reader.GetString("specific_name");
            name = string.IsNullOrEmpty(name) ? reader.GetString("PROCEDURE_NAME") : name;
            string schemaName = reader.GetStringOrDefault("specific_schema", schema);
            string parameterName = reader.GetString("parameter_name");
            int dataType = GetDataTypeCode(reader.GetString("data_type"));
            int size = dataType == 3 ? 1 : reader.GetIntOrDefault("datetime_precision", reader.GetIntOrDefault("numeric_precision", reader.GetIntOrDefault("character_maximum_length", 2000)));
            return new SpParameterInfo(reader.GetInt("ordinal_position"), "[" + catalog + "].[" + schemaName + "].[" + name + "].[@" + parameterName + "]", catalog, schemaName, name, parameterName, K(reader.GetString("parameter_mode")), dataType, size, TypeNameResolver.K(dataType, size), reader.GetInt("numeric_scale"), false, false, Ks(dataType), null, null);
        }

        /// <summary>A parameter mode's direction (087's GetParameterDirection): IN 1, OUT 4, INOUT or IN/OUT 2, else 0; MapParameterDirection as Oracle calls it.</summary>
        protected internal int K(string mode) {
            if (string.Equals(mode, "IN", StringComparison.OrdinalIgnoreCase)) {
                return 1;
            }
            if (string.Equals(mode, "OUT", StringComparison.OrdinalIgnoreCase)) {
                return 4;
            }
            return string.Equals(mode, "INOUT", StringComparison.OrdinalIgnoreCase) || string.Equals(mode, "IN/OUT", StringComparison.OrdinalIgnoreCase) ? 2 : 0;
        }

        protected internal int MapParameterDirection(string mode) { return K(mode); }

        protected internal virtual string VO(int dataType, string typeName) { return "true"; }

        protected internal string GetSearchability(int dataType, string typeName) { return VO(dataType, typeName); }

        public static string Ks(int typeCode) { return GetSystemTypeName(typeCode); }
    }
}
