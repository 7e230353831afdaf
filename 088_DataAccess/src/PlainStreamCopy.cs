/*
 * Copies every byte from one source stream to one target stream unchanged, in 4096-byte blocks,
 * without wrapping IOException.
 */
using DataAccess;

namespace DataAccess
{
internal sealed class PlainStreamCopy : StreamOperation
{
	public PlainStreamCopy()
		: base(0L)
	{
	}

	public override void Execute()
	{
		SourceStream source = Y(0);
		TargetStream target = V(0);
		byte[] buffer = new byte[4096];
		int bytesRead;
		while ((bytesRead = source.Read(buffer, 0, 4096)) > 0)
		{
			target.Write(buffer, 0, bytesRead);
		}
	}
}

}
