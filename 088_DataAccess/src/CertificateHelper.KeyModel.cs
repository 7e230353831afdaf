using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace DataAccess
{
	/// <summary>
	/// The key model's helpers: the key factory PfxCertificateStore asks for by algorithm, the SSH key blobs of the EC and EdDSA keys
	/// (SshTransport.ExtractKeyParameters), a certificate's key as PEM (CertificateHandle), and the stores' key objects read
	/// from and written to BouncyCastle's key parameters (TokenStoreProvider and PfxCertificateStore).
	/// </summary>
	internal static partial class CertificateHelper
	{
		/// <summary>The key factory of an algorithm, "RSA" or "DSA" (PfxCertificateStore: Av(algorithm).rK(spec) is the private key of the spec).</summary>
		public static KeySpecFactory Av(string algorithm) { return new KeySpecFactory(algorithm); }

		/// <summary>An ECDSA key as the SshKeyBlob that SshServer and SshTransport cast ExtractKeyParameters' answer to: the curve and point of the public key (or of the secret, when only it is given) and the secret when given.</summary>
		public static object bb(EcdsaPrivateKey privateKey, EcKey publicKey)
		{
			SshKeyBlob blob = new SshKeyBlob();
			blob.l(publicKey != null ? publicKey.uQ() : privateKey.Curve);
			if (privateKey != null)
			{
				blob.m = SshKeyBlob.yj(EcCurveHelper.x(privateKey.S), (blob.Curve().N.BitLength + 7) / 8);
			}
			if (publicKey != null)
			{
				blob.f = SshKeyBlob.yj(EcCurveHelper.x(publicKey.uH().f()), blob.x());
				blob.L = SshKeyBlob.yj(EcCurveHelper.x(publicKey.uH().M()), blob.x());
			}
			else
			{
				blob.J();
			}
			return blob;
		}

		/// <summary>An EdDSA key as an SshKeyBlob (SshTransport.ExtractKeyParameters, as bb for ECDSA): its curve, public bytes (from the secret when only it is given) and secret.</summary>
		public static object bj(EdPrivateKey privateKey, EdKey publicKey)
		{
			SshKeyBlob blob = new SshKeyBlob();
			blob.bmw = publicKey != null ? publicKey.M().Y() : privateKey.Curve;
			if (privateKey != null)
			{
				blob.bmv = StringUtil2.n(privateKey.Secret);
			}
			if (publicKey != null)
			{
				blob.bmu = StringUtil2.n(publicKey.i());
			}
			else
			{
				blob.J();
			}
			return blob;
		}

		/// <summary>
		/// A certificate's key as PEM: with its private part as PKCS#8 "PRIVATE KEY" (CertificateHandle.ExportPrivateKeyPem, which
		/// asks HasPrivateKey first), else its public key as "PUBLIC KEY" (GetPrivateKeyRaw, which BuildPem takes where the private
		/// key is not to be written or not held, and which asks for no private key); "" when the store gives no key.
		/// </summary>
		public static string bf(CertificateHandle certificate, bool privatePart)
		{
			if (privatePart)
			{
				PublicKeyInfo key = certificate.GetPublicKeyInfo();
				return key == null ? "" : new string(PemEncoding.Write("PRIVATE KEY", PrivateKeyInfoFactory.CreatePrivateKeyInfo(ToParameters(key)).GetEncoded()));
			}
			AsymmetricKey publicKey = certificate.GetKeyObject();
			return publicKey == null ? "" : new string(PemEncoding.Write("PUBLIC KEY", SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(ToParameters(publicKey)).GetEncoded()));
		}

		/// <summary>A public key object of BouncyCastle's key (the stores' FindCertificate: a certificate's key).</summary>
		internal static AsymmetricKey ToKeyObject(AsymmetricKeyParameter key)
		{
			if (key is RsaKeyParameters rsa && !rsa.IsPrivate)
				return new RsaKey(ToNumber(rsa.Modulus), ToNumber(rsa.Exponent));
			if (key is DsaPublicKeyParameters dsa)
				return new DsaKey(ToNumber(dsa.Y), ToParameterSet(dsa.Parameters));
			if (key is ECPublicKeyParameters ec)
			{
				Org.BouncyCastle.Math.EC.ECPoint q = ec.Q.Normalize();
				return new EcKey(ec.PublicKeyParamSet.Id, ToNumber(q.AffineXCoord.ToBigInteger()), ToNumber(q.AffineYCoord.ToBigInteger()));
			}
			if (key is Ed25519PublicKeyParameters ed25519)
				return new EdKey(3, ed25519.GetEncoded());
			if (key is Ed448PublicKeyParameters ed448)
				return new EdKey(4, ed448.GetEncoded());
			throw new CryptographicException("Unsupported public key.");
		}

		/// <summary>A private key object of BouncyCastle's key (the stores' GetPrivateKey), RSA through the factory as PfxCertificateStore makes it.</summary>
		internal static PublicKeyInfo ToPrivateKey(AsymmetricKeyParameter key)
		{
			if (key is RsaPrivateCrtKeyParameters rsa)
				return Av("RSA").rK(new RsaKeySequence(ToNumber(rsa.Modulus), ToNumber(rsa.PublicExponent), ToNumber(rsa.Exponent), ToNumber(rsa.P), ToNumber(rsa.Q), ToNumber(rsa.DP), ToNumber(rsa.DQ), ToNumber(rsa.QInv)));
			if (key is DsaPrivateKeyParameters dsa)
				return new DsaPrivateKey(ToNumber(dsa.X), ToParameterSet(dsa.Parameters));
			if (key is ECPrivateKeyParameters ec)
				return new EcdsaPrivateKey(ec.PublicKeyParamSet.Id, ToNumber(ec.D));
			if (key is Ed25519PrivateKeyParameters ed25519)
				return new EdPrivateKey(3, ed25519.GetEncoded());
			if (key is Ed448PrivateKeyParameters ed448)
				return new EdPrivateKey(4, ed448.GetEncoded());
			throw new CryptographicException("Unsupported private key.");
		}

		// A private key object as BouncyCastle's key (bf writes it as PKCS#8).
		private static AsymmetricKeyParameter ToParameters(PublicKeyInfo key)
		{
			if (key is RsaPrivateKey rsa)
				return new RsaPrivateCrtKeyParameters(ToBig(rsa.eG()), ToBig(rsa.eF()), ToBig(rsa.em()), ToBig(rsa.eA()), ToBig(rsa.eP()), ToBig(rsa.ed()), ToBig(rsa.eZ()), ToBig(rsa.uO()));
			if (key is DsaPrivateKey dsa)
				return new DsaPrivateKeyParameters(ToBig(dsa.uB()), ToParameters(dsa.ut()));
			if (key is EcdsaPrivateKey ec)
				return new ECPrivateKeyParameters("EC", ToBig(ec.S), new DerObjectIdentifier(ec.Curve));
			if (key is EdPrivateKey ed)
				return ed.Curve == 3 ? new Ed25519PrivateKeyParameters(ed.Secret) : new Ed448PrivateKeyParameters(ed.Secret);
			throw new CryptographicException("Unsupported private key.");
		}

		// A public key object as BouncyCastle's key (bf writes it as SubjectPublicKeyInfo).
		private static AsymmetricKeyParameter ToParameters(AsymmetricKey key)
		{
			if (key is RsaKey rsa)
				return new RsaKeyParameters(false, ToBig(rsa.eG()), ToBig(rsa.eI()));
			if (key is DsaKey dsa)
				return new DsaPublicKeyParameters(ToBig(dsa.uK()), ToParameters(dsa.ut()));
			if (key is EcKey ec)
			{
				DerObjectIdentifier curve = new DerObjectIdentifier(ec.uQ());
				Org.BouncyCastle.Asn1.X9.X9ECParameters parameters = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByOid(curve);
				return new ECPublicKeyParameters("EC", parameters.Curve.CreatePoint(ToBig(ec.uH().f()), ToBig(ec.uH().M())), curve);
			}
			if (key is EdKey ed)
				return ed.M().Y() == 3 ? new Ed25519PublicKeyParameters(ed.i()) : new Ed448PublicKeyParameters(ed.i());
			throw new CryptographicException("Unsupported public key.");
		}

		// DSA's domain between the two models.
		private static DsaParameterSet ToParameterSet(DsaParameters parameters)
		{
			return new DsaParameterSet(ToNumber(parameters.P), ToNumber(parameters.Q), ToNumber(parameters.G));
		}

		private static DsaParameters ToParameters(DsaParameterSet parameters)
		{
			return new DsaParameters(ToBig(parameters.uX()), ToBig(parameters.uN()), ToBig(parameters.uy()));
		}

		// Whole numbers between BouncyCastle's BigInteger and BigNumber.
		private static BigNumber ToNumber(Org.BouncyCastle.Math.BigInteger value) { return new BigNumber(value.SignValue, value.Abs().ToByteArrayUnsigned()); }

		private static Org.BouncyCastle.Math.BigInteger ToBig(BigNumber value) { return new Org.BouncyCastle.Math.BigInteger(value.k()); }
	}

	/// <summary>A key factory (CertificateHelper.Av): rK makes the private key of a key specification, RSA from RsaKeySequence (as the PKCS#1 element), DSA from DsaKeySequence, as PfxCertificateStore calls it for each.</summary>
	internal sealed class KeySpecFactory
	{
		private readonly string algorithm;

		public KeySpecFactory(string algorithm) { this.algorithm = algorithm; }

		public PublicKeyInfo rK(KeySequence spec)
		{
			if (algorithm == "RSA" && spec is RsaKeySequence rsa)
			{
				RsaPrivateKey key = new RsaPrivateKey();
				Asn1BigInteger[] fields = { key.Modulus, key.PublicExponent, key.PrivateExponent, key.Prime1, key.Prime2, key.Exponent1, key.Exponent2, key.Coefficient };
				for (int i = 0; i < fields.Length; i++)
				{
					fields[i].Y = rsa.Values[i].k();
				}
				return key;
			}
			if (algorithm == "DSA" && spec is DsaKeySequence dsa)
			{
				return new DsaPrivateKey(dsa.X, dsa.Parameters);
			}
			throw new CryptographicException("Inappropriate key specification for " + algorithm + ".");
		}
	}
}
