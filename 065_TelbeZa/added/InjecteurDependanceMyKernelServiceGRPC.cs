using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Fabrique;
using MyKernel.BI.Fabrique;
using MyKernel.BI.Service.Authentification;

namespace MyKernel.RPC.Client;

/// <summary>
/// Wires the kernel's gRPC clients into the kernel factories: project persistence,
/// authentication (against a server configuration), Graph token retrieval and licence users.
/// </summary>
public static class InjecteurDependanceMyKernelServiceGRPC
{
    public static void Initialiser()
    {
        FabriquePersistanceMySystemSimple.Initialiser((configuration, callBack) => new ServicePersistanceMySystemGRPC(configuration, callBack));
        FabriqueAuthentificationSimple.Initialiser((configuration, callBack) => new ServiceAuthentificationGRPC((MyIdentity.BI.Interface.IReadOnlyConfigurationServeur)configuration, callBack));
        FabriqueTokenGraphRecuperationSimple.Initialiser(configuration => new ServiceTokenGraphRecuperationGRPC(FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration))));
        FabriqueUtilisateurLicenceSimple.Initialiser(configuration => new ServiceUtilisateurLicenceGRPC(FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration))));
    }
}
