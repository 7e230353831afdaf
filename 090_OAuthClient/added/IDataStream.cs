namespace OAuthClient
{
	/// <summary>
	/// A byte stream of the provider: a file or .NET stream read or written (InputStreamSource, OutputStreamSink), or the
	/// log (LogStreamSink), with what it can do, moves, reads, writes, and the bytes left.
	/// </summary>
	internal interface IDataStream
	{
		bool CanSeek();

		bool CanRead();

		bool CanWrite();

		bool IsRewindable();

		bool IsSequential();

		void Seek(long offset, SeekMode mode);

		int ReadBuffer(byte[] buffer);

		int ReadRange(byte[] buffer, int offset, int length);

		void WriteAll(byte[] data);

		void Write(byte[] data, int offset, int count);

		void SkipForward(long count);

		void SkipBackward(long count);

		void SetPosition(int position);

		void Rewind();

		void CloseSource();

		void Flush();

		long RemainingBytes();
	}

	/// <summary>Where a seek of an IDataStream counts from.</summary>
	internal enum SeekMode
	{
		Begin,
		Current,
		End
	}
}
