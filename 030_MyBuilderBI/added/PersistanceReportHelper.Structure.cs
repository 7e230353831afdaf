using MyBuilder.BI.BI.Classe;
using MyException.FW.Interface;

namespace MyBuilder.BI.Persistance.Helper;

/// <summary>
/// The reading of a table or chart structure from a sheet comment, as FabriqueReport calls it (written from its calls).
/// </summary>
public static partial class PersistanceReportHelper
{
    public static IRetourAvecErreur InitialiserStructureTableau(StructureTableau structureTableau, string commentaire) => Charger(structureTableau, commentaire);

    public static IRetourAvecErreur InitialiserStructureTableau(StructureGraphique structureGraphique, string commentaire) => Charger(structureGraphique, commentaire);
}
