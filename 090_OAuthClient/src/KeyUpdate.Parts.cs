namespace OAuthClient
{
	// What src/KeyUpdateState.cs (the QUIC connection's keys) calls and no part holds: the component base's empty byte
	// array (ConfigBase.Q, the default of every byte-array field of the QUIC and SMTP files; REST_EvdeFen.cs names it
	// ConfigBase.EmptyBytes), random bytes of a length (CryptoUtil.ka: a new key, or the QUIC transport parameters'
	// greasing content) and the equality of two byte arrays (MemoryBuffer.hh: the same key set again changes nothing).

	internal partial class ConfigBase
	{
		internal static readonly byte[] Q = ByteArrayHelper.EmptyBytes;
	}

	internal static partial class CryptoUtil
	{
		internal static byte[] ka(int length) { return ProviderUtilities.GenerateRandomBytes(length); }
	}

	internal sealed partial class MemoryBuffer
	{
		internal static bool hh(byte[] first, byte[] second) { return first == second || StringUtil2.Ef(first, second); }
	}
}
