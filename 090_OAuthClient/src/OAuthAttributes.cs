/*
 * Fills a MIRORELItem with OAuth settings taken from its own attributes and from the connection's
 * properties, and in most steps copies a value only when the Tk check on it fails.
 * ApplyOAuthV1Settings and ApplyOAuthV2Settings set the version and token attributes, then hand
 * off to ApplyCommonOAuthSettings. That method resolves scope, callback URL and client credentials
 * and ends by calling ApplyJwtSettings, so one call to either version method runs the whole chain.
 * MapGoogleAttributes and BuildAuthorizationParams are separate renaming steps, and
 * BuildAuthorizationParams reads callback_url and refresh_token, which the chain writes. The only
 * writes back to the connection cache the embedded client credentials.
 */
using EvdeFen.Sql;

using MelmeTro;

namespace OAuthClient {
internal class OAuthAttributes {
  /// <summary>
  /// Public and not readonly, so assigning it changes what ApplyOAuthV2WithDefaultCallback passes
  /// on; that value is used only when neither the item nor the connection supplies CallbackUrl.
  /// </summary>
  public static string DefaultCallbackUrl = "http://localhost:33333";

  /// <summary>
  /// Each token is read from its plain property first, and from the _persist_ property when the Tk
  /// check on the first value passes; SetAttr runs for both whatever the fallback returns, unlike
  /// the V2 path, which may leave token unset.
  /// </summary>
  public static void ApplyOAuthV1Settings(IDataConnection connection, MIRORELItem item, string encryptedClientId, string encryptedClientSecret,
                       string redirectUri) {
    item.SetAttr("version", "1.0");
    string tokenSecret = connection.GetConnectionProperty("oauthaccesstokensecret");
    if (StringUtil2.Tk(tokenSecret)) {
      tokenSecret = connection.GetConnectionProperty("_persist_oauthaccesstokensecret");
    }
    item.SetAttr("token_secret", tokenSecret);
    string token = connection.GetConnectionProperty("oauthaccesstoken");
    if (StringUtil2.Tk(token)) {
      token = connection.GetConnectionProperty("_persist_oauthaccesstoken");
    }
    item.SetAttr("token", token);

    ApplyCommonOAuthSettings(connection, item, encryptedClientId, encryptedClientSecret, redirectUri);
  }

  public static void ApplyOAuthV2WithDefaultCallback(IDataConnection connection, MIRORELItem item, string encryptedClientId,
                       string encryptedClientSecret) {
    ApplyOAuthV2Settings(connection, item, encryptedClientId, encryptedClientSecret, DefaultCallbackUrl);
  }

  /// <summary>
  /// Item attributes win over connection properties: with OAuthAccessToken on the item, the
  /// connection's OAuthAccessToken is never read; when neither passes the checks, token and
  /// refresh_token are left as they were.
  /// </summary>
  public static void ApplyOAuthV2Settings(IDataConnection connection, MIRORELItem item, string encryptedClientId,
                       string encryptedClientSecret, string redirectUri) {
    if (!StringUtil2.Tk(item.GetAttr("OAuthAccessToken"))) {
      item.SetAttr("token", item.GetAttr("OAuthAccessToken"));
    } else if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthAccessToken"))) {
      item.SetAttr("token", connection.GetConnectionProperty("OAuthAccessToken"));
    }

    if (!StringUtil2.Tk(item.GetAttr("OAuthRefreshToken"))) {
      item.SetAttr("refresh_token", item.GetAttr("OAuthRefreshToken"));
    } else if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthRefreshToken"))) {
      item.SetAttr("refresh_token", connection.GetConnectionProperty("OAuthRefreshToken"));
    }

    item.SetAttr("version", "2.0");

    ApplyCommonOAuthSettings(connection, item, encryptedClientId, encryptedClientSecret, redirectUri);
  }

  public static void ApplyCommonOAuthSettings(IDataConnection connection, MIRORELItem item, string encryptedClientId, string encryptedClientSecret,
                       string redirectUri) {
    // Scope comes from the connection only when the item's own scope passes the Tk check, so a
    // scope already on the item is kept.
    if (StringUtil2.Tk(item.GetAttr("scope")) && !StringUtil2.Tk(connection.GetConnectionProperty("scope"))) {
      item.SetAttr("scope", connection.GetConnectionProperty("scope"));
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthLaunchBrowserCmd"))) {
      item.SetAttr("launch_browser_cmd", connection.GetConnectionProperty("OAuthLaunchBrowserCmd"));
    }

    // Callback precedence is the item's CallbackUrl, then the connection's CallbackUrl, then the
    // redirectUri argument.
    if (!StringUtil2.Tk(item.GetAttr("CallbackUrl")))
      item.SetAttr("callback_url", item.GetAttr("CallbackUrl"));
    else if (!StringUtil2.Tk(connection.GetConnectionProperty("CallbackUrl")))
      item.SetAttr("callback_url", connection.GetConnectionProperty("CallbackUrl"));
    else
      item.SetAttr("callback_url", redirectUri);

    // The block below runs only when the Tk check passes for both oauthclientid and
    // oauthclientsecret, so neither of these two writes has happened there; with only one
    // configured, the built-in credentials are not used.
    if (!StringUtil2.Tk(connection.GetConnectionProperty("oauthclientid"))) {
      item.SetAttr("client_id", connection.GetConnectionProperty("oauthclientid"));
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("oauthclientsecret"))) {
      item.SetAttr("client_secret", connection.GetConnectionProperty("oauthclientsecret"));
    }

    if (StringUtil2.Tk(connection.GetConnectionProperty("oauthclientid")) && StringUtil2.Tk(connection.GetConnectionProperty("oauthclientsecret"))) {
      // A CloudHub connection with no configured client id and secret rejects the built-in
      // credentials unless UseEvdeFenCallback passes the kd check; this runs before any
      // decryption.
      if (StringUtil2.kC(connection.GetConnectionProperty("EvdeFenApp"), "CloudHub") && !StringUtil2.kd(item.GetAttr("UseEvdeFenCallback"), false)) {
        throw new MIRORELException("OAuthException", "Custom OAuth credentials must be specified.");
      }

      string embeddedClientId = connection.GetConnectionProperty("_embedded_clientid");
      string embeddedClientSecret = connection.GetConnectionProperty("_embedded_clientsecret");
      byte[] key = new byte[] { 0, 0, 0, 0, 0, 0, 0 };
      string clientId = "";
      string clientSecret = "";
      // When encryptedClientId passes the Tk check, clientId and clientSecret keep their initial
      // values and are still written to the item below.
      if (!StringUtil2.Tk(encryptedClientId)) {
        // Decryption runs only when the cached _embedded_clientid passes the Tk check; the results
        // are stored on the connection so a later call on the same connection can take the else
        // branch and reuse them without decrypting.
        if (StringUtil2.Tk(embeddedClientId)) {
          try {
            clientId = StringUtil2.wq(CryptoHelper.DecryptFromString(StringUtil2.wq(key), encryptedClientId));
            // Without an encrypted secret, clientSecret keeps its initial value, and that value is
            // what gets cached.
            if (!StringUtil2.Tk(encryptedClientSecret)) {
              clientSecret = StringUtil2.wq(CryptoHelper.DecryptFromString(StringUtil2.wq(key), encryptedClientSecret));
            }
            connection.SetConnectionProperty("_embedded_clientid", clientId);
            connection.SetConnectionProperty("_embedded_clientsecret", clientSecret);
          } catch (System.Exception ex) {
            throw new MIRORELException("", StringUtil2.wZ(ex));
          }
        } else {
          clientId = embeddedClientId;
          clientSecret = embeddedClientSecret;
        }
      }

      item.SetAttr("client_id", clientId);
      item.SetAttr("client_secret", clientSecret);
      item.SetAttr("IsEvdeFenOAuth", "true");
      if (StringUtil2.kd(item.GetAttr("UseEvdeFenCallback"), false)) {
        // state must be copied before callback_url is overwritten; swapping these two lines would
        // lose the resolved callback URL.
        item.SetAttr("state", item.GetAttr("callback_url"));
        item.SetAttr("callback_url", "https://oauth.example/oauth/");
      }
    } else if (StringUtil2.kC(connection.GetConnectionProperty("EvdeFenApp"), "CloudHub")) {
      item.SetAttr("IsEvdeFenOAuth", "true");
      item.SetAttr("state", item.GetAttr("callback_url"));
      item.SetAttr("callback_url", "https://oauth.example/oauth/");
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("authscheme"))) {
      item.SetAttr("authscheme", connection.GetConnectionProperty("authscheme"));
    }

    // Runs last, so JWT attributes are set after the credential and callback attributes.
    ApplyJwtSettings(connection, item);
  }

  public static void ApplyJwtSettings(IDataConnection connection, MIRORELItem item) {
    if (!StringUtil2.Tk(connection.GetConnectionProperty("oauthusejwt"))) {
      item.SetAttr("oauth_use_jwt", connection.GetConnectionProperty("oauthusejwt"));
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthJWTIssuer"))) {
      item.SetAttr("jwt_issuer", connection.GetConnectionProperty("OAuthJWTIssuer"));
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthJWTSubject"))) {
      item.SetAttr("jwt_subject", connection.GetConnectionProperty("OAuthJWTSubject"));
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthJWTValidityTime"))) {
      item.SetAttr("jwt_validity_time", connection.GetConnectionProperty("OAuthJWTValidityTime"));
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthJWTCertType"))) {
      item.SetAttr("jwt_cert_store_type", connection.GetConnectionProperty("OAuthJWTCertType"));
    }

    string certStore = connection.GetConnectionProperty("OAuthJWTCert");
    if (!StringUtil2.Tk(certStore)) {
      item.SetAttr("jwt_cert_store", certStore);
    }

    string authScheme = connection.GetConnectionProperty("authscheme");
    // && binds tighter than ||: an authscheme passing the OAuthJWT check is enough, while one
    // passing the auto check also needs certStore to fail the Tk check; this branch overrides any
    // oauth_use_jwt copied above.
    if (StringUtil2.kC(authScheme, "OAuthJWT") || StringUtil2.kC(authScheme, "auto") && !StringUtil2.Tk(certStore)) {
      item.SetAttr("oauth_use_jwt", "true");
      item.SetAttr("oauth_use_jwt_cert_store", "true");
    } else if (StringUtil2.kC(authScheme, "AzureServicePrincipalCert") ||
               StringUtil2.kC(authScheme, "AzureServicePrincipal") && !StringUtil2.Tk(certStore)) {
      item.SetAttr("oauth_use_jwt_cert_store", "true");
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthJWTCertPassword"))) {
      item.SetAttr("jwt_cert_store_password", connection.GetConnectionProperty("OAuthJWTCertPassword"));
    }

    if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthJWTCertSubject"))) {
      item.SetAttr("jwt_cert_subject", connection.GetConnectionProperty("OAuthJWTCertSubject"));
    }
  }

  /// <summary>
  /// Copies the lowercase attributes to the names ApplyOAuthV2Settings reads, so it has to run
  /// before that method for the tokens to reach token and refresh_token; each copy is followed by
  /// ClearAttrs with the ggl:-prefixed name.
  /// </summary>
  public static void MapGoogleAttributes(MIRORELItem item) {
    if (!StringUtil2.Tk(item.GetAttr("authtoken"))) {
      item.SetAttr("OAuthAccessToken", item.GetAttr("authtoken"));
      item.ClearAttrs("ggl:authtoken");
    }

    if (!StringUtil2.Tk(item.GetAttr("refresh_token"))) {
      item.SetAttr("OAuthRefreshToken", item.GetAttr("refresh_token"));
      item.ClearAttrs("ggl:refresh_token");
    }

    if (!StringUtil2.Tk(item.GetAttr("expires_in"))) {
      item.SetAttr("ExpiresIn", item.GetAttr("expires_in"));
      item.ClearAttrs("ggl:expires_in");
    }

    if (!StringUtil2.Tk(item.GetAttr("url"))) {
      item.SetAttr("URL", item.GetAttr("url"));
      item.ClearAttrs("ggl:url");
    }
  }

  /// <summary>
  /// Maps user-facing attribute names to request parameter names; run after
  /// ApplyCommonOAuthSettings, redirect_uri takes the resolved callback_url in preference to
  /// CallbackURL.
  /// </summary>
  public static void BuildAuthorizationParams(MIRORELItem item) {
    if (!StringUtil2.Tk(item.GetAttr("AuthMode"))) {
      // Values are upper-cased, e.g. AuthMode "app" becomes authmode "APP".
      item.SetAttr("authmode", item.GetAttr("AuthMode").ToUpper());
    }

    if (!StringUtil2.Tk(item.GetAttr("Scope"))) {
      item.SetAttr("scope", item.GetAttr("Scope"));
    }

    if (!StringUtil2.Tk(item.GetAttr("callback_url"))) {
      item.SetAttr("redirect_uri", item.GetAttr("callback_url"));
    } else if (!StringUtil2.Tk(item.GetAttr("CallbackURL"))) {
      item.SetAttr("redirect_uri", item.GetAttr("CallbackURL"));
    }

    if (!StringUtil2.Tk(item.GetAttr("Prompt"))) {
      item.SetAttr("prompt", item.GetAttr("Prompt").ToUpper());
    }

    if (!StringUtil2.Tk(item.GetAttr("ResponseType"))) {
      item.SetAttr("response_type", item.GetAttr("ResponseType").ToUpper());
    }

    if (!StringUtil2.Tk(item.GetAttr("AccessType"))) {
      item.SetAttr("access_type", item.GetAttr("AccessType").ToUpper());
    }

    // Reads the authmode written above, so this must stay after it; when the check against APP
    // holds, OFFLINE replaces any access_type copied from AccessType.
    if (!StringUtil2.Tk(item.GetAttr("authmode")) && StringHelper.i(item.GetAttr("authmode"), "APP")) {
      item.SetAttr("access_type", "OFFLINE");
    }

    // refresh_token, which ApplyOAuthV2Settings may have set, is preferred over OAuthRefreshToken.
    if (!StringUtil2.Tk(item.GetAttr("refresh_token"))) {
      item.SetAttr("refreshToken", item.GetAttr("refresh_token"));
    } else if (!StringUtil2.Tk(item.GetAttr("OAuthRefreshToken"))) {
      item.SetAttr("refreshToken", item.GetAttr("OAuthRefreshToken"));
    }

    // Verifier is passed on under the request name code.
    if (!StringUtil2.Tk(item.GetAttr("Verifier"))) {
      item.SetAttr("code", item.GetAttr("Verifier"));
    }
  }
}
}
