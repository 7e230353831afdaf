using MyIdentity.BI.Interface;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;

namespace MyIdentity.RPC.Server;

/// <summary>
/// Both overloads share one channel-building path, so a change to how the gRPC channel is
/// configured affects both factories alike.
/// </summary>
public static class InjecteurDependanceMyPersistanceLicenceGRPC
{
    /// <summary>
    /// Initialisation la fabrique du service de persistance des licences via une configuration serveur.
    /// </summary>
    public static void Initialiser()
    {
        // Here the configuration is supplied by each caller of the factory, so every service
        // created can target a different server.
        FabriquePersistanceLicenceSimple.Initialiser(static (ConfigurationServeur configuration) => CreerService(configuration));
    }

    /// <summary>
    /// Initialisation la fabrique du service de persistance des licences via une configuration serveur.
    /// </summary>
    /// <param name="configuration"> La configuration a utilise </param>
    public static void Initialiser(IReadOnlyConfigurationServeur configuration)
    {
        // The configuration captured here is reused for every service the factory creates.
        FabriquePersistanceLicence.Initialiser(() => CreerService(configuration));
    }

    private static ServicePersistanceLicenceGRPC CreerService(IReadOnlyConfigurationServeur configuration)
    {
        return new ServicePersistanceLicenceGRPC(FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration)));
    }
}
