namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom (appelés par le gestionnaire des sources du Builder : une source saisie que l'édition gratuite ne
        /// modifie pas, le symbole entre la feuille et la plage d'une sélection).
        /// </summary>
        public static string rs_ModificationDonneesSourceNonDisponibleVersionFreemium => GetRessource(nameof(rs_ModificationDonneesSourceNonDisponibleVersionFreemium), ResourceStrings.Cult());
        public static string diverseSymboleEtComercial => GetRessource(nameof(diverseSymboleEtComercial), ResourceStrings.Cult());
    }
}
