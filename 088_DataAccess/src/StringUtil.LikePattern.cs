namespace DataAccess
{
	internal static partial class StringUtil
	{
		// 087's StringUtil2.or (MetadataTable.BuildFilter): the literal text of a LIKE pattern, null when a wildcard stands unescaped
		public static string Cn(string pattern, char[] specials, char escape) { return SqlFunctions.StringUtil2.or(pattern, specials, escape); }

		// 087's StringUtil2.Qk (BuildFilter, ForeignKeys' type filter): true when there is no text, else the text goes to the buffer
		public static bool am(string text, TextBuffer buffer)
		{
			if (text == null)
			{
				return true;
			}
			buffer.Append(text);
			return false;
		}

		// VersionChecker's sid query value: the bytes as base64, escaped for a URL
		public static string Mx(byte[] bytes) { return System.Uri.EscapeDataString(System.Convert.ToBase64String(bytes)); }

		// 087's StringUtil2.Q (ProviderConnection's configured table list): a text split on a character, parts trimmed, empty ones skipped
		public static string[] U(string text, bool trim, char separator, bool skipEmpty, bool collapse) { return SqlFunctions.StringUtil2.Q(text, trim, separator, skipEmpty, collapse); }
	}
}
