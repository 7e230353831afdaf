/*
 * Log-database service contract in which most calls take the database path. It covers a state
 * check, the audit switch and retention days, and writing field, distribution and dashboard audit
 * entries. It also covers impact-and-dependency queries and purging. Results come back as
 * error-carrying objects.
 */
using MyKernel.BI.BI.Classe;
using System.Collections.Generic;
using System.ServiceModel;
using MyException.FW.Classe;

namespace MyKernel.BI.Service.Log
{
    public interface IPersistanceLogSimple
    {
        RetourAvecErreur VerifierEtatBase(string pathDatabase);

        RetourAvecErreur<bool> GetIsAuditActived(string pathDatabase);

        RetourAvecErreur SetIsAuditActived(string pathDatabase, bool isActived);

        /// <summary>
        /// Retention is counted in whole days as an int.
        /// </summary>
        RetourAvecErreur<int> GetAuditDureeConservationEnJours(string pathDatabase);

        RetourAvecErreur SetAuditDureeConservationEnJours(string pathDatabase, int AuditDureeConservationEnJours);

        RetourAvecErreur EnregistrerAuditChamp(string pathDatabase, List<DetailedFieldLogsDTO> detailedFieldLogsDtos);

        RetourAvecErreur EnregistrerAuditDiffusionProgrammation(string pathDataBase, List<DetailedDistributionLogsDTO> detailedDistributionLogsDtos);

        RetourAvecErreur EnregistrerAuditDashboard(string pathDataBase, List<DetailedDashboardLogsDTO> detailedDashboardLogsDtos);

        /// <summary>
        /// Keys the result by (project id, workbook id) pair, each with its list of impacted items,
        /// built from a set of (project id, id) field keys.
        /// </summary>
        RetourAvecErreur<Dictionary<(string idProjet, string idClasseur), List<ImpactEtDependanceItemImpacted>>> GetImpactsEtDependancesClasseursImpacted(string pathDataBase, IEnumerable<(string idProjet, string idClose)> idChamps);

        /// <summary>
        /// Takes a dictionary shaped like the one returned above, with a system path rather than a
        /// database path.
        /// </summary>
        RetourAvecErreur ChargerImpactsEtDependancesLecteurs(string configurationCheminMySystem, Dictionary<(string idProjet, string idClasseur), List<ImpactEtDependanceItemImpacted>> itemsImpacteds);

        RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>> GetImpactEtDependanceDetailClasseur(string pathDataBase, ImpactEtDependanceAnalyseDetailParametres parametres);

        RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>> GetImpactEtDependanceDetailDiffusion(string pathDataBase, ImpactEtDependanceAnalyseDetailParametres parametres);

        RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>> GetImpactEtDependanceDetailTableauDeBord(string pathDataBase, ImpactEtDependanceAnalyseDetailParametres parametres);

        RetourAvecErreur PurgeLog(string pathDataBase);
    }

}
