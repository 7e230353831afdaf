using MyKernel.BI.BI.Classe;
using System.Collections.Concurrent;
using MyServer.Service.Classe.Scan;

/// <summary>
/// Same tables as the other scan operations, but with no project source.
/// </summary>
internal sealed class DashboardOperation
{
    private readonly GalroVik.FW.Diagnostics.EspionGC espion;
    private readonly ConcurrentDictionary<Modele, MyServer.Service.Classe.Scan.UtilisationModele> usagesModeles;
    private readonly ConcurrentDictionary<(Modele Modele, Champ Champ), MyServer.Service.Classe.Scan.UtilisationModele> usagesChamps;

    public DashboardOperation(ScanneurProjet scanneur)
    {
        espion = GalroVik.FW.Diagnostics.EspionGC.Creer(this, GalroVik.FW.Helper.EnumLogHelper.IsActived(GalroVik.FW.Helper.EnumJournalDiagnostic.Memoire));
        usagesModeles = scanneur.UsagesModeles;
        usagesChamps = scanneur.UsagesChamps;
    }
}
