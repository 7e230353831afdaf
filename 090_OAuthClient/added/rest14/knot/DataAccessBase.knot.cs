// Out of the build (see the csproj's OutOfBuild group); it holds no slot (all are in
// added/rest15d/DataAccessBase.Slots.cs with 087's base bodies). It maps the slots of DataAccessBase that its out-of-build
// subclasses (CsvDataAccess, SqliteDataAccess, MySqlDataAccess, PostgreSqlProvider with AlloyDBDataAccess,
// RedshiftMetadataConnector; DatabricksDataAccess, SnowflakeDataProvider, SynapseProvider and TeradataProvider on
// DataAccessBase4) override, each slot once under one name, the others' names
// chained to it. The role of each slot is settled by 087's readable twin SqlFunctions/RealDbDataAccessBase.cs and its
// subclasses, named in each comment. No body here does the work. In added/rest15a/: the
// settings (ConnectionSettings7, GetDefaultSettings ... GetConnectionSettings), the provider name (GetProviderName/
// ProviderName, GetDataAccessName), the opening and closing of the connection (Connect, ConfigureSession, Disconnect,
// GetConnectionTarget/GetProviderType/CreateProviderName, ConnectionTarget), the log (N, a, UA), hh, hL, the query
// modifier (ConnectionOptions2, QueryVisitor, CreateKeyFilter ... CreateQueryVisitor, amr), the rebuild options
// (GetRebuildOptions/CreateRebuildOptions, BuildOptions), the type mappings (TypeMapping, BuildTypeRegistry ...
// BuildDataTypes), DataAccessBase4 (087's ReplicationDataAccess) and IsUnsignedIntegerType. In
// added/rest15c/: ChangeTracker, ISyncHandler, RecordReader (087's DataRowCursor), the statements (Us, Y, CreateStatement,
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
//   ReadSqliteForeignKeys); SqliteConnectionFactory.E 087's SqliteConnectionFactory.H (the SQLite ADO.NET factory).
// A trial of the out-files with this file shows their bodies' calls on the base, CastContext (087's ParseOptions)
// and types no part holds (XDe, IDataTypeNameReader, FullSyncHandler, ...). In added/rest15d/: ReplicationBase, ReplicationResult and TableReplicator with its helpers.
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace OAuthClient
{
	internal abstract partial class DataAccessBase
	{
		// All slots are in added/rest15d/DataAccessBase.Slots.cs.
	}
}
