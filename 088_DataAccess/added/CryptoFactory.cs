using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// Creates the .NET crypto objects by algorithm name ("aes", "SHA256", "hmacsha1", ...).
	/// </summary>
	internal static partial class CryptoFactory
	{
		public static SymmetricAlgorithm a(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "aes": return Aes.Create();
				case "3des":
				case "tripledes": return TripleDES.Create();
				case "des": return DES.Create();
				case "rc2": return RC2.Create();
				case "aes-gcm": return Create(name);
				case "aes-ocb": return new AesOcbTransformer();
				default: throw new CryptographicException("Unknown cipher \"" + name + "\".");
			}
		}

		public static void Y(SymmetricAlgorithm a, CipherMode b) { a.Mode = b; if (b == CipherMode.ECB) a.Padding = PaddingMode.None; }

		/// <summary>The hash algorithm of a name such as "SHA1", "SHA-256", "MD5".</summary>
		public static HashAlgorithm i(string name)
		{
			switch (name.ToUpperInvariant().Replace("-", ""))
			{
				case "MD5": return MD5.Create();
				case "SHA1": return SHA1.Create();
				case "SHA256": return SHA256.Create();
				case "SHA384": return SHA384.Create();
				case "SHA512": return SHA512.Create();
				default: throw new CryptographicException("Unknown hash algorithm \"" + name + "\".");
			}
		}

		public static byte[] Le(string name, byte[] data) { using (HashAlgorithm h = i(name)) return h.ComputeHash(data); }

		public static KeyedHashAlgorithm LL(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "hmacmd5": return new HMACMD5();
				case "hmacsha1": return new HMACSHA1();
				case "hmacsha256": return new HMACSHA256();
				case "hmacsha384": return new HMACSHA384();
				case "hmacsha512": return new HMACSHA512();
				default: throw new CryptographicException("Unknown MAC \"" + name + "\".");
			}
		}

		public static void i(KeyedHashAlgorithm a, byte[] key) { a.Key = key; }

		/// <summary>The hash of a finished computation.</summary>
		public static byte[] S(HashAlgorithm a) { return a.Hash; }

		public static RandomNumberGenerator CreateRandom() { return RandomNumberGenerator.Create(); }

		public static byte[] LV(int count) { return RandomNumberGenerator.GetBytes(count); }
	}
}
