using System.Security.Cryptography;

namespace OAuthClient {
	/// <summary>
	/// Summary description for Blowfish.
	/// </summary>
	internal sealed class BlowfishDecryptor : BlockDecryptorBase {
		/// <summary>
		/// the P and the Sbox
		/// </summary>
		uint[] pArray = new uint[18];
		/// <summary>
		/// Each decryptor keeps its own copy of the key schedule, expanded independently from the
		/// same key.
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
		internal BlowfishDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int bs) : base(iv, 8, 8, mode, padding, bs) {
			BlowfishCore.d(key, this.pArray, this.sBox1, this.sBox2, this.sBox3, this.sBox4);
			W = true;
			bgw = true;
		}

		/// <summary>
		/// Performs one block of decryption operation
		/// </summary>
		protected override void DecryptBlocks() {
			// CFB and OFB turn Blowfish into a keystream generator, so decryption applies the
			// forward cipher to the feedback block.
			if (bhc == CipherMode.CFB || bhc == CipherMode.OFB) {
				BlowfishCore.c(n, pArray, sBox1, sBox2, sBox3, sBox4);
			} else {
				// Other modes need the inverse cipher to undo encryption of the block itself.
				BlowfishCore.E(n, pArray, sBox1, sBox2, sBox3, sBox4);
			}
		}
	}
}
