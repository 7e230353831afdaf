/*
 * Runs the grant step through ExecuteWithAuth with a DataLakeOAuth set to AuthURL mode.
 */
#nullable disable
namespace OAuthClient
{
  using MelmeTro;

  internal class DataLakeAuthOperation : OAuthGrantOperation, MIRORELOperation
  {
    public void Exec(MIRORELContext context)
    {
      this.ExecuteWithAuth(context, (AzureAuthBase) new DataLakeOAuth("AuthURL"));
    }
  }
}
