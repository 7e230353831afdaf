namespace DataAccess
{
	// The names TlsHandshake2 calls on the QUIC classes and StringUtil2 (no twin in 087/089/090; the callers settle them).
	internal static class TlsHandshake2Names
	{
		// the server name TlsHandshake2 gives TLS: the connection's remote host (QuicConnection.Connect's host, Kg)
		public static string Kw(this QuicConnection connection) { return connection.GetRemoteHost(); }

		// the probe timeout, as QuicLossDetectionAndFrames.cs's loss detector takes it (GetPtoDuration(0L)): TlsHandshake2's key-update wait
		public static long x(this RttEstimator rtt, long maxAckDelay) { return rtt.GetPtoDuration(maxAckDelay); }
	}

	internal static partial class StringUtil2
	{
		// TlsHandshake2's match of a trusted certificate with the peer's: the same bytes (as z)
		public static bool C(byte[] a, byte[] b) { return z(a, b); }
	}

	// What TlsHandshake2 switches off (Y(false)) on a suite's AEAD before the retry integrity tag, whose key and nonce are
	// fixed (RFC 9001 5.8): a cipher that refuses a reused nonce. Written as the caller tests it; CipherState's AEAD makes a
	// fresh cipher per call, so it does not need it.
	internal interface INonceReuseGuard
	{
		void Y(bool value);
	}
}
