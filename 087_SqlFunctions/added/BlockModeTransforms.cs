using System;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The block cipher transforms' common part under the names the Blowfish transforms use (aoq the working block that the cipher runs on in place, aos the mode, aom CanReuseTransform, aon CanTransformMultipleBlocks):
	/// the modes and paddings are EvdeFen.Sql's BlockModeCipher, over the subclass's cipher.
	/// </summary>
	internal abstract class BlockModeTransformBase : ICryptoTransform
	{
		protected byte[] aoq;
		protected CipherMode aos;
		protected bool aom;
		protected bool aon;
		private readonly BlockModeCipher cipher;
		private readonly int outputBlockSize;

		protected BlockModeTransformBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize, bool encrypting)
		{
			this.aoq = new byte[blockSize];
			this.aos = mode;
			this.outputBlockSize = outputBlockSize;
			this.cipher = new BlockModeCipher(this.aoq, this.RunCipher, iv, mode, padding, feedbackSize, encrypting);
		}

		/// <summary>Runs the cipher on aoq in place.</summary>
		protected abstract void RunCipher();

		public int InputBlockSize => this.aoq.Length;

		public int OutputBlockSize => this.outputBlockSize;

		public bool CanTransformMultipleBlocks => this.aon;

		public bool CanReuseTransform => this.aom;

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
			Array.Clear(this.aoq);
			this.cipher.Reset();
		}
	}

	/// <summary>The encrypting transform of a block cipher: ProcessBlocks enciphers aoq.</summary>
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

	/// <summary>The decrypting transform of a block cipher: ProcessBlocksByMode deciphers aoq (enciphers it in CFB and OFB).</summary>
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
