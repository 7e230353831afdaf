using EvdeFen.Sql;

namespace DataAccess
{
	internal static partial class AppConfig
	{
		// ProviderConnection.CreateDataAccessFor without a configured type: the connection's data access, layered as 087's
		// ConfigHost.O and 090's DataAccessFactory.CreateDataAccess layer it: the scripts (RelationalDataAccess, 087's
		// MetadataConnection), the query engine for enhanced SQL (DataAccessBase3), the wrapper outside (SqlDataAccess).
		public static IDataAccess V(IDataConnection connection, DataAccessOptions options)
		{
			IDataAccess access = new RelationalDataAccess(connection, null);
			if (options == DataAccessOptions.EnhancedQuery)
			{
				access = new DataAccessBase3(connection, access);
			}
			return new SqlDataAccess(connection, access);
		}
	}
}
