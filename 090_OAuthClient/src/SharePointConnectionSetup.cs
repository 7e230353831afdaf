using MelmeTro;
using System;
using EvdeFen.Sql;

namespace OAuthClient
{

  // Provides some common methods used for communicating with Sharepoint.
  internal class SharePointConnectionSetup
  {
    // Validates connection properties and generates the connection info.
    public static void ApplyConnectionSettings(MIRORELContext context, MIRORELItem item, IConnection connection)
    {
      Boolean isSSOEnabled;
      Boolean promptForPass = false;

      // The site URL is the only connection property that is mandatory here; every other property
      // is copied only when set.
      if (!StringUtil2.Tk(connection.GetConnectionProperty("url")))
      {
        item.SetAttr("siteurl", connection.GetConnectionProperty("url"));
      }
      else
      {
        throw ResourceStrings.CreateException("SharePoint Exception", "The site URL cannot be empty.");
      }

      // Only set this value if the 'stsurl' on the item is null or empty.
      if (StringUtil2.Tk(item.GetAttr("stsurl")) && !StringUtil2.Tk(connection.GetConnectionProperty("stsurl")))
      {
        item.SetAttr("stsurl", connection.GetConnectionProperty("stsurl"));
      }

      // We might have an explicit value for username here, so let's check for it
      if (StringUtil2.Tk(item.GetAttr("user")) && !StringUtil2.Tk(connection.GetConnectionProperty("user")))
      {
        item.SetAttr("user", connection.GetConnectionProperty("user"));
      }

      if (!StringUtil2.Tk(connection.GetConnectionProperty("ssodomain")))
      {
        item.SetAttr("ssodomain", connection.GetConnectionProperty("ssodomain"));
      }

      //Check if we are using ADFS authentication and set item attribute 'UseSSO'
      isSSOEnabled = SharePointConnectionSetup.UsesSsoAuth(connection);
      // UseSSO is set on every call, as true or false, so later steps can read it without a null
      // check.
      item.SetAttr("UseSSO", StringUtil2.Tc(isSSOEnabled));


      // Prepare the authentication scheme for the connection
      if (!StringUtil2.Tk(connection.GetConnectionProperty("authscheme")))
      {
        // Comparison below is on the upper-cased value, so "oauth" and "OAuth" both reach the
        // OAuth branch.
        String authScheme = connection.GetConnectionProperty("authscheme").ToUpper();
        if (authScheme.Equals("OAUTH"))
        {
          throw ResourceStrings.CreateException("SharePoint Exception", "AuthScheme=OAuth is only supported on Sharepoint Online and when Schema=REST.");
        }
        else if (authScheme.Equals("KERBEROSDELEGATION"))
        {
          // KerberosDelegation is passed on under the scheme name PROPRIETARY rather than its own
          // name.
          authScheme = "PROPRIETARY";
        }
        item.SetAttr("authscheme", authScheme);
      }

      // Leave password <null> if the user has already logged in, otherwise use it
      if (!StringUtil2.Tk(item.GetAttr("password")))
      {
        promptForPass = true;
      }
      else if (!StringUtil2.Tk(connection.GetConnectionProperty("password")))
      {
        item.SetAttr("password", connection.GetConnectionProperty("password"));
        promptForPass = true;
      }

      // Any casing of "none" is normalised to the exact string NONE.
      if (StringUtil2.kC(item.GetAttr("authscheme"), "NONE"))
      {
        item.SetAttr("authscheme", "NONE");
      }

      if (!StringUtil2.Tk(connection.GetConnectionProperty("kerberosspn")))
      {
        item.SetAttr("kerberosspn", connection.GetConnectionProperty("kerberosspn"));
      }

      if (!StringUtil2.Tk(connection.GetConnectionProperty("accesstoken")))
      {
        item.SetAttr("accesstoken", connection.GetConnectionProperty("accesstoken"));
      }

      if (!StringUtil2.Tk(connection.GetConnectionProperty("oauthclientid")))
      {
        item.SetAttr("client_id", connection.GetConnectionProperty("oauthclientid"));
      }


      if (!StringUtil2.Tk(connection.GetConnectionProperty("oauthclientsecret")))
      {
        item.SetAttr("client_secret", connection.GetConnectionProperty("oauthclientsecret"));
      }

      if (!StringUtil2.Tk(connection.GetConnectionProperty("CallbackUrl")))
      {
        item.SetAttr("CallbackUrl", connection.GetConnectionProperty("CallbackUrl"));
      }

      // With no folder option given, RecursiveAll is the default.
      if (StringUtil2.Tk(connection.GetConnectionProperty("folderoption")))
      {
        item.SetAttr("folderoption", "RecursiveAll");
      }
      else
      {
        item.SetAttr("folderoption", connection.GetConnectionProperty("folderoption"));
      }

      // The flag is inverted: UseNTLMv1=true stores usentlmv2=false, and only when the property is
      // present.
      if (!StringUtil2.Tk(connection.GetConnectionProperty("usentlmv1")))
      {
        if (StringUtil2.kd(connection.GetConnectionProperty("usentlmv1"), false))
        {
          item.SetAttr("usentlmv2", "false");
        }
        else
        {
          item.SetAttr("usentlmv2", "true");
        }
      }

      if (!StringUtil2.Tk(connection.GetConnectionProperty("usedisplaynames")))
      {
        item.SetAttr("usedisplaynames", connection.GetConnectionProperty("usedisplaynames"));
      }

      if (!StringUtil2.Tk(connection.GetConnectionProperty("_subsite")))
      {
        item.SetAttr("_subsite", connection.GetConnectionProperty("_subsite"));
      }

      // Generic connection attributes are applied after the SharePoint-specific ones, so they may
      // overwrite values set above.
      ProviderUtilities.ApplyConnectionAttributes(item, connection);
      String userConnection = connection.GetConnectionProperty("_userconnection");

      if (!StringUtil2.Tk(userConnection))
      {
        item.SetAttr("ConnectionId", userConnection);
      }

      if (!StringUtil2.Tk(connection.GetConnectionProperty("isofflinetestrequest")))
      {
        item.SetAttr("isofflinetestrequest", connection.GetConnectionProperty("isofflinetestrequest"));
      }

      // Setting the edition and, if SharePoint online connection overriding AuthScheme and user/password
      if (!StringUtil2.Tk(connection.GetConnectionProperty("sharepointedition")))
      {
        String edition = connection.GetConnectionProperty("sharepointedition").ToLower();
        // Spaces are removed so that "SharePoint Online" and "sharepointonline" compare equal.
        edition = edition.Replace(" ", ""); //avoid blank spaces

        item.SetAttr("edition", edition);

        //if edition is sharePointOnline or Online OR sharepointonpremise but has ADFS or SSO enabled do...
        Boolean same = edition.Equals("sharepointonpremise") && (StringUtil2.kC(connection.GetConnectionProperty("authscheme"), "ADFS") || StringUtil2.kd(connection.GetConnectionProperty("usesso"), false));
        if (edition.Equals("sharepointonline") || edition.Equals("online") || same)
        {
          // The raw property is compared here, not the upper-cased one, so only exactly "NTLM" is
          // switched to BASIC.
          if (StringUtil2.Tk(connection.GetConnectionProperty("authscheme")) || connection.GetConnectionProperty("authscheme").Equals("NTLM"))
          {
            item.SetAttr("authscheme", "BASIC");
          }

          // They are required only if user has not supplied us an AuthCookie. The reason is that, if they have supplied us
          // an authCookie but do not match up with the user name and password, the server will deny them anyway
          if (StringUtil2.Tk(connection.GetConnectionProperty("authcookie")))
          {
            if (!isSSOEnabled)
            {
              // Without SSO, both a user and a password are needed; with SSO, credentials are left
              // to the SSO provider.
              if (StringUtil2.Tk(connection.GetConnectionProperty("user")) || !promptForPass)
              {
                throw ResourceStrings.CreateException("SharePoint Exception", "You must either set an auth cookie or specify a username and password to connect to SharePoint Online.");
              }
            }

            item.SetAttr("SSOLoginUrl", connection.GetConnectionProperty("SSOLoginUrl"));
            item.SetAttr("SSOProperties", connection.GetConnectionProperty("SSOProperties"));
            // The cookie is fetched or reused only when the caller supplied no auth cookie.
            ApplyCookieSettings(context, item, connection);
          }
        }
      }
    }

    /// <summary>
    /// Fetches a fresh cookie and persists it with its expiry, or reuses the persisted cookie when
    /// it is still valid.
    /// </summary>
    public static void ApplyCookieSettings(MIRORELContext context, MIRORELItem item, IConnection connection)
    {
      // "old" means the persisted cookie is missing or about to expire, so a new one must be
      // fetched.
      if (GetCookieSessionMode(context).Equals("old"))
      {
        SharePointAuthCookieOperation result = new SharePointAuthCookieOperation();
        result.FetchAuthCookie(context, item);
        try
        {
          item.SetAttr("cookies", result.AuthCookie);
          connection.SetConnectionProperty("_persist_authcookie", result.AuthCookie);
        }
        catch (System.Exception)
        {
          throw ResourceStrings.CreateException("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", "_persist_authcookie", result.AuthCookie);
        }
        try
        {
          item.SetAttr("expires", result.CookieExpires);
          connection.SetConnectionProperty("_persist_expires", result.CookieExpires);
        }
        catch (System.Exception)
        {
          throw ResourceStrings.CreateException("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", "_persist_expires", result.CookieExpires);
        }
      }
      else
      {
        item.SetAttr("cookies", connection.GetConnectionProperty("_persist_authcookie"));
      }
    }

    /// <summary>
    /// Returns "new" only when a persisted cookie expires more than 30 minutes from now; otherwise
    /// "old".
    /// </summary>
    public static String GetCookieSessionMode(MIRORELContext context)
    {
      IConnection connection = (IConnection)context.GetObject("connection");
      String result = "old";

      if (!StringUtil2.Tk(connection.GetConnectionProperty("_persist_expires")))
      {
        // The expiry is stored as minutes since 1970-01-01 UTC; a non-numeric value makes
        // long.Parse throw.
        long rExpires = long.Parse(connection.GetConnectionProperty("_persist_expires"));

        // Current time in minutes since the Unix epoch, for example about 28,900,000 for a moment
        // in 2025, in the same units as rExpires.
        long time = (long)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes;
        // If the authcookie will expire with the next 30 minutes get a new one
        // Otherwise use the previous cookie because it won't expire soon
        if (rExpires - time > 30)
        {
          result = "new";
        }
        else
        {
          //we have a persisted cookie but it has expired so we need to get a new one
          result = "old";
        }
      }

      return result;
    }

    /// <summary>
    /// Checks if the user has set authentication scheme to 'ADFS' or 'SSO' and then returns true or false. 
    /// </summary>
    /// <param name="connection"></param>
    /// <returns>Boolean isSSOEnabled</returns>
    public static Boolean UsesSsoAuth(IDataConnection connection)
    {
      String authScheme = connection.GetConnectionProperty("authscheme");

      // Any of the named SSO schemes (case-insensitive), or UseSSO=true, counts as SSO.
      Boolean isSSOEnabled = StringUtil2.kC(authScheme, "ADFS") || StringUtil2.kC(authScheme, "OneLogin") || StringUtil2.kC(authScheme, "OKTA") || StringUtil2.kC(authScheme, "PingFederate") || StringUtil2.kd(connection.GetConnectionProperty("usesso"), false);
      return isSSOEnabled;
    }
  }
}
