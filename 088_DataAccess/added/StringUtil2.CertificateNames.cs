using System;
using System.Text;

namespace DataAccess
{
	// Further text and byte helpers of StringUtil2, under the names that the certificate, MIME and stream code calls.
	internal static partial class StringUtil2
	{
		public static string NullToEmpty(string a) { return a ?? ""; }
		public static bool IsEmpty(string a) { return string.IsNullOrEmpty(a); }
		public static bool IsNullOrEmpty(string a) { return string.IsNullOrEmpty(a); }
		public static string trim(string a) { return a.Trim(); }

		/// <summary>The text from start up to (not including) end.</summary>
		public static string substring(string a, int start, int end) { return a.Substring(start, end - start); }
		public static string SubstringRange(string a, int start, int end) { return substring(a, start, end); }

		public static byte[] AsciiBytes(string a) { return Encoding.ASCII.GetBytes(a); }
		public static byte[] toAsciiBytes(string a) { return AsciiBytes(a); }
		public static byte[] ToUtf8Bytes(string a) { return Encoding.UTF8.GetBytes(a); }
		public static byte[] ToBytes(string a) { return ToUtf8Bytes(a); }
		public static string DecodeString(byte[] a) { return Encoding.UTF8.GetString(a); }
		public static string FromBytes(byte[] a) { return DecodeString(a); }
		public static string ToText(byte[] a) { return DecodeString(a); }
		public static byte[] EncodeString(string a, string charset) { return Encoding.GetEncoding(charset).GetBytes(a); }
		public static byte[] FromBase64(string a) { return Convert.FromBase64String(a); }
		public static byte[] FromHex(string a) { return Convert.FromHexString(a); }

		public static byte[] copyOf(byte[] a) { return (byte[]) a.Clone(); }

		public static byte[] copyRange(byte[] a, int offset, int length) { return CopyRange(a, offset, length); }
	}
}
