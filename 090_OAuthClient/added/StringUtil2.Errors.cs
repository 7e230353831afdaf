using System.Text.RegularExpressions;

namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>The text with its XML entities (&amp;lt; &amp;gt; &amp;amp; &amp;quot; &amp;apos; and character references) decoded.</summary>
		public static string EU(string text)
		{
			if (text == null || text.IndexOf('&') < 0)
			{
				return text;
			}
			return Regex.Replace(text, "&(lt|gt|amp|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);", m =>
			{
				string name = m.Groups[1].Value;
				switch (name)
				{
					case "lt": return "<";
					case "gt": return ">";
					case "amp": return "&";
					case "quot": return "\"";
					case "apos": return "'";
				}
				int code = name[1] == 'x' ? System.Convert.ToInt32(name.Substring(2), 16) : int.Parse(name.Substring(1));
				return char.ConvertFromUtf32(code);
			});
		}

		/// <summary>True when a LIKE pattern holds a wildcard ('%' or '_').</summary>
		public static bool jE(string pattern)
		{
			return pattern != null && pattern.IndexOfAny(new[] { '%', '_' }) >= 0;
		}
	

		/// <summary>True when a text matches a LIKE pattern: % any text, _ one character; case-insensitive.</summary>
		public static bool Eu(string pattern, string text)
		{
			return EvdeFen.Sql.SqlExecutor.Like(text, pattern);
		}
	}
}
