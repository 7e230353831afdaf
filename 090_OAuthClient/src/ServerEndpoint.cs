/*
 * Host and port pair set once at construction; ChannelSwitcher compares endpoints by these fields.
 */
using System;

namespace OAuthClient
{
	internal sealed class ServerEndpoint {
		public readonly String Host;

		public readonly Int32 Port;

		public ServerEndpoint(String host, Int32 port) {
			Host = host;
			Port = port;
		}
	}
}
