using System.Security.Cryptography;

namespace DataAccess
{
	// A native (OS) crypto provider SshTransport tries before .NET's; CryptoProvider.i() is .NET's own, so SshTransport takes
	// the .NET algorithms (the callers settle it).
	internal sealed class NativeCryptoProvider
	{
	}

	internal static partial class CryptoFactory
	{
		// A cipher by name in a mode (SshTransport's LK(algorithm, 2) where the provider is native): a(name) in that CipherMode.
		public static SymmetricAlgorithm LK(string name, int mode)
		{
			SymmetricAlgorithm cipher = a(name);
			Y(cipher, (CipherMode)mode);
			return cipher;
		}

		// A MAC by SSH name (SshTransport's Lr(macAlgorithm, true) where the provider is native): LL(name).
		public static KeyedHashAlgorithm Lr(string name, bool native) { return LL(name); }
	}

	// Hash algorithms wrapped outside .NET's SHA classes (SshTransport's GetHashName names them beside SHA1, SHA256, ...).
	internal abstract class HashWrapper : HashAlgorithm
	{
		private readonly IncrementalHash hash;
		protected HashWrapper(HashAlgorithmName name) { hash = IncrementalHash.CreateHash(name); HashSizeValue = hash.HashLengthInBytes * 8; }
		public override void Initialize() { hash.GetHashAndReset(); }
		protected override void HashCore(byte[] array, int ibStart, int cbSize) { hash.AppendData(array, ibStart, cbSize); }
		protected override byte[] HashFinal() { return hash.GetHashAndReset(); }
		protected override void Dispose(bool disposing) { if (disposing) hash.Dispose(); base.Dispose(disposing); }
	}

	internal sealed class Sha1Wrapper : HashWrapper { public Sha1Wrapper() : base(HashAlgorithmName.SHA1) { } }
	internal sealed class Sha256Wrapper : HashWrapper { public Sha256Wrapper() : base(HashAlgorithmName.SHA256) { } }
	internal sealed class Sha384Wrapper : HashWrapper { public Sha384Wrapper() : base(HashAlgorithmName.SHA384) { } }
	internal sealed class Sha512Wrapper : HashWrapper { public Sha512Wrapper() : base(HashAlgorithmName.SHA512) { } }
}
