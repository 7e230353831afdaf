namespace DataAccess
{
	internal partial class ByteBuilder
	{
		/// <summary>The bytes from start up to end (ScpTransferClient's reply line before its terminator, then removed with a(0, end + 1)): GetRange.</summary>
		public byte[] g(int start, int end) { return GetRange(start, end); }
	}
}
