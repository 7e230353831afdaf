namespace DataAccess
{
	/// <summary>
	/// The socket's data sink under the names the socket layer calls it by (IDataSink), one line each over the
	/// readable member of TlsHandshake that does the same step: the connection attached and the handshake begun
	/// (WK), application data written (XZ), received bytes processed (yN), the connection's TLS details (Ld), the
	/// close (LZ), and decrypted data waiting (sO) read out (yX).
	/// </summary>
	internal sealed partial class TlsHandshake
	{
		void IDataSink.WK(IConnection2 connection) { StartHandshake(connection); }

		void IDataSink.XZ(byte[] data, int offset, int count, int mode) { WriteApplicationData(data, offset, count, mode); }

		void IDataSink.yN(byte[] data, int offset, int count) { ProcessIncomingData(data, offset, count); }

		System.Collections.Hashtable IDataSink.Ld() { return GetConnectionInfo(); }

		void IDataSink.LZ() { Close2(); }

		bool IDataSink.sO() { return HasPendingData(); }

		int IDataSink.yX(byte[] buffer, int offset, int count) { return DrainPendingData(buffer, offset, count); }
	}
}
