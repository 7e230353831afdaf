/*
 * Encrypts with Blowfish in 8-byte blocks: the constructor expands the key once into the subkey
 * array and four S-boxes, and each ProcessBlocks call from the base class enciphers its working
 * block with those tables.
 */
using System.Security.Cryptography;
namespace SqlFunctions
{
	internal sealed class BlowfishEncryptTransform: EncryptingBlockTransform
	{
		private uint[] subkeys = new uint[18];
		private uint[] sbox0 = new uint[256];
		private uint[] sbox1 = new uint[256];
		private uint[] sbox2 = new uint[256];
		private uint[] sbox3 = new uint[256];
		internal BlowfishEncryptTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) :base(iv, 8, 8, mode, padding, feedbackSize)
		{
			BlowfishCore.ExpandKey(key, this.subkeys, this.sbox0, this.sbox1, this.sbox2, this.sbox3);
			this.canReuse = true;
			this.canTransformMultiple = true;
		}
		protected override void ProcessBlocks()
		{
			BlowfishCore.Encipher(this.workingBlock, this.subkeys, this.sbox0, this.sbox1, this.sbox2, this.sbox3);
		}
	}
}
