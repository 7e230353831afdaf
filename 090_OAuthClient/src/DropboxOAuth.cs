/*
 * Configures OAuth for a Dropbox connection. The constructor fixes the token and authorize
 * endpoints and a built-in client pair. Prepare runs the base preparation first, and
 * ReleaseConnection copies four directory and impersonation properties onto the item.
 */
#nullable disable
namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  internal class DropboxOAuth : SharePointOAuthBase
  {
    public DropboxOAuth()
    {
      this.AccessTokenUrl = "https://www.dropbox.com/oauth2/token";
      this.AuthorizeUrl = "https://www.dropbox.com/oauth2/authorize";
      this.ClientId = "9LAbvTT+wbz2+spFQi4FXw==";
      this.ClientSecret = "Hx6R+rVzA2Q0IrruX0sXSa==";
    }

    public override void ReleaseConnection()
    {
      this.ApplyProperty("IncludeSubDirectories");
      this.ApplyProperty("ImpersonateUserMode");
      this.ApplyProperty("ImpersonateUserId");
      this.ApplyProperty("IncludeTeamResources");
    }

    public override void Prepare(MIRORELContext context,
      IDataConnection connection, MIRORELItem item)
    {
      base.Prepare(context, connection, item);
      // The product callback is turned on only for items that set IsEvdeFenApp.
      if (!StringUtil2.kd(item.GetAttr("IsEvdeFenApp"), false))
        return;
      this.UseEvdeFenCallback = true;
    }
  }
}
