using System;
using System.Globalization;
using System.Text;

namespace SqlFunctions
{
	/// <summary>String and value helpers that the Connect driver (087) calls, from their callers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>Equal, ignoring case.</summary>
		public static bool cF(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		public static bool EqualsIgnoreCase(string a, string b)
		{
			return cF(a, b);
		}

		/// <summary>Lower case (invariant).</summary>
		public static string gI(string s)
		{
			return s == null ? null : s.ToLowerInvariant();
		}

		/// <summary>Upper case (invariant).</summary>
		public static string gs(string s)
		{
			return s == null ? null : s.ToUpperInvariant();
		}

		/// <summary>Whether s starts with prefix.</summary>
		public static bool w(string s, string prefix, bool ignoreCase)
		{
			return s != null && prefix != null && s.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		/// <summary>A whole number, or the default when the text is empty or no number.</summary>
		public static int z(string s, int defaultValue)
		{
			int value;
			return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		/// <summary>A truth value ("true"/"false", "1"/"0", "yes"/"no"), or the default.</summary>
		public static bool cS(string s, bool defaultValue)
		{
			if (string.IsNullOrEmpty(s))
			{
				return defaultValue;
			}
			switch (s.Trim().ToLowerInvariant())
			{
				case "true": case "1": case "yes": case "on": return true;
				case "false": case "0": case "no": case "off": return false;
			}
			return defaultValue;
		}

		/// <summary>The text, or the default when it is empty.</summary>
		public static string cB(string s, string defaultValue)
		{
			return string.IsNullOrEmpty(s) ? defaultValue : s;
		}

		public static bool cB(string s, bool defaultValue)
		{
			return cS(s, defaultValue);
		}

		/// <summary>A number as text (invariant culture, no trailing ".0").</summary>
		public static string gm(double value)
		{
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static string gN(long value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>The name of a function object, for its messages.</summary>
		public static string GetFunctionName(object function)
		{
			return function == null ? "" : function.GetType().Name;
		}

		public static string Qx(object function)
		{
			return GetFunctionName(function);
		}

		/// <summary>The message of an exception.</summary>
		public static string QA(Exception e)
		{
			return e == null ? "" : e.Message;
		}

		public static string GetMessage(Exception e)
		{
			return QA(e);
		}

		/// <summary>Formats a message with string arguments.</summary>
		public static string QG(string format, string[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
		}

		public static string om(string format, string[] args, bool unused)
		{
			return QG(format, args);
		}

		public static string Format(string format, params object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
		}

		/// <summary>Escapes a text for a JSON string (without the quotes).</summary>
		public static string ce(string s, bool asciiOnly)
		{
			if (s == null)
			{
				return null;
			}
			StringBuilder b = new StringBuilder(s.Length + 8);
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': b.Append("\\\""); break;
					case '\\': b.Append("\\\\"); break;
					case '\n': b.Append("\\n"); break;
					case '\r': b.Append("\\r"); break;
					case '\t': b.Append("\\t"); break;
					case '\b': b.Append("\\b"); break;
					case '\f': b.Append("\\f"); break;
					default:
						if (c < ' ' || (asciiOnly && c > '~'))
						{
							b.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							b.Append(c);
						}
						break;
				}
			}
			return b.ToString();
		}

		/// <summary>A JSON string literal, with its quotes.</summary>
		public static string oJ(string s)
		{
			return "\"" + ce(s, false) + "\"";
		}

		/// <summary>Appends the text, escaped for JSON, to the builder.</summary>
		public static void oo(string s, bool asciiOnly, TextBuilder builder)
		{
			builder.Append(ce(s, asciiOnly));
		}

		/// <summary>The bytes of a text in the named encoding.</summary>
		public static byte[] QS(string s, string encoding)
		{
			return Encoding.GetEncoding(encoding).GetBytes(s ?? "");
		}

		/// <summary>The text of UTF-8 bytes.</summary>
		public static string os(byte[] bytes)
		{
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}

		public static string hT(byte[] bytes, int offset, int count, string encoding)
		{
			return Encoding.GetEncoding(encoding).GetString(bytes, offset, count);
		}

		/// <summary>Splits on a separator.</summary>
		public static string[] SG(string s, string separator)
		{
			return s.Split(new string[] { separator }, StringSplitOptions.None);
		}

		public static string k(string folder, string name)
		{
			return System.IO.Path.Combine(folder, name);
		}

		public static bool e(string path)
		{
			return System.IO.File.Exists(path);
		}
			public static string[] Split(string s, string separator)
		{
			return SG(s, separator);
		}

		/// <summary>Splits on a character; trim trims each part.</summary>
		public static string[] Split(string s, bool trim, char separator)
		{
			string[] parts = s.Split(separator);
			if (trim)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					parts[i] = parts[i].Trim();
				}
			}
			return parts;
		}

		public static string Join(string separator, string[] values)
		{
			return Join(separator, values, false);
		}
			public static string[] Split(string s, bool trim, string separator)
		{
			string[] parts = SG(s, separator);
			if (trim)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					parts[i] = parts[i].Trim();
				}
			}
			return parts;
		}

		public static bool ToBool(string s, bool defaultValue)
		{
			return cS(s, defaultValue);
		}

		public static int ToInt(string s, int defaultValue)
		{
			return z(s, defaultValue);
		}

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

		public static string FormatDouble(double value)
		{
			return gm(value);
		}

		public static string FormatLong(long value)
		{
			return gN(value);
		}

		/// <summary>The name of an object's class, for its messages.</summary>
		public static string GetClassName(object o)
		{
			return o == null ? "" : o.GetType().Name;
		}

		public static string ToLower(string s)
		{
			return gI(s);
		}

		public static string ToUpper(string s)
		{
			return gs(s);
		}

		public static string TrimStart(string s)
		{
			return s == null ? null : s.TrimStart();
		}

		public static string TrimEnd(string s)
		{
			return s == null ? null : s.TrimEnd();
		}

		/// <summary>The hexadecimal digits of the bytes, as ASCII bytes.</summary>
		public static byte[] EncodeHex(byte[] bytes, bool lowerCase)
		{
			string hex = System.Convert.ToHexString(bytes);
			return Encoding.ASCII.GetBytes(lowerCase ? hex.ToLowerInvariant() : hex);
		}

		public static string GetString(byte[] bytes)
		{
			return os(bytes);
		}

		public static string UrlDecode(string s)
		{
			return s == null ? null : System.Net.WebUtility.UrlDecode(s);
		}

		/// <summary>A value on one line for a tab-separated file: tabs, line breaks and backslashes escaped.</summary>
		public static string TsvEscape(string s)
		{
			if (s == null)
			{
				return null;
			}
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		/// <summary>Reads a date in the given format (or any known format when none), or the default when the text is empty.</summary>
		public static DateValue ParseDate(string s, DateValue defaultValue, string format)
		{
			if (string.IsNullOrEmpty(s))
			{
				return defaultValue;
			}
			return string.IsNullOrEmpty(format) ? DateValue.Parse(s) : DateValue.ParseFormat(s, format);
		}

		private static readonly object snowflakeLock = new object();
		private static long snowflakeLastTime = -1;
		private static long snowflakeSequence;

		/// <summary>
		/// The next Snowflake id: milliseconds since 2010-11-04 (41 bits), data center (5 bits),
		/// worker (5 bits) and a sequence within the millisecond (12 bits).
		/// </summary>
		public static long NextSnowflakeId(int dataCenterId, int workerId)
		{
			lock (snowflakeLock)
			{
				long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1288834974657L;
				if (now == snowflakeLastTime)
				{
					snowflakeSequence = (snowflakeSequence + 1) & 4095;
					if (snowflakeSequence == 0)
					{
						while (now <= snowflakeLastTime)
						{
							now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1288834974657L;
						}
					}
				}
				else
				{
					snowflakeSequence = 0;
				}
				snowflakeLastTime = now;
				return (now << 22) | ((long)(dataCenterId & 31) << 17) | ((long)(workerId & 31) << 12) | snowflakeSequence;
			}
		}
			/// <summary>The script name of a formatter: its class name in lower case, without a trailing "Formatter".</summary>
		public static string GetFormatterName(object formatter)
		{
			string name = GetClassName(formatter);
			if (name.EndsWith("Formatter", System.StringComparison.Ordinal) && name.Length > "Formatter".Length)
			{
				name = name.Substring(0, name.Length - "Formatter".Length);
			}
			return name.ToLowerInvariant();
		}

		public static string GetExceptionMessage(Exception e)
		{
			return QA(e);
		}

		public static string GetErrorMessage(Exception e)
		{
			return QA(e);
		}

		public static int ParseInt(string s, int defaultValue)
		{
			return z(s, defaultValue);
		}

		public static double ParseDouble(string s, double defaultValue)
		{
			return ToDouble(s, defaultValue);
		}

		public static bool ToBoolean(string s, bool defaultValue)
		{
			return cS(s, defaultValue);
		}

		public static bool ParseBool(string s, bool defaultValue)
		{
			return cS(s, defaultValue);
		}

		public static string IntToString(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public static string ToUpperInvariant(string s)
		{
			return gs(s);
		}

		/// <summary>Percent-encodes a text for a URL or an OAuth signature (RFC 3986 unreserved characters stay).</summary>
		public static string gD(string s)
		{
			return s == null ? null : System.Uri.EscapeDataString(s);
		}
			/// <summary>The line break of the platform.</summary>
		public static string NewLine = System.Environment.NewLine;

		/// <summary>Splits on a separator text; trim trims each part.</summary>
		public static string[] ox(string s, bool trim, string separator)
		{
			return Split(s, trim, separator);
		}
	}
}
