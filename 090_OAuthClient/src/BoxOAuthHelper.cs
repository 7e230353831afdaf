/*
 * Fills a request item with OAuth 2 settings for a Box connection. ConfigureBox takes the
 * connection from the context and delegates to ConfigureBoxItem. That method applies a default
 * client pair, copies selected properties the item lacks, sets the authorize and token endpoints,
 * and rewrites the two JSON key-store types into PEMKEY_BLOB with flags.
 */
#nullable disable
namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  internal class BoxOAuthHelper
  {
    private static readonly string defaultClientId = "xdop0Oqac3r4sqasdd0OnfGN3cy3erIw3YIWyWOB716qMRfVsG9X5tunq0uPofjU";
    private static readonly string defaultClientSecret = "X2bmUxqlnMx/VVK2XPcsr0pkzosCKa2Ew8NwIuO98WodQKrBwI5K0dirq7wSykpB";

    /// <summary>
    /// The private constructor leaves the static methods as the only way to use this helper.
    /// </summary>
    private BoxOAuthHelper()
    {
    }

    public static void ConfigureBox(MIRORELContext context, MIRORELItem item)
    {
      BoxOAuthHelper.ConfigureBoxItem((IDataConnection) context.GetObject("connection"), item);
    }

    public static void ConfigureBoxItem(IDataConnection connection, MIRORELItem item)
    {
      ProviderUtilities.ApplyConnectionAttributes(item, connection);
      // flag needs both the client id and the client secret properties to pass the Tk check; flag
      // or IsEvdeFenApp sets UseEvdeFenCallback. Both branches then apply the same default client
      // pair.
      bool flag = StringUtil2.Tk(connection.GetConnectionProperty("OAuthClientId")) && StringUtil2.Tk(connection.GetConnectionProperty("OAuthClientSecret"));
      if (StringUtil2.kd(item.GetAttr("IsEvdeFenApp"), false) || flag)
      {
        item.SetAttr("UseEvdeFenCallback", "true");
        OAuthAttributes.ApplyOAuthV2WithDefaultCallback(connection, item, BoxOAuthHelper.defaultClientId, BoxOAuthHelper.defaultClientSecret);
      }
      else
        OAuthAttributes.ApplyOAuthV2WithDefaultCallback(connection, item, BoxOAuthHelper.defaultClientId, BoxOAuthHelper.defaultClientSecret);
      foreach (string str1 in new string[6]
      {
        "OAuthAccessToken",
        "OAuthJWTSubjectType",
        "OAuthJWTPublicKeyId",
        "IncludeCustomFields",
        "ExposeCollectionViews",
        "ImpersonateUserMode"
      })
      {
        // Connection values fill gaps: flag2 is true when Tk rejects the item's attribute, flag3
        // when it rejects the property, and a copy happens only for !flag2 && flag3, so existing
        // item values win. OAuthAccessToken is stored under accesstoken.
        bool flag2 = !StringUtil2.Tk(item.GetAttr(str1));
        string str2 = connection.GetConnectionProperty(str1);
        bool flag3 = !StringUtil2.Tk(str2);
        if (!flag2 && flag3)
        {
          if (StringUtil2.kC(str1, "OAuthAccessToken"))
            item.SetAttr("accesstoken", str2);
          else
            item.SetAttr(str1, str2);
        }
      }
      item.SetAttr("authorize_url", "https://app.box.com/api/oauth2/authorize");
      item.SetAttr("access_token_url", "https://app.box.com/api/oauth2/token");
      // BOXJSON and BOXJSONBLOB both become PEMKEY_BLOB with is_jwt_json true, and is_blob records
      // which of the two it was; other values are left as they are.
      string attr = item.GetAttr("jwt_cert_store_type");
      if (StringUtil2.kC(attr, "BOXJSON"))
      {
        item.SetAttr("jwt_cert_store_type", "PEMKEY_BLOB");
        item.SetAttr("is_jwt_json", "true");
        item.SetAttr("is_blob", "false");
      }
      else
      {
        if (!StringUtil2.kC(attr, "BOXJSONBLOB"))
          return;
        item.SetAttr("jwt_cert_store_type", "PEMKEY_BLOB");
        item.SetAttr("is_jwt_json", "true");
        item.SetAttr("is_blob", "true");
      }
    }
  }
}
