namespace DataAccess
{
	/// <summary>ChannelBase's sends under SshTransport's names, and the connect and read length SshTunnelSession calls.</summary>
	internal partial class ChannelBase
	{
		/// <summary>Sends a range in the given mode (SshTransport's blocking send of a packet, Y(output, 0, length, 1), beside SendEncryptedPacket's): sendToClientNB.</summary>
		public void Y(byte[] data, int offset, int length, int sendMode) { sendToClientNB(data, offset, length, sendMode); }

		/// <summary>Sends a whole buffer in the given mode (SshTransport's tW(pendingSendBuffer, 1)): send.</summary>
		public void tW(byte[] data, int sendMode) { send(data, sendMode); }

		/// <summary>Sends the identification line with its CR LF (SshTransport's ExchangeVersions, RFC 4253 4.2; V_C is kept without it).</summary>
		public void yq(string line) { WH(System.Text.Encoding.ASCII.GetBytes(line + "\r\n")); }

		/// <summary>Connects to host and port (SshTunnelSession: a forwarding connection to its target, and a probe connection
		/// that it closes at once with cK).</summary>
		public void tc(string host, int port)
		{
			vX(host);
			SetRemotePort(port);
			Connect();
		}

		/// <summary>The most bytes read at once, Wt's value (SshTunnelSession hands its own to each forwarding connection's Wt;
		/// ImapClient reads at most Vt() bytes at a time).</summary>
		public int Vt() { return maxReadLength; }
	}
}
