namespace DataAccess
{
	internal abstract partial class ChannelSession
	{
		// Whether the client refuses the server's keepalive@openssh.com channel requests (SessionChannel asks its session,
		// TerminalChannel itself; 089's Owner.HandlesKeepAlive): when it runs its own keep-alive (the callers settle it).
		public bool Xb() { return GetKeepAliveInterval() > 0; }

		public bool IgnoreKeepAlive() { return Xb(); }

		// Logs a line at the info level (ScpTransferSession logs its command on its session): SshTransport's LogInfo.
		public void FO(string message) { LogInfo(message); }

		// Sets whether to reconnect, n()'s value (SshTunnelSession's reset sets 1 so its tunnels are re-established; 089's SetAutoReconnect).
		public void l(int value) { autoReconnect = value; }

		// Set while the session itself closes (089's SshClient.loggingOff): SftpFileSystem then leaves a closed channel to it.
		protected internal bool gwy;

		// The session's own close, with gwy set (089's Disconnect sets loggingOff around its logoff).
		public override void Disconnect()
		{
			gwy = true;
			try
			{
				base.Disconnect();
			}
			finally
			{
				gwy = false;
			}
		}
	}
}
