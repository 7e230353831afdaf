global using RsaCrtKey = DataAccess.RsaPrivateKey;

namespace DataAccess
{
	/// <summary>
	/// An RSA public key, a store's key object (IStoreProvider.FindCertificate): eG the modulus and eI the public exponent, as
	/// SshTransport.ExtractKeyParameters, PortableCoreLib.GetRsaPublicParameters and CertificateHandle.GetFingerprint ("ssh-rsa" e, n) read it.
	/// </summary>
	internal sealed class RsaKey : AsymmetricKey
	{
		private readonly BigNumber modulus;
		private readonly BigNumber exponent;

		public RsaKey(BigNumber modulus, BigNumber exponent)
		{
			this.modulus = modulus;
			this.exponent = exponent;
		}

		public BigNumber eG() { return modulus; }

		public BigNumber eI() { return exponent; }
	}

	/// <summary>
	/// The PKCS#1 RSAPrivateKey element is also the store's RSA private key object (one type in both roles: PfxCertificateStore decodes
	/// the element and hands its values to the key factory, SshTransport and PortableCoreLib cast GetPublicKeyInfo() to it).
	/// It always holds the CRT values (PKCS#1 requires them), so RsaCrtKey, whose values the callers read after "is RsaCrtKey",
	/// is this type (a global using alias): eG modulus, em private exponent, eF public exponent, eA p, eP q, ed dP, eZ dQ, uO qInv,
	/// in the order SshTransport copies them into RSAParameters.
	/// </summary>
	internal sealed partial class RsaPrivateKey : PublicKeyInfo
	{
		public BigNumber eG() { return new BigNumber(1, Modulus.Y); }

		public BigNumber em() { return new BigNumber(1, PrivateExponent.Y); }

		public BigNumber eF() { return new BigNumber(1, PublicExponent.Y); }

		public BigNumber eA() { return new BigNumber(1, Prime1.Y); }

		public BigNumber eP() { return new BigNumber(1, Prime2.Y); }

		public BigNumber ed() { return new BigNumber(1, Exponent1.Y); }

		public BigNumber eZ() { return new BigNumber(1, Exponent2.Y); }

		public BigNumber uO() { return new BigNumber(1, Coefficient.Y); }
	}

	/// <summary>A key factory's key specification (PfxCertificateStore builds one of RsaKeySequence or DsaKeySequence and passes it to CertificateHelper.Av(algorithm).rK).</summary>
	internal abstract class KeySequence
	{
	}

	/// <summary>
	/// The values of an RSA private key, in the order PfxCertificateStore reads them from the PKCS#1 element: modulus, public exponent,
	/// private exponent, p, q, dP, dQ, qInv.
	/// </summary>
	internal sealed class RsaKeySequence : KeySequence
	{
		internal readonly BigNumber[] Values;

		public RsaKeySequence(BigNumber modulus, BigNumber publicExponent, BigNumber privateExponent, BigNumber prime1, BigNumber prime2, BigNumber exponent1, BigNumber exponent2, BigNumber coefficient)
		{
			Values = new BigNumber[] { modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient };
		}
	}
}
