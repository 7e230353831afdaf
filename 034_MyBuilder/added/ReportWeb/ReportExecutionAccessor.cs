using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Processus;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyTableur.FW.FW.Interface;

/// <summary>
/// Reads the reports of a workbook for its update window.
/// </summary>
internal sealed class ReportExecutionAccessor
{
    private readonly ManagerProjetBuilder manager;

    internal ReportExecutionAccessor(ManagerProjetBuilder manager) => this.manager = manager;

    /// <summary>
    /// The arguments are the check that gives the cells of the reports to update (all the workbook's reports when
    /// there is none) and the update window. Each report read that the window does not list yet becomes a ticked
    /// element under the window's workbook; a report that cannot be read is a warning.
    /// </summary>
    internal RetourAvecListErreurEtWarnings<List<MiseAJourReportElementVM>> RetournerMiseAJourV2(object[] arguments)
    {
        var verification = (Func<RetourAvecErreur<Tuple<bool, List<IMyRange>>>>)arguments[0];
        var miseAJour = (ReportUpdateVM)arguments[1];
        List<IMyRange> cellules = null;
        if (verification != null)
        {
            var retourVerification = verification();
            if (!retourVerification.IsOperationReussie)
                return new RetourAvecListErreurEtWarnings<List<MiseAJourReportElementVM>>(retourVerification);
            cellules = retourVerification.Retour.Item2;
        }

        var processus = new ProcessusReporting(manager, null, manager.GetPreferenceMaxAllowedMemory());
        var reports = processus.GetReportsClasseurEtFabriquer(miseAJour.TableurGenerer, string.Empty,
            cellule => (cellules == null || cellules.Any(c => c.Equals(cellule))) && !miseAJour.Classeur.Liste.Any(e => cellule.Equals(e.ObjetBinded.Cellule)));
        var retour = new RetourAvecListErreurEtWarnings<List<MiseAJourReportElementVM>>(new List<MiseAJourReportElementVM>());
        retour.Warnings.AddRange(reports.Erreurs);
        retour.Warnings.AddRange(reports.Warnings);
        foreach (ReportExecutionCellule report in reports.Retour)
        {
            report.IsChecked = true;
            retour.Retour.Add(new MiseAJourReportElementVM(report, miseAJour.Classeur, report.GetNomReport(), report.Cellule.NomFeuille, false, report.ReportCharged));
        }
        return retour;
    }
}

/// <summary>
/// The update window's access to the Builder's reports.
/// </summary>
internal static class ManagerProjetBuilderExecutionHelper
{
    extension(ManagerProjetBuilder manager)
    {
        internal ReportExecutionAccessor ReportExecutionAccessor => new(manager);
    }
}
