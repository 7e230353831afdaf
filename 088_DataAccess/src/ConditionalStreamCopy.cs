/*
 * Copies one source stream into one target stream in 4096-byte blocks. The constructor flag picks
 * the direction: compress through a CompressionWriter at level 9, or decompress through a
 * DecompressionReader. Any IOException is rethrown as EdiException.
 */
using DataAccess;

namespace DataAccess
{
internal sealed class ConditionalStreamCopy : StreamOperation
{
	/// <summary>
	/// This is fixed at 9, and nothing in this class changes it after construction.
	/// </summary>
	private int level = 9;

	private bool compress = true;

	public ConditionalStreamCopy(bool compress)
		: base(262658L)
	{
		this.compress = compress;
	}

	public override void Execute()
	{
		SourceStream source = Y(0);
		TargetStream target = V(0);
		try
		{
			if (compress)
			{
				Compress(source, target);
			}
			else
			{
				Decompress(source, target);
			}
		}
		catch (global::System.IO.IOException ex)
		{
			throw new EdiException(ex);
		}
	}

	private void Compress(SourceStream source, TargetStream target)
	{
		CompressionWriter writer = new CompressionWriter(target.AI(), level, null);
		try
		{
			byte[] buffer = new byte[4096];
			int bytesRead;
			while ((bytesRead = source.Read(buffer, 0, 4096)) > 0)
			{
				writer.n(buffer, 0, bytesRead);
			}
		}
		finally
		{
			// This runs in finally, so the writer is reached even if reading the source throws
			// midway.
			writer.p();
		}
	}

	private void Decompress(SourceStream source, TargetStream target)
	{
		DecompressionReader reader = new DecompressionReader(source.AG());
		try
		{
			// This call comes before any read on the reader.
			reader.x();
			byte[] buffer = new byte[4096];
			int bytesRead;
			while ((bytesRead = reader.NQ(buffer, 0, buffer.Length)) > 0)
			{
				target.Write(buffer, 0, bytesRead);
			}
		}
		finally
		{
			reader.uZ();
		}
	}
}

}
