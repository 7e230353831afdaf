// Stand-in for nsoftware.Sys.Internal.Public.CFLib (CoreFoundation certificate trust on Apple systems),
// written on .NET's own X509Chain. Only the members that the drivers call.
using System;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.Sys.Internal.Public
{
	public static class CFLib
	{
		/// <summary>CoreFoundation exists only on Apple systems.</summary>
		public static bool IsCFAvailable()
		{
			return OperatingSystem.IsMacOS() || OperatingSystem.IsIOS();
		}

		/// <summary>
		/// Evaluates the chain (leaf first, then its issuers, DER encoded) against the system's
		/// trust store: 0 when it is trusted, otherwise the X509ChainStatusFlags of the failure.
		/// </summary>
		public static int ClientTrustEvaluate(byte[][] chain)
		{
			if (chain == null || chain.Length == 0)
			{
				return (int)X509ChainStatusFlags.PartialChain;
			}
			using X509Certificate2 leaf = X509CertificateLoader.LoadCertificate(chain[0]);
			using X509Chain x509 = new X509Chain();
			for (int i = 1; i < chain.Length; i++)
			{
				x509.ChainPolicy.ExtraStore.Add(X509CertificateLoader.LoadCertificate(chain[i]));
			}
			if (x509.Build(leaf))
			{
				return 0;
			}
			X509ChainStatusFlags flags = X509ChainStatusFlags.NoError;
			foreach (X509ChainStatus s in x509.ChainStatus)
			{
				flags |= s.Status;
			}
			return (int)flags;
		}
	}
}
