namespace DataAccess
{
	/// <summary>
	/// An elliptic-curve public key, a store's key object: uQ its curve (the OID, which EcCurveHelper.b turns into SshKeyBlob's
	/// curve code) and uH its point, as CertificateHandle.GetFingerprint reads them into an SshKeyBlob.
	/// </summary>
	internal sealed class EcKey : AsymmetricKey
	{
		private readonly string curve;
		private readonly EcKeyPoint point;

		public EcKey(string curve, BigNumber x, BigNumber y)
		{
			this.curve = curve;
			point = new EcKeyPoint(x, y);
		}

		public string uQ() { return curve; }

		public EcKeyPoint uH() { return point; }
	}

	/// <summary>An EC key's point: f its X and M its Y coordinate (CertificateHandle.GetFingerprint sizes them into SshKeyBlob's f and L).</summary>
	internal sealed class EcKeyPoint
	{
		private readonly BigNumber x;
		private readonly BigNumber y;

		public EcKeyPoint(BigNumber x, BigNumber y)
		{
			this.x = x;
			this.y = y;
		}

		public BigNumber f() { return x; }

		public BigNumber M() { return y; }
	}

	/// <summary>An ECDSA private key, a store's private key object, which SshTransport.ExtractKeyParameters hands to CertificateHelper.bb with the public key: its curve's OID and its scalar.</summary>
	internal sealed class EcdsaPrivateKey : PublicKeyInfo
	{
		internal readonly string Curve;
		internal readonly BigNumber S;

		public EcdsaPrivateKey(string curve, BigNumber s)
		{
			Curve = curve;
			S = s;
		}
	}

	/// <summary>
	/// An EdDSA public key, a store's key object: M its curve (Y, SshKeyBlob's code: 3 Ed25519, 4 Ed448) and i its raw bytes,
	/// as CertificateHandle.GetFingerprint writes "ssh-ed25519" or "ssh-ed448" with them.
	/// </summary>
	internal sealed class EdKey : AsymmetricKey
	{
		private readonly EdCurveSpec curve;
		private readonly byte[] key;

		public EdKey(int curve, byte[] key)
		{
			this.curve = new EdCurveSpec(curve);
			this.key = key;
		}

		public EdCurveSpec M() { return curve; }

		public byte[] i() { return key; }
	}

	/// <summary>An EdDSA key's curve: Y its code by SshKeyBlob's numbers (CertificateHandle.GetFingerprint sets bmw with it).</summary>
	internal sealed class EdCurveSpec
	{
		private readonly int code;

		public EdCurveSpec(int code) { this.code = code; }

		public int Y() { return code; }
	}

	/// <summary>An EdDSA private key, a store's private key object, which SshTransport.ExtractKeyParameters hands to CertificateHelper.bj with the public key: its curve code and raw secret.</summary>
	internal sealed class EdPrivateKey : PublicKeyInfo
	{
		internal readonly int Curve;
		internal readonly byte[] Secret;

		public EdPrivateKey(int curve, byte[] secret)
		{
			Curve = curve;
			Secret = secret;
		}
	}

	/// <summary>The curve names and numbers of the SSH and fingerprint code (CertificateHandle.GetFingerprint, SshTransport's "ecdsa-sha2-" key names).</summary>
	internal static class EcCurveHelper
	{
		/// <summary>A curve's SshKeyBlob code from its OID (CertificateHandle sets bmw with it from EcKey.uQ()).</summary>
		public static int b(string curve)
		{
			SshKeyBlob blob = new SshKeyBlob();
			blob.l(curve);
			return blob.bmw;
		}

		/// <summary>A coordinate's unsigned big-endian bytes (CertificateHandle sizes them with SshKeyBlob.yj).</summary>
		public static byte[] x(BigNumber value)
		{
			byte[] bytes = value.k();
			return bytes.Length > 1 && bytes[0] == 0 ? StringUtil2.a(bytes, 1, bytes.Length - 1) : bytes;
		}

		/// <summary>A curve's SSH name (RFC 5656 6.1: nistp256, nistp384, nistp521, else the curve's OID), after "ecdsa-sha2-" in SshTransport and CertificateHandle.</summary>
		public static string R(int curve)
		{
			switch (curve)
			{
				case 0: return "nistp256";
				case 1: return "nistp384";
				case 2: return "nistp521";
				default: return new SshKeyBlob { bmw = curve }.w();
			}
		}
	}
}
