/*
 * Turns input and connection settings into an OAuth authorization URL plus related outputs.
 * Execute passes context.pe() to settings.DL, validates OAuthVersion, runs
 * OAuthConnectionSettings.ApplyConnectionDefaults, then defaults or validates the remaining
 * enumerated settings before calling AuthHelper.A and stopping if AuthHelper.Q is true. Otherwise
 * it requires an authorization URL and a client id, builds OAuthSettings, optionally enables PKCE,
 * and passes the URL, tokens, verifier and, for version 1.0, custom parameters to context.hz.
 */
using System;
namespace ODataProvider
{
    internal class OAuthAuthorizer : CommandBase
    {
        public string GetDescription() {
            return "";
        }
        public void Execute(IStreamContext context) {
            DataRow2 settings = context.pI();
            settings.DL(context.pe());
            if (!StringUtil.Nm(settings.Dq("OAuthVersion")) && !StringUtil.TL(settings.Dq("OAuthVersion"), "1.0") && !StringUtil.TL(settings.Dq("OAuthVersion"), "2.0")) {
                throw new HttpRequestException("OAuthVersion should be set to one of these values: 1.0,2.0");
            }
            OAuthConnectionSettings.ApplyConnectionDefaults(context, settings);
            // From here, each setting gets its default only when StringUtil.Nm accepts its current
            // value. Anything present after ApplyConnectionDefaults is kept and checked against
            // its allowed words instead. SignMethod also accepts HMAC-SHA256.
            if (StringUtil.Nm(settings.Dq("SignMethod"))) {
                settings.Lc("SignMethod", "HMAC-SHA1");
            } else if (!StringUtil.Nm(settings.Dq("SignMethod")) && !StringUtil.TL(settings.Dq("SignMethod"), "HMAC-SHA1") && !StringUtil.TL(settings.Dq("SignMethod"), "HMAC-SHA256") && !StringUtil.TL(settings.Dq("SignMethod"), "RSA-SHA1") && !StringUtil.TL(settings.Dq("SignMethod"), "PLAINTEXT")) {
                throw new HttpRequestException("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
            }
            // An unlisted ResponseType throws ConnectorException rather than the
            // HttpRequestException used by the neighbouring checks.
            if (StringUtil.Nm(settings.Dq("ResponseType"))) {
                settings.Lc("ResponseType", "CODE");
            } else if (!StringUtil.Nm(settings.Dq("ResponseType")) && !StringUtil.TL(settings.Dq("ResponseType"), "CODE") && !StringUtil.TL(settings.Dq("ResponseType"), "IMPLICIT")) {
                throw new ConnectorException("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
            }
            if (StringUtil.Nm(settings.Dq("CallbackUrl"))) {
                settings.Lc("CallbackUrl", "http://127.0.0.1/");
            }
            if (StringUtil.Nm(settings.Dq("timeout"))) {
                settings.Lc("timeout", "60");
            }
            if (StringUtil.Nm(settings.Dq("proxy_auto"))) {
                settings.Lc("proxy_auto", "FALSE");
            } else if (!StringUtil.Nm(settings.Dq("proxy_auto")) && !StringUtil.TL(settings.Dq("proxy_auto"), "TRUE") && !StringUtil.TL(settings.Dq("proxy_auto"), "FALSE")) {
                throw new HttpRequestException("proxy_auto should be set to one of these values: TRUE,FALSE");
            }
            if (StringUtil.Nm(settings.Dq(""))) {
                settings.Lc("proxy_authscheme", "BASIC");
            } else if (!StringUtil.Nm(settings.Dq("")) && !StringUtil.TL(settings.Dq(""), "BASIC") && !StringUtil.TL(settings.Dq(""), "DIGEST") && !StringUtil.TL(settings.Dq(""), "PROPRIETARY") && !StringUtil.TL(settings.Dq(""), "NONE") && !StringUtil.TL(settings.Dq(""), "NTLM") && !StringUtil.TL(settings.Dq(""), "NEGOTIATE")) {
                throw new HttpRequestException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            }
            if (StringUtil.Nm(settings.Dq("proxy_ssltype"))) {
                settings.Lc("proxy_ssltype", "AUTO");
            } else if (!StringUtil.Nm(settings.Dq("proxy_ssltype")) && !StringUtil.TL(settings.Dq("proxy_ssltype"), "AUTO") && !StringUtil.TL(settings.Dq("proxy_ssltype"), "ALWAYS") && !StringUtil.TL(settings.Dq("proxy_ssltype"), "NEVER") && !StringUtil.TL(settings.Dq("proxy_ssltype"), "TUNNEL")) {
                throw new HttpRequestException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            }
            if (StringUtil.Nm(settings.Dq("firewall_type"))) {
                settings.Lc("firewall_type", "NONE");
            } else if (!StringUtil.Nm(settings.Dq("firewall_type")) && !StringUtil.TL(settings.Dq("firewall_type"), "NONE") && !StringUtil.TL(settings.Dq("firewall_type"), "TUNNEL") && !StringUtil.TL(settings.Dq("firewall_type"), "SOCKS4") && !StringUtil.TL(settings.Dq("firewall_type"), "SOCKS5")) {
                throw new HttpRequestException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
            }
            AuthHelper.A(settings);
            // When this is true, Execute returns before any url, token, verifier or parameter
            // output is written and before context.pY() is reached.
            if (AuthHelper.Q(settings)) {
                return;
            }
            if (StringUtil.Nm(settings.Dq("OAuthAuthorizationUrl"))) {
                throw new ConnectorException("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
            }
            // Either OAuthClientId or client_id satisfies this check; it throws only when
            // StringUtil.Nm accepts both.
            if (StringUtil.Nm(settings.Dq("OAuthClientId")) && StringUtil.Nm(settings.Dq("client_id"))) {
                throw new ConnectorException("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
            }
            OAuthSettings oauth = OAuthSettings.FromConfig(settings);
            oauth.SettingsSource(context);
            // UsePKCE falls back to false. When true, RequiresAuthorization(true) is set before
            // MergeOAuthParams and AuthHelper.W run, and oauth.CodeVerifier() is output afterwards
            // as PKCEVerifier.
            bool usePkce = StringUtil.Tx(settings.Dq("UsePKCE"), false);
            if (usePkce) {
                oauth.RequiresAuthorization(true);
            }
            OAuthConnectionSettings.MergeOAuthParams(oauth, settings);
            string url = AuthHelper.W(oauth, context, true);
            context.hz("url", url);
            if (!StringUtil.Nm(oauth.Token())) {
                context.hz("AuthToken", oauth.Token());
            }
            if (!StringUtil.Nm(oauth.TokenSecret())) {
                context.hz("AuthKey", oauth.TokenSecret());
            }
            if (usePkce) {
                context.hz("PKCEVerifier", oauth.CodeVerifier());
            }
            // This is an exact Equals on the raw value, unlike the StringUtil.TL check at the top,
            // so only the literal 1.0 reaches this block.
            if (settings.Dq("OAuthVersion").Equals("1.0")) {
                KeyEnumerator keys = oauth.CustomParameters().m();
                while (keys.OUI()) {
                    string key = (string)keys.OUL();
                    // Only a colon after the first character counts. For ns:nonce the colon is at
                    // 2 and 3 is passed to StringUtil2.d, while a key starting with ':' is kept as
                    // is.
                    if (key.IndexOf(':') > 0) {
                        key = StringUtil2.d(key, key.IndexOf(':') + 1);
                    }
                    context.hz("OAuthParam:" + key, (string)oauth.CustomParameters().B(key));
                }
            }
            context.pY();
        }
    }
}
