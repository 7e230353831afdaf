/*
 * Copies one source stream into one target stream in 4096-byte blocks. The constructor flag picks
 * the direction: either bytes go through a FilterStreamBase wrapped around the target, or they are
 * pulled from a DecompressionDecoder wrapped around the source.
 */
using DataAccess;

namespace DataAccess
{
internal sealed class AlternateStreamCopy : StreamOperation
{
	private bool encode = true;

	public AlternateStreamCopy(bool encode)
		: base(262408L)
	{
		this.encode = encode;
	}

	public override void Execute()
	{
		SourceStream source = Y(0);
		TargetStream target = V(0);
		try
		{
			if (encode)
			{
				Encode(source, target);
			}
			else
			{
				Decode(source, target);
			}
		}
		catch (global::System.IO.IOException ex)
		{
			// An IOException from either direction is rethrown wrapped in EdiException, with the
			// original passed to its constructor.
			throw new EdiException(ex);
		}
	}

	private void Encode(SourceStream source, TargetStream target)
	{
		FilterStreamBase encoder = new FilterStreamBase(target.AI());
		try
		{
			byte[] buffer = new byte[4096];
			int bytesRead;
			while ((bytesRead = source.Read(buffer, 0, 4096)) > 0)
			{
				encoder.Nu(buffer, 0, bytesRead);
			}
		}
		finally
		{
			// This runs in finally, so it is reached even when a read throws partway through the
			// loop.
			encoder.uZ();
		}
	}

	private void Decode(SourceStream source, TargetStream target)
	{
		DecompressionDecoder decoder = new DecompressionDecoder(source.AG());
		try
		{
			byte[] buffer = new byte[4096];
			int bytesRead;
			while ((bytesRead = decoder.NQ(buffer, 0, buffer.Length)) > 0)
			{
				target.Write(buffer, 0, bytesRead);
			}
		}
		finally
		{
			decoder.uZ();
		}
	}
}

}
