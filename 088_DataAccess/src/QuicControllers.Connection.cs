namespace DataAccess
{
	internal sealed partial class CongestionController
	{
		/// <summary>The QUIC connection it paces (set by its constructor, read for the round-trip estimator and the log).</summary>
		private QuicConnection connection;
	}

	internal partial class FlowController
	{
		/// <summary>The QUIC connection whose flow it controls (set by its constructor, read for the round-trip estimator and the log).</summary>
		protected internal QuicConnection connection;
	}
}
