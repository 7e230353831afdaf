namespace DataAccess
{
	internal sealed partial class LossDetector
	{
		/// <summary>The QUIC connection whose sent packets it tracks (set by its constructor, read by the ACK handling).</summary>
		internal QuicConnection Connection;
	}
}
