namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>
		/// Whether a name matches a file pattern, without case: '*' stands for any run of characters, '?' for one
		/// ("*.csv", "data??.json"). A null pattern or name matches nothing.
		/// </summary>
		public static bool Er(string pattern, string name)
		{
			if (pattern == null || name == null)
			{
				return false;
			}
			string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
			return System.Text.RegularExpressions.Regex.IsMatch(name, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
		}
	}
}
