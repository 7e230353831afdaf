namespace DataAccess
{
	/// <summary>
	/// The data-connection settings that ResponseSink2 copies from its control connection to its DataConnection, one
	/// getter/setter pair a line (089's FtpSession.SetupUDAHelper copies the same settings in the same order, under readable
	/// names; each member below names its 089 twin). Pairs whose one half was already bound keep that half's type.
	/// </summary>
	internal partial class ChannelBase
	{
		private int dataSinkBufferSize;
		private int replyStateBase;
		private int dataAcceptLimit;
		private bool tlsFallback;
		private int socketOptions;
		private int sslFlags;
		private bool resumeEnabled;
		private bool tlsStarted;
		private ChannelBase transferListener;
		private int idleMarker;
		private int diLogMode;
		private object sslSessionCache;

		// 089's GetDataCompSinkBufferSize / SetDataCompSinkBufferSize
		public int VV() { return dataSinkBufferSize; }

		public void Wl(int size) { dataSinkBufferSize = size; }

		// 089's GetControlTimeout / SetControlTimeout; ResponseSink2 keeps its own reply state (the overrides)
		public virtual int GetReplyState() { return replyStateBase; }

		public virtual void SetReplyState(int value) { replyStateBase = value; }

		// 089's DataPortAcceptLimit / SetDataConnAcceptLimit
		public int VS() { return dataAcceptLimit; }

		public void WC(int limit) { dataAcceptLimit = limit; }

		// 089's TlsFallback / SetTlsFallback (WA(bool) is the linger setter; this WA() is the TLS fallback getter)
		public bool WA() { return tlsFallback; }

		public void vF(bool value) { tlsFallback = value; }

		// 089's GetDataXFCopyBufferSize; ChannelSession's cL() is getAutoClose, so the pair is the auto-close flag
		public bool cL() { return getAutoClose(); }

		public void nB(bool value) { autoClose = value; }

		// 089's GetSocketOptions / SetSocketOptions
		public int cP() { return socketOptions; }

		public void ed(int options) { socketOptions = options; }

		// 089's GetSslProvider / SetSslProvider, over the SSLProvider setting
		public string Kw() { return getSSLProvider(); }

		public void yl(string provider) { setSSLProvider(provider); }

		// 089's GetSslCert / SetSslCert: the certificate store
		public string Ka() { return getSSLCertStore(); }

		public void yo(string store) { setSSLCertStore(store); }

		// 089's SetSslCertStore: the cipher-suite list that Ki() reads
		public void yf(string suites) { setSSLEnabledCipherSuites(suites); }

		// 089's GetSslCertStoreType / SetSslCertStoreType
		public int Vf() { return getSSLCertStoreType(); }

		public void yE(int type) { setSSLCertStoreType(type); }

		// 089's GetSslCertPassword, copied by q(name): the culture that q() reads
		public string LL() { return q(); }

		// 089's GetSslFlags / SetSslFlags
		public int VL() { return sslFlags; }

		public void yC(int flags) { sslFlags = flags; }

		// 089's SetResumeEnabled (LocalFileUpload passes its client's GetReuseSslSession)
		public void nS(bool value) { resumeEnabled = value; }

		// 089's SetTlsStarted
		public void nj(bool value) { tlsStarted = value; }

		// 089's addTransferEventListener: the control connection that the data connection reports to
		public void nC(ChannelBase listener) { transferListener = listener; }

		// 089's GetIdleMarker / SetIdleMarker
		public int LS() { return idleMarker; }

		public void ni(int marker) { idleMarker = marker; }

		// 089's GetLogMode / SetLogMode
		public int Lg() { return diLogMode; }

		public void nH(int mode) { diLogMode = mode; }

		// 089's GetNotifyInterval, copied by nu: the SSL provider number that nu sets
		public int Kg() { int provider; return int.TryParse(getSSLProvider(), out provider) ? provider : 0; }

		// 089's GetSslSessionCache / SetSslSessionCache
		public object VK() { return sslSessionCache; }

		public void yS(object cache) { sslSessionCache = cache; }
	}
}

namespace DataAccess
{
	/// <summary>The rest of SetupUDAHelper's pairs (089's FtpSession), and the TLS start that AUTH TLS / PROT run.</summary>
	internal partial class ChannelBase
	{
		private int sslProtocols;
		private byte[] protocolOptions;
		private TlsSession sslSession;

		// 089's connectionTag, copied from the control connection to its data connection (an instance tag, not EmptyBytes' static t)
		public new int t;

		// 089's SetServerMode: the opposite of the client mode that f(bool) sets
		public void l(bool serverMode) { f(!serverMode); }

		// 089's GetBuildPassiveConnectionRetryInterval, copied by WE: the TCP no-delay flag WE sets
		public bool VQ() { return getTcpNoDelay(); }

		// 089's IsKeepAlive / SetKeepAlive
		public bool w() { return getKeepAlive(); }

		public void o(bool value) { setKeepAlive(value); }

		// 089's GetSslCertSubject, copied by S
		public new string a() { return getSSLCertSubject(); }

		// 089's GetSslProtocols / SetSslProtocols
		public int Lf() { return sslProtocols; }

		public void i(int protocols) { sslProtocols = protocols; }

		// 089's charset (SetCharset(base.charset), copied as i(m)): the component's text charset (TextEncoder)
		protected internal string m { get { return TextEncoder.GetCharset(); } }

		public void i(string charset) { TextEncoder.D(charset); }

		// 089's GetSslCipherSuites / SetSslCipherSuites, over the enabled cipher-suite list
		public string i() { return getSSLEnabledCipherSuites(); }

		public void D(string suites) { setSSLEnabledCipherSuites(suites); }

		private int waitInterval;
		private int waitMode;

		// DataConnection's and SftpSession's Y(100, 1) at construction: no caller reads the two values back and no twin names
		// them; they are kept as the wait interval in milliseconds and its mode
		public void Y(int interval, int mode) { waitInterval = interval; waitMode = mode; }

		// 089's GetProtocolOptions / SetProtocolOptions
		public byte[] Y() { return protocolOptions; }

		public void V(byte[] options) { protocolOptions = options; }

		// 089's GetSslSessionTimeout / SetSslSessionTimeout; LocalFileUpload hands the PI connection's TLS session to its
		// data channel by the same pair (E(M()) when the PI session is reused)
		public new TlsSession M() { return sslSession; }

		public void E(TlsSession session) { sslSession = session; }

		// AUTH TLS / PROT P (ResponseSink2, LocalFileUpload): starts TLS on the connected socket (Kf); the timeout is not applied
		public void nX(int timeout) { Kf(); }
	}

	internal partial class ConnectionBase
	{
		private ConnectionBase parentContext;

		// 089's GetParentContext / SetParentContext
		public new ConnectionBase x() { return parentContext; }

		public void g(ConnectionBase context) { parentContext = context; }
	}
}
