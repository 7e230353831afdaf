/*
 * Validates OAuth inputs from the context and then builds an authorization URL from settings read
 * off the same context. Two inputs, authorize_url and client_id, are mandatory. Seven more must be
 * empty or one of their listed values, checked in nested order starting with version, so the first
 * invalid input decides the exception. After validation the settings get defaults for empty fields
 * and GetAuthorizationUrl is called; this method sets no outputs itself.
 */
using EvdeFen.Sql;
using System;
using System.Runtime.CompilerServices;
using MelmeTro;

using OAuthClient;

namespace OAuthClient
{
    internal class ValidateOAuthOperation : MIRORELOperation
    {
        public String Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            // The two required inputs are checked before any value validation.
            if (StringUtil2.IsNullOrEmpty(context.GetInput("authorize_url")))
            {
                throw new TimeParseException("authorize_url is required");
            }
            if (StringUtil2.IsNullOrEmpty(context.GetInput("client_id")))
            {
                throw new TimeParseException("client_id is required");
            }
            // Each accepted case nests the next check, so the throw for a failed test sits after
            // the closing brace of its block. For example, version 3.0 skips every inner block and
            // reaches the final throw, while version 2.0 with sign_method HMAC-SHA256 reaches the
            // sign_method throw. Matching ignores case.
            if (StringUtil2.IsNullOrEmpty(context.GetInput("version")) || StringUtil2.EqualsIgnoreCase(context.GetInput("version"), "1.0") || StringUtil2.EqualsIgnoreCase(context.GetInput("version"), "2.0"))
            {
                if (StringUtil2.IsNullOrEmpty(context.GetInput("sign_method")) || StringUtil2.EqualsIgnoreCase(context.GetInput("sign_method"), "HMAC-SHA1") || StringUtil2.EqualsIgnoreCase(context.GetInput("sign_method"), "RSA-SHA1") || StringUtil2.EqualsIgnoreCase(context.GetInput("sign_method"), "PLAINTEXT"))
                {
                    if (StringUtil2.IsNullOrEmpty(context.GetInput("grant_type")) || StringUtil2.EqualsIgnoreCase(context.GetInput("grant_type"), "Code") || StringUtil2.EqualsIgnoreCase(context.GetInput("grant_type"), "Implicit"))
                    {
                        if (StringUtil2.IsNullOrEmpty(context.GetInput("proxy_auto")) || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_auto"), "TRUE") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_auto"), "FALSE"))
                        {
                            if (StringUtil2.IsNullOrEmpty(context.GetInput("proxy_authscheme")) || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_authscheme"), "BASIC") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_authscheme"), "DIGEST") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_authscheme"), "PROPRIETARY") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_authscheme"), "NONE") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_authscheme"), "NTLM") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_authscheme"), "NEGOTIATE"))
                            {
                                if (StringUtil2.IsNullOrEmpty(context.GetInput("proxy_ssltype")) || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_ssltype"), "AUTO") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_ssltype"), "ALWAYS") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_ssltype"), "NEVER") || StringUtil2.EqualsIgnoreCase(context.GetInput("proxy_ssltype"), "TUNNEL"))
                                {
                                    // firewall_type is the last check and is written as a direct
                                    // rejection rather than another nested block.
                                    if (!StringUtil2.IsNullOrEmpty(context.GetInput("firewall_type")) && !StringUtil2.EqualsIgnoreCase(context.GetInput("firewall_type"), "NONE") && !StringUtil2.EqualsIgnoreCase(context.GetInput("firewall_type"), "TUNNEL") && !StringUtil2.EqualsIgnoreCase(context.GetInput("firewall_type"), "SOCKS4") && !StringUtil2.EqualsIgnoreCase(context.GetInput("firewall_type"), "SOCKS5"))
                                    {
                                        throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
                                    }
                                    // Settings are built from the context inputs, so the values
                                    // validated above are the ones the defaults below fill in
                                    // around.
                                    OAuthSettings oauth_io = OAuthSettings.CreateFromContext(context);
                                    if (StringUtil2.IsNullOrEmpty(oauth_io.Version()))
                                    {
                                        oauth_io.Version("1.0");
                                    }
                                    if (StringUtil2.IsNullOrEmpty(oauth_io.CallbackUrl()))
                                    {
                                        oauth_io.Version("");
                                    }
                                    // Grant type and the proxy and firewall options default to
                                    // CODE, FALSE, BASIC, AUTO and NONE when empty. These match
                                    // the defaults in GetAuthorizationUrlOperation3.
                                    if (StringUtil2.IsNullOrEmpty(oauth_io.GrantType()))
                                    {
                                        oauth_io.GrantType("CODE");
                                    }
                                    if (StringUtil2.IsNullOrEmpty(oauth_io.ProxyAuto()))
                                    {
                                        oauth_io.ProxyAuto("FALSE");
                                    }
                                    if (StringUtil2.IsNullOrEmpty(oauth_io.ProxyAuthScheme()))
                                    {
                                        oauth_io.ProxyAuthScheme("BASIC");
                                    }
                                    if (StringUtil2.IsNullOrEmpty(oauth_io.ProxySslType()))
                                    {
                                        oauth_io.ProxySslType("AUTO");
                                    }
                                    if (StringUtil2.IsNullOrEmpty(oauth_io.FirewallType()))
                                    {
                                        oauth_io.FirewallType("NONE");
                                    }
                                    // Called with false, where GetAuthorizationUrlOperation3
                                    // passes true. The returned URL is not stored or output here.
                                    OAuthSignatureBuilder.GetAuthorizationUrl(oauth_io, context, false);
                                    return;
                                }
                                throw new TimeParseException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
                            }
                            throw new TimeParseException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
                        }
                        throw new TimeParseException("proxy_auto should be set to one of these values: TRUE,FALSE");
                    }
                    throw new TimeParseException("grant_type should be set to one of these values: Code,Implicit");
                }
                throw new TimeParseException("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
            }
            throw new TimeParseException("version should be set to one of these values: 1.0,2.0");
        }
    }
}
