using System;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The cipher of Aes256Provider by the component's integer codes, as 090's readable twin Aes256Encryptor (src/MultipleResultSet.cs)
	/// sets its BlockCipher in the same steps (B(1)/x(3) the padding and the mode, u/N key and IV, j the data, P/D the run,
	/// c the result): w the padding code, P the mode code, e the data, H the decryption, d() the result; Encrypt asks d()
	/// without a run, so d() encrypts the data when nothing ran on it. The codes read as 087's own SymmetricCipher maps them
	/// (ApplyCipherMode/ApplyPaddingMode) and as CipherCodes (EvdeFen.Sql/CipherCodes.cs, one copy for 087 and 090) runs them.
	/// </summary>
	internal partial class AesCipher
	{
		private int modeCode = 1;
		private int paddingCode;
		private byte[] input = new byte[0];
		private byte[] output;

		public void w(int padding) { this.paddingCode = padding; }

		public void P(int mode) { this.modeCode = mode; }

		public void e(byte[] data) { this.input = data ?? new byte[0]; this.output = null; }

		public void H() { this.output = CipherCodes.Run(this.aes.Key, this.aes.IV, this.input, this.modeCode, this.paddingCode, false); }

		public byte[] d()
		{
			if (this.output == null)
			{
				this.output = CipherCodes.Run(this.aes.Key, this.aes.IV, this.input, this.modeCode, this.paddingCode, true);
			}
			return this.output;
		}
	}

	/// <summary>
	/// The AES-256 key generator of Aes256KeyProvider, 090's KeyProvider (src/KeyProvider.cs) under 087's names, like
	/// their readable twin 088's BlobCipher: m encrypts the data under a fresh random data key (iv | encrypted data key |
	/// encrypted data), i takes that layout apart and decrypts; mode 3, padding 2.
	/// </summary>
	internal partial class PublicKeyCipher
	{
		public byte[] m(byte[] key, byte[] data)
		{
			byte[] dataKey = RandomNumberGenerator.GetBytes(32);
			byte[] iv = RandomNumberGenerator.GetBytes(16);
			byte[] encryptedData = Run(dataKey, new byte[16], data, true);
			byte[] encryptedKey = Run(key, iv, dataKey, true);
			byte[] result = new byte[iv.Length + encryptedKey.Length + encryptedData.Length];
			Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
			Buffer.BlockCopy(encryptedKey, 0, result, iv.Length, encryptedKey.Length);
			Buffer.BlockCopy(encryptedData, 0, result, iv.Length + encryptedKey.Length, encryptedData.Length);
			return result;
		}

		public byte[] i(byte[] key, byte[] data)
		{
			byte[] iv = new byte[16];
			byte[] encryptedKey = new byte[32];
			byte[] encryptedData = new byte[data.Length - 16 - 32];
			Buffer.BlockCopy(data, 0, iv, 0, 16);
			Buffer.BlockCopy(data, 16, encryptedKey, 0, 32);
			Buffer.BlockCopy(data, 48, encryptedData, 0, encryptedData.Length);
			byte[] dataKey = Run(key, iv, encryptedKey, false);
			return Run(dataKey, new byte[16], encryptedData, false);
		}

		private static byte[] Run(byte[] key, byte[] iv, byte[] input, bool encrypt)
		{
			if (input == null || input.Length == 0)
			{
				return new byte[0];
			}
			return CipherCodes.Run(key, iv, input, 3, 2, encrypt);
		}
	}
}
