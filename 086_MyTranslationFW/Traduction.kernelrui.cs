namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par la boîte de message de 066 (MessageDialog) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_DeuxPoints => GetRessource("rs_DeuxPoints", ResourceStrings.Cult());

        public static string rs_EspaceTireEspace => GetRessource("rs_EspaceTireEspace", ResourceStrings.Cult());

        public static string rs_XValeur => GetRessource("rs_XValeur", ResourceStrings.Cult());

        public static string rs_XValeurs => GetRessource("rs_XValeurs", ResourceStrings.Cult());
    }
}
