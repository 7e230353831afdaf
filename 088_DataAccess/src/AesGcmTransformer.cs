using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	internal static partial class CryptoFactory
	{
		// PacketCipher's AEAD by name: "aes-gcm" or "CHACHA20-POLY1305" (the caller settles it; the engines are
		// BouncyCastle's, as in SymmetricProvider.cs)
		public static AesGcmTransformer Create(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "aes-gcm": return new AesGcmTransformer();
				case "chacha20-poly1305": return new ChaChaPolyTransformer();
				default: throw new CryptographicException("Unknown AEAD cipher \"" + name + "\".");
			}
		}
	}

	// PacketCipher's AEAD cipher (AES-GCM here; ChaChaPolyTransformer for ChaCha20-Poly1305), as PacketCipher's
	// calls use it: key, nonce, tag size (bits), associated data and, to decrypt, the expected tag; CreateEncryptor/CreateDecryptor
	// give an AeadTransform whose TransformFinalBlock gives the ciphertext (GetTag the tag) or the checked plaintext.
	internal partial class AesGcmTransformer : SymmetricAlgorithm
	{
		protected byte[] aeadKey;
		protected byte[] nonce;
		protected byte[] associatedData;
		protected byte[] expectedTag;
		protected int tagSize = 128;

		public AesGcmTransformer()
		{
			LegalKeySizesValue = new[] { new KeySizes(128, 256, 64) };
			LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
			BlockSizeValue = 128;
			KeySizeValue = 256;
		}

		// PacketCipher: the key
		public void SetKey(byte[] key) { aeadKey = key; }

		// PacketCipher: the nonce (the IV, then the packet counter)
		public void SetNonce(byte[] value) { nonce = value; }

		// PacketCipher: the tag size in bits
		public void SetTagSize(int bits) { tagSize = bits; }

		// PacketCipher: the tag size in bits
		public int GetTagSize() { return tagSize; }

		// PacketCipher: the associated data (the packet length)
		public void SetAssociatedData(byte[] data) { associatedData = data; }

		// PacketCipher: the tag a decryption must match
		public void SetTag(byte[] tag) { expectedTag = tag; }

		public override ICryptoTransform CreateEncryptor() { return new AeadTransform(this, true); }

		public override ICryptoTransform CreateDecryptor() { return new AeadTransform(this, false); }

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { SetKey(rgbKey); SetNonce(rgbIV); return CreateEncryptor(); }

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { SetKey(rgbKey); SetNonce(rgbIV); return CreateDecryptor(); }

		public override void GenerateKey() { aeadKey = RandomNumberGenerator.GetBytes(KeySizeValue / 8); }

		public override void GenerateIV() { nonce = RandomNumberGenerator.GetBytes(12); }

		// encrypts (tag out) or decrypts (tag checked) data in one go
		protected internal virtual byte[] Seal(bool encrypt, byte[] data, int offset, int count, out byte[] tag)
		{
			int tagBytes = tagSize / 8;
			IAeadCipher aead = CreateAead();
			aead.Init(encrypt, new AeadParameters(new KeyParameter(aeadKey), tagSize, nonce, associatedData));
			byte[] input = data;
			if (!encrypt)
			{
				input = new byte[count + tagBytes];
				Array.Copy(data, offset, input, 0, count);
				Array.Copy(expectedTag, 0, input, count, tagBytes);
				offset = 0;
				count = input.Length;
			}
			byte[] output = new byte[aead.GetOutputSize(count)];
			int n = aead.ProcessBytes(input, offset, count, output, 0);
			try
			{
				n += aead.DoFinal(output, n);
			}
			catch (InvalidCipherTextException ex)
			{
				throw new CryptographicException(ex.Message);
			}
			tag = null;
			if (encrypt)
			{
				tag = new byte[tagBytes];
				Array.Copy(output, n - tagBytes, tag, 0, tagBytes);
				n -= tagBytes;
			}
			byte[] result = new byte[n];
			Array.Copy(output, 0, result, 0, n);
			return result;
		}

		protected virtual IAeadCipher CreateAead() { return new GcmBlockCipher(AesUtilities.CreateEngine()); }
	}

	// PacketCipher's ChaCha20-Poly1305. In SSH mode (chacha20-poly1305@openssh.com) the nonce is the 8-byte sequence
	// number, the Poly1305 key is the first 32 bytes of ChaCha20's keystream block 0, the data is ciphered from block 1 on,
	// and the tag is Poly1305 over the associated data (the ciphered length) and the ciphertext; else it is RFC 8439's.
	internal sealed class ChaChaPolyTransformer : AesGcmTransformer
	{
		private bool sshMode;

		// PacketCipher: the SSH variant on
		public void SetSshMode(bool value) { sshMode = value; }

		protected override IAeadCipher CreateAead() { return new Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305(); }

		protected internal override byte[] Seal(bool encrypt, byte[] data, int offset, int count, out byte[] tag)
		{
			if (!sshMode)
			{
				return base.Seal(encrypt, data, offset, count, out tag);
			}
			ChaChaEngine engine = new ChaChaEngine();
			engine.Init(true, new ParametersWithIV(new KeyParameter(aeadKey), nonce));
			byte[] block = new byte[64];
			engine.ProcessBytes(new byte[64], 0, 64, block, 0);
			Poly1305 mac = new Poly1305();
			mac.Init(new KeyParameter(block, 0, 32));
			byte[] output = new byte[count];
			engine.ProcessBytes(data, offset, count, output, 0);
			byte[] ciphertext = encrypt ? output : data;
			int cipherOffset = encrypt ? 0 : offset;
			if (associatedData != null)
			{
				mac.BlockUpdate(associatedData, 0, associatedData.Length);
			}
			mac.BlockUpdate(ciphertext, cipherOffset, count);
			byte[] computed = new byte[16];
			mac.DoFinal(computed, 0);
			tag = null;
			if (encrypt)
			{
				tag = computed;
			}
			else if (expectedTag == null || !CryptographicOperations.FixedTimeEquals(computed, expectedTag))
			{
				throw new CryptographicException("The Poly1305 tag does not match.");
			}
			return output;
		}
	}

	// The transform AesGcmTransformer gives (PacketCipher's cast): TransformFinalBlock ciphers the whole packet body,
	// GetTag gives the tag of an encryption.
	internal sealed class AeadTransform : ICryptoTransform
	{
		private readonly AesGcmTransformer cipher;
		private readonly bool encrypt;
		private byte[] tag;

		public AeadTransform(AesGcmTransformer cipher, bool encrypt)
		{
			this.cipher = cipher;
			this.encrypt = encrypt;
		}

		// the tag of the last encryption
		public byte[] GetTag() { return tag; }

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			return cipher.Seal(encrypt, inputBuffer, inputOffset, inputCount, out tag);
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			throw new NotSupportedException("An AEAD transform ciphers the whole data in TransformFinalBlock.");
		}

		public bool CanReuseTransform => false;
		public bool CanTransformMultipleBlocks => false;
		public int InputBlockSize => 1;
		public int OutputBlockSize => 1;
		public void Dispose() { }
	}

	// PacketCipher's cipher of the SSH packet length (chacha20-poly1305@openssh.com's header key): ChaCha20 with an 8-byte
	// nonce (the sequence number), applied in place.
	internal sealed class ChaCha20LengthCipher
	{
		private readonly ChaChaEngine engine = new ChaChaEngine();

		// drops the state of the last packet
		public void Reset() { engine.Reset(); }

		// key, nonce and starting block (PacketCipher passes 0)
		public void Initialize(byte[] key, byte[] nonce, int counter)
		{
			engine.Init(true, new ParametersWithIV(new KeyParameter(key), nonce));
			byte[] skipped = new byte[64 * counter];
			engine.ProcessBytes(skipped, 0, skipped.Length, skipped, 0);
		}

		// ciphers data in place
		public void Process(byte[] data) { engine.ProcessBytes(data, 0, data.Length, data, 0); }
	}
}
