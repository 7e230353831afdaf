using System.IO;

namespace SqlFunctions
{
	/// <summary>A stream that keeps what is written to it in memory: the script keywords give it to a child context to
	/// capture that child's output, then read the bytes with b().</summary>
	internal sealed class OutputCapture : DataStream
	{
		public OutputCapture() : base(new MemoryStream())
		{
		}

		/// <summary>The bytes written so far.</summary>
		public byte[] b()
		{
			return ((MemoryStream)this.InnerStream).ToArray();
		}
	}

	/// <summary>A result set that knows the native type name of each of its columns (the SQLite and Zendesk data accesses
	/// ask a result set for it when it is one).</summary>
	internal interface DataTypeNameReader
	{
		string GetDataTypeName(int ordinal);
	}
}
