/*
 * Builds the settings row used by the Azure OAuth authenticators. CreateSettings copies the
 * context's values into a fresh row and passes it to ConfigureSettings. ConfigureSettings sets the
 * Azure environment, copies connection values and registers JSON error paths, then runs
 * ApplyAuthentication and ApplyOpenIdScope in that order. The virtual getters return null unless a
 * subclass overrides them.
 */
using EvdeFen.Sql;

namespace ODataProvider {
  internal class AzureAuthenticatorBase {
    public virtual DataRow2 CreateSettings(IStreamContext context) {
      DataRow2 settings = context.pI();
      StringUtil.NI(context.pe(), settings, true);
      return ConfigureSettings(context, settings);
    }

    public virtual DataRow2 ConfigureSettings(IStreamContext context, DataRow2 settings) {
      IDataConnection connection = (IDataConnection)context.DV("connection");
      // An unset AzureEnvironment property falls back to GLOBAL through StringUtil.Tf.
      string environment = StringUtil.Tf(connection.GetConnectionProperty("AzureEnvironment"), "GLOBAL");
      settings.Lc("AzureEnvironment", environment);
      HashUtil.g(settings, connection);
      StringUtil.Tw(settings, errorDescriptionPaths, errorCodePaths);
      ApplyAuthentication(context, settings);
      ApplyOpenIdScope(connection, settings);
      return settings;
    }
    public virtual string GetResource() {
      return null;
    }

    public virtual string GetClientId() {
      return null;
    }

    public virtual string GetClientSecret() {
      return null;
    }

    public virtual string GetTenant() {
      return null;
    }

    /// <summary>
    /// JSON paths passed to StringUtil.Tw so that the error description and the error codes can be
    /// located in an error response.
    /// </summary>
    private static string[] errorDescriptionPaths = new[] {"/json/error_description"};
    private static string[] errorCodePaths = new[] {"/json/error_codes"};

    public void ApplyAuthentication(IStreamContext context, DataRow2 settings) {
      IDataConnection connection = (IDataConnection)context.DV("connection");
      // Only the AzurePassword scheme is handled. A SAML assertion is tried first, and if
      // SamlAssertionHelper.Q returns false the grant type falls back to password.
      if (StringUtil.TL(connection.GetConnectionProperty("authscheme"), "AzurePassword")) {
        DataRow2 assertionSettings = context.pI();
        DataRow2 requestSettings = context.pI();
        HashUtil.g(requestSettings, connection);
        requestSettings.Lc("user", connection.GetConnectionProperty("user"));
        if (SamlAssertionHelper.Q(requestSettings, assertionSettings, connection)) {
          settings.Lc("GrantType", "saml_1");
          // The assertion results are merged into the main settings only when the assertion
          // succeeded.
          StringUtil.NI(assertionSettings, settings, false);
        } else
          settings.Lc("GrantType", "password");
      }
    }

    public void ApplyOpenIdScope(IDataConnection connection, DataRow2 settings) {
      // For AzureADOpenID the tenant is mandatory, the scope defaults to openid offline_access
      // when no scope property is set, and endpoint version 2.0 is selected.
      if (StringUtil.TL(StringUtil.Tf(settings.Dq(""), connection.GetConnectionProperty("authscheme")), "AzureADOpenID")) {
        if (StringUtil.Nm(connection.GetConnectionProperty(AzureOAuthAuthenticator.AzureTenantKey)))
          throw new ConnectorException("300", "When connecting using the AzureADOpenID Authentication, the AzureTenant must be specified!");
        string scope = connection.GetConnectionProperty("scope");
        settings.Lc("scope", StringUtil.Tf(scope, "openid offline_access"));
        settings.Lc("oauthendpointversion", "2.0");
      }
    }
    /// <summary>
    /// Loads the JWT certificate named by the connection properties and returns its thumbprint as a
    /// string. The subject defaults to *, and a missing certificate throws, with a separate message
    /// for the AzureServicePrincipalCert scheme.
    /// </summary>
    public static string GetCertificateThumbprint(IDataConnection connection) {
      int certType = StringUtil.Cd(connection.GetConnectionProperty("OAuthJWTCertType"));
      string cert = connection.GetConnectionProperty("oauthjwtcert");
      string password = connection.GetConnectionProperty("OAuthJWTCertPassword");
      string subject = StringUtil.Tf(connection.GetConnectionProperty("OAuthJWTSubject"), "*");
      if (StringUtil.Nm(cert)) {
        if (StringUtil.TL(connection.GetConnectionProperty("authscheme"), "AzureServicePrincipalCert")) {
          throw new ConnectorException("300", "The OAuthJWTCert connection property is required to connect with the AzureServicePrincipalCert auth scheme.");
        }
        throw new ConnectorException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
      }
      JwtBuilder builder = new JwtBuilder(null, new object());
      builder.N(2);
      builder.i(certType, cert, password, subject);
      byte[] thumbprint = builder.A();
      return StringUtil.IN(StringUtil.rm(StringUtil.GE(thumbprint)));
    }
  }
}
