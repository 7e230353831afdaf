using System;

namespace DataAccess
{
	internal static partial class StringUtil
	{
		public static bool Contains(string text, string part, bool ignoreCase) { return CQ(text, part, ignoreCase); }
		public static bool StartsWith(string text, string prefix, bool ignoreCase) { return CS(text, prefix, ignoreCase); }
		public static bool EndsWith(string text, string suffix, bool ignoreCase) { return CC(text, suffix, ignoreCase); }
		/// <summary>A name as keys are compared (SearchableCollection sorts by it).</summary>
		public static string Normalize(string text) { return aw(text); }
		/// <summary>The hexadecimal digits of bytes, lower case when asked (the HMAC formatters' hex output).</summary>
		public static string ToHex(byte[] bytes, bool lowerCase) { string hex = ToHexString(bytes); return lowerCase ? hex : hex.ToUpperInvariant(); }
		public static string AsString(object value) { return value == null ? null : value.ToString(); }
		/// <summary>Hash's names of ToHex and AsString (HmacFormatterBase writes the same hex output through those).</summary>
		public static string Yq(byte[] bytes, bool lowerCase) { return ToHex(bytes, lowerCase); }
		public static string Ma(object value) { return AsString(value); }
		public static string IntToString(int value) { return ay(value); }
		/// <summary>A date read in the format (any date when none), or the fallback when the text is empty or no date (DATEDIFF).</summary>
		public static DateTimeValue ParseDateTime(string text, DateTimeValue fallback, string format) { if (string.IsNullOrEmpty(text)) return fallback; try { return DateTimeValue.Parse(text, format); } catch (FormatException) { return fallback; } }
		/// <summary>A character set's name as the encodings are looked up (the text sinks): trimmed, UTF-8 when none is given.</summary>
		public static string NormalizeEncodingName(string name) { return string.IsNullOrWhiteSpace(name) ? "utf-8" : name.Trim(); }
		/// <summary>A text matched literally inside a regular expression.</summary>
		public static string EscapeRegex(string text) { return System.Text.RegularExpressions.Regex.Escape(text); }
		public static string DefaultIfEmpty(string text, string defaultValue) { return II(text, defaultValue); }
		public static string NullToEmpty(string text) { return aB(text); }
		public static string BoolToString(bool value) { return value ? "true" : "false"; }
		public static int ToInt32OrDefault(string text, int defaultValue) { return ToInteger(text, defaultValue); }
		public static string[] SplitTokens(string text, bool removeEmpty, string separator) { return SplitAndTrim(text, removeEmpty, separator); }
		public static string[] SplitValues(string text, bool removeEmpty, string separator) { return SplitAndTrim(text, removeEmpty, separator); }
		public static void CopyValues(ConnectionProperties2 source, ConnectionProperties2 target, bool flag) { QM(source, target, flag); }

		public static string[] ToArray(ItemList2<string> items) { return items.ToArray(); }

		public static string[] ToStringArray(ItemList<string> items) { return (string[])items.ToArray(typeof(string)); }

		public static bool ArrayContains(string[] values, string value, bool ignoreCase)
		{
			return values != null && Array.Exists(values, v => string.Equals(v, value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
		}

		public static bool ListContains(ItemList2<string> values, string value, bool ignoreCase) { return ArrayContains(ToArray(values), value, ignoreCase); }

		/// <summary>The keys of a map, as texts.</summary>
		public static string[] GetKeys(ColumnIndex map)
		{
			string[] keys = new string[map.Count];
			int i = 0;
			foreach (object key in map.Keys)
				keys[i++] = (string)key;
			return keys;
		}

		/// <summary>The attributes of a row whose names match the pattern, by their full names ("param:*" keeps "param:").</summary>
		public static ColumnIndex SelectMatching(ConnectionProperties2 row, string pattern)
		{
			ColumnIndex values = new ColumnIndex();
			foreach (string name in row.GetNamesMatching(pattern))
				values.Put(name, row.GetValue(name));
			return values;
		}

		public static string FormatArgs(string format, string[] args) { return FormatString(format, args); }
		public static string FormatBool(bool value) { return BoolToString(value); }
		public static int ToIntOrDefault(string text, int defaultValue) { return ToInteger(text, defaultValue); }

		private static readonly System.Random random = new System.Random();

		/// <summary>A random number from 0 to below the bound.</summary>
		public static int Random(int bound) { lock (random) return random.Next(bound); }

		/// <summary>
		/// The text escaped for a JSON string (quote, backslash, control characters); the callers write the
		/// quotes themselves and pass false; true adds them.
		/// </summary>
		public static string EscapeJson(string text, bool quote)
		{
			string escaped = JsonEscape(text);
			return quote ? "\"" + escaped + "\"" : escaped;
		}

		/// <summary>
		/// A JSON value's text as the value itself: a string between quotes loses them and has its escapes decoded
		/// (when decode is set; else only the quotes go), any other text stays as it is.
		/// </summary>
		public static string Iv(string text, bool decode)
		{
			if (text == null || text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"')
				return text;
			return decode ? JsonDocument.Unquote(text) : text.Substring(1, text.Length - 2);
		}
	}
}
