using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// DB2 over IBM's own ADO.NET provider (IBM.Data.DB2), which ConnectionFactory makes when Ml.w(providerName) holds: 087's
	/// Db2MetadataAdapter, at the same place of 087's DataAccessFactory (right after the CData DB2 back-end, 088's
	/// Db2Provider). Held here are the members that make it that back-end: the name check, the provider, its connection string,
	/// the INDEXOF rewrite, its capabilities and the single catalog named after the connected database; 088's base already
	/// reads the identifier-case properties as the twin's CreateRebuildOptions does, and the metadata readers are the base's.
	/// </summary>
	internal class Ml : RealDbDataAccess
	{
		// 087's Db2MetadataAdapter.catalogName: the connected database, set when the connection is the default one
		private string catalogName;

		public Ml(IDataConnection connection) : base(connection)
		{
		}

		// 087's Db2MetadataAdapter.IsDb2ProviderName
		public static bool w(string providerName)
		{
			return !StringUtil.IsNullOrEmpty(providerName) && (StringUtil.EqualsIgnoreCase(providerName, "db2") || StringUtil.EqualsIgnoreCase(providerName, "IBM.Data.DB2"));
		}

		// 087's Db2MetadataAdapter.ConfigureSettings, built once; its two settings under the names 088's Db2Provider gives the
		// same two of 087's Db2DataContext (SupportedTypes -> CatalogProperties, IsReadOnly -> SupportsAlter)
		public override ProviderCapabilities GetCache()
		{
			if (capabilities == null)
			{
				capabilities = base.GetCache();
				capabilities.CatalogProperties = new string[] { "database", "server" };
				capabilities.SupportsAlter = true;
			}
			return capabilities;
		}

		// 087's Db2MetadataAdapter.GetCatalogs: the connected database is the one catalog
		public override CatalogInfo[] GetCatalogs()
		{
			EnsureConnected();
			Log("Invoking getCatalogs()", verboseLogLevel);
			Log("Single Catalog:" + catalogName, verboseLogLevel);
			return new CatalogInfo[] { new CatalogInfo(catalogName, null) };
		}

		// 087's Db2MetadataAdapter.GetSchemas: the provider's Schemas collection, empty for any other catalog
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			EnsureConnected();
			catalog = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ax(catalog) : catalog;
			Log("Invoking getSchemas(" + catalog + ")", verboseLogLevel);
			if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, catalogName))
			{
				return new SchemaInfo[0];
			}
			DataTable rows = dbConnection.GetSchema("Schemas");
			SchemaInfo[] schemas = new SchemaInfo[rows.Rows.Count];
			for (int i = 0; i < rows.Rows.Count; i++)
			{
				schemas[i] = new SchemaInfo(catalogName, rows.Rows[i]["TABLE_SCHEMA"] as string, null);
			}
			Log("Success getSchemas. SchemaCount:" + schemas.Length, verboseLogLevel);
			return schemas;
		}

		// 087's Db2MetadataAdapter.OpenConnection (its IsDefaultConnection is 088's shouldOpen)
		protected internal override void OpenConnection(bool open)
		{
			base.OpenConnection(open);
			if (shouldOpen)
			{
				catalogName = dbConnection.Database;
			}
		}

		// 087's Db2MetadataAdapter.GetProviderName
		public override string ProviderName()
		{
			return "DB2";
		}

		// 087's Db2MetadataAdapter.CreateDialect
		protected internal override AssemblyLoader CreateDialect(string name, string connectionString, KeyValueMap<string, string> properties)
		{
			return AssemblyLoader.Load("IBM.Data.DB2");
		}

		// 087's Db2MetadataAdapter.CreateQueryModifier: INDEXOF becomes LOCATE - 1, the rewrite 088's Db2Provider has
		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			return new Db2Provider.IndexOfRewriter(this, true, true);
		}

		// 087's Db2MetadataAdapter.BuildConnectionString: server and port required, joined as host:port
		protected internal override string BuildConnectionString(KeyValueMap<string, string> properties)
		{
			TextBuffer text = new TextBuffer();
			string server = properties.Get("server");
			if (server == null || server.Length <= 0)
			{
				throw new ProviderException("DB2", "You must provide a server to connect.");
			}
			text.Append("Server=").Append(server).Append(":");
			string port = properties.Get("port");
			if (port == null || port.Length <= 0)
			{
				throw new ProviderException("DB2", "To connect please provide a value for port.");
			}
			text.Append(port).Append(";");
			string database = properties.Get("database");
			if (database != null && database.Length > 0)
			{
				text.Append("Database=").Append(database).Append(";");
			}
			string user = properties.Get("user");
			if (user != null && user.Length > 0)
			{
				text.Append("UID=").Append(user).Append(";");
			}
			string password = properties.Get("password");
			if (password != null && password.Length > 0)
			{
				text.Append("PWD=").Append(password).Append(";");
			}
			return text.ToString();
		}
	}
}
