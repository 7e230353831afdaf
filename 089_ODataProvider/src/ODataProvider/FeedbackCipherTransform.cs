/*
 * Builds an encrypting transform over 8-byte blocks. The constructor expands the key once into an
 * 18-entry P-array and four 256-entry S-boxes. Each block in the base class's shared buffer is
 * then enciphered with those tables, so every block and call reuses one key schedule.
 */
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;




namespace ODataProvider
{
    /// <summary>
    /// Implements a 64-bit Blowfish encryption algorithm cryptographic service provider (CSP).
    /// </summary>
	/// <filterpriority>1</filterpriority>
    internal sealed class FeedbackCipherTransform : CipherTransformBase
	{
        /// <summary>
        /// Local key schedules
        /// </summary>
		private uint[] pArray = new uint[18];
		private uint[] sBox0 = new uint[256];
		private uint[] sBox1 = new uint[256];
		private uint[] sBox2 = new uint[256];
		private uint[] sBox3 = new uint[256];

        internal FeedbackCipherTransform(byte[] key, byte[] data, CipherMode mode, PaddingMode padding, int feedbackSize) :
            base (data, 8, 8, mode, padding, feedbackSize)
		{
            // Key expansion must finish before any block is processed, because every EncryptBlock
            // call reads these tables.
            CipherCore.ExpandKey(key, pArray, sBox0, sBox1, sBox2, sBox3);

			base.canReuseTransform = true;
			base.canTransformMultipleBlocks = true;
		}

        protected override void EncryptBlock()
		{
			CipherCore.Encipher(base.block, pArray, sBox0, sBox1, sBox2, sBox3);
		}
	}
}
