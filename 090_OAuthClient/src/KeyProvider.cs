using System;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The AES-256 key generator of KeyPairEncryptor (src/MultipleResultSet.cs; held by no part), like its readable twin,
	/// 088's BlobCipher (src/SqlModProcessors.cs): c encrypts the data under a fresh random data key and gives
	/// iv(16) | the data key encrypted under the key with that IV (32) | the data encrypted under the data key with a zero
	/// IV; E takes that layout apart and decrypts. Both steps run the AES cipher as the twin sets it up: cipher mode 3,
	/// padding 2, which 087's SymmetricCipher (ApplyCipherMode, ApplyPaddingMode) reads as CFB with a feedback of one block
	/// and no padding (CipherCodes). Empty data gives empty bytes, as the twin's blocks do.
	/// </summary>
	internal sealed class KeyProvider
	{
		public byte[] c(byte[] key, byte[] data)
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

		public byte[] E(byte[] key, byte[] data)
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
