namespace DataAccess
{
	/// <summary>
	/// The readable names StreamConnection calls on its buffers, streams and files, each one line over the member
	/// the short-named classes call for the same work: the read buffer's clear/indexOf/toArray/skip/Add/append (Clear,
	/// o, g, a(0, n): the prefix taken out, C), the local streams' write/writeLine/read/closeAll/UnderlyingStream (Write,
	/// the terminator written after the data, Read with its -1 at the end, Close, the inner stream), the target file's
	/// exists/length/delete (w, a, M) and the output file's setLength/seek/write/writeLn/close (FileWriter2's f, g, x, q, T;
	/// it is sealed, so these are extension methods), CRAM-MD5's keyed hash (CryptoFactory.LL and i), the password and
	/// reply as bytes (StringUtil2.stringToByteArray: one byte per character, Latin-1) and a byte in hex (ByteToString).
	/// </summary>
	internal partial class ByteBuilder
	{
		public void clear() { Clear(); }

		public int indexOf(byte[] pattern) { return o(pattern); }

		public byte[] toArray() { return g(); }

		public void skip(int start, int end) { a(start, end); }

		public void Add(byte[] bytes) { C(bytes); }

		public void append(byte[] bytes) { C(bytes); }
	}

	internal partial class DataStream
	{
		public System.IO.Stream UnderlyingStream { get { return InnerStream; } }

		public void write(byte[] data, int offset, int count) { Write(data, offset, count); }

		public void writeLine(byte[] terminator) { Write(terminator, 0, terminator.Length); }

		public int read(byte[] buffer, int offset, int count) { return Read(buffer, offset, count); }

		public void closeAll() { Close(); }
	}

	internal partial class TempFile
	{
		public bool exists() { return w(); }

		public long length() { return a(); }

		public bool delete() { return M(); }
	}

	internal static class FileWriter2Names
	{
		public static void setLength(this FileWriter2 file, long length) { file.f(length); }

		public static void seek(this FileWriter2 file, long position) { file.g(position); }

		public static void write(this FileWriter2 file, byte[] data, int offset, int count) { file.x(data, offset, count); }

		public static void writeLn(this FileWriter2 file, byte[] terminator) { file.q(terminator); }

		public static void close(this FileWriter2 file) { file.T(); }
	}

	internal static partial class CryptoFactory
	{
		public static System.Security.Cryptography.KeyedHashAlgorithm createKeyedHash(string name) { return LL(name); }

		public static void setKey(System.Security.Cryptography.KeyedHashAlgorithm hash, byte[] key) { i(hash, key); }
	}

	internal static partial class StringUtil2
	{
		public static byte[] stringToByteArray(string text) { return xu(text); }

		public static string ByteToString(int value) { return value.ToString("X", System.Globalization.CultureInfo.InvariantCulture); }
	}
}
