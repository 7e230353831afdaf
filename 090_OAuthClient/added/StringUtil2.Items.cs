using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>Number, item and platform helpers of StringUtil2.</summary>
	public static partial class StringUtil2
	{
		/// <summary>Reads a number; the default when the text is empty or not a number.</summary>
		public static double ku(string s, double defaultValue)
		{
			double value;
			if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>A number as text, without a fraction when it is whole.</summary>
		public static string TV(double value) { return value.ToString("R", CultureInfo.InvariantCulture); }

		public static bool kN(string a, string b) { return string.Equals(a, b, StringComparison.Ordinal); }

		/// <summary>Percent-encodes one segment of a URL path.</summary>
		public static string TY(string segment) { return Tq(segment); }

		public static string uh(string separator, ItemList<string> values) { return values == null ? "" : string.Join(separator, values); }

		/// <summary>A size in bytes from its text: a number with an optional unit B, KB, MB or GB (1024 each), as the
		/// MaxLogFileSize property holds it ("100MB", "10 MB").</summary>
		public static long q(string size)
		{
			string text = size.Trim().ToUpperInvariant();
			long unit = 1;
			string[] units = { "KB", "MB", "GB", "B" };
			long[] factors = { 1024L, 1024L * 1024, 1024L * 1024 * 1024, 1 };
			for (int i = 0; i < units.Length; i++)
			{
				if (text.EndsWith(units[i]))
				{
					unit = factors[i];
					text = text.Substring(0, text.Length - units[i].Length).Trim();
					break;
				}
			}
			return (long)(double.Parse(text, CultureInfo.InvariantCulture) * unit);
		}

		/// <summary>All the bytes of a file, read through the context's file service ("file.service").</summary>
		public static byte[] S(MIRORELContext context, string path)
		{
			MIRORELFileService service = (MIRORELFileService)context.GetService("file.service");
			using (Stream stream = service.Open(path, "r", false))
			using (MemoryStream bytes = new MemoryStream())
			{
				stream.CopyTo(bytes);
				return bytes.ToArray();
			}
		}

		/// <summary>A path without the white space around it (PathResolver2 reads its folder token from the start).</summary>
		public static string jV(string path) { return path == null ? null : path.Trim(); }

		/// <summary>Joins the values with the separator; a value that is itself a list gives its own values in place.
		/// With quote, each value stands in double quotes; with skipEmpty, empty values are left out.</summary>
		public static string Ec(ItemList2 values, string separator, bool quote, bool skipEmpty)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			bool first = true;
			Ec(text, values, separator, quote, skipEmpty, ref first);
			return text.ToString();
		}

		private static void Ec(System.Text.StringBuilder text, System.Collections.ICollection values, string separator, bool quote, bool skipEmpty, ref bool first)
		{
			foreach (object value in values)
			{
				if (value is System.Collections.ICollection inner && !(value is string))
				{
					Ec(text, inner, separator, quote, skipEmpty, ref first);
					continue;
				}
				string item = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
				if (skipEmpty && item.Length == 0)
				{
					continue;
				}
				if (!first)
				{
					text.Append(separator);
				}
				first = false;
				text.Append(quote ? "\"" + item + "\"" : item);
			}
		}

		/// <summary>A sorted copy of the names.</summary>
		public static string[] wc(string[] names)
		{
			string[] copy = (string[])names.Clone();
			Array.Sort(copy, StringComparer.Ordinal);
			return copy;
		}

		/// <summary>The attributes of the item whose names match "prefix*", keyed by the rest of the name.</summary>
		public static HeaderCollection Ek(MIRORELItem item, string pattern)
		{
			string prefix = pattern.EndsWith("*", StringComparison.Ordinal) ? pattern.Substring(0, pattern.Length - 1) : pattern;
			HeaderCollection result = new HeaderCollection();
			foreach (string attr in item.ListAttrs())
			{
				if (attr.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && attr.Length > prefix.Length)
				{
					result.t(attr.Substring(prefix.Length), item.GetAttr(attr));
				}
			}
			return result;
		}

		/// <summary>The last write time of a file in milliseconds since 1970, or 0 when it does not exist.</summary>
		public static long E(string path)
		{
			if (!File.Exists(path))
			{
				return 0;
			}
			return new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds();
		}

		/// <summary>The name of the operating system: Windows, Linux or Mac OS X.</summary>
		public static string GetOsName()
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				return "Windows";
			}
			if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
			{
				return "Mac OS X";
			}
			return "Linux";
		}
		public static string GetOSName() { return GetOsName(); }
	}
}

namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>Splits on any of the separator characters; parts are trimmed with trim, empty ones dropped with skipEmpty.</summary>
		public static string[] i(string s, bool trim, string separators, bool skipEmpty)
		{
			if (s == null)
			{
				return new string[0];
			}
			StringSplitOptions options = (trim ? StringSplitOptions.TrimEntries : StringSplitOptions.None) | (skipEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
			return s.Split(separators.ToCharArray(), options);
		}
		public static string[] Tokenize(string s, bool trim, string separators, bool skipEmpty) { return i(s, trim, separators, skipEmpty); }
		public static string[] SplitTokens(string s, bool trim, string separators, bool skipEmpty) { return i(s, trim, separators, skipEmpty); }
		public static string[] SplitList(string s, bool trim, string separators, bool skipEmpty) { return i(s, trim, separators, skipEmpty); }
		public static bool StringEquals(string a, string b) { return kN(a, b); }
		public static string DefaultIfEmpty(string s, string defaultValue) { return kq(s, defaultValue); }
		public static string LongToString(long value) { return Tj(value); }

		/// <summary>Quotes a value for a CSV line when it holds a comma, a quote or a line break.</summary>
		public static string CsvEscape(string s)
		{
			if (s == null || s.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
			{
				return s;
			}
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}

		public static string[] D(string s, bool trim, char separator, bool skipEmpty) { return i(s, trim, separator.ToString(), skipEmpty); }
	}

	/// <summary>The separator of local file paths.</summary>
	internal partial class PathSeparatorHolder
	{
		/// <summary>The absolute form of the path.</summary>
		public string l() { return System.IO.Path.GetFullPath(this.path); }

		public static string q() { return System.IO.Path.DirectorySeparatorChar.ToString(); }
		public static string Get() { return q(); }
		public static string GetSeparator() { return q(); }
	}
}
