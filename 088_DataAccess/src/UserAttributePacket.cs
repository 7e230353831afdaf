/*
 * Packet with tag 17 and no fields or body handling of its own.
 */
namespace DataAccess
{
	internal sealed class UserAttributePacket : ContainedPacket
	{
		public UserAttributePacket()
		{
			SetTag(17);
		}
	}
}
