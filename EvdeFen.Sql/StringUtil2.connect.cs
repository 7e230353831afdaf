using System;
using System.Globalization;
using System.Text;

namespace SqlFunctions
{
	/// <summary>String and value helpers that the Connect driver (087) calls, from their callers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>Upper case (invariant).</summary>
		public static string gs(string s)
		{
			return s == null ? null : s.ToUpperInvariant();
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

		public static string gN(long value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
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

		public static string GetErrorMessage(Exception e)
		{
			return QA(e);
		}

		public static bool ToBoolean(string s, bool defaultValue)
		{
			return cS(s, defaultValue);
		}

		public static bool ParseBool(string s, bool defaultValue)
		{
			return cS(s, defaultValue);
		}

		public static string ToUpperInvariant(string s)
		{
			return gs(s);
		}

			/// <summary>The line break of the platform.</summary>
		public static string NewLine = System.Environment.NewLine;

	}
}
