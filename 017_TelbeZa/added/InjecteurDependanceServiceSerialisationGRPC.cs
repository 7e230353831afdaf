using MyAdministrator.BI.Service.Interface;
using MyIdentity.Service.Helper;
using MyKernel.BI.Service.Maintenance;

namespace MyAdministrator.RPC.Client;

/// <summary>
/// Wires this assembly's gRPC clients into the administrator's factories: the serialisation
/// service (MyManagerRepository) and the project maintenance service.
/// </summary>
public static class InjecteurDependanceServiceSerialisationGRPC
{
    public static void Initialiser()
    {
        FabriqueSerialisationSimple.Initialiser((configuration, callBack) => new MyManagerRepository(configuration, callBack));
        FabriqueMaintenanceProjet.Initialiser(configuration => new ServiceClient(FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration))));
    }
}
