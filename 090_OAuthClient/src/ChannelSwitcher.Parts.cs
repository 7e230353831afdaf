namespace OAuthClient
{
	/// <summary>The base of ChannelSwitcher (the failover and load balancing of a session over its servers); ChannelSwitcher calls none of its members, so it has none.</summary>
	internal abstract class ClusterBase
	{
	}

	/// <summary>ChannelSwitcher's name for the log of the session it switches: the connection's log line of a level (IConnection.bU).</summary>
	internal static class ChannelSwitcherNames
	{
		public static void bU(this IDataSession session, string message, int level)
		{
			((IConnection)session).bU(message, level);
		}
	}
}
