namespace DataAccess
{
	public partial class StreamWrapper
	{
		// The engine's stream over the same underlying stream (its own conversion from a Stream), beside the Stream
		// conversions of StreamWrapper.cs: GoogleAnalyticsCommand hands a stream parameter's value to the engine's QueryParameter so.
		public static implicit operator SqlFunctions.DataStream(StreamWrapper wrapper) { return wrapper == null ? null : (SqlFunctions.DataStream)wrapper.BaseStream; }
	}
}
