using System;
using System.Globalization;

namespace DataAccess
{
	// StringUtil helpers under the short names of the script functions, metadata filters and file actions.
	internal static partial class StringUtil
	{
		/// <summary>A date read in the format, or the fallback (DAYOFMONTH, DAYOFYEAR, DAYNAME, DATEDIFF: ParseDateTime under their name).</summary>
		public static DateTimeValue k(string text, DateTimeValue fallback, string format) { return ParseDateTime(text, fallback, format); }

		/// <summary>A Windows file time given as text (FROMFILETIME), or the fallback when the text is empty or no number.</summary>
		public static DateTimeValue IK(string text, DateTimeValue fallback)
		{
			long ticks;
			if (string.IsNullOrEmpty(text) || !long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)) return fallback;
			return new DateTimeValue(ticks, true);
		}

		/// <summary>The text with every match of the regular expression replaced (RegexReplace under its callers' name).</summary>
		public static string CL(string text, string pattern, string replacement) { return RegexReplace(text, pattern, replacement); }

		/// <summary>Whether the name matches the LIKE pattern of a metadata filter (IsLike with the pattern first).</summary>
		public static bool aj(string pattern, string text) { return IsLike(text, pattern); }

		/// <summary>A whole number's text as an int (0 when it is none: ToInt with that default).</summary>
		public static int ToInt(string text) { return ToInt(text, 0); }

		/// <summary>The text escaped for a JSON string and written to the buffer, between quotes when quote is set (EscapeJson).</summary>
		public static void Cd(string text, bool quote, TextBuffer buffer) { buffer.Append(EscapeJson(text, quote)); }

		/// <summary>The text escaped for XML content or an attribute value (&amp;, &lt;, &gt;, quotes).</summary>
		public static string aL(string text) { return System.Security.SecurityElement.Escape(text); }

		/// <summary>Base64 text decoded to its bytes.</summary>
		public static byte[] Me(string text) { return Convert.FromBase64String(text); }

		/// <summary>Hexadecimal text, given as its ASCII bytes, decoded to the bytes it spells.</summary>
		public static byte[] MM(byte[] hex) { return Convert.FromHexString(System.Text.Encoding.ASCII.GetString(hex)); }
	}
}
