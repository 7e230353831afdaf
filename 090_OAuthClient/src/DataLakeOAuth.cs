/*
 * Supplies Azure auth settings for a Data Lake resource. BuildItem extends the base item with
 * endpoint version 2.0, the callback flag and a scope chosen from the auth scheme, grant type,
 * scope input and authType; the getters return the resource, redirect value and authorization
 * endpoint.
 */
#nullable disable
namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  internal class DataLakeOAuth : AzureAuthBase
  {
    /// <summary>
    /// authType steers the scope choice in BuildItem; the operations pass AuthURL or AccessToken,
    /// and AdminAuthURL selects the .default scope.
    /// </summary>
    private string authType = "AuthURL";
    private readonly string redirectUrl = "VREHtfbbca+Lnl647zvAqSLHOhZQt8/x3L2uusAH0dNH3QmFhbAwMscvWzLJONg6";
    private readonly string authorizationEndpoint = "nfa+sgfZGLOvd0Big2cCFqoX8RKiZXO0yMCFXn75sd0zUVxIiH2P2yjrs0jSumuU";

    public DataLakeOAuth(string authType) => this.authType = authType;

    public override MIRORELItem BuildItem(MIRORELContext context)
    {
      MIRORELItem mirorelItem = base.BuildItem(context);
      IDataConnection connection = (IDataConnection) context.GetObject("connection");
      string connectionProperty = connection.GetConnectionProperty("oauthgranttype");
      mirorelItem.SetAttr("oauthendpointversion", "2.0");
      mirorelItem.SetAttr("useEvdeFenCallback", "true");
      // Service principal schemes and the CLIENT grant type get the .default scope regardless of
      // input. Otherwise a scope is set only when Tk holds for the scope input: .default for
      // AdminAuthURL, user_impersonation with offline_access for other types; if not, the item
      // keeps the scope the base set.
      if (StringUtil2.kC(connection.GetConnectionProperty("authscheme"), "AzureServicePrincipal") || StringUtil2.kC(connection.GetConnectionProperty("authscheme"), "AzureServicePrincipalCert") || StringUtil2.kC(connectionProperty, "CLIENT"))
        mirorelItem.SetAttr("scope", "https://datalake.azure.net//.default");
      else if (StringUtil2.Tk(context.GetInput("scope")) && StringUtil2.kC(this.authType, "AdminAuthURL"))
        mirorelItem.SetAttr("scope", "https://datalake.azure.net//.default");
      else if (StringUtil2.Tk(context.GetInput("scope")))
        mirorelItem.SetAttr("scope", "https://datalake.azure.net//user_impersonation offline_access");
      return mirorelItem;
    }

    public override string GetResource() => "https://datalake.azure.net/";

    public override string GetRedirectUrl() => this.redirectUrl;

    public override string GetAuthorizationEndpoint() => this.authorizationEndpoint;
  }
}
