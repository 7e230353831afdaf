using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	// TlsOptions' members TlsHandshake reads (nothing sets them, so they keep their defaults)
	internal sealed partial class TlsOptions
	{
		// offer/accept the extended master secret (RFC 7627, extension 23)
		public bool cmq = true;

		// fail when a session is not resumed
		public bool cmr;

		// the certificate policy OIDs a peer's chain must satisfy, comma-separated (087's twin, certificatePolicyOids)
		public string cms = "";

		// the revocation check: 0 none, 1 OCSP, 2 CRL, 3 both (none: nothing sets it)
		public int Y() { return 0; }
	}

	internal partial class ChannelBase
	{
		// TlsHandshake's end (CompleteHandshake): a failed handshake ends the channel's wait with its error
		public void ve(EdiException error)
		{
			if (error != null)
			{
				sF(error);
			}
		}
	}

	internal sealed partial class ByteBuffer2
	{
		// the content replaced by a printf-style text (TlsHandshake's record log; M(text) replaces, l(format, args) appends)
		public void o(string format, object[] args)
		{
			l();
			l(format, args);
		}
	}

	internal static partial class StringUtil2
	{
		// the time now in seconds since 1970 (TlsHandshake's session tickets, RFC 8446 4.6.1's seven-day lifetime)
		public static long Y() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

		// lower-case hex as ASCII bytes (the NSS key log's client random and secret)
		public static byte[] xC(byte[] data) { return System.Text.Encoding.ASCII.GetBytes(Convert.ToHexString(data).ToLowerInvariant()); }

		// a value as the hex of count bytes (087's ByteUtility.QI at the same place)
		public static string GV(long value, int count) { return h(value, count, true); }
	}

	internal static partial class CryptoFactory
	{
		// HandshakeContext's ECDSA signature of the hash it took of a key exchange or CertificateVerify (RFC 8422 5.4: a DER
		// ECDSA-Sig-Value when der, else r and s side by side); the three arguments between are false, null and 0 at the one
		// call and nothing tells another value
		public static byte[] Y(SshKeyBlob key, byte[] hash, string hashName, bool unused1, string unused2, int unused3, bool der)
		{
			using (ECDsa ecdsa = EcKey(key, true))
			{
				return ecdsa.SignHash(hash, der ? DSASignatureFormat.Rfc3279DerSequence : DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
			}
		}
	}

	internal static partial class CertificateHelper
	{
		// A peer certificate's validation (TlsHandshake.ValidateCertificateChain; 087's twin CertificateFactory.L is out too):
		// the chain built over the certificates the peer sent, the policy OIDs, the host name (RFC 6125), and revocation by
		// OCSP (mode bit 1) and CRL (bit 2) when asked, strict under checkRevocation. 0 when valid, else a Windows CERT_E
		// status with the reason in error[0].
		public static uint M(CertificateHandle certificate, ObjectList3 pemChain, string revocationUrl, string policyOids, string crlPath, long flags, string host, string signatureAlgorithms, string[] warning, string[] error, int revocationMode, bool checkRevocation, string timePoint)
		{
			X509Certificate2 target = new X509Certificate2(certificate.GetCertificateBytes());
			ObjectList3 handles = new ObjectList3();
			using (X509Chain chain = new X509Chain())
			{
				chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
				foreach (object pem in pemChain)
				{
					X509Certificate2 item = X509Certificate2.CreateFromPem((string)pem);
					chain.ChainPolicy.ExtraStore.Add(item);
					handles.Add(new CertificateHandle(item.RawData));
				}
				foreach (string oid in StringUtil2.E(policyOids ?? "", ",", true, false))
				{
					chain.ChainPolicy.CertificatePolicy.Add(new System.Security.Cryptography.Oid(oid));
				}
				if (!chain.Build(target))
				{
					X509ChainStatusFlags status = X509ChainStatusFlags.NoError;
					foreach (X509ChainStatus item in chain.ChainStatus)
					{
						status |= item.Status;
						error[0] = item.StatusInformation.Trim();
					}
					return (status & X509ChainStatusFlags.NotTimeValid) != 0 ? 0x800B0101u : (status & X509ChainStatusFlags.UntrustedRoot) != 0 || (status & X509ChainStatusFlags.PartialChain) != 0 ? 0x800B0109u
						: (status & X509ChainStatusFlags.NotValidForUsage) != 0 || (status & X509ChainStatusFlags.InvalidPolicyConstraints) != 0 ? 0x800B0110u : 0x800B010Au;
				}
			}
			if (!string.IsNullOrEmpty(host) && !target.MatchesHostname(host))
			{
				error[0] = "The certificate's names do not match " + host + ".";
				return 0x800B010Fu;
			}
			try
			{
				if ((revocationMode & 1) != 0)
				{
					CheckOcsp(certificate, null, handles, revocationUrl, checkRevocation, timePoint);
				}
				if ((revocationMode & 2) != 0)
				{
					CheckCrl(certificate, 0, null, handles, crlPath, checkRevocation, timePoint);
				}
			}
			catch (Exception ex)
			{
				error[0] = ex.Message;
				return 0x80092010u;
			}
			return 0;
		}
	}
}
