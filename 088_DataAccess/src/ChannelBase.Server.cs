namespace DataAccess
{
	/// <summary>
	/// ChannelBase's settings that SecureServer.HandleAccepted copies from the server onto each connection it accepts,
	/// each a value kept under the getter and setter names of that one caller (its types are the plausible ones: no other
	/// caller reads them). Kept only, as ChannelBase.Settings.cs's TLS values are: no part reads them on the connection.
	/// </summary>
	internal partial class ChannelBase
	{
		private byte[] sessionKey = EmptyBytes.hmj;
		private bool preservingState;
		private int maxLineLength = 2048;
		private int connectionLinger;
		private string user = "";
		private string password = "";
		private int acceptTimeout;
		/// <summary>The domain (SecureServer reads the field).</summary>
		protected internal string domain = "";
		private string sslCertStore = "";
		private string sslCipherList = "";
		private int sslCertStoreType;
		private string sslCertStorePassword = "";
		private string sslCertSubject = "";
		private int logMode;
		private object parent;
		private bool concurrentAccess;
		/// <summary>The preferred Diffie-Hellman group size (SecureServer's PreferredDHGroupBits).</summary>
		public int dhGroupBits = 2048;
		private string dateFormat = "";
		private string capabilities = "";
		private string longDateFormat = "";
		private bool infoPublic;
		private bool useDiskCache;
		private string sslExtensions = "";

		public void setSessionKey(byte[] key) { sessionKey = key; }
		public void setPreservingState(bool value) { preservingState = value; }
		public void setMaxLineLength(int length) { maxLineLength = length; }
		public int getConnectionLinger() { return connectionLinger; }
		public void setConnectionLinger(int seconds) { connectionLinger = seconds; }
		public string getUser() { return user; }
		public void setUser(string value) { user = value ?? ""; }
		public string getPassword() { return password; }
		public void setPassword(string value) { password = value ?? ""; }
		public int getAcceptTimeout() { return acceptTimeout; }
		public void setAcceptTimeout(int seconds) { acceptTimeout = seconds; }
		public void setDomain(string value) { domain = value ?? ""; }
		public string getSSLCertStore() { return sslCertStore; }
		public void setSSLCertStore(string value) { sslCertStore = value ?? ""; }
		public string getSSLCipherList() { return sslCipherList; }
		public void setSSLCipherList(string value) { sslCipherList = value ?? ""; }
		public int getSSLCertStoreType() { return sslCertStoreType; }
		public void setSSLCertStoreType(int value) { sslCertStoreType = value; }
		public string getSSLCertStorePassword() { return sslCertStorePassword; }
		public void setSSLCertStorePassword(string value) { sslCertStorePassword = value ?? ""; }
		public string getSSLCertSubject() { return sslCertSubject; }
		public void setSSLCertSubject(string value) { sslCertSubject = value ?? ""; }
		public int getLogMode() { return logMode; }
		public void setLogMode(int value) { logMode = value; }
		public void setParent(object value) { parent = value; }
		public bool getConcurrentAccess() { return concurrentAccess; }
		public void setConcurrentAccess(bool value) { concurrentAccess = value; }
		public string getDateFormat() { return dateFormat; }
		public void setDateFormat(string value) { dateFormat = value ?? ""; }
		public string getCapabilities() { return capabilities; }
		public void setCapabilities(string value) { capabilities = value ?? ""; }
		public string getLongDateFormat() { return longDateFormat; }
		public void setLongDateFormat(string value) { longDateFormat = value ?? ""; }
		public bool getInfoPublic() { return infoPublic; }
		public void setInfoPublic(bool value) { infoPublic = value; }
		public bool getUseDiskCache() { return useDiskCache; }
		public void setUseDiskCache(bool value) { useDiskCache = value; }
		public string getSSLExtensions() { return sslExtensions; }
		public void setSSLExtensions(string value) { sslExtensions = value ?? ""; }
	}
}
