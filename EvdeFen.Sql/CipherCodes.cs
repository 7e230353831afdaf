using System;
using System.Security.Cryptography;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The AES cipher by the component's codes, as 087's SymmetricCipher maps them onto .NET's: mode 1 ECB, 3 CFB with a
	/// feedback of one block; padding 0 PKCS #7, 1 zeros, 2 none; run by EvdeFen.Sql's BlockModeCipher over an AES block
	/// runner, so a last CFB block shorter than the block size is taken as it is when there is no padding.
	/// </summary>
	public static class CipherCodes
	{
		public static byte[] Run(byte[] key, byte[] iv, byte[] input, int mode, int padding, bool encrypt)
		{
			CipherMode cipherMode = mode == 1 ? CipherMode.ECB : mode == 3 ? CipherMode.CFB : throw new CryptographicException("The cipher mode " + mode + " is not supported.");
			PaddingMode paddingMode = padding == 0 ? PaddingMode.PKCS7 : padding == 1 ? PaddingMode.Zeros : padding == 2 ? PaddingMode.None : throw new CryptographicException("The padding mode " + padding + " is not supported.");
			bool decryptBlocks = !encrypt && cipherMode == CipherMode.ECB;
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				byte[] block = new byte[16];
				BlockModeCipher cipher = new BlockModeCipher(block, () => (decryptBlocks ? aes.DecryptEcb(block, PaddingMode.None) : aes.EncryptEcb(block, PaddingMode.None)).CopyTo(block, 0), iv, cipherMode, paddingMode, 128, encrypt);
				return cipher.TransformFinalBlock(input, 0, input.Length);
			}
		}
	}
}
