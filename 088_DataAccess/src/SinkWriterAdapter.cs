/*
 * Wraps an IDataChannel in a PushBufferStream and hands it to the DataStream base.
 */
namespace DataAccess
{
	internal sealed class SinkWriterAdapter : DataStream
	{
		public SinkWriterAdapter(IDataChannel channel) : base(new PushBufferStream(channel))
		{
		}
	}
}
