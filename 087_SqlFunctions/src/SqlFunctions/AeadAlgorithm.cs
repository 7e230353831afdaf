using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace SqlFunctions
{
	/// <summary>AES-GCM and ChaCha20-Poly1305 for SymmetricCipher (089's HashTransform.E/y/Q, 090's CryptoAlgorithm AEAD
	/// calls, over BouncyCastle's GcmBlockCipher and ChaCha20Poly1305).</summary>
	internal sealed class AeadAlgorithm : SymmetricAlgorithm, IAeadAlgorithm, IChaChaAlgorithm
	{
		private readonly bool gcm;
		private byte[] nonce;
		private byte[] associatedData = new byte[0];
		private byte[] expectedTag;
		private int tagBits = 128;

		public AeadAlgorithm(string name)
		{
			gcm = name.ToLowerInvariant() == "aes-gcm";
			LegalKeySizesValue = new[] { gcm ? new KeySizes(128, 256, 64) : new KeySizes(256, 256, 0) };
			LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
			KeySizeValue = 256;
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
		}

		public override int KeySize
		{
			get { return KeySizeValue; }
			set { if (!ValidKeySize(value)) throw new AlgorithmException("Key size is not valid for this algorithm."); KeySizeValue = value; KeyValue = null; }
		}

		public override int BlockSize
		{
			get { return BlockSizeValue; }
			set { if (value != 128) throw new AlgorithmException("Block size is not valid for this algorithm."); }
		}

		public override void GenerateIV() { IVValue = RandomNumberGenerator.GetBytes(12); }

		public override void GenerateKey() { KeyValue = RandomNumberGenerator.GetBytes(KeySizeValue / 8); }

		// the nonce: 12 bytes for ChaCha20-Poly1305, any length for GCM
		public bool i(byte[] iv)
		{
			if (iv == null || iv.Length == 0 || (!gcm && iv.Length != 12)) return false;
			nonce = (byte[])iv.Clone();
			return true;
		}

		public void b(byte[] data) { associatedData = data ?? new byte[0]; }

		public void n(byte[] tag)
		{
			if (tag.Length < 4 || tag.Length > 16 || (!gcm && tag.Length != 16)) throw new AlgorithmException("Invalid AuthTag size.");
			expectedTag = (byte[])tag.Clone();
		}

		// GCM takes 32 to 128 bits in steps of 8, ChaCha20-Poly1305 128
		public void Q(int bits)
		{
			if (gcm ? (bits < 32 || bits > 128 || bits % 8 != 0) : bits != 128) throw new AlgorithmException("Invalid AuthTag length.");
			tagBits = bits;
		}

		// the RFC 8439 construction starts the data at block 1; no other counter is offered
		public void O(long counter) { if (counter != 0) throw new AlgorithmException("The initial counter cannot be set for ChaCha20-Poly1305."); }

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { return Create(true, rgbKey); }

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return Create(false, rgbKey); }

		private ICryptoTransform Create(bool encrypt, byte[] key)
		{
			if (nonce == null) throw new AlgorithmException("The AEAD IV is not set.");
			IAeadCipher cipher = gcm ? new GcmBlockCipher(AesUtilities.CreateEngine()) : new Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305();
			cipher.Init(encrypt, new AeadParameters(new KeyParameter(key), tagBits, nonce, associatedData));
			return new AeadTransform(cipher, encrypt, tagBits / 8, expectedTag);
		}
	}

	/// <summary>The AEAD transform: decryption takes the expected tag before the final block, encryption keeps the tag
	/// apart from its output (089's HashTransform.Aead).</summary>
	internal sealed class AeadTransform : IAuthTagTransform
	{
		private readonly IAeadCipher cipher;
		private readonly bool encrypt;
		private readonly int tagBytes;
		private byte[] tag;

		public AeadTransform(IAeadCipher cipher, bool encrypt, int tagBytes, byte[] expectedTag)
		{
			this.cipher = cipher;
			this.encrypt = encrypt;
			this.tagBytes = tagBytes;
			this.tag = expectedTag;
		}

		public int InputBlockSize { get { return 16; } }
		public int OutputBlockSize { get { return 16; } }
		public bool CanTransformMultipleBlocks { get { return true; } }
		public bool CanReuseTransform { get { return false; } }

		public void pB(byte[] value) { tag = value; }

		public byte[] KR() { return tag; }

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			byte[] output = new byte[cipher.GetUpdateOutputSize(inputCount)];
			int length = cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, output, 0);
			Array.Copy(output, 0, outputBuffer, outputOffset, length);
			return length;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			try
			{
				if (encrypt)
				{
					byte[] output = new byte[cipher.GetOutputSize(inputCount)];
					int length = cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, output, 0);
					length += cipher.DoFinal(output, length);
					tag = new byte[tagBytes];
					Array.Copy(output, length - tagBytes, tag, 0, tagBytes);
					byte[] data = new byte[length - tagBytes];
					Array.Copy(output, data, data.Length);
					return data;
				}
				if (tag == null) throw new CryptographicException("AuthTag must be specified.");
				byte[] all = new byte[inputCount + tag.Length];
				Array.Copy(inputBuffer, inputOffset, all, 0, inputCount);
				Array.Copy(tag, 0, all, inputCount, tag.Length);
				byte[] plain = new byte[cipher.GetOutputSize(all.Length)];
				int written = cipher.ProcessBytes(all, 0, all.Length, plain, 0);
				written += cipher.DoFinal(plain, written);
				Array.Resize(ref plain, written);
				return plain;
			}
			catch (CryptoException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
		}

		public void Dispose() { }
	}
}
