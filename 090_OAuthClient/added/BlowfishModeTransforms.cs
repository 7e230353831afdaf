using System;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The block cipher transforms' common part under the names the Blowfish transforms use (n the working block that the cipher runs on in place, bhc the mode, W CanReuseTransform, bgw CanTransformMultipleBlocks):
	/// the modes and paddings are EvdeFen.Sql's BlockModeCipher, over the subclass's cipher.
	/// </summary>
	internal abstract class BlowfishTransformBase : ICryptoTransform
	{
		protected byte[] n;
		protected CipherMode bhc;
		protected bool W;
		protected bool bgw;
		private readonly BlockModeCipher cipher;
		private readonly int outputBlockSize;

		protected BlowfishTransformBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize, bool encrypting)
		{
			this.n = new byte[blockSize];
			this.bhc = mode;
			this.outputBlockSize = outputBlockSize;
			this.cipher = new BlockModeCipher(this.n, this.RunCipher, iv, mode, padding, feedbackSize, encrypting);
		}

		/// <summary>Runs the cipher on n in place.</summary>
		protected abstract void RunCipher();

		public int InputBlockSize => this.n.Length;

		public int OutputBlockSize => this.outputBlockSize;

		public bool CanTransformMultipleBlocks => this.bgw;

		public bool CanReuseTransform => this.W;

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			return this.cipher.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			return this.cipher.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
		}

		public void Dispose()
		{
			Array.Clear(this.n);
			this.cipher.Reset();
		}
	}

	/// <summary>The encrypting transform of a block cipher: EncryptBlocks enciphers n.</summary>
	internal abstract class BlockEncryptorBase : BlowfishTransformBase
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
	internal abstract class BlockDecryptorBase : BlowfishTransformBase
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
