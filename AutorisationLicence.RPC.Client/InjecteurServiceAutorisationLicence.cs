using MyBuilder.Engine.Service;

namespace AutorisationLicence.RPC.Client;

/// <summary>
/// Registers the gRPC client as the licence-authorisation service that the engine's factory creates.
/// </summary>
public static class InjecteurServiceAutorisationLicence
{
    public static void Initialiser()
    {
        FabriqueServiceLicenceAutorisation.Initialiser(configuration => new ServiceAutorisationLicenceGRPC(configuration));
    }
}
