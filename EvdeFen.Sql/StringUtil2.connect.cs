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
	}
}
