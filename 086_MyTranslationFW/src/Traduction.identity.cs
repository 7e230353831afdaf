namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par 054 (EnumEditionProduitHelper) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_EditionFreemium => GetRessource("rs_EditionFreemium", ResourceStrings.Cult());

        public static string rs_EditionBusiness => GetRessource("rs_EditionBusiness", ResourceStrings.Cult());
    }
}
