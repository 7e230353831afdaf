namespace TelbeZa.BI.Classe
{
    /// <summary>
    /// Classe des custom exit code de TelbeZa.Cli
    /// </summary>
    internal static class CustomExitCode
    {
        public const int SUCCES = 0;
        public const int ERREUR_AUTHENTIFICATION = 301;
        public const int ERREUR_IMPREVUE = 500;
    }
}
