// CryptoService reads the components' static switches as Defaults: hmp (FIPS) and x() (Windows) are EmptyBytes'.
global using Defaults = DataAccess.EmptyBytes;

namespace DataAccess
{
	internal partial class EmptyBytes
	{
		/// <summary>The process's crypto switches that CryptoService reads beside hmp (FIPS) as Defaults: hmr allows the
		/// shorter keys of RC2, RC4, Blowfish and CAST5 (off: the minimum is 112 bits), t chooses the random generator (2
		/// "hash_drbg", else "rng"); like hmp, off unless a caller sets them.</summary>
		public static bool hmr;

		public static int t;

		/// <summary>The local path separator: SftpFileSystem takes a remote path as absolute when it starts with
		/// NormalizeSeparator(allowBackslash, hmn), which maps "\" to "/", so hmn is the platform's separator.</summary>
		public static readonly string hmn = System.IO.Path.DirectorySeparatorChar.ToString();
	}

	internal partial class ByteBuilder
	{
		/// <summary>Whether two byte arrays are equal (the MAC and integrity tags of SSH, QUIC and TLS, SFTP handles).</summary>
		public static bool bP(byte[] a, byte[] b) { return AreEqual(a, b); }
	}

	internal static partial class StringUtil2
	{
		/// <summary>A text's bytes and back without a charset named: UTF-8, as DecodeString (AS2Sender's receipts and MIC).</summary>
		public static byte[] EncodeText(string text) { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); }

		public static string DecodeText(byte[] data) { return DecodeString(data); }
	}
}
