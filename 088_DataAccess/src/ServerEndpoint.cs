/*
 * Immutable pair of host and port for one server entry.
 */
namespace DataAccess
{
	internal sealed class ServerEndpoint
	{
		public readonly string Host;

		public readonly int Port;

		public ServerEndpoint(string host, int port)
		{
			Host = host;
			Port = port;
		}
	}
}
