namespace DataAccess
{
	/// <summary>
	/// The events of HttpServer that its owner OAuthRedirectHandler implements, under the handler's names, each the
	/// SecureServer event of its shape (the server's connection events, as IServerCallbacks holds them): a client asking
	/// to connect with the answer in accept[0] (OnStatusReceived), a connection's connect result (OnConnectionOpened), the
	/// data received (OnDataReceived, the request the handler reads the tokens from), a connection closed
	/// (OnConnectionClosed) and a connection ready to send (OnRequestStarted).
	/// </summary>
	internal interface IHttpServerEvents
	{
		void OnStatusReceived(string connectionId, int code, bool[] cancel);
		void OnConnectionOpened(string connectionId, int code, string description);
		void OnDataReceived(string connectionId, byte[] data, bool last);
		void OnConnectionClosed(string connectionId, int code, string text);
		void OnRequestStarted(string connectionId);
	}
}
