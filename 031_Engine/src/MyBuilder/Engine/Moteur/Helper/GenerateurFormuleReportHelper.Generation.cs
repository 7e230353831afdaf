using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Source.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.Engine.Moteur.Helper
{
    public static partial class GenerateurFormuleReportHelper
    {
        /// <summary>
        /// Generates the formulas of the report's fields and of the WHERE and HAVING filters used for
        /// the run. Field formulas may be computed by SQL only when nothing forces a computation
        /// outside the query; the correspondence tables come from the retriever when one is used,
        /// else from the project. When asked, the retriever is then filled with the named ranges
        /// that the filters and fields read from the tableur.
        /// </summary>
        private static IRetourAvecErreur GenererToutesLesFormules(ReportExecutableBase report, RecuperateurValeurs recuperateur, bool isRemplirRecuperateur, bool isUtiliserRecuperateur,
            GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, FiltreGroupe filtreWherePourExecution, FiltreGroupe filtreHavingPourExecution, bool isAutoriserTableur,
            TableurBase tableur, IMyRange cellule, bool isTableauCroise, bool isZoneVideDonneAll, bool isFromCenter, bool forcerUtilisationChampsInactifs)
        {
            IReadOnlyTableCorrespondanceOwner tablesCorrespondance = isUtiliserRecuperateur && recuperateur != null ? recuperateur : report.GetProjet();
            bool isTraductionSQLPossible = report.Modele?.IsTraductionSQLPossible(EnumTypeExecution.Report) ?? false;
            List<ChampReport> champs = report.GetChampsReport(true, true, !forcerUtilisationChampsInactifs);

            // A spreadsheet calculation is refused for a pivot table fed by data, whose cells are
            // computed by the engine itself.
            bool isAutoriserCalculTableur = isAutoriserTableur && !isTableauCroise;
            bool isAutoriseCalculSQL = !report.IsCalculHorsRequeteNecessaire(champs, filtreHavingPourExecution, filtreWherePourExecution)
                && !(filtreWherePourExecution != null && IsChampReportUtiliseDansFiltres(champs, filtreWherePourExecution))
                && !champs.Any(IsFormuleAvecParametre);

            foreach (ChampReport champ in champs)
            {
                IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retour = ExecutionHelper.GenererFormulesChampsCalculed(champ, isAutoriserCalculTableur, isAutoriseCalculSQL, report,
                    report.IsMultiReport, tablesCorrespondance, isTraductionSQLPossible, EnumTypeExecution.Report);
                if (!retour.IsOperationReussie)
                {
                    return retour;
                }
            }

            var generateur = new ContainerGenerateurIdentifiantChamp(report);
            foreach (FiltreGroupe filtre in new[] { filtreWherePourExecution, filtreHavingPourExecution }.Where(x => x != null))
            {
                bool isFiltreSQL = isAutoriseCalculSQL && !filtre.Enumerer().OfType<Filtre>().Any(x => x.IsFiltreLiaisonOuFormuleAvecChamp());
                RetourAvecErreur retour = ExecutionHelper.GenererFormuleFiltreGroupe(filtre, generateur, report, tablesCorrespondance, isFiltreSQL, isTraductionSQLPossible, EnumTypeExecution.Report);
                if (!retour.IsOperationReussie)
                {
                    return retour;
                }
            }

            if (isRemplirRecuperateur && recuperateur != null && tableur != null)
            {
                var classeur = new RetourAvecErreurDisposable<TableurBase>(tableur);
                IEnumerable<FormuleExecutionValeursZone> zones = champs.Select(x => new FormuleExecutionValeursZone(x.Calcul, x.Type, x.Agregation, x.Identifiant, x.FormuleTelbeZa, null, EnumTri.Aucun, null, x.IsPodium, x.Podium));
                return recuperateur.RemplirRecuperateurValeursZonesReport(() => classeur, cellule, report.TypeReport == EnumTypeReport.Cellule, filtreWherePourExecution, filtreHavingPourExecution, zones);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// True when the formula part names a field, a plain one or a link.
        /// </summary>
        private static bool IsTieuChampOuLiaison(this FormuleChamp formuleChamp)
        {
            return formuleChamp.Champ != null;
        }
    }
}
