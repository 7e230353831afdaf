/*
 * Requests the XRPFlexProprietes of one extension in one project, answered as RetourAvecErreur of
 * XRPFlexProprietes; both ids are fixed once the record is built, unless a with-expression or
 * object initializer sets them.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionXRPFlex;
using MyException.FW.Classe;

namespace Extension.Event.MediatR.ExtensionXRPFlex.Queries;

public sealed record XRPFlexQuery : IExtensionFilter, IQuery<RetourAvecErreur<XRPFlexProprietes>>
{
    public XRPFlexQuery(string IdProject, string IdExtension)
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
