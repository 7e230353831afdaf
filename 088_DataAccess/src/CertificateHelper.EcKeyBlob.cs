using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	internal static partial class CertificateHelper
	{
		/// <summary>
		/// A certificate's elliptic-curve key (key type 3) as an SshKeyBlob, with its secret when the store holds it: TLS
		/// reads its curve and agrees ECDH with it, CmsDecryptor decrypts with it, SoapSecurityProcessor loads it as its own
		/// private key.
		/// </summary>
		public static object p(CertificateHandle certificate) { return KeyBlob(certificate, !certificate.HasPrivateKey()); }

		/// <summary>A certificate's EdDSA key (key type 4) as an SshKeyBlob, with its secret when held (TLS, PortableCoreLib's signer).</summary>
		public static object x(CertificateHandle certificate) { return KeyBlob(certificate, !certificate.HasPrivateKey()); }

		/// <summary>
		/// A certificate's EC or EdDSA key as an SshKeyBlob, its public part only when asked: PortableCoreLib asks with the
		/// secret first and takes the public key when that throws, as M does for RSA.
		/// </summary>
		public static object bG(CertificateHandle certificate, bool publicOnly)
		{
			if (!publicOnly && !certificate.HasPrivateKey()) throw new CryptographicException("The certificate has no private key.");
			return KeyBlob(certificate, publicOnly);
		}

		private static SshKeyBlob KeyBlob(CertificateHandle certificate, bool publicOnly)
		{
			SshKeyBlob blob = new SshKeyBlob();
			AsymmetricKeyParameter publicKey = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.GetRawCertificate()).GetPublicKey();
			if (publicKey is ECPublicKeyParameters ec)
			{
				blob.l(ec.PublicKeyParamSet.Id);
				Org.BouncyCastle.Math.EC.ECPoint q = ec.Q.Normalize();
				blob.f = SshKeyBlob.yj(q.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), blob.x());
				blob.L = SshKeyBlob.yj(q.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), blob.x());
			}
			else if (publicKey is Ed25519PublicKeyParameters ed25519)
			{
				blob.bmw = 3;
				blob.bmu = ed25519.GetEncoded();
			}
			else if (publicKey is Ed448PublicKeyParameters ed448)
			{
				blob.bmw = 4;
				blob.bmu = ed448.GetEncoded();
			}
			else
			{
				throw new CryptographicException("The certificate has no elliptic-curve key.");
			}
			if (!publicOnly)
			{
				object read = new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(certificate.GetPrivateKeyFromStore())).ReadObject();
				AsymmetricKeyParameter privateKey = read is AsymmetricCipherKeyPair pair ? pair.Private : (AsymmetricKeyParameter)read;
				if (privateKey is ECPrivateKeyParameters ecPrivate)
					blob.m = SshKeyBlob.yj(ecPrivate.D.ToByteArrayUnsigned(), (ecPrivate.Parameters.N.BitLength + 7) / 8);
				else if (privateKey is Ed25519PrivateKeyParameters ed25519Private)
					blob.bmv = ed25519Private.GetEncoded();
				else if (privateKey is Ed448PrivateKeyParameters ed448Private)
					blob.bmv = ed448Private.GetEncoded();
			}
			return blob;
		}
	}
}
