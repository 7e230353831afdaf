/*
 * Reads metadata from a driver that exposes its catalog through sys_* system tables, and carries
 * out replication-style merges and upserts. Opening a connection runs the base open, then reads
 * SYS_SQLINFO into the provider options and sys_tabletypes into the table and view type lists.
 * Disconnect clears those lists, so the next open reloads them. Catalog, schema and table lookups
 * query the system tables directly, while column and key lookups go to the base readers.
 * Temp-table, merge and sync operations build SQL text and run it through ExecuteNonQuery; upserts
 * are prepared as a parameterized UPSERT command fed from a DataTable.
 */
using System;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using System.Data.Common;


using EvdeFen.Sql;


namespace SqlFunctions {
	internal class ReplicationDataAccess : RealDbDataAccessBase, BulkTransfer {
		/// <summary>
		/// Names listed as TABLE or VIEW in sys_tabletypes. They stay null until LoadTableTypes
		/// finds at least one row, and become null again after Disconnect; while null, GetTables
		/// runs a single query.
		/// </summary>
		private string[] tableTypes;
		private string[] viewTypes;

		public ReplicationDataAccess(IDataConnection connection) : base(connection) {

		}

		/// <summary>
		/// Capabilities and table types are both read by querying the driver, so the base open must
		/// come first. Failures in either loader are logged, not thrown, so the connection still
		/// opens.
		/// </summary>
		protected internal override void OpenConnection(bool force) {
			base.OpenConnection(force);
			Capabilities = LoadCapabilities(ConfigureSettings());
			LoadTableTypes();
		}

		public override void Disconnect() {
			base.Disconnect();
			viewTypes = null;
			tableTypes = null;
		}

		/// <summary>
		/// Views are always included, on top of whatever the base settings contain.
		/// </summary>
		public override ProviderOptions ConfigureSettings() {
			ProviderOptions options = base.ConfigureSettings();
			options.IncludeViews = true;
			return options;
		}

		public override CatalogInfo[] GetCatalogs() {
			EnsureConnected();
			return ReadCatalogs(ExecuteSimpleQuery("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null));
		}

		public override SchemaInfo[] GetSchemas(string catalog) {
			EnsureConnected();
			// All schemas are fetched unfiltered; the catalog argument is only passed on to
			// ReadSchemas.
			return ReadSchemas(ExecuteSimpleQuery("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas", null), catalog);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			EnsureConnected();
			LogQuery(StringUtil2.Format("Invoking getColumns({0}, {1}, {2})", new string[] {catalog, schema, table}), DebugLogLevel);
			return ReadEvdeFenColumns(catalog, schema, table);
		}

		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
			// The type list is formatted only when the connection's Verbosity property equals the
			// debug level written as text. For example, {TABLE, VIEW} is logged as "{TABLE,
			// VIEW}", and a null or empty array is logged as an empty string.
			if (StringUtil2.EqualsIgnoreCase(StringUtil2.IntToString(DebugLogLevel), DataConnection.GetConnectionProperty("Verbosity"))) {
				TextBuilder typesText = new TextBuilder();
				if (types != null && types.Length != 0) {
					typesText.Append("{").Append(types[0]);
					for (int i = 1; i < types.Length; i++) {
						typesText.Append(", ").Append(types[i]);
					}
					typesText.Append("}");
				}
				LogQuery(StringUtil2.Format("Invoking getTables({0}, {1}, {2})", new string[] {catalog, schema, typesText.ToString()}), DebugLogLevel);
			}
			// Each non-null argument adds one parameterized condition. For example, catalog null,
			// schema "s" and table "t" give " WHERE  SchemaName = @schema AND  TableName =
			// @table", with parameters schema and table.
			TextBuilder where = new TextBuilder();
			QueryParameterCollection parameters = new QueryParameterCollection();
			if (catalog != null) {
				if (where.Length() == 0) {
					where.Append(" WHERE ");
				}
				where.Append(" CatalogName = @catalog");
				parameters.Add(new QueryParameter("catalog", (object)catalog));
			}
			if (schema != null) {
				if (where.Length() == 0) {
					where.Append(" WHERE ");
				} else {
					where.Append(" AND ");
				}
				where.Append(" SchemaName = @schema");
				parameters.Add(new QueryParameter("schema", (object)schema));
			}
			if (table != null) {
				if (where.Length() == 0) {
					where.Append(" WHERE ");
				} else {
					where.Append(" AND ");
				}
				where.Append(" TableName = @table");
				parameters.Add(new QueryParameter("table", (object)table));
			}
			// With no type filter, tables and views are queried separately with the type lists
			// loaded at connect time, then concatenated; without loaded lists one unfiltered query runs.
			if (types == null && tableTypes != null && viewTypes != null) {
				TableInfo[] tables = QueryTables("SELECT * FROM sys_tables " + where, tableTypes, parameters);
				TableInfo[] views = QueryTables("SELECT * FROM sys_tables " + where, viewTypes, parameters);
				return ConcatTables(tables, views);
			} else {
				return QueryTables("SELECT * FROM sys_tables " + where, types, parameters);
			}
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
			EnsureConnected();
			LogQuery(StringUtil2.Format("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] {catalog, schema, table}), DebugLogLevel);
			return ReadEvdeFenPrimaryKeys(catalog, schema, table);
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) {
			EnsureConnected();
			LogQuery(StringUtil2.Format("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] {catalog, schema, table, "" + keyType}), DebugLogLevel);
			return ReadEvdeFenForeignKeys(catalog, schema, table, keyType);
		}

		/// <summary>
		/// The "providername" connection property wins when it is non-empty; otherwise the fixed
		/// name "CDataDriver" is used.
		/// </summary>
		protected internal override string GetProviderName() {
			if (DataConnection != null) {
				string providerName = DataConnection.GetConnectionProperty("providername");
				if (!StringUtil2.IsNullOrEmpty(providerName)) {
					return providerName;
				}
			}
			return "CDataDriver";
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
			return null;
		}

		/// <summary>
		/// The dialect is looked up by whatever provider name the caller passes, usually the result
		/// of GetProviderName.
		/// </summary>
		protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties) {
			return DataProvider.GetProvider(providerName);
		}

		protected internal override CatalogSchemaModifier CreateQueryModifier() {
			return new CatalogSchemaModifier(this, true, true);
		}

		/// <summary>
		/// DateValue instances are turned into time values that honour StoreGmtDateTime; every
		/// other value goes through the base conversion.
		/// </summary>
		protected internal override object ConvertValue(object value, int sourceType, int targetType) {
			if (value is DateValue) {
				return ReadTimeValue((DateValue) value, StoreGmtDateTime);
			}
			return base.ConvertValue(value, sourceType, targetType);
		}

		/// <summary>
		/// Builds one MetaInfo for each result column, reading schema-table row i for column i. The
		/// table name and alias come from the parsed statement only when its column count equals
		/// the reader's field count; otherwise the base table name is used for both.
		/// </summary>
		protected internal override ItemList<MetaInfo> ReadSchemaMetaInfo(IDataReader reader, SqlStatement statement) {
			DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			ItemList<MetaInfo> result = new ItemList<MetaInfo>();
			for (int i = 0; i < fieldCount; i++) {
				int ordinal = i;
				DataRow row = schemaTable.Rows[ordinal];
				string catalog = null;
				// A DataRow indexer throws when the column is missing, so a schema table without
				// BaseCatalogName leaves the catalog null instead of failing.
				try {
					catalog = row["BaseCatalogName"] as string;
				} catch (Exception) {
				}
				string schema = row["BaseSchemaName"] as string;
				string tableName = null;
				string alias = null;
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount) {
					SqlTable table = GetResolvedTable(statement, i);
					if (table != null) {
						tableName = table.GetName();
						alias = table.GetAlias();
					}
				}
				if (tableName == null) {
					// If BaseTableName cannot be read, TableName is tried; if both fail, the table
					// name and alias stay null.
					try {
						tableName = row["BaseTableName"] as string;
					} catch {
						try {
							tableName = row["TableName"] as string;
						} catch {
						}
					}
					alias = tableName;
				}
				string columnName = row["ColumnName"] as string;
				bool isKey = false;
				// Optional schema-table columns are checked with IndexOf before being read, and an
				// absent column yields the given default.
				isKey = ((schemaTable.Columns.IndexOf("IsKey") > -1) ? ToBoolOrDefault(row["IsKey"], false) : false);
				// The type code is 16 when both DataType and DataTypeName are DBNull. With only
				// DataTypeName present, the code is looked up by that name. Otherwise
				// CompactDataType is parsed, with 16 as the fallback.
				int typeCode = 16;
				if (DBNull.Value.Equals(row["DataType"])) {
					if (DBNull.Value.Equals(row["DataTypeName"])) {
						typeCode = 16;
					} else {
						typeCode = GetTypeCodeByName((string) row["DataTypeName"]);
					}
				} else {
					typeCode = StringUtil2.ParseInt((string) row["CompactDataType"], 16);
				}
				string typeName = SqlMetadataHelpers.CodeToTypeName(typeCode);
				// Code 9 is always named UUID, whatever CodeToTypeName returns, which matches the
				// UUID mapping added in CreateTypeMappings.
				if (typeCode == 9) {
					typeName = "UUID";
				}
				// Extra metadata is stored as name/value pairs, so the list holds "SystemDataType"
				// followed by the resolved type name.
				ItemList<string> extra = new ItemList<string>();
				extra.Add("SystemDataType");
				extra.Add(typeName);
				// Ordinal falls back to the loop index. When no IsNullable column exists,
				// nullability is the opposite of isKey, so a key column is treated as
				// non-nullable.
				result.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1 ? ToInt32OrDefault(row["Ordinal"], ordinal) : ordinal, catalog, schema, tableName, alias, columnName, columnName, typeCode, 0, schemaTable.Columns.IndexOf("ColumnSize") > -1 ? ToInt32OrDefault(row["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? ToInt32OrDefault(row["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale") > -1 ? ToInt32OrDefault(row["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable") > -1 ? ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey, schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? ToBoolOrDefault(row["IsReadOnly"], false) : false, isKey, schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? ToBoolOrDefault(row["IsAutoIncrement"], false) : false, null, null, extra));
			}
			return result;
		}

		public override ValidationResult ApplyColumnTypeChanges(IResultSet resultSet, SqlTable table, ParseOptions options) {
			// The options are cloned so that clearing retries, flags or timeout here never changes
			// the caller's options.
			ParseOptions copy = options.Clone();
			if (copy.HasParseFlag(1)) {
				// Retries are zeroed when DDL capability 6 is missing, which turns off the rename
				// backup path before the base method runs.
				if (copy.HasValidationFlag(1) && copy.retries != 0 && !HasDdlCapability(6)) {
					copy.retries = 0;
					WriteLog(InfoLogLevel, "[" + GetConnectionTag() + "|Q-Id]\t[SQL |Cache ] ", "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and rename table capabilities.", new string[0]);
				}
				if (copy.HasValidationFlag(32)) {
					// -33 is the bitwise complement of 32, so this clears only validation flag 32
					// and keeps every other bit.
					copy.validationFlags &= -33;
					WriteLog(InfoLogLevel, "[" + GetConnectionTag() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", new string[0]);
				}
			}
			if (copy.parseFlags > 1) {
				// The same retry shutdown applies to the rows backup path when parse flag 2 and
				// resolve flag 1 are set and DDL capability 7 is missing.
				if (copy.HasParseFlag(2) && copy.HasResolveFlag(1) && copy.retries != 0 && !HasDdlCapability(7)) {
					copy.retries = 0;
					WriteLog(InfoLogLevel, "[" + GetConnectionTag() + "|Q-Id]\t[SQL |Cache ] ", "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.", new string[0]);
				}
				// The original timeout is kept only when UseQuotedIdentifiers is on in the
				// settings; otherwise the timeout is set to 0.
				if (ConfigureSettings().UseQuotedIdentifiers) {
					copy.timeout = options.timeout;
				} else {
					copy.timeout = 0;
				}
			}
			return base.ApplyColumnTypeChanges(resultSet, table, copy);
		}

		public override void MergeRowsByKey(SqlTable source, SqlTable target, ParseOptions options) {
			GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
			// The key column name is taken from options.alias and placed into the SQL text as is.
			string keyColumn = options.alias;
			string targetName = BuildTableName(TruncateTable(target, MaxIdentifierLength));
			string sourceName = BuildTableName(TruncateTable(source, MaxIdentifierLength));
			string updateSql = BuildSyncUpdateSql(targetName, sourceName, keyColumn);
			// The update runs before the insert, so existing active rows are closed before the new
			// source rows are added.
			ExecuteNonQuery(new SQLQuery(new SqlParser(updateSql, null, StatementType.UNKNOWN), 1), null, 0);
			// Parse flag 4 skips the insert, leaving only the closing update.
			if (!options.HasParseFlag(4)) {
				string insertSql = BuildSyncInsertSql(targetName, sourceName);
				ExecuteNonQuery(new SQLQuery(new SqlParser(insertSql, null, StatementType.UNKNOWN), 1), null, 0);
			}
		}

		/// <summary>
		/// For target T, source S and key id, every active T row whose id appears in S is closed:
		/// _cdatasync_active becomes false and _cdatasync_end takes the matching S row's
		/// _cdatasync_start.
		/// </summary>
		private string BuildSyncUpdateSql(string targetName, string sourceName, string keyColumn) {
			return "UPDATE " + targetName + " SET _cdatasync_active = false, _cdatasync_end = ( SELECT _cdatasync_start FROM " + sourceName + " WHERE " + sourceName + "." + keyColumn + " = " + targetName + "." + keyColumn + ") WHERE " + targetName + "._cdatasync_active = true AND " + targetName + "." + keyColumn + " = ( SELECT " + keyColumn + " FROM " + sourceName + " WHERE " + sourceName + "." + keyColumn + " = " + targetName + "." + keyColumn + ")";
		}

		private string BuildSyncInsertSql(string targetName, string sourceName) {
			// SELECT * with no column list relies on source and target having the same column
			// order and count.
			return "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;
		}

		public override SqlTable CreateTempTable(SqlTable source, SqlTable temp, bool dropExisting, ParseOptions options) {
			// Catalog, schema and name are normalized before use, so the returned table can differ
			// in spelling from the temp argument.
			SqlTable tempTable = new SqlTable(NormalizeIdentifier(temp.GetCatalog()), NormalizeIdentifier(temp.GetSchema()), NormalizeIdentifier(temp.GetName()));
			if (dropExisting) {
				string tempName = tempTable.GetFullName();
				// A failed drop is only logged, and creation is still attempted afterwards.
				SqlParser parser = new SqlParser(StringUtil2.FormatOne("DROP TABLE IF EXISTS {0}", tempName), null, StatementType.UNKNOWN);
				try {
					ExecuteNonQuery(new SQLQuery(parser, 1), null, 0);
				} catch (Exception ex) {
					LogMessage(InfoLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[] {tempName, StringUtil2.GetErrorMessage(ex)});
				}
			}
			try {
				// A missing source or temp name, or a source with no columns, is raised here and
				// then wrapped by the catch below into a provider error.
				if (source == null || StringUtil2.IsNullOrEmpty(source.GetName()) || tempTable == null || StringUtil2.IsNullOrEmpty(tempTable.GetName())) {
					throw new Exception("Lack of the original table name or temp table name.");
				}
				ColumnInfo[] columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
				if (columns == null || columns.Length < 1) {
					throw new Exception("Lack of the column information.");
				}
				// The temp table is created with the source table's columns.
				TableOperations.CreateTable(this, tempTable, columns, null, null, options);
			} catch (Exception ex) {
				throw ProviderMessages.CreateError(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] {tempTable == null ? "" : tempTable.GetFullName(), StringUtil2.GetErrorMessage(ex)});
			}
			return tempTable;
		}

		public override void MergeRows(SqlTable source, SqlTable temp, ParseOptions options) {
			// Both names must be non-empty; otherwise the error reports both tables as UNKNOWN.
			if (source == null || StringUtil2.IsNullOrEmpty(source.GetName()) || temp == null || StringUtil2.IsNullOrEmpty(temp.GetName())) {
				throw ProviderMessages.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {"UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required."});
			}
			ColumnInfo[] columns = null;
			Exception error = null;
			SqlTable tempTable = new SqlTable(NormalizeIdentifier(temp.GetCatalog()), NormalizeIdentifier(temp.GetSchema()), NormalizeIdentifier(temp.GetName()));
			try {
				columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
			} catch (Exception ex) {
				error = ex;
			} finally {
				// This check runs in finally, so it throws when the column lookup either failed or
				// returned nothing. The caught exception's message is used when there was one,
				// otherwise a fixed message.
				if (columns == null || columns.Length == 0) {
					string message = "Failed to retrieve the source table schema";
					throw ProviderMessages.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {source.GetFullName(), BuildTableName(tempTable), error != null ? StringUtil2.GetErrorMessage(error) : message});
				}
			}
			try {
				// Merge failures are wrapped with the source and temp table names.
				TableOperations.MergeTable(this, source, columns, tempTable, options);
			} catch (Exception ex) {
				throw ProviderMessages.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {source.GetFullName(), BuildTableName(tempTable), StringUtil2.GetErrorMessage(ex)});
			}
		}

		protected internal override ObjectList CreateTypeMappings() {
			ObjectList mappings = base.CreateTypeMappings();
			DataTable dataTypes;
			try {
				// If the driver cannot supply a DATATYPES schema, only the base mappings are
				// returned.
				dataTypes = Connection.GetSchema("DATATYPES");
			} catch (Exception) {
				return mappings;
			}
			ItemList<string> typeNames = new ItemList<string>();
			if (dataTypes != null) {
				for (int i = 0; i < dataTypes.Rows.Count; i++) {
					// The first column of each row is taken as the type name and uppercased, so
					// the UUID check below ignores the case the driver used.
					typeNames.Add(((string) dataTypes.Rows[i].ItemArray[0]).ToUpper());
				}
			}
			// A UUID mapping with code 9 and size 16 is added only when the driver lists UUID.
			if (typeNames.Contains("UUID")) {
				ColumnTypeInfo uuidType = new ColumnTypeInfo();
				uuidType.TypeName = "UUID";
				uuidType.ProviderDbType = 9;
				uuidType.ColumnSize = 16;
				uuidType.CreateFormat = "UUID";
				uuidType.CreateParameters = null;
				uuidType.DataType = "UUID";
				uuidType.IsFixedLength = false;
				uuidType.IsFixedPrecisionScale = false;
				uuidType.Prefix = null;
				uuidType.Suffix = null;
				mappings.Add(uuidType);
			}
			return mappings;
		}

		public override DbCommand PrepareUpsertCommand(SqlTable table, ColumnInfo[] columns, int[] columnMap, out DataTable parameterTable) {
			RebuildOptions rebuildOptions = RebuildOptions;
			TextBuilder columnList = new TextBuilder();
			TextBuilder valueList = new TextBuilder();
			// Parameters are named after the position in columns, not in the mapped order. For
			// example, columnMap {0, -1, 2} gives columns 0 and 2 with @p1 and @p3, and no @p2.
			// columnMap must be at least as long as columns.
			for (int i = 0; i < columns.Length; i++) {
				if (columnMap[i] != -1) {
					ColumnInfo column = columns[columnMap[i]];
					if (columnList.Length() > 0) {
						columnList.Append(",");
						valueList.Append(",");
					}
					columnList.Append(rebuildOptions.QuoteIdentifierWithDot(column.GetColumnName()));
					valueList.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(rebuildOptions));
				}
			}
			string tableName = BuildTableName(table);
			string sql = "UPSERT INTO " + tableName + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
			CreateRebuildOptions();
			DbCommand command = GetDbConnection().CreateCommand();
			command.CommandText = sql;
			// No results are written back to rows, so executing the command only pushes parameter
			// values.
			command.UpdatedRowSource = UpdateRowSource.None;
			// parameterTable gets one object-typed column per mapped column, in the same order as
			// the parameters. Each parameter's SourceColumn is that column's name.
			parameterTable = new DataTable();
			for (int i = 0; i < columns.Length; i++) {
				if (columnMap[i] != -1) {
					ColumnInfo column = columns[columnMap[i]];
					DbParameter parameter = command.CreateParameter();
					parameter.SourceColumn = column.GetColumnName();
					parameter.ParameterName = "p" + (i + 1);
					command.Parameters.Add(parameter);
					parameterTable.Columns.Add(new DataColumn(column.GetColumnName(), typeof(object)));
				}
			}
			return command;
		}

		public override void SetUpsertParameters(DataTable parameterTable, object[] values) {
			// The values must follow the mapped column order that PrepareUpsertCommand used to
			// build parameterTable.
			parameterTable.Rows.Add(values);
		}

		protected internal override BulkTransfer CreateCacheHandler() {
			// The log level defaults to ErrorLogLevel and is replaced by the Verbosity property
			// when it parses. A ProviderException from parsing leaves the default in place.
			string verbosity = DataConnection.GetConnectionProperty("Verbosity");
			int logLevel = ErrorLogLevel;
			if (!StringUtil2.IsNullOrEmpty(verbosity)) {
				try {
					logLevel = StringUtil2.ParseInt(verbosity, logLevel);
				} catch (ProviderException) {
				}
			}
			return new BulkCacheWriter(this, DataConnection.GetLogger(), logLevel, GetTransferMode());
		}

		/// <summary>
		/// Sorts sys_tabletypes rows by their TYPE column, ignoring case, into table and view name
		/// lists. Rows of any other type are dropped.
		/// </summary>
		private void LoadTableTypes() {
			DataRowCursor cursor = null;
			try {
				cursor = ExecuteSimpleQuery("SELECT * FROM sys_tabletypes", new QueryParameterCollection());
				ObjectList tables = new ObjectList();
				ObjectList views = new ObjectList();
				while (cursor.ReadNext()) {
					string name = cursor.GetString("NAME");
					string type = cursor.GetString("TYPE");
					if (StringUtil2.EqualsIgnoreCase("TABLE", type)) {
						tables.Add(name);
					} else if (StringUtil2.EqualsIgnoreCase("VIEW", type)) {
						views.Add(name);
					}
				}
				// Both arrays are set together as soon as either list has entries, so one may be
				// empty but non-null. If nothing matches, or the query fails, the fields keep
				// their previous values.
				if (tables.GetCount() > 0 || views.GetCount() > 0) {
					tableTypes = (string[]) tables.ToArray(typeof(string));
					viewTypes = (string[]) views.ToArray(typeof(string));
				}
			} catch (Exception ex) {
				LogMessage(InfoLogLevel, "Unable to get the tabletypes from the cdata driver. Error: {0}", new string[] {ex.Message});
			} finally {
				// Errors from resetting the cursor are swallowed, so cleanup can't hide the result
				// or the logged error.
				try {
					if (cursor != null) {
						cursor.ResetCursor();
					}
				} catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Mode 1 when DML capability 16 is present, otherwise 2 when capability 8 is present,
		/// otherwise 3.
		/// </summary>
		private int GetTransferMode() {
			int mode = 3;
			if (HasDmlCapability(16)) {
				mode = 1;
			} else if (HasDmlCapability(8)) {
				mode = 2;
			}
			return mode;
		}

		/// <summary>
		/// Maps each recognised NAME row from SYS_SQLINFO onto one ProviderOptions field, ignoring
		/// case. Flags are true only for the exact texts "YES" or "true" as listed, and list values
		/// are split on commas.
		/// </summary>
		private ProviderOptions LoadCapabilities(ProviderOptions options) {
			DataRowCursor cursor = null;
			string keyProperties = "";
			try {
				cursor = ExecuteSimpleQuery("SELECT * FROM SYS_SQLINFO", new QueryParameterCollection());
				while (cursor.ReadNext()) {
					string name = cursor.GetString("NAME");
					string value = cursor.GetString("VALUE");
					// Rows whose VALUE is null are skipped, so those options keep what
					// ConfigureSettings set.
					if (value != null) {
						if (StringUtil2.EqualsIgnoreCase("support_transaction", name)) {
							options.UseQuotedIdentifiers = StringUtil2.EqualsIgnoreCase(value, "YES");
						} else if (StringUtil2.EqualsIgnoreCase("sql_cap", name)) {
							options.ExcludedColumns = StringUtil2.SplitByChar(value, true, ',');
						} else if (StringUtil2.EqualsIgnoreCase("merge_always", name)) {
							options.UseBatchMode = StringUtil2.EqualsIgnoreCase(value, "true");
						} else if (StringUtil2.EqualsIgnoreCase("supports_multiple_catalogs", name)) {
							options.UseNativeParameters = StringUtil2.EqualsIgnoreCase(value, "YES");
						} else if (StringUtil2.EqualsIgnoreCase("supports_multiple_schemas", name)) {
							options.AllowNullDates = StringUtil2.EqualsIgnoreCase(value, "YES");
						} else if (StringUtil2.EqualsIgnoreCase("replication_skip_tables", name)) {
							options.PrimaryKeyColumns = StringUtil2.SplitByChar(value, true, ',');
						} else if (StringUtil2.EqualsIgnoreCase("replication_min_date_query", name)) {
							options.SchemaFilter = value;
						} else if (StringUtil2.EqualsIgnoreCase("replication_min_function", name)) {
							options.TableFilter = value;
						} else if (StringUtil2.EqualsIgnoreCase("replication_start_date", name)) {
							options.ProcedureFilter = value;
						} else if (StringUtil2.EqualsIgnoreCase("replication_max_date_query", name)) {
							options.CatalogFilter = value;
						} else if (StringUtil2.EqualsIgnoreCase("replication_max_function", name)) {
							options.ColumnFilter = value;
						} else if (StringUtil2.EqualsIgnoreCase("ignore_intervals_on_initial_replicate", name)) {
							options.RequiredProperties = StringUtil2.SplitByChar(value, true, ',');
						} else if (StringUtil2.EqualsIgnoreCase("checkcache_use_parentid", name)) {
							options.UseUnicode = StringUtil2.EqualsIgnoreCase(value, "true");
						} else if (StringUtil2.EqualsIgnoreCase("replication_timecheck_columns", name)) {
							options.ExtraOptions = StringUtil2.SplitByChar(value, true, ',');
						} else if (StringUtil2.EqualsIgnoreCase("key_properties", name)) {
							keyProperties = value;
						}
					}
				}
			} catch (Exception ex) {
				LogMessage(InfoLogLevel, "Unable to get the capabilities from the cdata driver. Error: {0}", new string[] {ex.Message});
			} finally {
				try {
					if (cursor != null) {
						cursor.ResetCursor();
					}
				} catch (Exception) {
				}
			}
			// These two assignments run even when the query failed. In that case SupportedTypes is
			// an empty array and system tables are still included.
			options.SupportedTypes = SplitKeyProperties(keyProperties);
			options.IncludeSystemTables = true;
			return options;
		}

		private string[] SplitKeyProperties(string value) {
			// Null becomes an empty string before splitting, so the result is never null. For
			// example, "a,b" is split into two parts.
			string[] parts = StringUtil2.SplitByString(StringUtil2.NullToEmpty(value), true, ",");
			if (parts == null || parts.Length == 0) {
				return new string[0];
			}
			return parts;
		}

		private TableInfo[] QueryTables(string sql, string[] types, QueryParameterCollection parameters) {
			DataRowCursor cursor = null;
			try {
				// Unlike the loaders, this method lets query errors reach the caller; the cursor
				// is still reset in finally.
				cursor = ExecuteSimpleQuery(sql, parameters);
				TableInfo[] tables = ReadTableInfos(cursor, types);
				LogQuery("Success getTables. tableCount:" + tables.Length, DebugLogLevel);
				return tables;
			} finally {
				if (cursor != null) {
					cursor.ResetCursor();
				}
			}
		}

		/// <summary>
		/// Builds a TableInfo for each cursor row whose TableType matches one of the given types,
		/// ignoring case. When types is null, every row is kept.
		/// </summary>
		private TableInfo[] ReadTableInfos(DataRowCursor cursor, string[] types) {
			ItemList<TableInfo> result = new ItemList<TableInfo>();
			if (cursor != null) {
				ItemList<string> columnNames = cursor.GetColumnNames();
				ItemList<string> extraColumns = new ItemList<string>();
				if (columnNames != null) {
					for (int i = 0; i < columnNames.GetSize(); i++) {
						string columnName = columnNames.GetAt(i);
						// Every column other than the five standard ones is carried along as extra
						// data.
						if (!StringUtil2.EqualsIgnoreCase("CatalogName", columnName) && !StringUtil2.EqualsIgnoreCase("SchemaName", columnName) && !StringUtil2.EqualsIgnoreCase("TableName", columnName) && !StringUtil2.EqualsIgnoreCase("TableType", columnName) && !StringUtil2.EqualsIgnoreCase("Description", columnName)) {
							extraColumns.Add(columnName);
						}
					}
				}
				while (cursor.ReadNext()) {
					// Missing standard columns read as empty strings rather than null.
					string catalog = cursor.GetStringOrDefault("CatalogName", "");
					string schema = cursor.GetStringOrDefault("SchemaName", "");
					string tableName = cursor.GetStringOrDefault("TableName", "");
					string tableType = cursor.GetStringOrDefault("TableType", "");
					string description = cursor.GetStringOrDefault("Description", "");
					if (types != null) {
						bool matched = false;
						for (int i = 0; i < types.Length; i++) {
							if (StringUtil2.EqualsIgnoreCase(tableType, types[i])) {
								matched = true;
								break;
							}
						}
						if (!matched) {
							continue;
						}
					}
					ItemList<string> extra = null;
					// Extra data alternates each column's name with that row's value for it, so it
					// holds twice as many entries as there are extra columns.
					if (extraColumns.GetSize() > 0) {
						extra = new ItemList<string>();
						for (int i = 0; i < extraColumns.GetSize(); i++) {
							extra.Add(extraColumns.GetAt(i));
							extra.Add(cursor.GetString(extraColumns.GetAt(i)));
						}
					}
					result.Add(new TableInfo(catalog, schema, tableName, tableType, null, description, false, extra));
				}
			}
			return result.ToTypedArray(typeof(TableInfo));
		}
	}

}
