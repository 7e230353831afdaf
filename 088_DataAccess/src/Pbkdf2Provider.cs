using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Prng;

namespace DataAccess
{
	/// <summary>
	/// PBKDF2 (RFC 8018 5.2) as CryptoService.DeriveKeyPbkdf2 drives it outside FIPS mode, which no part holds: w the hash
	/// of its HMAC, J the key length in bits, V the password, R the iteration count, Y the salt, k() the key; over
	/// BouncyCastle's PBKDF2 with the digest of that name.
	/// </summary>
	internal sealed class Pbkdf2Provider
	{
		private string hashAlgorithm;
		private int keyBits;
		private byte[] password;
		private int iterations;
		private byte[] salt;

		public void w(string value) { hashAlgorithm = value; }

		public void J(int value) { keyBits = value; }

		public void V(byte[] value) { password = value; }

		public void R(int value) { iterations = value; }

		public void Y(byte[] value) { salt = value; }

		public byte[] k()
		{
			Pkcs5S2ParametersGenerator generator = new Pkcs5S2ParametersGenerator(Org.BouncyCastle.Security.DigestUtilities.GetDigest(hashAlgorithm));
			generator.Init(password, salt, iterations);
			return ((KeyParameter)generator.GenerateDerivedMacParameters(keyBits)).GetKey();
		}
	}

	/// <summary>
	/// PBKDF2 in FIPS mode on Windows (CryptoService.DeriveKeyPbkdf2): a(iterations, hash, password, salt, length in bytes)
	/// over the platform's PBKDF2 (CNG on Windows).
	/// </summary>
	internal static class CngPbkdf2Provider
	{
		public static byte[] a(int iterations, string hashAlgorithm, byte[] password, byte[] salt, int keyLength)
		{
			return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, FipsHashProvider.HashName(hashAlgorithm), keyLength);
		}
	}

	/// <summary>
	/// The "hash_drbg" random generator of CryptoService.SetRandomProvider (Defaults.t 2), which no part holds: a Hash_DRBG
	/// (NIST SP 800-90A 10.1.1) over SHA-256, seeded from the system's generator, behind .NET's RandomNumberGenerator, as
	/// CryptoService reads the provider of id 54 (GetNonZeroBytes).
	/// </summary>
	internal sealed class HashDrbgProvider : RandomNumberGenerator
	{
		private readonly Org.BouncyCastle.Security.SecureRandom drbg = new SP800SecureRandomBuilder(new Org.BouncyCastle.Security.SecureRandom(), true).BuildHash(new Org.BouncyCastle.Crypto.Digests.Sha256Digest(), null, false);

		public override void GetBytes(byte[] data)
		{
			drbg.NextBytes(data);
		}

		public override void GetNonZeroBytes(byte[] data)
		{
			drbg.NextBytes(data);
			for (int i = 0; i < data.Length; i++)
			{
				while (data[i] == 0)
				{
					byte[] one = new byte[1];
					drbg.NextBytes(one);
					data[i] = one[0];
				}
			}
		}
	}
}
