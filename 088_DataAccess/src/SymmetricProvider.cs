using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	/// <summary>
	/// The AEAD calls of CryptoService's symmetric providers, like 089's CipherProcessor, which sets its engine up
	/// (a, as t here) and then gives it the IV, the tag length in bytes and the additional data (E, CryptoService's
	/// SetSymmetricIv NO), and encrypts or decrypts each piece with y or Q (SymmetricEncryptFinal Xc, SymmetricDecryptFinal
	/// XW): the tag is appended at the end of encryption and read from the end of the data at the end of decryption.
	/// </summary>
	internal abstract partial class SymmetricProvider
	{
		// 089's CipherProcessor engine.E: the AEAD's IV, tag length (bytes) and additional authenticated data.
		public abstract void NO(byte[] iv, int tagSize, byte[] associatedData);

		// 089's CipherProcessor engine.Q: decrypts a piece of AEAD data (final checks the tag).
		public abstract byte[] XW(byte[] data, int offset, int count, bool final);

		// 089's CipherProcessor engine.y: encrypts a piece of AEAD data (final appends the tag).
		public abstract byte[] Xc(byte[] data, int offset, int count, bool final);
	}

	internal partial class ManagedSymmetricProvider
	{
		private string aeadName;

		private byte[] aeadKey;

		private bool aeadEncrypt;

		private IAeadCipher aead;

		// t's AES-GCM and ChaCha20-Poly1305 (CryptoService ids 15 and 16): the cipher waits for NO's IV.
		private void SetAead(string name, byte[] key, bool encrypt)
		{
			this.aeadName = name;
			this.aeadKey = key;
			this.aeadEncrypt = encrypt;
		}

		public override void NO(byte[] iv, int tagSize, byte[] associatedData)
		{
			if (this.aeadName == null)
			{
				throw new CryptographicException("The symmetric algorithm is not an AEAD algorithm.");
			}
			this.aead = this.aeadName == "aes-gcm" ? new GcmBlockCipher(AesUtilities.CreateEngine()) : new Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305();
			this.aead.Init(this.aeadEncrypt, new AeadParameters(new KeyParameter(this.aeadKey), (tagSize > 0 ? tagSize : 16) * 8, iv, associatedData));
		}

		public override byte[] XW(byte[] data, int offset, int count, bool final)
		{
			return ProcessAead(data, offset, count, final);
		}

		public override byte[] Xc(byte[] data, int offset, int count, bool final)
		{
			return ProcessAead(data, offset, count, final);
		}

		private byte[] ProcessAead(byte[] data, int offset, int count, bool final)
		{
			if (this.aead == null)
			{
				throw new CryptographicException("The AEAD IV is not set.");
			}
			try
			{
				byte[] output = new byte[final ? this.aead.GetOutputSize(count) : this.aead.GetUpdateOutputSize(count)];
				int length = this.aead.ProcessBytes(data, offset, count, output, 0);
				if (final)
				{
					length += this.aead.DoFinal(output, length);
				}
				if (length < output.Length)
				{
					Array.Resize(ref output, length);
				}
				return output;
			}
			catch (InvalidCipherTextException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
			catch (DataLengthException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
		}
	}
}
