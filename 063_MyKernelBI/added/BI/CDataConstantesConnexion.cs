namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les schémas d'authentification d'une connexion CData et la clé de sa chaîne de connexion.
    /// </summary>
    public static class CDataConstantesConnexion
    {
        public const string Basic = "Basic";
        public const string ChaineConnexion = "ConnectionString";
        public const string Digest = "Digest";
        public const string Ntlm = "NTLM";
        public const string OAuth20 = "OAuth";
    }
}
