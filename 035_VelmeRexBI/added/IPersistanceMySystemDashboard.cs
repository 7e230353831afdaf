using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;

namespace VelmeRex.BI.Persistance.Interface
{
    /// <summary>
    /// A client persistence that also loads and saves dashboards: the dashboard helpers
    /// (InterfacePersistanceMySystemClientDashboardHelper) go through its persistence service, and its implementers
    /// (PersistanceMySystemCenterClient, 027's PersistanceMySystemClientAdministrator, the server's client) give both members.
    /// </summary>
    public interface IPersistanceMySystemDashboard
    {
        IPersistanceMySystemSimple ServicePersistanceMySystem { get; }

        Jeton Jeton { get; }
    }
}
