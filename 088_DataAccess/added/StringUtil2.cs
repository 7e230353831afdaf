using System;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// Text and byte helpers of the protocol components (names as the callers use them).
	/// </summary>
	internal static partial class StringUtil2
	{
		public static bool EqualsIgnoreCase(string a, string b) { return a == null ? b == null : string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool Gd(string a, string b) { return EqualsIgnoreCase(a, b); }
		/// <summary>Text from index b to the end.</summary>
		public static string GO(string a, int b) { return a.Substring(b); }
		/// <summary>Text from index b up to index c (exclusive).</summary>
		public static string o(string a, int b, int c) { return a.Substring(b, c - b); }
		public static byte[] GetUtf8Bytes(string a) { return Encoding.UTF8.GetBytes(a); }
		/// <summary>Single-byte text of c bytes from offset b.</summary>
		public static string GetString(byte[] a, int b, int c) { return Encoding.ASCII.GetString(a, b, c); }
		public static byte[] CopyRange(byte[] a, int b, int c) { byte[] result = new byte[c]; Array.Copy(a, b, result, 0, c); return result; }
	}
}
