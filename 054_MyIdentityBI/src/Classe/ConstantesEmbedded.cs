/*
 * Holds fixed strings for embedded clients: the form keys and values of an OAuth
 * client-credentials token request, the keys read from the API reply, two display options, and the
 * client id, secret and token version key returned by the three methods.
 */
namespace MyIdentity.BI.Classe;

public static class ConstantesEmbedded
{
    public const string CLIENT_ID_KEY = "client_id";
    public const string EMBEDDED = "embedded_";
    public const string TOKEN_VERSION = "version_";

    public const string CLIENT_SECRET_KEY = "client_secret";
    public const string GRANT_TYPE_KEY = "grant_type";
    /// <summary>
    /// Paired with GRANT_TYPE_KEY, this selects the OAuth 2.0 client-credentials grant, where the
    /// client authenticates with its own id and secret.
    /// </summary>
    public const string GRANT_TYPE_VALUE = "client_credentials";

    public const string SCOPE_KEY = "scope";
    public const string USER_LICENSE_KEY = "user_license";
    public const string PROJECT_READ_KEY = "project_read";
    public const string DASHBOARD_READ_KEY = "dashboard_read";
    public const string EMBEDDED_SCOPE = "embedded";
    public const string EMBEDDED_POLICY = "embedded.policy";
    public const string ATTRIBUTES_KEY = "attributes";
    public const string CLIENT_ATTRIBUTES_KEY = "client_attributes";

    /// <summary>
    /// Holds the values of DASHBOARD_READ_KEY and EMBEDDED_SCOPE in one space-separated string, the
    /// form the OAuth scope parameter expects.
    /// </summary>
    public const string SCOPE_VALUE_EMBEDDED = "dashboard_read embedded";

    //Les key de retour de l'API
    public const string DASHBOARD_GUID_KEY = "dashboard_guid";
    public const string PUBLIC_KEY = "public";
    public const string LOGIN_KEY = "login";
    public const string LOGIN_DEFAUT = "Public";
    public const string ACCESS_TOKEN_KEY = "access_token";
    public const string ACCESS_TOKEN_LIFETIME = "access_token_lifetime";

    public const string DASHBOARD_NAME = "dashboardName";
    public const string SUCCESS = "success";
    public const string ERROR_MESSAGE = "errorMessage";

    public const string RESPONSIVE_KEY = "responsive";
    public const string VERTICAL_STRETCH_KEY = "vertical_stretch";

    /// <summary>
    /// Returns the same string as GetTokenVersionClientBe.
    /// </summary>
    public static string GetClientIdBe()
    {
        return "myview";
    }

    public static string GetClientSecretBe()
    {
        return "MYVIEW";
    }

    public static string GetTokenVersionClientBe()
    {
        return "myview"; //les clients utilisent cette clé (attention pas de token configuré coté serveur, seulement coté clients embarqués)
    }
}
