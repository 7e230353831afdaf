using System;
using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// The TLS pseudo-random functions of PortableCoreLib.PrfByVersion (secret, label and seed together, length): q SSL 3.0's key
	/// derivation (RFC 6101 6.2.2), U TLS 1.0/1.1's P_MD5 XOR P_SHA1 (RFC 2246 5), Y and i TLS 1.2's P_SHA256 and P_SHA384
	/// (RFC 5246 5), picked as PortableCoreLib picks by its hash index (1 SHA-256, 2 SHA-384, else MD5/SHA-1).
	/// </summary>
	internal static class PrfAlgorithms
	{
		public static byte[] q(byte[] secret, byte[] seed, int length)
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
				byte[] inner = SHA1.HashData(Concat(salt, secret, seed));
				byte[] block = MD5.HashData(Concat(secret, inner));
				int count = Math.Min(block.Length, length - position);
				Array.Copy(block, 0, output, position, count);
				position += count;
			}
			return output;
		}

		public static byte[] U(byte[] secret, byte[] seed, int length)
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

		public static byte[] Y(byte[] secret, byte[] seed, int length) { return Expand(HashAlgorithmName.SHA256, secret, seed, length); }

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

		// The parts one after another (SSL 3.0's hash inputs).
		private static byte[] Concat(params byte[][] parts)
		{
			int total = 0;
			foreach (byte[] part in parts) total += part.Length;
			byte[] result = new byte[total];
			int position = 0;
			foreach (byte[] part in parts)
			{
				Array.Copy(part, 0, result, position, part.Length);
				position += part.Length;
			}
			return result;
		}
	}
}
