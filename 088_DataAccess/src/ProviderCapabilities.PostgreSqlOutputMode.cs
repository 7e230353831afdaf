namespace DataAccess
{
	internal partial class ProviderCapabilities
	{
		// OutputMode under the name PostgreSqlDataAccess sets
		public int asp { get => OutputMode; set => OutputMode = value; }
		// PostgreSqlDataAccess's mode: OutputOnExecute, as Npgsql fills a function's output parameters from its first row when the reader opens
		public const int G = OutputOnExecute;
	}
}
