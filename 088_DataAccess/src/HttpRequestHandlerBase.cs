namespace DataAccess
{
	/// <summary>
	/// The base of OAuthRedirectHandler, as 087's OAuthCallbackListener has HttpListenerBase: the handler calls
	/// none of its members, so it declares none.
	/// </summary>
	internal abstract class HttpRequestHandlerBase
	{
	}
}
