/*
 * Answers metadata and query calls from public fields the caller fills in (Columns, Tables,
 * Result, ResultSets) instead of contacting a database, and records calls to DiagnosticLog.
 * Instances are cached in a static table under a lowercased name, so a connection whose connection
 * string carries a mockname pair reuses the same instance and the data set on it. Connect does
 * nothing, and CancelQuery logs before deferring to the base class.
 */
using System;

namespace SqlFunctions {
internal class MockMetaDataProvider : RealDbDataAccessBase
{
	public static MockMetaDataProvider GetOrCreate(string name)
	{
		// Lookup keys are lowercased, so "Orders" and "ORDERS" share one instance, while MockName
		// keeps the casing of the first caller.
		string lowerName = name.ToLower();
		if (Instances.ContainsKey(lowerName))
		{
			return Instances.Get(lowerName);
		}
		MockMetaDataProvider provider =
		 new MockMetaDataProvider
		 (null);
		provider.MockName = name;
		Instances.Put(name.ToLower(), provider);
		return provider;
	}
	public static MockMetaDataProvider GetOrCreateForConnection(EvdeFen.Sql.IDataConnection connection)
	{
		string name = ReadMockName(connection).ToLower();
		MockMetaDataProvider provider = GetOrCreate(name);
		if (provider == null)
		{
			provider = new MockMetaDataProvider
		 (connection);
			provider.MockName = name;
			Instances.Put(name.ToLower(), provider);
		}
		// Rebinds the cached instance to the latest connection on every call, so the instance
		// always uses the most recent connection passed in.
		provider.DataConnection = connection;
		return provider;
	}
	private string MockName;
	public ValidationResult Result;
	public EvdeFen.Sql.ColumnInfo[] Columns;
	public EvdeFen.Sql.TableInfo[] Tables;
	public TypedHashtable<string, EvdeFen.Sql.IResultSet> ResultSets = new TypedHashtable<string, EvdeFen.Sql.IResultSet>();
	public ProviderOptions KeywordCatalog;
	protected internal MockMetaDataProvider(EvdeFen.Sql.IDataConnection connection) : base(connection)
	{
		// ConfigureSettings returns this same object, so changes a caller makes to it persist
		// across calls.
		KeywordCatalog = new ProviderOptions();
		KeywordCatalog.ExcludedColumns = new string[] {
	"CREATE",
	"ALTER",
	"DROP",
	"INSERT",
	"UPDATE",
	"DELETE",
	"MERGE",
	"BULKINSERT",
	"BULKUPDATE",
	"BULKDELETE",
	"ORDERBY",
	"LIMIT"
	};
	}
	public override void Connect()
	{
	}
	public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
	{
		DiagnosticLog.Log("getColumns", new object[] { catalog, schema, table });
		// Returns the preset array whatever the arguments are; the arguments are only logged.
		return Columns;
	}
	public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
	{
		return this.Tables;
	}
	public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int maxRows)
	{
		string query = statement.GetQuery().GetQuery().GetOriginal();
		DiagnosticLog.Log("executeQuery", new object[] {
	statement.GetQuery().GetQuery().GetOriginal(),
	parameters
	});
		// Results are keyed by the exact original query text; a query with no entry gets null, and
		// maxRows and the parameters play no part in the lookup.
		if (ResultSets.ContainsKey(query))
		{
			return ResultSets.Get(query);
		}
		return null;
	}
	protected internal override string GetProviderName()
	{
		return "TestDataAccess";
	}
	protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
	{
		return null;
	}
	protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties)
	{
		return null;
	}
	protected internal override CatalogSchemaModifier CreateQueryModifier()
	{
		return null;
	}
	public override ProviderOptions ConfigureSettings()
	{
		return KeywordCatalog;
	}
	public override ValidationResult ApplyColumnTypeChanges(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, ParseOptions options)
	{
		// Reads the result set through to its end, then returns the preset Result.
		while (resultSet.Next())
		{
		}
		return Result;
	}
	public override void CancelQuery(EvdeFen.Sql.IDataStatement statement)
	{
		DiagnosticLog.Log("cancelQuery", new object[] { statement.GetQuery().GetQuery().GetOriginal() });
		base.CancelQuery(statement);
	}
	public static bool IsTestConnection(string providerName)
	{
		return !StringUtil2.ge(providerName) && StringUtil2.cF(providerName, "test");
	}
	private static string ReadMockName(EvdeFen.Sql.IDataConnection connection)
	{
		string
		 name = null;
		try
		{
			// Walks every key/value pair of the connectionstring property; when several mockname
			// pairs appear, the last one wins.
			ConnectionStringParser parser = new ConnectionStringParser(connection.GetConnectionProperty("connectionstring"));
			IdentifierParts pair;
			while ((pair = parser.ParseNextPair()) != null)
			{
				if (StringUtil2.ch("mockname", pair.SchemaName))
				{
					name = pair.TableName.ToLower();
				}
			}
		}
		catch (System.Exception)
		{
		}
		return name;
	}
	/// <summary>
	/// Shared by every caller in the process and keyed by lowercased mock name.
	/// </summary>
	private static TypedHashtable<string, MockMetaDataProvider> Instances = new TypedHashtable<string, MockMetaDataProvider>();
}}
