namespace MyIdentity.BI.Interface;

/// <summary>
/// Configuration du serveur d'identité (readonly).
/// </summary>
public interface IReadOnlyConfigurationServeur
{
    /// <summary>
    /// Nom du serveur
    /// </summary>
    /// <remarks>Peut être null.</remarks>
    string Serveur { get; }
    /// <summary>
    /// Numéro du port
    /// </summary>
    /// <remarks>Peut être null.</remarks>
    int Port { get; }
    /// <summary>
    /// SSL activé ?
    /// </summary>
    bool IsSSL { get; }
}
