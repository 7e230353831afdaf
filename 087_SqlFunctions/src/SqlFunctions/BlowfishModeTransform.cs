/*
 * Decryption-side Blowfish transform over 8-byte blocks: the constructor expands the key into the
 * same kind of tables, and the base class calls ProcessBlocksByMode for each working block.
 */
using System.Security.Cryptography;
namespace SqlFunctions
{
	internal sealed class BlowfishModeTransform: DecryptingBlockTransform
	{
		private uint[] subkeys = new uint[18];
		private uint[] sbox0 = new uint[256];
		private uint[] sbox1 = new uint[256];
		private uint[] sbox2 = new uint[256];
		private uint[] sbox3 = new uint[256];
		internal BlowfishModeTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) :base(iv, 8, 8, mode, padding, feedbackSize)
		{
			BlowfishCore.ExpandKey(key, this.subkeys, this.sbox0, this.sbox1, this.sbox2, this.sbox3);
			this.canReuse = true;
			this.canTransformMultiple = true;
		}
		protected override void ProcessBlocksByMode()
		{
			// CFB and OFB decrypt by running the cipher forward to make a keystream, so only the
			// other modes invert blocks with Decipher.
			if (this.cipherMode == CipherMode.CFB || this.cipherMode == CipherMode.OFB)
			{
				BlowfishCore.Encipher(this.workingBlock, this.subkeys, this.sbox0, this.sbox1, this.sbox2, this.sbox3);
				return;
			}
			BlowfishCore.Decipher(this.workingBlock, this.subkeys, this.sbox0, this.sbox1, this.sbox2, this.sbox3);
		}
	}
}
