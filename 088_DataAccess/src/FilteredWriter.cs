using System;
using System.IO;

namespace DataAccess
{
	/// <summary>
	/// A writer that passes data through a compression pipeline, used to
	/// perform communication compression.
	/// </summary>
	internal sealed partial class FilteredWriter : FilterStreamBase, CompressionOptions2
	{
		/// <summary>
		/// Creates the writer over the given output stream.
		/// </summary>
		/// <param name="output">Output stream for the compressed data.</param>
		/// <param name="level">Compression setting passed to the options.</param>
		/// <param name="callback">Object notified by the output adapter.</param>
		public FilteredWriter(DataStream output, int level, CompressionOptions2 callback)
		{
			R = new StreamWriterAdapter(output, callback);
			CompressionOptions options = new CompressionOptions(level);
			// This writer registers itself as the options callback.
			options.At(this);
			c = new CompressionPipeline(R, options);
			// The writer is created with the C flag already set.
			C = true;
		}

		protected internal override void OnFlushing()
		{
		}

		/// <summary>
		/// Writes <c>count</c> bytes from <c>buffer</c> to the compression pipeline.
		/// </summary>
		/// <param name="buffer">Source byte array.</param>
		/// <param name="offset">Offset within <c>buffer</c> at which to start.</param>
		/// <param name="count">Number of bytes to write.</param>
		public override void Write(byte[] buffer, int offset, int count)
		{
			c.Qj(buffer, offset, count);
		}

		protected internal override void OnClosing()
		{
		}

		/// <summary>
		/// Passes the given bytes to the pipeline, ignoring I/O errors.
		/// </summary>
		/// <param name="buffer">Byte array containing the data.</param>
		/// <param name="offset">Position within array to start.</param>
		/// <param name="count">Length within array.</param>
		public void TryWrite(byte[] buffer, int offset, int count)
		{
			try
			{
				c.Qj(buffer, offset, count);
			}
			catch (IOException)
			{
			}
		}
	}
}
