/*
 * Connector exception that passes its message, stack trace text and inner exception straight to
 * ConnectorException.
 */
namespace ODataProvider
{
    class ProviderException : ConnectorException
    {
        public ProviderException(string message, string stacktrace, System.Exception inner) : base(message, stacktrace, inner)
        {
        }
    }
}
