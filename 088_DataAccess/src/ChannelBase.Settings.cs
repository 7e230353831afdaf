namespace DataAccess
{
	/// <summary>
	/// ChannelBase's connection settings, each a value the component keeps under the names its callers use.
	/// The local address: eI/em set the host and port (StreamTransport binds the DNS socket so; TcpListenerBase
	/// overrides both and writes the host to cjz), GetConnectionTimeout and GetIdleTimeout read them (TcpListenerBase
	/// binds its listener to GetConnectionTimeout() and GetIdleTimeout(); OAuthAuthorizer's WebServerPort reads
	/// GetIdleTimeout() and sets em, and its redirect URL is http(s)://GetConnectionTimeout():GetIdleTimeout()), so
	/// these two read the local host and port whatever their names say; getLocalHost/setLocalHost are the same host
	/// (SecureServer copies it onto each connection). LY/nK IPv6 (TcpListenerBase listens on IPv6Any when LY()), Lc/nD
	/// the secure (TLS) mode (OAuthAuthorizer's WebServerSecure, "https" when Lc()), Vr the remote host (StreamTransport's
	/// OnMessage passes Vr() where its twin HttpsTransport passes cm()), k/q the UI culture and culture of the socket's
	/// threads (TcpSocket sets CurrentUICulture from k() and CurrentCulture from q() where SecureServer's StartConnection
	/// does so from getLocale() and getLocales()), p the log file (FtpClient's data log; TcpSocket looks for it on error 303),
	/// KY the TLS certificate (TcpListenerBase's SetActive requires KY() where SecureServer's requires getSSLCertificate()).
	/// The UI culture and the log file are ConnectionBase's (U and E set them there).
	/// The TLS values are kept only: no TLS layer reads them.
	/// </summary>
	internal partial class ChannelBase
	{
		/// <summary>The local host (TcpListenerBase writes it).</summary>
		protected internal string cjz = "";
		private int localPort;
		private bool useIPv6;
		private bool secure;
		private string culture = "";
		private bool sslClientMode = true;
		private string sslProvider = "";
		private int sslCipherStrength;
		private int sslEnabledProtocols;
		private string sslEnabledCipherSuites = "";
		private int sslSecurityFlags;
		private bool keepAlive;
		private bool linger = true;
		private int idleTimeout;
		private int receiveBufferSize;
		private bool tcpNoDelay;
		private int connectionTimeout;
		private bool maskSensitive;

		/// <summary>The timeout in seconds under the names FtpClient and BufferedChannel override.</summary>
		public virtual void SetTimeout(int seconds) { setTimeout(seconds); }

		public virtual int GetTimeout() { return u; }

		public virtual void eI(string host) { cjz = host ?? ""; }

		public virtual void em(int port) { localPort = port; }

		public virtual string GetConnectionTimeout() { return cjz; }

		public virtual int GetIdleTimeout() { return localPort; }

		public string getLocalHost() { return GetConnectionTimeout(); }

		public void setLocalHost(string host) { eI(host); }

		/// <summary>The local host (LocalFileUpload and the FTP server's data connections bind to the client's cG()).</summary>
		public string cG() { return cjz; }

		public bool LY() { return useIPv6; }

		public void nK(bool value) { useIPv6 = value; }

		public bool Lc() { return secure; }

		public void nD(bool value) { secure = value; }

		public string Vr() { return GetRemoteHost(); }

		public string k() { return uiCulture; }

		public string q() { return culture; }

		public void q(string name) { culture = name ?? ""; }

		public string getLocale() { return k(); }

		public void setLocale(string name) { uiCulture = name ?? ""; }

		public string getLocales() { return q(); }

		public void setLocales(string name) { q(name); }

		/// <summary>The timeout in seconds (DnsClient gives its TCP transport rc(uj())).</summary>
		public int uj() { return u; }

		/// <summary>The log level (QuicConnection logs verbose lines when uL() >= 2; SshTransport and SshServer override GetLogLevel/SetLogLevel).</summary>
		public int uL() { return GetLogLevel(); }

		public string p() { return logFile; }

		public string getLogFile() { return p(); }

		public void setLogFile(string path) { logFile = path ?? ""; }

		public CertificateHandle KY() { return KS(); }

		public CertificateHandle getSSLCertificate() { return KS(); }

		public void setSSLCertificate(CertificateHandle certificate) { es(certificate); }

		public bool getSSLClientMode() { return sslClientMode; }

		public void setSSLClientMode(bool value) { sslClientMode = value; }

		public string getSSLProvider() { return sslProvider; }

		public void setSSLProvider(string value) { sslProvider = value; }

		public int getSSLCipherStrength() { return sslCipherStrength; }

		public void setSSLCipherStrength(int value) { sslCipherStrength = value; }

		public int getSSLEnabledProtocols() { return sslEnabledProtocols; }

		public void setSSLEnabledProtocols(int value) { sslEnabledProtocols = value; }

		public string getSSLEnabledCipherSuites() { return sslEnabledCipherSuites; }

		public void setSSLEnabledCipherSuites(string value) { sslEnabledCipherSuites = value ?? ""; }

		public int getSSLSecurityFlags() { return sslSecurityFlags; }

		public void setSSLSecurityFlags(int value) { sslSecurityFlags = value; }

		public bool getKeepAlive() { return keepAlive; }

		public void setKeepAlive(bool value) { keepAlive = value; }

		public bool getLinger() { return linger; }

		public void setLinger(bool value) { linger = value; }

		/// <summary>Linger under FtpClient's names (its "DILinger" setting reads VP() and sets WA(value)).</summary>
		public bool VP() { return linger; }

		public void WA(bool value) { linger = value; }

		/// <summary>The connection timeout in seconds: FTPServer's "DefaultConnectionTimeout" setting reads
		/// ((ChannelBase)this).IsPreservingState() and sets eL(int), where SecureServer's reads GetConnectionTimeout() and
		/// sets SetConnectionTimeout(int), and FTPServer copies eL(IsPreservingState()) onto a new connection where
		/// SecureServer copies setConnectionTimeout(GetConnectionTimeout()); the FTP server's data connection takes eL(cW()).</summary>
		public int IsPreservingState() { return connectionTimeout; }

		public int cW() { return connectionTimeout; }

		public void eL(int seconds) { connectionTimeout = seconds; }

		public void setConnectionTimeout(int seconds) { eL(seconds); }

		/// <summary>Whether logged commands hide their secrets (the FTP server's log masks PASS when cc(), ImapClient's LOGIN,
		/// OftpSession2's SSID; FtpClient's "MaskSensitive" setting is GetMaskSensitive/SetMaskSensitive).</summary>
		public bool cc() { return maskSensitive; }

		public bool GetMaskSensitive() { return maskSensitive; }

		public void SetMaskSensitive(bool value) { maskSensitive = value; }

		/// <summary>The TLS certificate under the setter names of FtpClient's data channel and OAuthAuthorizer's web server.</summary>
		public void nZ(CertificateHandle certificate) { es(certificate); }

		/// <summary>The local port under the FTP classes' name (the data channel's and the server's port, 21 by default).</summary>
		public int cI() { return GetIdleTimeout(); }

		/// <summary>A connection's idle timeout in seconds (SecureServer checks the connections whose value is positive).</summary>
		public int getIdleTimeout() { return idleTimeout; }

		public void setIdleTimeout(int seconds) { idleTimeout = seconds; }

		public int getReceiveBufferSize() { return receiveBufferSize; }

		public void setReceiveBufferSize(int size) { receiveBufferSize = size; }

		public bool getTcpNoDelay() { return tcpNoDelay; }

		public void setTcpNoDelay(bool value) { tcpNoDelay = value; }
	}
}
