/*
 * Asks for a RetourAvecErreur of bool keyed only by a project id.
 */
using MyException.FW.Classe;

namespace Extension.Event.MediatR.Extensions.Checks;

public sealed record CheckProjectQuery : IQuery<RetourAvecErreur<bool>>
{
    public CheckProjectQuery(string IdProject) => this.IdProject = IdProject;

    public string IdProject { get; init; }

    /// <summary>
    /// Enables positional patterns such as CheckProjectQuery(var id).
    /// </summary>
    public void Deconstruct(out string IdProject)
    {
        IdProject = this.IdProject;
    }
}
