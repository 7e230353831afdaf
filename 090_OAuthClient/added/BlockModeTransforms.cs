// The block modes of 087's readable twin (added/BlockModeTransforms.cs), under the names 090's Blowfish transforms use.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace OAuthClient
{
	/// <summary>
	/// The block cipher transforms' common part under the names the Blowfish transforms use (n the working block that the
	/// cipher runs on in place, bhc the mode, W CanReuseTransform, bgw CanTransformMultipleBlocks), handed to BouncyCastle's
	/// modes (ECB, CBC, CFB and OFB by the feedback size) and paddings over the subclass's cipher; a final block resets the
	/// chain to the IV.
	/// </summary>
	internal abstract class BlockModeTransformBase : ICryptoTransform, IBlockCipher
	{
		protected byte[] n;
		protected CipherMode bhc;
		protected bool W;
		protected bool bgw;
		private readonly BufferedBlockCipher cipher;
		private readonly int outputBlockSize;
		private readonly bool zeros;

		protected BlockModeTransformBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize, bool encrypting)
		{
			this.n = new byte[blockSize];
			this.bhc = mode;
			this.outputBlockSize = outputBlockSize;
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
			KeyParameter key = new KeyParameter(new byte[blockSize]);
			this.cipher.Init(encrypting, mode == CipherMode.ECB ? key : new ParametersWithIV(key, iv, 0, blockSize));
		}

		/// <summary>Runs the cipher on n in place.</summary>
		protected abstract void RunCipher();

		string IBlockCipher.AlgorithmName => this.GetType().Name;

		void IBlockCipher.Init(bool forEncryption, ICipherParameters parameters)
		{
		}

		int IBlockCipher.GetBlockSize() => this.n.Length;

		int IBlockCipher.ProcessBlock(byte[] inBuf, int inOff, byte[] outBuf, int outOff)
		{
			return ((IBlockCipher)this).ProcessBlock(inBuf.AsSpan(inOff), outBuf.AsSpan(outOff));
		}

		int IBlockCipher.ProcessBlock(ReadOnlySpan<byte> input, Span<byte> output)
		{
			input.Slice(0, this.n.Length).CopyTo(this.n);
			this.RunCipher();
			this.n.CopyTo(output);
			return this.n.Length;
		}

		public int InputBlockSize => this.n.Length;

		public int OutputBlockSize => this.outputBlockSize;

		public bool CanTransformMultipleBlocks => this.bgw;

		public bool CanReuseTransform => this.W;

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
			catch (Org.BouncyCastle.Crypto.CryptoException e)
			{
				throw new CryptographicException(e.Message, e);
			}
		}

		public void Dispose()
		{
			Array.Clear(this.n);
			this.cipher.Reset();
		}
	}

	/// <summary>The encrypting transform of a block cipher: EncryptBlocks enciphers n.</summary>
	internal abstract class BlockEncryptorBase : BlockModeTransformBase
	{
		protected BlockEncryptorBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, blockSize, outputBlockSize, mode, padding, feedbackSize, true)
		{
		}

		protected abstract void EncryptBlocks();

		protected override void RunCipher()
		{
			this.EncryptBlocks();
		}
	}

	/// <summary>The decrypting transform of a block cipher: DecryptBlocks deciphers n (enciphers it in CFB and OFB).</summary>
	internal abstract class BlockDecryptorBase : BlockModeTransformBase
	{
		protected BlockDecryptorBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, blockSize, outputBlockSize, mode, padding, feedbackSize, false)
		{
		}

		protected abstract void DecryptBlocks();

		protected override void RunCipher()
		{
			this.DecryptBlocks();
		}
	}
}
