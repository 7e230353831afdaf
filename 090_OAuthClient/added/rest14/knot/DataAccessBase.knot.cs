// Trial only (out of the build, see the csproj's OutOfBuild group): the slots of DataAccessBase that its out-of-build
// subclasses (CsvDataAccess, SqliteDataAccess, MySqlDataAccess, PostgreSqlProvider with AlloyDBDataAccess,
// RedshiftMetadataConnector; DatabricksDataAccess, SnowflakeDataProvider, SynapseProvider and TeradataProvider on
// DataAccessBase4) override and that added/rest15a and added/rest15c do not hold yet, each slot once under one name, the others' names
// chained to it. The role of each slot is settled by 087's readable twin SqlFunctions/RealDbDataAccessBase.cs and its
// subclasses, named in each comment. No body here does the work. In the build since rest15a (added/rest15a/): the
// settings (ConnectionSettings7, GetDefaultSettings ... GetConnectionSettings), the provider name (GetProviderName/
// ProviderName, GetDataAccessName), the opening and closing of the connection (Connect, ConfigureSession, Disconnect,
// GetConnectionTarget/GetProviderType/CreateProviderName, ConnectionTarget), the log (N, a, UA), hh, hL, the query
// modifier (ConnectionOptions2, QueryVisitor, CreateKeyFilter ... CreateQueryVisitor, amr), the rebuild options
// (GetRebuildOptions/CreateRebuildOptions, BuildOptions), the type mappings (TypeMapping, BuildTypeRegistry ...
// BuildDataTypes), DataAccessBase4 (087's ReplicationDataAccess) and IsUnsignedIntegerType. In the build since rest15c
// (added/rest15c/): ChangeTracker, ISyncHandler, RecordReader (087's DataRowCursor), the statements (Us, Y, CreateStatement,
// ExecuteQuery with RenderStatement ... ConvertStatementToSql, BuildTableName, SetCommandTimeout, AddCommandParameter,
// GetIdentifierPrefix, MapDbType, ConvertValue/ConvertReaderValue, GetLastInsertIdQuery ... BuildMaxValueQuery,
// FormatQuery and the stored-procedure calls), the result sets (DataReaderResultSet with ReadValue/ReadCustomValue,
// GetMetaInfos ... ReadColumnMetadata and GetNativeTypeCode ... GetDataTypeCode; MultipleResultSet3), the metadata
// (GetColumns, GetTables, GetProcedureParameters, GetCatalogName/GetSchemaName, GetDatabaseName), V, M and hQ;
// GetDefaultCatalog/GetDefaultSchema stay here unchained, for RedshiftMetadataConnector.
// The short names the subclasses call on the base, as their 087 twins call them line for line:
//   Us EnsureConnected; Y(message, level) LogQuery; UA GetUserConnectionId; hL CreateException;
//   amf DebugLogLevel, T InfoLogLevel, ame ErrorLogLevel;
//   hh GetConnectionProperty; amo DataConnection; anr Connection (the DbConnection); anp the dialect (087's
//   SqlDialect field, a ConnectionTarget); BuildOptions RebuildOptions; d Capabilities; amr QueryModifier;
//   L MaxIdentifierLength ("tablenamemaxsize"); hy NormalizeIdentifier; Id TruncateTable; B GetHashSuffix;
//   i(query, parameters, behavior) ExecuteNonQuery (O the same with a log level and a flag); H(sql, parameters)
//   ExecuteSimpleQuery (a RecordReader); r ReadSchemas, f ReadProcedures, x/P/o ReadEvdeFenColumns/PrimaryKeys/
//   ForeignKeys (the sys_* tables), hI the schemas of sys_schemas; JO BuildTableName; hQ QuoteIdentifier;
//   mI DropTable; X CreateTempTableAs;
//   V(value, default) ToInt32OrDefault, M(value, default) ToBoolOrDefault; hj GetTypeNameByCode; Iq ReadTimeValue,
//   amp StoreGmtDateTime, a(reader, index, amp) ReadDateTimeValue; amj/amk the lock kinds (087 aki/akj);
//   hm/F SqliteDataAccess's primary/foreign key readers (087's SqliteDatabaseProvider.ReadSqlitePrimaryKeys/
//   ReadSqliteForeignKeys); bek.E 087's SqliteConnectionFactory.H (the SQLite ADO.NET factory).
// A trial of the out-files with this file shows their bodies' calls on the base, CastContext (087's ParseOptions)
// and types no part holds (XDe, beZ, FullSyncHandler, ...). In the build since rest15d (added/rest15d/): ReplicationBase, ReplicationResult and TableReplicator with its helpers.
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace OAuthClient
{
	// 087's DataRowCursor (RecordReader, in the build) in RedshiftMetadataConnector.GetDefaultCatalog/GetDefaultSchema/CreateProcedureParameter.
	internal class DataReaderWrapper : RecordReader { public DataReaderWrapper(DataTable table) : base(table) { } }

	internal abstract partial class DataAccessBase
	{
		// The server product ("PostgreSQL", "Redshift", MySqlDataAccess's productName).
		public virtual string GetProductName() => GetDatabaseProductName();
		public virtual string GetDatabaseProductName() => default;

		// 087 GetSysConnectionInfo.
		protected internal virtual string[] GetSupportedFeatures() => default;

		// 087 CreateDialect(provider, connection string, properties).
		protected internal virtual ProviderInfo CreateConnection(string provider, string connectionString, VariableDictionary<string, string> properties) => GetProviderInfo(provider, connectionString, properties);
		protected internal virtual ProviderInfo GetProviderInfo(string provider, string connectionString, VariableDictionary<string, string> properties) => default;

		// 087 BuildConnectionString.
		protected internal virtual string BuildConnectionString(VariableDictionary<string, string> properties) => default;

		// 087 CreateCacheStatement.
		public virtual ISyncHandler GetSyncHandler(bool customQueryTable, bool autoGenerateKey, bool logLastInsertedRowKey) => default;
		public virtual ChangeTracker GetChangeTracker(bool customQueryTable, bool autoGenerateKey, bool logLastInsertedRowKey) => default;

		// 087 DropTable, GetDeletedRowTable (DatabricksDataAccess's CreateTempTable of three arguments).

		// 087 TruncateTableName.
		public virtual SqlTable ResolveTableAlias(SqlTable table, bool temporary) => ResetTableAlias(table, temporary);
		public virtual SqlTable ResetTableAlias(SqlTable table, bool temporary) => default;

		// 087 GetTempTableKeyword, BuildUpdateJoin, LockTables, UnlockTables.
		public virtual void LockTables(ItemList<SqlTable> tables, int lockType) { }
		public virtual void UnlockTables() { }

		// 087 PrepareUpsertCommand, SetUpsertParameters, CreateDataAdapter.
		public virtual DbCommand CreateReplaceCommand(SqlTable table, ColumnInfo[] columns, int[] mapping, out DataTable values) { values = null; return null; }
		public virtual void AddRow(DataTable values, object[] row) { }
		protected internal virtual DbDataAdapter GetDataAdapter() => default;

		// The metadata: 087's public GetCatalogs ... GetProcedureParameters (GetColumns without the column filter there);
		// the protected GetTables(catalog, schema, bool) is 087's ReadTableInfos.
		public virtual CatalogInfo[] GetCatalogs() => default;
		public virtual SchemaInfo[] GetSchemas(string catalog) => default;
		public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) => default;
		public virtual ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) => default;
		public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table) => default;
		public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure) => default;
		public virtual SpInfo[] GetFunctions(string catalog, string schema, string function) => default;
		public virtual SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function) => default;

		// 087 GetCatalogName2, GetSchemaName2, GetProcedureCatalog (RedshiftMetadataConnector's GetDefaultSchema, PostgreSqlProvider's GetDatabaseName: both give the database name as 087's twins' GetProcedureCatalog do), ReadProcedureParameterInfo, GetDefaultCatalogAndSchema.
		protected internal virtual string GetDefaultCatalog(DataReaderWrapper reader) => default;
		protected internal virtual string GetDefaultSchema(DataReaderWrapper reader) => default;
		protected internal virtual SpParameterInfo CreateProcedureParameter(DataReaderWrapper reader, string catalog, string schema, string procedure) => default;

		// The statement: 087's PrepareQuery/ExecuteQuery, CommitTransaction, SetCommandTimeout,
		// AddParameter, RewriteStoredProcedureText; 087's BuildStatementText (RedshiftMetadataConnector's RenderStatement, DatabricksDataAccess's and SnowflakeDataProvider's RewriteStatement, TeradataProvider's ConvertStatementToSql).
		public virtual PreparedResult PrepareQuery(IDataStatement statement) => default;


		// 087 GetParameterName2.

		// The values: 087 ConvertValue, ReadDataValue, MapDbType, GetTypeCodeByName, ReadSchemaMetaInfo.

		// 088's IsLocalDateTimeType (SnowflakeDataProvider); SynapseProvider's identifier suffix ("") has no twin slot.

		// RedshiftMetadataConnector's cut of a text to a byte length in UTF-8 (no 087 slot).
		public virtual string TruncateUtf8(string value, int maxBytes, bool[] truncated) => default;

	}
}
