namespace DataAccess
{
	/// <summary>
	/// The settings' names that OAuthRedirectHandler calls while it reads the browser's callback, one line each over
	/// their own members, as 087's OAuthCallbackListener (SqlFunctions.OAuthCallback.cs) calls its OAuthContext at the same steps: l the
	/// name of the verifier parameter (GetCallbackParamName), mY the callback's query parameters (GetUrlParams), mq the grant
	/// type, o(token) the access token of an implicit grant (SetToken), xs its lifetime (SetExpiresIn). The error, its
	/// description and its URI (Nf, Np, NJ; 087's SetError, SetErrorDescription, SetErrorUri) are set but read by no one in
	/// 088, so nothing keeps them, as OAuthSettings.Flow.cs does with the token request's body and answer.
	/// </summary>
	partial class OAuthSettings
	{
		public string l() => GetVerifierParamName();
		public ColumnIndex mY() => GetUrlParams();
		public string mq() => GetGrantType();
		public void o(string value) => SetToken(value);
		public void xs(int value) => SetExpiresIn(value);
		public void Nf(string value) { }
		public void Np(string value) { }
		public void NJ(string value) { }
	}
}
