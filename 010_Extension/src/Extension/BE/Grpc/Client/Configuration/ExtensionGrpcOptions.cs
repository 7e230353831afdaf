namespace Extension.BE.Grpc.Client.Configuration;

/// <summary>
/// Paramètres de configuration pour le client gRPC.
/// </summary>
public sealed class ExtensionGrpcOptions
{
    /// <summary>
    /// Nom de la section dans le fichier de configuration.
    /// </summary>
    public const string SECTION_NAME = "ExtensionGrpc";

    /// <summary>
    /// URL du channel gRPC.
    /// </summary>
    public string ChannelUrl { get; set; } = string.Empty;

    /// <summary>
    /// Timeout en secondes pour les appels gRPC.
    /// </summary>
    public int? TimeOutInSeconds { get; set; }
}
