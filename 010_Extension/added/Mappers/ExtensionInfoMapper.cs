using Extension.Domain.Commun;

using TelbeZa.ExtensionManagerAPI.RPC;

namespace Extension.BE.Grpc.Client.Mappers;

/// <summary>
/// Mapper pour les extensions.
/// </summary>
public static class ExtensionInfoMapper
{
    /// <summary>
    /// Mappe l'extension reçue en information d'extension.
    /// </summary>
    public static ExtensionInfoEntity MapToInfo(this ExtensionProto source) => new()
    {
        IdExtension = source.IdExtension,
        IdProject = source.IdProject,
        ExtensionName = source.ExtensionName,
        ProductKey = source.ProductKey,
        Version = source.Version,
        Description = source.Description,
    };
}
