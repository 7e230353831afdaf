using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// The managed DSA key and signer behind ManagedDsaProvider, over .NET's DSA: Hs imports a key, KeySize is the size of
	/// a key to make, f(includePrivate, existing) makes a key of that size (or, with existing, keeps the imported one)
	/// and exports its parameters, w() drops the key, f(format) sets the signature format (.NET's DSASignatureFormat:
	/// 0 r and s side by side, 1 a DER sequence), V signs a hash and a(signature, hashAlgorithm, hash) verifies one
	/// (DSA signs the hash as given, so the hash algorithm's name is not needed).
	/// </summary>
	internal sealed class DsaEngine
	{
		private DSA key;
		private DSASignatureFormat format = DSASignatureFormat.IeeeP1363FixedFieldConcatenation;

		public int KeySize { get; set; } = 2048;

		public void Hs(DSAParameters parameters)
		{
			w();
			key = DSA.Create();
			key.ImportParameters(parameters);
		}

		public DSAParameters f(bool includePrivate, bool existing)
		{
			if (!existing || key == null)
			{
				w();
				key = DSA.Create(KeySize);
			}
			return key.ExportParameters(includePrivate);
		}

		public void w()
		{
			if (key != null)
			{
				key.Dispose();
				key = null;
			}
		}

		public void f(int signatureFormat)
		{
			format = (DSASignatureFormat)signatureFormat;
		}

		public byte[] V(byte[] hash, string hashAlgorithm)
		{
			return Key().CreateSignature(hash, format);
		}

		public bool a(byte[] signature, string hashAlgorithm, byte[] hash)
		{
			return Key().VerifySignature(hash, signature, format);
		}

		private DSA Key()
		{
			if (key == null)
			{
				throw new CryptographicException("No DSA key is set.");
			}
			return key;
		}
	}

	/// <summary>
	/// The base of the DSA providers (ManagedDsaProvider, NativeDsaAlgorithm over CNG); CryptoService calls its members by
	/// short names (HZ, NN, Ny, ...) that each provider names otherwise, paired in src/DsaProvider.cs.
	/// </summary>
	internal abstract partial class DsaProvider
	{
	}
}
