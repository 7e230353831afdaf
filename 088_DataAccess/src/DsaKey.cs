namespace DataAccess
{
	/// <summary>A DSA domain (p, q, g): uX p, uN q, uy g, as SshTransport and PortableCoreLib copy them into DSAParameters P, Q, G.</summary>
	internal sealed class DsaParameterSet
	{
		private readonly BigNumber p;
		private readonly BigNumber q;
		private readonly BigNumber g;

		public DsaParameterSet(BigNumber p, BigNumber q, BigNumber g)
		{
			this.p = p;
			this.q = q;
			this.g = g;
		}

		public BigNumber uX() { return p; }

		public BigNumber uN() { return q; }

		public BigNumber uy() { return g; }
	}

	/// <summary>A DSA public key, a store's key object: uK y and ut its domain (SshTransport.ExtractKeyParameters, PortableCoreLib.GetDsaPublicParameters, CertificateHandle.GetFingerprint).</summary>
	internal sealed class DsaKey : AsymmetricKey
	{
		private readonly BigNumber y;
		private readonly DsaParameterSet parameters;

		public DsaKey(BigNumber y, DsaParameterSet parameters)
		{
			this.y = y;
			this.parameters = parameters;
		}

		public BigNumber uK() { return y; }

		public DsaParameterSet ut() { return parameters; }
	}

	/// <summary>A DSA private key, a store's private key object: uB x and ut its domain (SshTransport.ExtractKeyParameters, PortableCoreLib.GetDsaPrivateParameters).</summary>
	internal sealed class DsaPrivateKey : PublicKeyInfo
	{
		private readonly BigNumber x;
		private readonly DsaParameterSet parameters;

		public DsaPrivateKey(BigNumber x, DsaParameterSet parameters)
		{
			this.x = x;
			this.parameters = parameters;
		}

		public BigNumber uB() { return x; }

		public DsaParameterSet ut() { return parameters; }
	}

	/// <summary>The values of a DSA private key, in the order PfxCertificateStore passes them: x, p, q, g.</summary>
	internal sealed class DsaKeySequence : KeySequence
	{
		internal readonly BigNumber X;
		internal readonly DsaParameterSet Parameters;

		public DsaKeySequence(BigNumber x, BigNumber p, BigNumber q, BigNumber g)
		{
			X = x;
			Parameters = new DsaParameterSet(p, q, g);
		}
	}
}
