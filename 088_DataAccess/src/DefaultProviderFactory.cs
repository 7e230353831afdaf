namespace DataAccess
{
	/// <summary>
	/// The ODBC descriptor that SqlServerOdbcMetadata's CreateDialect makes (087's OdbcProvider in SqlServerMetaDataProvider,
	/// the provider "System.Data.Odbc"): 088 holds no SQL Server-typed descriptor, so it is the configured one, ConfiguredNamedDialect, that
	/// AssemblyLoader.Load gives for that name.
	/// </summary>
	internal sealed class DefaultProviderFactory : ConfiguredNamedDialect
	{
		public DefaultProviderFactory() : base("System.Data.Odbc")
		{
		}
	}

	internal abstract partial class RealDbDataAccess
	{
		// MySqlDataAccess's LogFormat of a level, a log module and a format (WriteLog's shape, as i and LogMessage)
		protected internal void LogFormat(int level, EvdeFen.Sql.ILogModule module, string format, params object[] args) => WriteLog(level, module, format, args);
	}
}
