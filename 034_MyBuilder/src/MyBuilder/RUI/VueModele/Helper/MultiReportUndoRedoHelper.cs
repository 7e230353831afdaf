/*
 * Asks the user to name a new sub-report, proposing a default made unique against the report's
 * existing sub-reports, with the prompt titled for a consolidation or a crossing.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyPersistance.FW.Persistance.Classe;

namespace MyBuilder.RUI.VueModele.Helper
{
    public static class MultiReportUndoRedoHelper
    {
        public static (string? newNom, bool isUserCancel) ProposerNomPourReport(ReportExecutableBase report,
            string message, string nomPardefaut, bool isConsolidation)
        {
            string newNomPardefaut = NomHelper.NouveauNom(report.SousReportList, nomPardefaut, true, false);
            if (Prompt.ShowInputDialog(message, isConsolidation ? MyTranslation.FW.Traduction.rs_ConsolidationDeReport : MyTranslation.FW.Traduction.rs_CroisementDeReport,
                newNomPardefaut, out string? newName))
            {
                return (newName, false);
            }
            // A cancel returns an empty string, not null, together with isUserCancel set to true;
            // a confirmed prompt returns the entered value as it is.
            return (string.Empty, true);
        }
    }
}
