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
		public static string Tail(string a, int b) { return GO(a, b); }
		public static bool isEmpty(string a) { return IsEmpty(a); }
		public static long ParseLong(string a) { return xK(a); }
		/// <summary>The texts joined with the separator.</summary>
		public static string Gk(string separator, string[] items) { return GT(items, separator); }
		/// <summary>The integer of a text.</summary>
		public static long xK(string a) { return long.Parse(a.Trim(), System.Globalization.CultureInfo.InvariantCulture); }
		/// <summary>Text from index b up to index c (exclusive).</summary>
		public static string o(string a, int b, int c) { return a.Substring(b, c - b); }
		public static byte[] GetUtf8Bytes(string a) { return Encoding.UTF8.GetBytes(a); }
		/// <summary>Single-byte text of c bytes from offset b.</summary>
		public static string GetString(byte[] a, int b, int c) { return Encoding.ASCII.GetString(a, b, c); }
		public static byte[] CopyRange(byte[] a, int b, int c) { byte[] result = new byte[c]; Array.Copy(a, b, result, 0, c); return result; }

		public static bool TQ(string a) { return a == null || a.Length == 0; }
		/// <summary>A copy of the bytes, in reverse order when reverse is true.</summary>
		public static byte[] x(byte[] a, bool reverse)
		{
			byte[] r = (byte[])a.Clone();
			if (reverse)
			{
				Array.Reverse(r);
			}
			return r;
		}
		/// <summary>The text form of a GUID held in 16 bytes (the byte order of System.Guid).</summary>
		public static string TM(byte[] a) { return new Guid(a).ToString(); }
		public static string Substring(string a, int b, int c) { return a.Substring(b, c); }
		public static string SubstringFrom(string a, int b) { return a.Substring(b); }
		public static string p(string a, int b, int c) { return a.Substring(b, c); }
		public static string GF(string a, char[] b) { return a.TrimEnd(b); }
		public static string GT(System.Collections.Generic.IEnumerable<string> a, string b) { return string.Join(b, a); }
		public static string[] Gx(string a, string b) { return a.Split(new string[] { b }, StringSplitOptions.None); }
		public static string[] SplitString(string a, string b) { return Gx(a, b); }
		/// <summary>Integer of hexadecimal text (chunk sizes, character references).</summary>
		public static int xv(string a) { return int.Parse(a.Trim(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture); }
		public static int xQ(string a) { return int.Parse(a.Trim(), System.Globalization.CultureInfo.InvariantCulture); }
		public static string NewGuid() { return Guid.NewGuid().ToString(); }

		/// <summary>Copy of c bytes from offset b (a, Slice and SubArray are the same copy).</summary>
		public static byte[] a(byte[] a, int b, int c) { return CopyRange(a, b, c); }
		/// <summary>c bytes from offset b as text, one character a byte: DnsClient's C string (ReadCString) and ProtectedKeyImporter's '#'-enclosed hex, which xj decodes.</summary>
		public static string S(byte[] a, int b, int c) { return Encoding.Latin1.GetString(a, b, c); }
		public static byte[] Slice(byte[] a, int b, int c) { return CopyRange(a, b, c); }
		public static byte[] SubArray(byte[] a, int b, int c) { return CopyRange(a, b, c); }
		public static byte[] n(byte[] a) { return a == null ? null : (byte[]) a.Clone(); }
		/// <summary>Reverses the bytes in place (ProtectedKeyImporter's "djb-tweak": a Curve25519 secret stored in reverse order).</summary>
		public static void Tn(byte[] a) { if (a != null) Array.Reverse(a); }
		public static bool z(byte[] a, byte[] b) { return a == null ? b == null : b != null && a.AsSpan().SequenceEqual(b); }
		public static bool BytesEqual(byte[] a, byte[] b) { return z(a, b); }

		/// <summary>Single-byte (Latin-1) text of bytes and back; xE and Gh decode UTF-8 or a named encoding.</summary>
		public static string xh(byte[] a) { return Encoding.Latin1.GetString(a); }
		public static string xE(byte[] a) { return Encoding.UTF8.GetString(a); }
		public static string Gh(byte[] a, string b) { return Encoding.GetEncoding(b).GetString(a); }
		public static string asciiToString(byte[] a, int b, int c) { return Encoding.ASCII.GetString(a, b, c); }
		public static string BytesToString(byte[] a, int b, int c) { return Encoding.ASCII.GetString(a, b, c); }
		public static string GetUtf8String(byte[] a, int b, int c) { return Encoding.UTF8.GetString(a, b, c); }
		public static byte[] xu(string a) { return Encoding.Latin1.GetBytes(a); }
		public static byte[] xW(string a) { return Encoding.ASCII.GetBytes(a); }
		public static byte[] ToAsciiBytes(string a) { return Encoding.ASCII.GetBytes(a); }
		public static byte[] xI(string a) { return Encoding.UTF8.GetBytes(a); }
		public static byte[] GetBytes(string a) { return Encoding.UTF8.GetBytes(a); }

		/// <summary>Lower-case hex of bytes, and bytes of hex text.</summary>
		public static string xd(byte[] a) { return Convert.ToHexString(a).ToLowerInvariant(); }
		public static string ToHex(byte[] a) { return xd(a); }
		public static byte[] xj(byte[] a) { return Convert.FromHexString(Encoding.ASCII.GetString(a)); }
		public static byte[] xj(string a) { return Convert.FromHexString(a); }

		/// <summary>Big-endian integers of c bytes read from offset b, and written.</summary>
		public static int ReadBigEndian(byte[] a, int b, int c) { return (int) ga(a, b, c); } // its callers (DnsMxQuery, PacketBuffer) read <= 4 bytes as an int
		public static long gg(byte[] a, int b, int c) { return h(a, b, c, true); } // little-endian: a CNG blob's ULONG (its Count is ga), LittleEndianCodec
		public static long ga(byte[] a, int b, int c) { long v = 0; for (int i = 0; i < c; i++) v = (v << 8) | a[b + i]; return v; }
		public static int C(byte[] a, int b, int c) { return (int) ReadBigEndian(a, b, c); }
		public static int ToInt32(byte[] a, int b, int c) { return (int) ReadBigEndian(a, b, c); }
		/// <summary>Integer of c bytes from offset b, little-endian when d is set (the QUIC ChaCha20 counter), else big-endian.</summary>
		public static long h(byte[] a, int b, int c, bool d) { if (!d) return ga(a, b, c); long v = 0; for (int i = c - 1; i >= 0; i--) v = (v << 8) | a[b + i]; return v; }
		public static void J(long a, byte[] b, int c, int d) { for (int i = d - 1; i >= 0; i--) { b[c + i] = (byte) a; a >>= 8; } }
		public static byte[] Ge(long a, int b) { byte[] r = new byte[b]; J(a, r, 0, b); return r; }
		public static byte[] GJ(int a, int b) { return Ge(a, b); }
	}
}
