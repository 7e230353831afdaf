namespace MyTranslation.FW
{
    /// <summary>
    /// Texte appelé par 032 (TypeReportHelper.GetLibelle) et absent des parties de Traduction, lu comme les autres par sa clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_Waterfall => GetRessource("rs_Waterfall", ResourceStrings.Cult());
    }
}
