namespace DataAccess
{
	internal static class ResponseSink2Data
	{
		// The connection's FileData (GetDataBlock): MemoryBufferStream starts an appended upload with it.
		public static byte[] Y(this ResponseSink2 connection) { return connection.GetDataBlock(); }

		// SetDataBlock: MemoryBufferStream hands the collected upload to the connection as its FileData when closed
		// (ResponseSink2 makes one when no output file or stream takes the upload).
		public static void g(this ResponseSink2 connection, byte[] data) { connection.SetDataBlock(data); }
	}
}
