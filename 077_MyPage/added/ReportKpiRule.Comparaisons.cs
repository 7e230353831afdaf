using System.Linq;
using MyTranslation.FW;
using VelmeRex.BI.Classe;

internal sealed partial class ReportKpiRule
{
    /// <summary>
    /// A comparison report that the KPI uses (it holds fields) must show an active visible indicator, as the main
    /// report must: its value is what the KPI compares to.
    /// </summary>
    private void VerifierReport(ReportCenter comparaison)
    {
        if (IsRespected && comparaison.ChampCellules.Any() && !comparaison.ChampCellules.Any(c => c.IsActif && c.IsVisible))
        {
            IsRespected = false;
            Description = $"{comparaison.Nom} : {Traduction.rs_KPIDoitContenirIndicateurActifVisible}";
        }
    }
}
