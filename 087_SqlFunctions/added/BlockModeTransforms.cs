using System;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The block cipher transforms' common part under the names the Blowfish transforms use (the working block that the cipher runs on in place, the mode, and the flags of CanReuseTransform and CanTransformMultipleBlocks):
	/// the modes and paddings are EvdeFen.Sql's BlockModeCipher, over the subclass's cipher.
	/// </summary>
	internal abstract class BlockModeTransformBase : ICryptoTransform
	{
		protected byte[] workingBlock;
		protected CipherMode cipherMode;
		protected bool canReuse;
		protected bool canTransformMultiple;
		private readonly BlockModeCipher cipher;
		private readonly int outputBlockSize;

		protected BlockModeTransformBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize, bool encrypting)
		{
			this.workingBlock = new byte[blockSize];
			this.cipherMode = mode;
			this.outputBlockSize = outputBlockSize;
			this.cipher = new BlockModeCipher(this.workingBlock, this.RunCipher, iv, mode, padding, feedbackSize, encrypting);
		}

		/// <summary>Runs the cipher on workingBlock in place.</summary>
		protected abstract void RunCipher();

		public int InputBlockSize => this.workingBlock.Length;

		public int OutputBlockSize => this.outputBlockSize;

		public bool CanTransformMultipleBlocks => this.canTransformMultiple;

		public bool CanReuseTransform => this.canReuse;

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
			Array.Clear(this.workingBlock);
			this.cipher.Reset();
		}
	}

	/// <summary>The encrypting transform of a block cipher: ProcessBlocks enciphers workingBlock.</summary>
	internal abstract class EncryptingBlockTransform : BlockModeTransformBase
	{
		protected EncryptingBlockTransform(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, blockSize, outputBlockSize, mode, padding, feedbackSize, true)
		{
		}

		protected abstract void ProcessBlocks();

		protected override void RunCipher()
		{
			this.ProcessBlocks();
		}
	}

	/// <summary>The decrypting transform of a block cipher: ProcessBlocksByMode deciphers workingBlock (enciphers it in CFB and OFB).</summary>
	internal abstract class DecryptingBlockTransform : BlockModeTransformBase
	{
		protected DecryptingBlockTransform(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, blockSize, outputBlockSize, mode, padding, feedbackSize, false)
		{
		}

		protected abstract void ProcessBlocksByMode();

		protected override void RunCipher()
		{
			this.ProcessBlocksByMode();
		}
	}
}
