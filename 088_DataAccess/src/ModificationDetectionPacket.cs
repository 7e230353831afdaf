/*
 * ScalarPacket set up through InitializeScalar(19, 4), with nothing added.
 */
namespace DataAccess
{
	internal sealed class ModificationDetectionPacket : ScalarPacket
	{
		public ModificationDetectionPacket()
		{
			InitializeScalar(19, 4);
		}
	}
}
