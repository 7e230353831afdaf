namespace Extension.API.DTO;

/// <summary>
/// Validation extension result
/// </summary>
public sealed record TestExtensionDto
{
    /// <summary>
    /// No check ties ErrorMessage to CanConnect; both are stored exactly as passed.
    /// </summary>
    public TestExtensionDto(bool CanConnect, string ErrorMessage)
    {
        this.CanConnect = CanConnect;
        this.ErrorMessage = ErrorMessage;
    }

    /// <summary>
    /// Is the connection successful ?
    /// </summary>
    public bool CanConnect { get; init; }
    
    /// <summary>
    /// Error message returned
    /// </summary>
    public string ErrorMessage { get; init; }

    /// <summary>
    /// Order matches the constructor for positional deconstruction.
    /// </summary>
    public void Deconstruct(out bool CanConnect, out string ErrorMessage)
    {
        CanConnect = this.CanConnect;
        ErrorMessage = this.ErrorMessage;
    }
}
