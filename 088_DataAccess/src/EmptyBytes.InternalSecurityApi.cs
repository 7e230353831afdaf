namespace DataAccess
{
	internal partial class EmptyBytes
	{
		private bool useInternalSecurityApi = !hmo;

		// 087's ((ChannelBase)this).k(), logged there as "UseInternalSecurityAPI": whether the internal TLS and crypto engine is
		// used (off by default where the native API is there, as CertificateHandle's own flag); TcpListenerBase checks its
		// TLS settings with it and MessageCryptoProcessor reads it for UseCryptoAPI and CSP.
		public bool V() { return useInternalSecurityApi; }
	}
}
