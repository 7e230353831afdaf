using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// The character set of a text file that the CSV and fixed-width writers and readers use:
	/// made from the set's name (UTF-8, ISO-8859-1, windows-1252, ...), it turns text into bytes (u) and bytes into
	/// characters (E); k gives the .NET encoding of a name.
	/// </summary>
	internal sealed class EncodingConverter
	{
		private readonly Encoding encoding;

		public EncodingConverter(string charset)
		{
			this.encoding = k(charset);
		}

		/// <summary>The encoding of a character set name; UTF-8 writes no byte order mark.</summary>
		public static Encoding k(string charset)
		{
			if (string.IsNullOrEmpty(charset) || string.Equals(charset, "UTF-8", System.StringComparison.OrdinalIgnoreCase) || string.Equals(charset, "UTF8", System.StringComparison.OrdinalIgnoreCase))
			{
				return new UTF8Encoding(false);
			}
			return Encoding.GetEncoding(charset);
		}

		/// <summary>The bytes of a text.</summary>
		public byte[] u(string text)
		{
			return this.encoding.GetBytes(text);
		}

		/// <summary>The characters of a range of bytes.</summary>
		public char[] E(byte[] data, int offset, int length)
		{
			return this.encoding.GetChars(data, offset, length);
		}
	}

	/// <summary>The writer of a file's rows, one change at a time (DelimitedTextEncoder, FixedLengthEncoder): Encode writes an insert (and, where the format allows, an update or delete), Finish ends the file.</summary>
	internal interface IRecordSink2
	{
		void Encode(WriteMutation mutation);

		void Finish();
	}

	/// <summary>The names under which the file writers call a byte stream: nwA writes all the bytes, Km a range, nye flushes.</summary>
	internal static class IDataStreamNames
	{
		public static void nwA(this IDataStream stream, byte[] data) { stream.WriteAll(data); }

		public static void Km(this IDataStream stream, byte[] data, int offset, int length) { stream.Write(data, offset, length); }

		public static void nye(this IDataStream stream) { stream.Flush(); }
	}
}
