using System;
using System.Globalization;

namespace SqlFunctions
{
	/// <summary>String helpers that the Connect driver's formatters and statements call.</summary>
	public static partial class StringUtil2
	{
		public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool w(string a, string b, bool ignoreCase) { return string.Equals(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal); }
		public static bool cS(string s, bool defaultValue) { return ToBool(s, defaultValue); }
		public static string GetFunctionName(object function) { return Qx(function); }
		public static string GetFormatterName(object formatter) { return Qx(formatter); }

		/// <summary>Quotes a value for a CSV line when it holds a comma, a quote or a line break.</summary>
		public static string CsvEscape(string s)
		{
			if (s == null || s.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
			{
				return s;
			}
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}
		public static string FormatInt(int value) { return value.ToString(CultureInfo.InvariantCulture); }

		/// <summary>Reads an integer; the default when the text is empty or not a number.</summary>
		public static int z(string s, int defaultValue)
		{
			int value;
			if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>Reads a boolean ("true", "yes", "1", "on" and their opposites); the default otherwise.</summary>
		public static bool ToBool(string s, bool defaultValue)
		{
			if (string.IsNullOrEmpty(s))
			{
				return defaultValue;
			}
			s = s.Trim();
			if (EqualsIgnoreCase(s, "true") || EqualsIgnoreCase(s, "yes") || EqualsIgnoreCase(s, "on") || s == "1")
			{
				return true;
			}
			if (EqualsIgnoreCase(s, "false") || EqualsIgnoreCase(s, "no") || EqualsIgnoreCase(s, "off") || s == "0")
			{
				return false;
			}
			return defaultValue;
		}

		/// <summary>True when the parts of a and b from the offsets, length characters long (the rest of a by default), are equal ignoring case.</summary>
		public static bool RegionMatches(string a, int aOffset, string b, int bOffset, int length)
		{
			if (a == null || b == null || aOffset + length > a.Length || bOffset + length > b.Length)
			{
				return false;
			}
			return string.Compare(a, aOffset, b, bOffset, length, StringComparison.OrdinalIgnoreCase) == 0;
		}

		public static bool RegionMatches(string a, int aOffset, string b, int bOffset)
		{
			if (a == null || b == null || a.Length - aOffset != b.Length - bOffset)
			{
				return false;
			}
			return RegionMatches(a, aOffset, b, bOffset, a.Length - aOffset);
		}

		/// <summary>The script name of a formatter: its class name without "Formatter"/"Function" and digits, lower case.</summary>
		public static string Qx(object formatter)
		{
			string name = formatter.GetType().Name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			foreach (string suffix in new string[] { "Formatter", "Function" })
			{
				if (name.EndsWith(suffix, StringComparison.Ordinal) && name.Length > suffix.Length)
				{
					name = name.Substring(0, name.Length - suffix.Length);
				}
			}
			return name.ToLowerInvariant();
		}

		/// <summary>Replaces the XML entities of a text by their characters.</summary>
		public static string oQ(string s)
		{
			return s == null ? null : s.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
		}
	}

	internal partial class StringHelper
	{
		/// <summary>The text from start up to (not including) end.</summary>
		internal static string Substring(string s, int start, int end) { return s.Substring(start, end - start); }
		internal static string Substring(string s, int start) { return s.Substring(start); }
		internal static bool n(string a, string b) { return string.Equals(a, b, StringComparison.Ordinal); }
	}
}
