namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par 072 (le Messenger) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_PourLaDiffusion => GetRessource("rs_PourLaDiffusion", ResourceStrings.Cult());

        public static string rs_AucunDestinataireDiffusion => GetRessource("rs_AucunDestinataireDiffusion", ResourceStrings.Cult());

        public static string rs_AucunDestinataireDiffusionErreur => GetRessource("rs_AucunDestinataireDiffusionErreur", ResourceStrings.Cult());

        public static string rs_NeuPasEnvoyerDeMailSansFichier => GetRessource("rs_NeuPasEnvoyerDeMailSansFichier", ResourceStrings.Cult());
    }
}
