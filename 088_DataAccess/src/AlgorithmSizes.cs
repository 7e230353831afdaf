using System;

namespace DataAccess
{
	/// <summary>Lists all ssh encryption algorithms supported.</summary>
	internal sealed class AlgorithmSizes
	{
		public AlgorithmSizes()
		{
		}

		/// <summary>
		/// Gets the length of the encryption cipher block length in bytes.
		/// </summary>
		/// <param name="cipher">Name of the cipher.</param>
		/// <returns>The block size in bytes.</returns>
		/// <exception cref="T:DataAccess.EdiException">For unsupported cipher method.</exception>
		public static int GetCipherBlockSize(string cipher)
		{
			if (cipher.Equals("aes256-cbc") || cipher.Equals("aes256-ctr") || cipher.Equals("aes192-cbc") || cipher.Equals("aes192-ctr") || cipher.Equals("aes128-cbc") || cipher.Equals("aes128-ctr"))
			{
				return 16;
			}
			if (cipher.Equals("3des-cbc") || cipher.Equals("3des-ctr"))
			{
				return 8;
			}
			if (cipher.Equals("cast128-cbc"))
			{
				return 8;
			}
			if (cipher.Equals("blowfish-cbc"))
			{
				return 8;
			}
			if (cipher.Equals("arcfour") || cipher.Equals("arcfour128") || cipher.Equals("arcfour256"))
			{
				return 0;
			}
			if (cipher.Equals("aes128-gcm@openssh.com") || cipher.Equals("aes256-gcm@openssh.com"))
			{
				// The GCM entries return 12, not the 16-byte AES block.
				return 12;
			}
			if (cipher.Equals("chacha20-poly1305@openssh.com"))
			{
				return 8;
			}
			string message = "Cipher algorithm \"" + cipher + "\" not supported.";
			throw new EdiException(1005, message);
		}

		/// <summary>
		/// Gets the length of the cipher key length in bytes for the cipher
		/// algorithm.
		/// </summary>
		/// <param name="cipher">Name of the cipher.</param>
		/// <returns>The key length in bytes.</returns>
		/// <exception cref="T:DataAccess.EdiException">For unsupported cipher method.</exception>
		public static int GetCipherKeySize(string cipher)
		{
			if (cipher.Equals("aes256-cbc") || cipher.Equals("aes256-ctr") || cipher.Equals("aes256-gcm@openssh.com"))
			{
				return 32;
			}
			if (cipher.Equals("aes192-cbc") || cipher.Equals("aes192-ctr"))
			{
				return 24;
			}
			if (cipher.Equals("aes128-cbc") || cipher.Equals("aes128-ctr") || cipher.Equals("aes128-gcm@openssh.com"))
			{
				return 16;
			}
			if (cipher.Equals("3des-cbc") || cipher.Equals("3des-ctr"))
			{
				return 24;
			}
			if (cipher.Equals("cast128-cbc"))
			{
				return 16;
			}
			if (cipher.Equals("blowfish-cbc"))
			{
				return 16;
			}
			if (cipher.Equals("arcfour") || cipher.Equals("arcfour128"))
			{
				return 16;
			}
			if (cipher.Equals("arcfour256"))
			{
				return 32;
			}
			if (cipher.Equals("chacha20-poly1305@openssh.com"))
			{
				// 64 bytes is two 32-byte keys.
				return 64;
			}
			string message = "Cipher algorithm \"" + cipher + "\" not supported.";
			throw new EdiException(1005, message);
		}

		/// <summary>Gets the expected MAC length (in bytes) for the specified algorithm</summary>
		/// <param name="mac">The name of the MAC algorithm.</param>
		/// <param name="encryptThenMac">Whether or not the method is an encrypt then mac method.</param>
		/// <returns>Required length of the MAC in bytes.</returns>
		/// <exception cref="T:DataAccess.EdiException">For unsupported MAC methods.</exception>
		public static int GetMacSize(string mac, bool encryptThenMac)
		{
			if (mac.StartsWith("hmac-sha1", StringComparison.Ordinal))
			{
				if (!encryptThenMac)
				{
					return 20;
				}
				return 16;
			}
			if (mac.StartsWith("hmac-md5", StringComparison.Ordinal))
			{
				return 16;
			}
			if (mac.StartsWith("hmac-sha2-256", StringComparison.Ordinal))
			{
				return 32;
			}
			if (mac.StartsWith("hmac-sha2-512", StringComparison.Ordinal))
			{
				return 64;
			}
			if (mac.StartsWith("hmac-ripemd160", StringComparison.Ordinal))
			{
				return 20;
			}
			// All umac variants return 16 here.
			if (mac.StartsWith("umac-", StringComparison.Ordinal))
			{
				return 16;
			}
			string message = "HMAC algorithm \"" + mac + "\" not supported.";
			throw new EdiException(1005, message);
		}
	}
}
