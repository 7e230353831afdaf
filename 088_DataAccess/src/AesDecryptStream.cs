using System;
using System.IO;
using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// A stream that decrypts AES encrypted data in counter mode and checks
	/// its authentication code.
	/// </summary>
	internal sealed class AesDecryptStream : DataStream
	{
		internal byte[] Salt;
		internal byte[] EncryptionKey;
		internal byte[] AuthKey;
		internal DataStream BaseStream;
		internal AesCtrCounter CounterCipher;
		internal AesStrength Strength;
		internal int ReadPos;
		internal int WritePos;
		internal byte[] ExpectedFooter;
		internal byte[] Verifier = new byte[2];
		internal byte[] Buffer = new byte[16000];
		internal bool ReachedEnd;
		internal long TotalLength;
		internal long BytesRead;
		internal KeyedHashAlgorithm Hmac;

		/// <summary>
		/// Initializes the stream's state: reads the AES salt, extracts the verifier,
		/// creates the cipher instance, derives the keys and creates the HMAC instance.
		/// </summary>
		/// <param name="input">The AES encoded input stream.</param>
		/// <param name="password">The user supplied password.</param>
		/// <param name="strengthLevel">The encryption strength level.</param>
		/// <param name="length">The size of the encoded stream.</param>
		/// <param name="keys">The key state used to derive the keys.</param>
		/// <exception cref="T:DataAccess.EdiException">If password does not match or the keys cannot be created.</exception>
		public AesDecryptStream(DataStream input, byte[] password, int strengthLevel, long length, DerivedKeyState keys)
		{
			try
			{
				BaseStream = input;
				ExpectedFooter = new byte[10];
				Strength = new AesStrength(strengthLevel);
				Salt = new byte[Strength.GetSaltSize()];
				input.Read(Salt, 0, Strength.GetSaltSize());
				input.Read(Verifier, 0, 2);
				keys.DeriveKeys(password, Salt, Strength);
				EncryptionKey = keys.GetEncryptionKey();
				AuthKey = keys.GetAuthKey();
				// A wrong password is rejected at construction, before any data is decrypted.
				if (!StringUtil2.z(keys.GetVerifier(), Verifier))
				{
					throw new EdiException(105, "The password is missing or incorrect.");
				}
				CounterCipher = new AesCtrCounter(EncryptionKey);
				Hmac = CryptoFactory.LL("hmacsha1");
				CryptoFactory.i(Hmac, AuthKey);
				Hmac.Initialize();
			}
			catch (CryptographicException)
			{
				throw new EdiException(199, "Error creating keys.");
			}
			TotalLength = length;
			// The salt and verifier count as consumed bytes, so the later end checks against
			// TotalLength line up.
			BytesRead = Salt.Length + 2;
		}

		private int RoundUp(int value, int multiple)
		{
			// Example: RoundUp(17, 16) is 32.
			return (value + (multiple - 1)) / multiple * multiple;
		}

		/// <summary>
		/// Returns at most count decrypted bytes, or -1 once all bytes have been handed out. The
		/// 10-byte footer is never decrypted or returned.
		/// </summary>
		private int Fill(int count)
		{
			if (ReadPos == Buffer.Length)
			{
				ReadPos = 0;
				WritePos = 0;
			}
			int start = WritePos;
			int available = WritePos - ReadPos;
			if (available >= count)
			{
				return count;
			}
			if (ReachedEnd)
			{
				if (available > 0)
				{
					return available;
				}
				return -1;
			}
			int chunk = 0;
			bool isLast = false;
			if (WritePos < Buffer.Length)
			{
				chunk = 1024;
				if (count > chunk + available)
				{
					chunk = RoundUp(count - available, CounterCipher.GetBlockSize());
				}
				if (chunk > Buffer.Length - WritePos)
				{
					chunk = Buffer.Length - WritePos;
				}
				// The chunk is cut so reading stops just before the footer. Example: with
				// TotalLength 100, BytesRead 10, nothing buffered and chunk 1024, only 80 bytes
				// are read.
				if (BytesRead + available + 10 + chunk >= TotalLength)
				{
					chunk = (int)(TotalLength - available - 10 - BytesRead);
					isLast = true;
				}
			}
			while (chunk > 0)
			{
				int read = BaseStream.Read(Buffer, WritePos, chunk);
				if (read == -1)
				{
					throw new IOException("Unexpected EOF; AES footer not found.");
				}
				chunk -= read;
				WritePos += read;
			}
			int decryptLength = WritePos - start;
			if (isLast)
			{
				ReachedEnd = true;
				// The decrypt length is rounded up to whole blocks. The extra bytes past WritePos
				// are never returned.
				decryptLength = RoundUp(decryptLength, CounterCipher.GetBlockSize());
				for (int i = 0; i < 10; i++)
				{
					int value = BaseStream.ReadByte();
					if (value == -1)
					{
						throw new IOException("Unexpected end of AES data: could not read footer.");
					}
					ExpectedFooter[i] = (byte)value;
				}
			}
			try
			{
				// The MAC covers the ciphertext, so it must run before decryption overwrites the
				// buffer.
				Hmac.TransformBlock(Buffer, start, WritePos - start, Buffer, start);
				if (isLast)
				{
					Hmac.TransformFinalBlock(EmptyBytes.hmj, 0, 0);
					byte[] computed = CryptoFactory.S(Hmac);
					// Only the first 10 bytes of the HMAC-SHA1 output are compared.
					for (int j = 0; j < ExpectedFooter.Length; j++)
					{
						if (ExpectedFooter[j] != computed[j])
						{
							throw new IOException("Authentication code mismatch in AES block.");
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new IOException(EdiException.J(ex));
			}
			CounterCipher.ApplyKeystreamRange(Buffer, start, decryptLength);
			available = WritePos - ReadPos;
			if (available >= count)
			{
				return count;
			}
			return available;
		}

		/// <summary>
		/// Method used to read a byte from the input stream.
		/// </summary>
		/// <returns>An integer value representing the byte.</returns>
		/// <exception cref="T:System.IO.IOException">If the read operation fails.</exception>
		public override int ReadByte()
		{
			if (Fill(1) == -1)
			{
				return -1;
			}
			// Stops before the footer bytes.
			if (BytesRead + 10 == TotalLength)
			{
				return -1;
			}
			BytesRead++;
			return Buffer[ReadPos++];
		}

		/// <summary>
		/// Method used to read a byte array from the input stream.
		/// </summary>
		/// <param name="target">Destination array to store byte.</param>
		/// <param name="offset">
		/// Position in the array where the read bytes should start to be stored.
		/// </param>
		/// <param name="count">Number of bytes to read.</param>
		/// <returns>Number of bytes read.</returns>
		/// <exception cref="T:System.IO.IOException">If the read operation fails.</exception>
		public override int Read(byte[] target, int offset, int count)
		{
			if (count == 0)
			{
				return 0;
			}
			int available = Fill(count);
			if (available == -1)
			{
				return -1;
			}
			ArrayUtil.C(Buffer, ReadPos, target, offset, available);
			ReadPos += available;
			BytesRead += available;
			return available;
		}
	}
}
