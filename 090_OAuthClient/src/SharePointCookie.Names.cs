namespace OAuthClient
{
	/// <summary>What GetAuthCookieOperation and SharePointUpdateOperation call: a record logged as it is, a date's Unix seconds, a list of names as a queue.</summary>
	public static partial class StringUtil2
	{
		/// <summary>The client's RecordToString text as GetAuthCookieOperation logs it (the callers show no change made to it).</summary>
		internal static string FormatForLog(string text) { return text; }

		/// <summary>The names split from a text, in a queue (SharePointUpdateOperation's reset columns).</summary>
		internal static ItemQueue<string> UY(string[] names)
		{
			ItemQueue<string> queue = new ItemQueue<string>();
			foreach (string name in names ?? new string[0])
			{
				queue.Add(name);
			}
			return queue;
		}
	}

	public partial class DateParser
	{
		/// <summary>The date in seconds since 1970 (GetAuthCookieOperation gives the cookie's expiry in minutes from it).</summary>
		public long GetSeconds() { return this.ToUnixTime(); }
	}
}
