namespace SqlFunctions
{
	// The member as the caller named on it calls it.
	internal static partial class QueryRewriter
	{
		/// <summary>
		/// The HTTP settings of a connection (GoogleStorageTokenStore's metadata requests), like the readable twins at the
		/// same place, 088's ProviderHelpers.CreateHttpSettings (GoogleStorageConnector.Fetch) and 090's
		/// ProviderUtilities.CreateHttpSettings (Xor.cs's FetchMetadata): keep-alive, time-out, proxy, firewall, SSL
		/// certificates, local host and user agent from the connection properties, with the setters ConnectionSettings3
		/// holds (its proxy scheme for ProxyAuthScheme; SSLServerCert before SSLCert; "*" as the client certificate's
		/// subject when none is given).
		/// </summary>
		public static ConnectionSettings3 LG(ProviderConnection2 connection)
		{
			ConnectionSettings3 settings = new ConnectionSettings3();
			settings.SetKeepAlive(StringUtil2.cS(connection.GetConnectionProperty("UseHTTPKeepAlive"), true));
			settings.SetTimeout(StringUtil2.z(connection.GetConnectionProperty("Timeout"), settings.GetTimeout()));
			settings.SetProxyServer(connection.GetConnectionProperty("ProxyServer"));
			settings.SetProxyAuto(connection.GetConnectionProperty("ProxyAutoDetect"));
			settings.SetProxyPort(StringUtil2.z(connection.GetConnectionProperty("ProxyPort"), 0));
			settings.SetProxyUser(connection.GetConnectionProperty("ProxyUser"));
			settings.SetProxyPassword(connection.GetConnectionProperty("ProxyPassword"));
			string sslType = connection.GetConnectionProperty("ProxySSLType");
			settings.SetProxySslType(string.IsNullOrEmpty(sslType) ? "auto" : sslType);
			settings.SetProxyScheme(connection.GetConnectionProperty("ProxyAuthScheme"));
			settings.SetProxyExceptions(connection.GetConnectionProperty("ProxyExceptions"));
			settings.SetFirewallServer(connection.GetConnectionProperty("FirewallServer"));
			settings.SetFirewallPort(StringUtil2.z(connection.GetConnectionProperty("FirewallPort"), 0));
			settings.SetFirewallUser(connection.GetConnectionProperty("FirewallUser"));
			settings.SetFirewallPassword(connection.GetConnectionProperty("FirewallPassword"));
			settings.SetFirewallType(connection.GetConnectionProperty("FirewallType") ?? "");
			string serverCert = connection.GetConnectionProperty("SSLServerCert");
			settings.SetSslCert(string.IsNullOrEmpty(serverCert) ? connection.GetConnectionProperty("SSLCert") : serverCert);
			settings.SetSslClientCert(connection.GetConnectionProperty("SSLClientCert"));
			settings.SetSslClientCertPassword(connection.GetConnectionProperty("SSLClientCertPassword"));
			string subject = connection.GetConnectionProperty("SSLClientCertSubject");
			settings.SetSslClientCertSubject(string.IsNullOrEmpty(subject) ? "*" : subject);
			settings.SetSslClientCertType(connection.GetConnectionProperty("SSLClientCertType"));
			settings.SetLocalHost(connection.GetConnectionProperty("localhost"));
			settings.SetUserAgent(connection.GetConnectionProperty("UserAgent"));
			return settings;
		}
	}
}
