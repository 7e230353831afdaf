namespace DataAccess
{
	/// <summary>
	/// The events of the SSH tunnel (SshTunnelSession, its one caller, takes its owner as the host when the owner is one and fires
	/// them from its Notify*/On* members): the signatures are those of its calls.
	/// </summary>
	internal interface TunnelHost
	{
		// NotifyDisconnected(code, message)
		void uK(int code, string message);

		// NotifyStatus(eventName, code, description, detail)
		void QW(string eventName, int code, string description);

		// TryReestablish: skip[0] skips this attempt
		void e(string remoteHost, int remotePort, int attempt, int remaining, int maxRetries, int interval, int kind, int port, bool[] skip);

		// OnSessionEnded(code, message)
		void uQ(int code, string message);

		// NotifyError(code, message)
		void uH(int code, string message);

		// NotifyForwardRequest: accept[0] accepts the forwarded channel
		void d(string channelName, string channelType, string connectedAddress, int connectedPort, string originatorAddress, int originatorPort, bool[] accept);

		// ActivateChannel: a relay opened (the forwarding channel's local id)
		void FI(string channelId);

		// OnChannelClosing (the channel's local id)
		void FG(string channelId);

		// OnChannelReady (the channel's name)
		void FF(string channelName);

		// OnChannelRequest: reply[0] answers it
		void BH(string channelName, string requestType, byte[] data, bool[] reply);

		// OnChannelMessage
		void Qc(string channelName, string requestType, byte[] data);

		// OnChannelClose (the channel's local id)
		void Fm(string channelId);

		// OnChannelData
		void ur(string channelName, byte[] data);
	}
}
