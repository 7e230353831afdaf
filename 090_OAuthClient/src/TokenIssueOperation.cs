/*
 * Runs SamlAssertionBuilder and pushes one output item holding its access token, refresh token and
 * expiry.
 */
namespace OAuthClient
{
	internal class TokenIssueOperation : MelmeTro.MIRORELOperation
	{
		private readonly bool shortExpiry;
		public TokenIssueOperation(bool shortExpiry)
		{
			this.shortExpiry = shortExpiry;
		}
		public void Exec(MelmeTro.MIRORELContext context)
		{
			SamlAssertionBuilder builder = new SamlAssertionBuilder();
			string text = builder.Authenticate(context);
			context.GetOutputItem().SetAttr("oauthaccesstoken", text);
			context.GetOutputItem().SetAttr("oauthrefreshtoken", builder.GetRefreshToken());
			string text2 = builder.GetExpiresIn();
			// shortExpiry replaces the returned expiry with 300, whatever the server sent.
			if(this.shortExpiry)
			{
				text2 = "300";
			}
			context.GetOutputItem().SetAttr("expiresin", text2);
			context.PushItem();
		}
		public string Info()
		{
			return null;
		}
	}
}
