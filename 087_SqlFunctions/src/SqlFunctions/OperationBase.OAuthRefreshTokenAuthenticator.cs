namespace SqlFunctions
{
	// OperationBase's gt and UZ (src/SqlFunctions/ShortNames.QueryPlan.cs) under OAuthRefreshTokenAuthenticator's own names
	// (one file for each implementer, so that no two of them share a file).
	internal partial class OAuthRefreshTokenAuthenticator
	{
		public string gt() { return this.GetRedirectUrl(); }

		public void UZ(ConnectionProperties properties) { this.Authenticate(properties); }
	}
}
