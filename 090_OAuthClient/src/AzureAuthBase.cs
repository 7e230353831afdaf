/*
 * Prepares the request item used by the Azure token operations. BuildItem copies the caller's
 * input attributes into a fresh item. BuildConfiguredItem then adds, in this order, the
 * environment, the connection attributes, the JSON error paths, the password-grant adjustment and
 * the OpenID adjustment. The four virtual getters return null here, and the operations pass their
 * values into AzureAdOAuth. BuildJwtCertificate is a static helper that produces the x5t header
 * value for certificate-signed assertions.
 */
using EvdeFen.Sql;
using MelmeTro;


using OAuthClient;

namespace OAuthClient
{
    internal class AzureAuthBase
    {
        /// <summary>
        /// JSON paths to the description and the codes of an error response; SetErrorPaths
        /// registers them on each configured item.
        /// </summary>
        private static string[] ErrorDescriptionPaths = new string[] { "/json/error_description" };
        private static string[] ErrorCodePaths = new string[] { "/json/error_codes" };

        public virtual MIRORELItem BuildItem(MIRORELContext context)
        {
            MIRORELItem item = context.CreateItem();
            StringUtil2.CopyAttributes(context.GetInputItem(), item, true);
            return BuildConfiguredItem(context, item);
        }

        public virtual MIRORELItem BuildConfiguredItem(MIRORELContext context, MIRORELItem item)
        {
            IDataConnection connection = (IDataConnection)context.GetObject("connection");
            // A missing or empty AzureEnvironment becomes GLOBAL. ApplyJwtAttributes uses the same
            // default when it builds the token audience.
            string azureType = StringUtil2.IfEmpty(connection.GetConnectionProperty("AzureEnvironment"), "GLOBAL");
            item.SetAttr("AzureEnvironment", azureType);
            ProviderUtilities.ApplyConnectionAttributes(item, connection);
            StringUtil2.SetErrorPaths(item, ErrorDescriptionPaths, ErrorCodePaths);
            // The password step may set GrantType on the item, and AzureAuthOperation reads that
            // value before it falls back to the connection's OAuthGrantType.
            ApplyAzurePasswordGrant(context, item);
            ApplyAzureAdOpenId(connection, item);
            return item;
        }

        public virtual string GetResource()
        {
            return null;
        }

        public virtual string GetRedirectUrl()
        {
            return null;
        }

        public virtual string GetAuthorizationEndpoint()
        {
            return null;
        }

        public virtual string GetDefaultClientId()
        {
            return null;
        }

        /// <summary>
        /// Acts only for the AzurePassword scheme. It first tries to get a SAML assertion, using a
        /// scratch item that holds the connection attributes and the user. On success GrantType
        /// becomes saml_1 and the assertion item's attributes are copied onto the request item;
        /// otherwise GrantType is password. AzureAuthOperation compares grant types
        /// case-insensitively, so saml_1 reaches its SAML_1 branch.
        /// </summary>
        public void ApplyAzurePasswordGrant(MIRORELContext context, MIRORELItem item)
        {
            IDataConnection connection = (IDataConnection)context.GetObject("connection");
            if (StringUtil2.EqualsIgnoreCase(connection.GetConnectionProperty("authscheme"), "AzurePassword"))
            {
                MIRORELItem aADTokenItem = context.CreateItem();
                MIRORELItem tokenItem = context.CreateItem();
                ProviderUtilities.ApplyConnectionAttributes(tokenItem, connection);
                tokenItem.SetAttr("user", connection.GetConnectionProperty("user"));
                if (SamlAssertionHelper.TryGetAssertion(tokenItem, aADTokenItem, connection))
                {
                    item.SetAttr("GrantType", "saml_1");
                    StringUtil2.CopyAttributes(aADTokenItem, item, false);
                    return;
                }
                item.SetAttr("GrantType", "password");
            }
        }

        /// <summary>
        /// The item's authscheme takes precedence over the connection's. For AzureADOpenID a tenant
        /// is mandatory, the scope defaults to openid offline_access when none is configured, and
        /// oauthendpointversion is set to 2.0.
        /// </summary>
        public void ApplyAzureAdOpenId(IDataConnection connection, MIRORELItem item)
        {
            if (StringUtil2.EqualsIgnoreCase(StringUtil2.IfEmpty(item.GetAttr("authscheme"), connection.GetConnectionProperty("authscheme")), "AzureADOpenID"))
            {
                if (StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty(AzureAdOAuth.AzureTenantKey)))
                {
                    throw new MIRORELException("300", "When connecting using the AzureADOpenID Authentication, the AzureTenant must be specified!");
                }
                string scope = connection.GetConnectionProperty("scope");
                item.SetAttr("scope", StringUtil2.IfEmpty(scope, "openid offline_access"));
                item.SetAttr("oauthendpointversion", "2.0");
            }
        }

        /// <summary>
        /// Returns the certificate thumbprint re-encoded: the hex string becomes bytes, then
        /// Base64, then Base64url. A missing certificate throws. The message names OAuthJWTCert
        /// when the scheme is AzureServicePrincipalCert and asks for the JWT properties otherwise.
        /// The subject filter defaults to *, as jwt_cert_subject does in ApplyJwtAttributes.
        /// </summary>
        public static string BuildJwtCertificate(IDataConnection connection)
        {
            int jwtCertType = StringUtil2.ParseInt(connection.GetConnectionProperty("OAuthJWTCertType"));
            string cert = connection.GetConnectionProperty("oauthjwtcert");
            string certificatePassword = connection.GetConnectionProperty("OAuthJWTCertPassword");
            string jwtSubject = StringUtil2.IfEmpty(connection.GetConnectionProperty("OAuthJWTSubject"), "*");
            if (StringUtil2.IsNullOrEmpty(cert))
            {
                if (StringUtil2.EqualsIgnoreCase(connection.GetConnectionProperty("authscheme"), "AzureServicePrincipalCert"))
                {
                    throw new MIRORELException("300", "The OAuthJWTCert connection property is required to connect with the AzureServicePrincipalCert auth scheme.");
                }
                throw new MIRORELException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
            }
            RsaSigner signer = new RsaSigner(null, new object());
            signer.SetMode(2);
            signer.LoadCertificate(jwtCertType, cert, certificatePassword, jwtSubject);
            return StringUtil2.ToBase64Url(StringUtil2.ToBase64(StringUtil2.HexToBytes(signer.GetThumbprint())));
        }
    }
}
