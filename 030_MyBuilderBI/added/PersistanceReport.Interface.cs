using MyBuilder.BI.BI.Classe;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Classe;

namespace MyBuilder.BI.Persistance.Interface;

/// <summary>
/// The members of the report persistence that PersistanceReportHelper and the messenger's scanner (070) call through
/// the interface and that its piece does not declare (PersistanceReport holds them).
/// </summary>
public partial interface IPersistanceReport
{
    IRetourAvecErreur Charger(ReportExecutableBase report, string commentaire);

    IRetourAvecErreur ChargerReport(ReportExecutableBase report, GroupePersistantDico groupe, bool isChargerDepuisGray);

    string Enregistrer(StructureTableau structureTableauCommentaire, ReportExecutableBase report);
}
