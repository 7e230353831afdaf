using System;
using System.Security.Cryptography;
using System.IO;

namespace DataAccess
{
	/// <summary>Applies AES in counter mode.</summary>
	internal sealed class AesCtrCounter
	{
		internal SymmetricAlgorithm Cipher;
		internal ICryptoTransform Encryptor;
		internal byte[] Counter = new byte[16];
		internal int BlockSize = 16;

		/// <summary>
		/// Creates an instance of the AesCtrCounter class using the given key.
		/// </summary>
		/// <param name="key">The key to use in this counter mode encryption.</param>
		public AesCtrCounter(byte[] key)
		{
			Cipher = CryptoFactory.a("aes");
			CryptoFactory.Y(Cipher, CipherMode.ECB);
			Encryptor = Cipher.CreateEncryptor(key, new byte[BlockSize]);
			for (int index = 1; index < Counter.Length; index++)
			{
				Counter[index] = 0;
			}
			Counter[0] = 1;
		}

		/// <summary>Returns the block size in bytes.</summary>
		/// <returns>Block size.</returns>
		public int GetBlockSize()
		{
			return BlockSize;
		}

		/// <summary>
		/// Increments the little-endian counter by one.
		/// </summary>
		private void IncrementCounter()
		{
			for (int index = 0; index < Counter.Length; index++)
			{
				// Carries into the next byte only when this byte wraps to 0. Example: FF 00
				// becomes 00 01.
				Counter[index] = (byte)(Counter[index] + 1 & byte.MaxValue);
				if (Counter[index] != 0)
				{
					break;
				}
			}
		}

		/// <summary>Encrypts the counter block and advances the counter.</summary>
		/// <returns>
		/// The result of the encryption of the counter block.
		/// </returns>
		public byte[] NextKeystreamBlock()
		{
			byte[] block = new byte[Counter.Length];
			Encryptor.TransformBlock(Counter, 0, 16, block, 0);
			IncrementCounter();
			return block;
		}

		/// <summary>
		/// Encrypts/Decrypts the given data using AES in counter mode.
		/// </summary>
		/// <param name="data">the input data to encrypt/decrypt.</param>
		public void ApplyKeystream(byte[] data)
		{
			ApplyKeystreamRange(data, 0, data.Length);
		}

		/// <summary>
		/// Encrypts/Decrypts the given data using AES in counter mode.
		/// </summary>
		/// <param name="data">the input data to encrypt/decrypt.</param>
		/// <param name="offset">the offset in the input data to start to encrypt/decrypt from.</param>
		/// <param name="count">the number of bytes to encrypt/decrypt.</param>
		public void ApplyKeystreamRange(byte[] data, int offset, int count)
		{
			// The length must be a multiple of 16 bytes. The caller rounds the final chunk up, so
			// the buffer must have room for the padding.
			if (count % BlockSize != 0)
			{
				throw new IOException("EncryptData: Block size mismatch.");
			}
			try
			{
				while (count > 0)
				{
					byte[] block = NextKeystreamBlock();
					for (int i = 0; i < block.Length; i++)
					{
						data[offset + i] ^= block[i];
					}
					offset += BlockSize;
					count -= BlockSize;
				}
			}
			catch (Exception)
			{
				throw new IOException("EncryptData: Unable to encrypt data.");
			}
		}
	}
}
