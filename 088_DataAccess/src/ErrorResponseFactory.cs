namespace DataAccess
{
	/// <summary>
	/// ExceptionFactory under the name the statement code throws by, one line each: Y(code, message) an error with
	/// its message (UpdateCommand2's and the parameter lookups' 400s), f(code) a code alone (QueryExecutionBase's 201 and 240,
	/// UpdateCommand2's 405), l(error) the error as the provider throws it (CacheTableStatement.cs's catch).
	/// </summary>
	internal static class ErrorResponseFactory
	{
		public static System.Data.CData.GoogleAnalytics.GoogleAnalyticsException Y(int code, string message) { return ExceptionFactory.Create(code, message); }

		public static System.Data.CData.GoogleAnalytics.GoogleAnalyticsException f(int code) { return ExceptionFactory.FromCode(code); }

		public static System.Exception l(System.Exception error) { return ExceptionFactory.Wrap(error); }
	}
}
