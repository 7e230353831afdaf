/*
 * Describes an extension of type XRPFLEX, pairing the shared identity and properties held by the
 * base with XRPFlex-specific properties that decide whether it counts as configured.
 */
using Extension.Domain.Commun;

namespace Extension.Domain.ExtensionXRPFlex;

public sealed class ExtensionXRPFlex : ExtensionBase
{
    public const string TYPE_NAME = "XRPFLEX";

    private readonly XRPFlexProprietes _proprietesXRPFlex;

    public ExtensionXRPFlex(
        ExtensionId id,
        ExtensionProprietes extensionProprietes,
        XRPFlexProprietes proprietesXRPFlex)
        : base(id, extensionProprietes) =>
        _proprietesXRPFlex = proprietesXRPFlex;

    public override string Type
    {
        get => TYPE_NAME;
    }

    /// <summary>
    /// Delegates entirely to the XRPFlex properties.
    /// </summary>
    public override bool IsConfigured
    {
        get => ProprietesXRPFlex.IsConfigured;
    }

    public XRPFlexProprietes ProprietesXRPFlex
    {
        get => _proprietesXRPFlex;
    }
}
