namespace DataAccess
{
	internal partial class ChannelBase
	{
		// The SSL provider (0 automatic), which the agent wrappers set first with the start mode (nP) and the timeout (rc), kept as SecureServer's SSLProvider setting
		public void nu(int provider) { setSSLProvider(provider.ToString()); }
	}
}
