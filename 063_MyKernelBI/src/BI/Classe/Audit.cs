using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Used by 065 ConverterKernelHelper and 031 ProcessusReporting: the kind of
    /// execution being audited, the machine it runs on, its recipients and its execution id.
    /// </summary>
    public sealed partial class Audit
    {
        private readonly List<AuditUtilisateur?> _destinataires;

        public Audit(EnumExecutionTypeAudit executionTypeAudit)
            : this(executionTypeAudit, Environment.MachineName, new List<AuditUtilisateur?>(), Guid.NewGuid())
        {
        }

        private Audit(EnumExecutionTypeAudit executionTypeAudit, string machineNom, List<AuditUtilisateur?> destinataires, Guid executionGuid)
        {
            ExecutionTypeAudit = executionTypeAudit;
            MachineNom         = machineNom;
            _destinataires     = destinataires;
            ExecutionGuid      = executionGuid;
        }

        public EnumExecutionTypeAudit ExecutionTypeAudit { get; }

        public string MachineNom { get; }

        public IReadOnlyList<AuditUtilisateur?> Destinataires => _destinataires;

        public Guid ExecutionGuid { get; }

        public static Audit GetAuditPourProto(EnumExecutionTypeAudit executionTypeAudit, string machineNom, List<AuditUtilisateur> destinataires, Guid executionGuid)
        {
            return new Audit(executionTypeAudit, machineNom, destinataires.Cast<AuditUtilisateur?>().ToList(), executionGuid);
        }
    }
}
