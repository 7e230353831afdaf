using System;
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
	/// <summary>
	/// A raw deflate compressor that is fed input and drained of output (zlib's pull form): SetInput gives input,
	/// Deflate takes compressed bytes out, Flush ends the output so far on a byte boundary (sync flush), Finish ends
	/// the stream; IsFlushed/IsFinished tell when all that output has been taken.
	/// </summary>
	internal interface Deflater
	{
		void SetInput(byte[] data, int offset, int count);
		bool NeedsInput();
		int Deflate(byte[] output, int offset, int count);
		void Flush();
		bool IsFlushed();
		int DeflatePending(byte[] output, int offset, int count);
		void Finish();
		bool IsFinished();
	}

	/// <summary>The deflater on System.IO.Compression: input is compressed as it is given, output waits to be taken.</summary>
	internal sealed partial class DefaultDeflater : Deflater
	{
		private readonly MemoryStream pending = new MemoryStream();
		private readonly DeflateStream deflater;
		private int taken;
		private bool finished;

		public DefaultDeflater()
		{
			deflater = new DeflateStream(pending, CompressionLevel.Optimal, true);
		}

		public void SetInput(byte[] data, int offset, int count)
		{
			deflater.Write(data, offset, count);
		}

		/// <summary>Input is compressed as soon as it is given, so more is always welcome.</summary>
		public bool NeedsInput()
		{
			return true;
		}

		public int Deflate(byte[] output, int offset, int count)
		{
			int n = (int)Math.Min(count, pending.Length - taken);
			Array.Copy(pending.GetBuffer(), taken, output, offset, n);
			taken += n;
			if (taken == pending.Length)
			{
				pending.SetLength(0);
				taken = 0;
			}
			return n;
		}

		public void Flush()
		{
			if (!finished)
			{
				deflater.Flush();
			}
		}

		public bool IsFlushed()
		{
			return pending.Length - taken == 0;
		}

		public int DeflatePending(byte[] output, int offset, int count)
		{
			return Deflate(output, offset, count);
		}

		public void Finish()
		{
			if (!finished)
			{
				finished = true;
				deflater.Dispose();
			}
		}

		public bool IsFinished()
		{
			return finished && pending.Length - taken == 0;
		}
	}
}
