/*
 * Splits a growing byte buffer into delimiter-ended lines: Append adds data, and ReadNext is
 * called repeatedly until it returns null. position marks where unread data starts, and
 * lineComplete[0] tells the caller whether a delimiter ended the returned piece. With no
 * delimiter, each call returns all unread data at once. A line longer than chunkSize is handed out
 * in chunkSize pieces.
 */
namespace ODataProvider {
	internal sealed class DelimitedReader {
		public byte[] delimiter = Buffers.Empty2;
		private ByteBuffer buffer = new ByteBuffer();
		public int chunkSize = 2048;
		private int position;

		public bool HasDelimiter() {
			return this.delimiter.Length != 0;
		}

		public void Append(byte[] data) {
			this.buffer.H(data);
		}

		public byte[] ReadNext(bool[] lineComplete) {
			lineComplete[0] = false;

			// When nothing is unread, the buffer is reset via i() and position goes back to 0
			// before null is returned.
			if ((this.buffer.E() - this.position) == 0) {
				if (this.position > 0) {
					this.buffer.i();
					this.position = 0;
				}
				
				return null;
			}

			if (this.delimiter.Length == 0) {
				byte[] rest = this.buffer.VE(this.position);
				this.buffer.i();
				this.position = 0;
				return rest;
			}

			// Past this check, at least chunkSize bytes are unread. Example: chunkSize 2048, E()
			// 5000, no delimiter. The reads at positions 0 and 2048 return 2048-byte chunks. At
			// 4096, 6144 exceeds 5000, the full search fails, K(0, 4096) runs and null is returned
			// while the last 904 bytes wait.
			int searchLen = this.position + this.chunkSize;
			
			if (searchLen > this.buffer.E()) {
				int index = this.buffer.H(this.delimiter, this.position);
				if (index < 0) {
					if (this.position > 0)
					  {
						this.buffer.K(0, this.position);
						this.position = 0;
					}
					return null;
				} else {
					lineComplete[0] = true;
					byte[] sub = StringHelper.FD(this.buffer.C(), this.position, index - this.position);
					this.position = index + this.delimiter.Length;
					return sub;
				}
			}

			// Only the window up to position plus chunkSize is searched, so a missing delimiter
			// yields a chunk with lineComplete false rather than waiting for more data.
			int separatorIndex = this.buffer.MV(this.delimiter, this.position, searchLen);
			if (separatorIndex < 0) {
				byte[] chunk = StringHelper.FD(this.buffer.C(), this.position, this.chunkSize);
				this.position += this.chunkSize;
				return chunk;
			}

			lineComplete[0] = true;
			byte[] line = StringHelper.FD(this.buffer.C(), this.position, separatorIndex - this.position);
			this.position = separatorIndex + this.delimiter.Length;
			return line;
		}
	}
}
