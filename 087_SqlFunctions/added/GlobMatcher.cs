namespace SqlFunctions
{
	/// <summary>Wildcard matching of names and attribute values: '*' stands for any run of characters, '?' for one.</summary>
	internal static class GlobMatcher
	{
		public static bool IsMatch(string text, string pattern)
		{
			return d(text, pattern);
		}

		public static bool Matches(string text, string pattern)
		{
			return d(text, pattern);
		}

		/// <summary>The same match for a pattern that escapes its own characters with a backslash (StringUtil2.gc turns a SQL LIKE
		/// pattern into one: its '*', '?', '[' and '\\' taken literally): a backslash reads as "the next character, itself".</summary>
		public static bool H(string text, string pattern)
		{
			return d(text, pattern, true);
		}

		public static bool d(string text, string pattern)
		{
			return d(text, pattern, false);
		}

		private static bool d(string text, string pattern, bool escapes)
		{
			if (text == null || pattern == null)
			{
				return false;
			}
			int t = 0, p = 0, star = -1, mark = 0;
			while (t < text.Length)
			{
				bool escaped = escapes && p + 1 < pattern.Length && pattern[p] == '\\';
				if (p < pattern.Length && (escaped ? pattern[p + 1] == text[t] : pattern[p] == '?' || pattern[p] == text[t]))
				{
					t++;
					p += escaped ? 2 : 1;
				}
				else if (p < pattern.Length && pattern[p] == '*')
				{
					star = p++;
					mark = t;
				}
				else if (star >= 0)
				{
					p = star + 1;
					t = ++mark;
				}
				else
				{
					return false;
				}
			}
			while (p < pattern.Length && pattern[p] == '*')
			{
				p++;
			}
			return p == pattern.Length;
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The wildcard match under the name that the TLS layer calls to match a host name with a certificate's name
	/// (the name lowered, the host name as given: DNS names match case ignored, as the third argument asks).</summary>
	internal static class HostNameMatcher
	{
		public static bool Matches(string text, string pattern, bool ignoreCase)
		{
			if (ignoreCase && text != null && pattern != null)
			{
				return GlobMatcher.d(text.ToLowerInvariant(), pattern.ToLowerInvariant());
			}
			return GlobMatcher.d(text, pattern);
		}
	}
}
