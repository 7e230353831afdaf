namespace SqlFunctions
{
	/// <summary>The connection string builder given to a pool (SetBuilder, the only member of 087 that takes one), under the
	/// name AdoConnectionBase.Open calls after opening (innerConnection.v().f(ConnString)).</summary>
	internal static class ConnectionPoolNames
	{
		public static void f(this ConnectionPool pool, System.Data.Common.DbConnectionStringBuilder builder) { pool.SetBuilder(builder); }
	}
}
