namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des réglages persistés des sources et des serveurs SMTP.
    /// </summary>
    public static class TraductionData
    {
        public const string rs_CleActiverSSL = "rs_CleActiverSSL";
        public const string rs_CleAdresseExpediteur = "rs_CleAdresseExpediteur";
        public const string rs_CleCheminFichier = "rs_CleCheminFichier";
        public const string rs_CleLoginEmail = "rs_CleLoginEmail";
        public const string rs_CleMotDePasse = "rs_CleMotDePasse";
        public const string rs_CleNomExpediteur = "rs_CleNomExpediteur";
        public const string rs_CleNomSource = "rs_CleNomSource";
        public const string rs_ClePortExterne = "rs_ClePortExterne";
        public const string rs_CleServeurExterne = "rs_CleServeurExterne";
        public const string rs_CleUser = "rs_CleUser";
    }
}
