namespace MyTranslation.FW
{
    /// <summary>
    /// Fragments of the multi-report screen's texts, read by their names in the translation resources as Traduction's
    /// keys are (the Builder's multi-report editor reads them).
    /// </summary>
    public static class Lexique
    {
        public static string Lexique_MultiReport_0013_ChampArtificielPourRattraper => Traduction.GetRessource(nameof(Lexique_MultiReport_0013_ChampArtificielPourRattraper), ResourceStrings.Cult());
        public static string Lexique_MultiReport_0015_mais => Traduction.GetRessource(nameof(Lexique_MultiReport_0015_mais), ResourceStrings.Cult());
        public static string Lexique_MultiReport_0017_ChampPersonnaliser => Traduction.GetRessource(nameof(Lexique_MultiReport_0017_ChampPersonnaliser), ResourceStrings.Cult());
    }
}
