/*
 * Asks for a RetourAvecErreur of bool about one extension within one project; implementing
 * IExtensionFilter lets the same id pair be handed to ExtensionQuery.
 */
using Extension.Domain.Commun;
using MyException.FW.Classe;

namespace Extension.Event.MediatR.Extensions.Checks;

public sealed record CheckExtensionQuery : IExtensionFilter, IQuery<RetourAvecErreur<bool>>
{
    public CheckExtensionQuery(string IdProject, string IdExtension)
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
