namespace DataAccess
{
	/// <summary>
	/// What the OAuth flow (OAuthFlow.cs) keeps on the settings between its steps: the callback URL that the local
	/// listener actually took (set when the listener starts, read when the authorization URL is built), and the last
	/// token request's body, its answer and the token's lifetime in seconds (kept as they are set).
	/// </summary>
	partial class OAuthSettings
	{
		private string actualCallbackUrl = "";
		private string lastRequest;
		private string lastResponse;
		private int expiresIn = -1;

		public string ActualCallbackUrl() => actualCallbackUrl;
		public void SetActualCallbackUrl(string value) => actualCallbackUrl = value;
		public void SetLastRequest(string value) => lastRequest = value;
		public void SetLastResponse(string value) => lastResponse = value;
		public void SetExpiresIn(int value) => expiresIn = value;
	}
}
