namespace DataAccess
{
	/// <summary>
	/// ChannelBase under the readable names of OftpSession and SecureServer, where their short-named twins
	/// OftpSession2 and TcpListenerBase call the engine at the same places: SetLastError/LastError/RaiseLastError are
	/// vQ/O/J (an action keeps its error in O and throws it once at its end), ClearBusy is us, DoEvents uA, GetSecureMode LP,
	/// SetDefaultPort WW, SetReadLength Wt, LengthOf EmptyBytes.k; SecureServer sends through a connection's sendString
	/// (text in the component's encoding), sendData and sendResponse (bytes as given) and closes it with abort.
	/// </summary>
	internal partial class ChannelBase
	{
		private bool suspended;

		public new void vQ(System.Exception error)
		{
			O = error == null ? null : error as EdiException ?? new EdiException(error);
		}

		public new void J()
		{
			EdiException error = O;
			if (error != null)
			{
				O = null;
				throw error;
			}
		}

		public EdiException LastError { get { return O; } }

		public void SetLastError(EdiException error) { vQ(error); }

		public void RaiseLastError() { J(); }

		public void ClearBusy() { us(); }

		/// <summary>Whether local streams close after a transfer (getAutoClose): XmppClient's file transfers flush both
		/// their streams with TryFlush(base.N) where StreamConnection closes a caller's stream only with auto-close on.</summary>
		public bool N { get { return getAutoClose(); } set { setAutoClose(value); } }

		public void DoEvents() { uA(); }

		public int GetSecureMode() { return LP(); }

		/// <summary>Whether the TLS start mode is automatic or implicit: SecureServer's SetActive asks inactive() where its
		/// twin TcpListenerBase's asks LP() == 1 || LP() == 0, before requiring a certificate.</summary>
		public bool inactive() { return LP() == 1 || LP() == 0; }

		/// <summary>The suspended flag, handed to the socket's flag of the same name (SecureServer keeps its own and copies
		/// it onto each connection; nothing here reads it).</summary>
		public virtual void setSuspended(bool value)
		{
			suspended = value;
			if (connection != null)
			{
				connection.SetSuspended(value);
			}
		}

		public virtual bool isSuspended() { return suspended; }

		public void SetDefaultPort(int port) { WW(port); }

		public void SetReadLength(int length) { Wt(length); }

		public int LengthOf(string text) { return k(text); }

		/// <summary>Sends data in the given mode (OftpSession sends its command packets with mode 1).</summary>
		public void SendBytes(byte[] data, int sendMode) { send(data, sendMode); }

		public void SendBytes(byte[] data) { WH(data); }

		public void sendString(string text) { WH(System.Text.Encoding.GetEncoding(LX()).GetBytes(text)); }

		public void sendData(byte[] data) { WH(data); }

		public void sendResponse(byte[] data) { WH(data); }

		/// <summary>Closes the connection (SecureServer's Disconnect(connectionID) calls abort(false)); the flag is read as U's wait.</summary>
		public void abort(bool wait) { U(false, wait); }

		/// <summary>The component's text encoding by name (SecureServer encodes SendEncodedText's text with getEncoding()).</summary>
		public string getEncoding() { return LX(); }

		public void setEncoding(string name) { a(name); }
	}

	internal partial class EmptyBytes
	{
		/// <summary>The length of a text, 0 for none (BucketFileSystem tests a path for k(path) == 0, StreamingXmlWriter feeds
		/// k(text) characters, OftpSession2 deletes its exchange file when k(name) > 0 where OftpSession tests LengthOf).</summary>
		public int k(string text) { return text == null ? 0 : text.Length; }
	}
}
