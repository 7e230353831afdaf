/*
 * Holds a concurrent int-to-string cache and the state used alongside it. The static constructor
 * creates the cache, sets seed from a fixed combination of three constants, and ORs 16 into flags.
 * StreamBuffer wraps a stream together with a four-byte chunk array.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

internal static partial class StringCache
{
	private static int offset;

	private static byte[] primaryBytes;

	private static byte[] secondaryBytes;

	private static int seed;

	private static ConcurrentDictionary<int, string> cache;

	private static int count;

	private static e flags;

	private static StreamBuffer buffer;

	private static short marker;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringCache()
	{
		ConcurrentDictionary<int, string> dictionary = new ConcurrentDictionary<int, string>();
		cache = dictionary;
		int num = 599063339;
		int num2 = 2038309490;
		int num3 = 1847422557;
		int num4 = 0;
		int num5 = 0;
		num5 = ~-(-~~-~-(-~~(num2 ^ num ^ (num3 - num2))));
		num4 += num5;
		seed += num4;
		int num6 = 16;
		e eVar = (e)num6 | flags;
		flags = eVar;
	}

	private sealed class StreamBuffer
	{
		private Stream source;

		private byte[] chunk;

		public StreamBuffer(Stream stream)
		{
			source = stream;
			// The chunk is fixed at four bytes when the buffer is created.
			chunk = new byte[4];
		}
	}
}
