/*
 * Produces an OAuth authorization URL from the input item. It validates or defaults a fixed set of
 * attributes: version, signing method, response type, callback, timeout, and the proxy and
 * firewall options. It merges the connection's OAuth attributes, and returns early when
 * OAuthSignatureBuilder reports that it handles the authorization itself. Otherwise it requires an
 * authorization URL and a client id, builds OAuthSettings, and optionally turns on PKCE. It then
 * writes the URL, the token values, the PKCE verifier and, for OAuth 1.0, the token parameters as
 * outputs, and pushes one output item.
 */
using EvdeFen.Sql;
using System;
using System.Runtime.CompilerServices;
using MelmeTro;

using OAuthClient;

namespace OAuthClient
{
    internal class GetAuthorizationUrlOperation3 : MIRORELOperation
    {
        public String Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            MIRORELItem item = context.CreateItem();
            item.CopyFrom(context.GetInputItem());
            // OAuthVersion is checked as copied from the input, before the connection attributes
            // are merged in the next step. Empty, 1.0 and 2.0 pass.
            if (!StringUtil2.IsNullOrEmpty(item.GetAttr("OAuthVersion")) && !StringUtil2.EqualsIgnoreCase(item.GetAttr("OAuthVersion"), "1.0") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("OAuthVersion"), "2.0"))
            {
                throw new TimeParseException("OAuthVersion should be set to one of these values: 1.0,2.0");
            }
            OAuthConnectionHelper.ApplyConnectionOAuthAttributes(context, item);
            // Each option below follows one pattern. An empty value gets the default, and a
            // non-empty value must be one of the listed choices, compared ignoring case, or an
            // exception is thrown.
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("SignMethod")))
            {
                item.SetAttr("SignMethod", "HMAC-SHA1");
            }
            else if (!StringUtil2.IsNullOrEmpty(item.GetAttr("SignMethod")) && !StringUtil2.EqualsIgnoreCase(item.GetAttr("SignMethod"), "HMAC-SHA1") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("SignMethod"), "HMAC-SHA256") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("SignMethod"), "RSA-SHA1") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("SignMethod"), "PLAINTEXT"))
            {
                throw new TimeParseException("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
            }
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("ResponseType")))
            {
                item.SetAttr("ResponseType", "CODE");
            }
            else if (!StringUtil2.IsNullOrEmpty(item.GetAttr("ResponseType")) && !StringUtil2.EqualsIgnoreCase(item.GetAttr("ResponseType"), "CODE") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("ResponseType"), "IMPLICIT"))
            {
                throw new MIRORELException("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
            }
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("CallbackUrl")))
            {
                // With no callback given, the loopback root URL is used.
                item.SetAttr("CallbackUrl", "http://127.0.0.1/");
            }
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("timeout")))
            {
                item.SetAttr("timeout", "60");
            }
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("proxy_auto")))
            {
                item.SetAttr("proxy_auto", "FALSE");
            }
            else if (!StringUtil2.IsNullOrEmpty(item.GetAttr("proxy_auto")) && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_auto"), "TRUE") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_auto"), "FALSE"))
            {
                throw new TimeParseException("proxy_auto should be set to one of these values: TRUE,FALSE");
            }
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("proxy_authscheme")))
            {
                item.SetAttr("proxy_authscheme", "BASIC");
            }
            else if (!StringUtil2.IsNullOrEmpty(item.GetAttr("proxy_authscheme")) && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_authscheme"), "BASIC") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_authscheme"), "DIGEST") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_authscheme"), "PROPRIETARY") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_authscheme"), "NONE") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_authscheme"), "NTLM") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_authscheme"), "NEGOTIATE"))
            {
                throw new TimeParseException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            }
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("proxy_ssltype")))
            {
                item.SetAttr("proxy_ssltype", "AUTO");
            }
            else if (!StringUtil2.IsNullOrEmpty(item.GetAttr("proxy_ssltype")) && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_ssltype"), "AUTO") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_ssltype"), "ALWAYS") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_ssltype"), "NEVER") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("proxy_ssltype"), "TUNNEL"))
            {
                throw new TimeParseException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            }
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("firewall_type")))
            {
                item.SetAttr("firewall_type", "NONE");
            }
            else if (!StringUtil2.IsNullOrEmpty(item.GetAttr("firewall_type")) && !StringUtil2.EqualsIgnoreCase(item.GetAttr("firewall_type"), "NONE") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("firewall_type"), "TUNNEL") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("firewall_type"), "SOCKS4") && !StringUtil2.EqualsIgnoreCase(item.GetAttr("firewall_type"), "SOCKS5"))
            {
                throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
            }
            // Normalisation runs only after every default is in place. If HandlesAuthorization
            // then reports true, the method returns without outputs or PushItem, and the
            // required-attribute checks below never run.
            OAuthSignatureBuilder.NormalizeAttributes(item);
            if (OAuthSignatureBuilder.HandlesAuthorization(item))
            {
                return;
            }
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("OAuthAuthorizationUrl")))
            {
                throw new MIRORELException("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
            }
            // Either OAuthClientId or client_id satisfies the client-id requirement.
            if (StringUtil2.IsNullOrEmpty(item.GetAttr("OAuthClientId")) && StringUtil2.IsNullOrEmpty(item.GetAttr("client_id")))
            {
                throw new MIRORELException("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
            }
            OAuthSettings oauth_io = OAuthSettings.CreateFromItem(item);
            oauth_io.Context(context);
            // UsePKCE defaults to false. When true, the settings are activated before
            // BuildAuthParams, and ExtraData is output afterwards as PKCEVerifier.
            bool isUsePKCE10 = StringUtil2.ParseBool(item.GetAttr("UsePKCE"), false);
            if (isUsePKCE10)
            {
                oauth_io.IsActive(true);
            }
            OAuthConnectionHelper.BuildAuthParams(oauth_io, item);
            string url = OAuthSignatureBuilder.GetAuthorizationUrl(oauth_io, context, true);
            context.SetOutput("url", url);
            // AuthToken and AuthKey are output only when the settings hold non-empty values for
            // them.
            if (!StringUtil2.IsNullOrEmpty(oauth_io.Token()))
            {
                context.SetOutput("AuthToken", oauth_io.Token());
            }
            if (!StringUtil2.IsNullOrEmpty(oauth_io.TokenSecret()))
            {
                context.SetOutput("AuthKey", oauth_io.TokenSecret());
            }
            if (isUsePKCE10)
            {
                context.SetOutput("PKCEVerifier", oauth_io.ExtraData());
            }
            // Token parameters are exported only when the version is exactly 1.0. The value is
            // read after the connection attributes were merged.
            if (item.GetAttr("OAuthVersion").Equals("1.0"))
            {
                AttributeEnumerator keys = oauth_io.TokenParams().GetKeys();
                while (keys.MoveNext())
                {
                    String key = (String)keys.Current();
                    String shortKey;
                    // The output name drops everything up to the first colon when that colon is
                    // past index 0. For example, key oauth:foo gives OAuthParam:foo, while a key
                    // with no colon, or one starting with a colon, is used whole. The value is
                    // looked up by the shortened name.
                    if (key.IndexOf(':') > 0)
                    {
                        shortKey = key.Substring(key.IndexOf(':') + 1);
                    }
                    else
                    {
                        shortKey = key;
                    }
                    context.SetOutput("OAuthParam:" + shortKey, (String)oauth_io.TokenParams().Get(shortKey));
                }
            }
            // Emits the single output item that carries every value set above.
            context.PushItem();
        }
    }
}
