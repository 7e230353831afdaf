/*
 * Wraps a MySqlDataAccess built on the "System.Data.CData.MariaDB" provider and sets it as parent,
 * so MariaDB access reuses the MySQL logic. If the provider lookup fails, construction throws an
 * Exception that wraps the cause. Query modifiers come from the MySQL instance, and
 * BuildConnectionString always throws. CreateException returns true for provider names containing
 * "mariadb" or the full CData id, ignoring case.
 */
using System;
using System.Data.Common;


using EvdeFen.Sql;


namespace SqlFunctions {
	internal class MariaDbDataAccess : RealDbDataAccessBase {
		private MySqlDataAccess mySqlAccess;

		public MariaDbDataAccess(IDataConnection connection) : base(connection) {
			if (mySqlAccess == null) {
				DataProvider provider;
				try {
					provider = DataProvider.GetProvider("System.Data.CData.MariaDB");
				} catch (Exception ex) {
					throw new Exception("[MariaDB] Creating CDATAMariaDBDataAccess is failed.", ex);
				}
				mySqlAccess = new MySqlDataAccess(connection, "MariaDB", provider);
				SetParent(mySqlAccess);
			}
		}

		protected internal override string GetProviderName() {
			return "MariaDB";
		}

		protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties) {
			return DataProvider.GetProvider("System.Data.CData.MariaDB");
		}

		protected internal override CatalogSchemaModifier CreateQueryModifier() {
			return mySqlAccess.CreateQueryModifier();
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
			throw new ProviderException("MariaDB", "The CDatMariaDB could not invoked this method.");
		}

		public static bool CreateException(string providerName) {
			return !StringUtil2.IsNullOrEmpty(providerName) && (StringUtil2.ContainsIgnoreCase(providerName, "mariadb") || StringUtil2.ContainsIgnoreCase(providerName, "System.Data.CData.MariaDB"));
		}
	}

}
