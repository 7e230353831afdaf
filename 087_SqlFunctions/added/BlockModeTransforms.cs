using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// The block cipher transforms' common part under the names the Blowfish transforms use: the working block aoq that the
	/// cipher runs on in place, the mode aos, CanReuseTransform aom and CanTransformMultipleBlocks aon. ECB, CBC, CFB and
	/// OFB (CFB and OFB by segments of the feedback size) and the padding modes of .NET; a final block resets the chain to
	/// the IV.
	/// </summary>
	internal abstract class BlockModeTransformBase : ICryptoTransform
	{
		protected byte[] aoq;
		protected CipherMode aos;
		protected bool aom;
		protected bool aon;
		private readonly byte[] iv;
		private readonly int blockSize;
		private readonly int outputBlockSize;
		private readonly int segmentSize;
		private readonly PaddingMode padding;
		private readonly bool encrypting;
		private byte[] register;
		private byte[] held;

		protected BlockModeTransformBase(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize, bool encrypting)
		{
			if (mode == CipherMode.CTS)
			{
				throw new CryptographicException("The cipher mode CTS is not supported.");
			}
			this.blockSize = blockSize;
			this.outputBlockSize = outputBlockSize;
			this.aos = mode;
			this.padding = padding;
			this.encrypting = encrypting;
			this.segmentSize = (mode == CipherMode.CFB || mode == CipherMode.OFB) ? feedbackSize / 8 : blockSize;
			if (this.segmentSize < 1 || this.segmentSize > blockSize)
			{
				throw new CryptographicException("The feedback size is not valid.");
			}
			this.iv = new byte[blockSize];
			if (mode != CipherMode.ECB)
			{
				if (iv == null || iv.Length < blockSize)
				{
					throw new CryptographicException("The IV is shorter than the block size.");
				}
				Array.Copy(iv, this.iv, blockSize);
			}
			this.aoq = new byte[blockSize];
			this.register = (byte[])this.iv.Clone();
		}

		/// <summary>Runs the cipher on aoq in place.</summary>
		protected abstract void RunCipher();

		public int InputBlockSize => this.blockSize;

		public int OutputBlockSize => this.outputBlockSize;

		public bool CanTransformMultipleBlocks => this.aon;

		public bool CanReuseTransform => this.aom;

		private bool HoldsLastSegment => !this.encrypting && this.padding != PaddingMode.None && this.padding != PaddingMode.Zeros;

		private void TransformSegment(byte[] input, int inputOffset, byte[] output, int outputOffset)
		{
			int size = this.segmentSize;
			switch (this.aos)
			{
				case CipherMode.ECB:
					Array.Copy(input, inputOffset, this.aoq, 0, size);
					this.RunCipher();
					Array.Copy(this.aoq, 0, output, outputOffset, size);
					break;
				case CipherMode.CBC:
					if (this.encrypting)
					{
						for (int i = 0; i < size; i++)
						{
							this.aoq[i] = (byte)(input[inputOffset + i] ^ this.register[i]);
						}
						this.RunCipher();
						Array.Copy(this.aoq, this.register, size);
						Array.Copy(this.aoq, 0, output, outputOffset, size);
					}
					else
					{
						Array.Copy(input, inputOffset, this.aoq, 0, size);
						byte[] next = (byte[])this.aoq.Clone();
						this.RunCipher();
						for (int i = 0; i < size; i++)
						{
							output[outputOffset + i] = (byte)(this.aoq[i] ^ this.register[i]);
						}
						this.register = next;
					}
					break;
				default:
					Array.Copy(this.register, this.aoq, this.blockSize);
					this.RunCipher();
					byte[] feedback = new byte[size];
					for (int i = 0; i < size; i++)
					{
						byte value = (byte)(input[inputOffset + i] ^ this.aoq[i]);
						feedback[i] = this.aos == CipherMode.OFB ? this.aoq[i] : (this.encrypting ? value : input[inputOffset + i]);
						output[outputOffset + i] = value;
					}
					Array.Copy(this.register, size, this.register, 0, this.blockSize - size);
					Array.Copy(feedback, 0, this.register, this.blockSize - size, size);
					break;
			}
		}

		private byte[] TransformSegments(byte[] input, int offset, int count)
		{
			byte[] result = new byte[count];
			for (int done = 0; done < count; done += this.segmentSize)
			{
				this.TransformSegment(input, offset + done, result, done);
			}
			return result;
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			if (inputCount % this.segmentSize != 0)
			{
				throw new CryptographicException("The input is not a whole number of blocks.");
			}
			byte[] result = this.TransformSegments(inputBuffer, inputOffset, inputCount);
			if (!this.HoldsLastSegment)
			{
				Array.Copy(result, 0, outputBuffer, outputOffset, result.Length);
				return result.Length;
			}
			int written = 0;
			if (this.held != null && result.Length > 0)
			{
				Array.Copy(this.held, 0, outputBuffer, outputOffset, this.held.Length);
				written = this.held.Length;
				this.held = null;
			}
			if (result.Length > 0)
			{
				int kept = result.Length - this.segmentSize;
				Array.Copy(result, 0, outputBuffer, outputOffset + written, kept);
				written += kept;
				this.held = new byte[this.segmentSize];
				Array.Copy(result, kept, this.held, 0, this.segmentSize);
			}
			return written;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] result;
			if (this.encrypting)
			{
				byte[] padded = this.Pad(inputBuffer, inputOffset, inputCount);
				result = this.TransformSegments(padded, 0, padded.Length);
			}
			else
			{
				if (inputCount % this.segmentSize != 0)
				{
					throw new CryptographicException("The input is not a whole number of blocks.");
				}
				byte[] plain = this.TransformSegments(inputBuffer, inputOffset, inputCount);
				if (this.held != null)
				{
					byte[] joined = new byte[this.held.Length + plain.Length];
					Array.Copy(this.held, joined, this.held.Length);
					Array.Copy(plain, 0, joined, this.held.Length, plain.Length);
					plain = joined;
					this.held = null;
				}
				result = this.Unpad(plain);
			}
			this.register = (byte[])this.iv.Clone();
			return result;
		}

		private byte[] Pad(byte[] input, int offset, int count)
		{
			int size = this.segmentSize;
			int rest = count % size;
			int length;
			switch (this.padding)
			{
				case PaddingMode.None:
					if (rest != 0)
					{
						throw new CryptographicException("The input is not a whole number of blocks and no padding is set.");
					}
					length = count;
					break;
				case PaddingMode.Zeros:
					length = rest == 0 ? count : count + size - rest;
					break;
				default:
					length = count + size - rest;
					break;
			}
			byte[] padded = new byte[length];
			Array.Copy(input, offset, padded, 0, count);
			int added = length - count;
			if (added > 0 && this.padding != PaddingMode.Zeros)
			{
				if (this.padding == PaddingMode.PKCS7)
				{
					for (int i = count; i < length; i++)
					{
						padded[i] = (byte)added;
					}
				}
				else if (this.padding == PaddingMode.ISO10126)
				{
					AlgorithmFactory.FillRandom(padded, count, added - 1);
				}
				padded[length - 1] = (byte)added;
			}
			return padded;
		}

		private byte[] Unpad(byte[] plain)
		{
			if (!this.HoldsLastSegment || plain.Length == 0)
			{
				return plain;
			}
			int added = plain[plain.Length - 1];
			if (added < 1 || added > this.segmentSize)
			{
				throw new CryptographicException("The padding is not valid.");
			}
			for (int i = plain.Length - added; i < plain.Length - 1; i++)
			{
				if ((this.padding == PaddingMode.PKCS7 && plain[i] != added) || (this.padding == PaddingMode.ANSIX923 && plain[i] != 0))
				{
					throw new CryptographicException("The padding is not valid.");
				}
			}
			byte[] result = new byte[plain.Length - added];
			Array.Copy(plain, result, result.Length);
			return result;
		}

		public void Dispose()
		{
			Array.Clear(this.aoq);
			Array.Clear(this.register);
		}
	}

	/// <summary>The encrypting transform of a block cipher: ProcessBlocks enciphers aoq.</summary>
	internal abstract class EV : BlockModeTransformBase
	{
		protected EV(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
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
	internal abstract class EA : BlockModeTransformBase
	{
		protected EA(byte[] iv, int blockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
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
