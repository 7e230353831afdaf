namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par l'éditeur de modèles de 042 (champs, tris, tables) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_IndexSansNomIndex => GetRessource("rs_IndexSansNomIndex", ResourceStrings.Cult());

        public static string rs_TriAlphabetiqueCroissant => GetRessource("rs_TriAlphabetiqueCroissant", ResourceStrings.Cult());

        public static string rs_TriAlphabetiqueDecroissant => GetRessource("rs_TriAlphabetiqueDecroissant", ResourceStrings.Cult());

        public static string rs_TriAscChargement => GetRessource("rs_TriAscChargement", ResourceStrings.Cult());

        public static string rs_TriAscReferentiel => GetRessource("rs_TriAscReferentiel", ResourceStrings.Cult());

        public static string rs_TriValeurNonStoquee => GetRessource("rs_TriValeurNonStoquee", ResourceStrings.Cult());

        public static string rs_UneOptionConditionneleDoitEtreSelectionneeToutesLesOptionsDansUneListeSontSureeList => GetRessource("rs_UneOptionConditionneleDoitEtreSelectionneeToutesLesOptionsDansUneListeSontSureeList", ResourceStrings.Cult());
    }
}
