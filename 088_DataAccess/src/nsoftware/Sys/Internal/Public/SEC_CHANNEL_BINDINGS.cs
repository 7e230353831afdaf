/*
 * Holds three count-and-offset pairs, for the initiator address, the acceptor address and the
 * application data, each with a type code for the addresses.
 */
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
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
