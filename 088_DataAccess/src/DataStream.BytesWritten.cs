namespace DataAccess
{
	internal partial class DataStream
	{
		// GetBytesWritten under the Java name StreamConnection calls
		public long getBytesWritten() { return GetBytesWritten(); }
	}
}
