/*
 * Validates OAuth inputs, then passes an OAuthSettings built from the context to AuthHelper.W with
 * false as the last argument. authorize_url and client_id are required, the enumerated inputs must
 * match their allowed words, and several OAuthSettings values receive defaults before the call.
 */
namespace ODataProvider
{
    internal class OAuthValidator : CommandBase
    {
        public string GetDescription() {
            return "";
        }
        public void Execute(IStreamContext context) {
            // The two required inputs throw when StringUtil.Nm accepts them. The later checks are
            // skipped on that same condition and otherwise throw HttpRequestException unless
            // StringUtil.TL matches a listed word.
            if (StringUtil.Nm(context.pp("authorize_url"))) {
                throw new HttpRequestException("authorize_url is required");
            }
            if (StringUtil.Nm(context.pp("client_id"))) {
                throw new HttpRequestException("client_id is required");
            }
            if (!StringUtil.Nm(context.pp("version")) && !StringUtil.TL(context.pp("version"), "1.0") && !StringUtil.TL(context.pp("version"), "2.0")) {
                throw new HttpRequestException("version should be set to one of these values: 1.0,2.0");
            }
            // This allows HMAC-SHA1, RSA-SHA1 and PLAINTEXT only, whereas OAuthAuthorizer also
            // accepts HMAC-SHA256 for its SignMethod setting.
            if (!StringUtil.Nm(context.pp("sign_method")) && !StringUtil.TL(context.pp("sign_method"), "HMAC-SHA1") && !StringUtil.TL(context.pp("sign_method"), "RSA-SHA1") && !StringUtil.TL(context.pp("sign_method"), "PLAINTEXT")) {
                throw new HttpRequestException("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
            }
            // Accepted spellings are Code and Implicit, while the default assigned further down is
            // CODE.
            if (!StringUtil.Nm(context.pp("grant_type")) && !StringUtil.TL(context.pp("grant_type"), "Code") && !StringUtil.TL(context.pp("grant_type"), "Implicit")) {
                throw new HttpRequestException("grant_type should be set to one of these values: Code,Implicit");
            }
            if (!StringUtil.Nm(context.pp("proxy_auto")) && !StringUtil.TL(context.pp("proxy_auto"), "TRUE") && !StringUtil.TL(context.pp("proxy_auto"), "FALSE")) {
                throw new HttpRequestException("proxy_auto should be set to one of these values: TRUE,FALSE");
            }
            if (!StringUtil.Nm(context.pp("")) && !StringUtil.TL(context.pp(""), "BASIC") && !StringUtil.TL(context.pp(""), "DIGEST") && !StringUtil.TL(context.pp(""), "PROPRIETARY") && !StringUtil.TL(context.pp(""), "NONE") && !StringUtil.TL(context.pp(""), "NTLM") && !StringUtil.TL(context.pp(""), "NEGOTIATE")) {
                throw new HttpRequestException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            }
            if (!StringUtil.Nm(context.pp("proxy_ssltype")) && !StringUtil.TL(context.pp("proxy_ssltype"), "AUTO") && !StringUtil.TL(context.pp("proxy_ssltype"), "ALWAYS") && !StringUtil.TL(context.pp("proxy_ssltype"), "NEVER") && !StringUtil.TL(context.pp("proxy_ssltype"), "TUNNEL")) {
                throw new HttpRequestException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            }
            if (!StringUtil.Nm(context.pp("firewall_type")) && !StringUtil.TL(context.pp("firewall_type"), "NONE") && !StringUtil.TL(context.pp("firewall_type"), "TUNNEL") && !StringUtil.TL(context.pp("firewall_type"), "SOCKS4") && !StringUtil.TL(context.pp("firewall_type"), "SOCKS5")) {
                throw new HttpRequestException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
            }
            // Defaults go onto the OAuthSettings object, not the context, and only where
            // StringUtil.Nm accepts the current value. Version becomes 1.0, grant type CODE, proxy
            // auto FALSE and proxy SSL type AUTO.
            OAuthSettings oauth = OAuthSettings.FromSettings(context);
            if (StringUtil.Nm(oauth.OAuthVersion())) {
                oauth.OAuthVersion("1.0");
            }
            if (StringUtil.Nm(oauth.CallbackUrl())) {
                oauth.OAuthVersion("");
            }
            if (StringUtil.Nm(oauth.GrantType())) {
                oauth.GrantType("CODE");
            }
            if (StringUtil.Nm(oauth.ProxyAuto())) {
                oauth.ProxyAuto("FALSE");
            }
            if (StringUtil.Nm(oauth.BlankSetting())) {
                oauth.BlankSetting("BASIC");
            }
            if (StringUtil.Nm(oauth.ProxySslType())) {
                oauth.ProxySslType("AUTO");
            }
            if (StringUtil.Nm(oauth.ProxyAuto2())) {
                oauth.FirewallType("NONE");
            }
            // OAuthAuthorizer makes the same call with true and outputs the returned URL.
            AuthHelper.W(oauth, context, false);
        }
    }
}
