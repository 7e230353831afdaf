namespace OAuthClient
{
	/// <summary>
	/// XmlDocumentReader as the IXPathSource that XmlHandles hands to the XML DOM operations, its two slots under its own
	/// names (GetOverride LookupNamespace, MatchesPath MatchesSource, as JsonSource and DOMSearch's XPathReader name the
	/// same slots), and the selection: OU selects the element of an absolute path ("/a/b[2]/c", StreamClient.SetTitle),
	/// dC gives the path selected ("/" before any).
	/// </summary>
	internal sealed partial class XmlDocumentReader
	{
		private string selectedPath = "/";

		public string GetOverride(string path) { return this.LookupNamespace(path); }

		public bool MatchesPath(string uri) { return this.MatchesSource(uri); }

		public string dC() { return this.selectedPath; }

		public void OU(string path)
		{
			this.SetTitle(path);
			this.selectedPath = path;
		}
	}
}
