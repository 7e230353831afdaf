namespace DataAccess
{
	// The listeners that the component wrappers of src/DataAccess.Wrappers.cs hand their events to, and the event
	// interfaces that the components call on their owner, with the members the calls name (no implementer is in the repo;
	// where no caller names a member the interface stays empty).

	/// <summary>Listener of ReceiverWrapper (the signature processor's events).</summary>
	internal interface ReceiverWrapperListener
	{
		void Y(int code, string message);
		void Y(long position, int offset, int length, bool[] result);
		void i(string message, bool value);
		void Y(string message);
	}

	/// <summary>Listener of LineFormatterWrapper.</summary>
	internal interface LineFormatterWrapperListener
	{
		void Y(int code, string message);
	}

	/// <summary>Listener of XmppAgentWrapper (the XMPP client's events).</summary>
	internal interface XmppAgentWrapperListener
	{
		void Y(int index);
		void Y(int code, string message);
		void Y(string host, int port, string message);
		void i(int code, string message);
		void Y(int direction, string sessionId, string fileName, bool done);
		void U(int code, string message);
		void Y(string xml, string id, string from, string type, bool[] handled);
		void Y(string id, string node, string domain, string resource, int type, string subject, string thread, string body, string html, string other);
		void q(int code, string message);
		void i(string node, string domain, string resource, int status, string description);
		void Y();
		void U(byte[] certificate, string subject, string issuer, string status, bool[] accept);
		void i(string message);
		void Y(int direction, string sessionId, string node, string domain, string resource, string[] fileName, string fileDate, long fileSize, bool[] accept);
		void i(string node, string domain, bool[] accept);
		void i();
		void Y(int direction, string sessionId, string fileName, long offset, int percent, byte[] data, bool[] cancel);
	}

	/// <summary>Listener of ChannelWrapper.</summary>
	internal interface ChannelWrapperListener
	{
		void Y(int code, bool[] flags);
		void Y(int count);
		void Y(string text, int code, int value, string detail, bool[] flags);
		void i(string[] items, bool[] flags);
		void Y(byte[] data, string name, long length, int code);
	}

	/// <summary>Listener of TransferWrapper.</summary>
	internal interface TransferWrapperListener
	{
		void Y(int code, bool[] flags);
		void Y(int count);
		void P(string text, int code, int value, string detail, bool[] flags);
		void i(string[] items, bool[] flags);
		void U(int code, string[] items);
		void t(byte[] data, string name, long length, int code);
	}

	/// <summary>Listener of StreamWrapper2.</summary>
	internal interface StreamWrapperListener
	{
		void t(byte[] data);
		void m(byte[] data);
		void t(int code, string message);
	}

	/// <summary>The events of the signature processor (SignatureProcessor calls them on its owner).</summary>
	internal interface SignatureListener
	{
		void vG(int state, string message);
		void vI(string message, bool value);
		void IG(string message);
		void tr(long position, int offset, int length, bool[] result);
	}

	/// <summary>
	/// The events of the XMPP client (XmppClient calls them on its owner): Lr buddy changed, tP connecting, Qr connected,
	/// Qv disconnected, sc ready, Qe error, Q message, Qu log line, XL iq, sL roster loaded, Xc presence,
	/// td subscription request, y file offer, W file data, NG end of a file transfer.
	/// </summary>
	internal interface IXmppEvents
	{
		void Lr(int index);
		void tP(string host, int port, string message);
		void Qr(int code, string message);
		void Qv(int code, string message);
		void sc();
		void Qe(int code, string message);
		void Q(string id, string node, string domain, string resource, int type, string subject, string thread, string body, string html, string other);
		void Qu(int level, string message);
		void XL(string xml, string id, string from, string type, bool[] handled);
		void sL();
		void Xc(string node, string domain, string resource, int status, string description);
		void td(string node, string domain, bool[] accept);
		void y(int direction, string sessionId, string node, string domain, string resource, string[] fileName, string fileDate, long fileSize, bool[] accept);
		void W(int direction, string sessionId, string fileName, long offset, int percent, byte[] data, bool[] cancel);
		void NG(int direction, string sessionId, string fileName, bool done);
	}

	/// <summary>Events of the line formatter component XmlEmitter (no caller names them).</summary>
	internal interface LineFormatterEvents
	{
	}

	/// <summary>Events of the key derivation settings PasswordSettings (no caller names them).</summary>
	internal interface PasswordListener
	{
	}

	/// <summary>Events of the channel component ChannelComponent (no caller names them).</summary>
	internal interface ChannelComponentEvents
	{
	}

	/// <summary>Events of the transfer component TransferComponent (no caller names them).</summary>
	internal interface TransferComponentEvents
	{
	}

	/// <summary>Events of the stream component StreamComponent (no caller names them).</summary>
	internal interface StreamComponentEvents
	{
	}

	/// <summary>The side of a channel or transfer wrapper that its component reports to (no caller names a member).</summary>
	internal interface WrapperComponentOwner
	{
	}

	/// <summary>The file service of the script operations ("file.service"): HttpFileSystem serves it over HTTP.</summary>
	internal interface IServiceLocator
	{
		System.IO.Stream OpenStream(string path, string mode, bool truncate);
		void MoveFile(string source, string destination);
		void DeleteFile(string path);
		void CreateDirectory(string path);
		string GetFileName(string path);
		long GetLastModified2(string path);
		System.IO.Stream OpenWriteStream(string path, string mode, bool truncate);
	}
}
