namespace DataAccess
{
	internal partial class ChannelBase
	{
		// Whether the connection is down, neither up (Wd) nor being made (VN): after U(false, false) HttpGetHandler's Shutdown
		// and FtpClient's OpenDataChannel pump events until it is.
		public bool VY() { return !connected && !connecting; }
	}

	internal partial class ComponentBase
	{
		// One wait cycle of a component without a socket (ChannelBase.uA's rj(20)): up to 20 ms on the component's lock, woken
		// early when its state changes; OAuthAuthorizer waits for the browser's redirect and its polling interval so.
		public void uA()
		{
			lock (syncRoot)
			{
				System.Threading.Monitor.Wait(syncRoot, 20);
			}
		}
	}

	internal sealed partial class ByteBuffer2
	{
		// The last position of a text in the content, or -1 (uC's counterpart: TransferClient takes the last "/" so, HttpGetHandler
		// the space before the HTTP version of a request line).
		public int uT(string text) { return f().LastIndexOf(text, System.StringComparison.Ordinal); }
	}
}
