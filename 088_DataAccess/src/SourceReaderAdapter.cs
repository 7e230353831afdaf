/*
 * Wraps an IDataChannel in a PullBufferStream and hands it to the DataStream base.
 */
namespace DataAccess
{
	internal sealed class SourceReaderAdapter : DataStream
	{
		public SourceReaderAdapter(IDataChannel channel) : base(new PullBufferStream(channel))
		{
		}
	}
}
