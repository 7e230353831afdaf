global using ProtocolSession = DataAccess.ChannelBase;
global using StreamTransform = DataAccess.Compressor;
global using TransferException = DataAccess.EdiException;

namespace DataAccess
{
	// ProtocolSession is ChannelBase (a global using alias): LocalFileUpload casts both its client and itself to it for M() (the
	// TLS session that E hands on) and f(bool), as FtpClient casts its data channel to ChannelBase and ConnectionBase.
	// StreamTransform is Compressor, DataConnection's MODE Z compressor: LocalFileUpload calls the same q(level), i, h and U.
	// TransferException is EdiException: the (code, message) error with the static J(exception) message.

	/// <summary>
	/// The FTP client's data channel base (LocalFileUpload), on TcpListenerBase as DataConnection, the server's data channel, is:
	/// it listens for the server's connection in active mode (Complete(true)) and connects out in passive mode (U). Its hooks
	/// are TcpListenerBase's and ChannelBase's under the names LocalFileUpload overrides: CanResume is HasFreeSlot (the same
	/// body as DataConnection's, !Wd()), HandleConnection is HandleAccepted, ReadLoop the connect result, OnFinished(code, text)
	/// the disconnect, ForwardError the error, ForwardStatus the state code, ForwardLog the message, OnError(Exception) the
	/// transfer's exception, OnStatus(int) the timeout (FtpClient's SetTimeout hands it on).
	/// </summary>
	internal abstract partial class TransferBase : TcpListenerBase
	{
		protected TransferBase(object lockObject) : base(lockObject) { }

		protected internal abstract bool CanResume();

		protected internal abstract bool HandleConnection(System.Net.Sockets.Socket socket);

		protected internal override bool HasFreeSlot() { return CanResume(); }

		protected internal override bool HandleAccepted(System.Net.Sockets.Socket socket) { return HandleConnection(socket); }

		// FtpClient's active mode: starts (true) or stops listening for the server's data connection
		public virtual void Complete(bool listen) { SetActive(listen); }

		// FtpClient's SetTimeout: the data channel's timeout in seconds
		public virtual void OnStatus(int timeout) { eL(timeout); }

		public override void OnConnectResult(int code, string description) { ReadLoop(code, description); }

		public virtual void ReadLoop(int code, string description) { }

		public override void OnDisconnected(int code, string description) { OnFinished(code, description); }

		public virtual void OnFinished(int code, string description) { }

		public override void OnError(int code, string description) { ForwardError(code, description); }

		public virtual void ForwardError(int code, string description) { }

		public override void OnStateChanged(int code) { ForwardStatus(code); }

		public virtual void ForwardStatus(int code) { }

		public override void OnMessage(string message) { ForwardLog(message); }

		public virtual void ForwardLog(string message) { }

		public override void OnException(System.Exception error) { OnError(error); }

		public virtual void OnError(System.Exception error) { }
	}
}
