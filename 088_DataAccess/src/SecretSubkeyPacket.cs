/*
 * A secret key packet that differs only in carrying tag 7 instead of 5.
 */
using System.Runtime.CompilerServices;

namespace DataAccess
{
	internal sealed class SecretSubkeyPacket : SecretKeyPacket
	{
		public SecretSubkeyPacket()
			: base()
		{
			SetTag(7);
		}
	}
}
