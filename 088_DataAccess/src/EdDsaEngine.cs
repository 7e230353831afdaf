using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math.EC.Rfc7748;
using Org.BouncyCastle.Math.EC.Rfc8032;
using Org.BouncyCastle.Utilities;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace DataAccess
{
	/// <summary>
	/// The managed elliptic-curve engine behind ManagedEdDsaProvider, which no part holds (its names are the provider's
	/// calls): q imports a key (a copy: FinishKey wipes the engine's own, C), S gives it, i sets the curve of a key to make
	/// and U(includePrivate) makes one; Y sets the signature format of ECDSA (0 r and s side by side, 1 a DER sequence, as
	/// the DSA engine's f: SshTransport signs with 0, PortableCoreLib's TLS with 1); E and a sign and verify a hash with
	/// ECDSA (an EdDSA key signs it as a message), p signs or verifies a message with EdDSA (RFC 8032: a context, or the
	/// prehash variant); G is OpenPGP's ECDH key derivation (RFC 6637 7: the hash of 00 00 00 01, the shared secret and the
	/// five parameter fields PublicKeyEncryptedSessionPacket passes in RFC 6637's order). Over BouncyCastle.
	/// </summary>
	internal sealed partial class EdDsaEngine
	{
		private SshKeyBlob key;
		private int curve;
		private int format;

		public void q(SshKeyBlob value) { key = value.Copy(); }

		public SshKeyBlob S() { return key; }

		public void i(int value) { curve = value; }

		public SshKeyBlob U(bool includePrivate)
		{
			Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
			SshKeyBlob made = new SshKeyBlob { bmw = curve };
			switch (curve)
			{
				case 3: made.bmv = new byte[Ed25519.SecretKeySize]; Ed25519.GeneratePrivateKey(random, made.bmv); break;
				case 4: made.bmv = new byte[Ed448.SecretKeySize]; Ed448.GeneratePrivateKey(random, made.bmv); break;
				case 5: made.bmv = new byte[X25519.ScalarSize]; X25519.GeneratePrivateKey(random, made.bmv); break;
				case 6: made.bmv = new byte[X448.ScalarSize]; X448.GeneratePrivateKey(random, made.bmv); break;
				default:
					BigInteger n = made.Curve().N;
					made.m = SshKeyBlob.yj(BigIntegers.CreateRandomInRange(BigInteger.One, n.Subtract(BigInteger.One), random).ToByteArrayUnsigned(), (n.BitLength + 7) / 8);
					break;
			}
			made.J();
			key = made;
			if (includePrivate)
			{
				return made;
			}
			SshKeyBlob publicKey = made.Copy();
			publicKey.bmv = null;
			publicKey.m = null;
			return publicKey;
		}

		public void Y(int value) { format = value; }

		public byte[] E(byte[] data)
		{
			if (key.CC())
			{
				return p(data, false, new byte[0]);
			}
			ECDsaSigner signer = new ECDsaSigner();
			signer.Init(true, new ParametersWithRandom(new ECPrivateKeyParameters(new BigInteger(1, key.m), Domain()), new Org.BouncyCastle.Security.SecureRandom()));
			BigInteger[] rs = signer.GenerateSignature(data);
			if (format == 1)
			{
				return new DerSequence(new DerInteger(rs[0]), new DerInteger(rs[1])).GetEncoded();
			}
			int size = OrderSize();
			return Arrays.Concatenate(SshKeyBlob.yj(rs[0].ToByteArrayUnsigned(), size), SshKeyBlob.yj(rs[1].ToByteArrayUnsigned(), size));
		}

		public bool a(byte[] data, byte[] signature)
		{
			if (key.CC())
			{
				return p(data, signature, false, new byte[0]);
			}
			BigInteger r, s;
			if (format == 1)
			{
				Asn1Sequence sequence = Asn1Sequence.GetInstance(signature);
				r = DerInteger.GetInstance(sequence[0]).Value;
				s = DerInteger.GetInstance(sequence[1]).Value;
			}
			else
			{
				int half = signature.Length / 2;
				r = new BigInteger(1, signature, 0, half);
				s = new BigInteger(1, signature, half, signature.Length - half);
			}
			ECDsaSigner verifier = new ECDsaSigner();
			verifier.Init(false, new ECPublicKeyParameters(key.Curve().Curve.CreatePoint(new BigInteger(1, key.f), new BigInteger(1, key.L)), Domain()));
			return verifier.VerifySignature(data, r, s);
		}

		public byte[] p(byte[] data, bool prehash, byte[] context)
		{
			if (key.bmw == 3)
			{
				byte[] signature = new byte[Ed25519.SignatureSize];
				if (prehash)
				{
					Ed25519.SignPrehash(key.bmv, 0, context, Prehash(data), 0, signature, 0);
				}
				else if (context != null && context.Length > 0)
				{
					Ed25519.Sign(key.bmv, 0, context, data, 0, data.Length, signature, 0);
				}
				else
				{
					Ed25519.Sign(key.bmv, 0, data, 0, data.Length, signature, 0);
				}
				return signature;
			}
			if (key.bmw == 4)
			{
				byte[] signature = new byte[Ed448.SignatureSize];
				if (prehash)
				{
					Ed448.SignPrehash(key.bmv, 0, context ?? new byte[0], Prehash(data), 0, signature, 0);
				}
				else
				{
					Ed448.Sign(key.bmv, 0, context ?? new byte[0], data, 0, data.Length, signature, 0);
				}
				return signature;
			}
			throw new CryptographicException("EdDSA requires an Ed25519 or Ed448 key.");
		}

		public bool p(byte[] data, byte[] signature, bool prehash, byte[] context)
		{
			if (key.bmw == 3)
			{
				if (signature.Length != Ed25519.SignatureSize)
				{
					return false;
				}
				if (prehash)
				{
					return Ed25519.VerifyPrehash(signature, 0, key.bmu, 0, context, Prehash(data), 0);
				}
				if (context != null && context.Length > 0)
				{
					return Ed25519.Verify(signature, 0, key.bmu, 0, context, data, 0, data.Length);
				}
				return Ed25519.Verify(signature, 0, key.bmu, 0, data, 0, data.Length);
			}
			if (key.bmw == 4)
			{
				if (signature.Length != Ed448.SignatureSize)
				{
					return false;
				}
				if (prehash)
				{
					return Ed448.VerifyPrehash(signature, 0, key.bmu, 0, context ?? new byte[0], Prehash(data), 0);
				}
				return Ed448.Verify(signature, 0, key.bmu, 0, context ?? new byte[0], data, 0, data.Length);
			}
			throw new CryptographicException("EdDSA requires an Ed25519 or Ed448 key.");
		}

		public byte[] G(SshKeyBlob peer, string hashAlgorithm, byte[] input1, byte[] input2, byte[] input3, byte[] input4, byte[] input5)
		{
			return Kdf(Agreement(peer), hashAlgorithm, input1, input2, input3, input4, input5);
		}

		// RFC 6637 7's KDF: the hash of 00 00 00 01, the shared secret and the parameter fields.
		internal static byte[] Kdf(byte[] shared, string hashAlgorithm, params byte[][] parameters)
		{
			CryptoService hash = new CryptoService();
			hash.InitializeHash(hashAlgorithm);
			hash.AppendHashData(new byte[] { 0, 0, 0, 1 }, false);
			hash.AppendHashData(shared, false);
			foreach (byte[] parameter in parameters)
			{
				hash.AppendHashData(parameter, false);
			}
			hash.AppendHashData(new byte[0], true);
			return hash.GetHashValue();
		}

		// The ECDH shared secret of this key's secret and the peer's public key: X25519/X448's u (RFC 7748), else the x
		// coordinate of d·Q (SEC 1 3.3.1), as RFC 6637 8 takes it.
		private byte[] Agreement(SshKeyBlob peer)
		{
			if (key.bmw == 5)
			{
				byte[] result = new byte[X25519.PointSize];
				X25519.CalculateAgreement(key.bmv, 0, peer.bmu, 0, result, 0);
				return result;
			}
			if (key.bmw == 6)
			{
				byte[] result = new byte[X448.PointSize];
				X448.CalculateAgreement(key.bmv, 0, peer.bmu, 0, result, 0);
				return result;
			}
			Org.BouncyCastle.Math.EC.ECPoint q = key.Curve().Curve.CreatePoint(new BigInteger(1, peer.f), new BigInteger(1, peer.L));
			Org.BouncyCastle.Math.EC.ECPoint shared = q.Multiply(new BigInteger(1, key.m)).Normalize();
			return SshKeyBlob.yj(shared.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), key.x());
		}

		// Ed25519ph's SHA-512 and Ed448ph's SHAKE256 of the message (RFC 8032 5.1, 5.2).
		private byte[] Prehash(byte[] data)
		{
			byte[] result = new byte[64];
			if (key.bmw == 3)
			{
				Sha512Digest digest = new Sha512Digest();
				digest.BlockUpdate(data, 0, data.Length);
				digest.DoFinal(result, 0);
			}
			else
			{
				ShakeDigest digest = new ShakeDigest(256);
				digest.BlockUpdate(data, 0, data.Length);
				digest.OutputFinal(result, 0, 64);
			}
			return result;
		}

		private ECDomainParameters Domain()
		{
			Org.BouncyCastle.Asn1.X9.X9ECParameters curveParameters = key.Curve();
			return new ECDomainParameters(curveParameters.Curve, curveParameters.G, curveParameters.N, curveParameters.H);
		}

		private int OrderSize()
		{
			return (key.Curve().N.BitLength + 7) / 8;
		}
	}
}
