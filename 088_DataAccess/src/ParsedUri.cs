namespace DataAccess
{
	/// <summary>
	/// An absolute URI cut into its parts (System.Uri), as 087's ParsedUri: the OAuth flow reads the scheme of the
	/// authorization URL before it opens a browser on it (only http and https are taken). A text that is no absolute URI
	/// is refused (UriFormatException), which the flow reports as an invalid URL.
	/// </summary>
	internal sealed partial class ParsedUri
	{
		private readonly System.Uri uri;

		public ParsedUri(string text)
		{
			this.uri = new System.Uri(text, System.UriKind.Absolute);
		}

		public string GetScheme() { return this.uri.Scheme; }
	}
}
