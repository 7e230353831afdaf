namespace DataAccess
{
	/// <summary>
	/// DefaultDeflater under the short names SshTransport compresses its packets by, paired with Deflater's members by shape and
	/// order as ZlibCompressor drives them (per chunk: a look whether input is wanted, the input, then flush and drain until
	/// flushed, then what is pending).
	/// </summary>
	internal sealed partial class DefaultDeflater
	{
		/// <summary>Whether the deflater wants input (SshTransport asks before each chunk).</summary>
		public bool AN() { return NeedsInput(); }

		/// <summary>Gives a chunk of the packet as input.</summary>
		public void g(byte[] data, int offset, int count) { SetInput(data, offset, count); }

		/// <summary>Ends the output so far on a byte boundary (SSH's zlib flushes each packet, RFC 4253 6.2).</summary>
		public void V() { Flush(); }

		/// <summary>Takes compressed bytes out.</summary>
		public int Qs(byte[] output, int offset, int count) { return Deflate(output, offset, count); }

		/// <summary>Whether all flushed output has been taken (the loop's end).</summary>
		public bool g() { return IsFlushed(); }

		/// <summary>Takes what output is still pending after the flush.</summary>
		public int R(byte[] output, int offset, int count) { return DeflatePending(output, offset, count); }
	}
}
