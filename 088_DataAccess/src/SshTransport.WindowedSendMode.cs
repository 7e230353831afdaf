namespace DataAccess
{
	internal static class SshTransportModes
	{
		// The component's timeout (ChannelBase.GetTimeout): SshChannel sends blocking through the window when it is above 0,
		// else tries once (TrySendChannelData's error 135, "try to send later", is the no-timeout mode's answer).
		public static int GetWindowedSendMode(this SshTransport transport) { return transport.GetTimeout(); }
	}
}
