/*
 * MySQL provider built on RealDbDataAccess. It reports capabilities, builds connection strings,
 * and reads column and foreign-key metadata from the sys_tablecolumns and SYS_FOREIGNKEYS tables
 * through ExecuteSimpleQuery. It also maps driver schema tables to MetaInfo and generates MySQL
 * SQL for upsert merges, history sync, flag updates, temp tables and table locks. OpenConnection
 * sets maxTableNameLength, capped at 64. Table-name shortening and the visitor from
 * CreateSqlModifier both read that limit, so those paths depend on OpenConnection having run
 * first. Metadata getters treat a lone catalog as the schema, and the write-back runner is cached
 * after its first creation.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
namespace DataAccess
{
	/// <summary>
	/// The MySQLDataAccess is the implementation of SQLDataAccess for MySQL
	/// </summary>
	internal partial class MySqlDataAccess : RealDbDataAccess
	{
		/// <summary>
		/// Name returned by ProviderName; "MySQL" when the public constructor is used.
		/// </summary>
		private string providerName;
		/// <summary>
		/// Created on the first GetWriteBackInfo call and returned unchanged afterwards.
		/// </summary>
		private IDbCommandRunner commandRunner;

		/// <summary>
		/// No preset dialect, so CreateDialect falls back to AssemblyLoader.Load.
		/// </summary>
		public MySqlDataAccess(IDataConnection connection) : this(connection, "MySQL", null)
		{
		}
		protected internal MySqlDataAccess(IDataConnection connection, string name, AssemblyLoader loader) : base(connection)
		{
			this.providerName = name;
			// A non-null loader here makes CreateDialect return it instead of loading one.
			base.dialect = loader;
		}

		public override ProviderCapabilities GetCache()
		{
			// Starts from the base capabilities and overrides the MySQL values; the object is kept
			// in the capabilities field as well as returned.
			this.capabilities = base.GetCache();
			this.capabilities.SupportsCatalog = true;
			this.capabilities.RequiredProperties = new string[]{"database", "server"};
			this.capabilities.SupportsBulk = true;
			this.capabilities.SupportsTransactions = true;
			this.capabilities.SupportsLocking = true;
			this.capabilities.CaseMode = ProviderCapabilities.CaseInsensitive;
			this.capabilities.RequiresQuoting = false;
			this.capabilities.SupportsTempTables = true;
			return this.capabilities;
		}

		public override string GetServerName()
		{
			return "MySQLDataAccess";
		}

		protected internal override string[] ResolveIdentifierInfo()
		{
			// Identifier information is read from the server on each call rather than fixed here.
			return this.ReadIdentifierInfoFromServer();
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			// Each of the four metadata getters calls EnsureConnected before logging or querying.
			this.EnsureConnected();
			base.LogMessage(StringUtil.FormatString("Invoking getSchemas({0})", new string[]{catalog}), RealDbDataAccess.infoLogLevel);
			return base.ReadEvdeFenSchemas(catalog);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			this.EnsureConnected();
			// A catalog given without a schema becomes the schema: ("sales", null) turns into
			// (null, "sales"). When both are given they stay as passed.
			if (!StringUtil.IsNullOrEmpty(catalog) && StringUtil.IsNullOrEmpty(schema))
			{
				schema = catalog;
				catalog = null;
			}

			base.LogMessage(StringUtil.FormatString("Invoking getColumns({0}, {1}, {2})", new string[]{catalog, schema, table}), RealDbDataAccess.columnLogLevel);
			try
			{
				TextBuffer where = new TextBuffer();
				QueryParameterCollection parameters = new QueryParameterCollection();
				// Filters are added one at a time; the first opens with WHERE and later ones with
				// AND. With neither schema nor table, every row of sys_tablecolumns is returned.
				if (schema != null)
				{
					if (where.GetLength() == 0)
					{
						where.Append(" WHERE ");
					}
					else
					{
						where.Append(" AND ");
					}
					where.Append(" SchemaName = @schema");
					parameters.Add(new QueryParameter("schema", schema));
				}
				if (table != null)
				{
					// Truncated to maxTableNameLength, the limit OpenConnection sets, so the
					// lookup uses the same length as the shortened names elsewhere.
					table = RealDbDataAccess.TruncateName(table, this.maxTableNameLength);
					if (where.GetLength() == 0)
					{
						where.Append(" WHERE ");
					}
					else
					{
						where.Append(" AND ");
					}
					where.Append(" TableName = @table");
					parameters.Add(new QueryParameter("table", table));
				}
				where.Insert(0, "SELECT * FROM sys_tablecolumns");
				TableReader reader = null;
				try
				{
					RealDbDataAccess.ConnectionTarget[] foreignColumns = null;
					// Foreign keys are read only when the connection number has the mergeFlag bit
					// set and a table name was given. Otherwise foreignColumns stays null and no
					// column gets a foreign-key reference.
					if ((base.GetConnectionNumber() & RealDbDataAccess.mergeFlag) > 0 && !StringUtil.IsNullOrEmpty(table))
					{
                        foreignColumns = ReadForeignColumns(catalog, schema, table);
					}
					// The assembled text reads, for example, SELECT * FROM sys_tablecolumns WHERE
					// SchemaName = @schema AND  TableName = @table. The values are bound as
					// parameters, not spliced into the text.
					reader = this.ExecuteSimpleQuery(where.ToString(), parameters);
					return BuildColumnInfos(reader, foreignColumns);
				}
				finally
				{
					// reader is still null if the query threw, so it is closed only when it was
					// assigned.
					if (reader != null)
					{
						reader.Close();
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from the foreign-key read, is rethrown as a
				// ProviderException built from the message text only.
				throw new ProviderException("MySQLDataContext", ExceptionMessages.GetMessage(ex));
			}
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			this.EnsureConnected();
			// Same catalog-to-schema move as in GetColumns.
			if (!StringUtil.IsNullOrEmpty(catalog) && StringUtil.IsNullOrEmpty(schema))
			{
				schema = catalog;
				catalog = null;
			}

			base.LogMessage(StringUtil.FormatString("Invoking getPrimaryKeys({0}, {1}, {2})", new string[]{catalog, schema, table}), RealDbDataAccess.infoLogLevel);
			return ReadEvdeFenPrimaryKeys(catalog, schema, table);
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
		{
			// Here the arguments are passed on as received, without the catalog-to-schema move.
			this.EnsureConnected();
			base.LogMessage(StringUtil.FormatString("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[]{catalog, schema, table, string.Concat(keyType)}), RealDbDataAccess.infoLogLevel);
			return ReadEvdeFenForeignKeys(catalog, schema, table, keyType);
		}

		public override ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings)
		{
			// Works on a clone, so clearing the flag below leaves the caller's settings untouched.
			ConnectionSettings options = settings.Clone();
			// When mode 1 and option 32 are both present, bit 32 is cleared: Flags 44 (0x2C)
			// becomes 12 (0x0C).
			if (options.HasMode(1) && options.HasOption(32))
			{
				options.Flags = options.Flags & ~32;
				this.LogFormat(RealDbDataAccess.columnLogLevel, LogEntry2.LogManager.GetModule(base.GetUserName()), "The column data type alteration is disabled.");
			}
			// The table is shortened before the base mapping so its name matches names created
			// under the same limit.
			table = RealDbDataAccess.ShortenTableNameStatic(table, this.maxTableNameLength);
			return base.MapRow(resultSet, table, options);
		}

		public override void MergeTables(SqlTable source, SqlTable target, ConnectionSettings settings)
		{
			// Throws a ProviderError before any SQL runs when IsServerCompatible is false.
			if (!this.IsServerCompatible())
			{
				throw new ProviderError(LocalizedMessages.Format("The merge operation is not supported in {0} data base.", new object[]{this.ProviderName()}));
			}
			// The normalized name is used only to look up columns; the SQL below quotes the
			// shortened original target and source.
			SqlTable normalized = new SqlTable(this.NormalizeIdentifier(target.GetCatalog()), this.NormalizeIdentifier(target.GetSchema()), this.NormalizeIdentifier(target.GetName()));
			ColumnInfo[] columns = GetColumns(normalized.GetCatalog(), normalized.GetSchema(), normalized.GetName(), null);
			ItemList2<string> names = new ItemList2<string>();
			ItemList2<int> keyIndexes = new ItemList2<int>();
			// Collects every column name in table order, plus the positions that
			// TableHelper.IsMatchColumn selects under settings.
			for (int i = 0, count = columns.Length; i < count; i++)
			{
				ColumnInfo column = columns[i];
				names.Add(column.GetColumnName());
				if (TableHelper.IsMatchColumn(column, settings))
				{
					keyIndexes.Add(i);
				}

			}
			// Copies the collected positions into a plain int array for BuildUpsertSql.
			int[] keys = new int[keyIndexes.Size()];
			for (int k = 0; k < keys.Length; k++)
			{
				keys[k] = keyIndexes.Get(k);
			}
			// Both names are shortened to maxTableNameLength before quoting, like the names used
			// when tables are created here.
			string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, this.maxTableNameLength));
			string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, this.maxTableNameLength));
			string sql = this.BuildUpsertSql(targetName, sourceName, names, keys);
			this.ExecuteQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
		}

		protected internal virtual string BuildUpsertSql(string targetTable, string sourceTable, ItemList2<string> columns, int[] keyIndexes)
		{
			TextBuffer selectList = new TextBuffer();
			TextBuffer updateList = new TextBuffer();
			// The comma test uses updateList for both buffers; both gain an entry on every pass,
			// so they stay aligned. For columns a and b the select list is a,b and the update list
			// is a=B.a,b=B.b, each name passed through QuoteIdentifier.
			for (int i = 0; i < columns.Size(); i++)
			{
				string column = columns.Get(i);
				if (updateList.GetLength() > 0)
				{
					selectList.Append(",");
					updateList.Append(",");
				}
				selectList.Append(this.QuoteIdentifier(column));
				updateList.Append(this.QuoteIdentifier(column)).Append("=").Append("B.").Append(this.QuoteIdentifier(column));
			}
			// INSERT ... SELECT has no target column list here, so the selected source columns
			// must follow the target's column order. ON DUPLICATE KEY UPDATE overwrites every
			// column from alias B when a row collides on a primary or unique key.
			return "INSERT INTO " + targetTable + " SELECT " + selectList.ToString() + " FROM " + sourceTable + " AS B ON DUPLICATE KEY UPDATE " + updateList.ToString();
		}

		/// <summary>
		/// Like BuildUpsertSql, but over the caller's columns, which the INSERT names; targetColumns
		/// is not used.
		/// </summary>
		public override void MergeTablesByColumns(SqlTable source, SqlTable target, ColumnInfo[] columns, ColumnInfo[] targetColumns)
		{
			string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, this.maxTableNameLength));
			string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, this.maxTableNameLength));
			TextBuffer selectList = new TextBuffer();
			TextBuffer updateList = new TextBuffer();
			for (int i = 0; i < columns.Length; i++)
			{
				string column = columns[i].GetColumnName();
				if (updateList.GetLength() > 0)
				{
					selectList.Append(",");
					updateList.Append(",");
				}
				selectList.Append(this.QuoteIdentifier(column));
				updateList.Append(this.QuoteIdentifier(column)).Append("=").Append("B.").Append(this.QuoteIdentifier(column));
			}
			// The same list serves as the INSERT column list and the SELECT list, so every named
			// column must exist in both tables. Unlike MergeTables, there is no IsServerCompatible
			// check and no name normalization.
			string sql = "INSERT INTO " + targetName + " (" + selectList.ToString() + ") SELECT " + selectList.ToString() + " FROM " + sourceName + " AS B ON DUPLICATE KEY UPDATE " + updateList.ToString();
			this.ExecuteQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
		}

		public override void MergeTableRows(SqlTable source, SqlTable target, ConnectionSettings settings)
		{
			// Both tables are normalized first; the quoted names are shortened here, while
			// BuildSyncSql receives the normalized tables and shortens them itself.
			SqlTable targetTable = new SqlTable(this.NormalizeIdentifier(target.GetCatalog()), this.NormalizeIdentifier(target.GetSchema()), this.NormalizeIdentifier(target.GetName()));
			SqlTable sourceTable = new SqlTable(this.NormalizeIdentifier(source.GetCatalog()), this.NormalizeIdentifier(source.GetSchema()), this.NormalizeIdentifier(source.GetName()));
			string[] keys = settings.KeyColumns;
			string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(targetTable, this.maxTableNameLength));
			string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(sourceTable, this.maxTableNameLength));
			string sql = "";
			// History settings with ListColumns use the column-listed form. Otherwise the plain
			// form is used, and it appends the INSERT unless mode 4 is set.
			if (settings.IsHistory && settings.ListColumns)
			{
				sql = this.BuildSyncSql(targetTable, sourceTable, keys);
			} else {
				sql = this.BuildSyncUpdateSql(targetName, sourceName, keys, !settings.HasMode(4));
			}
			this.ExecuteQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
		}

		protected internal string BuildSyncUpdateSql(string targetTable, string tempTable, string[] keys, bool insertRows)
		{
			TextBuffer sql = new TextBuffer();
			// Multi-table UPDATE: each active target row that matches a temp row on all keys is
			// closed, taking the temp row's _cdatasync_start as its _cdatasync_end.
			sql.Append("UPDATE ").Append(targetTable).Append(" AS TARGET, ").Append(tempTable).Append(" AS TEMP SET TARGET._cdatasync_active = false, TARGET._cdatasync_end = TEMP._cdatasync_start WHERE ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					sql.Append(" AND ");
				}
				// Key names are appended as given, without QuoteIdentifier: keys k1, k2 give
				// TARGET.k1 = TEMP.k1 AND TARGET.k2 = TEMP.k2.
				sql.Append("TARGET.").Append(keys[i]).Append(" = TEMP.").Append(keys[i]);
			}

			// The semicolon separates the UPDATE from the optional INSERT, so both go to
			// ExecuteQuery as one text.
			sql.Append(" AND TARGET._cdatasync_active = true;");
			if (insertRows)
			{
				// SELECT * with no column list copies every temp row, so the temp table needs the
				// target's column order, which CREATE TABLE ... LIKE in CreateTempTableFrom
				// provides.
				sql.Append("INSERT INTO ").Append(targetTable).Append(" SELECT * FROM ").Append(tempTable);
			}
			return sql.ToString();
		}
		protected internal string BuildSyncSql(SqlTable target, SqlTable temp, string[] keys)
		{
			// The column list comes from the target table, so only target columns are copied from
			// the temp table.
			ColumnInfo[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
			string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, this.maxTableNameLength));
			string tempName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(temp, this.maxTableNameLength));
			TextBuffer sql = new TextBuffer();
			// Unlike BuildSyncUpdateSql, every identifier here goes through QuoteIdentifier.
			sql.Append("UPDATE " + targetName + " AS TARGET, " + tempName + " AS TEMP SET TARGET." + this.QuoteIdentifier("_cdatasync_active") + " = false, TARGET." + this.QuoteIdentifier("_cdatasync_end") + " = TEMP." + this.QuoteIdentifier("_cdatasync_start") + " WHERE ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					sql.Append(" AND ");
				}
				sql.Append("TARGET.").Append(this.QuoteIdentifier(keys[i])).Append(" = TEMP.").Append(this.QuoteIdentifier(keys[i]));
			}

			sql.Append(" AND ").Append("TARGET.").Append(this.QuoteIdentifier("_cdatasync_active")).Append(" = true;");
			sql.Append("INSERT INTO " + targetName + " (");
			// Writes the names comma-separated and closes the parenthesis after the last one: a,
			// b, c gives (a, b, c).
			for (int i = 0; i < columns.Length; i++)
			{
				sql.Append(this.QuoteIdentifier(columns[i].GetColumnName()));
				if (i != columns.Length - 1)
				{
					sql.Append(", ");
				}
				else
				{
					sql.Append(")");
				}

			}
			sql.Append(" SELECT ");
			// The SELECT repeats the same names in the same order, so each inserted value lands in
			// its own column.
			for (int j = 0; j < columns.Length; j++)
			{
				sql.Append(this.QuoteIdentifier(columns[j].GetColumnName()));
				if (j != columns.Length - 1)
				{
					sql.Append(", ");
				}
			}
			// Only temp rows whose _cdatasync_active is 1 are inserted, whereas BuildSyncUpdateSql
			// copies every temp row.
			sql.Append(" FROM " + tempName + " WHERE " + tempName + "." + this.QuoteIdentifier("_cdatasync_active") + " = 1;");
			return sql.ToString();
		}
		public override string GetTemporaryKeyword(bool temporary)
		{
			if (!temporary)
			{
				return "";
			}
			return "TEMPORARY";
		}

		public override string BuildDeleteStatement(SqlTable table, string column, string query, ItemList2<string> keys)
		{
			string tableName = GetQuotedTableName(table);
			// Builds an UPDATE, not a DELETE. Rows of the table that join to the query's rows
			// (alias DR) on all keys get column set to ConvertValue(true, 3, 0). Keys id and ver
			// give t.id = DR.id AND t.ver = DR.ver, unquoted.
			TextBuffer sql = new TextBuffer().Append("UPDATE ").Append(tableName).Append(" INNER JOIN (").Append(query).Append(") DR ON ");
			for (int i = 0; i < keys.Size(); i++)
			{
				string key = keys.Get(i);
				if (i > 0)
				{
					sql.Append(" AND ");
				}
				sql.Append(tableName).Append(".").Append(key).Append(" = DR.").Append(key);
			}
			sql.Append(" SET ").Append(tableName).Append(".").Append(column).Append(" = ").Append(this.ConvertValue(true, 3, 0));
			return sql.ToString();
		}
		public override SqlTable CreateTempTableFrom(SqlTable source, SqlTable temp, bool dropExisting, ConnectionSettings settings)
		{
			// The name is shortened before normalization, so the returned table carries the same
			// name the CREATE statement used.
			temp = RealDbDataAccess.ShortenTableNameStatic(temp, this.maxTableNameLength);
			SqlTable tempTable = new SqlTable(this.NormalizeIdentifier(temp.GetCatalog()), this.NormalizeIdentifier(temp.GetSchema()), this.NormalizeIdentifier(temp.GetName()));
			string tempName = GetQuotedTableName(tempTable);
			if (dropExisting)
			{
				// Dropped only when requested; otherwise an existing table of that name makes the
				// CREATE TABLE below fail.
				this.ExecuteQuery(new SQLQuery(new SqlParser("DROP TABLE IF EXISTS " + tempName, null, StatementType.UNKNOWN), 1), null, 0);
			}
			// LIKE copies the source's column definitions and indexes but no rows; the source name
			// is quoted as given, not shortened.
			this.ExecuteQuery(new SQLQuery(new SqlParser("CREATE TABLE " + tempName + " LIKE " + GetQuotedTableName(source), null, StatementType.CREATE), 1), new QueryParameterCollection(0), 0);
			return tempTable;
		}
		public override void LockTables(ItemList2<SqlTable> tables, int lockType)
		{
			// A null or empty list is a no-op, and no LOCK TABLES statement is sent.
			if (tables == null || tables.Size() == 0)
			{
				return;
			}
			TextBuffer sql = null;
			string mode;
			// The flagOne bit is tested first, so READ wins when both bits are set; a value with
			// neither bit throws before any SQL is built.
			if ((lockType & RealDbDataAccess.flagOne) != 0)
			{
				mode = "READ";
			}
			else if ((lockType & RealDbDataAccess.deleteFlag) != 0)
			{
				mode = "WRITE";
			} else {
				throw new ProviderException("MySQLDataAccess", "The lockType is not supported.");
			}
			// All tables are locked in one statement because MySQL releases earlier table locks
			// when LOCK TABLES runs again. Tables t1 and t2 in READ give LOCK TABLES t1 READ,t2
			// READ.
			for (int i = 0; i < tables.Size(); i++)
			{
				if (sql == null)
				{
					sql = new TextBuffer();
					sql.Append("LOCK TABLES ");
				}
				sql.Append(rebuildOptions.QuoteIdentifierWithDot(tables.Get(i).GetFullName())).Append(" ").Append(mode);
				if (i != tables.Size() - 1)
				{
					sql.Append(",");
				}
			}
			if (sql != null)
			{
				this.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql.ToString()), 1), null, 0);
			}
		}
		public override void UnlockTables()
		{
			// Releases every table lock this session holds, whichever LockTables call took them.
			SqlParser parser = new SqlParser("UNLOCK TABLES", null, StatementType.UNKNOWN);
			this.ExecuteQuery(new SQLQuery(parser, 1), null, 0);
		}
		protected internal override void OpenConnection(bool reconnect)
		{
			// The limit is read before the base open so later shortening uses it; 64 is the
			// fallback passed to ToInt. Values over 64 and -1 become 64, while other values are
			// kept: 100 becomes 64 and 30 stays 30.
			this.maxTableNameLength = StringUtil.ToInt(base.GetConnectionProperty("tablenamemaxsize"), 64);
			if (this.maxTableNameLength > 64 || this.maxTableNameLength == -1)
			{
				this.maxTableNameLength = 64;
			}
			base.OpenConnection(reconnect);
		}

		public override string ProviderName()
		{
			return this.providerName;
		}
		protected internal override AssemblyLoader CreateDialect(string name, string version, KeyValueMap<string, string> properties)
		{
			// A dialect given to the constructor is reused; otherwise one is loaded by name on
			// every call, since the result is not stored.
			if (base.dialect != null)
			{
				return base.dialect;
			}
			return AssemblyLoader.Load(name);
		}
        public override IDbCommandRunner GetWriteBackInfo(bool extended, bool trackDeletes, bool trackUpdates)
		{
			// Built once: extended picks ExtendedCdcSource with the two tracking flags, otherwise
			// BinlogCdcSource. Later calls ignore all three arguments.
			if (this.commandRunner == null)
			{
				if (extended)
				{
					this.commandRunner = new ExtendedCdcSource(this, base.dataConnection, trackDeletes, trackUpdates);
				} else {
					this.commandRunner = new BinlogCdcSource(this, base.dataConnection);
				}
			}
			return this.commandRunner;
		}
		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			// lowerCase false and quoteIdentifiers true; maxTableNameLength is copied now, so the
			// visitor keeps the value current at creation.
			return new MySqlQueryVisitor(this, this.maxTableNameLength, false, true);
		}
		protected internal override string BuildConnectionString(KeyValueMap<string, string> properties)
		{
			TextBuffer result = new TextBuffer();

			// Note that "database" is optional
			string server = properties.Get("server");
			// Server and port are required and checked in that order; database, user and password
			// are added only when non-empty. Server h, port 3306 and user u give
			// Server=h;Port=3306;User=u;
			if (server == null || server.Length <= 0)
			{
				throw new ProviderException("MySQL", "You must provide a server to connect.");
			}
			result.Append("Server=").Append(server).Append(";");
			string port = properties.Get("port");
			if (port == null || port.Length <= 0)
			{
				throw new ProviderException("MySQL", "To connect please provide a value for port.");
			}
			result.Append("Port=").Append(port).Append(";");
			string database = properties.Get("database");
			if (database != null && database.Length > 0)
			{
				result.Append("Database=").Append(database).Append(";");
			}
			string user = properties.Get("user");
			if (user != null && user.Length > 0)
			{
				result.Append("User=").Append(user).Append(";");
			}
			string password = properties.Get("password");
			if (password != null && password.Length > 0)
			{
				result.Append("Password=").Append(password).Append(";");
			}
			return result.ToString();
		}
		protected internal override string BuildMaxValueQuery(string columnName, string tableName, string schemaName, string catalogName)
		{
			// The table arguments are ignored: LAST_INSERT_ID() gives the last auto-increment
			// value generated on this connection, aliased to the column. "id" gives SELECT
			// LAST_INSERT_ID() AS `id`.
			return StringUtil.FormatString("SELECT LAST_INSERT_ID() AS `{0}`", new string[]{columnName});
		}

		public override object ConvertValue(object value, int dataType, int flags)
		{
			if (value is DateTimeValue)
			{
				DateTimeValue dateTime = (DateTimeValue)value;
				// Only code 5, which CreateTypeMap lists as DATE, with kind 1 becomes a UTC
				// DateTime built from the ticks; everything else goes to the base conversion.
				if (dataType == 5 && dateTime.GetKind() == 1)
				{
					return new DateTime(dateTime.GetTicks(), DateTimeKind.Utc);
				}
			}

			return base.ConvertValue(value, dataType, flags);
		}
		protected internal override int MapTypeNameToCode(string typeName)
		{
			// bit maps to 12 and mediumint to 11, the codes CreateTypeMap gives BIGINT and INT;
			// other names go to the base mapping.
			if (StringUtil.EqualsIgnoreCase(typeName, "bit"))
			{
				return 12;
			}
			if (StringUtil.EqualsIgnoreCase(typeName, "mediumint"))
			{
				return 11;
			}
			return base.MapTypeNameToCode(typeName);
		}
		protected internal override object ReadColumnValue(IDataReader reader, int index, int dataType)
		{
			// Code 6, which CreateTypeMap lists as DATETIME, is read through ReadValue with
			// storeGmtDateTime; other codes use the base reader.
			if (dataType == 6)
			{
				return this.ReadValue(reader, index, this.storeGmtDateTime);
			}
			return base.ReadColumnValue(reader, index, dataType);
		}
		protected internal override ObjectList CreateTypeMap()
		{
			// Each entry maps a MySQL type to a data type code with its maximum size and create
			// format. Codes 16, 23 and 1 have more than one entry, a sized one and a LONGTEXT or
			// LONGBLOB one of size int.MaxValue, and IsPreferred marks the favoured entry.
			ObjectList types = new ObjectList();
			DataTypeInfo2 varcharType = new DataTypeInfo2();
			varcharType.TypeName = "VARCHAR";
			varcharType.DataType = 16;
			varcharType.MaxSize = 255;
			varcharType.CreateFormat = "VARCHAR({0})";
			varcharType.CreateParameters = "length";
			varcharType.GenericTypeName = "VARCHAR";
			varcharType.IsPreferred = false;
			varcharType.IsSearchable = true;
			varcharType.DefaultPrecision = null;
			varcharType.DefaultScale = null;
			types.Add(varcharType);
			DataTypeInfo2 longVarcharType = new DataTypeInfo2();
			longVarcharType.TypeName = "LONGTEXT";
			longVarcharType.DataType = 16;
			longVarcharType.MaxSize = int.MaxValue;
			longVarcharType.CreateFormat = "LONGTEXT";
			longVarcharType.CreateParameters = null;
			longVarcharType.GenericTypeName = "VARCHAR";
			longVarcharType.IsPreferred = true;
			longVarcharType.IsSearchable = true;
			longVarcharType.DefaultPrecision = null;
			longVarcharType.DefaultScale = null;
			types.Add(longVarcharType);
			DataTypeInfo2 charType = new DataTypeInfo2();
			charType.TypeName = "CHAR";
			charType.DataType = 23;
			charType.MaxSize = 255;
			charType.CreateFormat = "CHAR({0})";
			charType.CreateParameters = "length";
			charType.GenericTypeName = "CHAR";
			charType.IsPreferred = false;
			charType.IsSearchable = true;
			charType.DefaultPrecision = null;
			charType.DefaultScale = null;
			types.Add(charType);
			DataTypeInfo2 longCharType = new DataTypeInfo2();
			longCharType.TypeName = "LONGTEXT";
			longCharType.SourceDataType = 16;
			longCharType.DataType = 23;
			longCharType.MaxSize = int.MaxValue;
			longCharType.CreateFormat = "LONGTEXT";
			longCharType.CreateParameters = null;
			longCharType.GenericTypeName = "CHAR";
			longCharType.IsPreferred = true;
			longCharType.IsSearchable = true;
			longCharType.DefaultPrecision = null;
			longCharType.DefaultScale = null;
			types.Add(longCharType);
			DataTypeInfo2 bitType = new DataTypeInfo2();
			bitType.TypeName = "BIT";
			bitType.DataType = 3;
			bitType.MaxSize = 5;
			bitType.CreateFormat = "BIT";
			bitType.CreateParameters = null;
			bitType.GenericTypeName = "BIT";
			bitType.IsPreferred = true;
			bitType.IsSearchable = true;
			bitType.DefaultPrecision = null;
			bitType.DefaultScale = null;
			types.Add(bitType);
			DataTypeInfo2 binaryType = new DataTypeInfo2();
			binaryType.TypeName = "BINARY";
			binaryType.DataType = 1;
			binaryType.SourceDataType = 1;
			binaryType.MaxSize = 255;
			binaryType.CreateFormat = "BINARY({0})";
			binaryType.CreateParameters = "length";
			binaryType.GenericTypeName = "BINARY";
			binaryType.IsPreferred = false;
			binaryType.IsSearchable = true;
			binaryType.DefaultPrecision = null;
			binaryType.DefaultScale = null;
			types.Add(binaryType);
			DataTypeInfo2 longBinaryType = new DataTypeInfo2();
			longBinaryType.TypeName = "LONGBLOB";
			longBinaryType.DataType = 1;
			longBinaryType.SourceDataType = 1;
			longBinaryType.MaxSize = int.MaxValue;
			longBinaryType.CreateFormat = "LONGBLOB";
			longBinaryType.CreateParameters = null;
			longBinaryType.GenericTypeName = "VARBINARY";
			longBinaryType.IsPreferred = false;
			longBinaryType.IsSearchable = true;
			longBinaryType.DefaultPrecision = null;
			longBinaryType.DefaultScale = null;
			types.Add(longBinaryType);
			DataTypeInfo2 longVarbinaryType = new DataTypeInfo2();
			longVarbinaryType.TypeName = "LONGBLOB";
			longVarbinaryType.DataType = 1;
			longVarbinaryType.MaxSize = int.MaxValue;
			longVarbinaryType.CreateFormat = "LONGBLOB";
			longVarbinaryType.CreateParameters = null;
			longVarbinaryType.GenericTypeName = "VARBINARY";
			longVarbinaryType.IsPreferred = true;
			longVarbinaryType.IsSearchable = true;
			longVarbinaryType.DefaultPrecision = null;
			longVarbinaryType.DefaultScale = null;
			types.Add(longVarbinaryType);
			DataTypeInfo2 bigintType = new DataTypeInfo2();
			bigintType.TypeName = "BIGINT";
			bigintType.DataType = 12;
			bigintType.MaxSize = 19;
			bigintType.CreateFormat = "BIGINT";
			bigintType.CreateParameters = null;
			bigintType.GenericTypeName = "BIGINT";
			bigintType.IsPreferred = true;
			bigintType.IsSearchable = true;
			bigintType.DefaultPrecision = null;
			bigintType.DefaultScale = null;
			types.Add(bigintType);
			DataTypeInfo2 intType = new DataTypeInfo2();
			intType.TypeName = "INT";
			intType.DataType = 11;
			intType.MaxSize = 10;
			intType.CreateFormat = "INT";
			intType.CreateParameters = null;
			intType.GenericTypeName = "INTEGER";
			intType.IsPreferred = true;
			intType.IsSearchable = true;
			intType.DefaultPrecision = null;
			intType.DefaultScale = null;
			types.Add(intType);
			DataTypeInfo2 smallintType = new DataTypeInfo2();
			smallintType.TypeName = "SMALLINT";
			smallintType.DataType = 10;
			smallintType.MaxSize = 5;
			smallintType.CreateFormat = "SMALLINT";
			smallintType.CreateParameters = null;
			smallintType.GenericTypeName = "SMALLINT";
			smallintType.IsPreferred = true;
			smallintType.IsSearchable = true;
			smallintType.DefaultPrecision = null;
			smallintType.DefaultScale = null;
			types.Add(smallintType);
			DataTypeInfo2 floatType = new DataTypeInfo2();
			floatType.TypeName = "FLOAT";
			floatType.DataType = 15;
			floatType.MaxSize = 24;
			floatType.CreateFormat = "FLOAT";
			floatType.CreateParameters = null;
			floatType.GenericTypeName = "FLOAT";
			floatType.IsPreferred = true;
			floatType.IsSearchable = true;
			floatType.DefaultPrecision = null;
			floatType.DefaultScale = null;
			types.Add(floatType);
			DataTypeInfo2 doubleType = new DataTypeInfo2();
			doubleType.TypeName = "DOUBLE";
			doubleType.DataType = 8;
			doubleType.MaxSize = 53;
			doubleType.CreateFormat = "DOUBLE";
			doubleType.CreateParameters = null;
			doubleType.GenericTypeName = "DOUBLE";
			doubleType.IsPreferred = true;
			doubleType.IsSearchable = true;
			doubleType.DefaultPrecision = null;
			doubleType.DefaultScale = null;
			types.Add(doubleType);
			DataTypeInfo2 decimalType = new DataTypeInfo2();
			decimalType.TypeName = "DECIMAL";
			decimalType.DataType = 7;
			decimalType.MaxSize = 65;
			// The placeholders follow the order of CreateParameters: {0} takes precision and {1}
			// scale, with defaults of 30 and 0.
			decimalType.CreateFormat = "DECIMAL({0}, {1})";
			decimalType.CreateParameters = "precision, scale";
			decimalType.GenericTypeName = "DECIMAL";
			decimalType.IsPreferred = true;
			decimalType.IsSearchable = false;
			decimalType.DefaultPrecision = "30";
			decimalType.DefaultScale = "0";
			types.Add(decimalType);
			DataTypeInfo2 dateType = new DataTypeInfo2();
			dateType.TypeName = "DATE";
			dateType.DataType = 5;
			dateType.MaxSize = 3;
			dateType.CreateFormat = "DATE";
			dateType.CreateParameters = null;
			dateType.GenericTypeName = "DATE";
			dateType.IsPreferred = true;
			dateType.IsSearchable = true;
			dateType.DefaultPrecision = null;
			dateType.DefaultScale = null;
			types.Add(dateType);
			DataTypeInfo2 timeType = new DataTypeInfo2();
			timeType.TypeName = "TIME";
			timeType.DataType = 17;
			timeType.MaxSize = 5;
			timeType.CreateFormat = "TIME";
			timeType.CreateParameters = null;
			timeType.GenericTypeName = "TIME";
			timeType.IsPreferred = true;
			timeType.IsSearchable = true;
			timeType.DefaultPrecision = null;
			timeType.DefaultScale = null;
			types.Add(timeType);
			DataTypeInfo2 datetimeType = new DataTypeInfo2();
			datetimeType.TypeName = "DATETIME";
			datetimeType.DataType = 6;
			datetimeType.MaxSize = 6;
			// The single placeholder takes the precision that CreateParameters names.
			datetimeType.CreateFormat = "DATETIME({0})";
			datetimeType.CreateParameters = "precision";
			datetimeType.GenericTypeName = "TIMESTAMP";
			datetimeType.IsPreferred = false;
			datetimeType.IsSearchable = false;
			datetimeType.DefaultPrecision = null;
			datetimeType.DefaultScale = null;
			datetimeType.Aliases = new string[]{"DATETIME"};
			types.Add(datetimeType);
			DataTypeInfo2 tinyintType = new DataTypeInfo2();
			tinyintType.TypeName = "TINYINT";
			tinyintType.DataType = 2;
			tinyintType.MaxSize = 3;
			tinyintType.CreateFormat = "TINYINT";
			tinyintType.CreateParameters = null;
			tinyintType.GenericTypeName = "TINYINT";
			tinyintType.IsPreferred = true;
			tinyintType.IsSearchable = true;
			tinyintType.DefaultPrecision = null;
			tinyintType.DefaultScale = null;
			types.Add(tinyintType);
			DataTypeInfo2 unsignedTinyintType = new DataTypeInfo2();
			unsignedTinyintType.TypeName = "UNSIGNED TINYINT";
			unsignedTinyintType.DataType = 1002;
			unsignedTinyintType.MaxSize = 3;
			unsignedTinyintType.CreateFormat = "UNSIGNED TINYINT";
			unsignedTinyintType.CreateParameters = null;
			unsignedTinyintType.GenericTypeName = "UNSIGNED TINYINT";
			unsignedTinyintType.IsPreferred = true;
			unsignedTinyintType.IsSearchable = true;
			unsignedTinyintType.DefaultPrecision = null;
			unsignedTinyintType.DefaultScale = null;
			types.Add(unsignedTinyintType);
			DataTypeInfo2 unsignedSmallintType = new DataTypeInfo2();
			unsignedSmallintType.TypeName = "UNSIGNED SMALLINT";
			unsignedSmallintType.DataType = 1010;
			unsignedSmallintType.MaxSize = 5;
			unsignedSmallintType.CreateFormat = "UNSIGNED SMALLINT";
			unsignedSmallintType.CreateParameters = null;
			unsignedSmallintType.GenericTypeName = "UNSIGNED SMALLINT";
			unsignedSmallintType.IsPreferred = true;
			unsignedSmallintType.IsSearchable = true;
			unsignedSmallintType.DefaultPrecision = null;
			unsignedSmallintType.DefaultScale = null;
			types.Add(unsignedSmallintType);
			DataTypeInfo2 unsignedIntType = new DataTypeInfo2();
			unsignedIntType.TypeName = "UNSIGNED INT";
			unsignedIntType.DataType = 1011;
			unsignedIntType.MaxSize = 10;
			unsignedIntType.CreateFormat = "UNSIGNED INT";
			unsignedIntType.CreateParameters = null;
			unsignedIntType.GenericTypeName = "UNSIGNED INTEGER";
			unsignedIntType.IsPreferred = true;
			unsignedIntType.IsSearchable = true;
			unsignedIntType.DefaultPrecision = null;
			unsignedIntType.DefaultScale = null;
			types.Add(unsignedIntType);
			DataTypeInfo2 unsignedBigintType = new DataTypeInfo2();
			unsignedBigintType.TypeName = "UNSIGNED BIGINT";
			unsignedBigintType.DataType = 1012;
			unsignedBigintType.MaxSize = 19;
			unsignedBigintType.CreateFormat = "UNSIGNED BIGINT";
			unsignedBigintType.CreateParameters = null;
			unsignedBigintType.GenericTypeName = "UNSIGNED BIGINT";
			unsignedBigintType.IsPreferred = true;
			unsignedBigintType.IsSearchable = true;
			unsignedBigintType.DefaultPrecision = null;
			unsignedBigintType.DefaultScale = null;
			types.Add(unsignedBigintType);
			DataTypeInfo2 uuidType = new DataTypeInfo2();
			// 36 characters fits the hyphenated text form of a UUID; ReadMetaInfos also names code
			// 9 UUID.
			uuidType.TypeName = "VARCHAR(36)";
			uuidType.DataType = 9;
			uuidType.MaxSize = 36;
			uuidType.CreateFormat = "VARCHAR(36)";
			uuidType.CreateParameters = null;
			uuidType.GenericTypeName = "UUID";
			uuidType.IsPreferred = false;
			uuidType.IsSearchable = false;
			uuidType.DefaultPrecision = null;
			uuidType.DefaultScale = null;
			types.Add(uuidType);
			return types;
		}
		protected internal override ItemList2<MetaInfo> ReadMetaInfos(IDataReader reader, SqlStatement statement)
		{
			// Row i of the driver's schema table describes result column i. Optional schema
			// columns are probed with IndexOf, and missing ones fall back to defaults.
			System.Data.DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			ItemList2<MetaInfo> result = new ItemList2<MetaInfo>();
			for (int i = 0; i < fieldCount; i++)
			{
				int ordinal = i;
				System.Data.DataRow row = schemaTable.Rows[ordinal];
				string catalogName = null;
				// A missing BaseCatalogName column makes the DataRow indexer throw; that is
				// swallowed and catalogName stays null.
				try
				{
					catalogName = row["BaseCatalogName"] as string;
				}
				catch (Exception)
				{
				}
				string schemaName = row["BaseSchemaName"] as string;
				string tableName = null, tableAlias = null;
				// The parsed statement's table is used only when its column count equals the
				// reader's, so index i names the same column in both.
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
				{
					SqlTable table = RealDbDataAccess.GetResolvedColumnTable(statement, i);
					if (table != null)
					{
						tableName = table.GetName();
						tableAlias = table.GetAlias();
					}
				}
				if (tableName == null)
				{
					// Falls back to BaseTableName, then to TableName, when a column is missing;
					// the alias then equals the table name.
					try
					{
						tableName = row["BaseTableName"] as string;
					}
					catch
					{
						try
						{
							tableName = row["TableName"] as string;
						}
						catch
						{
						}
					}
					tableAlias = tableName;
				}
				string columnName = row["ColumnName"] as string;
				bool isKey = false;
				if (schemaTable.Columns.IndexOf("IsKey") > -1)
				{
					isKey = RealDbDataAccess.ToBooleanOrDefault(row["IsKey"], false);
				}
				// Defaults to 16. When DataType is DBNull, the code comes from DataTypeName
				// through MapTypeNameToCode, or stays 16 without a name. Otherwise it is parsed
				// from CompactDataType with 16 as fallback.
				int dataType = 16;
				if (DBNull.Value.Equals(row["DataType"]))
				{
					if (DBNull.Value.Equals(row["DataTypeName"]))
					{
						dataType = 16;
					} else {
						dataType = this.MapTypeNameToCode((string)row["DataTypeName"]);
					}
				}
				else
				{
					dataType = StringUtil.ToInt((string)row["CompactDataType"], 16);
				}
				string typeName = TypeNames.GetName(dataType);
				if (dataType == 9)
				{
					typeName = "UUID";
				}
				// Properties are flat name/value pairs: SystemDataType with its type name, then
				// IsUnsigned with a formatted bool.
				ItemList2<string> properties = new ItemList2<string>();
				properties.Add("SystemDataType");
				properties.Add(typeName);
				properties.Add("IsUnsigned");
				// A value counts as unsigned when the driver reports ushort, uint or ulong as the
				// column's .NET type.
				if (row["DataType"].Equals(typeof(ushort)) || row["DataType"].Equals(typeof(uint)) || row["DataType"].Equals(typeof(ulong)))
				{
					properties.Add(StringUtil.FormatBool(true));
				}
				else
				{
					properties.Add(StringUtil.FormatBool(false));
				}
				// Ordinal, size, precision, scale, nullability, read-only and auto-increment come
				// from the schema table when present. Nullability defaults to !isKey, so a key
				// column without IsNullable counts as not nullable.
				result.Add(new MetaInfo(
					schemaTable.Columns.IndexOf("Ordinal") > -1 ? RealDbDataAccess.ToInt32OrDefault(row["Ordinal"], ordinal) : ordinal,
					catalogName,
					schemaName,
					tableName,
					tableAlias,
					columnName,
					columnName,
					dataType,
					0,
					schemaTable.Columns.IndexOf("ColumnSize") > -1 ? RealDbDataAccess.ToInt32OrDefault(row["ColumnSize"], 0) : 0,
					schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? RealDbDataAccess.ToInt32OrDefault(row["NumericPrecision"], 0) : 0,
					schemaTable.Columns.IndexOf("NumericScale") > -1 ? RealDbDataAccess.ToInt32OrDefault(row["NumericScale"], 0) : 0,
					false,
					false,
					false,
					schemaTable.Columns.IndexOf("IsNullable") > -1 ? RealDbDataAccess.ToBooleanOrDefault(row["IsNullable"], !isKey) : !isKey,
					schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? RealDbDataAccess.ToBooleanOrDefault(row["IsReadOnly"], false) : false,
					isKey,
					schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbDataAccess.ToBooleanOrDefault(row["IsAutoIncrement"], false) : false,
					null,
					null,
					properties));
			}

			return result;
		}

		/// <summary>
		/// Turns each sys_tablecolumns row into a ColumnInfo and attaches a quoted reference when
		/// the column appears in foreignColumns.
		/// </summary>
		private ColumnInfo[] BuildColumnInfos(TableReader reader, RealDbDataAccess.ConnectionTarget[] foreignColumns)
		{
			ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
			// Supplies the identifier quoting for the foreign-key reference text.
			RebuildOptions options = RebuildOptions.SQLite;
			while (reader.Advance())
			{
				string catalog = reader.GetString("CatalogName");
				string schema = reader.GetString("SchemaName");
				string table = reader.GetString("TableName");
				string column = reader.GetString("ColumnName");
				// 2000 and -99 are the fallbacks handed to GetInt; code 3, which CreateTypeMap
				// lists as BIT, forces length 1.
				int length = reader.GetInt("Length", 2000);
				reader.GetInt("DataType", -99);
				int dataType = reader.GetInt("DataType", -99);
				if (dataType == 3)
				{
					length = 1;
				}
				string foreignKey = null;
				// The first entry whose Name matches the column ignoring case wins. Its reference
				// is Size2 when useSchemas is set, otherwise Type, followed by Scale and Flag,
				// each quoted and joined by dots.
				if (foreignColumns != null)
				{
					foreach (RealDbDataAccess.ConnectionTarget target in foreignColumns)
					{
						if (StringUtil.EqualsIgnoreCase(target.Name, column))
						{
							TextBuffer text = new TextBuffer();
							if (!useSchemas)
							{
								text.Append(options.QuoteIdentifierWithDot(target.Type));
							}
							else
							{
								text.Append(options.QuoteIdentifierWithDot(target.Size2));
							}
							text.Append(".").Append(options.QuoteIdentifierWithDot(target.Scale));
							text.Append(".").Append(options.QuoteIdentifierWithDot(target.Flag));
							foreignKey = text.ToString();
							break;
						}
					}
				}
				ItemList2<string> properties = new ItemList2<string>();
				properties.Add("SystemDataType");
				properties.Add(reader.GetString("DataTypeName"));
				properties.Add("IsUnsigned");
				// Here IsUnsigned depends on DataTypeName containing UNSIGNED: "INT UNSIGNED"
				// gives true.
				properties.Add(StringUtil.FormatBool(StringUtil.ContainsText(reader.GetString("DataTypeName"), "UNSIGNED", true)));
				// Nullability is parsed from the IsNullable string with false as fallback; the
				// other flags are read as booleans.
				ColumnInfo info = new ColumnInfo(reader.GetInt("Ordinal"), catalog, schema, table, column, dataType, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil.ParseBool(reader.GetString("IsNullable"), false), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey"), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), foreignKey, properties);
				columns.Add(info);
				this.LogMessage(StringUtil.FormatString("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", new string[]{info.GetCatalogName(), info.GetSchemaName(), info.GetColumnName(), info.GetDataTypeName(), string.Concat(info.GetDataType()), string.Concat(info.GetColumnSize()), string.Concat(info.GetPrecision()), string.Concat(info.GetScale()), info.GetIsKey().ToString() ?? ""}), RealDbDataAccess.columnLogLevel);
			}

			LogMessage("Success buildColumnInfo. Count:" + columns.Size(), RealDbDataAccess.infoLogLevel);
			return columns.ToArray(typeof(ColumnInfo));
		}

		/// <summary>
		/// Reads the foreign-key rows of one table from SYS_FOREIGNKEYS into ConnectionTarget
		/// records; GetColumns calls it.
		/// </summary>
		private RealDbDataAccess.ConnectionTarget[] ReadForeignColumns(string catalog, string schema, string table)
		{
			TextBuffer where = new TextBuffer();
			QueryParameterCollection parameters = new QueryParameterCollection();
			// useSchemas picks the filter: catalog when false, schema when true. The same flag
			// decides which referenced name each row reads.
			if (!useSchemas)
			{
				if (catalog != null)
				{
					where.Append(" WHERE CatalogName = @catalog");
					parameters.Add(new QueryParameter("catalog", catalog));
				}
			}
			else if (schema != null)
			{
				where.Append(" WHERE SchemaName = @schema");
				parameters.Add(new QueryParameter("schema", schema));
			}
			// The table filter follows, so the query reads, for example, SELECT * FROM
			// SYS_FOREIGNKEYS WHERE SchemaName = @schema AND TableName = @table.
			if (table != null)
			{
				if (where.GetLength() == 0)
				{
					where.Append(" WHERE");
				}
				else
				{
					where.Append(" AND");
				}
				where.Append(" TableName = @table");
				parameters.Add(new QueryParameter("table", table));
			}
			where.Insert(0, "SELECT * FROM SYS_FOREIGNKEYS");
			TableReader reader = null;
			try
			{
				reader = this.ExecuteSimpleQuery(where.ToString(), parameters);
				ItemList2<RealDbDataAccess.ConnectionTarget> targets = new ItemList2<RealDbDataAccess.ConnectionTarget>();
				while (reader.Advance())
				{
					string columnName = reader.GetString("ColumnName");
					string referencedCatalog = useSchemas ? null : reader.GetString("ReferencedCatalogName");
					string referencedSchema = useSchemas ? reader.GetString("ReferencedSchemaName") : null;
					string referencedTable = reader.GetString("ReferencedTableName");
					string referencedColumn = reader.GetString("ReferencedColumnName");
					// The name not read stays null, so each target carries either a referenced
					// catalog or a referenced schema.
					targets.Add(new RealDbDataAccess.ConnectionTarget(columnName, referencedCatalog, referencedSchema, referencedTable, referencedColumn));
				}

				LogMessage("Success getForeignColumns. Count:" + targets.Size(), RealDbDataAccess.infoLogLevel);
				return targets.ToArray(typeof(RealDbDataAccess.ConnectionTarget));
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Shared by every instance; chooses schema over catalog names in the foreign-key filter
		/// and in the reference text.
		/// </summary>
		private static bool useSchemas = true;
		/// <summary>
		/// A static member declared new. It is true for a non-empty name matching either provider
		/// string under MatchesIgnoreCase, and OpenConnection reaches the base member through
		/// base.GetConnectionProperty, not this one.
		/// </summary>
		public new static bool GetConnectionProperty(string name)
		{
			return !StringUtil.IsNullOrEmpty(name) && (StringUtil.MatchesIgnoreCase(name, "mysql") || StringUtil.MatchesIgnoreCase(name, "System.Data.CData.MySQL"));
		}
	}
}
