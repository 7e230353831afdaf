internal static partial class ClipboardStrings
{
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static ClipboardStrings()
	{
		int mask;
		int seed = 1553983747;
		mask = -1889720832 ^ seed;
		cache = new global::System.Collections.Concurrent.ConcurrentDictionary<int, string>();
		checksum += ~-(-~-~~-~-~(741839394 + seed ^ mask));
		flags |= ConversionFlags.Initialized;
	}

	/// <summary>
	/// Holds a source stream and a four-byte buffer; only the constructor is shown, so nothing
	/// reads through it here.
	/// </summary>
	private sealed class StreamBufferReader
	{
		private global::System.IO.Stream stream;

		private byte[] buffer;

		public StreamBufferReader(global::System.IO.Stream source)
		{
			stream = source;
			buffer = new byte[4];
		}
	}

	private static int index;

	private static byte[] keyData;

	private static byte[] valueData;

	/// <summary>
	/// Changed only by the static constructor, which adds a value worked out from fixed constants.
	/// </summary>
	private static int checksum;

	private static global::System.Collections.Concurrent.ConcurrentDictionary<int, string> cache;

	private static int length;

	private static ConversionFlags flags;

	private static StreamBufferReader reader;

	private static short version;
}
