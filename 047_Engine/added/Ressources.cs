using System.Globalization;
using MyTranslation.FW;

namespace MyETL.Kernel.Engine.Ressources
{
    /// <summary>
    /// The ETL engine's message resources (the resources of its project, which are not in the snapshot), as
    /// GenerateurListeEnregistrementETL reads them: each text read by its name from the translation resources, in the
    /// current language (a name that they do not hold shows the missing-reference marker).
    /// </summary>
    public static class Ressources
    {
        private static string Lire(string nom) => Traduction.GetRessource(nom, CultureInfo.CurrentUICulture);

        public static string ErreurETLGenerateurSourceBaseDeDonnee_Load => Lire(nameof(ErreurETLGenerateurSourceBaseDeDonnee_Load));
        public static string EngineCalcul_ErreurChampConso => Lire(nameof(EngineCalcul_ErreurChampConso));
    }
}
