namespace SqlFunctions
{
	// OperationBase's gt and UZ (added/knot/Knot.connect8.cs) under OAuthRefreshTokenAuthenticator's own names (connect8; out of the build with
	// the knot; one file for each implementer, so that the knot trial's file graph ties no two of them together).
	internal partial class OAuthRefreshTokenAuthenticator
	{
		public string gt() { return this.GetRedirectUrl(); }

		public void UZ(ConnectionProperties properties) { this.Authenticate(properties); }
	}
}
