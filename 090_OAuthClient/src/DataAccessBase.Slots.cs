global using SqlDialect = OAuthClient.ReplicationBase;
global using ColumnChangeResult = OAuthClient.ReplicationResult;
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace OAuthClient
{
	// The slots of 087's RealDbDataAccessBase that the data-access subclasses override, with
	// 087's base bodies (each name chained to the next as the subclasses call them).
	// SqlDialect is RedshiftMetadataConnector's and TeradataProvider's name of ReplicationBase, ColumnChangeResult
	// MySqlDataAccess's, RedshiftMetadataConnector's and SynapseProvider's name of ReplicationResult.
	// 087's DataRowCursor (RecordReader) as RedshiftMetadataConnector reads it.
	internal class DataReaderWrapper : RecordReader
	{
		public DataReaderWrapper(DataTable table) : base(table) { }
		public DataReaderWrapper(DbDataReader reader) : base(reader) { }
	}

	internal abstract partial class DataAccessBase
	{
		// 087 CreateCacheHandler: the cache writer, logging at the connection's Verbosity (else the error level).
		protected internal virtual ReplicationBase CreateLogger() => GetDialect();
		protected internal virtual ReplicationBase GetDialect() => CreateColumnTypeChanger();
		protected internal virtual SqlDialect CreateColumnTypeChanger()
		{
			string verbosity = amo.GetConnectionProperty("Verbosity");
			int level = ame;
			if (!StringUtil2.Tk(verbosity))
			{
				try { level = StringUtil2.kW(verbosity, level); } catch (MelmeTro.MIRORELException) { }
			}
			return new TableReplicator(this, amo.GetLogger(), level);
		}

		// 087 MergeRows: not supported unless a provider merges.
		public virtual void MergeTable(SqlTable target, SqlTable source, CastContext context) => MergeTables(target, source, context);
		public virtual void MergeTables(SqlTable target, SqlTable source, CastContext context) => MergeTableData(target, source, context);
		public virtual void MergeTableData(SqlTable target, SqlTable source, CastContext context) => MergeTempTable(target, source, context);
		public virtual void MergeTempTable(SqlTable target, SqlTable source, CastContext context) => throw hL("The merge operation is not supported in " + GetProviderName() + " data base.");

		// 087 CreateTempTable: not supported unless a provider creates temp tables.
		public virtual SqlTable CreateEmptyCopy(SqlTable source, SqlTable target, bool dropExisting, CastContext context) => CreateTableLike(source, target, dropExisting, context);
		public virtual SqlTable CreateTableLike(SqlTable source, SqlTable target, bool dropExisting, CastContext context) => CreateTempTable(source, target, dropExisting, context);
		public virtual SqlTable CreateTempTable(SqlTable source, SqlTable target, bool dropExisting, CastContext context) => CreateLocalTempTable(source, target, dropExisting, context);
		public virtual SqlTable CreateLocalTempTable(SqlTable source, SqlTable target, bool dropExisting, CastContext context) => throw hL("The create temp table operation is not supported in " + GetProviderName() + " data base.");
		private ReplicationBase replicator;

		// 087 ApplyColumnTypeChanges: checks the back end allows the transfer mode (the temp-table mode 4 first unless J is
		// set), names the key columns for a pseudo key (apg 1), and hands the rows to the cache writer.
		public virtual ReplicationResult PrepareResultSet(IResultSet results, SqlTable table, CastContext context) => nQ(results, table, context);
		public virtual ColumnChangeResult nQ(IResultSet results, SqlTable table, CastContext context) => ApplyColumnAlterationRules(results, table, context);
		public virtual ColumnChangeResult ApplyColumnAlterationRules(IResultSet results, SqlTable table, CastContext context) => ApplyKeyMetadata(results, table, context);
		public virtual ReplicationResult ApplyKeyMetadata(IResultSet results, SqlTable table, CastContext context)
		{
			if (replicator == null) replicator = CreateLogger();
			TableReplicator writer = (TableReplicator)replicator;
			CastContext options = context.k();
			writer.SetActionOverride(context.apc);
			int requested = writer.GetAction();
			bool applied = false;
			if (!options.J)
			{
				Exception ex = ValidateTransferMode(4, options);
				if (ex == null)
				{
					writer.SetActionOverride(4);
					applied = true;
				}
				else
				{
					options.J = true;
					N(T, "Forced to apply the 'INCREMENTAL MODE' option. {0}", StringUtil2.wZ(ex));
				}
			}
			else
			{
				writer.SetActionOverride(0);
			}
			if (!applied)
			{
				Exception ex2 = ValidateTransferMode(requested, options);
				if (ex2 != null) throw ex2;
			}
			if (context.apg == 1)
			{
				ItemList<string> keys = new ItemList<string>();
				foreach (ColumnInfo column in results.GetMetadata() ?? new ColumnInfo[0])
				{
					if (column.GetIsKey()) keys.Add(column.GetColumnAlias() ?? column.GetColumnName());
				}
				options.api = keys.ToArray();
			}
			return writer.Replicate(results, table, options);
		}

		// 087 ValidateTransferMode: the error naming the first capability the mode lacks, else null.
		protected internal Exception ValidateTransferMode(int mode, CastContext options)
		{
			if (options.Y(2))
			{
				switch (mode)
				{
					case 2:
						if (!HasDmlCapability(8)) return new Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
						break;
					case 3:
						if (!HasDmlCapability(1)) return new Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
						break;
					case 4:
						if (!k(7) || !HasDmlCapability(1)) return new Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
						break;
					default:
						if (!k(5) || !HasDmlCapability(16)) return new Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
						break;
				}
			}
			if (options.Y(4) && !HasDmlCapability(4)) return new Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
			if (options.m != 0)
			{
				if (options.Y(1) && options.x(1) && !k(6)) return new Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
				if (options.Y(2) && options.P(1) && (!k(5) || !HasDmlCapability(1))) return new Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
			}
			return null;
		}

		// 087 HasDmlCapability: 1 INSERT, 2 UPDATE, 4 DELETE, 8 UPSERT, 16 MERGE, each in the settings' statement kinds (none listed allows all).
		public bool HasDmlCapability(int flags)
		{
			string[] kinds = LO().n;
			if (kinds == null) return true;
			string[] names = { "INSERT", "UPDATE", "DELETE", "UPSERT", "MERGE" };
			for (int bit = 0; bit < names.Length; bit++)
			{
				if ((flags & (1 << bit)) > 0 && !StringUtil2.ki(kinds, names[bit])) return false;
			}
			return (flags & ~31) == 0;
		}

		// 087 MergeRowsByKey: not supported unless a provider merges by key.
		public virtual void SyncTable(SqlTable target, SqlTable source, CastContext context) => SyncTables(target, source, context);
		public virtual void SyncTables(SqlTable target, SqlTable source, CastContext context) => ApplySyncChanges(target, source, context);
		public virtual void ApplySyncChanges(SqlTable target, SqlTable source, CastContext context) => ExecuteMerge(target, source, context);
		public virtual void ExecuteMerge(SqlTable target, SqlTable source, CastContext context) => ApplyChanges(target, source, context);
		public virtual void ApplyChanges(SqlTable target, SqlTable source, CastContext context) => throw hL("The merge operation is not supported in " + GetProviderName() + " data base.");

		// 088's MergeTablesByColumns: not supported unless a provider merges.
		public virtual void UpsertRows(SqlTable target, SqlTable source, ColumnInfo[] columns, ColumnInfo[] tableColumns, CastContext context) => ExecuteMerge(target, source, columns, tableColumns, context);
		public virtual void ExecuteMerge(SqlTable target, SqlTable source, ColumnInfo[] columns, ColumnInfo[] tableColumns, CastContext context) => throw hL("The merge operation is not supported in " + GetProviderName() + " data base.");

		// 087 CreateTempTableAs: CREATE [TEMPORARY] TABLE t AS (select).
		public virtual void CreateTempCopy(SqlTable table, string select, string groupBy, bool temporary) => CreateTempTableAs(table, select, groupBy, temporary);
		public virtual void CreateTempTableAs(SqlTable table, string select, string groupBy, bool temporary) => CreateTempTableFromQuery(table, select, groupBy, temporary);
		public virtual void CreateTempTableFromQuery(SqlTable table, string select, string groupBy, bool temporary)
		{
			string fullName = table.GetFullName();
			try
			{
				i(new SQLQuery(new SqlParser("CREATE " + (temporary ? GetTempKeyword(true) : "") + " TABLE " + fullName + " AS (" + select + ")", null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
			}
			catch (Exception ex)
			{
				throw hL("Failed to create the temp table, table: '" + fullName + "', error: " + StringUtil2.wZ(ex));
			}
		}

		// 087 DropTable: DROP TABLE [IF EXISTS] t.
		public virtual void DropTempTable(SqlTable table, bool ifExists)
		{
			try
			{
				i(new SQLQuery(new SqlParser("DROP TABLE " + (ifExists ? "IF EXISTS " : "") + table.GetFullName(), null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
			}
			catch (Exception ex)
			{
				throw hL("Failed to drop table '" + table.GetFullName() + "', error: " + StringUtil2.wZ(ex));
			}
		}

		// 087 GetDeletedRowTable: none unless a provider keeps deleted rows.
		public virtual SqlTable CreateTempTable(SqlTable table, string select, ItemList<string> keys) => null;

		// 087 GetTempTableKeyword.
		public virtual string GetTemporaryKeyword(bool temporary) => GetTempKeyword(temporary);
		public virtual string GetTempKeyword(bool temporary) => "TEMPORARY";

		// 087 BuildUpdateJoin: UPDATE t SET column = true FROM (sql) DR WHERE t.key = DR.key AND ...
		public virtual string BuildUpdateJoin(SqlTable table, string column, string select, ItemList<string> keys) => BuildUpdateWhereExists(table, column, select, keys);
		public virtual string BuildUpdateWhereExists(SqlTable table, string column, string select, ItemList<string> keys)
		{
			string fullName = table.GetFullName();
			System.Text.StringBuilder builder = new System.Text.StringBuilder("UPDATE ").Append(fullName).Append(" SET ").Append(column).Append(" = ").Append(ConvertValue(true, 3, 0)).Append(" FROM (").Append(select).Append(") DR WHERE ");
			for (int n = 0; n < keys.Count; n++)
			{
				builder.Append(n > 0 ? " AND " : "").Append(fullName).Append(".").Append(keys[n]).Append(" = DR.").Append(keys[n]);
			}
			return builder.ToString();
		}

		// 088's IsLocalDateTimeType.
		protected internal virtual bool IsTimestampNtzType(string typeName) => false;

		// No 087 slot: the text a provider appends to the identifier of a check column (SynapseProvider's is "" too).
		public virtual string GetIdentifierSuffix(bool withSchema) => "";

		// 087 QuerySysConnectionInfo: the catalog and schema connection properties that sys_options names (default
		// "catalog" and "schema"), read from sys_connection_properties.
		protected internal virtual string[] GetDefaultCatalogAndSchema() => GetCatalogAndSchemaNames();
		protected internal virtual string[] GetCatalogAndSchemaNames()
		{
			string catalogProperty = "catalog", schemaProperty = "schema";
			foreach (string[] row in ReadNameValues("select * from sys_options", "sys_options"))
			{
				if (StringUtil2.kC(row[0], "CatalogProperty")) catalogProperty = StringUtil2.kq(row[1], catalogProperty);
				if (StringUtil2.kC(row[0], "SchemaProperty")) schemaProperty = StringUtil2.kq(row[1], schemaProperty);
			}
			string[] result = new string[2];
			foreach (string[] row in ReadNameValues("select * from sys_connection_properties", "sys_connection_properties"))
			{
				if (StringUtil2.kC(row[0], catalogProperty)) result[0] = StringUtil2.kq(row[1], null);
				else if (StringUtil2.kC(row[0], schemaProperty)) result[1] = StringUtil2.kq(row[1], null);
			}
			return result;
		}

		// The Name and Value columns of a sys_ table.
		private ItemList<string[]> ReadNameValues(string query, string table)
		{
			ItemList<string[]> rows = new ItemList<string[]>();
			try
			{
				using (DbCommand command = j().CreateCommand())
				{
					command.CommandText = query;
					using (DbDataReader reader = command.ExecuteReader())
					{
						while (reader.Read()) rows.Add(new[] { reader["Name"].ToString(), reader["Value"].ToString() });
					}
				}
			}
			catch (Exception ex)
			{
				Y("Failed to get the " + table + " info, error message: " + StringUtil2.wZ(ex), 3);
				throw;
			}
			return rows;
		}

		// 087 GetSysConnectionInfo: the default catalog and schema when the settings include them (t), else none.
		protected internal virtual string[] GetSupportedFeatures() => LO().t ? GetDefaultCatalogAndSchema() : new string[2];

		// 087 CreateDialect (abstract there): the last names of the GetConnectionTarget chain (src/DataAccessBase.cs), which SqliteDataAccess,
		// PostgreSqlProvider and AlloyDBDataAccess override.
		protected internal virtual ConnectionTarget CreateConnection(string provider, string connectionString, VariableDictionary<string, string> properties) => GetProviderInfo(provider, connectionString, properties);
		protected internal virtual ConnectionTarget GetProviderInfo(string provider, string connectionString, VariableDictionary<string, string> properties) => throw new NotSupportedException(GetType().Name + " makes no dialect.");

		// 087 BuildConnectionString (abstract there).
		protected internal virtual string BuildConnectionString(VariableDictionary<string, string> properties) => throw new NotSupportedException(GetType().Name + " builds no connection string.");

		// No 087 slot: the server product's name (PostgreSQL, Redshift, MySQL); the provider name unless a subclass knows it.
		public virtual string GetProductName() => GetDatabaseProductName();
		public virtual string GetDatabaseProductName() => GetProviderName();

		// 087 CreateCacheStatement: no change reader unless a provider has one.
		public virtual ISyncHandler GetSyncHandler(bool customQueryTable, bool autoGenerateKey, bool logLastInsertedRowKey) => null;
		public virtual ChangeTracker GetChangeTracker(bool customQueryTable, bool autoGenerateKey, bool logLastInsertedRowKey) => null;

		// 087 TruncateTableName: the name cut to L (see Id).
		public virtual SqlTable ResolveTableAlias(SqlTable table, bool temporary) => ResetTableAlias(table, temporary);
		public virtual SqlTable ResetTableAlias(SqlTable table, bool temporary) => L > 0 && table.GetName().Length > L ? Id(table, L) : table;

		// 087 LockTables, UnlockTables.
		public virtual void LockTables(ItemList<SqlTable> tables, int lockType) => throw hL("Locking tables is not supported.");
		public virtual void UnlockTables() => throw hL("Unlocking tables is not supported.");

		// 087 PrepareUpsertCommand, SetUpsertParameters: not supported unless a provider upserts.
		public virtual DbCommand CreateReplaceCommand(SqlTable table, ColumnInfo[] columns, int[] mapping, out DataTable values) => throw hL("'Prepare Upsert Statement' operation is not supported in '" + GetProviderName() + "' database.");
		public virtual void AddRow(DataTable values, object[] row) => throw hL("'Set Upsert Statement Parameters' operation is not supported in '" + GetProviderName() + "' database.");

		// 087 CreateDataAdapter: an adapter of the connection's provider factory.
		protected internal virtual DbDataAdapter GetDataAdapter()
		{
			DbProviderFactory factory = anr == null ? null : DbProviderFactories.GetFactory(anr);
			if (factory == null) throw hL("Getting the DbProviderFactory is failed.");
			return factory.CreateDataAdapter();
		}

		// 087 GetCatalogs, GetSchemas (none), GetPrimaryKeys, GetForeignKeys (empty); GetProcedures, GetFunctions and
		// GetFunctionParameters give none here (087 reads the ADO.NET Procedures schema; every 090 subclass gives its own).
		public virtual CatalogInfo[] GetCatalogs() => null;
		public virtual SchemaInfo[] GetSchemas(string catalog) => null;
		public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) => new PrimaryKeyInfo[0];
		public virtual ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) => new ForeignKeyInfo[0];
		public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure) => new SpInfo[0];
		public virtual SpInfo[] GetFunctions(string catalog, string schema, string function) => new SpInfo[0];
		public virtual SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function) => new SpParameterInfo[0];

		// 087 GetCatalogName2, GetProcedureCatalog and ReadProcedureParameterInfo over the wrapper RedshiftMetadataConnector reads.
		protected internal virtual string GetDefaultCatalog(DataReaderWrapper reader) => GetCatalogName(reader);
		protected internal virtual string GetDefaultSchema(DataReaderWrapper reader) => GetDatabaseName(reader);
		protected internal virtual SpParameterInfo CreateProcedureParameter(DataReaderWrapper reader, string catalog, string schema, string procedure) => ReadProcedureParameterInfo(reader, catalog, schema, procedure);

		// 087 PrepareQuery: no prepared result unless a provider prepares.
		public virtual PreparedResult PrepareQuery(IDataStatement statement) => null;

		// No 087 slot (RedshiftMetadataConnector): the text cut to maxBytes of UTF-8 at a character boundary; truncated[0] tells whether it was cut.
		public virtual string TruncateUtf8(string value, int maxBytes, bool[] truncated)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
			truncated[0] = bytes.Length > maxBytes;
			if (!truncated[0]) return value;
			int end = maxBytes;
			while (end > 0 && (bytes[end] & 0xC0) == 0x80) end--;
			return System.Text.Encoding.UTF8.GetString(bytes, 0, end);
		}
	}
}
