using System;

namespace DataAccess
{
	internal static partial class StringUtil
	{
		// M(text, trim, separator, skipEmpty): JsonNodeTree splits its paths on '/' so, as 090's twin JsonPathWriter (StringUtil2.D) and 089's XPathJsonBuilder do.
		public static string[] M(string text, bool trim, char separator, bool skipEmpty)
		{
			if (text == null)
			{
				return new string[0];
			}
			return text.Split(separator, (trim ? StringSplitOptions.TrimEntries : StringSplitOptions.None) | (skipEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None));
		}
	}
}
