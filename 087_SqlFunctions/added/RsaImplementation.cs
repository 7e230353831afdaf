using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// The RSA algorithm that the crypto layer creates for "rsa" (RsaEngine casts it back): .NET's RSA, with the key import
	/// (ImportKey) and the signature of a digest (SignHash: PKCS#1 v1.5, or PSS with MGF1 over the digest's own hash and a
	/// salt as long as the digest, the only PSS form .NET gives; another MGF1 hash or salt length is refused).
	/// </summary>
	internal sealed class RsaImplementation : RSA
	{
		private RSA inner = RSA.Create();

		public RsaImplementation()
		{
			this.KeySizeValue = this.inner.KeySize;
			this.LegalKeySizesValue = this.inner.LegalKeySizes;
		}

		// RsaEngine.Reset (RsaSigner's ResetState, from its constructor on): drops the key for a fresh one, the algorithm stays
		// usable for the next import (AsymmetricAlgorithm.Clear would dispose it)
		public new void Clear()
		{
			this.inner.Dispose();
			this.inner = RSA.Create();
			this.KeySizeValue = this.inner.KeySize;
		}

		public void ImportKey(RSAParameters parameters)
		{
			this.ImportParameters(parameters);
		}

		public byte[] SignHash(byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength)
		{
			HashAlgorithmName name = ToHashName(hashName);
			if (usePss && (ToHashName(mgfHashName) != name || (saltLength >= 0 && saltLength != hash.Length)))
			{
				throw new AlgorithmException("RSA-PSS is supported with MGF1 over the signature's hash and a salt as long as the digest only.");
			}
			return this.inner.SignHash(hash, name, usePss ? RSASignaturePadding.Pss : RSASignaturePadding.Pkcs1);
		}

		private static HashAlgorithmName ToHashName(string hashName)
		{
			return new HashAlgorithmName((hashName ?? "").Replace("-", "").ToUpperInvariant());
		}

		public override RSAParameters ExportParameters(bool includePrivateParameters)
		{
			return this.inner.ExportParameters(includePrivateParameters);
		}

		public override void ImportParameters(RSAParameters parameters)
		{
			this.inner.ImportParameters(parameters);
			this.KeySizeValue = this.inner.KeySize;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
