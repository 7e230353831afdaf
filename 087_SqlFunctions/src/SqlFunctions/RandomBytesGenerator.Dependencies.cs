using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>RandomBytesGenerator's listener: the generator keeps it and calls nothing on it.</summary>
	internal interface RandomEvents
	{
	}

	/// <summary>
	/// RandomBytesGenerator's algorithm 0, a generator seeded by the key: no twin settles its algorithm, so it is
	/// the plainest deterministic one, SHA-256 of the seed and a block counter, the same bytes for the same key.
	/// </summary>
	internal sealed class SeededGenerator
	{
		private byte[] seed = new byte[0];

		private long counter;

		// RandomBytesGenerator.InitializeGenerator: starts over from the key
		public void Seed(byte[] key)
		{
			this.seed = (byte[])key.Clone();
			this.counter = 0;
		}

		// RandomBytesGenerator.FillRandomBytes: fills the array with the next bytes
		public void NextBytes(ref byte[] bytes)
		{
			byte[] input = new byte[this.seed.Length + 8];
			Buffer.BlockCopy(this.seed, 0, input, 0, this.seed.Length);
			for (int offset = 0; offset < bytes.Length; offset += 32)
			{
				BitConverter.GetBytes(this.counter++).CopyTo(input, this.seed.Length);
				byte[] block = SHA256.HashData(input);
				Buffer.BlockCopy(block, 0, bytes, offset, Math.Min(32, bytes.Length - offset));
			}
		}
	}

	/// <summary>RandomBytesGenerator's algorithm 4: RC4's keystream (088's Rc4Cipher runs the same two steps),
	/// and its state array that the "RC4SArray" setting shows.</summary>
	internal sealed class Rc4Generator
	{
		private readonly int[] state = new int[256];

		private int i;

		private int j;

		// the key schedule
		public void Initialize(byte[] key)
		{
			for (int n = 0; n < 256; n++)
			{
				this.state[n] = n;
			}
			for (int n = 0, m = 0; n < 256; n++)
			{
				m = (m + this.state[n] + key[n % key.Length]) & 255;
				(this.state[n], this.state[m]) = (this.state[m], this.state[n]);
			}
			this.i = this.j = 0;
		}

		// the next keystream bytes
		public void GetBytes(byte[] bytes)
		{
			for (int n = 0; n < bytes.Length; n++)
			{
				this.i = (this.i + 1) & 255;
				this.j = (this.j + this.state[this.i]) & 255;
				(this.state[this.i], this.state[this.j]) = (this.state[this.j], this.state[this.i]);
				bytes[n] = (byte)this.state[(this.state[this.i] + this.state[this.j]) & 255];
			}
		}

		// the state array
		public int[] GetState()
		{
			return (int[])this.state.Clone();
		}
	}

	/// <summary>RandomBytesGenerator's algorithm 3: the system's cryptographically strong generator.</summary>
	internal sealed class SecureRandomSource
	{
		public void GetBytes(byte[] bytes)
		{
			RandomNumberGenerator.Fill(bytes);
		}
	}

	internal static partial class AlgorithmFactory
	{
		// RandomBytesGenerator's algorithm 1: the platform's generator, and count bytes of it from offset
		public static RandomNumberGenerator CreateRandomNumberGenerator()
		{
			return RandomNumberGenerator.Create();
		}

		public static void GetRandomBytes(RandomNumberGenerator generator, byte[] bytes, int offset, int count)
		{
			generator.GetBytes(bytes, offset, count);
		}
	}

	internal sealed partial class ByteBuffer
	{
		// RandomBytesGenerator's algorithm 2: the key's integer value as its text reads, 0 if it reads as none (the caller
		// then seeds with the key's checksum)
		public int ToInt32()
		{
			int value;
			return int.TryParse(GetString(), out value) ? value : 0;
		}
	}

	internal static partial class ByteUtility
	{
		// RandomBytesGenerator's algorithm 2: a checksum of count bytes from offset, their CRC-32 (Crc32Hash.n) as an int
		public static int Checksum(byte[] data, int offset, int count)
		{
			uint crc = 0xFFFFFFFF;
			for (int n = offset; n < offset + count; n++)
			{
				crc = Crc32Hash.n(crc, data[n]);
			}
			return (int)~crc;
		}
	}
}
