/*
 * Immutable pair of project and extension identifiers implementing IExtensionFilter, with explicit
 * constructor, init properties and deconstruction in the same order (IdProject, IdExtension).
 */
namespace Extension.Domain.Commun;

public sealed record ExtensionFilter : IExtensionFilter
{
    public ExtensionFilter(string IdProject, string IdExtension)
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
