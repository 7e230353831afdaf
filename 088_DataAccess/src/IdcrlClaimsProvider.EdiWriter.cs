namespace DataAccess
{
	// the parser's events (IEdiWriter: IdcrlClaimsProvider makes its XmlTextParser with itself as owner and reads the DOM, so
	// each event goes to one of its own empty Ignore* handlers of the same shape)
	internal sealed partial class IdcrlClaimsProvider
	{
		void IEdiWriter.vL(string text) { IgnoreLoginHint(text); }
		void IEdiWriter.vI(string text) { IgnoreRealm(text); }
		void IEdiWriter.XF(string uri, string localName, string qualifiedName, bool isEmpty) { IgnoreTemplate(uri, localName, qualifiedName, isEmpty); }
		void IEdiWriter.vs(string uri) { IgnoreCallback(uri); }
		void IEdiWriter.tB(string name, string[] values) { IgnoreList(name, values); }
		void IEdiWriter.vj(string text) { IgnoreDomain(text); }
		void IEdiWriter.vm(string text) { IgnoreSuffix(text); }
		void IEdiWriter.vG(string text) { IgnoreFlag(text); }
		void IEdiWriter.tK(string keyword, string text) { IgnorePair(keyword, text); }
		void IEdiWriter.Xm(string uri, string localName, string qualifiedName, bool isEmpty) { IgnoreExtended(uri, localName, qualifiedName, isEmpty); }
		void IEdiWriter.tt(string prefix, string uri) { IgnoreMapping(prefix, uri); }

		// 087's HttpClientCore.Get(url): GetSharePointOnlineCookie sends its request with it (no body, then reads the cookies);
		// ConnectionBase.U(string) is another member's name (the UI culture), hence new
		public new void U(string targetUrl) { SetUrl(targetUrl); eX(1); }
	}

	// the owner IdcrlClaimsProvider is made for (its constructor keeps its owner as one; nothing else of it is read)
	internal interface SsoContext
	{
	}
}
