using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;

namespace MyServer.RPC;

/// <summary>
/// A dashboard or dashboard folder loaded from the saved item that a client sends.
/// </summary>
internal static class DashboardChargementHelper
{
    internal static RetourAvecListErreur Charger(this DashboardBase dashboard, GroupePersistantBinaire groupe) =>
        dashboard.Charger(groupe.ToGroupePersistantDico(), EnumEnregistrerArgs.Default, false);
}
