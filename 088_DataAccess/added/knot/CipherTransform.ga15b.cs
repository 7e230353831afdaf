namespace DataAccess
{
	/// <summary>
	/// The one-shot cipher that BlobCipher (SqlModProcessors) and Aes256Provider (ParserFCe) build with no owner: E the padding
	/// and b the mode by 089's CipherProcessor codes (E(2) None, b(3) CFB keeps BlobCipher's 32-byte data key 32 bytes long),
	/// U the key, M the IV, R the input, S encrypt, p decrypt, Y the output. The callers give 32-byte keys and 16-byte IVs,
	/// AES's sizes, so the work runs on ZeroModeStream, the part's AES engine.
	/// </summary>
	internal sealed partial class CipherTransform
	{
		private readonly ZeroModeStream engine = new ZeroModeStream(null, null);
		private byte[] input = new byte[0];
		private byte[] output = new byte[0];

		// 089's CipherProcessor(owner, config, id) made with neither
		public CipherTransform() : this(null, null) { }
		// 089's CipherProcessor.SetPaddingMode
		public void E(int padding) { engine.C(padding); }
		// 089's CipherProcessor.SetCipherMode
		public void b(int mode) { engine.D(mode); }
		// 089's CipherProcessor.SetKey
		public void U(byte[] key) { engine.a(key); }
		// 089's CipherProcessor.SetIv
		public void M(byte[] iv) { engine.T(iv); }
		// 089's CipherProcessor.SetInput
		public void R(byte[] value) { input = value ?? new byte[0]; }
		// 089's CipherProcessor.Encrypt: the whole input as one final chunk
		public void S() { engine.z(); output = engine.f(input, true); }
		// 089's CipherProcessor.Decrypt
		public void p() { engine.z(); output = engine.V(input, true); }
		// 089's CipherProcessor.GetOutput
		public byte[] Y() { return output; }
	}
}
