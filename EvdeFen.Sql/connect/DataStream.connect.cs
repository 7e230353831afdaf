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
