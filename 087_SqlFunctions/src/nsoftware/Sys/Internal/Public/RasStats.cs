/*
 * Holds fifteen 32-bit integer counters for a connection, beginning with dwSize. With the default
 * sequential layout, the fields marshal in this order to 60 bytes.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RasStats
	{
		public int dwSize;

		public int dwBytesXmited;

		public int dwBytesRcved;

		public int dwFramesXmited;

		public int dwFramesRcved;

		public int dwCrcErr;

		public int dwTimeoutErr;

		public int dwAlignmentErr;

		public int dwHardwareOverrunErr;

		public int dwFramingErr;

		public int dwBufferOverrunErr;

		public int dwCompressionRatioIn;

		public int dwCompressionRatioOut;

		public int dwBps;

		public int dwConnectDuration;
	}
}
