namespace DataAccess
{
	/// <summary>
	/// The message of an error as the script engine reports it (the parse errors, the feed read, the formatters' failures,
	/// the event queue): the error's own message, as 090's twin ErrorCodeException.MessageOf (090_OAuthClient/src/OAuthClient.ScriptNodes.cs)
	/// gives it; StringUtil.sw is the same.
	/// </summary>
	internal static class ErrorFormatter
	{
		public static string a(System.Exception error) { return StringUtil.sw(error); }
	}
}
