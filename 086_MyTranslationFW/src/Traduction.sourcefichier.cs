namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom dans les ressources de traduction (appelés par l'assistant de source fichier de MyKernel.RUI) :
        /// les titres des listes de colonnes source et de champs destination, les catégories feuilles et zones d'un classeur.
        /// </summary>
        public static string rs_ListeColonnesSource => GetRessource(nameof(rs_ListeColonnesSource), ResourceStrings.Cult());
        public static string rs_ListeChampsDestination => GetRessource(nameof(rs_ListeChampsDestination), ResourceStrings.Cult());
        public static string rs_FEUILLES => GetRessource(nameof(rs_FEUILLES), ResourceStrings.Cult());
        public static string rs_ZONES => GetRessource(nameof(rs_ZONES), ResourceStrings.Cult());
    }
}
