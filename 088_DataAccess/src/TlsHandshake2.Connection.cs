namespace DataAccess
{
	internal sealed partial class TlsHandshake2
	{
		// the QUIC connection the handshake runs for (set by the constructor; its side, log and handshake data are used through it)
		private QuicConnection dce;
	}
}

namespace DataAccess
{
	internal sealed partial class TlsHandshake2
	{
		// QuicLossDetectionAndFrames.cs's name of SetKeyPacketNumber: the largest packet number of a level, true for the packets sent (LossDetector), false for those received (AckManager)
		public void UpdateLargestPacketNumber(int level, bool local, long packetNumber) { SetKeyPacketNumber(level, local, packetNumber); }

		// the handshake keys of the packets sent and of those received, chosen by side as SetKeyPacketNumber chooses them at level 1
		public PacketProtectionKeys GetHandshakeWriteKey() { return dce.IsServer() ? GetLocalHandshakeKeys() : GetRemoteHandshakeKeys(); }

		public PacketProtectionKeys GetHandshakeReadKey() { return dce.IsServer() ? GetRemoteHandshakeKeys() : GetLocalHandshakeKeys(); }
	}

	internal sealed partial class AckManager
	{
		// the QUIC connection whose received packets it acknowledges (set by its constructor), as LossDetector.Connection
		internal QuicConnection Connection;
	}
}
