/*
 * ScalarPacket set up through InitializeScalar(12, 4), with nothing added.
 */
namespace DataAccess
{
	internal sealed class TrustPacket : ScalarPacket
	{
		public TrustPacket()
		{
			InitializeScalar(12, 4);
		}
	}
}
