namespace OAuthClient
{
	/// <summary>
	/// The reader's names that only files out of the build call, one line each over its own members: ODataParser's Feed and
	/// Finish (a text in pieces, read once whole, then what is left read), ManagedIdentityTokenOperation's Parse(text) and
	/// SetXPath (with GetValue).
	/// </summary>
	internal partial class FormattedFileParser
	{
		public void Feed(string text) { this.c(text.ToCharArray(), 0, text.Length); }

		public void Finish()
		{
			string rest = this.tree.Flush();
			if (rest.Length > 0)
			{
				this.Parse(rest);
			}
		}

		public void Parse(string text) { this.E(text); this.x(); }

		public void SetXPath(string path) { this.OU(path); }
	}
}
