/*
 * Runs the base grant flow with a handler that requests SAML2 tokens.
 */
namespace OAuthClient
{
	internal class SamlTokenOperation : OAuthGrantOperation, MelmeTro.MIRORELOperation
	{
		public override void Exec(MelmeTro.MIRORELContext context)
		{
			this.ExecuteWithAuth(context, new TokenRequestHandler());
		}
	}
}
