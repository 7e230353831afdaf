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
    

        public static string rs_DonneeFichierFichierAvecContenuGras => GetRessource("rs_DonneeFichierFichierAvecContenuGras", ResourceStrings.Cult());

        public static string rs_DonneeFichierTCDCalc => GetRessource("rs_DonneeFichierTCDCalc", ResourceStrings.Cult());

        public static string rs_DonneeFichierAutocomCalc => GetRessource("rs_DonneeFichierAutocomCalc", ResourceStrings.Cult());

        public static string rs_DonneeFichierTableaux => GetRessource("rs_DonneeFichierTableaux", ResourceStrings.Cult());

        public static string rs_DonneeFichierTableauxHistorique => GetRessource("rs_DonneeFichierTableauxHistorique", ResourceStrings.Cult());

        public static string rs_XDiffusionExecuterSurServeur => GetRessource("rs_XDiffusionExecuterSurServeur", ResourceStrings.Cult());

        public static string rs_StreamingConstruction => GetRessource("rs_StreamingConstruction", ResourceStrings.Cult());

        public static string rs_VVSupprimerFichierDiffuse => GetRessource("rs_VVSupprimerFichierDiffuse", ResourceStrings.Cult());

        public static string rs_VVSupprimerPieceJointe => GetRessource("rs_VVSupprimerPieceJointe", ResourceStrings.Cult());

        public static string rs_VersCenter => GetRessource("rs_VersCenter", ResourceStrings.Cult());
    

        public static string rs_PriseEnChargeAutomatiqueDesTachesParCenter => GetRessource("rs_PriseEnChargeAutomatiqueDesTachesParCenter", ResourceStrings.Cult());

        public static string rs_PriseEnChargeAutomatiqueDesTachesParDestinataire => GetRessource("rs_PriseEnChargeAutomatiqueDesTachesParDestinataire", ResourceStrings.Cult());
    

        public static string rs_ConfigurationDiffusion => GetRessource("rs_ConfigurationDiffusion", ResourceStrings.Cult());

        public static string rs_SelectionDestinataire => GetRessource("rs_SelectionDestinataire", ResourceStrings.Cult());

        public static string rs_ConfigurationFichier => GetRessource("rs_ConfigurationFichier", ResourceStrings.Cult());

        public static string rs_UploadEtResultat => GetRessource("rs_UploadEtResultat", ResourceStrings.Cult());
    

        public static string rs_VeuillezSelectionnerUneDiffusion => GetRessource("rs_VeuillezSelectionnerUneDiffusion", ResourceStrings.Cult());
    }
}
