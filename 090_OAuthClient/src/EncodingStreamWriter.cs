using System.IO;

namespace OAuthClient
{
	/// <summary>
	/// The writer of the decoded response text into a file (FileOutputHandler, the filepath input): characters in the
	/// character set of its name (EncodingConverter.k: UTF-8 without a byte order mark by default), S(chars, offset,
	/// count) writes a range, S() flushes them to the stream, which its owner closes.
	/// </summary>
	internal sealed class EncodingStreamWriter
	{
		private readonly StreamWriter writer;

		public EncodingStreamWriter(Stream stream, string charset)
		{
			this.writer = new StreamWriter(stream, EncodingConverter.k(charset), 4096, true);
		}

		public void S(char[] chars, int offset, int count)
		{
			this.writer.Write(chars, offset, count);
		}

		public void S()
		{
			this.writer.Flush();
		}
	}
}
