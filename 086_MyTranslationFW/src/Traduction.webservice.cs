namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par les actions quotidiennes du serveur : le type
        /// d'une connexion web service dont le token est actualisé).
        /// </summary>
        public static string rs_WebService => GetRessource(nameof(rs_WebService), ResourceStrings.Cult());
    }
}
