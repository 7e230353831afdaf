/*
 * Managed EdDSA provider that sends key import, generation, signing and verification to one
 * EdDsaEngine. ImportKey swaps in a fresh engine, while GenerateKey works on the current one,
 * which is how CryptoService.CreateEdDsaWithProvider uses a new instance.
 */
using System.Security.Cryptography;

namespace DataAccess {
	internal sealed partial class ManagedEdDsaProvider : EdDsaProvider
	{
		public void ImportKey(EccKey key)
		{
			this.engine = new EdDsaEngine();
			this.engine.q(key);
		}

		public void FinishKey()
		{
			// Calls C on the key object returned by S(), the same call ExportKey uses.
			this.engine.S().C();
		}

		public EccKey ExportKey()
		{
			return this.engine.S();
		}

		public EccKey GenerateKey(int curve)
		{
			// The curve goes to the engine through i before U(true) returns the key.
			this.engine.i(curve);
			return this.engine.U(true);
		}

		public void SetContext(int context)
		{
			this.engine.Y(context);
		}

		public byte[] SignMessage(byte[] data)
		{
			return this.engine.E(data);
		}

		public bool VerifyMessage(byte[] data, byte[] signature)
		{
			return this.engine.a(data, signature);
		}

		public byte[] SignWithOptions(byte[] data, bool prehash, byte[] context)
		{
			return this.engine.p(data, prehash, context);
		}

		public bool VerifyWithOptions(byte[] data, byte[] signature, bool prehash, byte[] context)
		{
			return this.engine.p(data, signature, prehash, context);
		}

		public byte[] SignWithKey(EccKey key, int mode, byte[] input1, byte[] input2, byte[] input3)
		{
			return this.engine.D(key, mode, input1, input2, input3);
		}

		public byte[] SignWithHashAlgorithm(EccKey key, string hashAlgorithm, byte[] input1, byte[] input2, byte[] input3, byte[] input4, byte[] input5)
		{
			return this.engine.G(key, hashAlgorithm, input1, input2, input3, input4, input5);
		}

		/// <summary>
		/// Created with the provider, so GenerateKey works without any earlier ImportKey.
		/// </summary>
		private EdDsaEngine engine = new EdDsaEngine();
	}
}
