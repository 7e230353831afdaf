/*
 * Runs the Azure access-token step with a DataLakeOAuth set to AccessToken mode.
 */
namespace OAuthClient
{
  using MelmeTro;

  internal class DataLakeAccessTokenOperation : AzureAuthOperation, MIRORELOperation
  {
    public void Exec(MIRORELContext context)
    {
      this.ExecuteAuth(context, (AzureAuthBase) new DataLakeOAuth("AccessToken"));
    }
  }
}
