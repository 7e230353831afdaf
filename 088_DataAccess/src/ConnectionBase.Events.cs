namespace DataAccess
{
	internal partial class ConnectionBase
	{
		/// <summary>E(): the start of an action whose answer is awaited. Read from its callers: XmppClient calls it
		/// before its login, before its logout's exchanges and in ExpectResponse ("Prepares waiting for the response"), the DNS
		/// client in OpenTransport before each query it sends, whose TCP transport names it ConnectBase; ChannelBase answers it
		/// with EnsureIdle (the last errors forgotten, the timeout counted from now); a message component awaits nothing.</summary>
		public virtual void E() { }

		/// <summary>Xj(text, code, description, extra): the connection status event, read from its raisers: WebSocketClient
		/// tells "Websocket connection broken." with the close code, Http3Connection a failed connect's host, port and message,
		/// XmppClient tells it to its owner as the connecting event (tP(host, port, message)). The subclasses override it under
		/// their own names (LdapSession OnServerEvent, MllpClient OnTransferEvent, FtpClient ForwardError, the SMTP client
		/// OnTraceMessage, ImapClient OnProgress, Pop3Client OnHeaderReceived), each passed on in turn; the socket layer
		/// raises none of them.</summary>
		public virtual void Xj(string text, int code, string description, string extra) { OnServerEvent(text, code, description, extra); }

		public virtual void OnServerEvent(string text, int code, string description, string extra) { OnTransferEvent(text, code, description, extra); }

		public virtual void OnTransferEvent(string text, int code, string description, string extra) { ForwardError(text, code, description, extra); }

		public virtual void ForwardError(string text, int code, string description, string extra) { OnTraceMessage(text, code, description, extra); }

		public virtual void OnTraceMessage(string text, int code, string description, string extra) { OnProgress(text, code, description, extra); }

		public virtual void OnProgress(string text, int code, string description, string extra) { OnHeaderReceived(text, code, description, extra); }

		public virtual void OnHeaderReceived(string text, int code, string description, string extra) { }
	}
}
