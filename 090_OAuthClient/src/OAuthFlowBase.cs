/*
 * Runs the general OAuth request flow that subclasses customize. Authorize and GetAccessToken both
 * follow the same sequence. First LoadConnection copies connection properties, then
 * ApplyRequestAttributes writes settings to the item and reads the client credentials back. Next
 * the URLs required for the OAuth version are checked and the context inputs are copied onto the
 * item. Finally the credentials are validated before the operation is called. GrantType is shared
 * state that several steps overwrite in turn, so the value written last is what gets sent.
 */
using System;

using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {
#pragma warning disable 1591

    internal class OAuthFlowBase {
        /// <summary>
        /// This is passed to ApplyOAuthV2Settings as its default options.
        /// </summary>
        public string DefaultOptions = OAuthAttributes.DefaultCallbackUrl;

        public string CallbackUrl;

        public string ClientId;

        public string ClientSecret;

        /// <summary>
        /// GrantType can be written by LoadConnection, by ApplyRequestAttributes and by subclass
        /// overrides, in that order; whatever it holds afterwards is copied to the item's
        /// granttype.
        /// </summary>
        public string GrantType;

        public string OAuthVersion;

        public string AuthorizationUrl;

        public string AccessTokenUrl;

        public string RequestTokenUrl;

        public string RefreshTokenUrl;

        /// <summary>
        /// SettingsPrefix and VersionAttribute are passed unchanged to ApplyOAuthV2Settings and
        /// stay null unless something assigns them.
        /// </summary>
        public string SettingsPrefix;

        public string VersionAttribute;

        /// <summary>
        /// When set, the client id and secret check in ValidateCredentials is skipped.
        /// </summary>
        public string JwtCertificate;

        public bool UseEvdeFenCallback;

        /// <summary>
        /// Authorize hands RunAuthorizeFlow a GetAccessTokenOperation, which is the operation
        /// called once all checks pass.
        /// </summary>
        public void Authorize(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
            this.RunAuthorizeFlow(context, item, new GetAccessTokenOperation());
        }

        /// <summary>
        /// GetAccessToken hands RunAccessTokenFlow a GetAuthorizationUrlOperation3, which is the
        /// operation called once all checks pass.
        /// </summary>
        public void GetAccessToken(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
            this.RunAccessTokenFlow(context, item, new GetAuthorizationUrlOperation3());
        }

        /// <summary>
        /// Each property replaces the current value only when it is non-empty, so values set
        /// earlier, such as subclass endpoints, survive blank properties.
        /// </summary>
        protected internal virtual void LoadConnection(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
            IDataConnection dat = (IDataConnection) context.GetObject("connection");
            if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("OAuthVersion"))) {
                this.OAuthVersion = dat.GetConnectionProperty("OAuthVersion");
            }
            if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("OAuthAuthorizationUrl"))) {
                this.AuthorizationUrl = dat.GetConnectionProperty("OAuthAuthorizationUrl");
            }
            if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("OAuthAccessTokenUrl"))) {
                this.AccessTokenUrl = dat.GetConnectionProperty("OAuthAccessTokenUrl");
            }
            if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("OAuthRequestTokenUrl"))) {
                this.RequestTokenUrl = dat.GetConnectionProperty("OAuthRequestTokenUrl");
            }
            if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("OAuthRefreshTokenURL"))) {
                this.RefreshTokenUrl = dat.GetConnectionProperty("OAuthRefreshTokenURL");
            }
            // Known authscheme values map to a fixed grant type and take priority over
            // OAuthGrantType. If nothing matches and OAuthGrantType is empty, GrantType keeps its
            // earlier value.
            if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("authscheme")) && (StringUtil2.EqualsIgnoreCase("AzurePassword", dat.GetConnectionProperty("authscheme")) || StringUtil2.EqualsIgnoreCase("OAuthPassword", dat.GetConnectionProperty("authscheme")))) {
                this.GrantType = "Password";
            }else if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("authscheme")) && StringUtil2.EqualsIgnoreCase("OAuthClient", dat.GetConnectionProperty("authscheme"))) {
                this.GrantType = "Client";
            }else if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("authscheme")) && StringUtil2.EqualsIgnoreCase("OAuthImplicit", dat.GetConnectionProperty("authscheme"))) {
                this.GrantType = "Implicit";
            }else if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("authscheme")) && StringUtil2.EqualsIgnoreCase("OAuthSAML1", dat.GetConnectionProperty("authscheme"))) {
                this.GrantType = "SAML_1";
            }else if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("authscheme")) && StringUtil2.EqualsIgnoreCase("OAuthSAML2", dat.GetConnectionProperty("authscheme"))) {
                this.GrantType = "SAML_2";
            }else if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("OAuthGrantType"))) {
                this.GrantType = dat.GetConnectionProperty("OAuthGrantType");
            }
            if (!StringUtil2.IsNullOrEmpty(dat.GetConnectionProperty("oauthjwtcert"))) {
                this.JwtCertificate = dat.GetConnectionProperty("oauthjwtcert");
            }
        }

        /// <summary>
        /// The order matters here: the URLs and version are written first, then
        /// ApplyOAuthV2Settings fills the item, and only then are the client id, secret and
        /// callback read back from it.
        /// </summary>
        protected internal virtual void ApplyRequestAttributes(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
            item.SetAttr("version", this.OAuthVersion);
            item.SetAttr("OAuthAuthorizationUrl", this.AuthorizationUrl);
            item.SetAttr("OAuthAccessTokenUrl", this.AccessTokenUrl);
            item.SetAttr("oauthversion", this.OAuthVersion);
            // A bool's ToString gives "True" or "False".
            item.SetAttr("useEvdeFenCallback", this.UseEvdeFenCallback.ToString() ?? "");
            OAuthAttributes.ApplyOAuthV2Settings((IDataConnection) context.GetObject("connection"), item, this.VersionAttribute, this.SettingsPrefix, this.DefaultOptions);
            this.ClientId = item.GetAttr("client_id");
            this.ClientSecret = item.GetAttr("client_secret");
            this.CallbackUrl = item.GetAttr("callback_url");
            item.SetAttr("callbackurl", this.CallbackUrl);
            // A granttype from the context input wins over the item attribute; when both are
            // empty, GrantType is left unchanged.
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("granttype"))) {
                this.GrantType = context.GetInput("granttype");
                return;
            }
            if (!StringUtil2.IsNullOrEmpty(item.GetAttr("granttype"))) {
                this.GrantType = item.GetAttr("granttype");
            }
        }

        protected internal void RunAccessTokenFlow(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELOperation operation) {
            this.LoadConnection(context, item);
            this.ApplyRequestAttributes(context, item);
            // The final grant type is written after both loading steps so that the called
            // operation sees it.
            item.SetAttr("granttype", this.GrantType);
            // OAuth 1.0 needs a request token URL, and every version needs an access token URL.
            if (!StringUtil2.IsNullOrEmpty(this.OAuthVersion) && this.OAuthVersion.Equals("1.0") && StringUtil2.IsNullOrEmpty(this.RequestTokenUrl)) {
                throw OAuthMessages.CreateException("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", System.Array.Empty<object>());
            }
            if (StringUtil2.IsNullOrEmpty(this.AccessTokenUrl)) {
                throw OAuthMessages.CreateException("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", System.Array.Empty<object>());
            }
            // For a REFRESH grant, matched in any case, the refresh URL replaces the access token
            // URL on the item when one is set.
            if (StringUtil2.EqualsIgnoreCase("REFRESH", this.GrantType) && !StringUtil2.IsNullOrEmpty(this.RefreshTokenUrl)) {
                item.SetAttr("OAuthAccessTokenUrl", this.RefreshTokenUrl);
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("AuthToken"))) {
                item.SetAttr("AuthToken", context.GetInput("AuthToken"));
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("AuthSecret"))) {
                item.SetAttr("AuthSecret", context.GetInput("AuthSecret"));
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("OAuthVersion"))) {
                item.SetAttr("OAuthVersion", context.GetInput("OAuthVersion"));
            }
            // Validation comes after ApplyRequestAttributes because that step fills ClientId and
            // ClientSecret from the item.
            this.ValidateCredentials();
            context.Call(operation, item);
        }

        /// <summary>
        /// This follows the same steps as RunAccessTokenFlow, and additionally copies authmode,
        /// Verifier and State.
        /// </summary>
        protected internal void RunAuthorizeFlow(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELOperation operation) {
            this.LoadConnection(context, item);
            this.ApplyRequestAttributes(context, item);
            item.SetAttr("granttype", this.GrantType);
            if (!StringUtil2.IsNullOrEmpty(this.OAuthVersion) && this.OAuthVersion.Equals("1.0") && StringUtil2.IsNullOrEmpty(this.RequestTokenUrl)) {
                throw OAuthMessages.CreateException("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", System.Array.Empty<object>());
            }
            if (StringUtil2.IsNullOrEmpty(this.AccessTokenUrl)) {
                throw OAuthMessages.CreateException("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", System.Array.Empty<object>());
            }
            // Unlike the access token flow, this comparison is case-sensitive, so a grant of
            // "Refresh" keeps the access token URL.
            if ("REFRESH".Equals(this.GrantType) && !StringUtil2.IsNullOrEmpty(this.RefreshTokenUrl)) {
                item.SetAttr("OAuthAccessTokenUrl", this.RefreshTokenUrl);
            }
            // "web" in any case maps to Web, and any other non-empty value maps to App.
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("authmode"))) {
                if (context.GetInput("authmode").ToLower().Equals("web")) {
                    item.SetAttr("authmode", "Web");
                }else {
                    item.SetAttr("authmode", "App");
                }
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("Verifier"))) {
                item.SetAttr("verifier", context.GetInput("Verifier"));
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("AuthToken"))) {
                item.SetAttr("AuthToken", context.GetInput("AuthToken"));
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("AuthSecret"))) {
                item.SetAttr("AuthSecret", context.GetInput("AuthSecret"));
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("State"))) {
                item.SetAttr("State", context.GetInput("State"));
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetInput("OAuthVersion"))) {
                item.SetAttr("OAuthVersion", context.GetInput("OAuthVersion"));
            }
            this.ValidateCredentials();
            context.Call(operation, item);
        }

        /// <summary>
        /// The check is skipped when a JWT certificate is set or the grant is PASSWORD or SAML_1,
        /// compared in any case; otherwise both the client id and the secret must be non-empty.
        /// </summary>
        protected internal virtual void ValidateCredentials() {
            if (StringUtil2.IsNullOrEmpty(this.JwtCertificate) && !StringUtil2.EqualsIgnoreCase(this.GrantType, "PASSWORD") && !StringUtil2.EqualsIgnoreCase(this.GrantType, "SAML_1")) {
                if (StringUtil2.IsNullOrEmpty(this.ClientId) || StringUtil2.IsNullOrEmpty(this.ClientSecret)) {
                    throw OAuthMessages.CreateException("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", System.Array.Empty<object>());
                }
            }
        }

        public OAuthFlowBase() {
        }
    }

#pragma warning restore 1591

}
