namespace DataAccess
{
	/// <summary>
	/// ConnectionBase (held by no part, ga11b): the component base between EmptyBytes and the connection components
	/// (ChannelBase and the message components MultipartMessage, SmimeMessageBuilder, OcspStream, ... derive from it).
	/// Its callers cast to it to reach what a subclass hides: J, the thread the component's events are bound to, is a
	/// field here where ChannelBase's J() throws the kept error (OftpSession2 and ImapClient call J() and read
	/// ((ConnectionBase)this).J), as SftpFileSystem casts to EmptyBytes for a(encoding) beside its ConnectionBase casts.
	/// While J is null (the start), events run on the thread that raises them (BufferedSocketConnection delivers on any
	/// thread then; FtpClient queues its events for J otherwise); g() reads it (SftpFileSystem does not wait for its action
	/// on that thread) and l(thread) sets it (ImapClient puts back the J it read before its IDLE).
	/// </summary>
	internal partial class ConnectionBase : EmptyBytes
	{
		public System.Threading.Thread J;

		public ConnectionBase(object context) : base(context)
		{
		}

		public System.Threading.Thread g() { return J; }

		public void l(System.Threading.Thread thread) { J = thread; }
	}
}
