using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace DataAccess
{
	// Further string helpers of StringUtil, under the names that the data access, OAuth and cache code calls.
	internal static partial class StringUtil
	{
		/// <summary>The message of an error ("" for none).</summary>
		public static string GetMessage(Exception a) { return sw(a); }
		public static string GetErrorMessage(Exception a) { return sw(a); }
		/// <summary>The details kept with a provider error raised over another error: its message (090's twin, StringUtil2.GetExceptionDetails).</summary>
		public static string GetExceptionDetails(Exception a) { return sw(a); }
		public static bool FileExists(string a) { return !string.IsNullOrEmpty(a) && File.Exists(a); }

		/// <summary>The error with its type, message and stack trace.</summary>
		public static string ExceptionToString(Exception a) { return a == null ? "" : a.ToString(); }
		public static string StackTraceToString(Exception a) { return ExceptionToString(a); }

		/// <summary>Whether the error or one of its inner errors is of that type.</summary>
		public static bool ContainsException(Exception a, Type b)
		{
			for (Exception e = a; e != null; e = e.InnerException)
			{
				if (b.IsInstanceOfType(e)) return true;
			}
			return false;
		}

		public static bool ab(Exception a, Type b) { return ContainsException(a, b); }

		/// <summary>The first value unless it is null.</summary>
		public static string Coalesce(string a, string b) { return a ?? b; }

		/// <summary>The value unless it is null or empty.</summary>
		public static string ValueOrDefault(string a, string b) { return II(a, b); }

		public static bool ParseBool(string a, bool b) { return ToBoolean(a, b); }
		public static bool ToBool(string a, bool b) { return ToBoolean(a, b); }
		public static int ToInt(string a, int b) { return Kh(a, b); }

		public static long ParseLong(string a, long b)
		{
			long result;
			return a != null && long.TryParse(a.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : b;
		}

		public static bool AreEqual(string a, string b) { return a == null ? b == null : a.Equals(b); }
		public static bool MatchesIgnoreCase(string a, string b) { return EqualsIgnoreCase(a, b); }
		public static bool ContainsIgnoreCase(string a, string b) { return a != null && b != null && a.IndexOf(b, StringComparison.OrdinalIgnoreCase) >= 0; }
		public static bool IsStartWithIgnoreCase(string a, string b) { return a != null && b != null && a.StartsWith(b, StringComparison.OrdinalIgnoreCase); }

		/// <summary>Whether a starts with b (ignoring case when c is set).</summary>
		public static bool CS(string a, string b, bool c) { return a != null && b != null && a.StartsWith(b, c ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal); }

		/// <summary>Whether a ends with b (ignoring case when c is set).</summary>
		public static bool CC(string a, string b, bool c) { return a != null && b != null && a.EndsWith(b, c ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal); }

		/// <summary>The index of the value in the list, ignoring case (-1 when it is not there).</summary>
		public static int IndexOfIgnoreCase(string[] a, string b)
		{
			if (a == null) return -1;
			for (int i = 0; i < a.Length; i++)
			{
				if (EqualsIgnoreCase(a[i], b)) return i;
			}
			return -1;
		}

		public static int IG(string[] a, string b) { return IndexOfIgnoreCase(a, b); }

		public static string[] YK(string a, char b) { return a.Split(b); }

		/// <summary>Splits on a separator text; with b set the parts are trimmed.</summary>
		public static string[] Cr(string a, bool b, string c)
		{
			string[] parts = Split(a, c);
			if (b) for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
			return parts;
		}

		/// <summary>A file of a folder.</summary>
		public static string o(string a, string b) { return Path.Combine(a, b); }

		public static string Yh(string a, params object[] b) { return Format(a, b); }
		public static string FormatString(string a, string[] b) { return Format(a, (object[]) b); }
		public static string FormatText(string a, string[] b) { return Format(a, (object[]) b); }

		public static string Mn(byte[] a) { return Convert.ToBase64String(a); }

		/// <summary>The base64url form (RFC 4648, no padding) of the text's UTF-8 bytes.</summary>
		public static string EncodeBase64Url(string a) { return EncodeBase64Url(Encoding.UTF8.GetBytes(a)); }
		/// <summary>Bytes (a JWT signature) in base64url without padding.</summary>
		public static string EncodeBase64Url(byte[] a) { return Convert.ToBase64String(a).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }

		public static string ToHexString(byte[] a) { return Convert.ToHexStringLower(a); }

		public static string UrlDecode(string a) { return WebUtility.UrlDecode(a); }

		/// <summary>The bytes as text in the named encoding.</summary>
		public static string YC(byte[] a, string encodingName) { return StringUtil2.Gh(a, encodingName); }

		/// <summary>The base64 form of the text's UTF-8 bytes (a Basic authorization's user:password).</summary>
		public static string Mw(string a) { return EncodeBase64(a); }

		public static byte[] GetBytes(string a) { return sM(a); }
		public static bool KT(string a, bool b) { return ToBoolean(a, b); }
		public static long KC(string a, long b) { return ParseLong(a, b); }
		public static string LongToString(long a) { return a.ToString(CultureInfo.InvariantCulture); }
		public static string CombinePath(string a, string b) { return Path.Combine(a, b); }
		public static string i(string a) { return Hp(a); }
		public static string GetPlatform() { return GetPlatformName(); }
		public static bool Ip(string a, string b) { return EqualsIgnoreCase(a, b); }

		/// <summary>Whether a contains b (ignoring case when c is set).</summary>
		public static bool CQ(string a, string b, bool c) { return a != null && b != null && a.IndexOf(b, c ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0; }

		/// <summary>Whether the text is a number made of digits only.</summary>
		public static bool sp(string a) { return aH(a); }

		/// <summary>The text without the given character at its start.</summary>
		public static string Ye(string a, char b) { return a == null ? null : a.TrimStart(b); }

		/// <summary>The words between any of the delimiter characters (empty words dropped); with b set they are trimmed.</summary>
		public static string[] Tokenize(string a, bool b, string delimiters)
		{
			string[] parts = a.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			if (b) for (int k = 0; k < parts.Length; k++) parts[k] = parts[k].Trim();
			return parts;
		}

		public static string RegexReplace(string a, string pattern, string replacement) { return System.Text.RegularExpressions.Regex.Replace(a, pattern, replacement); }

		/// <summary>A value of a URL query, encoded (spaces as '+').</summary>
		public static string aQ(string a) { return WebUtility.UrlEncode(a); }
	}
}
