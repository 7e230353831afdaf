/*
 * Passes every write and flush straight to an inner writer, but its Close does nothing, so the
 * inner writer stays open.
 */
namespace ODataProvider {
	internal class ForwardingTextSink : ICharBufferWriter {
		private ICharBufferWriter inner;
		public void WriteCharsAll(char[] buffer) {
			inner.WriteCharsAll(buffer);
		}
		public void WriteCharRange(char[] buffer, int offset, int count) {
			inner.WriteCharRange(buffer, offset, count);
		}
		public void Flush() {
			inner.Flush();
		}
		public void Close() {
		}
	}
}
