using System;
using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// Which algorithms this runtime's cryptography offers: x for ciphers, V for public-key
	/// algorithms, E for MACs. i() gives the shared instance.
	/// </summary>
	internal sealed class CryptoProvider
	{
		private static readonly CryptoProvider instance = new CryptoProvider();

		public static CryptoProvider i() { return instance; }

		public bool x(string cipher)
		{
			switch (cipher.ToUpperInvariant())
			{
				case "AES":
				case "3DES": return true;
				case "CHACHA20-POLY1305": return ChaCha20Poly1305.IsSupported;
				default: return false;
			}
		}

		public bool V(string algorithm)
		{
			switch (algorithm.ToUpperInvariant())
			{
				case "RSA":
				case "ECDSA": return true;
				case "DSA": return !OperatingSystem.IsMacOS() && !OperatingSystem.IsIOS();
				default: return false;
			}
		}

		public bool E(string mac)
		{
			switch (mac.ToUpperInvariant())
			{
				case "HMACMD5":
				case "HMACSHA1":
				case "HMACSHA256":
				case "HMACSHA512": return true;
				default: return false;
			}
		}
	}
}
