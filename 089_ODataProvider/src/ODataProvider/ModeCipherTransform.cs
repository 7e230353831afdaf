/*
 * Builds the decrypting counterpart over 8-byte blocks. The constructor expands the key into the
 * same P-array and S-box layout. Each block held in the base class's buffer then goes through
 * whichever routine the cipher mode requires.
 */
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;




namespace ODataProvider
{
    /// <summary>
    /// Implements a 64-bit Blowfish decryption algorithm cryptographic service provider (CSP).
    /// </summary>
	/// <filterpriority>1</filterpriority>
    internal sealed class ModeCipherTransform : CipherModeTransformBase
	{
		/// <summary>
		/// Local key schedules
		/// </summary>
        private uint[] pArray = new uint[18];
        private uint[] sBox0 = new uint[256];
        private uint[] sBox1 = new uint[256];
        private uint[] sBox2 = new uint[256];
        private uint[] sBox3 = new uint[256];


        internal ModeCipherTransform(byte[] key, byte[] data, CipherMode mode, PaddingMode padding, int feedbackSize) :
            base(data, 8, 8, mode, padding, feedbackSize)
        {
            CipherCore.ExpandKey(key, pArray, sBox0, sBox1, sBox2, sBox3);

            base.canReuseTransform = true;
            base.canTransformMultipleBlocks = true;
        }

		/// <summary>
		/// CFB and OFB use the block cipher only to produce keystream, which is combined with the
		/// data. Decryption in those modes therefore still calls Encipher, while every other mode
		/// calls Decipher.
		/// </summary>
		protected override void ProcessBlock()
		{
			// Select the appropriate decryption method
			if (base.cipherMode == CipherMode.CFB || base.cipherMode == CipherMode.OFB)
				CipherCore.Encipher(base.block, pArray, sBox0, sBox1, sBox2, sBox3);
			else
				CipherCore.Decipher(base.block, pArray, sBox0, sBox1, sBox2, sBox3);
		}
    }
}
