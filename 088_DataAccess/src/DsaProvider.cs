using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// The DSA provider's members under the names CryptoService calls them by (InitializeDsa's HZ, DsaSign's NN, DsaVerify's
	/// Ny, GetDsaKeySize's ee, FinishOperation's ev), each provider's own member paired by its arguments and place.
	/// </summary>
	internal abstract partial class DsaProvider
	{
		public abstract void HZ(DSAParameters parameters);
		public abstract byte[] NN(byte[] hash, string hashAlgorithm, int signatureFormat);
		public abstract bool Ny(byte[] hash, byte[] signature, string hashAlgorithm);
		public abstract DSAParameters ee();
		public abstract void ev();
	}

	/// <summary>ManagedDsaProvider.cs's members under CryptoService's names.</summary>
	internal sealed partial class ManagedDsaProvider
	{
		public override void HZ(DSAParameters parameters) { ImportParameters(parameters); }
		public override byte[] NN(byte[] hash, string hashAlgorithm, int signatureFormat) { return SignHash(hash, hashAlgorithm, signatureFormat); }
		public override bool Ny(byte[] hash, byte[] signature, string hashAlgorithm) { return VerifyHash(hash, signature, hashAlgorithm); }
		public override DSAParameters ee() { return ExportParameters(); }
		public override void ev() { ClearKeyState(); }
	}

	/// <summary>NativeDsaAlgorithm.cs's members under CryptoService's names (its VerifySignature takes the signature first).</summary>
	internal sealed partial class NativeDsaAlgorithm
	{
		public override void HZ(DSAParameters parameters) { SetParameters(parameters); }
		public override byte[] NN(byte[] hash, string hashAlgorithm, int signatureFormat) { return SignHash(hash, hashAlgorithm, signatureFormat); }
		public override bool Ny(byte[] hash, byte[] signature, string hashAlgorithm) { return VerifySignature(signature, hash, hashAlgorithm); }
		public override DSAParameters ee() { return GetParameters(); }
		public override void ev() { ClearKey(); }
	}
}
