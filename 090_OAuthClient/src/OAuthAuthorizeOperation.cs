/*
 * Runs the authorization step of an OAuth flow directly from the context inputs. It requires
 * access_token_url and restricts version, sign_method, grant_type and the proxy and firewall
 * inputs to fixed word lists. It then builds OAuthSettings from the context, fills defaults and
 * hands the settings to OAuthSignatureBuilder with false as the third argument, where the
 * access-token operation passes true. It writes no outputs and pushes no item itself.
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
   internal class OAuthAuthorizeOperation : MIRORELOperation {
      public string Info() { return ""; }
      public void Exec(MIRORELContext context) {
         if (StringUtil2.Tk(context.GetInput("access_token_url"))) throw new TimeParseException("access_token_url is required");
         // Every check throws TimeParseException naming the allowed words. These lists are
         // narrower than the access-token operation's: sign_method admits only HMAC-SHA1 and
         // PLAINTEXT, and grant_type has no SAML_1.
         if (!StringUtil2.Tk(context.GetInput("version")) && !StringUtil2.kC(context.GetInput("version"), "1.0") && !StringUtil2.kC(context.GetInput("version"), "2.0")) throw new TimeParseException("version should be set to one of these values: 1.0,2.0");
         if (!StringUtil2.Tk(context.GetInput("sign_method")) && !StringUtil2.kC(context.GetInput("sign_method"), "HMAC-SHA1") && !StringUtil2.kC(context.GetInput("sign_method"), "PLAINTEXT")) throw new TimeParseException("sign_method should be set to one of these values: HMAC-SHA1,PLAINTEXT");
         if (!StringUtil2.Tk(context.GetInput("grant_type")) && !StringUtil2.kC(context.GetInput("grant_type"), "CODE") && !StringUtil2.kC(context.GetInput("grant_type"), "PASSWORD") && !StringUtil2.kC(context.GetInput("grant_type"), "CLIENT") && !StringUtil2.kC(context.GetInput("grant_type"), "REFRESH")) throw new TimeParseException("grant_type should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH");
         if (!StringUtil2.Tk(context.GetInput("proxy_auto")) && !StringUtil2.kC(context.GetInput("proxy_auto"), "TRUE") && !StringUtil2.kC(context.GetInput("proxy_auto"), "FALSE")) throw new TimeParseException("proxy_auto should be set to one of these values: TRUE,FALSE");
         if (!StringUtil2.Tk(context.GetInput("proxy_authscheme")) && !StringUtil2.kC(context.GetInput("proxy_authscheme"), "BASIC") && !StringUtil2.kC(context.GetInput("proxy_authscheme"), "DIGEST") && !StringUtil2.kC(context.GetInput("proxy_authscheme"), "PROPRIETARY") && !StringUtil2.kC(context.GetInput("proxy_authscheme"), "NONE") && !StringUtil2.kC(context.GetInput("proxy_authscheme"), "NTLM") && !StringUtil2.kC(context.GetInput("proxy_authscheme"), "NEGOTIATE")) throw new TimeParseException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
         if (!StringUtil2.Tk(context.GetInput("proxy_ssltype")) && !StringUtil2.kC(context.GetInput("proxy_ssltype"), "AUTO") && !StringUtil2.kC(context.GetInput("proxy_ssltype"), "ALWAYS") && !StringUtil2.kC(context.GetInput("proxy_ssltype"), "NEVER") && !StringUtil2.kC(context.GetInput("proxy_ssltype"), "TUNNEL")) throw new TimeParseException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
         if (!StringUtil2.Tk(context.GetInput("firewall_type")) && !StringUtil2.kC(context.GetInput("firewall_type"), "NONE") && !StringUtil2.kC(context.GetInput("firewall_type"), "TUNNEL") && !StringUtil2.kC(context.GetInput("firewall_type"), "SOCKS4") && !StringUtil2.kC(context.GetInput("firewall_type"), "SOCKS5")) throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
         // Defaults are applied to the settings rather than the inputs, and only after validation.
         // They are version 1.0, grant type CODE, proxy auto FALSE, scheme BASIC, SSL type AUTO
         // and firewall NONE.
         OAuthSettings settings = OAuthSettings.CreateFromContext(context);
         if (StringUtil2.Tk(settings.Version())) settings.Version("1.0");
         if (StringUtil2.Tk(settings.GrantType())) settings.GrantType("CODE");
         if (StringUtil2.Tk(settings.ProxyAuto())) settings.ProxyAuto("FALSE");
         if (StringUtil2.Tk(settings.ProxyAuthScheme())) settings.ProxyAuthScheme("BASIC");
         if (StringUtil2.Tk(settings.ProxySslType())) settings.ProxySslType("AUTO");
         if (StringUtil2.Tk(settings.FirewallType())) settings.FirewallType("NONE");
         // authmode is derived with APP as the second argument and then upper-cased, so app also
         // matches. APP mode passes 1 and throws MIRORELException when an HTTP context is present;
         // every other mode passes 0.
         if (StringUtil2.kq(context.GetInput("authmode"), "APP").ToUpper().Equals("APP")) {
            if (this.IsHttpContextPresent()) throw new MIRORELException("OAuth", "HTTP context should be null when App mode is set.");
            OAuthSignatureBuilder.k(settings, context, false, 1);
         }
         else OAuthSignatureBuilder.k(settings, context, false, 0);
      }
      /// <summary>
      /// Performs the same reflection probe as the access-token operation. It builds the
      /// HttpContext type name from System.Web's hex public key token and the runtime version,
      /// reads Current, and returns false on any exception.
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
