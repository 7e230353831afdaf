/*
 * Adds the SAML2 requested_token_type to the token request and reads the resource from the
 * context's Resource input.
 */
namespace OAuthClient
{
	internal class TokenRequestHandler : AzureAuthBase
	{
		private MelmeTro.MIRORELContext context;
		public override MelmeTro.MIRORELItem BuildItem(MelmeTro.MIRORELContext context)
		{
			this.context = context;
			MelmeTro.MIRORELItem item = base.BuildItem(context);
			item.SetAttr("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
			return item;
		}
		public override string GetResource()
		{
			string result;
			try
			{
				// Uses the context saved by BuildItem, so BuildItem must run first; a
				// MIRORELException yields null.
				result = this.context.GetInput("Resource");
				return result;
			}
			catch(MelmeTro.MIRORELException)
			{
			}
			result = null;
			return result;
		}
	}
}
