/*
 * Selects a folder for a report as one undoable step. When a folder is given and the report is the
 * main KPI indicator, sub-actions apply the same folder to the secondary and tertiary reports.
 * Undoing the step then reverts all three together.
 */
namespace MyPage.RUI.VueModele;

using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;

internal sealed class KpiDossierSelection : SelectionnerDossier
{
    private readonly DossierPubliedVM? _dossier;

    #region Constructors

    public KpiDossierSelection(ReportCenterVM report, DossierPubliedVM? dossier)
        : base(report, dossier)
    {
        _dossier = dossier;
        // A null folder or a report that is not the main indicator leaves only the base selection.
        if (dossier == null || !report.IsIndicateurPrincipalKPI)
        {
            return;
        }

        MettreAJourDossierPourOngletSecondaire(report.ReportKPIDC.ReportSecondaire);
        MettreAJourDossierPourOngletSecondaire(report.ReportKPIDC.ReportTertiaire);
    }
    #endregion Constructors

    /// <summary>
    /// The secondary or tertiary report takes the main report's folder in the same undo step.
    /// </summary>
    private void MettreAJourDossierPourOngletSecondaire(ReportCenterVM report)
    {
        AddSousAction(new SelectionnerDossier(report, _dossier));
    }
}
