using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	/// <summary>The key kinds CertificateHandle asks of a document's key before it leaves the native API for the internal one.</summary>
	internal static class PublicKeyInfo2Kinds
	{
		// CertificateHandle(type 99): an elliptic-curve (ECDSA) key
		public static bool x(this PublicKeyInfo2 key) { return (key.PrivateKey ?? key.PublicKey) is ECKeyParameters; }

		// CertificateHandle(type 99): an EdDSA (Ed25519 or Ed448) key
		public static bool i(this PublicKeyInfo2 key)
		{
			AsymmetricKeyParameter part = key.PrivateKey ?? key.PublicKey;
			return part is Ed25519PrivateKeyParameters || part is Ed25519PublicKeyParameters || part is Ed448PrivateKeyParameters || part is Ed448PublicKeyParameters;
		}
	}
}
