namespace Extension.API.DTO;

/// <summary>
/// Data of the extension depends on the connected project
/// </summary>
public sealed record ProjectFilterDto
{
    public ProjectFilterDto(string IdProject, string IdExtension)
    {
        this.IdProject = IdProject;
        this.IdExtension = IdExtension;
    }
    /// <summary>
    /// Identifier project
    /// </summary>
    public string IdProject { get; init; }
    
    /// <summary>
    /// Identifier extension
    /// </summary>
    public string IdExtension { get; init; }

    /// <summary>
    /// Order is project then extension, matching the constructor; both are strings, so swapping the
    /// two compiles silently.
    /// </summary>
    public void Deconstruct(out string IdProject, out string IdExtension)
    {
        IdProject = this.IdProject;
        IdExtension = this.IdExtension;
    }
}
