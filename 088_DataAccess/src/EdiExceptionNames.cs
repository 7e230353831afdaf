namespace DataAccess
{
	internal static class EdiExceptionNames
	{
		// The error's text (q, its message) beside GetCode: TlsOptionsHandler hands a TLS alert to its listener as code and description.
		public static string GetDescription(this EdiException error) { return error.q(); }
	}
}
