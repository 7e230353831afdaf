namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Le texte d'une ressource lue par son nom dans la langue courante (appelé par les écrans du Builder : choix des
        /// préférences et libellés des zones de format, nommés par leur valeur d'énumération).
        /// </summary>
        public static string GetString(string nomRessource) => GetRessource(nomRessource, ResourceStrings.Cult());
    }
}
