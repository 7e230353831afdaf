using System;
using System.Globalization;

namespace SqlFunctions
{
	/// <summary>String helpers that the Connect driver's formatters and statements call.</summary>
	public static partial class StringUtil2
	{
		/// <summary>The line break of the formatters' output.</summary>
		public static readonly string deb = "\n";

		public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool w(string a, string b, bool ignoreCase) { return a != null && b != null && a.StartsWith(b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal); }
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

		public static string GetString(byte[] data) { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); }
		public static string IntToString(int value) { return FormatInt(value); }
		public static string gm(double value) { return FormatDouble(value); }
		public static string GetExceptionMessage(System.Exception e) { return GetMessage(e); }
		public static int ParseInt(string s, int defaultValue) { return z(s, defaultValue); }
		public static int ParseInt(string s) { return int.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); }
		public static int ParseInt32(string s, int defaultValue) { return z(s, defaultValue); }
		public static string gI(string s) { return s == null ? null : s.Trim().ToLowerInvariant(); }
		public static byte[] QJ(string s) { return s == null ? null : System.Text.Encoding.UTF8.GetBytes(s); }
		public static bool PathExists(string path) { return System.IO.File.Exists(path) || System.IO.Directory.Exists(path); }
		public static bool IsDirectory(string path) { return System.IO.Directory.Exists(path); }
		public static string GetDirectoryName(string path) { return System.IO.Path.GetDirectoryName(path); }
		public static string GetPathRoot(string path) { return System.IO.Path.GetPathRoot(path); }
		public static string k(string folder, string name) { return System.IO.Path.Combine(folder ?? "", name ?? ""); }

		/// <summary>Escapes the characters that XML text may not hold; with attribute, quotes too.</summary>
		public static string cj(string s, bool attribute)
		{
			if (s == null)
			{
				return null;
			}
			string text = s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
			return attribute ? text.Replace("\"", "&quot;").Replace("'", "&apos;") : text;
		}
		public static string gN(int value) { return FormatInt(value); }
		public static string QA(System.Exception e) { return GetMessage(e); }
		public static string oT(string s, string oldValue, string newValue) { return s == null || string.IsNullOrEmpty(oldValue) ? s : s.Replace(oldValue, newValue ?? ""); }
		public static string ValueOrDefault(string s, string defaultValue) { return string.IsNullOrEmpty(s) ? defaultValue : s; }
		public static bool cF(string a, string b) { return EqualsIgnoreCase(a, b); }
		public static bool cc(string s, bool defaultValue) { return ToBool(s, defaultValue); }
		public static double ParseDouble(string s, double defaultValue) { return ToDouble(s, defaultValue); }
		/// <summary>True when the text is a whole number.</summary>
		public static bool Qk(string s)
		{
			long value;
			return s != null && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}
		/// <summary>Percent-encodes a text as one URL component.</summary>
		public static string gD(string s) { return s == null ? "" : Uri.EscapeDataString(s); }
		/// <summary>Escapes a value for a pipe-separated, single-line text.</summary>
		public static string Qc(string s) { return s == null ? null : s.Replace("\\", "\\\\").Replace("|", "\\|").Replace("\r", "\\r").Replace("\n", "\\n"); }
		public static DateValue s(string text, DateValue now, string format) { return ParseDate(text, now, format); }
		public static byte[] Si(byte[] data, bool lower) { return EncodeHex(data, lower); }
		public static string oP(byte[] data) { return GetString(data); }

		/// <summary>A text as a JSON string literal, quotes included.</summary>
		public static string oJ(string s)
		{
			if (s == null)
			{
				return "null";
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder("\"");
			foreach (char c in s)
			{
				switch (c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ')
					{
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
					break;
				}
			}
			return sb.Append('"').ToString();
		}
		public static string DoubleToString(double value) { return FormatDouble(value); }
		public static string HtmlDecode(string s) { return System.Net.WebUtility.HtmlDecode(s); }
		/// <summary>Encodes the characters that HTML may not hold; with all, every non-ASCII character too.</summary>
		public static string HtmlEncode(string s, bool all)
		{
			string text = System.Net.WebUtility.HtmlEncode(s);
			if (!all || text == null)
			{
				return text;
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (char c in text)
			{
				if (c > 127)
				{
					sb.Append("&#").Append((int)c).Append(';');
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
		public static bool Qm(byte[] a, byte[] b) { return a == null ? b == null : b != null && ((ReadOnlySpan<byte>)a).SequenceEqual(b); }
		public static string Su(string separator, string[] values) { return string.Join(separator, values); }
		public static string QG(string format, string[] values) { return string.Format(CultureInfo.InvariantCulture, format, values); }
		public static string GetClassName(object formatter) { return Qx(formatter); }
		public static string GetMessage(Exception e) { return e == null ? "" : (string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message); }
		public static int ToInt(string s, int defaultValue) { return z(s, defaultValue); }
		public static long ToLong(string s, long defaultValue)
		{
			long value;
			return s != null && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}
		public static double ToDouble(string s, double defaultValue)
		{
			double value;
			return s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}
		public static string FormatLong(long value) { return value.ToString(CultureInfo.InvariantCulture); }
		public static string FormatDouble(double value) { return value.ToString("R", CultureInfo.InvariantCulture); }
		public static string ToUpper(string s) { return s == null ? null : s.ToUpperInvariant(); }
		public static string ToLower(string s) { return s == null ? null : s.ToLowerInvariant(); }
		public static string TrimStart(string s) { return s == null ? null : s.TrimStart(); }
		public static string TrimEnd(string s) { return s == null ? null : s.TrimEnd(); }
		public static string UrlDecode(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }

		/// <summary>Escapes a value for a tab-separated line.</summary>
		public static string TsvEscape(string s) { return s == null ? null : s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"); }

		/// <summary>The bytes as hexadecimal characters (lower case when lower is set).</summary>
		public static byte[] EncodeHex(byte[] data, bool lower)
		{
			string hex = Convert.ToHexString(data);
			return System.Text.Encoding.ASCII.GetBytes(lower ? hex.ToLowerInvariant() : hex);
		}

		/// <summary>Splits on any of the separator characters; with trim, parts are trimmed and empty ones dropped.</summary>
		public static string[] Split(string s, bool trim, string separators)
		{
			if (s == null)
			{
				return new string[0];
			}
			return s.Split(separators.ToCharArray(), trim ? StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries : StringSplitOptions.None);
		}
		public static string[] ox(string s, bool trim, string separators) { return Split(s, trim, separators); }
		public static string[] Split(string s, char separator) { return s == null ? new string[0] : s.Split(separator); }

		/// <summary>Reads a date in the given format (any usual form when there is none).</summary>
		public static DateValue ParseDate(string text, DateValue now, string format)
		{
			return string.IsNullOrEmpty(format) ? DateValue.Parse(text) : DateValue.ParseFormat(text, format);
		}

		private static long snowflakeLast;
		private static long snowflakeSequence;

		/// <summary>A unique 64-bit id: milliseconds since 2010-11-04 (41 bits), data center (5), worker (5), sequence (12).</summary>
		public static long NextSnowflakeId(int dataCenterId, int workerId)
		{
			lock (typeof(StringUtil2))
			{
				long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1288834974657L;
				if (now == snowflakeLast)
				{
					snowflakeSequence = (snowflakeSequence + 1) & 4095;
					if (snowflakeSequence == 0)
					{
						while (now <= snowflakeLast)
						{
							now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1288834974657L;
						}
					}
				}
				else
				{
					snowflakeSequence = 0;
				}
				snowflakeLast = now;
				return (now << 22) | ((long)(dataCenterId & 31) << 17) | ((long)(workerId & 31) << 12) | snowflakeSequence;
			}
		}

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
		/// <summary>The text of the builder from start up to (not including) end.</summary>
		internal static string d(TextBuilder builder, int start, int end) { return Substring(builder.ToString(), start, end); }
	}

	/// <summary>The length under the name the callers use.</summary>
	public partial class TextBuilder
	{
		public int Length() { return this.GetLength(); }
	}
}
