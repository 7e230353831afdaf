using System;

namespace DataAccess
{
	/// <summary>
	/// PBKDF2 with HMAC-SHA1 (the key derivation of AES-encrypted ZIP entries): f(n) gives n bytes.
	/// </summary>
	internal sealed class Pbkdf2Generator
	{
		private readonly byte[] password;
		private readonly byte[] salt;
		private readonly int iterations;

		public Pbkdf2Generator(byte[] password, byte[] salt, int iterations)
		{
			this.password = password;
			this.salt = salt;
			this.iterations = iterations;
		}

		public byte[] f(int count)
		{
			return System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, System.Security.Cryptography.HashAlgorithmName.SHA1, count);
		}
	}
}
