namespace OAuthClient
{
	/// <summary>
	/// XmlDocumentReader as the IXPathSource that XmlHandles hands to the XML DOM operations, its two slots under its own
	/// names (GetOverride LookupNamespace, MatchesPath MatchesSource, as JsonSource and DOMSearch's XPathReader name the
	/// same slots), and the selection through StreamClient's cursor: OU selects the element of a path (absolute, or
	/// relative to the one selected), dC gives the path selected ("/" before any).
	/// </summary>
	internal sealed partial class XmlDocumentReader
	{
		public string GetOverride(string path) { return this.LookupNamespace(path); }

		public bool MatchesPath(string uri) { return this.MatchesSource(uri); }

		public string dC() { return this.GetSender(); }

		public void OU(string path) { this.CursorSelect(path); }
	}
}
