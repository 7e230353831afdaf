using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>AlgorithmFactory's members that CryptoHelpers and RsaSigner call: .NET's algorithms by name.</summary>
	internal static partial class AlgorithmFactory
	{
		// CryptoHelpers.FillRandomBuffer: count cryptographically strong random bytes
		public static byte[] Rl(int count)
		{
			return RandomNumberGenerator.GetBytes(count);
		}

		// CryptoHelpers.HashChunk: the digest of a finished hash, and its length
		public static byte[] O(HashAlgorithm algorithm)
		{
			return algorithm.Hash;
		}

		public static int e(HashAlgorithm algorithm)
		{
			return algorithm.Hash.Length;
		}

		// CryptoHelpers.CreateAsymmetricAlgorithm: an asymmetric algorithm by name; "rsa" ("RSA" from TlsHandshakeState) is the
		// RsaImplementation that RsaEngine casts back
		public static AsymmetricAlgorithm Rn(string name)
		{
			if (string.Equals(name, "rsa", System.StringComparison.OrdinalIgnoreCase))
			{
				return new RsaImplementation();
			}
			throw new AlgorithmException("Algorithm " + name + " is not supported.");
		}

		// RsaSigner.HashInput: a hash by CryptoHelpers.GetHashAlgorithmName's names (SHA1 to SHA512, MD5)
		public static HashAlgorithm CreateHash(string name)
		{
			switch (name)
			{
				case "SHA1": return SHA1.Create();
				case "SHA256": return SHA256.Create();
				case "SHA384": return SHA384.Create();
				case "SHA512": return SHA512.Create();
				case "MD5": return MD5.Create();
			}
			throw new AlgorithmException("Hash algorithm " + name + " is not supported.");
		}

		// RsaSigner.GetCertificateParameters: a certificate's RSA parameters at the lengths ImportParameters takes, as RW does for a key's
		public static void Normalize(ref RSAParameters parameters)
		{
			RW(ref parameters);
		}
	}
}
