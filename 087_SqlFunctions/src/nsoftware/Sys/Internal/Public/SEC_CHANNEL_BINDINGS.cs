/*
 * Holds eight unsigned 32-bit fields, 32 bytes in all. They give a type, length and offset for the
 * initiator and for the acceptor, then a length and offset for application data.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SEC_CHANNEL_BINDINGS
	{
		public uint dwInitiatorAddrType;

		public uint cbInitiatorLength;

		public uint dwInitiatorOffset;

		public uint dwAcceptorAddrType;

		public uint cbAcceptorLength;

		public uint dwAcceptorOffset;

		public uint cbApplicationDataLength;

		public uint dwApplicationDataOffset;
	}
}
