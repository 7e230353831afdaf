namespace DataAccess
{
	// The events of ImapClient (its owner implements them), with the arguments ImapClient raises them
	// (090's ImapClient raises the same set on its eventSink, which no part declares; the callers settle the types)
	internal interface ImapListener
	{
		// a response line received, and a flag the listener may set (090's OnLineReceived: we)
		void BG(string line, bool[] cancel);
		// progress: direction, percent, message (090's OnProgress: bp)
		void yG(string direction, int percent, string message);
		// a transfer starts (090's OnMessageStart: sy)
		void cQ(int direction);
		// a transfer ends (090's OnMessageEnd: sw)
		void cH(int direction);
		// a mailbox info line or header: field and value (090's OnStatusText: wC)
		void BL(string field, string value);
		// a line sent or received: type and text (090's LogTrace: wp)
		void Bs(int type, string message);
		// a mailbox's access rights: mailbox, user, rights (090's OnFolderItem: bI)
		void yI(string mailboxName, string user, string rights);
		// a mailbox listed: flags, separator, name (090's OnFolderFound: be)
		void ym(string flags, string separator, string name);
		// a message listed: number, subject, date, from, flags, size (090's OnMessageFound: I)
		void m(string number, string subject, string date, string from, string flags, long size);
		// a message part: id, size, type, file name, encoding, parameters, parent type, content id, disposition (090's OnMessagePart: m)
		void N(string part, long size, string type, string fileName, string encoding, string parameters, string parentType, string contentId, string disposition);
		// message data: part (0 headers, 1 body), offset, percent done, text (090's OnBodyChunk: mL)
		void NH(int mode, int offset, int percent, string text);
	}

	internal partial class ChannelBase
	{
		// ImapClient's capability check after connecting (090's ImapClient: CheckCapabilities); the base checks nothing
		public virtual void VerifyCapabilities() { }

		// ImapClient's override gives 0 (090's ImapClient: GetIdleTimeout, 0); nothing calls it, the base gives 0 too
		protected internal virtual int GetPendingBytes() { return 0; }
	}
}
