namespace DataAccess
{
	internal partial class ProviderCapabilities
	{
		// MultipleResultSet3's output modes (its comments): when a procedure's output values are read; no back-end sets one, so
		// the default reads the live parameters (direct), the others snapshot them on execute, first NextResult or the end.
		public int OutputMode;
		public const int OutputDirect = 0;
		public const int OutputOnExecute = 1;
		public const int OutputOnFirstNextResult = 2;
		public const int OutputOnEnd = 3;
		public const int OutputOnEndKeepOpen = 4;
	}
}
