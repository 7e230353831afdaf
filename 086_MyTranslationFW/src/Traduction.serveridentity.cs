namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appeléss par 093 (HomeController, AccountController, WireService) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_FonctionnaliteNonActiveHorsDeveloppement => GetRessource("rs_FonctionnaliteNonActiveHorsDeveloppement", ResourceStrings.Cult());

        public static string rs_ReturnUrlInvalide => GetRessource("rs_ReturnUrlInvalide", ResourceStrings.Cult());

        public static string rs_WireTexteParDefaut => GetRessource("rs_WireTexteParDefaut", ResourceStrings.Cult());
    }
}
