namespace DataAccess
{
	/// <summary>The ChannelBase members SshTransport, ScpTransferClient and SftpFileSystem call (no twin holds SshTransport's
	/// base).</summary>
	internal partial class ChannelBase
	{
		private volatile bool lineWanted;
		private byte[] lineRead;
		private volatile byte[] heldLine;

		// A line received before yi waits for one (the SSH server connection's client version line); yi takes it.
		internal void HoldLine(byte[] line) { heldLine = line; Wake(); }

		// The session's state anew (SshTransport's ResetSession extends it, TerminalChannel and ChannelSession.ResetChannels call it): ResetState.
		public virtual void ResetSession() { ResetState(); }

		// The connect result (SshTransport clears its missed keep-alives on it, as on OnDisconnected, the other (code, text) event): the callers settle it.
		public virtual void OnTimeoutReset(int code, string description) { OnConnected(code, description); }

		// Ready to send again (SshTransport flushes its pending send and clears its channels' blocked flag): the callers settle it.
		public virtual void OnSessionClosing() { Wy(); }

		// The synchronous mode (SshTransport's reset turns it off, the SCP and SFTP clients on): the callers settle it.
		public void M(bool value) { setSynchronous(value); }

		// TCP no-delay (SshTransport's reset turns it on; its packets go out whole): the caller settles it.
		public void WE(bool value) { setTcpNoDelay(value); }

		// ConnectionBase.f(bool) on the socket component: the client mode f() reads (SCP and SFTP clients set it after their reset).
		public override void f(bool value) { setClientMode(value); }

		// Reads one line of at most maxLength bytes, without its CR LF (SshTransport's version exchange, RFC 4253 4.2): the caller settles it.
		public string yi(int maxLength)
		{
			int readLength = Vt();
			nA(true);
			WK(new byte[] { 10 });
			Wt(maxLength);
			lineRead = null;
			lineWanted = true;
			try
			{
				while (lineRead == null)
				{
					// A line that came before the wait (an SSH server's client sends its version line first).
					if (heldLine != null) { lineRead = heldLine; heldLine = null; break; }
					uA();
				}
			}
			finally
			{
				lineWanted = false;
				Wt(readLength);
			}
			return System.Text.Encoding.Latin1.GetString(lineRead).TrimEnd('\r', '\n');
		}

		// Takes a received line while yi waits for one.
		private bool TakeLine(byte[] data)
		{
			if (!lineWanted || lineRead != null)
			{
				return false;
			}
			lineRead = data;
			lineWanted = false;
			return true;
		}
	}

	internal partial class ConnectionBase
	{
		// The client mode of a socket component (SftpFileSystem calls ((ConnectionBase)this).f(true); ChannelBase keeps it).
		public virtual void f(bool value) { }
	}
}
