namespace DataAccess
{
	/// <summary>TcpSocket under the names its owner calls it by through ChannelBase.TraceSwitch.</summary>
	internal static class TcpSocketNames
	{
		// TcpListenerBase.eI (087's bdr.DE, 089's BlockingPolicy.IM): the local host, handed on as it is set.
		public static void Le(this TcpSocket socket, string host) { socket.SetLocalHost(host); }

		// SecureServer.SetThrottleLevel, its DefaultTimeout: a timeout above 0 makes the socket blocking, 0 non-blocking (the
		// caller settles it; WebSocketClient's blocking-only send tests TraceSwitch.sP() beside a timeout of 0).
		public static void setEnabled(this TcpSocket socket, bool blocking) { socket.SetBlocking(blocking); }
	}
}
