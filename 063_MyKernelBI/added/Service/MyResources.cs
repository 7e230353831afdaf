using MyTranslation.FW;

namespace MyKernel.BI.Client
{
    /// <summary>
    /// Messages du moteur, lus par leur clé dans les ressources de traduction.
    /// </summary>
    internal static class MyResources
    {
        internal static string MyModelInconsistant => Traduction.GetRessource(nameof(MyModelInconsistant), string.Empty);
        internal static string ErreurNonEnregistreDansRetour => Traduction.GetRessource(nameof(ErreurNonEnregistreDansRetour), string.Empty);
        internal static string ErreurCompilation => Traduction.GetRessource(nameof(ErreurCompilation), string.Empty);
        internal static string SourceMultireport => Traduction.GetRessource(nameof(SourceMultireport), string.Empty);
    }
}
