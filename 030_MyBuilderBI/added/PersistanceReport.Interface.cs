using MyBuilder.BI.BI.Classe;
using MyException.FW.Interface;

namespace MyBuilder.BI.Persistance.Interface;

/// <summary>
/// The members of the report persistence that PersistanceReportHelper calls through the interface and that its piece
/// does not declare (PersistanceReport holds them).
/// </summary>
public partial interface IPersistanceReport
{
    IRetourAvecErreur Charger(ReportExecutableBase report, string commentaire);

    string Enregistrer(StructureTableau structureTableauCommentaire, ReportExecutableBase report);
}
