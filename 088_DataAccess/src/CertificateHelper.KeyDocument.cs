using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace DataAccess
{
	/// <summary>The keys of the certificate documents (PublicKeyInfo2) read, written and used to sign, over BouncyCastle.</summary>
	internal static partial class CertificateHelper
	{
		/// <summary>Reads a PKCS#8 private key's bytes into the key, with its public part (PfxCertificateStore reads a PFX's EC (3) and EdDSA (4) keys so).</summary>
		public static void U(PublicKeyInfo2 key, int type, byte[] pkcs8)
		{
			key.PrivateKey = PrivateKeyFactory.CreateKey(pkcs8);
			key.PublicKey = PublicOf(key.PrivateKey);
		}

		/// <summary>Reads a PEM key (a private key, or a public one) into the key: CertificateManager's CSRKey setting, which then asks HasPrivateKey.</summary>
		public static void ImportKey(PublicKeyInfo2 key, string text)
		{
			object read = new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(text)).ReadObject();
			if (read is AsymmetricCipherKeyPair pair)
			{
				key.PrivateKey = pair.Private;
				key.PublicKey = pair.Public;
			}
			else if (read is AsymmetricKeyParameter single)
			{
				key.PrivateKey = single.IsPrivate ? single : null;
				key.PublicKey = single.IsPrivate ? PublicOf(single) : single;
			}
			else
			{
				throw new CryptographicException("No key in the text.");
			}
		}

		/// <summary>A key as PEM, the private key when held (CertificateManager's CSRKey, which holds one), else the public key.</summary>
		public static string ExportKey(PublicKeyInfo2 key)
		{
			return key.HasPrivateKey() ? ExportPrivateKey(key, "") : ExportPublicKey(key);
		}

		/// <summary>The private key as PKCS#8 PEM, encrypted (PKCS#12 PBE, 3DES) when a password is given (CertificateManager's CreatedKey asks with "").</summary>
		public static string ExportPrivateKey(PublicKeyInfo2 key, string password)
		{
			if (string.IsNullOrEmpty(password))
			{
				return new string(PemEncoding.Write("PRIVATE KEY", PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.PrivateKey).GetEncoded()));
			}
			Org.BouncyCastle.OpenSsl.Pkcs8Generator generator = new Org.BouncyCastle.OpenSsl.Pkcs8Generator(key.PrivateKey, Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc.Id);
			generator.Password = password.ToCharArray();
			StringWriter text = new StringWriter();
			Org.BouncyCastle.OpenSsl.PemWriter writer = new Org.BouncyCastle.OpenSsl.PemWriter(text);
			writer.WriteObject(generator.Generate());
			writer.Writer.Flush();
			return text.ToString().TrimEnd();
		}

		/// <summary>The public key as "PUBLIC KEY" PEM (CertificateManager's CreatedKey, after the private key).</summary>
		public static string ExportPublicKey(PublicKeyInfo2 key)
		{
			return new string(PemEncoding.Write("PUBLIC KEY", SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key.PublicKey).GetEncoded()));
		}

		/// <summary>Signs the data with the key's private key and the hash ("SHA1"), and sets the signature algorithm's OID (OcspRequestBuilder signs its TBSRequest so).</summary>
		public static byte[] R(byte[] data, string hashName, PublicKeyInfo2 key, AlgorithmIdentifier algorithm)
		{
			string keyAlgorithm = key.PrivateKey is RsaKeyParameters ? "RSA" : key.PrivateKey is DsaPrivateKeyParameters ? "DSA" : "ECDSA";
			string name = key.PrivateKey is Ed25519PrivateKeyParameters ? "Ed25519" : key.PrivateKey is Ed448PrivateKeyParameters ? "Ed448" : hashName.Replace("-", "") + "WITH" + keyAlgorithm;
			Asn1SignatureFactory factory = new Asn1SignatureFactory(name, key.PrivateKey);
			algorithm.algorithmOid.Y = ((Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier)factory.AlgorithmDetails).Algorithm.Id;
			IStreamCalculator<IBlockResult> calculator = factory.CreateCalculator();
			calculator.Stream.Write(data, 0, data.Length);
			calculator.Stream.Dispose();
			return calculator.GetResult().Collect();
		}

		/// <summary>The public key of a private key: RSA's modulus and exponent, DSA's g^x, EC's dG, EdDSA's own.</summary>
		private static AsymmetricKeyParameter PublicOf(AsymmetricKeyParameter privateKey)
		{
			if (privateKey is RsaPrivateCrtKeyParameters rsa)
				return new RsaKeyParameters(false, rsa.Modulus, rsa.PublicExponent);
			if (privateKey is DsaPrivateKeyParameters dsa)
				return new DsaPublicKeyParameters(dsa.Parameters.G.ModPow(dsa.X, dsa.Parameters.P), dsa.Parameters);
			if (privateKey is ECPrivateKeyParameters ec)
				return new ECPublicKeyParameters(ec.AlgorithmName, ec.Parameters.G.Multiply(ec.D).Normalize(), ec.PublicKeyParamSet);
			if (privateKey is Ed25519PrivateKeyParameters ed25519)
				return ed25519.GeneratePublicKey();
			if (privateKey is Ed448PrivateKeyParameters ed448)
				return ed448.GeneratePublicKey();
			return null;
		}
	}
}
