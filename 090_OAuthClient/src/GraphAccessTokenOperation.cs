/*
 * Runs the Azure access-token step with a MicrosoftGraphOAuth set to AccessToken mode.
 */
namespace OAuthClient
{
  using MelmeTro;

  internal class GraphAccessTokenOperation : AzureAuthOperation, MIRORELOperation
  {
    public override void Exec(MIRORELContext context)
    {
      this.ExecuteAuth(context, (AzureAuthBase) new MicrosoftGraphOAuth("AccessToken"));
    }
  }
}
