namespace SqlFunctions
{
	/// <summary>
	/// The base of OAuthCallbackListener, as 088's OAuthRedirectHandler has HttpRequestHandlerBase: the listener
	/// calls none of its members, so it declares none.
	/// </summary>
	internal abstract class HttpListenerBase
	{
	}

	/// <summary>
	/// The events of HttpServer that its owner OAuthCallbackListener takes (088's IHttpServerEvents): the one the
	/// server raises, the bytes received on a connection (complete at the end of a line in line mode).
	/// </summary>
	internal partial interface ICallbackHandler
	{
		// 088's IHttpServerEvents.OnDataReceived
		void HandleRequest(string connectionId, byte[] data, bool complete);
	}
}
