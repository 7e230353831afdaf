namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyMessenger.BI).
        /// </summary>
        public static string strErreurCopieType => GetRessource(nameof(strErreurCopieType), string.Empty);
    }
}
