namespace OAuthClient
{
	/// <summary>A log or error message with its arguments put in (r), as ErrorFactory.c formats one.</summary>
	internal static partial class MessageFormatter
	{
		public static string r(string message, object[] args) { return ErrorFactory.c(message, args); }
	}
}
