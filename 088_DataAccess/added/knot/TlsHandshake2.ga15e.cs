namespace DataAccess
{
	internal sealed partial class TlsHandshake2
	{
		// the QUIC connection the handshake runs for (set by the constructor; its side, log and handshake data are used through it)
		private QuicConnection dce;
	}
}
