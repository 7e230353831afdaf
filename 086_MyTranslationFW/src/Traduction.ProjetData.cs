namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par 042 (ProjetDataDC) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_ElementXPeutPasEtreModifieCarUtilise => GetRessource("rs_ElementXPeutPasEtreModifieCarUtilise", ResourceStrings.Cult());
    }
}
