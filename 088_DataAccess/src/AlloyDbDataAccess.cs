using EvdeFen.Sql;
namespace DataAccess
{
	/**
	 * <summary>Data access implementation for <b>CData</b> <b>AlloyDB</b> <b>.NET</b> data provider.</summary>
	 */
	internal class AlloyDbDataAccess : PostgreSqlDataAccess
	{
		/**
		 * <summary>Initializes a new instance with the specified IDataConnection.</summary>
		 *
		 * @param connection An IDataConnection that represents the connection.
		 */
		public AlloyDbDataAccess(IDataConnection connection) : base(connection)
		{
		}

		/**
		 * <summary>Creates the dialect for the target provider.</summary>
		 * 
		 * @param name       The name of the value.
		 * @param value      The value.
		 * @param properties The additional properties.
		 */
		protected internal override AssemblyLoader CreateDialect(string name, string value, KeyValueMap<string, string> properties)
		{
			// The dialect is always this provider's loader; name, value and properties are not
			// consulted.
			AssemblyLoader loader = AssemblyLoader.Y("System.Data.CData.AlloyDB");
			return loader;
		}

		/**
		 * <summary>Returns the name of the provider.</summary>
		 *
		 * @return The name of the provider.
		 */
		public override string ProviderName()
		{
			return "System.Data.CData.AlloyDB";
		}

		/*
		 * Checks if the target server is of the given type.
		 */
		public static bool IsAlloyDbName(string type)
		{
			// Matches either the short server type or the full provider name; null or empty input
			// is never a match.
			return !StringUtil.IsNullOrEmpty(type) && (StringUtil.IL(type, "alloydb") || StringUtil.IL(type, "System.Data.CData.AlloyDB"));
		}

		/**
		 * <summary>The UI controls that correspond to this DataAccess.</summary>
		 *
		 * @return The name of UI controls that corresponds to this DataAccess.
		 */
		public override string GetServerName()
		{
			return "CDATAAlloyDBDataAccess";
		}
	}
}
