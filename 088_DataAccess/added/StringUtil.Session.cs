using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace DataAccess
{
	// Helpers whose callers name what they do (the OAuth flow's wait, the SQL Server date range, the request
	// validator's texts, the registration's paths, the GA request builder's numeric filter, the binary copies and
	// hexadecimal texts of the EDI and certificate code).
	internal static partial class StringUtil
	{
		public static DateTime Now() { return DateTime.Now; }
		public static DateTime AddSeconds(DateTime date, int seconds) { return date.AddSeconds(seconds); }
		/// <summary>1 when the first date is the later, -1 when it is the earlier, 0 when they are equal.</summary>
		public static int CompareDates(DateTime first, DateTime second) { return first.CompareTo(second); }
		public static bool IsAfter(DateTime date, DateTime limit) { return date > limit; }
		public static bool IsBefore(DateTime date, DateTime limit) { return date < limit; }
		/// <summary>Bytes as text in the named character set (UTF-8 when none is named).</summary>
		public static string GetString(byte[] bytes, string charset) { return Encoding.GetEncoding(NormalizeEncodingName(charset)).GetString(bytes); }
		public static string GetDirectoryName(string path) { return Path.GetDirectoryName(path); }
		/// <summary>The exception's stack trace (087's MirorelUtils.GetStackTrace).</summary>
		public static string GetStackTrace(Exception exception) { return exception.StackTrace; }
		public static string IfNull(string value, string defaultValue) { return value ?? defaultValue; }
		public static bool IsInteger(string text) { return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _); }
		public static bool IsNumeric(string text) { return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _); }
		public static bool Exists(string path) { return File.Exists(path) || Directory.Exists(path); }
		public static bool IsDirectory(string path) { return Directory.Exists(path); }
		/// <summary>A number as text (DATEDIFF's result, a tracked table's version).</summary>
		public static string ae(long value) { return value.ToString(CultureInfo.InvariantCulture); }
	}

	internal static partial class StringUtil2
	{
		public static byte[] CopyOf(byte[] bytes) { return bytes == null ? null : (byte[])bytes.Clone(); }
		public static byte[] CopyBytes(byte[] bytes) { return CopyOf(bytes); }
		public static byte[] HexToBytes(string hex) { return Convert.FromHexString(hex); }
		public static int HexToInt(string hex) { return Convert.ToInt32(hex, 16); }
		public static long HexToLong(string hex) { return Convert.ToInt64(hex, 16); }
	}
}

namespace DataAccess
{
	internal static partial class StringUtil
	{
		/// <summary>
		/// A name read from a JSON document with its escapes decoded: ColumnFlattener names a column from a path with
		/// it where 087's twin (EvdeFen.Connect.cs, the same flattener) calls StringUtil2.oh, the shared JSON unescape
		/// (\", \\, \n, \uXXXX, ...; a text without a backslash as it is). CertificateRuleSet's codes and messages go
		/// through it too.
		/// </summary>
		public static string aZ(string text) { return SqlFunctions.StringUtil2.oh(text); }
	}
}
