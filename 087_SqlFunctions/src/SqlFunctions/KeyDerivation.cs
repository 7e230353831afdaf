using System;
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{
	/// <summary>The key and IV from SymmetricCipher's KeyPassword (089's Pbkdf1Deriver for a plain hash, 089's
	/// HashTransform.E, PBKDF2, for an HMAC name such as "HMACSHA256", which gives the key and then the IV).</summary>
	internal sealed class KeyDerivation
	{
		private byte[] salt = new byte[0];
		private string hashName = "SHA1";
		private string password = "";

		// 089's Pbkdf1Deriver.m: the salt
		public void c(byte[] value) { salt = value ?? new byte[0]; }

		// 089's Pbkdf1Deriver.d: the algorithm name
		public void X(string name) { hashName = name; }

		// 089's Pbkdf1Deriver.S: the password
		public void i(string value) { password = value ?? ""; }

		// 089's Pbkdf1Deriver.H: key and IV filled
		public void G(int iterations, byte[] key, byte[] iv)
		{
			string name = hashName.ToUpperInvariant();
			if (name.StartsWith("HMAC", StringComparison.Ordinal))
			{
				string hash = name.Substring(4);
				byte[] both = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, iterations, new HashAlgorithmName(hash), key.Length + iv.Length);
				Array.Copy(both, key, key.Length);
				Array.Copy(both, key.Length, iv, 0, iv.Length);
				return;
			}
#pragma warning disable SYSLIB0041
			using (PasswordDeriveBytes deriver = new PasswordDeriveBytes(password, salt, name, iterations))
#pragma warning restore SYSLIB0041
			{
				Array.Copy(deriver.GetBytes(key.Length), key, key.Length);
				Array.Copy(deriver.GetBytes(iv.Length), iv, iv.Length);
			}
		}
	}
}
