/*
 * Adapts a chunk sink to byte writes, forwarding each write as a non-final chunk.
 */
namespace ODataProvider {
	internal sealed class ByteSinkStream : ByteSink {
		private ChunkSink sink;

		private bool closeSink;

		public ByteSinkStream(ChunkSink sink, bool closeSink)
			: base() {
			this.sink = sink;
			this.closeSink = closeSink;
		}

		public override void WriteByte(int value) {
			Write(new byte[] { (byte)value }, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count) {
			sink.WriteChunk(buffer, offset, count, false);
		}

		public override void Close() {
			try {
				// An empty chunk flagged final ends the sequence, and any failure is rethrown as
				// ProtocolException.
				sink.WriteChunk(Buffers.Empty2, 0, 0, true);
			}
			catch (System.Exception e) {
				throw new ProtocolException(e);
			}
			finally {
				// Runs even when the final write fails.
				if (closeSink) {
					sink.Close();
				}
			}
		}
	}
}
