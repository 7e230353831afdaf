using System;
using System.Globalization;
using System.Text;

namespace DataAccess
{
	// Helpers whose callers name what they do (the OAuth flow's wait, the SQL Server date range, the request
	// validator's texts, the registration's paths, the GA request builder's numeric filter, the binary copies and
	// hexadecimal texts of the EDI and certificate code).
	internal static partial class StringUtil
	{
		public static DateTime Now() { return DateTimeValue.U().iN(); }
		public static DateTime AddSeconds(DateTime date, int seconds) { return date.AddSeconds(seconds); }
		/// <summary>1 when the first date is the later, -1 when it is the earlier, 0 when they are equal.</summary>
		public static int CompareDates(DateTime first, DateTime second) { return first.CompareTo(second); }
		public static bool IsAfter(DateTime date, DateTime limit) { return date > limit; }
		public static bool IsBefore(DateTime date, DateTime limit) { return date < limit; }
		/// <summary>Bytes as text in the named character set (UTF-8 when none is named).</summary>
		public static string GetString(byte[] bytes, string charset) { return Encoding.GetEncoding(NormalizeEncodingName(charset)).GetString(bytes); }
		public static string GetDirectoryName(string path) { return Ha(path); }
		/// <summary>The exception's stack trace (087's MirorelUtils.GetStackTrace).</summary>
		public static string GetStackTrace(Exception exception) { return exception.StackTrace; }
		public static string IfNull(string value, string defaultValue) { return value ?? defaultValue; }
		public static bool IsNumeric(string text) { return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _); }
		public static bool Exists(string path) { return C(path); }
		public static bool IsDirectory(string path) { return HJ(path); }
	}

	internal static partial class StringUtil2
	{
		public static byte[] CopyOf(byte[] bytes) { return n(bytes); }
		public static byte[] CopyBytes(byte[] bytes) { return n(bytes); }
		public static byte[] HexToBytes(string hex) { return FromHex(hex); }
		public static int HexToInt(string hex) { return xv(hex); }
		public static long HexToLong(string hex) { return Convert.ToInt64(hex, 16); }
	}
}
