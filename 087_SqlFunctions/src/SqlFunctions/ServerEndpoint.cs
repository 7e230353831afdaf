namespace SqlFunctions
{
    /// <summary>
    /// Holds one host and port. Both are fixed once the endpoint is built.
    /// </summary>
    internal sealed class ServerEndpoint
    {
        public readonly string Host;

        public readonly int Port;

        public ServerEndpoint(string host, int port)
        {
            this.Host = host;
            this.Port = port;
        }
    }
}
