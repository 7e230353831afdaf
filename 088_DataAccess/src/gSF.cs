namespace DataAccess
{
	internal static class gSF
	{
		// TcpListenerBase.SetActive's fallback address when no host is set, UseAnyAddress is on and the socket of the wanted
		// family could not be made (087's LocalAddressProvider.P, 089's AddressUtil.j: not written; the caller settles it): the
		// wildcard address of a family the system supports.
		public static System.Net.IPAddress w()
		{
			return System.Net.Sockets.Socket.OSSupportsIPv4 ? System.Net.IPAddress.Any : System.Net.IPAddress.IPv6Any;
		}
	}
}
