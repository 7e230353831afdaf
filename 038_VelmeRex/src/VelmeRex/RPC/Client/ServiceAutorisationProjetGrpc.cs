/*
 * Answers product-authorisation questions for a project or dashboard by forwarding them to a
 * remote gRPC service and turning the replies into AutorisationProduitDTO lists. The constructor
 * builds a channel from the server configuration once, and both query methods reuse that client.
 * Each query copies the IsAutorise and Produit fields of every returned entry, in reply order.
 */
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Service.Interface;
using MyException.FW.Classe;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Helper;
using TelbeZa.RPC;

namespace VelmeRex.RPC.Client;

/// <summary>
/// Client-side adapter that answers IVelmeRexAutorisationProjet by calling the remote authorisation
/// service over gRPC; it holds a single generated client for its lifetime.
/// </summary>
public class ServiceAutorisationProjetGrpc : IVelmeRexAutorisationProjet
{
    private readonly CenterAutorisationProjetService.CenterAutorisationProjetServiceClient mClient;

    /// <summary>The client of the configuration that InjecteurDependanceCenterAutorisationProjetGrpc.Initialiser received.</summary>
    public ServiceAutorisationProjetGrpc() : this(InjecteurDependanceCenterAutorisationProjetGrpc.Configuration) { }

    public ServiceAutorisationProjetGrpc(IReadOnlyConfigurationServeur configuration)
    {
        // Channel options come from the configuration first, because the factory needs them
        // alongside the configuration to build the channel.
        var channel = MyGrpcClientHelper.GenererChannelOptions(configuration);
        var grpcChannel = FabriqueGrpcChannel.Fabriquer(configuration, channel);
        mClient = new CenterAutorisationProjetService.CenterAutorisationProjetServiceClient(grpcChannel);
    }

    public RetourAvecErreur<List<AutorisationProduitDTO>> GetAutorisationProduitsParProjetID(string projectId, string login)
    {
        // Any exception from this call reaches the caller unchanged, since nothing here catches
        // it.
        var result = mClient.GetAutorisationProduit(new GetAutorisationProduitRequest { ProjectID = projectId, Login = login });

        var autorisations = new List<AutorisationProduitDTO>();

        // An empty reply gives an empty list, not null.
        foreach (var autorisation in result.Autorisations)
        {
            autorisations.Add(new AutorisationProduitDTO
            {
                IsAutorise = autorisation.IsAutorise,
                Produit = autorisation.Produit
            });
        }

        // Every successful call is wrapped with the same fixed arguments, whatever the reply
        // holds.
        return new RetourAvecErreur<List<AutorisationProduitDTO>>(autorisations, true, false, null, null, false, null);
    }

    public RetourAvecErreur<(List<AutorisationProduitDTO> autorisations, bool isAuthorisationModification)> GetAutorisationModificationParDashboardID(string projectId, string dashboardId, string login)
    {
        var result = mClient.GetAutorisationModificationParDashboardID(new GetAutorisationModificationParDashboardIDRequest { ProjectID = projectId, DashboardID = dashboardId, Login = login });

        // The tuple becomes the declared return type through a conversion defined on that type;
        // IsProprietaireDashboard fills the isAuthorisationModification slot.
        return (result.Autorisations.Select(it => new AutorisationProduitDTO
        {
            IsAutorise = it.IsAutorise,
            Produit = it.Produit
        }).ToList(),result.IsProprietaireDashboard);
    }
}
