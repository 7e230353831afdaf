// BinaryValue is the byte stream of the provider: the file services hand out plain streams
// (LocalFileService.OpenWrite returns File.Open's stream) that callers cast to BinaryValue.
global using BinaryValue = System.IO.Stream;

using System.IO;

namespace OAuthClient
{
	/// <summary>The short names that callers use for the members of a BinaryValue.</summary>
	internal static class BinaryValueNames
	{
		public static int j(this Stream stream, byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }

		public static void nyO(this Stream stream, byte[] bytes) { stream.Write(bytes, 0, bytes.Length); }

		public static void nyK(this Stream stream) { stream.Close(); }

		public static void nyR(this Stream stream) { stream.Flush(); }

		/// <summary>Writes one byte given as an int.</summary>
		public static void WriteByte(this Stream stream, int value) { stream.WriteByte((byte)value); }

		/// <summary>Writes count bytes of the buffer from offset.</summary>
		public static void k(this Stream stream, byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }

		/// <summary>Reads into the buffer: the count read, -1 at the end.</summary>
		public static int k(this Stream stream, byte[] buffer)
		{
			int read = stream.Read(buffer, 0, buffer.Length);
			return read == 0 && buffer.Length > 0 ? -1 : read;
		}
	}
}
