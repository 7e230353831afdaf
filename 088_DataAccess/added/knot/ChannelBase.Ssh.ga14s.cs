namespace DataAccess
{
	/// <summary>ChannelBase's sends under SshTransport's names.</summary>
	internal partial class ChannelBase
	{
		/// <summary>Sends a range in the given mode (SshTransport's blocking send of a packet, Y(output, 0, length, 1), beside SendEncryptedPacket's): sendToClientNB.</summary>
		public void Y(byte[] data, int offset, int length, int sendMode) { sendToClientNB(data, offset, length, sendMode); }

		/// <summary>Sends a whole buffer in the given mode (SshTransport's tW(pendingSendBuffer, 1)): send.</summary>
		public void tW(byte[] data, int sendMode) { send(data, sendMode); }

		/// <summary>Sends the identification line with its CR LF (SshTransport's ExchangeVersions, RFC 4253 4.2; V_C is kept without it).</summary>
		public void yq(string line) { WH(System.Text.Encoding.ASCII.GetBytes(line + "\r\n")); }
	}
}
