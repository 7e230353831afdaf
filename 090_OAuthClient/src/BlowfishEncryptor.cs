using System.Security.Cryptography;

namespace OAuthClient {
	/// <summary>
	/// Summary description for Blowfish.
	/// </summary>
	internal sealed class BlowfishEncryptor : BlockEncryptorBase {
		/// <summary>
		/// the P and the Sbox
		/// </summary>
		uint[] pArray = new uint[18];
		/// <summary>
		/// The four 256-entry S-boxes and the 18-entry P-array are filled by the key schedule in
		/// the constructor and reused for every block.
		/// </summary>
		uint[] sBox1 = new uint[256];
		uint[] sBox2 = new uint[256];
		uint[] sBox3 = new uint[256];
		uint[] sBox4 = new uint[256];
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="key">The secret key to use for this symmetric algorithm</param>
		/// <param name="iv">The IV for this symmetric algorithm</param>
		/// <param name="mode">The mode for this symmetric algorithm</param>
		/// <param name="padding">The padding mode for this symmetric algorithm</param>
		internal BlowfishEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int bs) : base(iv, 8, 8, mode, padding, bs) {
			// Key expansion must run before any block is processed, since encryption reads these
			// arrays directly.
			BlowfishCore.d(key, this.pArray, this.sBox1, this.sBox2, this.sBox3, this.sBox4);
			W = true;
			bgw = true;
		}
		/// <summary>
		/// Performs one block of encryption operation
		/// </summary>
		protected override void EncryptBlocks() {
			// Every mode uses the forward cipher on the working block here; the base class applies
			// the mode around it.
			BlowfishCore.c(n, this.pArray, this.sBox1, this.sBox2, this.sBox3, this.sBox4);
		}
	}
}
