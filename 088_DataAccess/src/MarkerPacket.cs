/*
 * Packet with tag 10 and no fields or body handling of its own.
 */
namespace DataAccess
{
	internal sealed class MarkerPacket : ContainedPacket
	{
		public MarkerPacket()
		{
			SetTag(10);
		}
	}
}
