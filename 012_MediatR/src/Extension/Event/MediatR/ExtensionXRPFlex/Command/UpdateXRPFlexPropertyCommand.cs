/*
 * Bundles a project id, an extension id and an XRPFlexProprietesDTO into an immutable command
 * whose declared result is TestExtensionResult; as an IExtensionFilter it can also be the filter
 * of an ExtensionQuery.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionXRPFlex;

namespace Extension.Event.MediatR.ExtensionXRPFlex.Command;

public sealed record UpdateXRPFlexPropertyCommand : IExtensionFilter, ICommandResult<TestExtensionResult>
{
    public UpdateXRPFlexPropertyCommand(string IdProject, string IdExtension, XRPFlexProprietesDTO Proprietes)
    {
        this.IdProject = IdProject;
        this.IdExtension = IdExtension;
        this.Proprietes = Proprietes;
    }

    public string IdProject { get; init; }

    public string IdExtension { get; init; }

    public XRPFlexProprietesDTO Proprietes { get; init; }

    /// <summary>
    /// Returns the three values in constructor order, so var (project, extension, props) = command
    /// unpacks them.
    /// </summary>
    public void Deconstruct(out string IdProject, out string IdExtension, out XRPFlexProprietesDTO Proprietes)
    {
        IdProject = this.IdProject;
        IdExtension = this.IdExtension;
        Proprietes = this.Proprietes;
    }
}
