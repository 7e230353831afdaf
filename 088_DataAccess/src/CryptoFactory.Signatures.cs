using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace DataAccess
{
	/// <summary>
	/// The signatures of the SSH and TLS key code by key object (RSAParameters, DSAParameters, or an SshKeyBlob for ECDSA and
	/// EdDSA), the data hashed with the hash name inside: SshTransport signs with U and verifies with V in the raw form it
	/// then splits into, or reads from, the two mpints of RFC 5656 3.1.2 (r and s side by side, each a coordinate's size; EdDSA's
	/// own form, hash name null or ""); PortableCoreLib verifies TLS's DER DSA and ECDSA signatures over a hash it took with E,
	/// signs such a hash with DSA by q and DER-encodes that raw signature with Lw; OAuthAuthorizer signs a JWT with U over RSAParameters and "sha256".
	/// </summary>
	internal static partial class CryptoFactory
	{
		public static byte[] U(object key, byte[] data, string hashName)
		{
			if (key is RSAParameters rsaParameters)
			{
				using (RSA rsa = RSA.Create(rsaParameters)) return rsa.SignData(data, HashName(hashName), RSASignaturePadding.Pkcs1);
			}
			if (key is DSAParameters dsaParameters)
			{
				using (DSA dsa = DSA.Create(dsaParameters)) return dsa.SignData(data, HashName(hashName), DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
			}
			SshKeyBlob blob = (SshKeyBlob)key;
			if (blob.CC())
			{
				ISigner signer = EdSigner(blob, true);
				signer.BlockUpdate(data, 0, data.Length);
				return signer.GenerateSignature();
			}
			using (ECDsa ecdsa = EcKey(blob, true)) return ecdsa.SignData(data, HashName(hashName), DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
		}

		public static bool V(object key, byte[] signature, byte[] data, string hashName)
		{
			return Verify(key, signature, data, hashName, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
		}

		// TLS's DER DSA and ECDSA signatures over the hash PortableCoreLib has already taken (hashing it again would fail them)
		public static bool E(object key, byte[] signature, byte[] hash, string hashName)
		{
			if (key is DSAParameters dsaParameters)
			{
				using (DSA dsa = DSA.Create(dsaParameters)) return dsa.VerifySignature(hash, signature, DSASignatureFormat.Rfc3279DerSequence);
			}
			using (ECDsa ecdsa = EcKey((SshKeyBlob)key, false)) return ecdsa.VerifyHash(hash, signature, DSASignatureFormat.Rfc3279DerSequence);
		}

		/// <summary>RSA encryption with a public key, PKCS#1 v1.5 or OAEP: PortableCoreLib's TLS client encrypts the premaster secret to the peer's certificate.</summary>
		public static byte[] V(RSAParameters key, byte[] data, bool oaep)
		{
			using (RSA rsa = RSA.Create(key)) return rsa.Encrypt(data, oaep ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1);
		}

		/// <summary>RSA decryption with the private key, the inverse of V: PortableCoreLib's server side opens the premaster secret with its certificate's key (or its default export key).</summary>
		public static byte[] E(RSAParameters key, byte[] data, bool oaep)
		{
			using (RSA rsa = RSA.Create(key)) return rsa.Decrypt(data, oaep ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1);
		}

		/// <summary>A raw DSA signature of a hash PortableCoreLib took (its TLS DSA signer splits it into a 20-byte r and s; U would hash it again).</summary>
		public static byte[] q(DSAParameters key, byte[] hash, string hashName)
		{
			using (DSA dsa = DSA.Create(key)) return dsa.CreateSignature(hash, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
		}

		/// <summary>The DER SEQUENCE of the integers r and s (RFC 3279), of their unsigned bytes: PortableCoreLib's TLS DSA signature.</summary>
		public static byte[] Lw(byte[] r, byte[] s)
		{
			return new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, r)), new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, s))).GetEncoded();
		}

		/// <summary>An unsigned big-endian number as an SSH mpint's bytes (RFC 4251 5): no leading zeros, one zero before a high bit (SshTransport's ECDSA r and s).</summary>
		public static byte[] LM(byte[] value)
		{
			int start = 0;
			while (start < value.Length && value[start] == 0)
			{
				start++;
			}
			int pad = start < value.Length && (value[start] & 0x80) != 0 ? 1 : 0;
			byte[] result = new byte[value.Length - start + pad];
			Array.Copy(value, start, result, pad, value.Length - start);
			return result;
		}

		// V's and E's check, the DSA and ECDSA signature in the given form.
		private static bool Verify(object key, byte[] signature, byte[] data, string hashName, DSASignatureFormat format)
		{
			if (key is RSAParameters rsaParameters)
			{
				using (RSA rsa = RSA.Create(rsaParameters)) return rsa.VerifyData(data, signature, HashName(hashName), RSASignaturePadding.Pkcs1);
			}
			if (key is DSAParameters dsaParameters)
			{
				using (DSA dsa = DSA.Create(dsaParameters)) return dsa.VerifyData(data, signature, HashName(hashName), format);
			}
			SshKeyBlob blob = (SshKeyBlob)key;
			if (blob.CC())
			{
				ISigner signer = EdSigner(blob, false);
				signer.BlockUpdate(data, 0, data.Length);
				return signer.VerifySignature(signature);
			}
			using (ECDsa ecdsa = EcKey(blob, false)) return ecdsa.VerifyData(data, signature, HashName(hashName), format);
		}

		// The hash of a name as CryptoFactory.i reads names ("SHA1", "SHA-256", "sha256").
		private static HashAlgorithmName HashName(string name)
		{
			switch (name.ToUpperInvariant().Replace("-", ""))
			{
				case "MD5": return HashAlgorithmName.MD5;
				case "SHA1": return HashAlgorithmName.SHA1;
				case "SHA256": return HashAlgorithmName.SHA256;
				case "SHA384": return HashAlgorithmName.SHA384;
				case "SHA512": return HashAlgorithmName.SHA512;
				default: throw new CryptographicException("Unknown hash algorithm \"" + name + "\".");
			}
		}

		// An SshKeyBlob's ECDSA key (its curve OID, point and, to sign, its scalar).
		private static ECDsa EcKey(SshKeyBlob blob, bool withSecret)
		{
			ECParameters parameters = new ECParameters();
			parameters.Curve = ECCurve.CreateFromValue(blob.w());
			parameters.Q = new ECPoint { X = SshKeyBlob.yj(blob.f, blob.x()), Y = SshKeyBlob.yj(blob.L, blob.x()) };
			if (withSecret)
			{
				parameters.D = SshKeyBlob.yj(blob.m, blob.x());
			}
			return ECDsa.Create(parameters);
		}

		// An SshKeyBlob's EdDSA signer (3 Ed25519, 4 Ed448, no context).
		private static ISigner EdSigner(SshKeyBlob blob, bool sign)
		{
			ISigner signer;
			if (blob.bmw == 3)
			{
				signer = new Ed25519Signer();
				signer.Init(sign, sign ? new Ed25519PrivateKeyParameters(blob.bmv) : new Ed25519PublicKeyParameters(blob.bmu));
			}
			else
			{
				signer = new Ed448Signer(new byte[0]);
				signer.Init(sign, sign ? new Ed448PrivateKeyParameters(blob.bmv) : new Ed448PublicKeyParameters(blob.bmu));
			}
			return signer;
		}
	}
}
