using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.BI.Classe
{
    public sealed partial class AuditParametres
    {
        public static AuditParametres GetAuditParametreDiffusion(AuditParametresProgrammation? programmation, AuditParametresDiffusion diffusion)
            => new AuditParametres(null, null, null, programmation, diffusion);
    }

    public sealed partial class Audit
    {
        public Audit(EnumExecutionTypeAudit executionTypeAudit, Guid executionGuid)
            : this(executionTypeAudit, Environment.MachineName, new List<AuditUtilisateur?>(), executionGuid)
        {
        }

        public void SetDestinataire(IEnumerable<Utilisateur> utilisateurs)
        {
            _destinataires.Clear();
            _destinataires.AddRange(utilisateurs.OfType<Utilisateur>().Select(u => new AuditUtilisateur(u.Login, u.Prenom, u.Nom, u.Identifiant, false)));
        }

        /// <summary>One distribution entry per recipient, tied to the calling schedule when there is one.</summary>
        public RetourAvecErreur EnregistrerAuditDiffusionProgrammation(bool isErreur, AuditParametres parametres)
        {
            if (PersistanceMySystem == null || parametres.Diffusion == null)
                return RetourAvecErreur.OperationReussie;
            var maintenant = DateTime.Now;
            var logs = _destinataires.Where(d => d != null)
                .Select(d => new DetailedDistributionLogsDTO(maintenant, d!.Login, d.Prenom, d.Nom, parametres.Diffusion.DistributionId, parametres.Diffusion.DistributionNom, isErreur, parametres.Programmation?.ProgrammationId ?? string.Empty, parametres.Programmation?.ProgrammationNom ?? string.Empty, ExecutionGuid))
                .ToList();
            return logs.Count == 0 ? RetourAvecErreur.OperationReussie : PersistanceMySystem.EnregistrerAuditChamp(logs);
        }
    }
}
