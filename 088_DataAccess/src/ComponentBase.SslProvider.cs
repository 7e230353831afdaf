namespace DataAccess
{
	internal partial class ComponentBase
	{
		private int sslProvider;

		// The SSL provider (0 automatic) that the wrappers set first among their defaults (MessageClient on As2Sender, StatusClient
		// on AsyncSessionConnector), as ChannelBase.nu for the socket components; kept, nothing reads it
		public void nu(int provider) { sslProvider = provider; }
	}
}
