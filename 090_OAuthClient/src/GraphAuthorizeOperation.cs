/*
 * Runs the grant step through ExecuteWithAuth with a MicrosoftGraphOAuth set to AuthURL mode.
 */
#nullable disable
namespace OAuthClient
{
  using MelmeTro;

  internal class GraphAuthorizeOperation : OAuthGrantOperation, MIRORELOperation
  {
    public override void Exec(MIRORELContext context)
    {
      this.ExecuteWithAuth(context, (AzureAuthBase) new MicrosoftGraphOAuth("AuthURL"));
    }
  }
}
