namespace DataAccess
{
	internal partial class ChannelBase
	{
		// TcpSocket's test before "The FirewallHost address is invalid." (087's host.GH(), 089's UZ()): whether the connection
		// goes through a firewall; ChannelBase keeps no firewall settings, so it never does
		public bool VZ() { return false; }
	}
}
