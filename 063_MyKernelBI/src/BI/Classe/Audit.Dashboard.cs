using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les paramètres d'audit d'un onglet de tableau de bord (037 MoteurDashboard).
    /// </summary>
    public sealed partial class AuditParametres
    {
        public static AuditParametres GetAuditParametreDashBoardOnglet(AuditParametresDashBoard dashboard, string tabName)
            => new AuditParametres(null, dashboard, new AuditParametresDashBoardOnglet(tabName), null, null);
    }

    /// <summary>
    /// L'ouverture d'un onglet de tableau de bord, enregistrée dans le journal du projet pour chaque destinataire de
    /// l'audit, par la persistance que le serveur lui a donnée (aucune : rien à enregistrer).
    /// </summary>
    public sealed partial class Audit
    {
        public RetourAvecErreur EnregistrerAuditDashboard(AuditParametres parametres)
        {
            if (PersistanceMySystem == null || parametres.Dashboard == null)
                return RetourAvecErreur.OperationReussie;
            var maintenant = DateTime.Now;
            var logs = _destinataires.Where(d => d != null)
                .Select(d => new DetailedDashboardLogsDTO(maintenant, d!.Login, d.Prenom, d.Nom, parametres.Dashboard.DashboardId, parametres.Dashboard.DashboardNom, parametres.DashboardOnglet?.TabName ?? string.Empty, ExecutionGuid, parametres.Dashboard.IsEmbedded))
                .ToList();
            return logs.Count == 0 ? RetourAvecErreur.OperationReussie : PersistanceMySystem.EnregistrerAuditChamp(logs);
        }
    }
}
