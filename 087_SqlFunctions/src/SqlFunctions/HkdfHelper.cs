using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// The TLS pseudo-random functions of TlsHandshakeState.ComputePrf (secret, label and seed together, length), 088's
	/// PrfAlgorithms: v SSL 3.0's key derivation (RFC 6101 6.2.2), G TLS 1.0/1.1's P_MD5 XOR P_SHA1 (RFC 2246 5), m and
	/// i TLS 1.2's P_SHA256 and P_SHA384 (RFC 5246 5).
	/// </summary>
	internal static partial class HkdfHelper
	{
		// 088's PrfAlgorithms.q: SSL 3.0
		public static byte[] v(byte[] secret, byte[] seed, int length)
		{
			byte[] output = new byte[length];
			int position = 0;
			for (int round = 1; position < length; round++)
			{
				byte[] salt = new byte[round];
				for (int i = 0; i < round; i++)
				{
					salt[i] = (byte)('A' + round - 1);
				}
				byte[] inner = SHA1.HashData(TlsUtilities.ConcatThree(salt, secret, seed));
				byte[] block = MD5.HashData(TlsUtilities.ConcatTwo(secret, inner));
				int count = Math.Min(block.Length, length - position);
				Array.Copy(block, 0, output, position, count);
				position += count;
			}
			return output;
		}

		// 088's PrfAlgorithms.U: TLS 1.0/1.1
		public static byte[] G(byte[] secret, byte[] seed, int length)
		{
			int half = (secret.Length + 1) / 2;
			byte[] first = new byte[half];
			byte[] second = new byte[half];
			Array.Copy(secret, 0, first, 0, half);
			Array.Copy(secret, secret.Length - half, second, 0, half);
			byte[] md5 = Expand(HashAlgorithmName.MD5, first, seed, length);
			byte[] sha1 = Expand(HashAlgorithmName.SHA1, second, seed, length);
			for (int i = 0; i < length; i++)
			{
				md5[i] ^= sha1[i];
			}
			return md5;
		}

		// 088's PrfAlgorithms.Y: TLS 1.2 with SHA-256
		public static byte[] m(byte[] secret, byte[] seed, int length) { return Expand(HashAlgorithmName.SHA256, secret, seed, length); }

		// 088's PrfAlgorithms.i: TLS 1.2 with SHA-384
		public static byte[] i(byte[] secret, byte[] seed, int length) { return Expand(HashAlgorithmName.SHA384, secret, seed, length); }

		// P_hash: HMAC_hash(secret, A(i) + seed) for A(0) = seed, A(i) = HMAC_hash(secret, A(i-1)).
		private static byte[] Expand(HashAlgorithmName hash, byte[] secret, byte[] seed, int length)
		{
			using (IncrementalHash hmac = IncrementalHash.CreateHMAC(hash, secret))
			{
				byte[] output = new byte[length];
				byte[] a = seed;
				int position = 0;
				while (position < length)
				{
					hmac.AppendData(a);
					a = hmac.GetHashAndReset();
					hmac.AppendData(a);
					hmac.AppendData(seed);
					byte[] block = hmac.GetHashAndReset();
					int count = Math.Min(block.Length, length - position);
					Array.Copy(block, 0, output, position, count);
					position += count;
				}
				return output;
			}
		}
	}
}
