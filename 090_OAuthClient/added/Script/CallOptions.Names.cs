namespace OAuthClient
{
	/// <summary>
	/// The options of one call that a call keyword hands to the context (ExecutionContext2.E, removed again by c):
	/// the operation, the credentials, the HTTP method and headers, the proxy and the TLS protocols. CallKeyword sets
	/// them under these names; the numbered fields of FDN2_melmetro_Util.cs's CallOptions do not say which of them
	/// they hold, so they are fields of their own (the unset numbers are -1, as the numbered fields' defaults).
	/// </summary>
	sealed partial class CallOptions
	{
		/// <summary>The operation called (its URL or name, with its query string).</summary>
		internal string n;
		/// <summary>The user and password.</summary>
		internal string g;
		internal string S;
		/// <summary>The auth token.</summary>
		internal string M;
		/// <summary>The HTTP method.</summary>
		internal string jlx;
		/// <summary>The authentication scheme: 0 basic, 1 digest, -1 unset.</summary>
		internal int O = -1;
		/// <summary>The HTTP headers.</summary>
		internal string d;
		/// <summary>The proxy: host, port, user, password.</summary>
		internal string T;
		internal int G;
		internal string c;
		internal string P;
		/// <summary>The proxy's authentication scheme: 0 basic, 1 digest, -1 unset.</summary>
		internal int h = -1;
		/// <summary>The proxy's TLS use: 0 automatic, 1 always, 2 never, 3 tunnel, -1 unset.</summary>
		internal int l = -1;
		/// <summary>The TLS protocols (ResourceHelper.ParseSslProtocols), -1 for the default.</summary>
		internal int p = -1;
	}
}
