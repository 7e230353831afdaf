namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par 042 (ConnexionWebServiceEditionVM) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_NomDonneeParDefautFichierTexte => GetRessource("rs_NomDonneeParDefautFichierTexte", ResourceStrings.Cult());
    }
}
