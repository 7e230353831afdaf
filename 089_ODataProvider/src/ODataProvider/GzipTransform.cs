/*
 * Streams input slot 0 to output slot 0 in 4096-byte chunks. When the flag is true, each chunk
 * goes through a writer over the output's locator; otherwise, chunks come from a reader over the
 * input's locator. An IOException is rethrown as a ProtocolException.
 */
using System.IO;
using ODataProvider;

namespace ODataProvider {
	internal sealed class GzipTransform : TransformStage {
		
		private bool compress = true;

		public GzipTransform(bool compress) : base(262408L) {
			this.compress = compress;
		}
		
		public override void Process() {
			IInputStream input = this.d(0);
			IWritableStream output = C(0);
			try {
				if (compress) {
					Compress(input, output);
				} else {
					this.Decompress(input, output);
				}
			} catch(IOException e) {
				throw new ProtocolException(e);
			}
		}
		
		private void Compress(IInputStream input, IWritableStream output) {
			DeflateStream cow = new DeflateStream(output.GetLocator());
			try {
				byte[] buff = new byte[4096];
				int read;
				while ((read = input.Read(buff, 0, 4096)) > 0) {
					cow.rL(buff, 0, read);
				}
			} finally {
				cow.hV();
			}
		}

		private void Decompress(IInputStream input, IWritableStream output) {
			BlockDecompressor cir = new BlockDecompressor(input.GetLocator());
			try {
				byte[] buff = new byte[4096];
				int read;
				// The loop stops when the count is zero or less, and only the bytes actually read
				// are written.
				while ((read = cir.rJ(buff, 0, buff.Length)) > 0) {
					output.Write(buff, 0, read);
				}
            } finally {
            	cir.hV();
            }
		}
	}

}
