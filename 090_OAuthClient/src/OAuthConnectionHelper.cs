/*
 * Carries OAuth configuration from the active connection onto an operation's item and merges OAuth
 * parameters into settings. ApplyConnectionOAuthAttributes looks up the _connection item through
 * the language service. When one exists, it copies connection values into matching item
 * attributes, parses OAuthParams, derives the grant type and PKCE flag from the connection's
 * AuthScheme, and adds credentials for password grants. BuildAuthParams runs later, once
 * OAuthSettings exists. It folds the item's OAuthParam: attributes, the settings' token parameters
 * and the scope into one collection and stores it back on the settings.
 */
using System;
using System.Web;
using System.Data.Common;
using System.Data.CData;
using MelmeTro;
using MelmeTro.providers;
using OAuthClient;

namespace OAuthClient {
   internal class OAuthConnectionHelper {
      public static void ApplyConnectionOAuthAttributes(MIRORELContext context, MIRORELItem item) {
         MIRORELItem connection = ((MIRORELLanguageService) context.GetService("language.service")).GetItem("_connection");
         // With no connection item the method leaves the item untouched, so the calling operation
         // validates only the item's own values.
         if (connection != null) {
            // connectionobject is copied without any test, unlike the attributes that follow.
            item.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
            // Each copy below is gated on a test of the item's attribute and a test of the
            // connection's attribute, with the item's attribute tested first. Only OAuthVersion
            // has an else branch, which writes 1.0.
            if (StringUtil2.Tk(item.GetAttr("OAuthVersion")) && !StringUtil2.Tk(connection.GetAttr("OAuthVersion"))) item.SetAttr("OAuthVersion", connection.GetAttr("OAuthVersion"));
            else if (StringUtil2.Tk(item.GetAttr("OAuthVersion"))) item.SetAttr("OAuthVersion", "1.0");
            if (StringUtil2.Tk(item.GetAttr("OAuthAccessToken")) && !StringUtil2.Tk(connection.GetAttr("OAuthAccessToken"))) item.SetAttr("OAuthAccessToken", connection.GetAttr("OAuthAccessToken"));
            if (StringUtil2.Tk(item.GetAttr("OAuthRefreshToken")) && !StringUtil2.Tk(connection.GetAttr("OAuthRefreshToken"))) item.SetAttr("OAuthRefreshToken", connection.GetAttr("OAuthRefreshToken"));
            if (StringUtil2.Tk(item.GetAttr("OAuthAccessTokenSecret")) && !StringUtil2.Tk(connection.GetAttr("OAuthAccessTokenSecret"))) item.SetAttr("OAuthAccessTokenSecret", connection.GetAttr("OAuthAccessTokenSecret"));
            if (StringUtil2.Tk(item.GetAttr("OAuthClientId")) && !StringUtil2.Tk(connection.GetAttr("OAuthClientId"))) item.SetAttr("OAuthClientId", connection.GetAttr("OAuthClientId"));
            if (StringUtil2.Tk(item.GetAttr("OAuthClientSecret")) && !StringUtil2.Tk(connection.GetAttr("OAuthClientSecret"))) item.SetAttr("OAuthClientSecret", connection.GetAttr("OAuthClientSecret"));
            if (StringUtil2.Tk(item.GetAttr("CallbackUrl")) && !StringUtil2.Tk(connection.GetAttr("CallbackUrl"))) item.SetAttr("CallbackUrl", connection.GetAttr("CallbackUrl"));
            // Here the names differ: the item's IncludeCallbackURL takes the connection's
            // OAuthIncludeCallbackURL.
            if (StringUtil2.Tk(item.GetAttr("IncludeCallbackURL")) && !StringUtil2.Tk(connection.GetAttr("OAuthIncludeCallbackURL"))) item.SetAttr("IncludeCallbackURL", connection.GetAttr("OAuthIncludeCallbackURL"));
            if (StringUtil2.Tk(item.GetAttr("OAuthAuthorizationUrl")) && !StringUtil2.Tk(connection.GetAttr("OAuthAuthorizationUrl"))) item.SetAttr("OAuthAuthorizationUrl", connection.GetAttr("OAuthAuthorizationUrl"));
            if (StringUtil2.Tk(item.GetAttr("OAuthAccessTokenUrl")) && !StringUtil2.Tk(connection.GetAttr("OAuthAccessTokenUrl"))) item.SetAttr("OAuthAccessTokenUrl", connection.GetAttr("OAuthAccessTokenUrl"));
            if (StringUtil2.Tk(item.GetAttr("OAuthRefreshTokenUrl")) && !StringUtil2.Tk(connection.GetAttr("OAuthRefreshTokenUrl"))) item.SetAttr("OAuthRefreshTokenUrl", connection.GetAttr("OAuthRefreshTokenUrl"));
            if (StringUtil2.Tk(item.GetAttr("OAuthRequestTokenUrl")) && !StringUtil2.Tk(connection.GetAttr("OAuthRequestTokenUrl"))) item.SetAttr("OAuthRequestTokenUrl", connection.GetAttr("OAuthRequestTokenUrl"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTAudience")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTAudience"))) item.SetAttr("OAuthJWTAudience", connection.GetAttr("OAuthJWTAudience"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTIssuer")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTIssuer"))) item.SetAttr("OAuthJWTIssuer", connection.GetAttr("OAuthJWTIssuer"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTSubject")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTSubject"))) item.SetAttr("OAuthJWTSubject", connection.GetAttr("OAuthJWTSubject"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTValidityTime")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTValidityTime"))) item.SetAttr("OAuthJWTValidityTime", connection.GetAttr("OAuthJWTValidityTime"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTCert")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTCert"))) item.SetAttr("OAuthJWTCert", connection.GetAttr("OAuthJWTCert"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTCertType")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTCertType"))) item.SetAttr("OAuthJWTCertType", connection.GetAttr("OAuthJWTCertType"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTCertPassword")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTCertPassword"))) item.SetAttr("OAuthJWTCertPassword", connection.GetAttr("OAuthJWTCertPassword"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTCertSubject")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTCertSubject"))) item.SetAttr("OAuthJWTCertSubject", connection.GetAttr("OAuthJWTCertSubject"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTEncryption")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTEncryption"))) item.SetAttr("OAuthJWTEncryption", connection.GetAttr("OAuthJWTEncryption"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTHeaders")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTHeaders"))) item.SetAttr("OAuthJWTHeaders", connection.GetAttr("OAuthJWTHeaders"));
            if (StringUtil2.Tk(item.GetAttr("OAuthJWTEncryptionKey")) && !StringUtil2.Tk(connection.GetAttr("OAuthJWTEncryptionKey"))) item.SetAttr("OAuthJWTEncryptionKey", connection.GetAttr("OAuthJWTEncryptionKey"));
            if (StringUtil2.Tk(item.GetAttr("Scope")) && !StringUtil2.Tk(connection.GetAttr("Scope"))) item.SetAttr("Scope", connection.GetAttr("Scope"));
            if (StringUtil2.Tk(item.GetAttr("PKCEVerifier")) && !StringUtil2.Tk(connection.GetAttr("PKCEVerifier"))) item.SetAttr("PKCEVerifier", connection.GetAttr("PKCEVerifier"));

            // OAuthParams is handled as name=value pieces derived with a comma separator. Each
            // piece must contain = at a position other than its last character, or
            // MIRORELException is thrown. The name is the text before the first = and the value is
            // everything after it, so scope=read=all gives name scope and value read=all. A piece
            // starting with = passes with an empty name. Each pair lands in OAuthParam:name,
            // subject to the test on the item's existing attribute.
            if (!StringUtil2.Tk(connection.GetAttr("OAuthParams"))) {
               string[] parameters = StringUtil2.LN(connection.GetAttr("OAuthParams"), ",");
               for (int index = 0;
               index < parameters.Length;
               index++) {
                  if (parameters[index].IndexOf("=") == - 1 || parameters[index].IndexOf("=") == parameters[index].Length - 1) throw new MIRORELException("OAuthConnection", "Invalid OAuth parameter. Use the syntax paramname=value.");
                  string parameter = parameters[index];
                  string name = parameter.Substring(0, (0) + ((parameters[index].IndexOf("=")) - (0)));
                  string value = parameter.Substring(parameters[index].IndexOf("=") + 1, (parameters[index].Length) - (parameters[index].IndexOf("=") + 1));
                  if (StringUtil2.Tk(item.GetAttr("OAuthParam:" + name))) item.SetAttr("OAuthParam:" + name, value);
               }
            }

            string grantType, authScheme;
            grantType = item.GetAttr("GrantType");
            authScheme = connection.GetAttr("AuthScheme");
            // The AuthScheme test against AzureADPKCE and OAuthPKCE sets UsePKCE to true, which
            // the access-token operation reads.
            if (StringUtil2.ki(new string[] {"AzureADPKCE", "OAuthPKCE"}, authScheme)) item.SetAttr("UsePKCE", "true");
            // Under the test on the item's GrantType, the OAuthClient scheme gives CLIENT and
            // OAuthPassword gives PASSWORD. Otherwise the connection's OAuthGrantType is used
            // upper-cased, so refresh becomes REFRESH.
            if (StringUtil2.Tk(grantType)) {
               if (StringUtil2.kC(authScheme, "OAuthClient")) item.SetAttr("GrantType", "CLIENT");
               else if (StringUtil2.kC(authScheme, "OAuthPassword")) item.SetAttr("GrantType", "PASSWORD");
               else if (!StringUtil2.Tk(connection.GetAttr("OAuthGrantType"))) {
                  grantType = connection.GetAttr("OAuthGrantType");
                  item.SetAttr("GrantType", grantType.ToUpper());
               }
            }
            // GrantType is read again because the branch above may have rewritten it. Only the
            // password grant brings user and password over from the connection's User and
            // Password.
            grantType = item.GetAttr("GrantType");
            if (!StringUtil2.Tk(grantType) && StringHelper.i(grantType, "PASSWORD")) {
               if (StringUtil2.Tk(item.GetAttr("user")) && !StringUtil2.Tk(connection.GetAttr("User"))) item.SetAttr("user", connection.GetAttr("User"));
               if (StringUtil2.Tk(item.GetAttr("password")) && !StringUtil2.Tk(connection.GetAttr("Password"))) item.SetAttr("password", connection.GetAttr("Password"));
            }
            // otheroptions takes the connection's OAuthOptions. The StringUtil2.EL call runs last,
            // after every attribute above is set.
            if (StringUtil2.Tk(item.GetAttr("otheroptions")) && !StringUtil2.Tk(connection.GetAttr("OAuthOptions"))) item.SetAttr("otheroptions", connection.GetAttr("OAuthOptions"));
            StringUtil2.EL(item, connection);
         }
      }
      /// <summary>
      /// Starts from the collection built from the item's OAuthParam:* attributes and passes on
      /// each token parameter whose key that collection lacks. So an OAuthParam: attribute wins
      /// over a token parameter with the same key. The collection is created on demand.
      /// </summary>
      public static void BuildAuthParams(OAuthSettings settings, MIRORELItem item) {
         HeaderCollection tokenParams = settings.TokenParams();
         HeaderCollection authParams = StringUtil2.Ek(item, "OAuthParam:*");
         AttributeEnumerator keys = tokenParams.E();
         while (keys.nwb()) {
            if (authParams == null) authParams = new HeaderCollection();
            object key = keys.nwm();
            if (!authParams.ContainsKey(key)) authParams.t(key, tokenParams.k(key));
         }
         // The item's scope is added only when the merged collection has no scope key. If no
         // collection was produced and nothing was added, null is stored as the token parameters.
         string scope = item.GetAttr("scope");
         bool noScope = (authParams == null || !authParams.ContainsKey("scope"));
         if (!StringUtil2.Tk(scope) & noScope) {
            if (authParams == null) authParams = new HeaderCollection();
            authParams.t("scope", scope);
         }
         settings.TokenParams(authParams);
      }
   }
}
