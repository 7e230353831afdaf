// What ODataProvider.OAuthTokenFetchers.cs's OAuthHttpRequestBase (CookieLoginRequest, LogoutRequest) names of the request it sends:
// SessionSettings, the listener it hands the request with f((SessionSettings) this): of the seventeen notices it holds,
// only OnResponseData is read (kind 1 the body, given to its feed reader when the status is 200), so the interface
// holds that one; IResponseSink, which it also implements, names no member. CsrfTokenFetchOperation's C(): its fetch.
namespace ODataProvider {
    internal interface SessionSettings {
        void OnResponseData(int kind, long offset, int length, byte[] data);
    }

    internal interface IResponseSink { }

    internal partial class MetadataRequest {
        private SessionSettings listener;

        /// <summary>The listener told the response body (OAuthHttpRequestBase.SendRequest, before it sends).</summary>
        public void f(SessionSettings value) { listener = value; }

        /// <summary>Sends the request as a GET (CsrfTokenFetchOperation reads only the response's headers and cookies,
        /// the token fetch that TestConnectionOperation and EntitySetTableReader send as ODataReset's GET).</summary>
        public void C() { N("GET"); }
    }

    // OAuthHttpRequestBase's one (DataRow2) notice, empty, is the listener's row (IOperationListener.ProcessEntry).
    internal partial class OAuthHttpRequestBase { void IOperationListener.ProcessEntry(DataRow2 row) { OnConnectionSettings(row); } }
}
