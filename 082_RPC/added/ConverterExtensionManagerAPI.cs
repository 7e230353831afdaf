using MyIdentity.BI.DTO;
using MyKernel.BI.BI.Classe;
using TelbeZa.ExtensionManagerAPI.RPC;

namespace MyServer.RPC.ServiceExtension;

/// <summary>The replies of the extension-manager API: a project's extension and the connections of an extension.</summary>
internal static class ConverterExtensionManagerAPI
{
    internal static ExtensionProto GetExtensionProto(this ExtensionDTO extension, string idProjet) => new()
    {
        IdExtension = extension.IdExtension ?? string.Empty,
        ProductKey = extension.CleProduit ?? string.Empty,
        Version = extension.Version ?? string.Empty,
        ExtensionName = extension.Nom ?? string.Empty,
        IdProject = idProjet,
        Description = extension.Commentaire ?? string.Empty,
    };

    internal static ConnectionsProto GetConnexionProto(this IEnumerable<ConnexionBaseDeDonnee> connexions) => new()
    {
        List = { connexions.Select(c => new ConnectionProto { IdConnection = c.Identifiant ?? string.Empty, ConnectionName = c.Nom ?? string.Empty }) }
    };
}
