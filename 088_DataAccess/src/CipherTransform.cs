namespace DataAccess
{
	/// <summary>
	/// The one-shot cipher that BlobCipher (SqlModProcessors) and Aes256Provider (ParserFCe) build with no owner: E the padding
	/// and b the mode by 089's CipherProcessor codes (E(2) None, b(3) CFB keeps BlobCipher's 32-byte data key 32 bytes long),
	/// U the key, M the IV, R the input, S encrypt, p decrypt, Y the output. The callers give 32-byte keys and 16-byte IVs,
	/// AES's sizes, so the work runs on ZeroModeStream, the part's AES engine. CFB without padding takes a last part block as a
	/// stream mode does (.NET's AES refuses it): a block's keystream does not depend on its own bytes, so the input is run
	/// padded with zeros and the output cut back to the input's length.
	/// </summary>
	internal sealed partial class CipherTransform
	{
		private readonly ZeroModeStream engine = new ZeroModeStream(null, null);
		private int padding;
		private int mode;
		private byte[] input = new byte[0];
		private byte[] output = new byte[0];
		private bool pending;

		// 089's CipherProcessor(owner, config, id) made with neither
		public CipherTransform() : this(null, null) { }
		// 089's CipherProcessor.SetPaddingMode
		public void E(int padding) { engine.C(padding); this.padding = padding; }
		// 089's CipherProcessor.SetCipherMode
		public void b(int mode) { engine.D(mode); this.mode = mode; }
		// 089's CipherProcessor.SetKey
		public void U(byte[] key) { engine.a(key); }
		// 089's CipherProcessor.SetIv
		public void M(byte[] iv) { engine.T(iv); }
		// 089's CipherProcessor.SetInput
		public void R(byte[] value) { input = value ?? new byte[0]; pending = true; }
		// 089's CipherProcessor.Encrypt: the whole input as one final chunk
		public void S() { output = Run(true); pending = false; }
		// 089's CipherProcessor.Decrypt
		public void p() { output = Run(false); pending = false; }
		// 089's CipherProcessor.GetOutput: an input that no S or p has run yet is encrypted (ParserFCe's Aes256Provider.Encrypt reads Y straight after R)
		public byte[] Y() { if (pending) S(); return output; }

		private byte[] Run(bool encrypt)
		{
			int extra = mode == 3 && padding == 2 ? (16 - input.Length % 16) % 16 : 0;
			byte[] data = input;
			if (extra > 0)
			{
				data = new byte[input.Length + extra];
				System.Array.Copy(input, data, input.Length);
			}
			engine.z();
			byte[] result = encrypt ? engine.f(data, true) : engine.V(data, true);
			if (extra > 0)
			{
				System.Array.Resize(ref result, input.Length);
			}
			return result;
		}
	}
}
