/*
 * Adapts the shared data-access base to PostgreSQL by supplying metadata queries,
 * connection-string building, type mappings, value conversion and generated SQL for locking,
 * merging, syncing and temp tables. Most metadata methods follow one path: a lookup hook runs
 * first, catalog, schema and table names pass through StringUtil2.nY when the build options store
 * lowercase identifiers, the call is logged, and a base helper shapes the result. Initialize must
 * run before the metadata methods, because it sets L and databaseName, which those methods and the
 * rewriter read. Merge and sync methods each compose a multi-statement SQL string and run it in
 * one call.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using StatementType = EvdeFen.Sql.StatementType;

namespace OAuthClient
{
	internal class PostgreSqlProvider : DataAccessBase
	{
		/// <summary>
		/// Set by Initialize from the connection's database; it is the only catalog this provider
		/// reports, and the catalog and database name hooks return it.
		/// </summary>
		private string databaseName;

		/// <summary>
		/// Chooses between the ON CONFLICT merge and the separate UPDATE plus INSERT merge; the
		/// only assignment in this class sets it to false in Initialize.
		/// </summary>
		private bool useUpsert;

		/// <summary>
		/// Created lazily by GetChangeTracker and reused by every later call.
		/// </summary>
		private ChangeTracker changeTracker;

		public PostgreSqlProvider(IDataConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// Starts from the base options and sets the lowercase and uppercase identifier flags from
		/// the storeslowercaseidentifiers and storesuppercaseidentifiers properties, each passed to
		/// StringUtil2.kd with false.
		/// </summary>
		public override RebuildOptions GetRebuildOptions()
		{
			RebuildOptions options = base.GetRebuildOptions();
			options.SetStoresLowercaseIdentifiers(StringUtil2.kd(this.hh("storeslowercaseidentifiers"), false));
			options.SetStoresUpperCaseIdentifiers(StringUtil2.kd(this.hh("storesuppercaseidentifiers"), false));
			return options;
		}

		/// <summary>
		/// Assigns the base options to the shared base.d field, changes it in place and returns
		/// that same object, so the base sees the modified settings too.
		/// </summary>
		public override ConnectionSettings7 GetConnectionOptions()
		{
			base.d = base.GetConnectionOptions();
			base.d.t = true;
			base.d.X = new string[]
			{
				"database",
				"server"
			};
			base.d.B = true;
			base.d.R = true;
			base.d.P = true;
			base.d.app = true;
			base.d.apt = true;
			base.d.aps = ConnectionSettings7.I;
			return base.d;
		}

		public override string GetProviderName()
		{
			return "PostgreSQLDataAccess";
		}

		/// <summary>
		/// Reports a single catalog named after the connected database, so catalog restrictions
		/// from callers are never consulted here.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			this.Us();
			this.Y("Invoking getCatalogs()", DataAccessBase.amf);
			this.Y("Single Catalog:" + this.databaseName, DataAccessBase.amf);
			return new CatalogInfo[]
			{
				new CatalogInfo(this.databaseName, null)
			};
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			this.Us();
			// When lowercase identifiers are stored, the catalog passes through StringUtil2.nY
			// before lookup so it is in the form the server keeps; the same step recurs in the
			// methods below.
			catalog = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(catalog) : catalog) as string);
			this.Y(StringUtil2.ut("Invoking getSchemas({0})", new string[]
			{
				catalog
			}), DataAccessBase.amf);
			return this.hI(catalog);
		}

		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			this.Us();
			catalog = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(catalog) : catalog) as string);
			schema = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(schema) : schema) as string);
			this.Y(StringUtil2.ut("Invoking getProcedures({0}, {1})", new string[]
			{
				catalog,
				schema
			}), DataAccessBase.amf);
			// Lists every function in pg_proc joined to its namespace, with comments from
			// pg_description; the catalog column is always NULL because only one database is
			// visible.
			string sql = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type  FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p  LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid)  LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc')  LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog')  WHERE p.pronamespace=n.oid ";
			// Only the schema restricts the SQL; catalog and procedure are handed to f with the
			// rows.
			if (!string.IsNullOrEmpty(schema))
			{
				// The schema is embedded as a LIKE pattern with each single quote doubled, so
				// O'Brien becomes 'O''Brien', and % or _ in the value act as wildcards.
				sql = sql + " AND n.nspname LIKE '" + schema.Replace("'", "''") + "' ";
			}
			sql += " ORDER BY specific_schema, specific_name ";
			RecordReader reader = this.H(sql, null);
			return this.f(reader, catalog, schema, procedure);
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			this.Us();
			catalog = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(catalog) : catalog) as string);
			schema = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(schema) : schema) as string);
			procedure = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(procedure) : procedure) as string);
			this.Y(StringUtil2.ut("Invoking getProcedureParameters({0}, {1}, {2})", new string[]
			{
				catalog,
				schema,
				procedure
			}), DataAccessBase.amf);
			// The restrictions array is positional: catalog, schema, then procedure.
			RecordReader reader = new RecordReader(this.ConnectionInfo.GetSchema("ProcedureParameters", new string[]
			{
				catalog,
				schema,
				procedure
			}));
			return this.S(reader, catalog, schema, procedure);
		}

		/// <summary>
		/// Functions are not listed separately and this always returns an empty array;
		/// GetProcedures already returns pg_proc entries labelled as Function.
		/// </summary>
		public override SpInfo[] GetFunctions(string catalog, string schema, string function)
		{
			return new SpInfo[0];
		}

		public override SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
		{
			return new SpParameterInfo[0];
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			this.Us();
			catalog = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(catalog) : catalog) as string);
			schema = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(schema) : schema) as string);
			// The table name goes through DataAccessBase.IU with L before the lowercase step, and
			// the same order is used in GetPrimaryKeys and GetForeignKeys.
			table = DataAccessBase.IU(table, this.L);
			table = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(table) : table) as string);
			this.Y(StringUtil2.ut("Invoking getColumns({0}, {1}, {2})", new string[]
			{
				catalog,
				schema,
				table
			}), DataAccessBase.T);
			return this.x(catalog, schema, table);
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			this.Us();
			catalog = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(catalog) : catalog) as string);
			schema = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(schema) : schema) as string);
			table = DataAccessBase.IU(table, this.L);
			table = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(table) : table) as string);
			this.Y(StringUtil2.ut("Invoking getPrimaryKeys({0}, {1}, {2})", new string[]
			{
				catalog,
				schema,
				table
			}), DataAccessBase.amf);
			return this.P(catalog, schema, table);
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyKind)
		{
			this.Us();
			catalog = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(catalog) : catalog) as string);
			schema = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(schema) : schema) as string);
			table = DataAccessBase.IU(table, this.L);
			table = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(table) : table) as string);
			this.Y(StringUtil2.ut("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[]
			{
				catalog,
				schema,
				table,
				string.Concat(keyKind)
			}), DataAccessBase.amf);
			return this.o(catalog, schema, table, keyKind);
		}

		/// <summary>
		/// Opens a transaction and locks all given tables in one statement, e.g. two tables with
		/// the SHARE bit give "BEGIN WORK;LOCK TABLE a,b IN SHARE MODE NOWAIT"; a null or empty
		/// list does nothing.
		/// </summary>
		public override void LockTables(ItemList<SqlTable> tables, int lockType)
		{
			if (tables == null || tables.yC() == 0)
			{
				return;
			}
			StringBuilder sql = null;
			for (int i = 0; i < tables.yC(); i++)
			{
				if (sql == null)
				{
					sql = new StringBuilder();
					sql.Append("BEGIN WORK;LOCK TABLE ");
				}
				// Each table's full name is joined with commas, and the mode clause is appended
				// only after the last one.
				sql.Append(this.BuildOptions.QuoteIdentifierWithDot(tables.bf(i).GetFullName()));
				if (i != tables.yC() - 1)
				{
					sql.Append(",");
				}
				else
				{
					sql.Append(" IN ");
					// The amj bit is tested first, so when both bits are set SHARE wins; with
					// neither bit set the method throws before any SQL runs.
					if ((lockType & DataAccessBase.amj) != 0)
					{
						sql.Append("SHARE");
					}
					else
					{
						if ((lockType & DataAccessBase.amk) == 0)
						{
							throw new MIRORELException("PostgreSQLDataAccess", "The lockType is not supported.");
						}
						sql.Append("ACCESS EXCLUSIVE");
					}
					// NOWAIT makes PostgreSQL fail at once instead of waiting when a lock is held
					// elsewhere.
					sql.Append(" MODE NOWAIT");
				}
			}
			if (sql != null)
			{
				// The transaction begun here stays open; CommitTransaction issues the matching
				// COMMIT WORK.
				this.O(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql.ToString()), 1), null, 0, DataAccessBase.amv, true);
			}
		}

		public override void CommitTransaction()
		{
			SqlParser parser = new SqlParser("COMMIT WORK;", null, StatementType.UNKNOWN);
			this.O(new SQLQuery(parser, 1), null, 0, DataAccessBase.amv, true);
		}

		public override string BuildTableName(SqlTable table)
		{
			// Builds the name with the dialect's SQL builder and this provider's build options, so
			// quoting follows the same identifier settings as the metadata calls.
			SqlBuilder builder = SqlBuilder.CreateBuilder(this.DialectProvider.TT());
			builder.SetBuildOptions(this.BuildOptions);
			return builder.BuildTable(table);
		}

		/// <summary>
		/// Both table references go through DataAccessBase.Id with L before either merge SQL is
		/// built, and the whole merge runs as one query.
		/// </summary>
		public override void MergeTables(SqlTable source, SqlTable target, CastContext options)
		{
			source = DataAccessBase.Id(source, this.L);
			target = DataAccessBase.Id(target, this.L);
			string sql;
			if (this.useUpsert)
			{
				sql = this.BuildUpsertSql(source, target, options);
			}
			else
			{
				sql = this.BuildUpdateInsertSql(source, target, options);
			}
			this.i(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
		}

		public override void SyncTables(SqlTable source, SqlTable target, CastContext options)
		{
			// Catalog, schema and name of both tables each pass through hy, and fresh table
			// objects are built from them, so the original objects are never changed.
			string targetName = this.hy(target.GetName());
			SqlTable targetTable = SqlTable.CreateBuilder(this.hy(target.GetCatalog()), this.hy(target.GetSchema()), targetName).Build();
			string sourceName = this.hy(source.GetName());
			SqlTable sourceTable = SqlTable.CreateBuilder(this.hy(source.GetCatalog()), this.hy(source.GetSchema()), sourceName).Build();
			string[] keys = options.api;
			string sql = "";
			// When both options.y and options.U are set, the latest active source row per key is
			// inserted; otherwise matching rows are closed and source rows are copied only when
			// options.Y(4) is false.
			if (options.y && options.U)
			{
				sql = this.BuildSyncInsertSql(targetTable, sourceTable, keys);
			}
			else
			{
				sql = this.BuildSyncUpdateSql(targetTable, sourceTable, keys, !options.Y(4));
			}
			this.i(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
		}

		/// <summary>
		/// Marks the target's active rows that match a source row on all keys as inactive, taking
		/// the end value from the source row's start column; e.g. with key id it emits "UPDATE t
		/// SET ..._active = false, ..._end = s._start FROM s WHERE t.id = s.id AND t._active =
		/// true;". keys needs at least one entry for the WHERE clause to be well formed.
		/// </summary>
		protected internal string BuildSyncUpdateSql(SqlTable target, SqlTable source, string[] keys, bool insertRows)
		{
			string targetName = this.BuildTableName(DataAccessBase.Id(target, this.L));
			string sourceName = this.BuildTableName(DataAccessBase.Id(source, this.L));
			StringBuilder sql = new StringBuilder();
			sql.Append("UPDATE ").Append(targetName).Append(" SET _cdatasync_active = false, _cdatasync_end = ").Append(sourceName).Append("._cdatasync_start FROM ").Append(sourceName).Append(" WHERE ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					sql.Append(" AND ");
				}
				// Key names are appended as given here, while BuildSyncInsertSql passes each key
				// through hQ.
				sql.Append(targetName).Append(".").Append(keys[i]).Append(" = ").Append(sourceName).Append(".").Append(keys[i]);
			}
			sql.Append(" AND ").Append(targetName).Append("._cdatasync_active = true;");
			// The optional INSERT copies every source row into the target, using the target's own
			// column list for both the insert list and the select list, so the source must have
			// columns with those names.
			if (insertRows)
			{
				EvdeFen.Sql.ColumnInfo[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
				StringBuilder columnList = new StringBuilder();
				for (int j = 0; j < columns.Length; j++)
				{
					string columnName = columns[j].GetColumnName();
					if (columnList.Length > 0)
					{
						columnList.Append(",");
					}
					columnList.Append(this.hQ(columnName));
				}
				sql.Append("INSERT INTO ").Append(targetName).Append("(").Append(columnList).Append(") SELECT ").Append(columnList).Append(" FROM ").Append(sourceName);
			}
			return sql.ToString();
		}

		/// <summary>
		/// Runs in two steps: the same close-out UPDATE as BuildSyncUpdateSql, then an INSERT of
		/// only the newest active source row per key group.
		/// </summary>
		protected internal string BuildSyncInsertSql(SqlTable target, SqlTable source, string[] keys)
		{
			// The column list comes from the target table's metadata, so every target column must
			// also exist in the source.
			EvdeFen.Sql.ColumnInfo[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
			string targetName = this.BuildTableName(DataAccessBase.Id(target, this.L));
			string sourceName = this.BuildTableName(DataAccessBase.Id(source, this.L));
			StringBuilder sql = new StringBuilder();
			sql.Append("UPDATE ").Append(targetName).Append(" SET ").Append(this.hQ("_cdatasync_active")).Append(" = false, ").Append(this.hQ("_cdatasync_end")).Append(" = ").Append(sourceName).Append(".").Append(this.hQ("_cdatasync_start")).Append(" FROM ").Append(sourceName).Append(" WHERE ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					sql.Append(" AND ");
				}
				sql.Append(targetName).Append(".").Append(this.hQ(keys[i])).Append(" = ").Append(sourceName).Append(".").Append(this.hQ(keys[i]));
			}
			sql.Append(" AND ").Append(targetName).Append(".").Append(this.hQ("_cdatasync_active")).Append(" = true;");
			sql.Append("INSERT INTO ").Append(targetName).Append(" (");
			for (int i = 0; i < columns.Length; i++)
			{
				sql.Append(this.hQ(columns[i].GetColumnName()));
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
			for (int i = 0; i < columns.Length; i++)
			{
				sql.Append("\"A\".");
				sql.Append(this.hQ(columns[i].GetColumnName()));
				if (i != columns.Length - 1)
				{
					sql.Append(", ");
				}
			}
			// Source rows are aliased A and joined to the subquery B, which holds, for each key
			// combination, the maximum start value as T.
			sql.Append(" FROM ").Append(sourceName).Append(" AS \"A\" ");
			sql.Append("INNER JOIN (SELECT ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					sql.Append(", ");
				}
				sql.Append(this.hQ(keys[i]));
			}
			sql.Append(", max(").Append(this.hQ("_cdatasync_start")).Append(") AS \"T\" FROM ").Append(sourceName).Append(" GROUP BY ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					sql.Append(", ");
				}
				sql.Append(this.hQ(keys[i]));
			}
			sql.Append(") AS \"B\" ");
			sql.Append("ON ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					sql.Append(" AND ");
				}
				sql.Append("\"A\".").Append(this.hQ(keys[i])).Append("").Append(this.hQ(keys[i]));
			}
			// Keeping only rows whose start equals B.T picks the latest version per key; if two
			// source rows share that maximum, both are inserted.
			sql.Append(" WHERE \"A\".").Append(this.hQ("_cdatasync_start")).Append(" = \"B\".\"T\" AND \"A\".").Append(this.hQ("_cdatasync_active")).Append(" = true;");
			return sql.ToString();
		}

		/// <summary>
		/// Creates an unqualified temp table named after the given table, copying its column
		/// definitions from the source table; a failed drop is only logged, while any failure
		/// during creation is rethrown wrapped with the table's full name.
		/// </summary>
		public override SqlTable CreateTempTable(SqlTable source, SqlTable table, bool dropExisting, CastContext options)
		{
			table = DataAccessBase.Id(table, this.L);
			source = DataAccessBase.Id(source, this.L);
			string tableName = table.GetName();
			tableName = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(tableName) : tableName) as string);
			// Only the name is kept, so any catalog or schema on the requested table is dropped.
			SqlTable tempTable = SqlTable.CreateBuilder(tableName).Build();
			string quotedName = this.BuildTableName(tempTable);
			// The quoted name is passed through the lowercase step again, so quoting added by
			// BuildTableName is not left in another case form.
			quotedName = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(quotedName) : quotedName) as string);
			if (dropExisting)
			{
				string dropSql = StringUtil2.ut("DROP TABLE IF EXISTS {0};\n", new string[]
				{
					quotedName
				});
				try
				{
					this.i(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(dropSql, null, StatementType.UNKNOWN), 1), null, 0);
				}
				catch (Exception ex)
				{
					this.N(DataAccessBase.T, "Unable to drop the temp table[{0}], error: {1}", new object[]
					{
						tableName,
						StringUtil2.wZ(ex)
					});
				}
			}
			try
			{
				EvdeFen.Sql.ColumnInfo[] columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
				// A source with no column metadata cannot define the new table, so this aborts,
				// and the outer catch wraps the error.
				if (columns == null || columns.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}
				string tableType = "LOCAL TEMP";
				// The table is LOCAL TEMP by default; when options are given and apd is false, the
				// type string is empty and an ordinary table is created.
				if (options != null && !options.apd)
				{
					tableType = "";
				}
				CacheHelper.d(this, tempTable, columns, tableType, null, options);
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.a(this.GetDatabaseProductName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
				{
					(tempTable == null) ? "" : tempTable.GetFullName(),
					StringUtil2.wZ(ex)
				});
			}
			return tempTable;
		}

		/// <summary>
		/// When stripQualifiers is set, catalog and schema are removed from the base result,
		/// keeping the alias only if one exists; otherwise the base result is returned unchanged.
		/// </summary>
		public override SqlTable ResolveTableAlias(SqlTable table, bool stripQualifiers)
		{
			SqlTable resolved = base.ResolveTableAlias(table, stripQualifiers);
			if (stripQualifiers)
			{
				if (resolved.HasAlias())
				{
					return SqlTable.CreateBuilder(null, null, resolved.GetName()).SetAlias(resolved.GetAlias()).Build();
				}
				return SqlTable.CreateBuilder(null, null, resolved.GetName()).SetAlias(null).Build();
			}
			else
			{
				return resolved;
			}
		}

		public override string GetDatabaseProductName()
		{
			return "PostgreSQL";
		}

		/// <summary>
		/// All three arguments are ignored; the same fixed provider name is always returned.
		/// </summary>
		protected internal override ConnectionTarget GetConnectionTarget(string name, string value, VariableDictionary<string, string> properties)
		{
			return ConnectionTarget.B("System.Data.CData.PostgreSQL");
		}

		/// <summary>
		/// The tracker is created on the first call only; later calls return the cached one even if
		/// useLogicalReplication or the options differ.
		/// </summary>
		public override ChangeTracker GetChangeTracker(bool useLogicalReplication, bool optionA, bool optionB)
		{
			if (this.changeTracker == null)
			{
				string slotName = this.ConnectionProperties.GetConnectionProperty("logicalreplicationslot");
				string retentionDays = this.ConnectionProperties.GetConnectionProperty("postgresqlretentionperioddays");
				if (useLogicalReplication)
				{
					this.changeTracker = new LogicalReplicationTracker(this, slotName, retentionDays, this.ConnectionProperties, optionA, optionB);
				}
				else
				{
					this.changeTracker = new SlotChangeTracker(this, slotName, retentionDays, this.ConnectionProperties);
				}
			}
			return this.changeTracker;
		}

		protected internal override void Initialize(bool connect)
		{
			// Anything above 63, or -1, from the tablenamemaxsize property is clamped to 63,
			// PostgreSQL's identifier length limit; e.g. 100 becomes 63 and 30 stays 30. L is set
			// before base.Initialize runs.
			this.L = StringUtil2.kW(this.hh("tablenamemaxsize"), 63);
			if (this.L > 63 || this.L == -1)
			{
				this.L = 63;
			}
			base.Initialize(connect);
			// Only when ane is true is the database name read; if it fails the StringUtil2.Tk
			// check, the error built by hL is thrown.
			if (this.ane)
			{
				this.databaseName = this.ConnectionInfo.Database;
				if (StringUtil2.Tk(this.databaseName))
				{
					throw this.hL("The database name is empty.");
				}
				this.useUpsert = false;
			}
		}

		/// <summary>
		/// Returns a new rewriter on every call, so no rewrite state is shared between queries.
		/// </summary>
		protected internal override QueryVisitor CreateQueryVisitor()
		{
			return new PostgreSqlProvider.IndexOfRewriter(this, true, true);
		}

		/// <summary>
		/// The reader is ignored; with one visible database, every row belongs to databaseName.
		/// </summary>
		protected internal override string GetCatalogName(RecordReader reader)
		{
			return this.databaseName;
		}

		protected internal override string GetDatabaseName(RecordReader reader)
		{
			return this.databaseName;
		}

		public override void SetCommandTimeout(DbCommand command, int timeout)
		{
			// ADO.NET reads CommandTimeout in seconds, and 0 means no limit.
			command.CommandTimeout = timeout;
		}

		/// <summary>
		/// Host and port are required and throw when missing or empty; database, user and password
		/// are added only when non-empty. For example, host db1, port 5432 and userid app give
		/// "Host=db1;Port=5432;UserName=app;".
		/// </summary>
		protected internal override string BuildConnectionString(VariableDictionary<string, string> settings)
		{
			StringBuilder sb = new StringBuilder();
			string host = settings.N("host");
			if (host == null || host.Length <= 0)
			{
				throw new MIRORELException("PostgreSQL", "You must provide a server to connect.");
			}
			sb.Append("Host=").Append(host).Append(";");
			string port = settings.N("port");
			if (port == null || port.Length <= 0)
			{
				throw new MIRORELException("PostgreSQL", "To connect please provide a value for port.");
			}
			sb.Append("Port=").Append(port).Append(";");
			string database = settings.N("database");
			if (database != null && database.Length > 0)
			{
				sb.Append("Database=").Append(database).Append(";");
			}
			string user = settings.N("userid");
			if (user != null && user.Length > 0)
			{
				// AppendKeyValuePair quotes and escapes the value when needed, so user names and
				// passwords with semicolons or quotes stay intact; host, port and database are
				// appended raw.
				DbConnectionStringBuilder.AppendKeyValuePair(sb, "UserName", user);
				sb.Append(";");
			}
			string password = settings.N("password");
			if (password != null && password.Length > 0)
			{
				DbConnectionStringBuilder.AppendKeyValuePair(sb, "Password", password);
				sb.Append(";");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Quotes the column inside MAX but leaves the alias bare; e.g. column updated_at on table
		/// t gives SELECT MAX("updated_at") AS updated_at FROM the built name of t.
		/// </summary>
		protected internal override string BuildMaxValueQuery(string column, string catalog, string schema, string table)
		{
			string tableName = this.BuildTableName(SqlTable.CreateBuilder(catalog, schema, table).Build());
			tableName = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(tableName) : tableName) as string);
			column = ((this.BuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.nY(column) : column) as string);
			return StringUtil2.ut("SELECT MAX(\"{0}\") AS {1} FROM {2}", new string[]
			{
				column,
				column,
				tableName
			});
		}

		protected internal override ReplicationBase GetDialect()
		{
			// The cast throws InvalidCastException if the base dialect is not a TableReplicator.
			return (TableReplicator)base.GetDialect();
		}

		/// <summary>
		/// A DateParser whose Ek() is 2 is replaced by DataAccessBase.he before the base conversion
		/// runs. For target type 3, the code the boolean mapping uses, a non-null non-bool value
		/// returns at once as value.Equals(1), skipping the base.
		/// </summary>
		public override object ConvertValue(object value, int targetType, int flags)
		{
			if (value is DateParser)
			{
				DateParser date = (DateParser)value;
				if (date.Ek() == 2)
				{
					value = DataAccessBase.he(date);
				}
			}
			else if (value != null && targetType == 3 && !(value is bool))
			{
				// Equals on boxed values also compares types, so int 1 gives true, but long 1 or
				// the string "1" gives false.
				return value.Equals(1);
			}
			return base.ConvertValue(value, targetType, flags);
		}

		protected internal override object ReadCustomValue(IDataReader reader, int ordinal, int type)
		{
			// Type 6 is the code the timestamp mapping uses; such columns are read through a with
			// amp, and all others go to the base.
			if (type == 6)
			{
				return this.a(reader, ordinal, this.amp);
			}
			return base.ReadCustomValue(reader, ordinal, type);
		}

		public static bool IsPostgreSqlProvider(string name)
		{
			// A null or empty name is rejected first; otherwise the name is tested against
			// "postgresql" and the provider's invariant name.
			return !StringUtil2.Tk(name) && (StringUtil2.ky(name, "postgresql") || StringUtil2.ky(name, "System.Data.CData.PostgreSQL"));
		}

		/// <summary>
		/// Maps PostgreSQL internal type names to the codes used in GetTypeMappings: int2 to 10
		/// (smallint), int4 to 11 (integer), int8 to 12 (bigint), float4 to 15 (float), float8 to 8
		/// (float8) and bytea to 1; any other name goes to the base.
		/// </summary>
		protected internal override int MapNativeTypeCode(string typeName)
		{
			if (StringUtil2.ky(typeName, "int2"))
			{
				return 10;
			}
			if (StringUtil2.ky(typeName, "int4"))
			{
				return 11;
			}
			if (StringUtil2.ky(typeName, "int8"))
			{
				return 12;
			}
			if (StringUtil2.ky(typeName, "float4"))
			{
				return 15;
			}
			if (StringUtil2.ky(typeName, "float8"))
			{
				return 8;
			}
			if (StringUtil2.ky(typeName, "bytea"))
			{
				return 1;
			}
			return base.MapNativeTypeCode(typeName);
		}

		/// <summary>
		/// Builds a fresh list on each call; some codes appear more than once, such as 16 for
		/// varchar and text and 23 for char and text, and BINARY and VARBINARY both map to bytea.
		/// </summary>
		protected internal override ItemList2 GetTypeMappings()
		{
			ItemList2 mappings = new ItemList2();
			// 10485760 is PostgreSQL's varchar length ceiling, while the text entry for the same A
			// value carries 2147483647.
			TypeMapping varcharType = new TypeMapping
			{
				a = "varchar",
				A = 16,
				V = 10485760,
				w = "varchar({0})",
				T = "length",
				o = "VARCHAR",
				apm = false,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(varcharType);
			TypeMapping textType = new TypeMapping
			{
				a = "text",
				A = 16,
				V = 2147483647,
				w = "text",
				T = null,
				o = "VARCHAR",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(textType);
			TypeMapping charType = new TypeMapping
			{
				a = "char",
				A = 23,
				V = 10485760,
				w = "char({0})",
				T = "length",
				o = "CHAR",
				apm = false,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(charType);
			TypeMapping charTextType = new TypeMapping
			{
				a = "text",
				n = 16,
				A = 23,
				V = 2147483647,
				w = "text",
				T = null,
				o = "CHAR",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(charTextType);
			TypeMapping booleanType = new TypeMapping
			{
				a = "boolean",
				A = 3,
				V = 5,
				w = "boolean",
				T = null,
				o = "BIT",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(booleanType);
			TypeMapping binaryType = new TypeMapping
			{
				a = "bytea",
				A = 1,
				V = 2147483647,
				w = "bytea",
				T = null,
				o = "BINARY",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(binaryType);
			TypeMapping varbinaryType = new TypeMapping
			{
				a = "bytea",
				A = 1,
				V = 2147483647,
				w = "bytea",
				T = null,
				o = "VARBINARY",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(varbinaryType);
			TypeMapping bigintType = new TypeMapping
			{
				a = "bigint",
				A = 12,
				V = 19,
				w = "bigint",
				T = null,
				o = "BIGINT",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(bigintType);
			TypeMapping integerType = new TypeMapping
			{
				a = "integer",
				A = 11,
				V = 10,
				w = "integer",
				T = null,
				o = "INTEGER",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(integerType);
			TypeMapping smallintType = new TypeMapping
			{
				a = "smallint",
				A = 10,
				V = 5,
				w = "smallint",
				T = null,
				o = "SMALLINT",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(smallintType);
			TypeMapping floatType = new TypeMapping
			{
				a = "float",
				A = 15,
				V = 24,
				w = "float({0})",
				T = "precision",
				o = "FLOAT",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(floatType);
			TypeMapping doubleType = new TypeMapping
			{
				a = "float8",
				A = 8,
				V = 53,
				w = "float8",
				T = null,
				o = "DOUBLE",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(doubleType);
			// Decimal is the only entry with apn and u filled in, as "38" and "0", and with G
			// false.
			TypeMapping decimalType = new TypeMapping
			{
				a = "decimal",
				A = 7,
				V = 38,
				w = "decimal({0}, {1})",
				T = "precision, scale",
				o = "DECIMAL",
				apm = true,
				G = false,
				apn = "38",
				u = "0"
			};
			mappings.Add(decimalType);
			TypeMapping dateType = new TypeMapping
			{
				a = "date",
				A = 5,
				V = 3,
				w = "date",
				T = null,
				o = "DATE",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(dateType);
			TypeMapping timeType = new TypeMapping
			{
				a = "time",
				A = 17,
				V = 5,
				w = "time",
				T = null,
				o = "TIME",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(timeType);
			TypeMapping timestampType = new TypeMapping
			{
				a = "timestamp",
				A = 6,
				V = 8,
				w = "timestamp",
				T = null,
				o = "TIMESTAMP",
				apm = true,
				G = true,
				apn = null,
				u = null
			};
			mappings.Add(timestampType);
			// uuid has both apm and G false; ReadColumnMetadata gives its code, 9, the type name
			// UUID.
			TypeMapping uuidType = new TypeMapping
			{
				a = "uuid",
				A = 9,
				V = 32,
				w = "uuid",
				T = null,
				o = "UUID",
				apm = false,
				G = false,
				apn = null,
				u = null
			};
			mappings.Add(uuidType);
			return mappings;
		}

		/// <summary>
		/// Relies on the base appending the new parameter last; for a byte array, that parameter
		/// gets the array length as Size, e.g. 1024 for a 1 KB array, and the value is set again.
		/// </summary>
		protected internal override void AddCommandParameter(DbCommand command, int index, string name, int dataType, object value, int direction)
		{
			base.AddCommandParameter(command, index, name, dataType, value, direction);
			if (value is byte[])
			{
				DbParameter parameter = command.Parameters[command.Parameters.Count - 1];
				parameter.Size = ((byte[])value).Length;
				parameter.Value = value;
			}
		}

		/// <summary>
		/// The query is returned as written and the parameters are not applied to it.
		/// </summary>
		protected internal override string FormatQuery(string query, QueryParameterCollection parameters)
		{
			return query;
		}

		/// <summary>
		/// Produces one metadata entry per result field from the reader's schema table, indexed by
		/// field position; optional schema columns are read only if present, and defaults fill in
		/// the rest.
		/// </summary>
		protected internal override ItemList<MetaInfo> ReadColumnMetadata(IDataReader reader, SqlStatement statement)
		{
			DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			ItemList<MetaInfo> result = new ItemList<MetaInfo>();
			for (int i = 0; i < fieldCount; i++)
			{
				int ordinal = i;
				DataRow row = schemaTable.Rows[ordinal];
				string catalogName = null;
				// The DataRow indexer throws when a column is missing, so this lookup is wrapped
				// and a missing BaseCatalogName leaves null.
				try
				{
					catalogName = (row["BaseCatalogName"] as string);
				}
				catch (Exception)
				{
				}
				string schemaName = row["BaseSchemaName"] as string;
				string tableName = null;
				string tableAlias = null;
				// The parsed statement supplies table name and alias only when its column count
				// equals the field count, so field i lines up with statement column i.
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
				{
					SqlTable table = DataAccessBase.II(statement, i);
					if (table != null)
					{
						tableName = table.GetName();
						tableAlias = table.GetAlias();
					}
				}
				// Otherwise BaseTableName is tried, then TableName, and the alias is set equal to
				// whatever name was found, possibly null.
				if (tableName == null)
				{
					try
					{
						tableName = (row["BaseTableName"] as string);
					}
					catch
					{
						try
						{
							tableName = (row["TableName"] as string);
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
					isKey = DataAccessBase.M(row["IsKey"], false);
				}
				else
				{
					isKey = false;
				}
				int dataType = 16;
				// When DataType is DBNull, the type comes from DataTypeName through
				// MapNativeTypeCode, or 16 if that is DBNull too; otherwise it comes from
				// CompactDataType through kW with 16.
				if (DBNull.Value.Equals(row["DataType"]))
				{
					if (DBNull.Value.Equals(row["DataTypeName"]))
					{
						dataType = 16;
					}
					else
					{
						dataType = this.MapNativeTypeCode((string)row["DataTypeName"]);
					}
				}
				else
				{
					dataType = StringUtil2.kW((string)row["CompactDataType"], 16);
				}
				string typeName = TimeConstants.nbR(dataType);
				if (dataType == 9)
				{
					typeName = "UUID";
				}
				ItemList<string> attributes = new ItemList<string>();
				attributes.Add("SystemDataType");
				attributes.Add(typeName);
				// Nullability defaults to the opposite of isKey when IsNullable is absent; Ordinal
				// falls back to the field index, and size, precision and scale fall back to 0.
				result.Add(new MetaInfo((schemaTable.Columns.IndexOf("Ordinal") > -1) ? DataAccessBase.V(row["Ordinal"], ordinal) : ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnName, dataType, 0, (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? DataAccessBase.V(row["ColumnSize"], 0) : 0, (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? DataAccessBase.V(row["NumericPrecision"], 0) : 0, (schemaTable.Columns.IndexOf("NumericScale") > -1) ? DataAccessBase.V(row["NumericScale"], 0) : 0, false, false, false, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? DataAccessBase.M(row["IsNullable"], !isKey) : (!isKey), (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? DataAccessBase.M(row["IsReadOnly"], false) : false, isKey, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? DataAccessBase.M(row["IsAutoIncrement"], false) : false, null, null, attributes));
			}
			return result;
		}

		/// <summary>
		/// Collects the target's column names in metadata order and the indexes of those that
		/// CacheHelper.H accepts for the given options, then builds an ON CONFLICT statement from
		/// them.
		/// </summary>
		private string BuildUpsertSql(SqlTable source, SqlTable target, CastContext options)
		{
			EvdeFen.Sql.ColumnInfo[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
			ItemList<string> columnNames = new ItemList<string>();
			ItemList<int> keyIndexList = new ItemList<int>();
			for (int i = 0, count = columns.Length; i < count; i++)
			{
				EvdeFen.Sql.ColumnInfo column = columns[i];
				columnNames.Add(column.GetColumnName());
				if (CacheHelper.H(column, options))
				{
					keyIndexList.Add(i);
				}
			}
			int[] keyIndexes = new int[keyIndexList.yC()];
			for (int i = 0; i < keyIndexes.Length; i++)
			{
				keyIndexes[i] = keyIndexList.bf(i);
			}
			return this.BuildOnConflictSql(this.BuildTableName(target), this.BuildTableName(source), columnNames, keyIndexes);
		}

		/// <summary>
		/// Concatenates an UPDATE for rows already in the target with an INSERT of source rows that
		/// have no match, so both run as one batch.
		/// </summary>
		private string BuildUpdateInsertSql(SqlTable source, SqlTable target, CastContext options)
		{
			EvdeFen.Sql.ColumnInfo[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
			string updateSql = this.BuildMergeUpdateSql(columns, source, target, options);
			string insertSql = this.BuildMergeInsertSql(columns, source, target, options);
			return updateSql + insertSql;
		}

		/// <summary>
		/// Produces "UPDATE t AS A SET c1=B.c1,... FROM s AS B WHERE A.k=B.k;" for every column,
		/// keys included, and joins on the columns CacheHelper.H accepts with AND.
		/// </summary>
		private string BuildMergeUpdateSql(EvdeFen.Sql.ColumnInfo[] columns, SqlTable source, SqlTable target, CastContext options)
		{
			StringBuilder sql = new StringBuilder();
			StringBuilder condition = new StringBuilder();
			sql.Append("UPDATE ").Append(this.BuildTableName(target)).Append(" AS A");
			sql.Append(" SET ");
			for (int count = columns.Length, i = 0; i < count; i++)
			{
				EvdeFen.Sql.ColumnInfo column = columns[i];
				string columnName = column.GetColumnName();
				if (i != 0)
				{
					sql.Append(",");
				}
				// SET targets are written without the A. prefix because PostgreSQL does not accept
				// a qualified column on the left of SET.
				sql.Append(this.hQ(columnName)).Append("=").Append("B.").Append(this.hQ(columnName));
				if (CacheHelper.H(column, options))
				{
					if (condition.Length > 0)
					{
						condition.Append(" AND ");
					}
					condition.Append("A.").Append(this.hQ(columnName)).Append("=");
					condition.Append("B.").Append(this.hQ(columnName));
				}
			}
			sql.Append(" FROM ").Append(this.BuildTableName(source)).Append(" AS B");
			sql.Append(" WHERE ").Append(condition.ToString()).Append(";");
			return sql.ToString();
		}

		/// <summary>
		/// Inserts only source rows with no target match: S is left-joined to the target D on the
		/// key columns, and rows where D's first key column is NULL are kept, then wrapped in an
		/// outer select T.
		/// </summary>
		private string BuildMergeInsertSql(EvdeFen.Sql.ColumnInfo[] columns, SqlTable source, SqlTable target, CastContext options)
		{
			StringBuilder insertSql = new StringBuilder();
			StringBuilder outerSelect = new StringBuilder();
			StringBuilder innerSelect = new StringBuilder();
			StringBuilder joinCondition = new StringBuilder();
			StringBuilder whereClause = new StringBuilder();
			insertSql.Append("INSERT INTO ").Append(this.BuildTableName(target));
			insertSql.Append(" (");
			outerSelect.Append("SELECT ");
			innerSelect.Append("SELECT ");
			for (int count = columns.Length, i = 0; i < count; i++)
			{
				EvdeFen.Sql.ColumnInfo column = columns[i];
				string columnName = column.GetColumnName();
				if (i != 0)
				{
					insertSql.Append(",");
					outerSelect.Append(",");
					innerSelect.Append(",");
				}
				insertSql.Append(this.hQ(columnName));
				outerSelect.Append("T." + this.hQ(columnName));
				innerSelect.Append("S." + this.hQ(columnName));
				if (CacheHelper.H(column, options))
				{
					// Only the first key column is tested for NULL: a left join with no match
					// leaves every D column NULL, so one column is enough.
					if (whereClause.Length == 0)
					{
						whereClause.Append(" WHERE ").Append("D.").Append(this.hQ(columnName)).Append(" IS NULL ");
					}
					if (joinCondition.Length == 0)
					{
						joinCondition.Append(" ON ");
						joinCondition.Append("S.").Append(this.hQ(columnName)).Append(" = ").Append("D.").Append(this.hQ(columnName));
					}
					else
					{
						joinCondition.Append(" AND ").Append("S.").Append(this.hQ(columnName)).Append(" = ").Append("D.").Append(this.hQ(columnName));
					}
				}
			}
			innerSelect.Append(" FROM ").Append(this.BuildTableName(source)).Append(" AS S");
			innerSelect.Append(" LEFT JOIN ").Append(this.BuildTableName(target)).Append(" AS D");
			innerSelect.Append(joinCondition.ToString());
			innerSelect.Append(whereClause.ToString());
			outerSelect.Append(" FROM (").Append(innerSelect.ToString()).Append(") AS T");
			insertSql.Append(") ").Append(outerSelect.ToString());
			return insertSql.ToString();
		}

		/// <summary>
		/// With columns id and name and key id it yields INSERT INTO t SELECT id,name FROM s ON
		/// CONFLICT (id) DO UPDATE SET id=excluded.id,name=excluded.name, each name passed through
		/// hQ; excluded is PostgreSQL's name for the row that failed to insert.
		/// </summary>
		private string BuildOnConflictSql(string targetName, string sourceName, ItemList<string> columnNames, int[] keyIndexes)
		{
			StringBuilder keyList = new StringBuilder();
			StringBuilder updateList = new StringBuilder();
			StringBuilder columnList = new StringBuilder();
			for (int i = 0; i < keyIndexes.Length; i++)
			{
				if (keyList.Length > 0)
				{
					keyList.Append(",");
				}
				keyList.Append(this.hQ(columnNames.bf(keyIndexes[i])));
			}
			for (int i = 0; i < columnNames.yC(); i++)
			{
				string columnName = columnNames.bf(i);
				if (updateList.Length > 0)
				{
					updateList.Append(",");
					columnList.Append(",");
				}
				updateList.Append(this.hQ(columnName)).Append("=").Append("excluded.").Append(this.hQ(columnName));
				columnList.Append(this.hQ(columnName));
			}
			// No column list follows INSERT INTO, so values go in by position; the select uses the
			// target's own column order, so the positions line up, but the source must hold each
			// of those columns. ON CONFLICT needs a unique index or constraint on the key columns.
			return string.Concat(new object[]
			{
				"INSERT INTO ",
				targetName,
				" SELECT ",
				columnList,
				" FROM ",
				sourceName,
				" ON CONFLICT (",
				keyList,
				") DO UPDATE SET ",
				updateList.ToString()
			});
		}

		/// <summary>
		/// Rewrites query trees for PostgreSQL: INDEXOF calls become STRPOS minus 1, and table
		/// references on columns and tables are passed through DataAccessBase.Id with V.L; new
		/// objects are built only when Id returns a different instance.
		/// </summary>
		private sealed class IndexOfRewriter : QueryVisitor
		{

			public IndexOfRewriter(DataAccessBase connection, bool optionA, bool optionB) : base(connection, optionA, optionB)
			{
			}

			/// <summary>
			/// STRPOS counts from 1 and returns 0 when not found, so subtracting 1 gives a
			/// zero-based index with -1 for no match; e.g. INDEXOF of 'b' in 'abc' becomes
			/// STRPOS('abc','b') - 1, which is 1.
			/// </summary>
			protected override SqlExpression Visit(SqlExpression expression)
			{
				if (!(expression is EvdeFen.Sql.SqlFormulaColumn))
				{
					return base.Visit(expression);
				}
				EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)expression;
				if (!StringUtil2.kC(formula.GetColumnName(), "INDEXOF"))
				{
					return base.Visit(expression);
				}
				EvdeFen.Sql.SqlFormulaColumn strpos = new EvdeFen.Sql.SqlFormulaColumn("STRPOS", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
				return new SqlOperationExpression(SqlOperationType.MINUS, strpos, new SqlValueExpression(SqlValueType.NUMBER, "1"));
			}

			/// <summary>
			/// In column position, the same INDEXOF rewrite is wrapped in a SqlOperationColumn;
			/// general columns with a table are rebuilt only if the resolved table is a different
			/// object, keeping the wildcard form, alias and value expression.
			/// </summary>
			protected override SqlColumn Visit(SqlColumn column)
			{
				if (column is EvdeFen.Sql.SqlFormulaColumn)
				{
					EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)column;
					if (StringUtil2.kC(formula.GetColumnName(), "INDEXOF"))
					{
						EvdeFen.Sql.SqlFormulaColumn strpos = new EvdeFen.Sql.SqlFormulaColumn("STRPOS", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
						return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, strpos, new SqlValueExpression(SqlValueType.NUMBER, "1")));
					}
				}
				else if (column is SqlGeneralColumn && column.GetTable() != null)
				{
					SqlTable table = DataAccessBase.Id(column.GetTable(), V.L);
					if (table != column.GetTable())
					{
						if (column is EvdeFen.Sql.SqlWildcardColumn)
						{
							column = new EvdeFen.Sql.SqlWildcardColumn(table);
						}
						else if (column.HasAlias())
						{
							column = new EvdeFen.Sql.SqlGeneralColumn(table, column.GetColumnName(), column.GetAlias(), column.GetValueExpr());
						}
						else
						{
							column = new EvdeFen.Sql.SqlGeneralColumn(table, column.GetColumnName(), column.GetValueExpr());
						}
					}
				}
				return base.Visit(column);
			}

			/// <summary>
			/// The base visitor always gets the resolved table when Id returned a new instance, so
			/// nested visits see the adjusted reference.
			/// </summary>
			protected override SqlTable Visit(SqlTable table)
			{
				SqlTable resolved = DataAccessBase.Id(table, V.L);
				if (resolved != table)
				{
					return base.Visit(resolved);
				}
				return base.Visit(table);
			}
		}
	}
}
