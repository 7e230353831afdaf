/*
 * Managed DSA provider that keeps a DsaEngine plus the last imported DSAParameters, sends key
 * generation, signing and verification to the engine, and answers exports from the stored copy.
 */
using System.Security.Cryptography;

namespace DataAccess {

	internal sealed partial class ManagedDsaProvider : DsaProvider
	{
		private DSAParameters parameters;
		public void ImportParameters(DSAParameters value)
		{
			// Import replaces the engine with a new one, so settings made on the earlier engine,
			// such as KeySize, are dropped.
			engine = new DsaEngine();
			engine.Hs(value);
			parameters = value;
		}

		public DSAParameters ExportParameters()
		{
			// Returns the stored import, which GenerateKey does not update.
			return parameters;
		}

		public DSAParameters GenerateKey(int keySize)
		{
			engine.KeySize = keySize;
			return engine.f(true, false);
		}

		public void ClearKeyState()
		{
			engine.w();
		}
		
		public byte[] SignHash(byte[] hash, string hashAlgorithm, int signatureFormat)
		{
			// The signature format is applied to the engine before every V call.
			engine.f(signatureFormat);
			return engine.V(hash, hashAlgorithm);
		}

		public bool VerifyHash(byte[] hash, byte[] signature, string hashAlgorithm)
		{
			return engine.a(signature, hashAlgorithm, hash);
		}

		private DsaEngine engine = new DsaEngine();
	}
}
