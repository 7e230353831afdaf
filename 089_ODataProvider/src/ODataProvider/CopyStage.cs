namespace ODataProvider {
	/// <summary>
	/// A command that copies a stream to a stream.
	/// </summary>
	
	internal sealed class CopyStage : TransformStage {

		public CopyStage() : base(0L) {
		}

		/// <summary>
		/// Copies input 0 to output 0 unchanged in 4096-byte chunks until a read returns zero or
		/// less; errors are not wrapped.
		/// </summary>
		public override void Process() {
			IInputStream input = this.d(0);
			IWritableStream output = C(0);
			byte[] buff = new byte[4096];
			int read;
			while ((read = input.Read(buff, 0, 4096)) > 0) {
				output.Write(buff, 0, read);
			}
		}
	}

}
