/*
 * Property bag for an extension whose six string members are all required, so an object
 * initializer must set every one at creation.
 */
namespace Extension.Domain.Commun;

public sealed class ExtensionProprietes
{
    public ExtensionProprietes() { }

    public required string IdExtension { get; init; }

    public required string Nom { get; init; }

    public required string CleProduit { get; init; }

    public required string Version { get; init; }

    public required string InitProgrammation { get; init; }

    public required string Description { get; init; }
}
