namespace DataAccess
{
	// The component events of the wrappers in src/DataAccess.Wrappers.cs on the wrappers' own methods, one line each.
	// ConnectionWrapper lists the parser's events in alphabetical order of their names (characters, comment, end
	// element, end prefix, error, entity, whitespace, meta, PI, section, start element, start prefix: the argument
	// shapes of its list fit that order only); XmppAgentWrapper likewise (buddy, connected, connection status,
	// disconnected, end transfer, error, iq, message, trail, presence, ready, ..., start transfer, subscription, sync,
	// transfer), where the events with their own argument shapes show the order.

	internal partial class ConnectionWrapper
	{
		void IEdiWriter.vL(string text) => OnMessageA(text);
		void IEdiWriter.vI(string text) => OnMessageB(text);
		void IEdiWriter.XF(string uri, string localName, string qualifiedName, bool isEmpty) => OnFileReceived(uri, localName, qualifiedName, isEmpty);
		void IEdiWriter.vs(string uri) => OnMessageC(uri);
		void IEdiWriter.yv(int code, string message) => OnCodeReceived(code, message);
		void IEdiWriter.tB(string name, string[] values) => OnListReceived(name, values);
		void IEdiWriter.vj(string text) => OnMessageD(text);
		void IEdiWriter.vm(string text) => OnMessageE(text);
		void IEdiWriter.vG(string text) => OnMessageF(text);
		void IEdiWriter.tK(string keyword, string text) => OnPairReceived(keyword, text);
		void IEdiWriter.Xm(string uri, string localName, string qualifiedName, bool isEmpty) => OnFileSent(uri, localName, qualifiedName, isEmpty);
		void IEdiWriter.tt(string prefix, string uri) => OnPairSent(prefix, uri);

		// The names under which the response filters (DataAccess.PoolAndErrors.cs) and the OAuth client read a document: a setting,
		// input text, whether a path exists (then SetLabel selects it), an attribute and the text of the selected element.
		public string LC(string setting) => QueryValue(setting);
		public void Lk(string text) => Input(text);
		public bool La(string path) => HasPath(path);
		public string Li(string attribute) => GetAttribute(attribute);
		public string i() => GetDomText();
	}

	internal partial class ReceiverWrapper
	{
		void SignatureListener.vG(int state, string message) => OnItemA(state, message);
		void SignatureListener.vI(string message, bool value) => OnFlagReceived(message, value);
		void SignatureListener.IG(string message) => OnTextReceived(message);
		void SignatureListener.tr(long position, int offset, int length, bool[] result) => OnBlockReceived(position, offset, length, result);
	}

	internal partial class XmppAgentWrapper
	{
		void IXmppEvents.Lr(int index) => OnStatusA(index);
		void IXmppEvents.Qr(int code, string message) => OnStatusB(code, message);
		void IXmppEvents.tP(string host, int port, string message) => OnStatusC(host, port, message);
		void IXmppEvents.Qv(int code, string message) => OnStatusD(code, message);
		void IXmppEvents.NG(int direction, string sessionId, string fileName, bool done) => OnStatusE(direction, sessionId, fileName, done);
		void IXmppEvents.Qe(int code, string message) => OnStatusF(code, message);
		void IXmppEvents.XL(string xml, string id, string from, string type, bool[] handled) => OnStatusG(xml, id, from, type, handled);
		void IXmppEvents.Q(string id, string node, string domain, string resource, int type, string subject, string thread, string body, string html, string other) => OnStatusH(id, node, domain, resource, type, subject, thread, body, html, other);
		void IXmppEvents.Qu(int level, string message) => OnStatusI(level, message);
		void IXmppEvents.Xc(string node, string domain, string resource, int status, string description) => OnStatusJ(node, domain, resource, status, description);
		void IXmppEvents.sc() => OnStatusK();
		void IXmppEvents.y(int direction, string sessionId, string node, string domain, string resource, string[] fileName, string fileDate, long fileSize, bool[] accept) => OnStatusN(direction, sessionId, node, domain, resource, fileName, fileDate, fileSize, accept);
		void IXmppEvents.td(string node, string domain, bool[] accept) => OnStatusO(node, domain, accept);
		void IXmppEvents.sL() => OnStatusP();
		void IXmppEvents.W(int direction, string sessionId, string fileName, long offset, int percent, byte[] data, bool[] cancel) => OnStatusQ(direction, sessionId, fileName, offset, percent, data, cancel);
	}
}
