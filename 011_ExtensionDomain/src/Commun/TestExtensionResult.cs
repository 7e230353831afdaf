/*
 * Outcome of a connection test: whether it could connect plus an error message, with a ready-made
 * success value.
 */
namespace Extension.Domain.Commun;

public sealed record TestExtensionResult
{
    /// <summary>
    /// Shared instance with CanConnect true and an empty message.
    /// </summary>
    public static TestExtensionResult Success = new(true, string.Empty);

    public TestExtensionResult(bool CanConnect, string ErrorMessage)
    {
        this.CanConnect = CanConnect;
        this.ErrorMessage = ErrorMessage;
    }

    public bool CanConnect { get; init; }

    public string ErrorMessage { get; init; }

    public void Deconstruct(out bool CanConnect, out string ErrorMessage)
    {
        CanConnect = this.CanConnect;
        ErrorMessage = this.ErrorMessage;
    }
}
