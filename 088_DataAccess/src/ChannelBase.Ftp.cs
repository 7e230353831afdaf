namespace DataAccess
{
	internal partial class ChannelBase
	{
		// The IPv6 preference under SessionConnector's "UseIPv6" names for its FTP client: LY and nK.
		public bool GetUseIPv6() { return LY(); }

		public void SetUseIPv6(bool value) { nK(value); }

		// The TLS certificate (the AS3 connectors' ApplyOptions hand theirs to the FTP client): es, which KS reads.
		public void SetCertificate(CertificateHandle certificate) { es(certificate); }
	}

	internal sealed partial class FtpClient
	{
		// AsyncSessionConnector's SetCalculateFlag on its FTP client: SetCalculatePercentDone.
		public void SetCalculateFlag(bool value) { SetCalculatePercentDone(value); }
	}
}
