/*
 * Requests the Authorization entries for one user license in one project; unlike the other
 * requests here, its answer is a bare List rather than a RetourAvecErreur.
 */
using Extension.Domain.Commun;

namespace Extension.Event.MediatR.Extensions.Requests;

public sealed record AuthorizationsQuery : IQuery<List<Authorization>>
{
    public AuthorizationsQuery(string IdProject, string IdUserLicense)
    {
        this.IdProject = IdProject;
        this.IdUserLicense = IdUserLicense;
    }

    public string IdProject { get; init; }

    public string IdUserLicense { get; init; }

    public void Deconstruct(out string IdProject, out string IdUserLicense)
    {
        IdProject = this.IdProject;
        IdUserLicense = this.IdUserLicense;
    }
}
