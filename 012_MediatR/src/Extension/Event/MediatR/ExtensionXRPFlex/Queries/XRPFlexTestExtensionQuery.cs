/*
 * Holds the same two ids as XRPFlexQuery but asks for a RetourAvecErreur of TestExtensionResult,
 * so it remains a separate request type from XRPFlexQuery and LuccaTestExtensionQuery even when
 * the ids match.
 */
using Extension.Domain.Commun;
using MyException.FW.Classe;

namespace Extension.Event.MediatR.ExtensionXRPFlex.Queries;

public sealed record XRPFlexTestExtensionQuery : IExtensionFilter, IQuery<RetourAvecErreur<TestExtensionResult>>
{
    public XRPFlexTestExtensionQuery(string IdProject, string IdExtension)
    {
        this.IdProject = IdProject;
        this.IdExtension = IdExtension;
    }

    public string IdProject { get; init; }

    public string IdExtension { get; init; }

    public void Deconstruct(out string IdProject, out string IdExtension)
    {
        IdProject = this.IdProject;
        IdExtension = this.IdExtension;
    }
}
