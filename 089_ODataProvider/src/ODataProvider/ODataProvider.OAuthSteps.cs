/*
 * Commands for obtaining an OAuth access token and an authorization URL. Each operation
 * initializes from the stream context, then reads the connection's AuthScheme property and passes
 * it with "AzureAD" to StringUtil.TL. Depending on the result it either delegates to a step class
 * or falls back to the inherited GetOAuthAccessToken.
 */
using System;

namespace ODataProvider 
{
	internal  class AccessTokenStep : ServicePrincipalAuthenticator, CommandBase 
	{
		public void Execute(IStreamContext e)
		{
			base.Authenticate(e, new OAuth2RequestProvider("AccessToken"));
		}
	}
	internal  class AuthUrlStep : AzureAdOpenIdAuthenticator, CommandBase 
	{
		public void Execute(IStreamContext e)
		{
			base.Authenticate(e, new OAuth2RequestProvider("AuthURL"));
		}
	}
	internal  class AzureAdAuthOperation : OAuthRequestBuilder, CommandBase 
	{
  public string GetBody()
  {
   return "";
  }
		public void Execute(IStreamContext e)
		{
			base.Initialize(e);
			if (StringUtil.TL(this.Connection.GetConnectionProperty("AuthScheme"), "AzureAD"))
			{
				// The return keeps GetOAuthAccessToken from also running after the step.
				new AccessTokenStep().Execute(e);
				return;
			}
			base.GetOAuthAccessToken(e);
		}
		protected internal  override void ApplyExtraParameters()
		{
			// Override hook that passes an AccessTokenFetcher with the current Payload to
			// Session.LO.
			this.Session.LO(new AccessTokenFetcher(), this.Payload);
		}
	}
	internal  class AuthUrlOperation : OAuthRequestBuilder, CommandBase 
	{
  public string GetBody()
  {
   return "";
  }
		public void Execute(IStreamContext e)
		{
			base.Initialize(e);
			if (StringUtil.TL(this.Connection.GetConnectionProperty("AuthScheme"), "AzureAD"))
			{
				// The return ensures only one of the two paths runs.
				new AuthUrlStep().Execute(e);
				return;
			}
			base.GetOAuthAccessToken(e);
		}
		protected internal  override void ApplyExtraParameters()
		{
			// Same hook as the token operation, but with an OAuthAuthorizer instead of an
			// AccessTokenFetcher.
			this.Session.LO(new OAuthAuthorizer(), this.Payload);
		}
	}
}
