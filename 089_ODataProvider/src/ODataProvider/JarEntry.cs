using System;

namespace ODataProvider
{
	internal sealed class JarEntry : TarEntry {
		public JarEntry() {

		}
	}

	/// <summary>
	/// PBKDF2 key derivation with HMAC-SHA1.
	/// </summary>
	internal sealed class Pbkdf2Generator
	{
		internal byte[] Password;
		internal byte[] Salt;
		internal int IterationCount;

		public Pbkdf2Generator()
		{
		}

		public Pbkdf2Generator(byte[] password, byte[] salt, int iter)
		{
			this.Password = password;
			this.Salt = salt;
			this.IterationCount = iter;
		}

		private byte [] Hmac(byte[] key, byte[] data) {
            return RandomBytes.A("hmacsha1", key, data);
		}

		private byte[] ComputeBlock(byte[] password, byte[] salt, int i) {
			byte[] Ti = new byte[salt.Length + 4];

			Clock2.A(salt, 0, Ti, 0, salt.Length);
			Ti[salt.Length + 3] = (byte)(i);

			// initializing it as Ti just makes this loop easier due to being Ti's xor
			byte[] ui = Ti;
			byte[] lbyi = new byte[20]; //Base len
			for (int u=1; u<=IterationCount; u++) {
				ui = Hmac(password, ui);
				for (int b=0; b<ui.Length; b++) {
					lbyi[b] ^= (byte) ui[b];
				}
			}

			return lbyi;
		}

		// Derives a key of c bytes, taking whole blocks and the needed part of the last one.
		public byte[] DeriveKey(int c)
		{
			int hLen = 20;

			// calculate the number of blocklen blocks
			int l = 1 + (c - 1) / hLen;
			// calculate the remainder
			int r = hLen * l - c;
			// length of the last block
			int x = hLen - r;
			// this is the derived key
			byte [] DK = new byte [ c ];

			for (int i=0; i<l; i++) {
				byte[] Ti = ComputeBlock(this.Password, this.Salt, i+1);
				int p = hLen;
				if (i + 1 == l) {
					p = x;
				}
				Clock2.A(Ti, 0, DK, (20 * i), p);
			}

			return DK;
		}
	}
}
