/*
 * Domain extension of type LUCCA holding Lucca connection properties; it reports itself configured
 * only when those properties hold both a usable absolute URL and a non-empty access token.
 */
using Extension.Domain.Commun;

namespace Extension.Domain.ExtensionLucca;

public sealed class ExtensionLucca : ExtensionBase
{
    public const string TYPE_NAME=$"LUCCA";

    private readonly LuccaProprietes _proprietesLucca;

    public ExtensionLucca(ExtensionId id,ExtensionProprietes extensionProprietes,LuccaProprietes proprietesLucca) : base(id,extensionProprietes) => _proprietesLucca=proprietesLucca;

    public override String Type => TYPE_NAME;

    public override Boolean IsConfigured => ProprietesLucca.IsConfigured;

    public LuccaProprietes ProprietesLucca => _proprietesLucca;
}
