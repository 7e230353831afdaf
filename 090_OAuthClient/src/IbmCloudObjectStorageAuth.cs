namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  /// <summary>
  /// IBM Cloud Object Storage authenticates with client credentials against the IBM IAM token
  /// endpoint.
  /// </summary>
  internal class IbmCloudObjectStorageAuth : SharePointOAuthBase
  {
    public override void HandleConnection(MIRORELContext context, IDataConnection connection, MIRORELItem item)
    {
      // The flow and token URL are set before the base handler runs, which reads them.
      this.Flow = SharePointOAuthBase.OAuthFlow.ClientCredentials;
      this.AccessTokenUrl = "https://iam.bluemix.net/identity/token";
      base.HandleConnection(context, connection, item);
    }

    public override void ReleaseConnection()
    {
      // The second argument marks ApiKey differently from the other properties.
      this.ApplyProperty("ApiKey", true);
      this.ApplyProperty("CloudObjectStorageCRN");
      this.ApplyProperty("Location");
      this.ApplyProperty("Region");
    }
  }
}
