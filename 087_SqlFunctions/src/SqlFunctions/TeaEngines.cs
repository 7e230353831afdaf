using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace SqlFunctions
{
	/// <summary>TEA and XTEA with SymmetricCipher's round count (TeaRounds, 64 by default: 32 cycles of two rounds);
	/// BouncyCastle's TeaEngine and XteaEngine hold the 32 cycles fixed. Big-endian words, as those engines.</summary>
	internal sealed class TeaFamilyEngine : IBlockCipher
	{
		private const uint Delta = 0x9E3779B9;
		private readonly bool extended;
		private readonly int cycles;
		private uint[] k;
		private bool encrypt;

		public TeaFamilyEngine(bool extended, int rounds) { this.extended = extended; this.cycles = Math.Max(1, rounds / 2); }

		public string AlgorithmName { get { return extended ? "XTEA" : "TEA"; } }

		public int GetBlockSize() { return 8; }

		public void Init(bool forEncryption, ICipherParameters parameters)
		{
			byte[] key = ((KeyParameter)parameters).GetKey();
			k = new uint[4];
			for (int i = 0; i < 4; i++) k[i] = Word(key, i * 4);
			encrypt = forEncryption;
		}

		public int ProcessBlock(byte[] input, int inOff, byte[] output, int outOff)
		{
			uint v0 = Word(input, inOff), v1 = Word(input, inOff + 4);
			if (encrypt)
			{
				uint sum = 0;
				for (int i = 0; i < cycles; i++)
				{
					if (extended)
					{
						v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + k[sum & 3]);
						sum += Delta;
						v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + k[(sum >> 11) & 3]);
					}
					else
					{
						sum += Delta;
						v0 += ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
						v1 += ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
					}
				}
			}
			else
			{
				uint sum = unchecked(Delta * (uint)cycles);
				for (int i = 0; i < cycles; i++)
				{
					if (extended)
					{
						v1 -= (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + k[(sum >> 11) & 3]);
						sum -= Delta;
						v0 -= (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + k[sum & 3]);
					}
					else
					{
						v1 -= ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
						v0 -= ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
						sum -= Delta;
					}
				}
			}
			Put(v0, output, outOff);
			Put(v1, output, outOff + 4);
			return 8;
		}

		public int ProcessBlock(ReadOnlySpan<byte> input, Span<byte> output)
		{
			byte[] block = input.Slice(0, GetBlockSize()).ToArray();
			ProcessBlock(block, 0, block, 0);
			block.CopyTo(output);
			return block.Length;
		}

		internal static uint Word(byte[] b, int o) { return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]); }

		internal static void Put(uint v, byte[] b, int o) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
	}

	/// <summary>XXTEA (corrected Block TEA) over a block of SymmetricCipher's BlockSize, 6 + 52/n cycles.</summary>
	internal sealed class XxteaEngine : IBlockCipher
	{
		private const uint Delta = 0x9E3779B9;
		private readonly int blockBytes;
		private uint[] k;
		private bool encrypt;

		public XxteaEngine(int blockBytes) { this.blockBytes = blockBytes; }

		public string AlgorithmName { get { return "XXTEA"; } }

		public int GetBlockSize() { return blockBytes; }

		public void Init(bool forEncryption, ICipherParameters parameters)
		{
			byte[] key = ((KeyParameter)parameters).GetKey();
			k = new uint[4];
			for (int i = 0; i < 4; i++) k[i] = TeaFamilyEngine.Word(key, i * 4);
			encrypt = forEncryption;
		}

		public int ProcessBlock(byte[] input, int inOff, byte[] output, int outOff)
		{
			int n = blockBytes / 4;
			uint[] v = new uint[n];
			for (int i = 0; i < n; i++) v[i] = TeaFamilyEngine.Word(input, inOff + i * 4);
			int cycles = 6 + 52 / n;
			uint y, z, sum;
			if (encrypt)
			{
				sum = 0;
				z = v[n - 1];
				while (cycles-- > 0)
				{
					sum += Delta;
					uint e = (sum >> 2) & 3;
					for (int p = 0; p < n; p++)
					{
						y = v[(p + 1) % n];
						z = v[p] += Mx(y, z, sum, p, e);
					}
				}
			}
			else
			{
				sum = unchecked((uint)cycles * Delta);
				y = v[0];
				while (cycles-- > 0)
				{
					uint e = (sum >> 2) & 3;
					for (int p = n - 1; p >= 0; p--)
					{
						z = v[(p + n - 1) % n];
						y = v[p] -= Mx(y, z, sum, p, e);
					}
					sum -= Delta;
				}
			}
			for (int i = 0; i < n; i++) TeaFamilyEngine.Put(v[i], output, outOff + i * 4);
			return blockBytes;
		}

		public int ProcessBlock(ReadOnlySpan<byte> input, Span<byte> output)
		{
			byte[] block = input.Slice(0, GetBlockSize()).ToArray();
			ProcessBlock(block, 0, block, 0);
			block.CopyTo(output);
			return block.Length;
		}

		private uint Mx(uint y, uint z, uint sum, int p, uint e) { return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z)); }
	}
}
