namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Noms des propriétés de chaîne de connexion des pilotes CData et clés de persistance que le premier commit appelle
    /// sans les définir. Les clés de persistance reprennent le nom de leur constante (README).
    /// </summary>
    public abstract partial class BaseDeDonneeCDataBase
    {
        protected static class AuthOAuthVersion
        {
            public const string V20 = "2.0";
        }

        protected static class AuthInitiateOAuth
        {
            public const string REFRESH = "REFRESH";
        }

        protected static class AuthOAuthGrantType
        {
            public const string AuthorizationCode = "CODE";
            public const string Client = "CLIENT";
        }

        // Valeurs d'AuthScheme.
        protected const string AuthSchemeBASIC = "BASIC";
        protected const string AuthSchemeBASICAuth = "Basic";
        protected const string AuthSchemeDigest = "Digest";
        protected const string AuthSchemeNTLM = "NTLM";

        protected const string DefaultCallBackUrl = "http://localhost:33333";

        // Propriétés de la chaîne de connexion CData.
        protected const string ParamtreAuthScheme = "AuthScheme";
        protected const string ParamtreUserID = "User";
        protected const string ParamtrePassword = "Password";
        protected const string ParamtreOAuthVersion = "OAuthVersion";
        protected const string ParamtreOAuthGrantType = "OAuthGrantType";
        protected const string ParamtreInitiateOAuth = "InitiateOAuth";
        protected const string ParamtreOAuthClientID = "OAuthClientId";
        protected const string ParamtreOAuthClientSecret = "OAuthClientSecret";
        protected const string ParamtreOAuthAutorizationUrl = "OAuthAuthorizationURL";
        protected const string ParamtreOAuthAccessTokenUrl = "OAuthAccessTokenURL";
        protected const string ParamtreOAuthRefreshTokenUrl = "OAuthRefreshTokenURL";
        protected const string ParamtreCallBackURL = "CallbackURL";
        protected const string ParamtreOAuthSettingsLocation = "OAuthSettingsLocation";
        protected const string ParamtreOAuthParams = "OAuthParams";
        protected const string ParamtreAutres = "Other";
        protected const string ParamtreTokenID = "TokenID";

        // Clés de persistance et du dictionnaire de paramètres.
        protected const string ChoseAFaireLIRE = "LIRE";
        protected const string ChoseAFaireNOMBREENREGISTREMENT = "NOMBREENREGISTREMENT";
        protected const string ChoseAFaireAUTHTYPE = "AUTHTYPE";
        protected const string ChoseAFaireUSER = "USER";
        protected const string ChoseAFaireMOTDEPASSE = "MOTDEPASSE";
        protected const string ChoseAFaireVERBOSITY = "VERBOSITY";
        protected const string ChoseAFaireLOGFILE = "LOGFILE";
    }
}
