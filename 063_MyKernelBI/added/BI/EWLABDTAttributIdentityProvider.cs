namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des réglages du fournisseur d'identité d'un compte.
    /// </summary>
    public static class EWLABDTAttributIdentityProvider
    {
        public const string AZUREAD_CLIENT_ID = "AZUREAD_CLIENT_ID";
        public const string AZUREAD_CLIENT_SECRET = "AZUREAD_CLIENT_SECRET";
        public const string AZUREAD_DOMAIN_NAME = "AZUREAD_DOMAIN_NAME";
        public const string AZUREAD_LOGIN_POLICY = "AZUREAD_LOGIN_POLICY";
        public const string AZUREAD_ROPC_POLICY = "AZUREAD_ROPC_POLICY";
        public const string AZUREAD_TENANT_ID = "AZUREAD_TENANT_ID";
        public const string DOMAINE_ACTIVE_DIRECTORY = "DOMAINE_ACTIVE_DIRECTORY";
        public const string IDENTIFIANT_ACTIVE_DIRECTORY = "IDENTIFIANT_ACTIVE_DIRECTORY";
        public const string IDENTITY_PROVIDER_TYPE = "IDENTITY_PROVIDER_TYPE";
        public const string ISONLYFIRSTLEVEL = "ISONLYFIRSTLEVEL";
        public const string MOT_DE_PASSE_ACTIVE_DIRECTORY = "MOT_DE_PASSE_ACTIVE_DIRECTORY";
        public const string TENANT_NAME = "TENANT_NAME";
    }
}
