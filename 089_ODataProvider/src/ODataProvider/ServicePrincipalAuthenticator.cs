/*
 * Runs the OAuth flow for the Azure service principal, password, SAML and certificate schemes.
 * Authenticate builds settings through the given AzureAuthenticatorBase and hands AzureMSI off to
 * ManagedIdentityAuthenticator. It then checks the tenant requirements, fills client, SAML and JWT
 * settings according to the grant type and scheme, and ends with AuthenticateOAuth1.
 * ApplyJwtSettings holds all the certificate-assertion settings and is called only from
 * Authenticate.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace ODataProvider {
  internal class ServicePrincipalAuthenticator : CommandBase {
    public void Authenticate(IStreamContext context, AzureAuthenticatorBase authenticator) {
      DataRow2 settings = authenticator.CreateSettings(context);
      IDataConnection connection = (IDataConnection)context.DV("connection");
      string resource = GetTenant(connection, authenticator);
      string scheme = connection.GetConnectionProperty("authscheme");
      // AzureMSI returns early after passing the resource to a ManagedIdentityAuthenticator
      // through context.LO, so none of the later steps run for it.
      if (StringUtil.TL(scheme, "AzureMSI")) {
        settings.Lc("Resource", resource);
        context.LO(new ManagedIdentityAuthenticator(), settings);
        return;
      }
      if (StringUtil.TL("AzureServicePrincipal", scheme) || StringUtil.TL("AzureServicePrincipalCert", scheme)) {
        if (StringUtil.Nm(connection.GetConnectionProperty(AzureOAuthAuthenticator.AzureTenantKey))) {
          throw new ConnectorException("500", "When connecting with AzureServicePrincipal Authentication, the " + AzureOAuthAuthenticator.AzureTenantKey + " must be specified!");
        }
      }
      // GrantType may already have been set to saml_1 or password by ApplyAuthentication for
      // AzurePassword; the OAuthGrantType property is used only when it is empty.
      string grantType = settings.Dq("GrantType");
      string prompt = settings.Dq("prompt");
      if (StringUtil.Nm(prompt))
        prompt = "select_account";
      settings.Lc("param:prompt", prompt.ToLower());
      if (StringUtil.Nm(grantType))
        grantType = connection.GetConnectionProperty("OAuthGrantType");
      if (StringUtil.TL(grantType, "CLIENT") && StringUtil.Nm(connection.GetConnectionProperty(AzureOAuthAuthenticator.AzureTenantKey)))
        throw new ConnectorException("", "When using CLIENT OAuthGrantType, the " + AzureOAuthAuthenticator.AzureTenantKey + " must be specified!");
      AzureOAuthAuthenticator oauth = new AzureOAuthAuthenticator(resource, settings);
      // There are three cases. An empty or unrecognised grant type takes Scope and TenantName from
      // the client id and secret getters. SAML_1 or password fills oauthclientid from GetTenant
      // only when neither the settings nor the connection has one. CLIENT changes nothing here.
      if (StringUtil.Nm(grantType) || (!StringUtil.TL(grantType, "CLIENT") && !StringUtil.TL(grantType, "SAML_1") && !StringUtil.TL(grantType, "password"))) {
          ((OAuthAuthenticatorBase)oauth).Scope = authenticator.GetClientId();
          ((OAuthAuthenticatorBase)oauth).TenantName = authenticator.GetClientSecret();
      } else if (StringUtil.TL(grantType, "SAML_1") || StringUtil.TL(grantType, "password")) {
        if (StringUtil.Nm(settings.Dq("oauthclientid")) && StringUtil.Nm(connection.GetConnectionProperty("oauthclientid")))
          settings.Lc("oauthclientid", authenticator.GetTenant());
      }
      oauth.UseEvdeFenCallback = StringUtil.Tx(settings.Dq("iscdataapp"), StringUtil.Tx(settings.Dq("UseEvdeFenCallback"), false));
      if (StringUtil.TL(grantType, "SAML_1")) {
        if (StringUtil.Nm(settings.Dq("user")) && !StringUtil.Nm(connection.GetConnectionProperty("user")))
          settings.Lc("user", connection.GetConnectionProperty("user"));
        if (StringUtil.Nm(settings.Dq("password")) && !StringUtil.Nm(connection.GetConnectionProperty("password")))
          settings.Lc("password", connection.GetConnectionProperty("password"));
        // The ws-trust assertion is requested with the settings row as both input and output,
        // after user and password have been copied from the connection where they were missing.
        string assertion = SamlAssertionHelper.y(settings, settings, connection);
        if (StringUtil.Nm(assertion))
          throw new ConnectorException("WSTrustAuth", "Failed to get ws-trust assertion.");
        settings.Lc("verifier", StringUtil.IC(assertion));
      }
      // Because && binds tighter than ||, OAUTHJWT and AzureServicePrincipalCert always get JWT
      // settings, while the listed schemes get them only when oauthjwtcert is set.
      if (StringUtil.TL(scheme, "OAUTHJWT") || StringUtil.TL(scheme, "AzureServicePrincipalCert") || 
          StringUtil.TA(new[] {"AzureServicePrincipal","AzureAd","oauth","auto","AzureADOpenID"}, scheme) && !StringUtil.Nm(connection.GetConnectionProperty("oauthjwtcert"))) {
        ApplyJwtSettings(connection, settings);
      }
      oauth.AuthenticateOAuth1(context, settings);
    }
    /// <summary>
    /// Fills the client-assertion settings: RS256 signing, the certificate thumbprint as the x5t
    /// header, and the issuer as client id. The nbf, jti and sub claims are stored as parallel name
    /// and value lists at positions 0 to 2.
    /// </summary>
    private static void ApplyJwtSettings(IDataConnection connection, DataRow2 settings) {
      string issuer = StringUtil.Tf(connection.GetConnectionProperty("OAuthJWTIssuer"), connection.GetConnectionProperty("oauthclientid"));
      string scheme = connection.GetConnectionProperty("authscheme");

      // When either HTTP test file property is set, nbf comes from the OAuthJWTNotBeforeTime
      // setting and jti is a fixed string, so the generated requests repeat exactly between runs.
      bool testMode = !StringUtil.Nm(connection.GetConnectionProperty("HTTPTestFile")) || !StringUtil.Nm(connection.GetConnectionProperty("GenerateHTTPTestFile"));

      settings.Lc("jwt_signature_algorithm", "RS256");
      settings.Lc("jwt_extraHeaderParams", "x5t");
      settings.Lc("jwt_extraHeaderParamsValue", AzureAuthenticatorBase.GetCertificateThumbprint(connection));
      string notBefore = testMode ? settings.Dq("OAuthJWTNotBeforeTime") : DateTimeParts.i().WX() + "";
      settings.Mw("jwt_extraClaimParams", "nbf", 0);
      settings.Mw("jwt_extraClaimParamsValue", notBefore, 0);
      string jwtId = testMode ? "offline-test-guid" : StringUtil.m();
      settings.Mw("jwt_extraClaimParams", "jti", 1);
      settings.Mw("jwt_extraClaimParamsValue", jwtId, 1);
      settings.Mw("jwt_extraClaimParams", "sub", 2);
      settings.Mw("jwt_extraClaimParamsValue", issuer, 2);
      settings.Lc("jwt_assertion_name", "client_assertion");
      settings.Lc("jwt_cert_subject", StringUtil.Tf(connection.GetConnectionProperty("OAuthJWTSubject"), "*"));
      settings.Lc("jwt_issuer", issuer);
      settings.Lc("param:client_id", issuer);
      settings.Lc("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
      string grantType = StringUtil.Tf(settings.Dq("GrantType"), connection.GetConnectionProperty("oauthgranttype"));
      // CLIENT, or any of the three listed schemes, forces client_credentials, and CODE throws.
      // Any other grant type leaves param:grant_type as it was.
      if (StringUtil.TL(grantType, "CLIENT") || StringUtil.TA(new[]{"AzureServicePrincipal","AzureServicePrincipalCert","OAuthJWT"}, scheme)) {
        settings.Lc("param:grant_type", "client_credentials");
      } else if (StringUtil.TL(grantType, "CODE")) {
        throw new ConnectorException("300", "Azure AD certificate authentication is not supported for Authorization Code grant type. Set AuthScheme to AzureServicePrincipalCert to use certificate authentication with the Client Credentials grant type.");
      }

      string tenant = connection.GetConnectionProperty(AzureOAuthAuthenticator.AzureTenantKey);
      if (StringUtil.Nm(tenant)) {
        throw new ConnectorException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
      }
      string environment = StringUtil.Tf(connection.GetConnectionProperty("AzureEnvironment"), "GLOBAL");
      // OAuthEndpointVersion 2.0 passes 2 to AudienceResolver.S and any other value passes 1; the
      // environment and tenant go with it to build jwt_audience.
      int endpointSegments = StringUtil.TL(settings.Dq("OAuthEndpointVersion"), "2.0") ? 2 : 1;
      string audience = AudienceResolver.S(environment, tenant, endpointSegments);
      settings.Lc("jwt_audience", audience);
    }

    /// <summary>
    /// Returns the authenticator's GetResource value. Authenticate uses it as the resource for both
    /// the MSI hand-off and the AzureOAuthAuthenticator.
    /// </summary>
    public virtual string GetTenant(IDataConnection connection, AzureAuthenticatorBase authenticator) {
      return authenticator.GetResource();
    }

    public virtual void Execute(IStreamContext context) {}
    public string DM() {
      return "";
    }
  }
}
