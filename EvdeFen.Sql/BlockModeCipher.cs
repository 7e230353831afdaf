using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The block cipher transforms' common part that the drivers' Blowfish transforms (087, 089, 090) hand their work to:
	/// BouncyCastle's modes (ECB, CBC, CFB and OFB by the feedback size) and paddings (PKCS7, X9.23, ISO 10126; Zeros by
	/// hand) over the transform's own cipher, which runs in place on its working block; a final block resets the chain to
	/// the IV.
	/// </summary>
	public sealed class BlockModeCipher : IBlockCipher
	{
		private readonly byte[] block;
		private readonly Action runCipher;
		private readonly BufferedBlockCipher cipher;
		private readonly bool zeros;

		public BlockModeCipher(byte[] block, Action runCipher, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize, bool encrypting)
		{
			this.block = block;
			this.runCipher = runCipher;
			IBlockCipherMode chain = mode switch
			{
				CipherMode.ECB => new EcbBlockCipher(this),
				CipherMode.CBC => new CbcBlockCipher(this),
				CipherMode.CFB => new CfbBlockCipher(this, feedbackSize),
				CipherMode.OFB => new OfbBlockCipher(this, feedbackSize),
				_ => throw new CryptographicException("The cipher mode " + mode + " is not supported."),
			};
			IBlockCipherPadding pad = padding switch
			{
				PaddingMode.PKCS7 => new Pkcs7Padding(),
				PaddingMode.ANSIX923 => new X923Padding(),
				PaddingMode.ISO10126 => new ISO10126d2Padding(),
				_ => null,
			};
			this.cipher = pad == null ? new BufferedBlockCipher(chain) : new PaddedBufferedBlockCipher(chain, pad);
			this.zeros = encrypting && padding == PaddingMode.Zeros;
			KeyParameter key = new KeyParameter(new byte[block.Length]);
			this.cipher.Init(encrypting, mode == CipherMode.ECB ? key : new ParametersWithIV(key, iv, 0, block.Length));
		}

		string IBlockCipher.AlgorithmName => nameof(BlockModeCipher);

		void IBlockCipher.Init(bool forEncryption, ICipherParameters parameters)
		{
		}

		int IBlockCipher.GetBlockSize() => this.block.Length;

		int IBlockCipher.ProcessBlock(byte[] inBuf, int inOff, byte[] outBuf, int outOff)
		{
			return ((IBlockCipher)this).ProcessBlock(inBuf.AsSpan(inOff), outBuf.AsSpan(outOff));
		}

		int IBlockCipher.ProcessBlock(ReadOnlySpan<byte> input, Span<byte> output)
		{
			input.Slice(0, this.block.Length).CopyTo(this.block);
			this.runCipher();
			this.block.CopyTo(output);
			return this.block.Length;
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			return this.cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			int rest = this.cipher.GetOutputSize(inputCount) % this.cipher.GetBlockSize();
			if (this.zeros && rest != 0)
			{
				byte[] padded = new byte[inputCount + this.cipher.GetBlockSize() - rest];
				Array.Copy(inputBuffer, inputOffset, padded, 0, inputCount);
				(inputBuffer, inputOffset, inputCount) = (padded, 0, padded.Length);
			}
			try
			{
				return this.cipher.DoFinal(inputBuffer, inputOffset, inputCount);
			}
			catch (CryptoException e)
			{
				throw new CryptographicException(e.Message, e);
			}
		}

		public void Reset()
		{
			this.cipher.Reset();
		}
	}
}
