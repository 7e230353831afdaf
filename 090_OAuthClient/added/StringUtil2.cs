using System;
using System.Globalization;
using System.IO;
using System.Text;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// String, path and value helpers that the REST provider calls everywhere. Several members carry
	/// two names (a short one and a readable one) because the callers use both.
	/// </summary>
	public static partial class StringUtil2
	{
		private static readonly Random random = new Random();

		/// <summary>True when the text is null or empty.</summary>
		public static bool Tk(string s) { return string.IsNullOrEmpty(s); }
		public static bool IsNullOrEmpty(string s) { return string.IsNullOrEmpty(s); }
		public static bool IsEmptyOrNull(string s) { return string.IsNullOrEmpty(s); }
		public static bool nullOrEmptyString(string s) { return string.IsNullOrEmpty(s); }
		/// <summary>True when the text is null, empty or only white space.</summary>
		public static bool IsBlank(string s) { return string.IsNullOrWhiteSpace(s); }

		/// <summary>Compares two strings ignoring case; two nulls are equal.</summary>
		public static bool kC(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool EqualsIgnoreCase(string a, string b) { return kC(a, b); }
		public static bool nullSafeEqualsIgnoreCase(string a, string b) { return kC(a, b); }

		/// <summary>The text, or the default value when the text is null or empty.</summary>
		public static string kq(string s, string defaultValue) { return string.IsNullOrEmpty(s) ? defaultValue : s; }
		public static string IfEmpty(string s, string defaultValue) { return kq(s, defaultValue); }
		public static string Coalesce(string s, string defaultValue) { return kq(s, defaultValue); }
		public static string ValueOrDefault(string s, string defaultValue) { return kq(s, defaultValue); }

		/// <summary>Reads a boolean ("true", "yes", "1", "on"); the default when the text is empty.</summary>
		public static bool kd(string s, bool defaultValue)
		{
			if (string.IsNullOrEmpty(s))
			{
				return defaultValue;
			}
			s = s.Trim();
			if (kC(s, "true") || kC(s, "yes") || kC(s, "on") || s == "1")
			{
				return true;
			}
			if (kC(s, "false") || kC(s, "no") || kC(s, "off") || s == "0")
			{
				return false;
			}
			return defaultValue;
		}
		public static bool ParseBool(string s, bool defaultValue) { return kd(s, defaultValue); }
		public static bool ToBool(string s, bool defaultValue) { return kd(s, defaultValue); }

		/// <summary>Reads a long integer; the default when the text is empty or not a number.</summary>
		public static long kS(string s, long defaultValue) { return longValueOf(s, defaultValue); }

		/// <summary>Reads an integer; the default when the text is empty or not a number.</summary>
		public static int kW(string s, int defaultValue)
		{
			int value;
			if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}
		public static int ParseInt(string s, int defaultValue) { return kW(s, defaultValue); }
		public static int ToInt(string s, int defaultValue) { return kW(s, defaultValue); }
		/// <summary>Reads an integer; throws FormatException when the text is not one.</summary>
		public static int ToInt(string s) { return int.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); }
		public static int nc(string s) { return ToInt(s); }

		/// <summary>The message of an exception, or its type name when it has none.</summary>
		public static string wZ(Exception e)
		{
			if (e == null)
			{
				return "";
			}
			return string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message;
		}
		public static string GetMessage(Exception e) { return wZ(e); }
		public static string GetErrorMessage(Exception e) { return wZ(e); }

		public static string nY(string s) { return s == null ? null : s.ToLowerInvariant(); }
		public static string nx(string s) { return s == null ? null : s.ToLowerInvariant(); }
		public static string nZ(string s) { return s == null ? null : s.ToUpperInvariant(); }

		/// <summary>The key under which a setting is stored and looked up: trimmed and lower case.</summary>
		public static string NormalizeKey(string key) { return key == null ? null : key.Trim().ToLowerInvariant(); }
		public static string FormatKey(string key) { return NormalizeKey(key); }
		public static string StoreKey(string key) { return NormalizeKey(key); }
		public static string LookupKey(string key) { return NormalizeKey(key); }

		/// <summary>The script name of a formatter: its class name without "Formatter" and digits, lower case.</summary>
		public static string Iq(object formatter)
		{
			string name = formatter.GetType().Name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			if (name.EndsWith("Formatter", StringComparison.Ordinal))
			{
				name = name.Substring(0, name.Length - "Formatter".Length);
			}
			return name.ToLowerInvariant();
		}
		public static string GetFormatterName(object formatter) { return Iq(formatter); }
		public static string Name(object formatter) { return Iq(formatter); }

		/// <summary>Replaces every occurrence of a text; a null text stays null.</summary>
		public static string JE(string s, string oldValue, string newValue)
		{
			if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(oldValue))
			{
				return s;
			}
			return s.Replace(oldValue, newValue ?? "");
		}

		public static string TE(int value) { return value.ToString(CultureInfo.InvariantCulture); }
		public static string Tc(bool value) { return value ? "true" : "false"; }

		/// <summary>Splits on any of the delimiter characters; with trim, parts are trimmed and empty ones dropped.</summary>
		public static string[] EY(string s, bool trim, string delimiters)
		{
			if (s == null)
			{
				return new string[0];
			}
			return s.Split(delimiters.ToCharArray(), trim ? StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries : StringSplitOptions.None);
		}
		public static string[] LP(string s, char separator) { return s == null ? new string[0] : s.Split(separator); }
		public static string[] LN(string s, string separator) { return s == null ? new string[0] : s.Split(new string[] { separator }, StringSplitOptions.None); }

		/// <summary>Replaces {0}, {1}, ... with the given values.</summary>
		public static string ut(string format, string[] values) { return string.Format(CultureInfo.InvariantCulture, format, values); }

		/// <summary>True when the text starts with the prefix.</summary>
		public static bool Ef(string s, string prefix, bool ignoreCase)
		{
			if (s == null || prefix == null)
			{
				return false;
			}
			return s.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		/// <summary>True when the text contains the part.</summary>
		public static bool En(string s, string part, bool ignoreCase)
		{
			if (s == null || part == null)
			{
				return false;
			}
			return s.IndexOf(part, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
		}
		public static bool ky(string s, string part) { return En(s, part, true); }

		/// <summary>Compares two strings ordinally, nulls first.</summary>
		public static int Li(string a, string b) { return string.CompareOrdinal(a, b); }

		public static string UV(string s) { return s == null ? null : s.TrimStart(); }
		public static string Uj(string s) { return s == null ? null : s.TrimEnd(); }

		/// <summary>Decodes a URL-encoded text.</summary>
		public static string Tx(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }

		public static string V(string path, string name) { return Path.Combine(path ?? "", name ?? ""); }
		public static string CombinePath(string path, string name) { return V(path, name); }
		/// <summary>True on Google App Engine (IsGae, where the readable twins DownloadDocumentOperation and ListItemVersionsOperation test it; GetFileVersions: "if using GAE").</summary>
		public static bool V() { return IsGae(); }

		public static bool cT(string file) { return File.Exists(file); }
		/// <summary>True when the path names a folder: it ends with a separator or the folder exists.</summary>
		public static bool cA(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}
			return path.EndsWith("/", StringComparison.Ordinal) || path.EndsWith("\\", StringComparison.Ordinal) || Directory.Exists(path);
		}
		public static string cE(string path) { return Path.GetDirectoryName(path); }
		public static string cL(string path) { return Path.GetPathRoot(path); }
		public static string cf(string path) { return Path.GetFullPath(path); }

		public static int jT(int max) { lock (random) { return random.Next(max); } }

		/// <summary>The .NET name of a charset ("utf8" and the like become "utf-8").</summary>
		public static string jw(string charset)
		{
			if (string.IsNullOrEmpty(charset))
			{
				return "utf-8";
			}
			string c = charset.Trim().ToLowerInvariant();
			if (c == "utf8")
			{
				return "utf-8";
			}
			if (c == "utf16" || c == "unicode")
			{
				return "utf-16";
			}
			return c;
		}

		public static string q() { return Guid.NewGuid().ToString(); }
		public static string wq(byte[] data) { return data == null ? null : Encoding.UTF8.GetString(data); }

		/// <summary>Copies the attributes of one item into another; without overwrite, attributes set already stay.</summary>
		public static void Ji(MIRORELItem source, MIRORELItem target, bool overwrite)
		{
			if (source == null || target == null)
			{
				return;
			}
			foreach (string attr in source.ListAttrs())
			{
				if (overwrite || target.GetAttrCount(attr) == 0 || string.IsNullOrEmpty(target.GetAttr(attr, 0)))
				{
					int count = source.GetAttrCount(attr);
					target.SetAttr(attr, source.GetAttr(attr, 0));
					for (int i = 1; i < count; i++)
					{
						target.SetAttr(attr + "#", source.GetAttr(attr, i));
					}
				}
			}
		}

		/// <summary>Escapes a value for a pipe-separated line.</summary>
		public static string IY(string s) { return s == null ? null : s.Replace("\\", "\\\\").Replace("|", "\\|").Replace("\r", "\\r").Replace("\n", "\\n"); }
		/// <summary>Escapes a value for a tab-separated line.</summary>
		public static string Ik(string s) { return s == null ? null : s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"); }

		/// <summary>The array from the given index on.</summary>
		public static string[] Lt(string[] values, int start)
		{
			if (values == null || start >= values.Length)
			{
				return new string[0];
			}
			string[] result = new string[values.Length - start];
			Array.Copy(values, start, result, 0, result.Length);
			return result;
		}
	}
}
