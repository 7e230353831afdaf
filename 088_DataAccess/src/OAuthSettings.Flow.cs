namespace DataAccess
{
	/// <summary>
	/// What the OAuth flow (OAuthFlow.cs) keeps on the settings between its steps: the callback URL that the local
	/// listener actually took (set when the listener starts, read when the authorization URL is built); the last token
	/// request's body, its answer and the token's lifetime in seconds are set but read by no one, so nothing keeps them.
	/// </summary>
	partial class OAuthSettings
	{
		private string actualCallbackUrl = "";

		public string ActualCallbackUrl() => actualCallbackUrl;
		public void SetActualCallbackUrl(string value) => actualCallbackUrl = value;
		public void SetLastRequest(string value) { }
		public void SetLastResponse(string value) { }
		public void SetExpiresIn(int value) { }
	}
}
