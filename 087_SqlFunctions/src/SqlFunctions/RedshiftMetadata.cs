using System;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using EvdeFen.Sql;
using System.Data.Common;
using System.Text;
#if !SQLLEGACY
using System.Data.CData.Connect;
#elif COMPACT_FRAMEWORK
using System.Data.CData.Compact;
#elif MONOTOUCH
using System.Data.CData.MonoTouch;
#elif (__ANDROID__ || __IOS__)
using System.Data.CData.Xamarin;
#elif DOTNETSTANDARD
using System.Data.CData.DotNetStandard;
#endif

namespace SqlFunctions {
	internal class RedshiftMetadata : RealDbDataAccessBase {
		private string databaseName;

		private int bytesPerCharacter = 1;

		public RedshiftMetadata(IDataConnection connection) : base(connection) {
		}

		public override ProviderOptions ConfigureSettings() {
			Capabilities = base.ConfigureSettings();
			Capabilities.IncludeViews = true;
			Capabilities.SupportedTypes = new string[]{"database", "server"};
			Capabilities.UseQuotedIdentifiers = true;
			Capabilities.UseNativeParameters = true;
			Capabilities.AllowNullDates = true;
			Capabilities.IsStrict = true;
			return Capabilities;
		}

		public override CatalogInfo[] GetCatalogs() {
			EnsureConnected();
			LogQuery("Invoking getCatalogs()", RealDbDataAccessBase.DebugLogLevel);
			LogQuery("Single Catalog:" + databaseName, RealDbDataAccessBase.DebugLogLevel);
			return new CatalogInfo[]{new CatalogInfo(databaseName, null)};
		}

		public override SchemaInfo[] GetSchemas(string catalog) {
			EnsureConnected();
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				catalog = StringUtil2.ToUpper(catalog);
			} else {
				catalog = StringUtil2.ToLower(catalog);
			}
			LogQuery(StringUtil2.Format("Invoking getSchemas({0})", new string[]{catalog}), RealDbDataAccessBase.DebugLogLevel);
			string catalogLiteral = databaseName == null ? "" : databaseName.Replace("'", "''");
			return this.ReadSchemas(ExecuteSimpleQuery("select '" + catalogLiteral + "' as TABLE_CATALOG, nspname as TABLE_SCHEMA from pg_namespace", (QueryParameterCollection) null), catalog);
		}

		protected internal override TableInfo[] ReadTableInfos(string catalog, string schema, bool includeViews) {
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				catalog = StringUtil2.ToUpper(catalog);
				schema = StringUtil2.ToUpper(schema);
			} else {
				catalog = StringUtil2.ToLower(catalog);
				schema = StringUtil2.ToLower(schema);
			}
			return base.ReadTableInfos(catalog, schema, includeViews);
		}

		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
			EnsureConnected();
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				catalog = StringUtil2.ToUpper(catalog);
				schema = StringUtil2.ToUpper(schema);
			} else {
				catalog = StringUtil2.ToLower(catalog);
				schema = StringUtil2.ToLower(schema);
			}
			LogQuery(StringUtil2.Format("Invoking getProcedures({0}, {1})", new string[]{catalog, schema}), RealDbDataAccessBase.DebugLogLevel);
			string sql = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type  FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p  LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid)  LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc')  LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog')  WHERE p.pronamespace=n.oid ";
			QueryParameterCollection parameters = null;
			if (!string.IsNullOrEmpty(schema)) {
				sql = sql + " AND n.nspname LIKE @schema ";
				parameters = new QueryParameterCollection();
				parameters.Add(new QueryParameter("schema", ((object)schema)));
			}
			sql += " ORDER BY specific_schema, specific_name ";
			DataRowCursor cursor = ExecuteSimpleQuery(sql, parameters);
			return ReadProcedures(cursor, catalog, schema, procedure);
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
			EnsureConnected();
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				catalog = StringUtil2.ToUpper(catalog);
				schema = StringUtil2.ToUpper(schema);
				procedure = StringUtil2.ToUpper(procedure);
			} else {
				catalog = StringUtil2.ToLower(catalog);
				schema = StringUtil2.ToLower(schema);
				procedure = StringUtil2.ToLower(procedure);
			}
			LogQuery(StringUtil2.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[]{catalog, schema, procedure}), RealDbDataAccessBase.DebugLogLevel);
			string sql = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.PARAMETERS.numeric_scale as numeric_scale, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";
			QueryParameterCollection parameters = new QueryParameterCollection();
			parameters.Add(new QueryParameter("catalog", ((object)databaseName)));
			if (!StringUtil2.IsNullOrEmpty(schema)) {
				sql += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
				parameters.Add(new QueryParameter("schema", ((object)schema)));
			}
			if (!StringUtil2.IsNullOrEmpty(procedure)) {
				sql += " AND information_schema.routines.routine_name LIKE @procedure ";
				parameters.Add(new QueryParameter("procedure", ((object)procedure)));
			}
			DataRowCursor cursor = ExecuteSimpleQuery(sql, parameters);
			return ReadProcedureParameters(cursor, catalog, schema, procedure);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			EnsureConnected();
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				catalog = StringUtil2.ToUpper(catalog);
				schema = StringUtil2.ToUpper(schema);
				table = StringUtil2.ToUpper(table);
			} else {
				catalog = StringUtil2.ToLower(catalog);
				schema = StringUtil2.ToLower(schema);
				table = StringUtil2.ToLower(table);
			}
			LogQuery(StringUtil2.Format("Invoking getColumns({0}, {1}, {2})", new string[]{catalog, schema, table}), RealDbDataAccessBase.DebugLogLevel);
			return ReadEvdeFenColumns(catalog, schema, table);
		}

		public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				catalog = StringUtil2.ToUpper(catalog);
				schema = StringUtil2.ToUpper(schema);
				table = StringUtil2.ToUpper(table);
			} else {
				catalog = StringUtil2.ToLower(catalog);
				schema = StringUtil2.ToLower(schema);
				table = StringUtil2.ToLower(table);
			}
			return base.GetIndexes(catalog, schema, table);
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
			EnsureConnected();
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				catalog = StringUtil2.ToUpper(catalog);
				schema = StringUtil2.ToUpper(schema);
				table = StringUtil2.ToUpper(table);
			} else {
				catalog = StringUtil2.ToLower(catalog);
				schema = StringUtil2.ToLower(schema);
				table = StringUtil2.ToLower(table);
			}
			LogQuery(StringUtil2.Format("Invoking getPrimaryKeys({0}, {1}, {2})", new string[]{catalog, schema, table}), RealDbDataAccessBase.DebugLogLevel);
			return ReadEvdeFenPrimaryKeys(catalog, schema, table);
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) {
			EnsureConnected();
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				catalog = StringUtil2.ToUpper(catalog);
				schema = StringUtil2.ToUpper(schema);
				table = StringUtil2.ToUpper(table);
			} else {
				catalog = StringUtil2.ToLower(catalog);
				schema = StringUtil2.ToLower(schema);
				table = StringUtil2.ToLower(table);
			}
			LogQuery(StringUtil2.Format("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[]{catalog, schema, table, string.Concat((object)keyType)}), RealDbDataAccessBase.DebugLogLevel);
			return ReadEvdeFenForeignKeys(catalog, schema, table, keyType);
		}

		public override SqlTable TruncateTableName(SqlTable table, bool nameOnly) {
			SqlTable truncated = base.TruncateTableName(table, nameOnly);
			if (nameOnly) {
				if (truncated.HasAlias()) {
					return new SqlTable(null, null, truncated.GetName(), truncated.GetAlias());
				}
				return new SqlTable(null, null, truncated.GetName(), null);
			}
			return truncated;
		}

		protected internal override string GetProviderName() {
			return "Redshift";
		}

		protected internal override DataProvider CreateDialect(string name, string version, TypedHashtable<string, string> properties) {
			return DataProvider.GetProvider("System.Data.CData.Redshift");
		}

		protected internal override void OpenConnection(bool reconnect) {
			base.OpenConnection(reconnect);
			if (IsDefaultConnection) {
				databaseName = this.Connection.Database;
				if (StringUtil2.IsNullOrEmpty(databaseName)) {
					throw CreateException("The database name is empty.");
				}
			}
			RebuildOptions = this.CreateRebuildOptions();
			bytesPerCharacter = StringUtil2.ToInt(GetConnectionProperty("bytespercharacter"), 1);
		}

		public override ValidationResult ApplyColumnTypeChanges(IResultSet resultSet, SqlTable table, ParseOptions options) {
			ParseOptions effectiveOptions = options.Clone();
			if (effectiveOptions.HasParseFlag(1)) {
				if (effectiveOptions.HasValidationFlag(32)) {
					effectiveOptions.validationFlags &= -33;
					WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + this.GetSessionId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
				}
				if (effectiveOptions.HasValidationFlag(16)) {
					effectiveOptions.validationFlags &= -17;
					WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + this.GetSessionId() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
				}
			}
			return base.ApplyColumnTypeChanges(resultSet, table, effectiveOptions);
		}

		public override void MergeRows(SqlTable source, SqlTable target, ParseOptions options) {
			SqlTable targetTable = new SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
			string sourceName = this.BuildTableName(source);
			string targetName = this.BuildTableName(targetTable);
			string sourceAlias = source.GetName();
			string targetAlias = targetTable.GetName();
			if (RebuildOptions.GetStoresUpperCaseIdentifiers()) {
				sourceAlias = RebuildOptions.QuoteIdentifier(StringUtil2.ToUpper(sourceAlias));
				targetAlias = RebuildOptions.QuoteIdentifier(StringUtil2.ToUpper(targetAlias));
			} else {
				sourceAlias = RebuildOptions.QuoteIdentifier(StringUtil2.ToLower(sourceAlias));
				targetAlias = RebuildOptions.QuoteIdentifier(StringUtil2.ToLower(targetAlias));
			}
			TextBuilder condition = new TextBuilder();
			TextBuilder columnList = new TextBuilder();
			ColumnInfo[] sourceColumns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
			foreach (ColumnInfo column in GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName())) {
				if (TableOperations.FindColumnIndex(sourceColumns, column.GetColumnName(), true) != -1) {
					if (columnList.GetLength() > 0) {
						columnList.Append(",");
					}
					string quotedColumn = RebuildOptions.QuoteIdentifier(RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(column.GetColumnName()) : StringUtil2.ToLower(column.GetColumnName()));
					columnList.Append(quotedColumn);
					if (TableOperations.IsKeyColumn(column, options)) {
						if (condition.GetLength() > 0) {
							condition.Append(" AND ");
						}
						condition.Append(targetAlias).Append(".").Append(quotedColumn);
						condition.Append("=");
						condition.Append(sourceAlias).Append(".").Append(quotedColumn);
					}
				}
			}
			string deleteSql = StringUtil2.Format("DELETE FROM {0} USING {1} WHERE {2};", new string[]{targetName, sourceName, condition.ToString()});
			string insertSql = StringUtil2.Format("INSERT INTO {0}({1}) SELECT {2} FROM {3};", new string[]{targetName, columnList.ToString(), columnList.ToString(), sourceName});
			ExecuteNonQuery(new SQLQuery(new SqlParser(deleteSql + insertSql, null, StatementType.UNKNOWN), 1), (QueryParameterCollection) null, 0);
		}

		public override void MergeRowsByKey(SqlTable source, SqlTable target, ParseOptions options) {
			SqlTable targetTable = new SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
			SqlTable sourceTable = new SqlTable(NormalizeIdentifier(source.GetCatalog()), NormalizeIdentifier(source.GetSchema()), NormalizeIdentifier(source.GetName()));
			string keyColumn = options.alias;
			string targetName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(targetTable, MaxIdentifierLength));
			string sourceName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(sourceTable, MaxIdentifierLength));
			string sql = "";
			if (options.compact && options.quoted) {
				sql = BuildMergeSql(targetTable, sourceTable, keyColumn);
			} else {
				sql = BuildSyncUpdateSql(targetName, sourceName, keyColumn, !options.HasParseFlag(4));
			}
			ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), (QueryParameterCollection) null, 0);
		}

		protected internal string BuildSyncUpdateSql(string target, string source, string keyColumn, bool insertRows) {
			string sql = "UPDATE " + target + " SET _cdatasync_active = 0, _cdatasync_end = " + source + "._cdatasync_start FROM " + source + " WHERE " + target + "." + keyColumn + " = " + source + "." + keyColumn + " AND " + target + "._cdatasync_active = 1;";
			if (insertRows) {
				sql = sql + "INSERT INTO " + target + " SELECT * FROM " + source;
			}
			return sql;
		}

		protected internal string BuildMergeSql(SqlTable target, SqlTable source, string keyColumn) {
			ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());
			string targetName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(target, MaxIdentifierLength));
			string sourceName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(source, MaxIdentifierLength));
			TextBuilder sql = new TextBuilder();
			sql.Append("UPDATE " + targetName + " SET " + QuoteIdentifier("_cdatasync_active") + " = 0, " + QuoteIdentifier("_cdatasync_end") + " = " + sourceName + "." + QuoteIdentifier("_cdatasync_start") + " FROM " + sourceName + " WHERE " + targetName + "." + QuoteIdentifier(keyColumn) + " = " + sourceName + "." + QuoteIdentifier(keyColumn) + " AND " + targetName + "." + QuoteIdentifier("_cdatasync_active") + " = 1;");
			sql.Append("INSERT INTO " + targetName + " (");
			for (int i = 0; i < columns.Length; i++) {
				sql.Append(QuoteIdentifier(columns[i].GetColumnName()));
				if (i != columns.Length - 1) {
					sql.Append(", ");
				} else {
					sql.Append(")");
				}
			}
			sql.Append(" SELECT ");
			for (int j = 0; j < columns.Length; j++) {
				sql.Append(QuoteIdentifier(columns[j].GetColumnName()));
				if (j != columns.Length - 1) {
					sql.Append(", ");
				}
			}
			sql.Append(" FROM " + sourceName + " WHERE " + sourceName + "." + QuoteIdentifier("_cdatasync_active") + " = 1;");
			return sql.ToString();
		}

		public override SqlTable CreateTempTable(SqlTable source, SqlTable target, bool dropExisting, ParseOptions options) {
			SqlTable tempTable = new SqlTable(NormalizeIdentifier(target.GetName()));
			string tempName = this.BuildTableName(tempTable);
			string sourceName = this.BuildTableName(source);
			if (dropExisting) {
				string dropSql = StringUtil2.Format("DROP TABLE IF EXISTS {0};\n", new string[]{tempName});
				try {
					ExecuteNonQuery(new SQLQuery(new SqlParser(dropSql, null, StatementType.UNKNOWN), 1), (QueryParameterCollection) null, 0);
				} catch (Exception dropError) {
					LogMessage(RealDbDataAccessBase.InfoLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[]{tempName, StringUtil2.GetExceptionMessage(dropError)});
				}
			}
			try {
				string createSql = "CREATE LOCAL TEMP TABLE {0} AS SELECT * FROM {1} WHERE 1=0";
				ExecuteNonQuery(new SQLQuery(new SqlParser(StringUtil2.Format(createSql, new string[]{tempName, sourceName}), null, StatementType.UNKNOWN), 1), (QueryParameterCollection) null, 0);
				return tempTable;
			} catch (Exception createError) {
				throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]{(tempTable == null ? "" : tempTable.GetFullName()), StringUtil2.GetExceptionMessage(createError)});
			}
		}

		protected internal override CatalogSchemaModifier CreateQueryModifier() {
			return new CatalogSchemaModifier(this, true, true);
		}

		protected internal override string GetCatalogName2(DataRowCursor cursor) {
			return databaseName;
		}

		protected internal override string GetProcedureCatalog(DataRowCursor cursor) {
			return databaseName;
		}

		protected internal override void SetCommandTimeout(DbCommand command, int timeout) {
			command.CommandTimeout = timeout;
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
			TextBuilder builder = new TextBuilder();
			string host = properties.Get("host");
			if (host == null || host.Length <= 0) {
				throw new ProviderException("PostgreSQL", "You must provide a server to connect.");
			}
			builder.Append("Host=").Append(host).Append(";");
			string port = properties.Get("port");
			if (port == null || port.Length <= 0) {
				throw new ProviderException("PostgreSQL", "To connect please provide a value for port.");
			}
			builder.Append("Port=").Append(port).Append(";");
			string database = properties.Get("database");
			if (database != null && database.Length > 0) {
				builder.Append("Database=").Append(database).Append(";");
			}
			string userId = properties.Get("userid");
			if (userId != null && userId.Length > 0) {
				builder.Append("UserName=").Append(QuoteConnectionValue(userId)).Append(";");
			}
			string password = properties.Get("password");
			if (password != null && password.Length > 0) {
				builder.Append("Password=").Append(QuoteConnectionValue(password)).Append(";");
			}
			return builder.ToString();
		}

		protected internal override ColumnInfo ReadColumnInfo(DataRowCursor cursor, ItemList<string> columnNames, string catalog, string schema, string table) {
			return ReadColumnInfoFromSchema(cursor, catalog, schema, table, null);
		}

		protected internal override SpParameterInfo ReadProcedureParameterInfo(DataRowCursor cursor, string catalog, string schema, string procedure) {
			string procedureName = cursor.GetString("specific_name");
			string schemaName = cursor.GetStringOrDefault("specific_schema", schema);
			string parameterName = cursor.GetString("parameter_name");
			int typeCode = this.GetTypeCodeByName(cursor.GetString("data_type"));
			int size = cursor.GetIntOrDefault("datetime_precision", cursor.GetIntOrDefault("numeric_precision", cursor.GetIntOrDefault("character_maximum_length", 2000)));
			if (typeCode == 3) {
				size = 1;
			} else if (typeCode == 16) {
				size /= bytesPerCharacter;
			}
			int direction = GetParameterDirection(cursor.GetString("parameter_mode"));
			return new SpParameterInfo(cursor.GetInt("ordinal_position"), StringUtil2.Format("[{0}].[{1}].[{2}].[@{3}]", new string[]{catalog, schemaName, procedureName, parameterName}), catalog, schemaName, procedureName, parameterName, direction, typeCode, size, DataTypeSizing.GetDisplaySize(typeCode, size), cursor.GetIntOrDefault("numeric_scale", 0), false, false, RealDbDataAccessBase.GetTypeNameByCode(typeCode), null, null);
		}

		protected internal override object ConvertValue(object value, int typeCode, int dataType) {
			if (value is DateValue) {
				return RealDbDataAccessBase.ReadTimeValue((DateValue) value, StoreGmtDateTime);
			}
			if (value != null && typeCode == 3 && !(value is bool)) {
				return value.Equals(1);
			}
			if (value != null && typeCode == 9) {
				return value.ToString();
			}
			return base.ConvertValue(value, typeCode, dataType);
		}

		protected internal override object ReadDataValue(IDataReader reader, int index, int typeCode) {
			if (typeCode == 6) {
				return ReadDateTimeValue(reader, index, StoreGmtDateTime);
			}
			return base.ReadDataValue(reader, index, typeCode);
		}

		protected internal override string GetIdentityValueSql(string column, string catalog, string schema, string table) {
			return StringUtil2.Format("SELECT MAX({0}) AS {1} FROM {2}", new string[]{column, column, this.BuildTableName(new SqlTable(catalog, schema, table))});
		}

		protected internal override BulkTransfer CreateCacheHandler() {
			return (BulkCacheWriter) base.CreateCacheHandler();
		}

		protected internal override RebuildOptions CreateRebuildOptions() {
			RebuildOptions options = SqlDialect.GetRebuildOptions();
			options.SetStoresLowercaseIdentifiers(StringUtil2.ToBool(GetConnectionProperty("storeslowercaseidentifiers"), true));
			options.SetStoresUpperCaseIdentifiers(StringUtil2.ToBool(GetConnectionProperty("storesuppercaseidentifiers"), false));
			return options;
		}

		protected internal override ObjectList CreateTypeMappings() {
			ObjectList mappings = new ObjectList();
			ColumnTypeInfo varcharType = new ColumnTypeInfo();
			varcharType.TypeName = "varchar";
			varcharType.ProviderDbType = 16;
			varcharType.ColumnSize = 4000;
			varcharType.CreateFormat = "varchar({0})";
			varcharType.CreateParameters = "length";
			varcharType.DataType = "VARCHAR";
			varcharType.IsFixedLength = false;
			varcharType.IsFixedPrecisionScale = true;
			varcharType.Prefix = null;
			varcharType.Suffix = null;
			mappings.Add(varcharType);
			ColumnTypeInfo varcharMaxType = new ColumnTypeInfo();
			varcharMaxType.TypeName = "varchar";
			varcharMaxType.ProviderDbType = 16;
			varcharMaxType.ColumnSize = int.MaxValue;
			varcharMaxType.CreateFormat = "varchar";
			varcharMaxType.CreateParameters = "max length";
			varcharMaxType.DataType = "VARCHAR";
			varcharMaxType.IsFixedLength = true;
			varcharMaxType.IsFixedPrecisionScale = true;
			varcharMaxType.Prefix = null;
			varcharMaxType.Suffix = null;
			mappings.Add(varcharMaxType);
			ColumnTypeInfo booleanType = new ColumnTypeInfo();
			booleanType.TypeName = "boolean";
			booleanType.ProviderDbType = 3;
			booleanType.ColumnSize = 5;
			booleanType.CreateFormat = "boolean";
			booleanType.CreateParameters = null;
			booleanType.DataType = "BIT";
			booleanType.IsFixedLength = true;
			booleanType.IsFixedPrecisionScale = true;
			booleanType.Prefix = null;
			booleanType.Suffix = null;
			mappings.Add(booleanType);
			ColumnTypeInfo byteaType = new ColumnTypeInfo();
			byteaType.TypeName = "bytea";
			byteaType.ProviderDbType = 1;
			byteaType.ColumnSize = int.MaxValue;
			byteaType.CreateFormat = "bytea";
			byteaType.CreateParameters = null;
			byteaType.DataType = "BINARY";
			byteaType.IsFixedLength = true;
			byteaType.IsFixedPrecisionScale = true;
			byteaType.Prefix = null;
			byteaType.Suffix = null;
			mappings.Add(byteaType);
			ColumnTypeInfo bigintType = new ColumnTypeInfo();
			bigintType.TypeName = "bigint";
			bigintType.ProviderDbType = 12;
			bigintType.ColumnSize = 19;
			bigintType.CreateFormat = "bigint";
			bigintType.CreateParameters = null;
			bigintType.DataType = "BIGINT";
			bigintType.IsFixedLength = true;
			bigintType.IsFixedPrecisionScale = true;
			bigintType.Prefix = null;
			bigintType.Suffix = null;
			mappings.Add(bigintType);
			ColumnTypeInfo integerType = new ColumnTypeInfo();
			integerType.TypeName = "integer";
			integerType.ProviderDbType = 11;
			integerType.ColumnSize = 10;
			integerType.CreateFormat = "integer";
			integerType.CreateParameters = null;
			integerType.DataType = "INTEGER";
			integerType.IsFixedLength = true;
			integerType.IsFixedPrecisionScale = true;
			integerType.Prefix = null;
			integerType.Suffix = null;
			mappings.Add(integerType);
			ColumnTypeInfo smallintType = new ColumnTypeInfo();
			smallintType.TypeName = "smallint";
			smallintType.ProviderDbType = 10;
			smallintType.ColumnSize = 5;
			smallintType.CreateFormat = "smallint";
			smallintType.CreateParameters = null;
			smallintType.DataType = "SMALLINT";
			smallintType.IsFixedLength = true;
			smallintType.IsFixedPrecisionScale = true;
			smallintType.Prefix = null;
			smallintType.Suffix = null;
			mappings.Add(smallintType);
			ColumnTypeInfo floatType = new ColumnTypeInfo();
			floatType.TypeName = "float";
			floatType.ProviderDbType = 15;
			floatType.ColumnSize = 24;
			floatType.CreateFormat = "float({0})";
			floatType.CreateParameters = "precision";
			floatType.DataType = "FLOAT";
			floatType.IsFixedLength = true;
			floatType.IsFixedPrecisionScale = true;
			floatType.Prefix = null;
			floatType.Suffix = null;
			mappings.Add(floatType);
			ColumnTypeInfo doubleType = new ColumnTypeInfo();
			doubleType.TypeName = "float";
			doubleType.ProviderDbType = 8;
			doubleType.ColumnSize = 53;
			doubleType.CreateFormat = "float";
			doubleType.CreateParameters = null;
			doubleType.DataType = "DOUBLE";
			doubleType.IsFixedLength = true;
			doubleType.IsFixedPrecisionScale = true;
			doubleType.Prefix = null;
			doubleType.Suffix = null;
			mappings.Add(doubleType);
			ColumnTypeInfo decimalType = new ColumnTypeInfo();
			decimalType.TypeName = "decimal";
			decimalType.ProviderDbType = 7;
			decimalType.ColumnSize = 31;
			decimalType.CreateFormat = "decimal({0}, {1})";
			decimalType.CreateParameters = "precision, scale";
			decimalType.DataType = "DECIMAL";
			decimalType.IsFixedLength = true;
			decimalType.IsFixedPrecisionScale = false;
			decimalType.Prefix = "31";
			decimalType.Suffix = "0";
			mappings.Add(decimalType);
			ColumnTypeInfo dateType = new ColumnTypeInfo();
			dateType.TypeName = "date";
			dateType.ProviderDbType = 5;
			dateType.ColumnSize = 3;
			dateType.CreateFormat = "date";
			dateType.CreateParameters = null;
			dateType.DataType = "DATE";
			dateType.IsFixedLength = true;
			dateType.IsFixedPrecisionScale = true;
			dateType.Prefix = null;
			dateType.Suffix = null;
			mappings.Add(dateType);
			ColumnTypeInfo timeType = new ColumnTypeInfo();
			timeType.TypeName = "time";
			timeType.ProviderDbType = 17;
			timeType.ColumnSize = 6;
			timeType.CreateFormat = "time";
			timeType.CreateParameters = null;
			timeType.DataType = "TIME";
			timeType.IsFixedLength = true;
			timeType.IsFixedPrecisionScale = true;
			timeType.Prefix = null;
			timeType.Suffix = null;
			mappings.Add(timeType);
			ColumnTypeInfo timestampType = new ColumnTypeInfo();
			timestampType.TypeName = "timestamp";
			timestampType.ProviderDbType = 6;
			timestampType.ColumnSize = 8;
			timestampType.CreateFormat = "timestamp";
			timestampType.CreateParameters = null;
			timestampType.DataType = "TIMESTAMP";
			timestampType.IsFixedLength = true;
			timestampType.IsFixedPrecisionScale = true;
			timestampType.Prefix = null;
			timestampType.Suffix = null;
			mappings.Add(timestampType);
			ColumnTypeInfo uuidType = new ColumnTypeInfo();
			uuidType.TypeName = "varchar(36)";
			uuidType.ProviderDbType = 9;
			uuidType.ColumnSize = 36;
			uuidType.CreateFormat = "varchar(36)";
			uuidType.CreateParameters = null;
			uuidType.DataType = "UUID";
			uuidType.IsFixedLength = false;
			uuidType.IsFixedPrecisionScale = false;
			uuidType.Prefix = null;
			uuidType.Suffix = null;
			mappings.Add(uuidType);
			return mappings;
		}

		protected internal override int GetTypeCodeByName(string typeName) {
			if (StringUtil2.EqualsIgnoreCase(typeName, "int2")) {
				return 10;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "int4")) {
				return 11;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "int8")) {
				return 12;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "float4")) {
				return 15;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "float8")) {
				return 8;
			}
			return base.GetTypeCodeByName(typeName);
		}

		public static bool IsRedshiftConnection(string value) {
			return !StringUtil2.IsNullOrEmpty(value) && (StringUtil2.EqualsIgnoreCase(value, "redshift") || StringUtil2.EqualsIgnoreCase(value, "System.Data.CData.Redshift"));
		}
	}
}
