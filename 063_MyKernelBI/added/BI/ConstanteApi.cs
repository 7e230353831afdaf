namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des réglages persistés des connexions aux serveurs.
    /// </summary>
    public static class ConstanteApi
    {
        public const string KEY_COCHEREMEMBER = "KEY_COCHEREMEMBER";
        public const string KEY_DESCRIPTION = "KEY_DESCRIPTION";
        public const string KEY_ISSSL = "KEY_ISSSL";
        public const string KEY_LOGIN = "KEY_LOGIN";
        public const string KEY_PASSWORD = "KEY_PASSWORD";
        public const string KEY_PORT = "KEY_PORT";
        public const string KEY_SERVER = "KEY_SERVER";
        public const string KEY_TIMEOUT = "KEY_TIMEOUT";
    }
}
