namespace SqlFunctions
{
	/// <summary>
	/// An absolute URI cut into its parts (System.Uri): scheme (r, GetScheme), host (X), port (f) and whether it is the
	/// scheme's default (w), path (a, GetPath) and, for a file URI, the local file path (j; the path of other URIs).
	/// A text that is no absolute URI is refused (UriFormatException).
	/// </summary>
	internal sealed class ParsedUri
	{
		private readonly System.Uri uri;

		public ParsedUri(string text)
		{
			this.uri = new System.Uri(text, System.UriKind.Absolute);
		}

		public string r() { return this.uri.Scheme; }

		public string GetScheme() { return this.uri.Scheme; }

		public string X() { return this.uri.Host; }

		public int f() { return this.uri.Port; }

		public bool w() { return this.uri.IsDefaultPort; }

		public string a() { return this.uri.AbsolutePath; }

		public string GetPath() { return this.uri.AbsolutePath; }

		public string j() { return this.uri.LocalPath; }
	}
}
