using MyTranslation.FW;

namespace MyKernel.BI.Service
{
    /// <summary>
    /// Textes des tâches en cours, lus par leur clé dans les ressources de traduction.
    /// </summary>
    internal static class ST
    {
        internal static string rs_Etat => Traduction.GetRessource(nameof(rs_Etat), string.Empty);
        internal static string rs_IdItem => Traduction.GetRessource(nameof(rs_IdItem), string.Empty);
        internal static string rs_IdProgram => Traduction.GetRessource(nameof(rs_IdProgram), string.Empty);
        internal static string rs_IdTache => Traduction.GetRessource(nameof(rs_IdTache), string.Empty);
        internal static string rs_Lancement => Traduction.GetRessource(nameof(rs_Lancement), string.Empty);
        internal static string rs_NomTache => Traduction.GetRessource(nameof(rs_NomTache), string.Empty);
        internal static string rs_OnDitBonjourA => Traduction.GetRessource(nameof(rs_OnDitBonjourA), string.Empty);
        internal static string rs_Programmation => Traduction.GetRessource(nameof(rs_Programmation), string.Empty);
        internal static string rs_Type => Traduction.GetRessource(nameof(rs_Type), string.Empty);
    }
}
