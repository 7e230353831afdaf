// Out of the build (the csproj removes it; it declares no member). The subclasses of DataAccessBase (CsvDataAccess,
// SqliteDataAccess, MySqlDataAccess, PostgreSqlProvider with AlloyDBDataAccess, RedshiftMetadataConnector; CdsDataAccess,
// DatabricksDataAccess, SnowflakeDataProvider, SybaseProvider, SynapseProvider and TeradataProvider on DataAccessBase4) find
// their base members in DataAccessBase.Slots.cs, with the roles that 087's readable twin SqlFunctions/RealDbDataAccessBase.cs settles.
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
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace OAuthClient
{
	internal abstract partial class DataAccessBase
	{
	}
}
