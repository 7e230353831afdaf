/*
 * Builds the Azure AD (or ADFS) settings for the shared OAuth flow in OAuthFlowBase. The
 * constructor turns the chosen Azure environment into endpoint templates with a "{0}" placeholder,
 * and UpdateEndpoints fills that placeholder with the tenant or ADFS server. When the base flow
 * runs, LoadConnection resolves the tenant, resource and server, then hands over to the base.
 * ApplyRequestAttributes then sets the resource or scope parameter and chooses the grant type from
 * the auth scheme. ValidateCredentials runs last and relaxes the secret requirement for PKCE.
 */
using System;

using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {

#pragma warning disable 1591

    internal class AzureAdOAuth : OAuthFlowBase {
        /// <summary>
        /// These are the default endpoint templates, at index 0 for v1, 1 for v2 and 2 for ADFS,
        /// where "{0}" takes the tenant or the ADFS server URL. Every constructor call overwrites
        /// these static arrays.
        /// </summary>
        public static string[] AuthorizeUrls = new string[]{"https://login.microsoftonline.com/{0}/oauth2/authorize", "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize", "{0}/adfs/oauth2/authorize"};

        public static string[] TokenUrls = new string[]{"https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token"};

        public static string[] RefreshTokenUrls = new string[]{"https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token"};

        public static string[] AdminConsentUrls = new string[]{"https://login.microsoftonline.com/{0}/adminconsent", "https://login.microsoftonline.com/{0}/v2.0/adminconsent"};

        public static string AdfsServerKey = "ADFSServer";

        public static string ApiVersionKey = "ApiVersion";

        public static string IncludeNavigationPropertiesKey = "IncludeNavigationProperties";

        public static string AzureTenantKey = "AzureTenant";

        public static string TenantKey = "Tenant";

        public static string UseDeprecatedTenantKey = "UseDeprecatedTenant";

        public static string LocalRedirectUrl = "http://localhost:33333";

        /// <summary>
        /// When true, UpdateEndpoints uses the admin consent template as the authorization URL, and
        /// ApplyRequestAttributes falls back to the CODE grant.
        /// </summary>
        private bool adminConsent;

        /// <summary>
        /// A value of "2.0", in any case, selects the v2 templates and sends scope; any other
        /// value, including empty, selects v1 and sends resource.
        /// </summary>
        private string endpointVersion;

        private string authScheme;

        /// <summary>
        /// These are the per-instance copies that UpdateEndpoints formats, so a later instance
        /// rewriting the static arrays does not change this one.
        /// </summary>
        private string[] authorizeUrls;

        private string[] tokenUrls;

        private string[] refreshTokenUrls;

        private string[] adminConsentUrls;

        /// <summary>
        /// Tenant starts as "common". LoadConnection replaces it only with a non-empty value, so it
        /// is never null when ApplyRequestAttributes compares it.
        /// </summary>
        public string Tenant = "common";

        /// <summary>
        /// When ServerUrl is set, it overrides Tenant in UpdateEndpoints and selects the ADFS
        /// templates.
        /// </summary>
        public string ServerUrl;

        public string Resource;

        public string Scope;

        /// <summary>
        /// The endpoints are first filled here with the default tenant "common" and filled again in
        /// LoadConnection once the real tenant is known.
        /// </summary>
        public AzureAdOAuth(string resource, MelmeTro.MIRORELItem item) {
            this.endpointVersion = item.GetAttr("oauthendpointversion");
            this.OAuthVersion = "2.0";
            // An empty or missing AzureEnvironment falls back to GLOBAL.
            string environment = StringUtil2.IfEmpty(item.GetAttr("AzureEnvironment"), "GLOBAL");
            // These are static, so every new instance rewrites them for its own environment and
            // also keeps its own copy; the "{0}" placeholder is left for UpdateEndpoints to fill
            // with the tenant.
            this.authorizeUrls = AzureAdOAuth.AuthorizeUrls = new string[]{AuthEndpoints.GetAuthorizeUrl(environment, "{0}", 1), AuthEndpoints.GetAuthorizeUrl(environment, "{0}", 2), "{0}/adfs/oauth2/authorize"};
            this.tokenUrls = AzureAdOAuth.TokenUrls = new string[]{AuthEndpoints.GetTokenUrl(environment, "{0}", 1), AuthEndpoints.GetTokenUrl(environment, "{0}", 2), "{0}/adfs/oauth2/token"};
            this.refreshTokenUrls = AzureAdOAuth.RefreshTokenUrls = new string[]{AuthEndpoints.GetTokenUrl(environment, "{0}", 1), AuthEndpoints.GetTokenUrl(environment, "{0}", 2), "{0}/adfs/oauth2/token"};
            this.adminConsentUrls = AzureAdOAuth.AdminConsentUrls = new string[]{AuthEndpoints.GetAdminConsentUrl(environment, "{0}", 1), AuthEndpoints.GetAdminConsentUrl(environment, "{0}", 2)};
            this.UpdateEndpoints();
            AzureAdOAuth.AppendErrorPaths(item);
            // For v2 only the item's scope is kept and the resource argument is ignored; v1 keeps
            // the resource.
            if (StringUtil2.EqualsIgnoreCase(this.endpointVersion, "2.0")) {
                this.Scope = item.GetAttr("scope");
                return;
            }
            this.Resource = resource;
        }

        /// <summary>
        /// This sets the JSON paths where error descriptions and codes are read from the token
        /// response.
        /// </summary>
        public static void AppendErrorPaths(MelmeTro.MIRORELItem item) {
            item.AppendAttr("errormessagepath", "/json/error_description");
            item.AppendAttr("errorcodepath", "/json/error_codes");
        }

        /// <summary>
        /// The tenant is taken from the first non-empty source, in this order: the connection's
        /// Tenant, the item's Tenant, the connection's AzureTenant, then the item's AzureTenant.
        /// </summary>
        protected internal override void LoadConnection(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
            IDataConnection connection = (IDataConnection) context.GetObject("connection");
            this.authScheme = connection.GetConnectionProperty("authscheme");
            if (!StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("AzureADResource"))) {
                this.Resource = connection.GetConnectionProperty("AzureADResource");
            }
            // UseDeprecatedTenant defaults to true. With Tenant=a and AzureTenant=b the tenant is
            // a; with the flag false, the Tenant keys are skipped and the tenant is b.
            bool useDeprecatedTenant = StringUtil2.ToBool(item.GetAttr(AzureAdOAuth.UseDeprecatedTenantKey), true);
            if (!StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty(AzureAdOAuth.TenantKey)) & useDeprecatedTenant) {
                this.Tenant = connection.GetConnectionProperty(AzureAdOAuth.TenantKey);
            } else if (!StringUtil2.IsNullOrEmpty(item.GetAttr(AzureAdOAuth.TenantKey)) & useDeprecatedTenant) {
                this.Tenant = item.GetAttr(AzureAdOAuth.TenantKey);
            } else if (!StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty(AzureAdOAuth.AzureTenantKey))) {
                this.Tenant = connection.GetConnectionProperty(AzureAdOAuth.AzureTenantKey);
            } else if (!StringUtil2.IsNullOrEmpty(item.GetAttr(AzureAdOAuth.AzureTenantKey))) {
                this.Tenant = item.GetAttr(AzureAdOAuth.AzureTenantKey);
            }
            if (!StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty(AzureAdOAuth.AdfsServerKey))) {
                // The trailing slash is trimmed so that formatting "{0}/adfs/..." does not produce
                // a double slash.
                this.ServerUrl = StringUtil2.TrimTrailingSlash(connection.GetConnectionProperty(AzureAdOAuth.AdfsServerKey), true);
            }
            if (!StringUtil2.IsNullOrEmpty(this.Tenant)) {
                this.UpdateEndpoints();
            }
            // The base call runs after UpdateEndpoints, so any non-empty OAuth*Url connection
            // properties replace the computed endpoints, and it may also set GrantType from
            // authscheme.
            base.LoadConnection(context, item);
        }

        protected internal override void ApplyRequestAttributes(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
            // The item's granttype fills in only when nothing has set GrantType yet; the base call
            // below can still replace it with the context or item input.
            if (this.GrantType == null && !StringUtil2.IsNullOrEmpty(item.GetAttr("granttype"))) {
                this.GrantType = item.GetAttr("granttype");
            }
            // Resource takes priority over Scope, and scope is not sent with the PASSWORD grant.
            if (!StringUtil2.IsNullOrEmpty(this.Resource)) {
                item.SetAttr("oauthparam:resource", this.Resource);
                item.SetAttr("param:resource", this.Resource);
            } else if (!StringUtil2.IsNullOrEmpty(this.Scope) && !StringUtil2.EqualsIgnoreCase(this.GrantType, "PASSWORD")) {
                item.SetAttr("oauthparam:scope", this.Scope);
                item.SetAttr("param:scope", this.Scope);
            }
            // This is read before the base call and before the item's authscheme is overwritten
            // with NONE, so the request's own scheme, or else the connection's, is still visible.
            string requestAuthScheme = StringUtil2.IfEmpty(item.GetAttr("authscheme"), this.authScheme);
            base.ApplyRequestAttributes(context, item);
            if (StringUtil2.EqualsIgnoreCase(requestAuthScheme, "AzureADOpenID")) {
                item.SetAttr("oauth_use_jwt", "false");
            }
            item.SetAttr("authscheme", "NONE");
            // The service principal schemes force CLIENT, even over a granttype input taken by the
            // base call.
            bool servicePrincipal = StringUtil2.EqualsIgnoreCase(this.authScheme, "AzureServicePrincipal") || StringUtil2.EqualsIgnoreCase(this.authScheme, "AzureServicePrincipalCert");
            if (servicePrincipal) {
                this.GrantType = "CLIENT";
            }
            if (this.GrantType != null && StringUtil2.EqualsIgnoreCase(this.GrantType, "CLIENT")) {
                if (StringUtil2.EqualsIgnoreCase(this.endpointVersion, "2.0")) {
                    if (!StringUtil2.IsNullOrEmpty(this.Scope) && !this.Scope.Contains("/.default") && this.Scope.IndexOf("https://") > -1) {
                        string[] scopes = StringUtil2.Split(this.Scope, true, ' ');
                        for (int index = 0; index < scopes.Length; index++) {
                            if (scopes[index].IndexOf("https://") == 0) {
                                string defaultScope = "https://" + StringUtil2.GetHost(scopes[index]) + "/.default";
                                item.SetAttr("oauthparam:scope", defaultScope);
                                item.SetAttr("param:scope", defaultScope);
                                break;
                            }
                        }
                    }
                    item.SetAttr("other_options", " ");
                }
                // The client credential grant needs a real tenant, so the default "common" is
                // rejected.
                if (this.Tenant.Equals("common")) {
                    throw new MelmeTro.MIRORELException("500", "When the client credential grant type, the Tenant must be specified!");
                }
            }
            // Service principal schemes send the client grant.
            if (servicePrincipal) {
                item.SetAttr("other_options", " ");
                item.SetAttr("grant_type", "client");
                return;
            }
            // AzurePassword uses the PASSWORD grant, unless the item asks for SAML_1.
            if (StringUtil2.EqualsIgnoreCase(this.authScheme, "AzurePassword")) {
                string grantType = "PASSWORD";
                string requestedGrantType = item.GetAttr("GrantType");
                if (StringUtil2.EqualsIgnoreCase(requestedGrantType, "SAML_1")) {
                    grantType = requestedGrantType;
                }
                this.GrantType = grantType;
                return;
            }
            // Any other case without a grant type, or any admin consent case, uses the
            // authorization code grant.
            if (this.GrantType == null || this.adminConsent) {
                this.GrantType = "CODE";
            }
        }

        private void UpdateEndpoints() {
            int index = StringUtil2.EqualsIgnoreCase(this.endpointVersion, "2.0") ? 1 : 0;
            if (!StringUtil2.IsNullOrEmpty(this.ServerUrl)) {
                index = 2;
                if (!this.ServerUrl.ToLower().StartsWith("http:") && !this.ServerUrl.ToLower().StartsWith("https:")) {
                    this.ServerUrl = "https://" + this.ServerUrl;
                }
                this.AuthorizationUrl = StringUtil2.Format(this.authorizeUrls[index], new string[]{this.ServerUrl});
                this.AccessTokenUrl = StringUtil2.Format(this.tokenUrls[index], new string[]{this.ServerUrl});
                this.RefreshTokenUrl = StringUtil2.Format(this.refreshTokenUrls[index], new string[]{this.ServerUrl});
                return;
            }
            this.AuthorizationUrl = this.adminConsent ? StringUtil2.Format(this.adminConsentUrls[index], new string[]{this.Tenant}) : StringUtil2.Format(this.authorizeUrls[index], new string[]{this.Tenant});
            this.AccessTokenUrl = StringUtil2.Format(this.tokenUrls[index], new string[]{this.Tenant});
            this.RefreshTokenUrl = StringUtil2.Format(this.refreshTokenUrls[index], new string[]{this.Tenant});
        }

        /// <summary>
        /// The check is skipped when a JWT certificate is set or the grant is PASSWORD or SAML_1.
        /// AzureADPKCE needs only a client id; every other scheme needs both the id and the secret.
        /// </summary>
        protected internal override void ValidateCredentials() {
            if (StringUtil2.IsNullOrEmpty(this.JwtCertificate) && !StringUtil2.EqualsIgnoreCase(this.GrantType, "PASSWORD") && !StringUtil2.EqualsIgnoreCase(this.GrantType, "SAML_1")) {
                bool isPkce = StringUtil2.EqualsIgnoreCase("AzureADPKCE", this.authScheme);
                if (isPkce && StringUtil2.IsNullOrEmpty(this.ClientId)) {
                    throw OAuthMessages.CreateException("GetOAuthAccessToken", "The OAuthClientId value must be specified.", System.Array.Empty<object>());
                }
                if (!isPkce) {
                    if (StringUtil2.IsNullOrEmpty(this.ClientId) || StringUtil2.IsNullOrEmpty(this.ClientSecret)) {
                        throw OAuthMessages.CreateException("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", System.Array.Empty<object>());
                    }
                }
            }
        }
    }

#pragma warning restore 1591

}
