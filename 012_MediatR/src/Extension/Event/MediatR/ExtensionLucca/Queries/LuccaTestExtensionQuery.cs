/*
 * Carries a project id and an extension id in an immutable request answered by RetourAvecErreur of
 * TestExtensionResult; because it implements IExtensionFilter, ExtensionQuery can also wrap it.
 */
using Extension.Domain.Commun;
using MyException.FW.Classe;

namespace Extension.Event.MediatR.ExtensionLucca.Queries;

public sealed record LuccaTestExtensionQuery : IExtensionFilter, IQuery<RetourAvecErreur<TestExtensionResult>>
{
    public LuccaTestExtensionQuery(string IdProject, string IdExtension)
    {
        this.IdProject = IdProject;
        this.IdExtension = IdExtension;
    }

    public string IdProject { get; init; }

    public string IdExtension { get; init; }

    /// <summary>
    /// Returns both ids in constructor order, so var (project, extension) = query unpacks them.
    /// </summary>
    public void Deconstruct(out string IdProject, out string IdExtension)
    {
        IdProject = this.IdProject;
        IdExtension = this.IdExtension;
    }
}
