namespace MyTranslation.FW
{
    /// <summary>
    /// Texte appelé par 063 (PersistanceConfigurationFichier.ChargerProvider) et absent des parties de Traduction, lu comme les autres par sa clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_ProjetNImportePas => GetRessource("rs_ProjetNImportePas", ResourceStrings.Cult());
    }
}
