namespace DataAccess
{
	internal sealed partial class QuicStream
	{
		// the connection the stream belongs to (set by the constructor; its log, its pending data and its frames are used through it)
		private QuicConnection dbk;

		// the stream's flow control (set by the constructor over the connection's windows and the peer's limit)
		private StreamFlowControl dbj;
	}
}
