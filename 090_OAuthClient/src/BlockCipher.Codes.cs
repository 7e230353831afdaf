using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The AES block cipher's other settings that Aes256Encryptor (src/MultipleResultSet.cs) gives: u the key as bytes, N the IV,
	/// and its mode 3 with padding 1, which 087's SymmetricCipher reads as CFB with a feedback of one block and zeros
	/// (CipherCodes, `EvdeFen.Sql/CipherCodes.cs`). The settings other than electronic codebook with PKCS #7 run there.
	/// </summary>
	internal sealed partial class BlockCipher
	{
		private byte[] iv = new byte[16];

		public void u(byte[] value) { key = value; }

		public void N(byte[] value) { iv = value; }

		private byte[] RunCodes(bool encrypt) { return CipherCodes.Run(key, iv, input, mode, padding, encrypt); }
	}
}
