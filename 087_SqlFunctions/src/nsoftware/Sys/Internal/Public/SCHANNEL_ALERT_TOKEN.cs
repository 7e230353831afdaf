/*
 * Holds three unsigned 32-bit fields in a fixed order, 12 bytes in all when marshalled.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SCHANNEL_ALERT_TOKEN
	{
		public uint dwTokenType;

		public uint dwAlertType;

		public uint dwAlertNumber;
	}
}
