namespace SqlFunctions
{
	public partial class DataStream
	{
		/// <summary>Ends the stream (the script cache streams' name; a tee finishes both of its streams).</summary>
		public virtual void Finish()
		{
			this.CloseStream();
		}

		public virtual void FlushStreams()
		{
			this.FlushStream();
		}

		public virtual void WriteBytes(byte[] buffer)
		{
			this.Write(buffer);
		}

		public virtual void WriteByte(int value)
		{
			this.Write(value);
		}
	}
}

namespace SqlFunctions
{
	public partial class DataStream
	{
		// The names that the script keywords use for reading, writing and closing a stream.
		public int O(byte[] buffer) { return this.ReadBuffer(buffer); }

		public int a(byte[] buffer, int offset, int count) { return this.ReadInto(buffer, offset, count); }

		public void e(byte[] buffer, int offset, int count) { this.WriteRange(buffer, offset, count); }

		public void WI(byte[] buffer) { this.Write(buffer); }

		public void lI() { this.CloseStream(); }
	}
}
