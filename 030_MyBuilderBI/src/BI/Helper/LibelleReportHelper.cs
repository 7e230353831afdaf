/*
 * Builds the display text for a report. A heading combines the custom title, or the label of the
 * report type, with the cell address. A sub-label names the project source, folder and model, or a
 * file model's name, or a multi-report description. The overload taking a cell joins the two with
 * " > ", for example "Ventes (B3) > Projet > Dossier > Modele".
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Helper
{
    public static class LibelleReportHelper
    {
        public static string LibelleReport(ReportBuilder report, IMyRange cellule)
        {
            return GetLibelleReport(new ReportExecutionCellule(report, cellule), cellule, true) + " > "
                   + LibelleReport(report);
        }

        public static string GetLibelleReport(ReportExecutionCellule report, IMyRange cellule, bool avecParenthese,
            bool isAvecFeuille = false)
        {
            // A custom title takes priority over the label of the report type.
            string libelle = report.IsTitreReportPersonnalise() ? report.TitreReport() : TypeReportHelper.GetLibelle(report.TypeReport());
            // The absolute address is used only when asked for; otherwise the plain cell address
            // is used.
            string adresse = isAvecFeuille ? cellule.AdresseAbsolue : cellule.Adresse;
            if (avecParenthese)
                libelle += " (" + adresse + ")";
            else
                libelle += " " + adresse;

            return libelle;
        }

        internal static string LibelleReport(ReportBuilder report)
        {
            // The cell is null here because the sub-label never reads it.
            ReportExecutionCellule executionReport = new ReportExecutionCellule(report, null);
            return GetSousLibelleReport(report.ManagerReport, executionReport, report.Modele, report.DossierPublied,
                report.Source);
        }
        
        public static string GetSousLibelleReport(IManagerReport manager, ReportExecutionCellule report, IModeleSource modele, IDossierPublied dossier,
            SourceReportBase source)
        {
            string nom = string.Empty;
            SourceReportProjetBase sourceProjet = source as SourceReportProjetBase;
            // A project source on a single report gives "source > folder > model". In that case
            // the folder must be non-null and the model must be a Modele, or this line throws.
            if (sourceProjet != null && !report.IsMultiReport())
            {
                nom += sourceProjet.Nom + " > " + dossier.Nom + " > " + ((Modele) modele).Nom;
            }
            else
            {
                // A file model gives just its name. A multi-report whose model is not a file model
                // gives its description instead, and any other case returns an empty string.
                ModeleFichier modeleFichier = modele as ModeleFichier;
                if (modeleFichier != null)
                {
                    nom += modeleFichier.Nom;
                }
                else if(report.IsMultiReport())
                {
                    nom = Traduction.rs_MultiReport + " , " + report.GetDescriptionDependenceReport(manager);
                }
            }
            return nom;
        }
    }
}
