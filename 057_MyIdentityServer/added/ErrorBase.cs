namespace MyIdentity.Server;

/// <summary>
/// Base des erreurs du serveur de licences (ErrorException) : une exception avec son message et sa cause.
/// </summary>
internal abstract class ErrorBase : Exception
{
    protected ErrorBase()
    {
    }

    protected ErrorBase(string message) : base(message)
    {
    }

    protected ErrorBase(string message, Exception? innerException) : base(message, innerException)
    {
    }
}
