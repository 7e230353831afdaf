namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par le magasin de licences (057 SQLiteLicenceHelper) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_ElementIntrouvable => GetRessource("rs_ElementIntrouvable", ResourceStrings.Cult());

        public static string rs_ImpossibleDeCharger => GetRessource("rs_ImpossibleDeCharger", ResourceStrings.Cult());
    }
}
