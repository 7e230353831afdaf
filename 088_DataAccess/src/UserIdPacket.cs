/*
 * ScalarPacket set up through InitializeScalar(13, 1), whose EnsureDecoded returns the string from
 * IsCritical.
 */
namespace DataAccess
{
	internal sealed class UserIdPacket : ScalarPacket
	{
		public UserIdPacket()
		{
			InitializeScalar(13, 1);
		}
		public string EnsureDecoded()
		{
			return IsCritical();
		}
	}
}
