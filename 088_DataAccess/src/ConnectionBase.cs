namespace DataAccess
{
	/// <summary>
	/// ConnectionBase (held by no part): the component base between EmptyBytes and the connection components
	/// (ChannelBase and the message components MultipartMessage, SmimeMessageBuilder, OcspStream, ... derive from it).
	/// Its callers cast to it to reach what a subclass hides: J, the thread the component's events are bound to, is a
	/// field here where ChannelBase's J() throws the kept error (OftpSession2 and ImapClient call J() and read
	/// ((ConnectionBase)this).J), as SftpFileSystem casts to EmptyBytes for a(encoding) beside its ConnectionBase casts.
	/// While J is null (the start), events run on the thread that raises them (BufferedSocketConnection delivers on any
	/// thread then; FtpClient queues its events for J otherwise); g() reads it (SftpFileSystem does not wait for its action
	/// on that thread) and l(thread) sets it (ImapClient puts back the J it read before its IDLE). E(path) sets the log
	/// file that ChannelBase's p() reads (FtpClient gives its data channel its own p() with "_" and a number before the
	/// extension, SshServer each connection its p() + "_" + id), U(name) the UI culture that its k() reads (the FTP
	/// server's connection hands its k() to its data connection beside its other settings).
	/// </summary>
	internal partial class ConnectionBase : EmptyBytes
	{
		public System.Threading.Thread J;

		protected internal string logFile = "";

		protected internal string uiCulture = "";

		public ConnectionBase(object context) : base(context)
		{
		}

		public System.Threading.Thread g() { return J; }

		public void l(System.Threading.Thread thread) { J = thread; }

		public void E(string path) { logFile = path ?? ""; }

		public void U(string name) { uiCulture = name ?? ""; }

		/// <summary>The settings ("Name" reads, "Name=value" sets) go through each subclass's name for its handler in
		/// turn (XmppClient: ReadProperty, EncryptedEdiWriter and ConversionOptions: ReadOrWriteOption, TcpListenerBase and
		/// MllpClient: ConfigureParameter, LdapSession, ImapClient and TlsOptionsHandler: HandleOption, MailSession:
		/// HandleProperty, Pop3Client: GetSetting, SshTransport, MultipartMessage and AS2Receiver: GetOrSetOption, FtpClient:
		/// ApplySetting), each passing what it does not know to its base, and last to EmptyBytes.Qj (ChannelBase's chain,
		/// here for the message components).</summary>
		protected internal override string Qj(SettingRequest request) => ReadProperty(request);

		protected internal virtual string ReadProperty(SettingRequest request) => ReadOrWriteOption(request);

		protected internal virtual string ReadOrWriteOption(SettingRequest request) { return ConfigureParameter(request); }

		protected internal virtual string ConfigureParameter(SettingRequest request) { return HandleOption(request); }

		protected internal virtual string HandleOption(SettingRequest request) { return HandleProperty(request); }

		protected internal virtual string HandleProperty(SettingRequest request) { return GetSetting(request); }

		protected internal virtual string GetSetting(SettingRequest request) { return GetOrSetOption(request); }

		protected internal virtual string GetOrSetOption(SettingRequest request) { return ApplySetting(request); }

		protected internal virtual string ApplySetting(SettingRequest request) { return base.Qj(request); }

		private int logLevel;

		/// <summary>The log level (ChannelBase logs a line when its level reaches it; SshTransport, SshServer and
		/// EncryptedEdiWriter override GetLogLevel/SetLogLevel).</summary>
		public int getLogLevel() { return logLevel; }

		public void setLogLevel(int level) { logLevel = level; }

		public virtual int GetLogLevel() { return getLogLevel(); }

		public virtual void SetLogLevel(int level) { setLogLevel(level); }

		/// <summary>The error event yv under the subclasses' names in turn: ReportEvent (AS2Receiver tells its sink's
		/// OnError), OnError (ChannelBase raises it for a read or write error; EncryptedEdiWriter tells its error sink) and OnCode.</summary>
		public override void yv(int code, string message) { ReportEvent(code, message); }

		public virtual void ReportEvent(int code, string message) { OnError(code, message); }

		/// <summary>An error told as the error event, not thrown (AS2Receiver goes on to its MDN and response after it).</summary>
		public void FireError(System.Exception error)
		{
			EdiException e = error as EdiException ?? new EdiException(error);
			yv(e.n(), e.Message);
		}

		public virtual void OnError(int code, string description) { OnCode(code, description); }

		public virtual void OnCode(int code, string description) { }

		/// <summary>A TLS alert, raised by the subclass that reads it (TlsOptionsHandler tells its sink's OnAlert).</summary>
		public virtual void OnAlertReceived(int code, string description) { }

		/// <summary>Dispose under OcspStream's name ReleaseResources (it releases its own first).</summary>
		public override void Dispose(bool disposing) { ReleaseResources(disposing); }

		public virtual void ReleaseResources(bool disposing) { base.Dispose(disposing); }
	}
}
