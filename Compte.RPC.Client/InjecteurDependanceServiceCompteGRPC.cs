using MyIdentity.Service.Helper;
using MyKernel.BI.Service.Compte;

namespace Compte.RPC.Client;

/// <summary>
/// Wires the account service's gRPC client into FabriqueServiceCompte.
/// </summary>
public static class InjecteurDependanceServiceCompteGRPC
{
    public static void Initialiser()
    {
        FabriqueServiceCompte.Initialiser(configuration => new ServiceCompteGRPC(FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration))));
    }
}
