using System;
using System.Security.Cryptography;

namespace OAuthClient
{
	/// <summary>
	/// The AES-256 key generator of KeyPairEncryptor (src/mscoree.d.dll.cs; held by no part), after its readable twin,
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

	/// <summary>
	/// The AES cipher by the component's codes, as 087's SymmetricCipher maps them onto .NET's: mode 1 ECB, 0 CBC, 3 CFB
	/// with a feedback of one block (the others, OFB, CTS and the 8-bit feedbacks, are not asked for by any caller of 090
	/// and are refused); padding 0 PKCS #7, 1 zeros, 2 none, 3 ANSI X9.23, 4 ISO 10126. CFB runs over the blocks by hand,
	/// so a last block shorter than the block size is taken as it is when there is no padding.
	/// </summary>
	internal static class CipherCodes
	{
		public static byte[] Run(byte[] key, byte[] iv, byte[] input, int mode, int padding, bool encrypt)
		{
			PaddingMode paddingMode = ToPadding(padding);
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				switch (mode)
				{
					case 0:
						return encrypt ? aes.EncryptCbc(input, iv, paddingMode) : aes.DecryptCbc(input, iv, paddingMode);
					case 1:
						return encrypt ? aes.EncryptEcb(input, paddingMode) : aes.DecryptEcb(input, paddingMode);
					case 3:
						return encrypt ? Cfb(aes, iv, Pad(input, paddingMode), true) : Unpad(Cfb(aes, iv, input, false), paddingMode);
					default:
						throw new CryptographicException("The cipher mode " + mode + " is not supported.");
				}
			}
		}

		private static PaddingMode ToPadding(int padding)
		{
			switch (padding)
			{
				case 0: return PaddingMode.PKCS7;
				case 1: return PaddingMode.Zeros;
				case 2: return PaddingMode.None;
				case 3: return PaddingMode.ANSIX923;
				case 4: return PaddingMode.ISO10126;
				default: throw new CryptographicException("The padding mode " + padding + " is not supported.");
			}
		}

		/// <summary>CFB with a whole block of feedback: each block is XORed with the encrypted previous cipher block (the IV first).</summary>
		private static byte[] Cfb(Aes aes, byte[] iv, byte[] input, bool encrypt)
		{
			byte[] output = new byte[input.Length];
			byte[] register = (byte[])iv.Clone();
			for (int offset = 0; offset < input.Length; offset += 16)
			{
				byte[] stream = aes.EncryptEcb(register, PaddingMode.None);
				int count = Math.Min(16, input.Length - offset);
				for (int i = 0; i < count; i++)
				{
					output[offset + i] = (byte)(input[offset + i] ^ stream[i]);
				}
				if (count == 16)
				{
					Buffer.BlockCopy(encrypt ? output : input, offset, register, 0, 16);
				}
			}
			return output;
		}

		private static byte[] Pad(byte[] input, PaddingMode padding)
		{
			if (padding == PaddingMode.None)
			{
				return input;
			}
			int count = 16 - input.Length % 16;
			if (padding == PaddingMode.Zeros && count == 16)
			{
				return input;
			}
			byte[] padded = new byte[input.Length + count];
			Buffer.BlockCopy(input, 0, padded, 0, input.Length);
			if (padding == PaddingMode.PKCS7)
			{
				for (int i = input.Length; i < padded.Length; i++)
				{
					padded[i] = (byte)count;
				}
			}
			else if (padding == PaddingMode.ISO10126)
			{
				RandomNumberGenerator.Fill(padded.AsSpan(input.Length, count - 1));
				padded[padded.Length - 1] = (byte)count;
			}
			else if (padding == PaddingMode.ANSIX923)
			{
				padded[padded.Length - 1] = (byte)count;
			}
			return padded;
		}

		/// <summary>The padding taken off again: its length is the last byte (PKCS #7, X9.23, ISO 10126); zeros and none stay.</summary>
		private static byte[] Unpad(byte[] output, PaddingMode padding)
		{
			if (padding == PaddingMode.None || padding == PaddingMode.Zeros || output.Length == 0)
			{
				return output;
			}
			int count = output[output.Length - 1];
			if (count < 1 || count > 16 || count > output.Length)
			{
				throw new CryptographicException("Padding is invalid and cannot be removed.");
			}
			byte[] result = new byte[output.Length - count];
			Buffer.BlockCopy(output, 0, result, 0, result.Length);
			return result;
		}
	}
}
