/*
 * Streams every byte from input slot 0 to output slot 0 in 4096-byte chunks. A constructor flag
 * picks the path: a writer built over the output's locator, or a reader built over the input's
 * locator. An IOException from either path is rethrown as a ProtocolException.
 */
using System.IO;

namespace ODataProvider {
	internal sealed class DeflateCompressor : TransformStage {

		/// <summary>
		/// This field is private and never reassigned, so every writer that Compress builds is
		/// given 9.
		/// </summary>
		private int level = 9;

		private bool compress = true;

		public DeflateCompressor(bool compress) : base(262658L) {
			this.compress = compress;
		}

		public override void Process() {
			IInputStream input = this.d(0);
			IWritableStream output = C(0);
			try {
				if (compress) {
					Compress(input, output);
				} else {
					Decompress(input, output);
				}
			} catch(IOException e) {
				throw new ProtocolException(e);
			}
		}

		private void Compress(IInputStream input, IWritableStream output) {
			CompressorWriter cos = new CompressorWriter(output.GetLocator(), level, (IBlockWriter2)null);
			try {
				byte[] buff = new byte[4096];
				int read;
				while ((read = input.Read(buff, 0, 4096)) > 0) {
					cos.t(buff, 0, read);
				}
			} finally {
				// This sits in finally, so it runs even if a read or write throws partway through.
				cos.K();
			}
		}

		private void Decompress(IInputStream input, IWritableStream output) {
			ArchiveInputReader cis = new ArchiveInputReader(input.GetLocator());
			try {
				// This is called once, before the first read from the reader.
				cis.W();
				byte[] buff = new byte[4096];
				int read;
				while ((read = cis.rJ(buff, 0, buff.Length)) > 0) {
					output.Write(buff, 0, read);
				}
            } finally {
            	cis.hV();
            }
		}
	}

}
