/*
 * Same as PublicKeyPacket in every way except its tag, 14.
 */
namespace DataAccess
{
	internal sealed class PublicSubkeyPacket : PublicKeyPacket
	{
		public PublicSubkeyPacket()
		{
			SetTag(14);
		}
	}
}
