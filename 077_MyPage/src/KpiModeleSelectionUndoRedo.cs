/*
 * Selects a published model for a report through the SelectionnerModele base. When the report is
 * the main KPI indicator, it also selects the same model for the secondary and tertiary reports
 * that have no cell fields yet, as nested sub-actions.
 */
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyPage.RUI.VueModele;
using System.Linq;

internal sealed class KpiModeleSelectionUndoRedo : SelectionnerModele
{
    public KpiModeleSelectionUndoRedo(ModelePubliedVM nouveauModele, ReportCenterVM reportCenterVM) : base(nouveauModele, reportCenterVM)
    {
        if (reportCenterVM.IsIndicateurPrincipalKPI && !reportCenterVM.ReportKPIDC.ReportSecondaire.ListeChampsCellules.Any())
        {
            ModelePubliedVM? modeleAutoriserSecondaire = reportCenterVM.ReportKPIDC.ReportSecondaire.SelectedDossierPublied.ModelesAutorised.
               FirstOrDefault(x => x.ObjetBinded == nouveauModele.ObjetBinded);

            if (modeleAutoriserSecondaire != null)
            {
                // The nested action is built on the sub-report, so its own
                // IsIndicateurPrincipalKPI decides whether it goes any further.
                AddSousAction(new KpiModeleSelectionUndoRedo(modeleAutoriserSecondaire, reportCenterVM.ReportKPIDC.ReportSecondaire));
            }
        }

        if (reportCenterVM.IsIndicateurPrincipalKPI && !reportCenterVM.ReportKPIDC.ReportTertiaire.ListeChampsCellules.Any())
        {
            ModelePubliedVM? modeleAutoriserTertiaire = reportCenterVM.ReportKPIDC.ReportTertiaire.SelectedDossierPublied.ModelesAutorised.
                FirstOrDefault(x => x.ObjetBinded == nouveauModele.ObjetBinded);

            if (modeleAutoriserTertiaire != null)
            {
                AddSousAction(new KpiModeleSelectionUndoRedo(modeleAutoriserTertiaire, reportCenterVM.ReportKPIDC.ReportTertiaire));
            }
        }
    }
}
