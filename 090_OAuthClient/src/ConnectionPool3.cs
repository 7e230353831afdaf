using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// The pool of HTTP sessions of HttpRequestProcessor (held by no part; HttpRequestProcessor is its caller): S(url, pool key,
	/// client certificate, subject, security API flag) makes a session's key (the URL's scheme, host and port with the
	/// rest); H(key, pooled) gives an idle session of that key when pooling, marked as reused, else a new one (a
	/// session made without pooling keeps no connection alive); S(session) gives a session back, its last exchange
	/// forgotten, to be reused; g(session) drops it and closes its connection. S() is the process's pool.
	/// </summary>
	internal sealed class ConnectionPool3
	{
		private static readonly ConnectionPool3 instance = new ConnectionPool3();
		private readonly Dictionary<string, Stack<RequestSession>> idle = new Dictionary<string, Stack<RequestSession>>();
		private int sessions;

		public static ConnectionPool3 S() { return instance; }

		public static string S(string url, string poolKey, string certificate, string subject, bool securityApi)
		{
			string authority = url ?? "";
			System.Uri uri;
			if (System.Uri.TryCreate(url, System.UriKind.Absolute, out uri))
			{
				authority = uri.Scheme + "://" + uri.Host + ":" + uri.Port;
			}
			return authority + "|" + poolKey + "|" + certificate + "|" + subject + "|" + securityApi;
		}

		public RequestSession H(string key, bool pooled)
		{
			lock (idle)
			{
				sessions++;
				if (!pooled)
				{
					return new RequestSession(null, sessions);
				}
				Stack<RequestSession> free;
				if (idle.TryGetValue(key, out free) && free.Count > 0)
				{
					return free.Pop();
				}
				return new RequestSession(key, sessions);
			}
		}

		public void S(RequestSession session)
		{
			if (StringUtil2.Tk(session.GetUrl()))
			{
				session.ClearSession();
				return;
			}
			session.Reset();
			session.MarkFinished();
			lock (idle)
			{
				Stack<RequestSession> free;
				if (!idle.TryGetValue(session.GetUrl(), out free))
				{
					free = new Stack<RequestSession>();
					idle[session.GetUrl()] = free;
				}
				free.Push(session);
			}
		}

		public void g(RequestSession session)
		{
			session.ClearSession();
		}
	}
}
