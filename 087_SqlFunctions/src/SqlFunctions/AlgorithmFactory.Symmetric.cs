using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>The symmetric calls SymmetricCipher makes of the factory (like 089's HashTransform.a and
	/// 090's CryptoAlgorithm.q: BouncyCastle engines by name).</summary>
	internal static partial class AlgorithmFactory
	{
		// 089's HashTransform.a by name: "aes-gcm" and "chacha20-poly1305" are AEADs, the others a BouncyCastle engine
		public static SymmetricAlgorithm d(string name)
		{
			string lower = name.ToLowerInvariant();
			if (lower == "aes-gcm" || lower == "chacha20-poly1305")
			{
				return new AeadAlgorithm(lower);
			}
			return new BcSymmetricAlgorithm(lower);
		}

		// the platform's provider (provider type 4): .NET's AES; GCM has no streaming platform form, so it is d's
		public static SymmetricAlgorithm xR(string name, int providerType)
		{
			if (name.ToLowerInvariant() == "aes")
			{
				return Aes.Create();
			}
			return d(name);
		}

		// the key size in bits
		public static int n(SymmetricAlgorithm algorithm) { return algorithm.KeySize; }

		// the block size in bits
		public static int T(SymmetricAlgorithm algorithm) { return algorithm.BlockSize; }

		// the key set, a size the algorithm refuses raising AlgorithmException
		public static void a(SymmetricAlgorithm algorithm, byte[] key)
		{
			try { algorithm.Key = key; }
			catch (CryptographicException ex) { throw new AlgorithmException(ex.Message, ex); }
		}

		// the padding set (BcSymmetricAlgorithm takes any)
		public static void m(SymmetricAlgorithm algorithm, PaddingMode padding)
		{
			try { algorithm.Padding = padding; }
			catch (CryptographicException ex) { throw new AlgorithmException(ex.Message, ex); }
		}

		// the mode set: 6 is CTR (BcSymmetricAlgorithm takes it); XTS (7) has no provider, as in 089's and 090's twins
		public static void f(SymmetricAlgorithm algorithm, CipherMode mode)
		{
			if ((int)mode == 7)
			{
				throw new AlgorithmException("Unsupported cipher mode.");
			}
			try { algorithm.Mode = mode; }
			catch (CryptographicException ex) { throw new AlgorithmException(ex.Message, ex); }
		}
	}
}
