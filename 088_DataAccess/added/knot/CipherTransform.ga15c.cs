namespace DataAccess
{
	/// <summary>
	/// The cipher of Aes256Provider (ParserFCe) and of SqlModProcessors' blob cipher by the component's codes, as 087's
	/// AesCipher (added/knot/AesCipher.codes.cs) runs the same steps: E the padding code (087's w), b the mode code (P), U
	/// the key, M the IV, R the data, S the encryption and p the decryption, Y() the result, which encrypts the data when
	/// nothing ran on it; the codes are EvdeFen.Sql's CipherCodes'.
	/// </summary>
	internal sealed partial class CipherTransform
	{
		private int paddingCode;
		private int modeCode = 1;
		private byte[] key;
		private byte[] iv;
		private byte[] input = new byte[0];
		private byte[] output;

		// 087's new AesCipher(): a cipher made without an owner
		public CipherTransform() : this(null, null)
		{
		}

		public void E(int padding) { paddingCode = padding; }

		public void b(int mode) { modeCode = mode; }

		public void U(byte[] value) { key = value; output = null; }

		public void M(byte[] value) { iv = value; output = null; }

		public void R(byte[] data) { input = data ?? new byte[0]; output = null; }

		public void S() { output = EvdeFen.Sql.CipherCodes.Run(key, iv, input, modeCode, paddingCode, true); }

		public void p() { output = EvdeFen.Sql.CipherCodes.Run(key, iv, input, modeCode, paddingCode, false); }

		public byte[] Y()
		{
			if (output == null)
			{
				S();
			}
			return output;
		}
	}
}
