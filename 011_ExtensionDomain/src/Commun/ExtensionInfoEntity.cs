/*
 * Record that carries descriptive extension data alongside the IdExtension and IdProject pair, so
 * it can be used wherever an IExtensionFilter is expected.
 */
namespace Extension.Domain.Commun;

public sealed record ExtensionInfoEntity : IExtensionFilter
{
    public ExtensionInfoEntity() { }

    public string IdExtension { get; init; }

    public string IdProject { get; init; }

    public string ExtensionName { get; init; }

    public string ProductKey { get; init; }

    public string Version { get; init; }

    public string Description { get; init; }
}
