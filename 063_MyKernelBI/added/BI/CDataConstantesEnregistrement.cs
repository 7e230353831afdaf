namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés sous lesquelles les bases CData persistent leurs réglages, et les noms des paramètres de leur chaîne de connexion.
    /// </summary>
    public static class CDataConstantesEnregistrement
    {
        public const string ADDITIONAL_URL = "ADDITIONAL_URL";
        public const string ADDITIONAL_URL_LIST = "ADDITIONAL_URL_LIST";
        public const string ADDITIONAL_URL_LIST_KEY = "ADDITIONAL_URL_LIST_KEY";
        public const string ADDITIONAL_URL_LIST_VALUE = "ADDITIONAL_URL_LIST_VALUE";
        public const string AUTH_SCHEMA = "AuthScheme";
        public const string Auth_Schema = "AuthScheme";
        public const string CLE = "CLE";
        public const string CLE_DATA_BASE_ODATA = "CLE_DATA_BASE_ODATA";
        public const string CLE_DATA_BASE_REST = "CLE_DATA_BASE_REST";
        public const string DataSourceListe = "DataSourceListe";
        public const string Data_Source = "DataSource";
        public const string Initiate_OAuth = "InitiateOAuth";
        public const string NomDataSource = "NomDataSource";
        public const string OAuth_Settings_Location = "OAuthSettingsLocation";
        public const string PARAMETRE_MODELE = "PARAMETRE_MODELE";
        public const string PARAM_LIST = "PARAM_LIST";
        public const string SourceDeDonneeConnectCloud = "SourceDeDonneeConnectCloud";
        public const string URI = "URI";
    }
}
