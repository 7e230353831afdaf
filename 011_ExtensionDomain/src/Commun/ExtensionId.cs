/*
 * Identifier made by concatenating the product key and version, with every dot turned into an
 * underscore.
 */
namespace Extension.Domain.Commun;

public sealed record ExtensionId : IEntityId<ExtensionId>
{
    public ExtensionId(string cleProduit, string verion)
    {
        // For example "ABC" and "1.2.0" give "ABC1_2_0".
        Value = cleProduit + verion;
        Value = Value.Replace('.', '_');
    }

    public string Value { get; }
}
