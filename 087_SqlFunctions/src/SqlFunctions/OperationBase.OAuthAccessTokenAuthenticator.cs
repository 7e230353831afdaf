namespace SqlFunctions
{
	// OperationBase's gt and UZ (src/SqlFunctions/ShortNames.QueryPlan.cs) under OAuthAccessTokenAuthenticator's own names
	// (one file for each implementer, so that no two of them share a file).
	internal partial class OAuthAccessTokenAuthenticator
	{
		public string gt() { return this.GetRedirectUrl(); }

		public void UZ(ConnectionProperties properties) { this.Authenticate(properties); }
	}
}
