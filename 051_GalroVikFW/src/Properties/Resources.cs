using MyTranslation.FW;

namespace GalroVik.Properties
{
    /// <summary>
    /// Messages du framework, lus par leur clé dans les ressources de traduction.
    /// </summary>
    public static class Resources
    {
        public static string ErreurCompilation => Traduction.GetRessource(nameof(ErreurCompilation), string.Empty);
    }
}
