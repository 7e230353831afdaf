/*
 * Provides the MySQL side of a RealDbDataAccessBase provider. It reads metadata (schemas, columns,
 * foreign-key references) from sys_* views through ExecuteSimpleQuery, and builds MySQL SQL text
 * for upserts, change-tracking merges, temporary tables, table locks and update joins. It also
 * adapts value, date and type-code conversion. OpenConnection sets MaxIdentifierLength before the
 * base connection opens. Every TruncateTable/TruncateName call here and the MySqlQueryRewriter
 * made by CreateQueryModifier use that length, so those paths depend on a prior connect. The
 * change-capture source from CreateCacheStatement is built once and kept in the replicator field.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class MySqlDataAccess : RealDbDataAccessBase
	{
		/// <summary>
		/// Uses the provider name "MySQL" and a null dialect, so CreateDialect falls back to
		/// DataProvider.GetProvider(provider).
		/// </summary>
		public MySqlDataAccess(IDataConnection connection) : this(connection, "MySQL", (DataProvider)null)
		{
		}

		/// <summary>
		/// providerName is what GetProviderName returns for log and error text; a non-null dialect
		/// here short-circuits CreateDialect.
		/// </summary>
		protected internal MySqlDataAccess(IDataConnection connection, string providerName, DataProvider dialect) : base(connection)
		{
			this.providerName = providerName;
			SqlDialect = dialect;
		}

		/// <summary>
		/// Starts from the base settings and overrides selected flags. The same object is kept in
		/// Capabilities and returned, so callers and this instance share it.
		/// </summary>
		public override ProviderOptions ConfigureSettings()
		{
			Capabilities = base.ConfigureSettings();
			Capabilities.IncludeViews = true;
			Capabilities.SupportedTypes = new string[]
			{
				"database",
				"server"
			};
			Capabilities.UseQuotedIdentifiers = true;
			Capabilities.IsReadOnly = true;
			Capabilities.UseTransactions = true;
			Capabilities.IsStrict = true;
			Capabilities.UseNativeParameters = false;
			Capabilities.AllowNullDates = true;
			return Capabilities;
		}

		protected internal override string[] GetSysConnectionInfo()
		{
			return QuerySysConnectionInfo();
		}

		/// <summary>
		/// The query has no WHERE clause: it selects every row of sys_schemas, aliasing the columns
		/// to TABLE_SCHEMA/TABLE_CATALOG. It then hands the cursor and the catalog argument to
		/// ReadSchemas.
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			EnsureConnected();
			LogQuery(StringUtil2.QG("Invoking getSchemas({0})", new string[]
			{
				catalog
			}), RealDbDataAccessBase.DebugLogLevel);
			return ReadSchemas(ExecuteSimpleQuery("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG  FROM sys_schemas", null), catalog);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			EnsureConnected();
			// When the ge test fails for catalog but holds for schema, the catalog value is moved
			// into schema and catalog is cleared. The filter below only compares SchemaName, so
			// this makes a catalog-only call filter by that name.
			if (!StringUtil2.ge(catalog) && StringUtil2.ge(schema))
			{
				schema = catalog;
				catalog = null;
			}
			LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", new string[]
			{
				catalog,
				schema,
				table
			}), RealDbDataAccessBase.DebugLogLevel);
			try
			{
				TextBuilder sql = new TextBuilder();
				QueryParameterCollection parameters = new QueryParameterCollection();
				// Filters are appended first; WHERE is chosen when sql.P() returns 0, otherwise
				// AND. The SELECT head is added afterwards by the Ko(0, ...) call.
				if (schema != null)
				{
					if (sql.P() == 0)
					{
						sql.oS(" WHERE ");
					}
					else
					{
						sql.oS(" AND ");
					}
					sql.oS(" SchemaName = @schema");
					parameters.Add(new QueryParameter("schema", schema));
				}
				if (table != null)
				{
					// The table name is cut with the same MaxIdentifierLength limit that
					// TruncateTable applies elsewhere in this class before it is used as a
					// parameter.
					table = RealDbDataAccessBase.TruncateName(table, this.MaxIdentifierLength);
					if (sql.P() == 0)
					{
						sql.oS(" WHERE ");
					}
					else
					{
						sql.oS(" AND ");
					}
					sql.oS(" TableName = @table");
					parameters.Add(new QueryParameter("table", table));
				}
				sql.Ko(0, "SELECT * FROM sys_tablecolumns");
				DataRowCursor reader = null;
				try
				{
					RealDbDataAccessBase.DataSourceDescriptor[] foreignColumns = null;
					// Foreign-key references are looked up only when the connection id has the
					// FetchFlag2 bit set and the ge test fails for table. Otherwise foreignColumns
					// stays null and BuildColumnInfos leaves every mapped column reference null.
					if ((this.GetConnectionId() & RealDbDataAccessBase.FetchFlag2) > 0 && !StringUtil2.ge(table))
					{
						foreignColumns = this.GetForeignColumns(catalog, schema, table);
					}
					reader = this.ExecuteSimpleQuery(sql.ToString(), parameters);
					return this.BuildColumnInfos(reader, foreignColumns);
				}
				finally
				{
					// reader is still null if ExecuteSimpleQuery threw, hence the check. Otherwise
					// the cursor is reset whether or not BuildColumnInfos succeeded.
					if (reader != null)
					{
						reader.ResetCursor();
					}
				}
			}
			catch (Exception ex)
			{
				// Every failure in the block, including one from GetForeignColumns, is rethrown as
				// a ProviderException that carries only the message text from GetExceptionMessage.
				throw new ProviderException("MySQLDataContext", ProviderException2.GetExceptionMessage(ex));
			}
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			EnsureConnected();
			LogQuery(StringUtil2.QG("Invoking getPrimaryKeys({0}, {1}, {2})", new string[]
			{
				catalog,
				schema,
				table
			}), RealDbDataAccessBase.DebugLogLevel);
			// Logs the call, then leaves the lookup entirely to ReadEvdeFenPrimaryKeys.
			return this.ReadEvdeFenPrimaryKeys(catalog, schema, table);
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int foreignKeyType)
		{
			this.EnsureConnected();
			this.LogQuery(StringUtil2.QG("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[]
			{
				catalog,
				schema,
				table,
				foreignKeyType.ToString()
			}), RealDbDataAccessBase.DebugLogLevel);
			// foreignKeyType is only formatted for the log here; it is passed unchanged to
			// ReadEvdeFenForeignKeys.
			return this.ReadEvdeFenForeignKeys(catalog, schema, table, foreignKeyType);
		}

		public override ValidationResult ApplyColumnTypeChanges(IResultSet resultSet, SqlTable table, ParseOptions options)
		{
			// The options are cloned so that clearing a flag below does not change the caller's
			// object.
			ParseOptions effectiveOptions = options.Clone();
			if (effectiveOptions.HasParseFlag(1) && effectiveOptions.HasValidationFlag(32))
			{
				// -33 is every bit except 32, so the AND clears only that validation flag. For
				// example, 47 (0b101111) & -33 gives 15 (0b001111). The flag is removed only when
				// parse flag 1 is also set.
				int flags = effectiveOptions.validationFlags;
				effectiveOptions.validationFlags = (flags & -33);
				this.WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + this.Mt() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
			}
			// The table is truncated to MaxIdentifierLength before the base class builds any SQL
			// against it.
			table = RealDbDataAccessBase.TruncateTable(table, this.MaxIdentifierLength);
			return base.ApplyColumnTypeChanges(resultSet, table, effectiveOptions);
		}

		public override void MergeRows(SqlTable source, SqlTable target, ParseOptions options)
		{
			// Merging needs IsServerVersionCompatible to return true; otherwise a
			// KeyFormatException naming the provider is thrown before any SQL runs.
			if (!this.IsServerVersionCompatible())
			{
				throw new KeyFormatException(ProviderMessages.GetMessage("The merge operation is not supported in {0} data base.", new object[]
				{
					this.GetProviderName()
				}));
			}
			// The normalized copy is used only to look up the target's columns. The SQL names
			// below come from the caller's target and source, truncated but not normalized.
			SqlTable targetTable = new SqlTable(this.NormalizeIdentifier(target.GetCatalog()), this.NormalizeIdentifier(target.GetSchema()), this.NormalizeIdentifier(target.GetName()));
			ColumnInfo[] columns = this.GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName());
			ItemList<string> columnNames = new ItemList<string>();
			ItemList<int> keyIndexList = new ItemList<int>();
			int index = 0;
			int count = columns.Length;
			// Collects every column name in table order and records the positions of those that
			// TableOperations.IsKeyColumn marks as keys for these options.
			while (index < count)
			{
				ColumnInfo columnInfo = columns[index];
				columnNames.Add(columnInfo.GetColumnName());
				if (TableOperations.IsKeyColumn(columnInfo, options))
				{
					keyIndexList.Add(index);
				}
				index++;
			}
			int[] keyIndexes = new int[keyIndexList.CM()];
			for (int i = 0; i < keyIndexes.Length; i++)
			{
				keyIndexes[i] = keyIndexList.hx(i);
			}
			string targetName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(target, this.MaxIdentifierLength));
			string sourceName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(source, this.MaxIdentifierLength));
			string sql = this.BuildUpsertSql(targetName, sourceName, columnNames, keyIndexes);
			// The whole upsert is sent as a single statement through ExecuteNonQuery.
			this.ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
		}

		public override void MergeRowsByKey(SqlTable source, SqlTable target, ParseOptions options)
		{
			// Both tables are normalized. The truncated, built names are used in the update-only
			// path, while BuildSyncMergeSql receives the normalized tables and truncates them
			// itself. The key column comes from options.alias.
			SqlTable targetTable = new SqlTable(this.NormalizeIdentifier(target.GetCatalog()), this.NormalizeIdentifier(target.GetSchema()), this.NormalizeIdentifier(target.GetName()));
			SqlTable sourceTable = new SqlTable(this.NormalizeIdentifier(source.GetCatalog()), this.NormalizeIdentifier(source.GetSchema()), this.NormalizeIdentifier(source.GetName()));
			string keyColumn = options.alias;
			string targetName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(targetTable, this.MaxIdentifierLength));
			string sourceName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(sourceTable, this.MaxIdentifierLength));
			string sql = "";
			// With both compact and quoted set, the explicit-column form with quoted identifiers
			// is used. Otherwise raw names are used, and the INSERT is added only when parse flag
			// 4 is not set.
			if (options.compact && options.quoted)
			{
				sql = this.BuildSyncMergeSql(targetTable, sourceTable, keyColumn);
			}
			else
			{
				sql = this.BuildSyncUpdateSql(targetName, sourceName, keyColumn, !options.HasParseFlag(4));
			}
			this.ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
		}

		/// <summary>
		/// Builds a change-tracking merge. Target rows that are still active and share the key with
		/// a source row are closed: active is set to false and _cdatasync_end is set to the
		/// source's _cdatasync_start. Source rows can then be appended. With target t, source s and
		/// key id the result is "UPDATE t AS TARGET, s AS TEMP SET ... WHERE TARGET.id = TEMP.id
		/// AND TARGET._cdatasync_active = true;INSERT INTO t SELECT * FROM s". Both statements
		/// travel in one string.
		/// </summary>
		protected internal string BuildSyncUpdateSql(string target, string source, string keyColumn, bool insertRows)
		{
			string sql = string.Concat(new string[]
			{
				"UPDATE ",
				target,
				" AS TARGET, ",
				source,
				" AS TEMP SET TARGET._cdatasync_active = false, TARGET._cdatasync_end = TEMP._cdatasync_start WHERE TARGET.",
				keyColumn,
				" = TEMP.",
				keyColumn,
				" AND TARGET._cdatasync_active = true;"
			});
			// The UPDATE must come before the INSERT. Otherwise newly copied rows that carry
			// _cdatasync_active = true would match their own keys and be closed at once. SELECT *
			// assumes the source columns line up positionally with the target.
			if (insertRows)
			{
				sql = sql + "INSERT INTO " + target + " SELECT * FROM " + source;
			}
			return sql;
		}

		/// <summary>
		/// Same close-then-insert pattern as BuildSyncUpdateSql, with every identifier passed
		/// through QuoteIdentifier. The INSERT lists the target's columns, read via GetColumns, in
		/// both the column list and the SELECT. As a result, source column order does not matter,
		/// and only source rows with _cdatasync_active = 1 are copied.
		/// </summary>
		protected internal string BuildSyncMergeSql(SqlTable target, SqlTable source, string keyColumn)
		{
			ColumnInfo[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());
			string targetName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(target, this.MaxIdentifierLength));
			string sourceName = this.BuildTableName(RealDbDataAccessBase.TruncateTable(source, this.MaxIdentifierLength));
			TextBuilder sql = new TextBuilder();
			sql.oS(string.Concat(new string[]
			{
				"UPDATE ",
				targetName,
				" AS TARGET, ",
				sourceName,
				" AS TEMP SET TARGET.",
				this.QuoteIdentifier("_cdatasync_active"),
				" = false, TARGET.",
				this.QuoteIdentifier("_cdatasync_end"),
				" = TEMP.",
				this.QuoteIdentifier("_cdatasync_start"),
				" WHERE TARGET.",
				this.QuoteIdentifier(keyColumn),
				" = TEMP.",
				this.QuoteIdentifier(keyColumn),
				" AND TARGET.",
				this.QuoteIdentifier("_cdatasync_active"),
				" = true;"
			}));
			sql.oS("INSERT INTO " + targetName + " (");
			// The separator after each name is ", " except after the last one, which gets the
			// closing parenthesis of the column list.
			for (int i = 0; i < columns.Length; i++)
			{
				sql.oS(this.QuoteIdentifier(columns[i].GetColumnName()));
				if (i != columns.Length - 1)
				{
					sql.oS(", ");
				}
				else
				{
					sql.oS(")");
				}
			}
			sql.oS(" SELECT ");
			for (int j = 0; j < columns.Length; j++)
			{
				sql.oS(this.QuoteIdentifier(columns[j].GetColumnName()));
				if (j != columns.Length - 1)
				{
					sql.oS(", ");
				}
			}
			sql.oS(string.Concat(new string[]
			{
				" FROM ",
				sourceName,
				" WHERE ",
				sourceName,
				".",
				this.QuoteIdentifier("_cdatasync_active"),
				" = 1;"
			}));
			return sql.ToString();
		}

		/// <summary>
		/// Returns "TEMPORARY" for temporary tables and an empty string for regular ones.
		/// </summary>
		public override string GetTempTableKeyword(bool temporary)
		{
			if (!temporary)
			{
				return "";
			}
			return "TEMPORARY";
		}

		/// <summary>
		/// Joins the table to the subquery, aliased DR, on every key column, then sets one column
		/// to a constant. With keys a and b on table t the join reads "t.a = DR.a AND t.b = DR.b".
		/// The constant is ConvertValue(true, 3, 0); since true is not a DateValue, it comes from
		/// the base conversion.
		/// </summary>
		public override string BuildUpdateJoin(SqlTable table, string column, string subQuery, ItemList<string> keyColumns)
		{
			string fullName = table.GetFullName();
			TextBuilder sql = new TextBuilder().oS("UPDATE ").oS(fullName).oS(" INNER JOIN (").oS(subQuery).oS(") DR ON ");
			for (int i = 0; i < keyColumns.CM(); i++)
			{
				string keyColumn = keyColumns.hx(i);
				if (i > 0)
				{
					sql.oS(" AND ");
				}
				sql.oS(fullName).oS(".").oS(keyColumn).oS(" = DR.").oS(keyColumn);
			}
			sql.oS(" SET ").oS(fullName).oS(".").oS(column).oS(" = ").oS(this.ConvertValue(true, 3, 0));
			return sql.ToString();
		}

		/// <summary>
		/// Produces INSERT ... SELECT ... ON DUPLICATE KEY UPDATE, so rows that collide with a
		/// unique or primary key in the target are overwritten from alias B. For columns id and
		/// name this gives "INSERT INTO t SELECT id,name FROM s AS B ON DUPLICATE KEY UPDATE
		/// id=B.id,name=B.name", with each name quoted by QuoteIdentifier.
		/// </summary>
		private string BuildUpsertSql(string target, string source, ItemList<string> columns, int[] keyIndexes)
		{
			TextBuilder columnList = new TextBuilder();
			TextBuilder updateList = new TextBuilder();
			for (int i = 0; i < columns.CM(); i++)
			{
				string column = columns.hx(i);
				// The separator check reads only updateList, but both builders gain a comma
				// together, so the column list and the assignment list stay aligned.
				if (updateList.P() > 0)
				{
					columnList.oS(",");
					updateList.oS(",");
				}
				columnList.oS(this.QuoteIdentifier(column));
				updateList.oS(this.QuoteIdentifier(column)).oS("=").oS("B.").oS(this.QuoteIdentifier(column));
			}
			return string.Concat(new string[]
			{
				"INSERT INTO ",
				target,
				" SELECT ",
				columnList.ToString(),
				" FROM ",
				source,
				" AS B ON DUPLICATE KEY UPDATE ",
				updateList.ToString()
			});
		}

		/// <summary>
		/// Creates an empty copy of the source's structure under the target name. The name is
		/// truncated and normalized, any existing table is optionally dropped, and the DDL from
		/// MySQL's SHOW CREATE TABLE is replayed under the new name.
		/// </summary>
		public override SqlTable CreateTempTable(SqlTable source, SqlTable target, bool dropExisting, ParseOptions options)
		{
			target = RealDbDataAccessBase.TruncateTable(target, this.MaxIdentifierLength);
			SqlTable tempTable = new SqlTable(this.NormalizeIdentifier(target.GetCatalog()), this.NormalizeIdentifier(target.GetSchema()), this.NormalizeIdentifier(target.GetName()));
			string tempName = this.BuildTableName(tempTable);
			if (dropExisting)
			{
				this.ExecuteNonQuery(new SQLQuery(new SqlParser("DROP TABLE IF EXISTS " + tempName, null, StatementType.UNKNOWN), 1), null, 0);
			}
			DataRowCursor reader = null;
			string createSql = null;
			try
			{
				// SHOW CREATE TABLE returns the full DDL in its "Create Table" column. Only the
				// first row is read.
				reader = this.ExecuteSimpleQuery("SHOW CREATE TABLE " + this.BuildTableName(source), null);
				if (reader.ReadNext())
				{
					string createTable = reader.GetString("Create Table");
					// When the ge test holds for the returned DDL, an error naming both the temp
					// table and the source table is thrown instead of building a statement.
					if (StringUtil2.ge(createTable))
					{
						throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
						{
							tempName,
							StringUtil2.Qc("Unable to retrieve the create table information for the original table '{0}'.", source.GetFullName())
						});
					}
					createSql = this.BuildCreateTableSql(createTable, tempName);
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.ResetCursor();
				}
			}
			// The CREATE runs after the cursor has been reset in the finally block. The normalized
			// SqlTable is returned so callers address the table by the same name it was created
			// with.
			this.ExecuteNonQuery(new SQLQuery(new SqlParser(createSql, null, StatementType.UNKNOWN), 1), null, 0);
			return tempTable;
		}

		/// <summary>
		/// A null or empty list does nothing. Otherwise all tables go into one LOCK TABLES
		/// statement, because in MySQL a new LOCK TABLES releases the locks the session already
		/// holds.
		/// </summary>
		public override void LockTables(ItemList<SqlTable> tables, int lockType)
		{
			if (tables == null || tables.CM() == 0)
			{
				return;
			}
			TextBuilder sql = null;
			string lockMode;
			// Bit aki is tested first, so READ wins when both aki and akj are set. When neither
			// bit is set, the request is rejected before any SQL is built.
			if ((lockType & RealDbDataAccessBase.aki) != 0)
			{
				lockMode = "READ";
			}
			else
			{
				if ((lockType & RealDbDataAccessBase.akj) == 0)
				{
					throw new ProviderException("MySQLDataAccess", "The lockType is not supported.");
				}
				lockMode = "WRITE";
			}
			for (int i = 0; i < tables.CM(); i++)
			{
				if (sql == null)
				{
					sql = new TextBuilder();
					sql.oS("LOCK TABLES ");
				}
				// Every table gets the same mode, with names dot-quoted through RebuildOptions.
				// Two tables a and b with READ give "LOCK TABLES a READ,b READ".
				sql.oS(RebuildOptions.QuoteIdentifierWithDot(tables.hx(i).GetFullName())).oS(" ").oS(lockMode);
				if (i != tables.CM() - 1)
				{
					sql.oS(",");
				}
			}
			if (sql != null)
			{
				this.ExecuteNonQuery(new SQLQuery(SqlParser.Parse(sql.ToString()), 1), null, 0);
			}
		}

		public override void UnlockTables()
		{
			// In MySQL, UNLOCK TABLES releases every table lock held by the session, whatever
			// LockTables call acquired it.
			SqlParser statement = new SqlParser("UNLOCK TABLES", null, StatementType.UNKNOWN);
			this.ExecuteNonQuery(new SQLQuery(statement, 1), null, 0);
		}

		protected internal override void OpenConnection(bool reconnect)
		{
			// The configured size is capped before the base class opens the connection. Values
			// above 64 and -1 become 64, so 128 gives 64 while 30 stays 30. Zero and other
			// negatives are kept as StringUtil2.z returns them.
			this.MaxIdentifierLength = StringUtil2.z(this.GetConnectionProperty("tablenamemaxsize"), 64);
			if (this.MaxIdentifierLength > 64 || this.MaxIdentifierLength == -1)
			{
				this.MaxIdentifierLength = 64;
			}
			base.OpenConnection(reconnect);
		}

		protected internal override string GetProviderName()
		{
			return this.providerName;
		}

		protected internal override DataProvider CreateDialect(string provider, string connectionString, TypedHashtable<string, string> properties)
		{
			// A dialect supplied through the constructor takes precedence; otherwise the dialect
			// is looked up by provider name.
			if (this.SqlDialect != null)
			{
				return this.SqlDialect;
			}
			return DataProvider.GetProvider(provider);
		}

		public override IReplicator CreateCacheStatement(bool useMetadata)
		{
			// The source is created only on the first call, so useMetadata matters only then.
			// Later calls return the same instance whatever they pass.
			if (this.replicator == null)
			{
				if (useMetadata)
				{
					this.replicator = new MetadataCdcSource(this, this.DataConnection);
				}
				else
				{
					this.replicator = new MySqlCdcSource(this, this.DataConnection);
				}
			}
			return this.replicator;
		}

		protected internal override CatalogSchemaModifier CreateQueryModifier()
		{
			// The rewriter captures MaxIdentifierLength as it is now, so it should be created
			// after OpenConnection has set the limit. Catalog handling is off and schema handling
			// on.
			return new MySqlDataAccess.MySqlQueryRewriter(this, this.MaxIdentifierLength, false, true);
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
		{
			TextBuilder connectionString = new TextBuilder();
			string server = properties.Get("server");
			// Server and port are required and an empty string counts as missing. Database, user
			// and password are added only when non-empty.
			if (server == null || server.Length <= 0)
			{
				throw new ProviderException("MySQL", "You must provide a server to connect.");
			}
			connectionString.oS("Server=").oS(server).oS(";");
			string port = properties.Get("port");
			if (port == null || port.Length <= 0)
			{
				throw new ProviderException("MySQL", "To connect please provide a value for port.");
			}
			connectionString.oS("Port=").oS(port).oS(";");
			string database = properties.Get("database");
			if (database != null && database.Length > 0)
			{
				connectionString.oS("Database=").oS(database).oS(";");
			}
			string user = properties.Get("user");
			if (user != null && user.Length > 0)
			{
				// Only user and password pass through QuoteConnectionValue; server, port and
				// database are appended as given. Server h with port 3306 and nothing else yields
				// "Server=h;Port=3306;".
				connectionString.oS("User=").oS(QuoteConnectionValue(user)).oS(";");
			}
			string password = properties.Get("password");
			if (password != null && password.Length > 0)
			{
				connectionString.oS("Password=").oS(QuoteConnectionValue(password)).oS(";");
			}
			return connectionString.ToString();
		}

		/// <summary>
		/// MySQL's LAST_INSERT_ID() is per connection, so catalog, schema and table do not enter
		/// the query. The column name only becomes the backtick-quoted result alias.
		/// </summary>
		protected internal override string GetIdentityValueSql(string columnName, string catalog, string schema, string table)
		{
			return StringUtil2.QG("SELECT LAST_INSERT_ID() AS `{0}`", new string[]
			{
				columnName
			});
		}

		protected internal override object ConvertValue(object value, int typeCode, int scale)
		{
			if (value is DateValue)
			{
				DateValue dateValue = (DateValue)value;
				// A DateValue with typeCode 5 and tag 1 becomes a UTC DateTime built straight from
				// its ticks. Any other DateValue goes through ReadTimeValue with the
				// StoreGmtDateTime setting, and non-date values go to the base class.
				if (typeCode == 5 && dateValue.GetTag() == 1)
				{
					return new DateTime(dateValue.GetTicks(), DateTimeKind.Utc);
				}
				return RealDbDataAccessBase.ReadTimeValue(dateValue, this.StoreGmtDateTime);
			}
			else
			{
				return base.ConvertValue(value, typeCode, scale);
			}
		}

		protected internal override int GetTypeCodeByName(string typeName)
		{
			// "bit" yields 12, the code CreateTypeMappings gives BIGINT. "mediumint" yields 11,
			// the INT code. Other names fall through to the base lookup.
			if (StringUtil2.ch(typeName, "bit"))
			{
				return 12;
			}
			if (StringUtil2.ch(typeName, "mediumint"))
			{
				return 11;
			}
			return base.GetTypeCodeByName(typeName);
		}

		private string BuildCreateTableSql(string createTable, string tableName)
		{
			// The source DDL must start with CREATE then TABLE. Whatever follows the tokenizer
			// position after AliasHelper.Rm is kept and prefixed with "CREATE TABLE" and the new
			// name, so the source's column and key definitions are reused.
			SqlTokenizer sqlTokenizer = new SqlTokenizer(createTable);
			sqlTokenizer.EnsureNextToken("CREATE");
			sqlTokenizer.EnsureNextToken("TABLE");
			AliasHelper.Rm(sqlTokenizer, this.SqlDialect.GetDialect());
			return "CREATE TABLE " + tableName + " " + StringHelper.Y(createTable, sqlTokenizer.CurrentPosition());
		}

		protected internal override object ReadDataValue(System.Data.IDataReader reader, int ordinal, int typeCode)
		{
			// Type code 6 is the DATETIME mapping below; those values are read with the
			// StoreGmtDateTime setting, and every other code goes to the base reader.
			if (typeCode == 6)
			{
				return this.ReadDateTimeValue(reader, ordinal, this.StoreGmtDateTime);
			}
			return base.ReadDataValue(reader, ordinal, typeCode);
		}

		protected internal override ObjectList CreateTypeMappings()
		{
			ObjectList mappings = new ObjectList();
			// Each entry ties a MySQL type name to a provider type code, a column size and a
			// CreateFormat whose {0}/{1} placeholders correspond to the names in CreateParameters.
			ColumnTypeInfo varchar = new ColumnTypeInfo();
			varchar.TypeName = "VARCHAR";
			varchar.ProviderDbType = 16;
			varchar.ColumnSize = 255;
			varchar.CreateFormat = "VARCHAR({0})";
			varchar.CreateParameters = "length";
			varchar.DataType = "VARCHAR";
			varchar.IsFixedLength = false;
			varchar.IsFixedPrecisionScale = true;
			varchar.Prefix = null;
			varchar.all = null;
			mappings.Add(varchar);
			// LONGTEXT shares code 16 and DataType VARCHAR with the previous entry; the two differ
			// in ColumnSize, 255 against int.MaxValue, and in taking no length parameter.
			ColumnTypeInfo longText = new ColumnTypeInfo();
			longText.TypeName = "LONGTEXT";
			longText.ProviderDbType = 16;
			longText.ColumnSize = int.MaxValue;
			longText.CreateFormat = "LONGTEXT";
			longText.CreateParameters = null;
			longText.DataType = "VARCHAR";
			longText.IsFixedLength = true;
			longText.IsFixedPrecisionScale = true;
			longText.Prefix = null;
			longText.all = null;
			mappings.Add(longText);
			ColumnTypeInfo bit = new ColumnTypeInfo();
			bit.TypeName = "BIT";
			bit.ProviderDbType = 3;
			bit.ColumnSize = 5;
			bit.CreateFormat = "BIT";
			bit.CreateParameters = null;
			bit.DataType = "BIT";
			bit.IsFixedLength = true;
			bit.IsFixedPrecisionScale = true;
			bit.Prefix = null;
			bit.all = null;
			mappings.Add(bit);
			ColumnTypeInfo longBlob = new ColumnTypeInfo();
			longBlob.TypeName = "LONGBLOB";
			longBlob.ProviderDbType = 1;
			longBlob.ColumnSize = int.MaxValue;
			longBlob.CreateFormat = "LONGBLOB";
			longBlob.CreateParameters = null;
			longBlob.DataType = "BINARY";
			longBlob.IsFixedLength = true;
			longBlob.IsFixedPrecisionScale = true;
			longBlob.Prefix = null;
			longBlob.all = null;
			mappings.Add(longBlob);
			ColumnTypeInfo bigInt = new ColumnTypeInfo();
			bigInt.TypeName = "BIGINT";
			bigInt.ProviderDbType = 12;
			bigInt.ColumnSize = 19;
			bigInt.CreateFormat = "BIGINT";
			bigInt.CreateParameters = null;
			bigInt.DataType = "BIGINT";
			bigInt.IsFixedLength = true;
			bigInt.IsFixedPrecisionScale = true;
			bigInt.Prefix = null;
			bigInt.all = null;
			mappings.Add(bigInt);
			ColumnTypeInfo intType = new ColumnTypeInfo();
			intType.TypeName = "INT";
			intType.ProviderDbType = 11;
			intType.ColumnSize = 10;
			intType.CreateFormat = "INT";
			intType.CreateParameters = null;
			intType.DataType = "INTEGER";
			intType.IsFixedLength = true;
			intType.IsFixedPrecisionScale = true;
			intType.Prefix = null;
			intType.all = null;
			mappings.Add(intType);
			ColumnTypeInfo smallInt = new ColumnTypeInfo();
			smallInt.TypeName = "SMALLINT";
			smallInt.ProviderDbType = 10;
			smallInt.ColumnSize = 5;
			smallInt.CreateFormat = "SMALLINT";
			smallInt.CreateParameters = null;
			smallInt.DataType = "SMALLINT";
			smallInt.IsFixedLength = true;
			smallInt.IsFixedPrecisionScale = true;
			smallInt.Prefix = null;
			smallInt.all = null;
			mappings.Add(smallInt);
			ColumnTypeInfo floatType = new ColumnTypeInfo();
			floatType.TypeName = "FLOAT";
			floatType.ProviderDbType = 15;
			floatType.ColumnSize = 24;
			floatType.CreateFormat = "FLOAT";
			floatType.CreateParameters = null;
			floatType.DataType = "FLOAT";
			floatType.IsFixedLength = true;
			floatType.IsFixedPrecisionScale = true;
			floatType.Prefix = null;
			floatType.all = null;
			mappings.Add(floatType);
			ColumnTypeInfo doubleType = new ColumnTypeInfo();
			doubleType.TypeName = "DOUBLE";
			doubleType.ProviderDbType = 8;
			doubleType.ColumnSize = 53;
			doubleType.CreateFormat = "DOUBLE";
			doubleType.CreateParameters = null;
			doubleType.DataType = "DOUBLE";
			doubleType.IsFixedLength = true;
			doubleType.IsFixedPrecisionScale = true;
			doubleType.Prefix = null;
			doubleType.all = null;
			mappings.Add(doubleType);
			// DECIMAL is the only entry with a two-parameter format, "precision, scale", and a
			// size of 65. It also sets Prefix "30" and all "0", which the other entries leave
			// null.
			ColumnTypeInfo decimalType = new ColumnTypeInfo();
			decimalType.TypeName = "DECIMAL";
			decimalType.ProviderDbType = 7;
			decimalType.ColumnSize = 65;
			decimalType.CreateFormat = "DECIMAL({0}, {1})";
			decimalType.CreateParameters = "precision, scale";
			decimalType.DataType = "DECIMAL";
			decimalType.IsFixedLength = true;
			decimalType.IsFixedPrecisionScale = false;
			decimalType.Prefix = "30";
			decimalType.all = "0";
			mappings.Add(decimalType);
			ColumnTypeInfo date = new ColumnTypeInfo();
			date.TypeName = "DATE";
			date.ProviderDbType = 5;
			date.ColumnSize = 3;
			date.CreateFormat = "DATE";
			date.CreateParameters = null;
			date.DataType = "DATE";
			date.IsFixedLength = true;
			date.IsFixedPrecisionScale = true;
			date.Prefix = null;
			date.all = null;
			mappings.Add(date);
			ColumnTypeInfo time = new ColumnTypeInfo();
			time.TypeName = "TIME";
			time.ProviderDbType = 17;
			time.ColumnSize = 5;
			time.CreateFormat = "TIME";
			time.CreateParameters = null;
			time.DataType = "TIME";
			time.IsFixedLength = true;
			time.IsFixedPrecisionScale = true;
			time.Prefix = null;
			time.all = null;
			mappings.Add(time);
			// DATETIME takes a precision parameter and is exposed as TIMESTAMP. Its code 6 is the
			// one ReadDataValue treats specially.
			ColumnTypeInfo dateTime = new ColumnTypeInfo();
			dateTime.TypeName = "DATETIME";
			dateTime.ProviderDbType = 6;
			dateTime.ColumnSize = 6;
			dateTime.CreateFormat = "DATETIME({0})";
			dateTime.CreateParameters = "precision";
			dateTime.DataType = "TIMESTAMP";
			dateTime.IsFixedLength = false;
			dateTime.IsFixedPrecisionScale = false;
			dateTime.Prefix = null;
			dateTime.all = null;
			dateTime.Synonyms = new string[]
			{
				"DATETIME"
			};
			mappings.Add(dateTime);
			// Unsigned integer types use their own codes: 1002, 1010, 1011 and 1012.
			ColumnTypeInfo unsignedTinyInt = new ColumnTypeInfo();
			unsignedTinyInt.TypeName = "UNSIGNED TINYINT";
			unsignedTinyInt.ProviderDbType = 1002;
			unsignedTinyInt.ColumnSize = 3;
			unsignedTinyInt.CreateFormat = "UNSIGNED TINYINT";
			unsignedTinyInt.CreateParameters = null;
			unsignedTinyInt.DataType = "UNSIGNED TINYINT";
			unsignedTinyInt.IsFixedLength = true;
			unsignedTinyInt.IsFixedPrecisionScale = true;
			unsignedTinyInt.Prefix = null;
			unsignedTinyInt.all = null;
			mappings.Add(unsignedTinyInt);
			ColumnTypeInfo unsignedSmallInt = new ColumnTypeInfo();
			unsignedSmallInt.TypeName = "UNSIGNED SMALLINT";
			unsignedSmallInt.ProviderDbType = 1010;
			unsignedSmallInt.ColumnSize = 5;
			unsignedSmallInt.CreateFormat = "UNSIGNED SMALLINT";
			unsignedSmallInt.CreateParameters = null;
			unsignedSmallInt.DataType = "UNSIGNED SMALLINT";
			unsignedSmallInt.IsFixedLength = true;
			unsignedSmallInt.IsFixedPrecisionScale = true;
			unsignedSmallInt.Prefix = null;
			unsignedSmallInt.all = null;
			mappings.Add(unsignedSmallInt);
			ColumnTypeInfo unsignedInt = new ColumnTypeInfo();
			unsignedInt.TypeName = "UNSIGNED INT";
			unsignedInt.ProviderDbType = 1011;
			unsignedInt.ColumnSize = 10;
			unsignedInt.CreateFormat = "UNSIGNED INT";
			unsignedInt.CreateParameters = null;
			unsignedInt.DataType = "UNSIGNED INTEGER";
			unsignedInt.IsFixedLength = true;
			unsignedInt.IsFixedPrecisionScale = true;
			unsignedInt.Prefix = null;
			unsignedInt.all = null;
			mappings.Add(unsignedInt);
			ColumnTypeInfo unsignedBigInt = new ColumnTypeInfo();
			unsignedBigInt.TypeName = "UNSIGNED BIGINT";
			unsignedBigInt.ProviderDbType = 1012;
			unsignedBigInt.ColumnSize = 19;
			unsignedBigInt.CreateFormat = "UNSIGNED BIGINT";
			unsignedBigInt.CreateParameters = null;
			unsignedBigInt.DataType = "UNSIGNED BIGINT";
			unsignedBigInt.IsFixedLength = true;
			unsignedBigInt.IsFixedPrecisionScale = true;
			unsignedBigInt.Prefix = null;
			unsignedBigInt.all = null;
			mappings.Add(unsignedBigInt);
			// Code 9 maps to VARCHAR(36) exposed as UUID. ReadSchemaMetaInfo likewise renames code
			// 9 to "UUID".
			ColumnTypeInfo uuid = new ColumnTypeInfo();
			uuid.TypeName = "VARCHAR(36)";
			uuid.ProviderDbType = 9;
			uuid.ColumnSize = 36;
			uuid.CreateFormat = "VARCHAR(36)";
			uuid.CreateParameters = null;
			uuid.DataType = "UUID";
			uuid.IsFixedLength = false;
			uuid.IsFixedPrecisionScale = false;
			uuid.Prefix = null;
			uuid.all = null;
			mappings.Add(uuid);
			return mappings;
		}

		protected internal override ItemList<MetaInfo> ReadSchemaMetaInfo(System.Data.IDataReader reader, SqlStatement statement)
		{
			// Row i of the schema table is read as the description of field i, so the schema rows
			// are assumed to follow field order.
			System.Data.DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			ItemList<MetaInfo> result = new ItemList<MetaInfo>();
			for (int i = 0; i < fieldCount; i++)
			{
				int rowIndex = i;
				System.Data.DataRow dataRow = schemaTable.Rows[rowIndex];
				string catalogName = null;
				// BaseCatalogName is read inside a try, so a schema table without that column
				// leaves catalogName null instead of failing.
				try
				{
					catalogName = (dataRow["BaseCatalogName"] as string);
				}
				catch (Exception)
				{
				}
				string schemaName = dataRow["BaseSchemaName"] as string;
				string tableName = null;
				string tableAlias = null;
				// The parsed statement's resolved table is used only when its column count equals
				// the reader's field count. Otherwise field positions could not be paired with
				// statement columns.
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
				{
					SqlTable sqlTable = RealDbDataAccessBase.GetResolvedTable(statement, i);
					if (sqlTable != null)
					{
						tableName = sqlTable.GetName();
						tableAlias = sqlTable.GetAlias();
					}
				}
				// Fallback order: BaseTableName, then TableName if reading the first throws. The
				// alias is then set to the plain table name.
				if (tableName == null)
				{
					try
					{
						tableName = (dataRow["BaseTableName"] as string);
					}
					catch
					{
						try
						{
							tableName = (dataRow["TableName"] as string);
						}
						catch
						{
						}
					}
					tableAlias = tableName;
				}
				string columnName = dataRow["ColumnName"] as string;
				bool isKey = false;
				isKey = ((schemaTable.Columns.IndexOf("IsKey") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dataRow["IsKey"], false) : false);
				int typeCode = 16;
				// When DataType is DBNull the code comes from DataTypeName via GetTypeCodeByName,
				// or 16 if that is DBNull too. Otherwise it is parsed from CompactDataType with 16
				// as the default.
				if (System.DBNull.Value.Equals(dataRow["DataType"]))
				{
					if (System.DBNull.Value.Equals(dataRow["DataTypeName"]))
					{
						typeCode = 16;
					}
					else
					{
						typeCode = this.GetTypeCodeByName((string)dataRow["DataTypeName"]);
					}
				}
				else
				{
					typeCode = StringUtil2.z((string)dataRow["CompactDataType"], 16);
				}
				string typeName = SqlMetadataHelpers.CodeToTypeName(typeCode);
				if (typeCode == 9)
				{
					typeName = "UUID";
				}
				ItemList<string> properties = new ItemList<string>();
				properties.Add("SystemDataType");
				properties.Add(typeName);
				properties.Add("IsUnsigned");
				// A column counts as unsigned only when its CLR type is ushort, uint or ulong.
				if (dataRow["DataType"].Equals(typeof(ushort)) || dataRow["DataType"].Equals(typeof(uint)) || dataRow["DataType"].Equals(typeof(ulong)))
				{
					properties.Add(StringUtil2.gT(true));
				}
				else
				{
					properties.Add(StringUtil2.gT(false));
				}
				// Optional schema columns are probed with IndexOf before reading. Ordinal defaults
				// to the row index and size, precision and scale to 0. IsNullable defaults to true
				// only for non-key columns.
				result.Add(new MetaInfo((schemaTable.Columns.IndexOf("Ordinal") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(dataRow["Ordinal"], rowIndex) : rowIndex, catalogName, schemaName, tableName, tableAlias, columnName, columnName, typeCode, 0, (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(dataRow["ColumnSize"], 0) : 0, (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(dataRow["NumericPrecision"], 0) : 0, (schemaTable.Columns.IndexOf("NumericScale") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(dataRow["NumericScale"], 0) : 0, false, false, false, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dataRow["IsNullable"], !isKey) : (!isKey), (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dataRow["IsReadOnly"], false) : false, isKey, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dataRow["IsAutoIncrement"], false) : false, null, null, properties));
			}
			return result;
		}

		/// <summary>
		/// Turns each sys_tablecolumns row into a ColumnInfo. Missing Length defaults to 2000 and
		/// missing DataType to -99.
		/// </summary>
		private ColumnInfo[] BuildColumnInfos(DataRowCursor reader, RealDbDataAccessBase.DataSourceDescriptor[] foreignColumns)
		{
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			EvdeFen.Sql.RebuildOptions rebuildOptions = EvdeFen.Sql.RebuildOptions.SQLite;
			while (reader.ReadNext())
			{
				string catalogName = reader.GetString("CatalogName");
				string schemaName = reader.GetString("SchemaName");
				string tableName = reader.GetString("TableName");
				string columnName = reader.GetString("ColumnName");
				int length = reader.GetIntOrDefault("Length", 2000);
				reader.GetIntOrDefault("DataType", -99);
				int dataType = reader.GetIntOrDefault("DataType", -99);
				// Type 3 is the BIT code in CreateTypeMappings; such columns are forced to length
				// 1.
				if (dataType == 3)
				{
					length = 1;
				}
				string mappedColumn = null;
				if (foreignColumns != null)
				{
					RealDbDataAccessBase.DataSourceDescriptor[] array = foreignColumns;
					for (int i = 0; i < array.Length; i++)
					{
						RealDbDataAccessBase.DataSourceDescriptor descriptor = array[i];
						// The first descriptor whose D matches the column name supplies a dotted,
						// SQLite-quoted reference. Its first part is s or T depending on
						// useSchemas, followed by g and Q. With no match, mappedColumn stays null.
						if (StringUtil2.ch(descriptor.D, columnName))
						{
							TextBuilder reference = new TextBuilder();
							if (!MySqlDataAccess.useSchemas)
							{
								reference.oS(rebuildOptions.QuoteIdentifierWithDot(descriptor.s));
							}
							else
							{
								reference.oS(rebuildOptions.QuoteIdentifierWithDot(descriptor.T));
							}
							reference.oS(".").oS(rebuildOptions.QuoteIdentifierWithDot(descriptor.g));
							reference.oS(".").oS(rebuildOptions.QuoteIdentifierWithDot(descriptor.Q));
							mappedColumn = reference.ToString();
							break;
						}
					}
				}
				ItemList<string> properties = new ItemList<string>();
				properties.Add("SystemDataType");
				properties.Add(RealDbDataAccessBase.GetTypeNameByCode(dataType));
				properties.Add("IsUnsigned");
				// IsUnsigned is derived from the DataTypeName text and "UNSIGNED", while
				// SystemDataType comes from the numeric code.
				properties.Add(StringUtil2.gT(StringUtil2.Q(reader.GetString("DataTypeName"), "UNSIGNED", true)));
				columns.Add(new ColumnInfo(reader.GetInt("Ordinal"), catalogName, schemaName, tableName, columnName, dataType, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil2.cS(reader.GetString("IsNullable"), false), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey"), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), mappedColumn, properties));
			}
			this.LogQuery("Success buildColumnInfo. Count:" + columns.CM(), RealDbDataAccessBase.DebugLogLevel);
			return columns.f(typeof(ColumnInfo));
		}

		private RealDbDataAccessBase.DataSourceDescriptor[] GetForeignColumns(string catalog, string schema, string table)
		{
			TextBuilder sql = new TextBuilder();
			QueryParameterCollection parameters = new QueryParameterCollection();
			// Reads foreign-key rows from SYS_KEYCOLUMNS. With useSchemas the schema filter is
			// used and the catalog is ignored, otherwise the reverse; the same switch decides
			// which referenced name is read per row.
			sql.oS("SELECT * FROM SYS_KEYCOLUMNS WHERE IsForeignKey = TRUE");
			if (!MySqlDataAccess.useSchemas)
			{
				if (catalog != null)
				{
					sql.oS(" AND CatalogName = @catalog");
					parameters.Add(new QueryParameter("catalog", catalog));
				}
			}
			else if (schema != null)
			{
				sql.oS(" AND SchemaName = @schema");
				parameters.Add(new QueryParameter("schema", schema));
			}
			if (table != null)
			{
				sql.oS(" AND TableName = @table");
				parameters.Add(new QueryParameter("table", table));
			}
			DataRowCursor reader = null;
			try
			{
				reader = this.ExecuteSimpleQuery(sql.ToString(), parameters);
				ItemList<RealDbDataAccessBase.DataSourceDescriptor> descriptors = new ItemList<RealDbDataAccessBase.DataSourceDescriptor>();
				while (reader.ReadNext())
				{
					string columnName = reader.GetString("ColumnName");
					string referencedCatalog = MySqlDataAccess.useSchemas ? null : reader.GetString("ReferencedCatalogName");
					string referencedSchema = MySqlDataAccess.useSchemas ? reader.GetString("ReferencedSchemaName") : null;
					string referencedTable = reader.GetString("ReferencedTableName");
					string referencedColumn = reader.GetString("ReferencedColumnName");
					descriptors.Add(new RealDbDataAccessBase.DataSourceDescriptor(columnName, referencedCatalog, referencedSchema, referencedTable, referencedColumn));
				}
				this.LogQuery("Success getForeignColumns. Count:" + descriptors.CM(), RealDbDataAccessBase.DebugLogLevel);
				return descriptors.f(typeof(RealDbDataAccessBase.DataSourceDescriptor));
			}
			finally
			{
				if (reader != null)
				{
					reader.ResetCursor();
				}
			}
		}

		/// <summary>
		/// Returns false when the ge test holds for the name. Otherwise it matches either "mysql"
		/// or the fully qualified provider name through StringUtil2.cF.
		/// </summary>
		public static bool IsMySqlProvider(string providerName)
		{
			return !StringUtil2.ge(providerName) && (StringUtil2.cF(providerName, "mysql") || StringUtil2.cF(providerName, "System.Data.CData.MySQL"));
		}

		private string providerName;
		/// <summary>
		/// Initialised to true, which selects the schema branches in GetForeignColumns and
		/// BuildColumnInfos.
		/// </summary>
		private static bool useSchemas = true;
		private IReplicator replicator;

		/// <summary>
		/// Rewrites parsed SQL before it runs. Table references and column qualifiers are truncated
		/// to the identifier limit, and INDEXOF calls become MySQL's 1-based INSTR minus 1. A match
		/// at the third character gives INSTR 3, so INDEXOF yields 2, and a miss gives 0 - 1 = -1.
		/// </summary>
		private sealed class MySqlQueryRewriter : CatalogSchemaModifier
		{
			private int maxIdentifierLength = -1;

			public MySqlQueryRewriter(RealDbDataAccessBase dataAccess, int maxIdentifierLength, bool useCatalog, bool useSchema) : base(dataAccess, useCatalog, useSchema)
			{
				this.maxIdentifierLength = maxIdentifierLength;
			}

			protected override SqlColumn Visit(SqlColumn column)
			{
				if (column is SqlGeneralColumn && column.GetTable() != null)
				{
					SqlTable sqlTable = RealDbDataAccessBase.TruncateTable(column.GetTable(), this.maxIdentifierLength);
					// TruncateTable is compared by reference, so a column is rebuilt only when a
					// shorter table object came back. Wildcards keep just the table, and other
					// columns keep their name, value expression and any alias.
					if (sqlTable != column.GetTable())
					{
						if (column is SqlWildcardColumn)
						{
							column = new SqlWildcardColumn(sqlTable);
						}
						else if (column.HasAlias())
						{
							column = new SqlGeneralColumn(sqlTable, column.GetColumnName(), column.GetAlias(), column.GetValueExpr());
						}
						else
						{
							column = new SqlGeneralColumn(sqlTable, column.GetColumnName(), column.GetValueExpr());
						}
					}
				}
				else if (column is SqlFormulaColumn)
				{
					SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)column;
					if (StringUtil2.ch(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
					{
						SqlFormulaColumn sqlExpr = new SqlFormulaColumn("INSTR", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
						// The replacement is returned directly, so base.Visit is not applied to
						// the new INSTR expression.
						return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, sqlExpr, new SqlValueExpression(SqlValueType.NUMBER, "1")));
					}
				}
				return base.Visit(column);
			}

			protected override SqlTable Visit(SqlTable table)
			{
				// Only a table that TruncateTable actually replaced is swapped in before the base
				// visit continues.
				SqlTable sqlTable = RealDbDataAccessBase.TruncateTable(table, this.maxIdentifierLength);
				if (sqlTable != table)
				{
					return base.Visit(sqlTable);
				}
				return base.Visit(table);
			}

			protected override SqlExpression Visit(SqlExpression expression)
			{
				// Handles INDEXOF where it appears inside an expression rather than as a selected
				// column; the result is the bare subtraction instead of a wrapping
				// SqlOperationColumn.
				if (expression is SqlFormulaColumn)
				{
					SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expression;
					if (StringUtil2.ch(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
					{
						SqlFormulaColumn sqlColumn = new SqlFormulaColumn("INSTR", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
						return new SqlOperationExpression(SqlOperationType.MINUS, sqlColumn, new SqlValueExpression(SqlValueType.NUMBER, "1"));
					}
				}
				return base.Visit(expression);
			}
		}
	}
}
