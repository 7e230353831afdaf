/*
 * Holds a service name, aliases as an int, a 16-bit port and a protocol string.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct servent
	{
		public string name;

		public int aliases;

		public short port;

		public string protocol;
	}
}
