/*
 * Serves MariaDB by loading its provider assembly and handing dialect and SQL-modifier work to a
 * MySqlDataAccess, which is built with that assembly and set as parent.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	class MariaDBAccess : RealDbDataAccess
	{
		private MySqlDataAccess _delegator;
		public MariaDBAccess(IDataConnection connection) : base(connection)
		{
			if (_delegator == null)
			{
				AssemblyLoader assembly;
				// A failed load is rethrown with a MariaDB message and the original as the inner
				// exception, so the object is never built without its delegator.
				try
				{
					assembly = AssemblyLoader.Load("System.Data.CData.MariaDB");
				}
				catch (System.Exception e)
				{
					throw new System.Exception("[MariaDB] Creating CDATAMariaDBDataAccess is failed.", e);
				}
				_delegator = new MySqlDataAccess(connection, "MariaDB", assembly);
				SetParent(_delegator);
			}
		}

		public override ProviderCapabilities GetCache()
		{
			// Each call stores the base cache in the capabilities field and forces lowercase
			// parameter names.
			capabilities = base.GetCache();
			capabilities.isUseLowerParamName = true;
			return capabilities;
		}

		public override string GetServerName()
		{
			return "CDATAMariaDBDataAccess";
		}

		public override string ProviderName()
		{
			return "MariaDB";
		}

		protected internal override AssemblyLoader CreateDialect(string connectionString, string connectionType, KeyValueMap<string, string> providerInfo)
		{
			// The arguments are ignored, and the same assembly name is loaded on every call.
			return AssemblyLoader.Load("System.Data.CData.MariaDB");
		}

		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			return _delegator.CreateSqlModifier();
		}

		protected internal override string BuildConnectionString(KeyValueMap<string, string> info)
		{
			// This always throws, so connection strings cannot be built through this class.
			throw new ProviderException("MariaDB", "The DorneVex could not invoked this method.");
		}

		public static bool MatchesProviderName(string connectionString)
		{
			return !StringUtil.IsNullOrEmpty(connectionString) && (StringUtil.ContainsIgnoreCase(connectionString, "mariadb") || StringUtil.ContainsIgnoreCase(connectionString, "System.Data.CData.MariaDB"));
		}
	}
}
