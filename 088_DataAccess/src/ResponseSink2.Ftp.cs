namespace DataAccess
{
	internal sealed partial class ResponseSink2
	{
		private string allowedClients = "*";

		// FtpServer's logon event (RaiseFileDownload(key, R(), h(), user, ...)): the client's address, as DataConnection's
		// HandleAccepted records it with vX
		public string R() { return GetRemoteHost(); }

		// DataConnection's HandleAccepted: takes the control connection's alternate address (cm) when this flag is set, where
		// LocalFileUpload asks its client's GetReusePiSslSession; on the server the TLS session reuse FtpServer sets (C)
		public bool U() { return IsSslReuseRequired(); }

		// FtpServer's CreateConnection hands each connection the server's AllowedClients
		public void nV(string clients) { allowedClients = clients ?? "*"; }

		// FtpServer's OnClosing sends the 220 greeting only when this is false: with implicit TLS (LP() 1) and no TLS yet the
		// greeting waits for the handshake
		public new bool k() { return LP() == 1 && !IsTlsActive(); }
	}

	internal sealed partial class FtpServer
	{
		// ResponseSink2's data-connection log line ("[DI] " + message): FtpServer's info log entry for that connection
		public void tu(string connectionId, string message) { LogInfo(connectionId, message); }
	}

	internal abstract partial class TcpListenerBase
	{
		// ResponseSink2's passive setup: the server's DI port range (GetDIPortRange) and its next port (GetNextPort)
		public void Y(string range) { SetPortRange(range); }

		public void g(int port) { SetBoundPort(port); }

		// DataConnection's hooks. QueueData: the data to send (DataConnection holds it until connected); the base sends it at once
		public virtual void QueueData(byte[] data) { if (data != null) { send(data, 0); } }

		// The end of a transfer, null when it completed; the base reports an error through OnException
		public virtual void OnFinished(EdiException error) { if (error != null) { OnException(error); } }

		// An error of the transfer; the base reports it as OnError(code, message)
		public virtual void OnException(System.Exception error) { if (error != null) { OnError(error is EdiException e ? e.n() : 0, error.Message); } }

		// Before a connection is started (DataConnection records its connecting state); the base keeps none
		protected internal virtual void MarkConnecting(object state) { }

		// A state code of the connection (DataConnection passes it to its session); the base keeps none
		public virtual void OnStateChanged(int code) { }
	}

	internal sealed partial class TcpSocket
	{
		// ImapClient sets it around its wait for a response, DataConnection at construction: the socket's blocking mode
		public void sv(bool blocking) { SetBlocking(blocking); }
	}

	internal partial class TempFile
	{
		// ResponseSink2's RNFR/RNTO: renames the file or folder to target's path; false when it fails
		public bool C(TempFile target)
		{
			try
			{
				if (System.IO.Directory.Exists(path)) { System.IO.Directory.Move(path, target.path); }
				else { System.IO.File.Move(path, target.path); }
				return true;
			}
			catch (System.Exception) { return false; }
		}
	}

	internal static partial class DictionaryUtil
	{
		// ResponseSink2's PASV reply when bound to 0.0.0.0: this host's first IPv4 address
		public static string M()
		{
			foreach (System.Net.IPAddress address in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
			{
				if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) { return address.ToString(); }
			}
			return "127.0.0.1";
		}
	}
}
