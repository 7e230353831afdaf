namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>
		/// A CSV cell without its quotes: a cell wrapped in double quotes (written so because it holds the delimiter, a quote
		/// or a line break) loses them and its doubled quotes become single; any other cell stays as it is.
		/// </summary>
		public static string RemoveQuotes(string value, string delimiter)
		{
			if (value == null || value.Length < 2 || value[0] != '"' || value[value.Length - 1] != '"')
			{
				return value;
			}
			return value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
		}

		/// <summary>A value without the white space around it (null stays null).</summary>
		public static string TrimValue(string value)
		{
			return value == null ? null : value.Trim();
		}
	}
}
