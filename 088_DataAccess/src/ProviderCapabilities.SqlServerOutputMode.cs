namespace DataAccess
{
	internal partial class ProviderCapabilities
	{
		// OutputMode under the name SqlServerDataAccess2 sets; its value there, SqlServer, is 087's SqlServerDataProvider's
		// LoadMode = ModeFull (3): SQL Server fills a procedure's output parameters only once every result has been read
		public int ServerType { get => OutputMode; set => OutputMode = value; }
		public const int SqlServer = OutputOnEnd;
	}
}
