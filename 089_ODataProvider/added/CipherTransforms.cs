using System;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace ODataProvider
{
	/// <summary>
	/// The block cipher transforms' common part under the names the Blowfish transforms use (block the working block that the cipher runs on in place, cipherMode the mode, canReuseTransform, canTransformMultipleBlocks):
	/// the modes and paddings are EvdeFen.Sql's BlockModeCipher, over the subclass's cipher.
	/// </summary>
	internal abstract class BlockCipherTransformBase : ICryptoTransform
	{
		protected byte[] block;
		protected CipherMode cipherMode;
		protected bool canReuseTransform;
		protected bool canTransformMultipleBlocks;
		private readonly BlockModeCipher cipher;
		private readonly int outputBlockSize;

		protected BlockCipherTransformBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize, bool encrypting)
		{
			this.block = new byte[blockSize];
			this.cipherMode = mode;
			this.outputBlockSize = outputBlockSize;
			this.cipher = new BlockModeCipher(this.block, this.RunCipher, iv, mode, padding, feedbackSize, encrypting);
		}

		/// <summary>Runs the cipher on block in place.</summary>
		protected abstract void RunCipher();

		public int InputBlockSize => this.block.Length;

		public int OutputBlockSize => this.outputBlockSize;

		public bool CanTransformMultipleBlocks => this.canTransformMultipleBlocks;

		public bool CanReuseTransform => this.canReuseTransform;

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
			Array.Clear(this.block);
			this.cipher.Reset();
		}
	}

	/// <summary>The encrypting transform of a block cipher: EncryptBlock enciphers block.</summary>
	internal abstract class CipherTransformBase : BlockCipherTransformBase
	{
		protected CipherTransformBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, blockSize, outputBlockSize, mode, padding, feedbackSize, true)
		{
		}

		protected abstract void EncryptBlock();

		protected override void RunCipher()
		{
			this.EncryptBlock();
		}
	}

	/// <summary>The decrypting transform of a block cipher: ProcessBlock deciphers block (enciphers it in CFB and OFB).</summary>
	internal abstract class CipherModeTransformBase : BlockCipherTransformBase
	{
		protected CipherModeTransformBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, blockSize, outputBlockSize, mode, padding, feedbackSize, false)
		{
		}

		protected abstract void ProcessBlock();

		protected override void RunCipher()
		{
			this.ProcessBlock();
		}
	}
}
