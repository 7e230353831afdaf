using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Microsoft.Win32.SafeHandles;

namespace DataAccess
{
	/// <summary>
	/// The RSA providers of CryptoService (id 17), which no part holds, under the names CryptoService calls them by: HA
	/// imports a key, eH exports it (its private part too, as EnsureCngRsaProvider copies a key with it), er frees it, m and
	/// F encrypt and decrypt (PKCS#1 v1.5, or OAEP with a label, a hash and an MGF1 hash), A and B sign and verify a hash
	/// (PKCS#1 v1.5, "RAW" without a DigestInfo as TLS 1.0's MD5+SHA-1, or PSS with an MGF1 hash and a salt length, -1 the
	/// hash's length; B checks the salt length only when asked, RsaVerifyWithPadding's last argument). The providers differ
	/// in where the key lives: ManagedRsaProvider and FipsRsaProvider in .NET's RSA, CngRsaProvider in a CNG key.
	/// </summary>
	internal abstract class RsaProvider
	{
		protected RSA key;

		protected abstract RSA CreateKey();

		public void HA(RSAParameters parameters)
		{
			er();
			key = CreateKey();
			key.ImportParameters(parameters);
		}

		public RSAParameters eH()
		{
			try
			{
				return key.ExportParameters(true);
			}
			catch (CryptographicException)
			{
				return key.ExportParameters(false);
			}
		}

		public void er()
		{
			key?.Dispose();
			key = null;
		}

		public byte[] m(byte[] data, bool useOaep, byte[] oaepParameters, string hashAlgorithm, string mgfHashAlgorithm)
		{
			return Transform(true, data, useOaep, oaepParameters, hashAlgorithm, mgfHashAlgorithm);
		}

		public byte[] F(byte[] data, bool useOaep, byte[] oaepParameters, string hashAlgorithm, string mgfHashAlgorithm)
		{
			return Transform(false, data, useOaep, oaepParameters, hashAlgorithm, mgfHashAlgorithm);
		}

		public byte[] A(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength)
		{
			string name = Name(hashAlgorithm);
			if (usePss)
			{
				if (Standard(name, mgfHashAlgorithm, saltLength, hash.Length))
				{
					return key.SignHash(hash, new HashAlgorithmName(name), RSASignaturePadding.Pss);
				}
				PssSigner signer = PssSigner.CreateRawSigner(new RsaBlindedEngine(), Digest(name), Digest(Name(mgfHashAlgorithm ?? name)), saltLength < 0 ? hash.Length : saltLength, PssSigner.TrailerImplicit);
				signer.Init(true, new ParametersWithRandom(PrivateKey(), new Org.BouncyCastle.Security.SecureRandom()));
				signer.BlockUpdate(hash, 0, hash.Length);
				return signer.GenerateSignature();
			}
			if (name == "RAW")
			{
				Pkcs1Encoding encoding = new Pkcs1Encoding(new RsaBlindedEngine());
				encoding.Init(true, PrivateKey());
				return encoding.ProcessBlock(hash, 0, hash.Length);
			}
			return key.SignHash(hash, new HashAlgorithmName(name), RSASignaturePadding.Pkcs1);
		}

		// the signature first, then the hash: every caller passes them so (PortableCoreLib, RsaProcessor.cs, OpenPgpUtil
		// through RsaVerifyHash)
		public bool B(byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool checkSaltLength)
		{
			string name = Name(hashAlgorithm);
			if (usePss)
			{
				if (checkSaltLength && Standard(name, mgfHashAlgorithm, saltLength, hash.Length))
				{
					return key.VerifyHash(hash, signature, new HashAlgorithmName(name), RSASignaturePadding.Pss);
				}
				return VerifyPss(hash, signature, Digest(name), Digest(Name(mgfHashAlgorithm ?? name)), checkSaltLength ? (saltLength < 0 ? hash.Length : saltLength) : -1);
			}
			if (name == "RAW")
			{
				try
				{
					Pkcs1Encoding encoding = new Pkcs1Encoding(new RsaEngine());
					encoding.Init(false, PublicKey());
					byte[] recovered = encoding.ProcessBlock(signature, 0, signature.Length);
					return CryptographicOperations.FixedTimeEquals(recovered, hash);
				}
				catch (InvalidCipherTextException)
				{
					return false;
				}
			}
			return key.VerifyHash(hash, signature, new HashAlgorithmName(name), RSASignaturePadding.Pkcs1);
		}

		private byte[] Transform(bool encrypt, byte[] data, bool useOaep, byte[] oaepParameters, string hashAlgorithm, string mgfHashAlgorithm)
		{
			if (!useOaep)
			{
				return encrypt ? key.Encrypt(data, RSAEncryptionPadding.Pkcs1) : key.Decrypt(data, RSAEncryptionPadding.Pkcs1);
			}
			string name = Name(hashAlgorithm ?? "SHA1");
			string mgfName = Name(mgfHashAlgorithm ?? name);
			if ((oaepParameters == null || oaepParameters.Length == 0) && mgfName == name)
			{
				RSAEncryptionPadding padding = RSAEncryptionPadding.CreateOaep(new HashAlgorithmName(name));
				return encrypt ? key.Encrypt(data, padding) : key.Decrypt(data, padding);
			}
			// A label or an MGF1 hash of its own: RFC 8017 7.1 over BouncyCastle's OAEP.
			OaepEncoding oaep = new OaepEncoding(new RsaBlindedEngine(), Digest(name), Digest(mgfName), oaepParameters);
			oaep.Init(encrypt, encrypt ? (ICipherParameters)PublicKey() : PrivateKey());
			try
			{
				return oaep.ProcessBlock(data, 0, data.Length);
			}
			catch (InvalidCipherTextException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
		}

		// EMSA-PSS verification (RFC 8017 9.1.2); a salt length of -1 takes the one the encoded message shows.
		private bool VerifyPss(byte[] hash, byte[] signature, IDigest digest, IDigest mgfDigest, int saltLength)
		{
			RsaKeyParameters publicKey = PublicKey();
			int modBits = publicKey.Modulus.BitLength;
			int emLength = (modBits - 1 + 7) / 8;
			Org.BouncyCastle.Math.BigInteger s = new Org.BouncyCastle.Math.BigInteger(1, signature);
			if (s.CompareTo(publicKey.Modulus) >= 0)
			{
				return false;
			}
			byte[] em = s.ModPow(publicKey.Exponent, publicKey.Modulus).ToByteArrayUnsigned();
			if (em.Length > emLength)
			{
				return false;
			}
			if (em.Length < emLength)
			{
				byte[] padded = new byte[emLength];
				Array.Copy(em, 0, padded, emLength - em.Length, em.Length);
				em = padded;
			}
			int hLength = hash.Length;
			if (emLength < hLength + 2 || em[emLength - 1] != 0xBC)
			{
				return false;
			}
			int dbLength = emLength - hLength - 1;
			byte[] h = new byte[hLength];
			Array.Copy(em, dbLength, h, 0, hLength);
			byte[] mask = Mgf1(mgfDigest, h, dbLength);
			byte[] db = new byte[dbLength];
			for (int i = 0; i < dbLength; i++)
			{
				db[i] = (byte)(em[i] ^ mask[i]);
			}
			int unusedBits = 8 * emLength - (modBits - 1);
			db[0] &= (byte)(0xFF >> unusedBits);
			int separator = 0;
			while (separator < dbLength && db[separator] == 0)
			{
				separator++;
			}
			if (separator == dbLength || db[separator] != 1)
			{
				return false;
			}
			int salt = dbLength - separator - 1;
			if (saltLength >= 0 && salt != saltLength)
			{
				return false;
			}
			byte[] mPrime = new byte[8 + hLength + salt];
			Array.Copy(hash, 0, mPrime, 8, hLength);
			Array.Copy(db, separator + 1, mPrime, 8 + hLength, salt);
			digest.BlockUpdate(mPrime, 0, mPrime.Length);
			byte[] hPrime = new byte[digest.GetDigestSize()];
			digest.DoFinal(hPrime, 0);
			return CryptographicOperations.FixedTimeEquals(h, hPrime);
		}

		private static byte[] Mgf1(IDigest digest, byte[] seed, int length)
		{
			byte[] mask = new byte[length];
			byte[] block = new byte[digest.GetDigestSize()];
			byte[] counter = new byte[4];
			for (int done = 0, count = 0; done < length; count++)
			{
				counter[0] = (byte)(count >> 24);
				counter[1] = (byte)(count >> 16);
				counter[2] = (byte)(count >> 8);
				counter[3] = (byte)count;
				digest.BlockUpdate(seed, 0, seed.Length);
				digest.BlockUpdate(counter, 0, 4);
				digest.DoFinal(block, 0);
				int take = Math.Min(block.Length, length - done);
				Array.Copy(block, 0, mask, done, take);
				done += take;
			}
			return mask;
		}

		private static bool Standard(string name, string mgfHashAlgorithm, int saltLength, int hashLength)
		{
			return Name(mgfHashAlgorithm ?? name) == name && (saltLength < 0 || saltLength == hashLength);
		}

		private RsaKeyParameters PublicKey()
		{
			return Org.BouncyCastle.Security.DotNetUtilities.GetRsaPublicKey(key.ExportParameters(false));
		}

		private AsymmetricKeyParameter PrivateKey()
		{
			return Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(key.ExportParameters(true)).Private;
		}

		// CryptoService's hash names (ValidateHashName's SHA1, SHA256, SHA384, SHA512, RAW; MD5 outside FIPS) as .NET names them.
		private static string Name(string hashAlgorithm)
		{
			if (hashAlgorithm == null || hashAlgorithm.Length == 0)
			{
				return "SHA1";
			}
			return hashAlgorithm.ToUpperInvariant().Replace("-", "");
		}

		private static IDigest Digest(string name)
		{
			switch (name)
			{
				case "MD5": return new MD5Digest();
				case "SHA1": return new Sha1Digest();
				case "SHA224": return new Sha224Digest();
				case "SHA256": return new Sha256Digest();
				case "SHA384": return new Sha384Digest();
				case "SHA512": return new Sha512Digest();
				default: throw new CryptographicException("RSA error: The hash algorithm is not supported: " + name);
			}
		}
	}

	/// <summary>The managed RSA provider (outside FIPS mode): the key in .NET's RSA.</summary>
	internal sealed class ManagedRsaProvider : RsaProvider
	{
		protected override RSA CreateKey() { return RSA.Create(); }
	}

	/// <summary>The FIPS RSA provider (FIPS mode, a complete key): the key in the platform's RSA.</summary>
	internal sealed class FipsRsaProvider : RsaProvider
	{
		protected override RSA CreateKey() { return RSA.Create(); }
	}

	/// <summary>
	/// The CNG RSA provider (Windows: a native key handle, FIPS mode's OAEP/PSS/SHA-2 cases, a key without its CRT values):
	/// the key in RSACng; f(handle, name) opens a CNG key by its handle, or by its name when the handle is zero.
	/// </summary>
	internal sealed class CngRsaProvider : RsaProvider
	{
		protected override RSA CreateKey() { return new RSACng(); }

		public void f(IntPtr handle, string name)
		{
			er();
			CngKey cngKey = handle != IntPtr.Zero ? CngKey.Open(new SafeNCryptKeyHandle(handle, new SafeFileHandle(handle, false)), CngKeyHandleOpenOptions.None) : CngKey.Open(name);
			key = new RSACng(cngKey);
		}
	}
}
