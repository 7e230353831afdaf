/*
 * Runs the access-token step of an OAuth exchange and reports the resulting tokens as outputs. It
 * prepares a working item from the input item and lets OAuthConnectionHelper fill gaps from the
 * active connection. It then validates and defaults the OAuth, proxy and firewall attributes and
 * turns the item into an OAuthSettings object. The settings take tokens or a verifier from the
 * inputs, merged parameters from BuildAuthParams and grant-specific adjustments before
 * OAuthSignatureBuilder performs the request. The token, the secret and every token parameter are
 * written to the context outputs, and the item is pushed.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Data.Common;
using System.Data.CData;
using System.Reflection;
using MelmeTro;
using MelmeTro.providers;
using OAuthClient;

namespace OAuthClient {
   internal class GetAccessTokenOperation : MIRORELOperation {
      public string Info() { return ""; }
      public void Exec(MIRORELContext context) {
         MIRORELItem item = context.CreateItem();
         StringUtil2.Ji(context.GetInputItem(), item, false);
         // Connection values are applied before any validation below, so attributes inherited from
         // the connection are checked by the same rules as those given directly.
         OAuthConnectionHelper.ApplyConnectionOAuthAttributes(context, item);
         // Attributes in this run are checked against fixed word lists, and a mismatch throws
         // TimeParseException. For SignMethod, proxy_auto, proxy_authscheme, proxy_ssltype and
         // firewall_type, a default written by the first branch bypasses the list check in the
         // else branch.
         if (!StringUtil2.Tk(item.GetAttr("OAuthVersion")) && !StringUtil2.kC(item.GetAttr("OAuthVersion"), "1.0") && !StringUtil2.kC(item.GetAttr("OAuthVersion"), "2.0")) throw new TimeParseException("OAuthVersion should be set to one of these values: 1.0,2.0");
         if (StringUtil2.Tk(item.GetAttr("SignMethod"))) item.SetAttr("SignMethod", "HMAC-SHA1");
         else if (!StringUtil2.Tk(item.GetAttr("SignMethod")) && !StringUtil2.kC(item.GetAttr("SignMethod"), "HMAC-SHA1") && !StringUtil2.kC(item.GetAttr("SignMethod"), "HMAC-SHA256") && !StringUtil2.kC(item.GetAttr("SignMethod"), "RSA-SHA1") && !StringUtil2.kC(item.GetAttr("SignMethod"), "PLAINTEXT")) throw new TimeParseException("SignMethod should be set to one of these values: HMAC-SHA1,PLAINTEXT");
         if (!StringUtil2.Tk(item.GetAttr("GrantType")) && !StringUtil2.kC(item.GetAttr("GrantType"), "CODE") && !StringUtil2.kC(item.GetAttr("GrantType"), "PASSWORD") && !StringUtil2.kC(item.GetAttr("GrantType"), "CLIENT") && !StringUtil2.kC(item.GetAttr("GrantType"), "REFRESH") && !StringUtil2.kC(item.GetAttr("GrantType"), "SAML_1")) throw new TimeParseException("GrantType should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH, SAML_1");
         if (StringUtil2.Tk(item.GetAttr("timeout"))) item.SetAttr("timeout", "60");
         if (StringUtil2.Tk(item.GetAttr("proxy_auto"))) item.SetAttr("proxy_auto", "FALSE");
         else if (!StringUtil2.Tk(item.GetAttr("proxy_auto")) && !StringUtil2.kC(item.GetAttr("proxy_auto"), "TRUE") && !StringUtil2.kC(item.GetAttr("proxy_auto"), "FALSE")) throw new TimeParseException("proxy_auto should be set to one of these values: TRUE,FALSE");
         if (StringUtil2.Tk(item.GetAttr("proxy_authscheme"))) item.SetAttr("proxy_authscheme", "BASIC");
         else if (!StringUtil2.Tk(item.GetAttr("proxy_authscheme")) && !StringUtil2.kC(item.GetAttr("proxy_authscheme"), "BASIC") && !StringUtil2.kC(item.GetAttr("proxy_authscheme"), "DIGEST") && !StringUtil2.kC(item.GetAttr("proxy_authscheme"), "PROPRIETARY") && !StringUtil2.kC(item.GetAttr("proxy_authscheme"), "NONE") && !StringUtil2.kC(item.GetAttr("proxy_authscheme"), "NTLM") && !StringUtil2.kC(item.GetAttr("proxy_authscheme"), "NEGOTIATE")) throw new TimeParseException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
         if (StringUtil2.Tk(item.GetAttr("proxy_ssltype"))) item.SetAttr("proxy_ssltype", "AUTO");
         else if (!StringUtil2.Tk(item.GetAttr("proxy_ssltype")) && !StringUtil2.kC(item.GetAttr("proxy_ssltype"), "AUTO") && !StringUtil2.kC(item.GetAttr("proxy_ssltype"), "ALWAYS") && !StringUtil2.kC(item.GetAttr("proxy_ssltype"), "NEVER") && !StringUtil2.kC(item.GetAttr("proxy_ssltype"), "TUNNEL")) throw new TimeParseException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
         if (StringUtil2.Tk(item.GetAttr("firewall_type"))) item.SetAttr("firewall_type", "NONE");
         else if (!StringUtil2.Tk(item.GetAttr("firewall_type")) && !StringUtil2.kC(item.GetAttr("firewall_type"), "NONE") && !StringUtil2.kC(item.GetAttr("firewall_type"), "TUNNEL") && !StringUtil2.kC(item.GetAttr("firewall_type"), "SOCKS4") && !StringUtil2.kC(item.GetAttr("firewall_type"), "SOCKS5")) throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
         if (StringUtil2.Tk(item.GetAttr("granttype"))) item.SetAttr("granttype", "CODE");
         // These two OAuthSignatureBuilder calls run only after all defaults are in place. The
         // second call's result chooses the request path near the end of Exec.
         OAuthSignatureBuilder.k(item);
         bool useSignedRequest = OAuthSignatureBuilder.u(item);
         // OAuthAccessTokenUrl is checked only here, after the connection has had the chance to
         // supply it.
         if (StringUtil2.Tk(item.GetAttr("OAuthAccessTokenUrl"))) throw new TimeParseException("The attribute OAuthAccessTokenUrl is required by GetAccessToken.");
         OAuthSettings settings = OAuthSettings.CreateFromItem(item);
         // Inputs authtoken, authkey and oauthverifier feed Token, TokenSecret and Verifier, each
         // gated on a test of the settings value and a test of the input.
         if (StringUtil2.Tk(settings.Token()) && !StringUtil2.Tk(context.GetInput("authtoken"))) settings.Token(context.GetInput("authtoken"));
         if (StringUtil2.Tk(settings.TokenSecret()) && !StringUtil2.Tk(context.GetInput("authkey"))) settings.TokenSecret(context.GetInput("authkey"));
         if (StringUtil2.Tk(settings.Verifier()) && !StringUtil2.Tk(context.GetInput("oauthverifier"))) settings.Verifier(context.GetInput("oauthverifier"));
         settings.Context(context);
         // BuildAuthParams must run before the request, because the token parameters it stores are
         // read back into outputs at the end.
         OAuthConnectionHelper.BuildAuthParams(settings, item);
         string grantType = settings.GrantType();
         // For the client grant, when the tests on User and OtherOptions pass, OtherOptions is set
         // to useBasicAuthToGetToken.
         if (StringHelper.i(grantType, "client") && StringUtil2.Tk(settings.User()) && StringUtil2.Tk(settings.OtherOptions())) settings.OtherOptions("useBasicAuthToGetToken");
         // A refresh grant sends its request to the URL derived from OAuthRefreshTokenURL and the
         // current access-token URL.
         if (StringUtil2.kC(grantType, "refresh")) {
            string refreshUrl = StringUtil2.kq(item.GetAttr("OAuthRefreshTokenURL"), settings.AccessTokenUrl());
            settings.AccessTokenUrl(refreshUrl);
         }
         string authMode;
         // The mode is upper-cased, so web and Web both select the WEB branch below.
         authMode = StringUtil2.kq(context.GetInput("AuthMode"), "APP").ToUpper();
         // PKCE is skipped for refresh grants. In WEB mode the PKCEVerifier must pass its test or
         // the call throws; in other modes the verifier goes to ExtraData only when it passes the
         // test.
         if (StringUtil2.kd(item.GetAttr("UsePKCE"), false) && !StringUtil2.kC(grantType, "refresh")) {
            settings.IsActive(true);
            string verifier = item.GetAttr("PKCEVerifier");
            if (authMode.Equals("WEB")) {
               if (StringUtil2.Tk(verifier)) throw new TimeParseException("PKCEVerifier is required when getting access tokens with UsePKCE=true");
               settings.ExtraData(verifier);
            }
            else if (!StringUtil2.Tk(verifier)) settings.ExtraData(verifier);
         }
         // There are three request paths. The signed-request path comes first. APP mode for grants
         // other than client passes 1 and, except for the password grant, throws when an HTTP
         // context is present. Every remaining case passes 0.
         if (useSignedRequest) OAuthSignatureBuilder.B(settings, context, true);
         else if (authMode.Equals("APP") && !StringHelper.i(grantType, "client")) {
            if (!StringHelper.i(grantType, "password") && this.IsHttpContextPresent()) throw new MIRORELException("OAuth", "HTTP context should be null when App mode is set.");
            OAuthSignatureBuilder.k(settings, context, true, 1);
         }
         else OAuthSignatureBuilder.k(settings, context, true, 0);
         if (!StringUtil2.Tk(settings.Token())) context.SetOutput("OAuthAccessToken", settings.Token());
         if (!StringUtil2.Tk(settings.TokenSecret())) context.SetOutput("OAuthAccessTokenSecret", settings.TokenSecret());
         // Token parameters are mapped to outputs: expires_in goes to ExpiresIn, refresh_token
         // goes to OAuthRefreshToken, and any other key goes to OAuthParam: plus the key, so scope
         // becomes OAuthParam:scope.
         AttributeEnumerator keys = settings.TokenParams().E();
         while (keys.nwb()) {
            string key = (string) keys.nwm();
            if (StringHelper.i(key, "expires_in")) context.SetOutput("ExpiresIn", (string) settings.TokenParams().k(key));
            else if (StringHelper.i(key, "refresh_token")) context.SetOutput("OAuthRefreshToken", (string) settings.TokenParams().k(key));
            else context.SetOutput("OAuthParam:" + key, (string) settings.TokenParams().k(key));
         }
         context.PushItem();
      }
      /// <summary>
      /// Uses reflection to find the HttpContext type. Each byte of the loaded System.Web
      /// assembly's public key token becomes two lowercase hex digits. These are joined with the
      /// runtime's major and minor version into an assembly-qualified name, so runtime 4.0 gives
      /// Version=4.0.0.0. The static Current property is then read. Any failure, including a type
      /// that cannot be resolved, yields false.
      /// </summary>
      private bool IsHttpContextPresent() {
         try {
            byte[] token = System.Reflection.Assembly.LoadWithPartialName("System.Web").GetName().GetPublicKeyToken();
            System.Text.StringBuilder tokenText = new System.Text.StringBuilder();
            for (int index = 0;
            index < token.Length;
            index++) {
               tokenText.Append(token[index].ToString("x2"));
            }
            System.Type contextType = System.Type.GetType("System.Web.HttpContext, System.Web, Version=" + Environment.Version.Major + "." + Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + tokenText.ToString());
            object current = contextType.GetProperty("Current").GetValue(null, null);
            return (current != null);
         }
         catch(System.Exception) {
            return false;
         }
      }
   }
}
