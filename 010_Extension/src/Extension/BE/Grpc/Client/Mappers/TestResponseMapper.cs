using TelbeZa.ExtensionManagerAPI.RPC;

namespace Extension.BE.Grpc.Client.Mappers;

/// <summary>
/// Mapper pour la connexion.
/// </summary>
public static class TestResponseMapper
{
    /// <summary>
    /// Mappe la réponse en résultat de test d'extension.
    /// </summary>
    /// <param name="source">Réponse du test de connexion.</param>
    /// <returns>Résultat de test d'extension.</returns>
    public static Extension.Domain.Commun.TestExtensionResult MapToResult(this TestConnectionResponse source) =>
        new(source.CanConnect, source.ErrorMessage);
}
