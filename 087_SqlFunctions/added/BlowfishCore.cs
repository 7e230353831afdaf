using System.Numerics;

namespace SqlFunctions
{
	/// <summary>
	/// The Blowfish cipher under the names the transforms call (BlowfishEncryptTransform, BlowfishModeTransform): W the key
	/// schedule into the 18 subkeys and four S-boxes, r a block of 8 bytes enciphered in place, E deciphered in place.
	/// The initial subkeys and S-boxes are Blowfish's fixed ones, the fractional hexadecimal digits of pi in order; they are
	/// calculated here once (Machin's formula) rather than held as a table, which no part holds.
	/// </summary>
	internal static class EF
	{
		private static uint[] piWords;

		private static uint[] PiWords()
		{
			if (piWords == null)
			{
				int count = 18 + 4 * 256;
				int bits = count * 32 + 64;
				BigInteger one = BigInteger.One << bits;
				BigInteger pi = 16 * ArcTangentInverse(5, one) - 4 * ArcTangentInverse(239, one);
				BigInteger fraction = (pi - (3 * one)) >> 64;
				uint[] words = new uint[count];
				for (int i = count - 1; i >= 0; i--)
				{
					words[i] = (uint)(fraction & uint.MaxValue);
					fraction >>= 32;
				}
				piWords = words;
			}
			return piWords;
		}

		/// <summary>arctan(1/x) in fixed point, one being 1.</summary>
		private static BigInteger ArcTangentInverse(int x, BigInteger one)
		{
			BigInteger power = one / x;
			BigInteger sum = power;
			int squared = x * x;
			for (int n = 3; !power.IsZero; n += 2)
			{
				power /= squared;
				if ((n & 2) != 0)
				{
					sum -= power / n;
				}
				else
				{
					sum += power / n;
				}
			}
			return sum;
		}

		public static void W(byte[] key, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3)
		{
			uint[] words = PiWords();
			System.Array.Copy(words, 0, p, 0, 18);
			System.Array.Copy(words, 18, s0, 0, 256);
			System.Array.Copy(words, 18 + 256, s1, 0, 256);
			System.Array.Copy(words, 18 + 512, s2, 0, 256);
			System.Array.Copy(words, 18 + 768, s3, 0, 256);
			int k = 0;
			for (int i = 0; i < 18; i++)
			{
				uint data = 0;
				for (int j = 0; j < 4; j++)
				{
					data = (data << 8) | key[k];
					k = (k + 1) % key.Length;
				}
				p[i] ^= data;
			}
			uint left = 0, right = 0;
			for (int i = 0; i < 18; i += 2)
			{
				Encipher(ref left, ref right, p, s0, s1, s2, s3);
				p[i] = left;
				p[i + 1] = right;
			}
			foreach (uint[] box in new[] { s0, s1, s2, s3 })
			{
				for (int i = 0; i < 256; i += 2)
				{
					Encipher(ref left, ref right, p, s0, s1, s2, s3);
					box[i] = left;
					box[i + 1] = right;
				}
			}
		}

		public static void r(byte[] block, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3)
		{
			uint left = ReadWord(block, 0), right = ReadWord(block, 4);
			Encipher(ref left, ref right, p, s0, s1, s2, s3);
			WriteWord(block, 0, left);
			WriteWord(block, 4, right);
		}

		public static void E(byte[] block, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3)
		{
			uint left = ReadWord(block, 0), right = ReadWord(block, 4);
			for (int i = 17; i > 1; i--)
			{
				left ^= p[i];
				right ^= F(left, s0, s1, s2, s3);
				(left, right) = (right, left);
			}
			(left, right) = (right, left);
			right ^= p[1];
			left ^= p[0];
			WriteWord(block, 0, left);
			WriteWord(block, 4, right);
		}

		private static void Encipher(ref uint left, ref uint right, uint[] p, uint[] s0, uint[] s1, uint[] s2, uint[] s3)
		{
			for (int i = 0; i < 16; i++)
			{
				left ^= p[i];
				right ^= F(left, s0, s1, s2, s3);
				(left, right) = (right, left);
			}
			(left, right) = (right, left);
			right ^= p[16];
			left ^= p[17];
		}

		private static uint F(uint x, uint[] s0, uint[] s1, uint[] s2, uint[] s3)
		{
			return ((s0[x >> 24] + s1[(x >> 16) & 0xFF]) ^ s2[(x >> 8) & 0xFF]) + s3[x & 0xFF];
		}

		private static uint ReadWord(byte[] block, int offset)
		{
			return (uint)(block[offset] << 24 | block[offset + 1] << 16 | block[offset + 2] << 8 | block[offset + 3]);
		}

		private static void WriteWord(byte[] block, int offset, uint value)
		{
			block[offset] = (byte)(value >> 24);
			block[offset + 1] = (byte)(value >> 16);
			block[offset + 2] = (byte)(value >> 8);
			block[offset + 3] = (byte)value;
		}
	}
}
