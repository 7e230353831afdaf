using System;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The byte constants of OpenPgpUtil (the caller settles them): the curve OIDs' contents as RFC 6637 writes them into a key
	/// (D secp256r1, S secp384r1, V secp521r1, R Ed25519, a Curve25519, G secp256k1, N/e/J brainpoolP256r1/P384r1/P512r1, the ids
	/// of GetEccAlgorithmId, GetCurveName and SshKeyBlob), and the preferences that a new key's self-signature states (dao230):
	/// t the symmetric algorithms (AES256, AES192, AES128, CAST5, 3DES; the first is the default cipher of ParseSymmetricAlgorithm),
	/// p those of them that FIPS allows, K the hash algorithms (SHA512, SHA384, SHA256, SHA224, SHA1; the first the default of
	/// ParseHashAlgorithm), i the FIPS ones, y the compression algorithms (ZLIB, BZip2, ZIP, none).
	/// </summary>
	internal static class PgpPlaceholders
	{
		public static readonly byte[] D = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x07 };
		public static readonly byte[] S = { 0x2B, 0x81, 0x04, 0x00, 0x22 };
		public static readonly byte[] V = { 0x2B, 0x81, 0x04, 0x00, 0x23 };
		public static readonly byte[] R = { 0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0F, 0x01 };
		public static readonly byte[] a = { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x97, 0x55, 0x01, 0x05, 0x01 };
		public static readonly byte[] G = { 0x2B, 0x81, 0x04, 0x00, 0x0A };
		public static readonly byte[] N = { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x07 };
		public static readonly byte[] e = { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0B };
		public static readonly byte[] J = { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0D };
		public static readonly byte[] t = { 9, 8, 7, 3, 2 };
		public static readonly byte[] p = { 9, 8, 7, 2 };
		public static readonly byte[] K = { 10, 9, 8, 11, 2 };
		public static readonly byte[] i = { 10, 9, 8, 11 };
		public static readonly byte[] y = { 2, 3, 1, 0 };
	}

	/// <summary>OpenPGP's times (OpenPgpUtil's FromTimestamp/ToTimestamp): seconds since 1970 UTC and the local ticks of a DateFormatter.</summary>
	internal static partial class DateUtil
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// FromTimestamp: the local ticks of a time in seconds
		public static long Y(long seconds) { return Epoch.AddSeconds(seconds).ToLocalTime().Ticks; }

		// ToTimestamp: the seconds of local ticks
		public static long V(long ticks) { return (long)(new DateTime(ticks, DateTimeKind.Local).ToUniversalTime() - Epoch).TotalSeconds; }
	}

	internal partial class ByteBuffer
	{
		// OpenPgpUtil's Pt(bytes) (CopyResultToArray: the hash into the output): the buffer set to the bytes (PQ appends them)
		public void Pt(byte[] bytes) { Assign(bytes, 0, bytes.Length); }
	}

	internal partial class ByteBuffer2
	{
		// OpenPgpUtil's E() before comparing a name with the upper-case names (k is exact): the text in upper case
		public void E() { M(f().ToUpperInvariant()); }
	}

	internal static partial class CryptoFactory
	{
		// OpenPgpUtil.ExportEcPoint: the point's bytes, the number unsigned and big-endian
		public static byte[] LX(BigNumber value) { return value.k(); }
	}

	internal static partial class StringUtil2
	{
		// OpenPgpUtil.AppendChecksumBytes (a key number shown in a packet's description; the caller settles it): the bytes as
		// hex text, upper case when asked, a space after each group of that many bytes
		public static byte[] q(int group, byte[] data, bool upper)
		{
			StringBuilder text = new StringBuilder();
			for (int index = 0; data != null && index < data.Length; index++)
			{
				if (index > 0 && group > 0 && index % group == 0) text.Append(' ');
				text.Append(data[index].ToString(upper ? "X2" : "x2"));
			}
			return Encoding.ASCII.GetBytes(text.ToString());
		}
	}
}
