namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par 066 (la boîte de message MessageDialog, le partage) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_DeuxPoints => GetRessource("rs_DeuxPoints", ResourceStrings.Cult());

        public static string rs_EspaceTireEspace => GetRessource("rs_EspaceTireEspace", ResourceStrings.Cult());

        public static string rs_XValeur => GetRessource("rs_XValeur", ResourceStrings.Cult());

        public static string rs_XValeurs => GetRessource("rs_XValeurs", ResourceStrings.Cult());

        public static string ex_NotImplemented => GetRessource("ex_NotImplemented", ResourceStrings.Cult());
    }
}
