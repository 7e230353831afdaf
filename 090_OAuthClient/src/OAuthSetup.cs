/*
 * Prepares a request item for a connection that must name a ProjectId. It copies connection
 * attributes and applies OAuth 2 settings with a built-in client pair. When Tk holds for both the
 * client id and secret, callback_url is set to a fixed hosted address and the local callback
 * travels in state. The access token and SimpleUploadLimit are copied when Tk rejects them.
 */
#nullable disable
namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  internal class OAuthSetup
  {
    public static void ConfigureOAuth(MIRORELContext context, MIRORELItem item)
    {
      IConnection connection = (IConnection) context.GetObject("connection");
      ProviderUtilities.ApplyConnectionAttributes(item, (IDataConnection) connection);
      OAuthAttributes.ApplyOAuthV2Settings(connection, item, "efmrNBzUHTRlHhphAAhqKyo5XeUqRvzIgLCq8847ZLA1rFC7qdeCFn5/ip+t7NC1EtCl3YGHcKHgQjoMKD7OYof9FVknnL/D22EwSfPU3i3=", "Kc7+YliAmcg3rrox4/UqfTJR0rgUdqAa6WlwAl7VVNM=", (string) null);
      string clientId = connection.GetConnectionProperty("oauthclientid");
      string clientSecret = connection.GetConnectionProperty("oauthclientsecret");
      if (StringUtil2.Tk(clientId) && StringUtil2.Tk(clientSecret))
      {
        // The local callback comes from the item, then from the connection. If Tk still holds for
        // it, or it equals the bare loopback URL, the loopback default on port 33332 is used.
        string s = item.GetAttr("CallbackUrl");
        if (StringUtil2.Tk(s))
          s = connection.GetConnectionProperty("CallbackUrl");
        if (StringUtil2.Tk(s) || StringUtil2.kC("http://127.0.0.1/", s))
          s = "http://127.0.0.1:33332";
        item.SetAttr("callback_url", "https://oauth.vendor.example/oauth/");
        item.SetAttr("state", s);
      }
      // When Tk holds for ProjectId, an OAuthException is thrown through ValidationExceptions
      // after the OAuth attributes are already on the item.
      if (!StringUtil2.Tk(connection.GetConnectionProperty("ProjectId")))
        item.SetAttr("ProjectId", connection.GetConnectionProperty("ProjectId"));
      else
        throw ValidationExceptions.Create("OAuthException", "Connection property {0} is required", new object[1]
        {
          (object) "ProjectId"
        });
      if (!StringUtil2.Tk(connection.GetConnectionProperty("oauthaccesstoken")))
        item.SetAttr("oauthaccesstoken", connection.GetConnectionProperty("oauthaccesstoken"));
      if (StringUtil2.Tk(connection.GetConnectionProperty("SimpleUploadLimit")))
        return;
      item.SetAttr("SimpleUploadLimit", connection.GetConnectionProperty("SimpleUploadLimit"));
    }
  }
}
