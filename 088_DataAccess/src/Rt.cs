using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Vertica over its own ADO.NET provider (Vertica.Data.VerticaClient), which ConnectionFactory makes when Rt.f(providerName)
	/// holds: 087's VerticaMetadataProvider, at the same place of 087's DataAccessFactory (after Synapse, before SQL Anywhere).
	/// Held here are the members that make it that back-end: the name check, the provider, its quoting, the catalog and schema
	/// queries and the names they read; the metadata readers are the base's.
	/// </summary>
	internal class Rt : RealDbDataAccess
	{
		public Rt(IDataConnection connection) : base(connection)
		{
		}

		// 087's VerticaMetadataProvider.IsVerticaProvider
		public static bool f(string providerName)
		{
			return !StringUtil.IsNullOrEmpty(providerName) && StringUtil.EqualsIgnoreCase(providerName, "Vertica.Data.VerticaClient");
		}

		// 087's VerticaMetadataProvider.GetCatalogs
		public override CatalogInfo[] GetCatalogs()
		{
			EnsureConnected();
			Log("Invoking getCatalogs()", verboseLogLevel);
			return ReadCatalogs(ExecuteSimpleQuery("SELECT DBNAME() AS TABLE_CAT", null));
		}

		// 087's VerticaMetadataProvider.GetSchemas; the catalog column is DBNAME(), the database its GetCatalogs reports,
		// where the twin writes the connected database's name into the text
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			EnsureConnected();
			Log("Invoking getSchemas(" + catalog + ")", verboseLogLevel);
			return ReadSchemas(ExecuteSimpleQuery("SELECT DBNAME() AS TABLE_CAT, schema_name AS TABLE_SCHEM FROM v_catalog.schemata ORDER BY schema_name", null), catalog);
		}

		// 087's VerticaMetadataProvider.GetCatalogName2
		protected internal override string GetCatalogName2(TableReader reader)
		{
			return reader.GetString("TABLE_CAT");
		}

		// 087's VerticaMetadataProvider.GetSchemaName2
		protected internal override string GetSchemaName2(TableReader reader)
		{
			return reader.GetString("TABLE_SCHEM");
		}

		// 087's VerticaMetadataProvider.GetProviderName
		public override string ProviderName()
		{
			return "Vertica";
		}

		// 087's VerticaMetadataProvider.BuildConnectionString: none of its own
		protected internal override string BuildConnectionString(KeyValueMap<string, string> properties)
		{
			return null;
		}

		// 087's VerticaMetadataProvider.CreateDialect
		protected internal override AssemblyLoader CreateDialect(string name, string connectionString, KeyValueMap<string, string> properties)
		{
			return AssemblyLoader.Load("Vertica.Data.VerticaClient");
		}

		// 087's VerticaMetadataProvider.CreateQueryModifier: catalog and schema names only
		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			return new NameAndTypeNormalizer(this, true, true);
		}

		// 087's VerticaMetadataProvider.CreateRebuildOptions: double-quoted names, ? parameters
		public override RebuildOptions CreateRebuildOptions()
		{
			return new RebuildOptions("\"{0}\"", "?", true, false, true, false, false);
		}
	}
}
