namespace DataAccess
{
	internal static class TransportParametersNames
	{
		extension(TransportParameters parameters)
		{
			// The peer's max_ack_delay field (maxAckDelay, as QuicConnection reads it) under the name CongestionControl and QuicLossDetectionAndFrames.cs read.
			public int MaxAckDelay => parameters.maxAckDelay;
		}
	}
}
