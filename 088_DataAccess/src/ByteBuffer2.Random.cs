namespace DataAccess
{
	/// <summary>
	/// The random bytes of ProviderHelpers.GenerateRandomBytes under the names it calls, following 090's twin
	/// BufferAdapter at the same steps of its GenerateRandomBytes: q the length (zero bytes), o the position (3 at the one
	/// caller, read by nothing, as the twin keeps it), i the fill from the system's cryptographic generator; Y gives them.
	/// </summary>
	internal partial class ByteBuffer2
	{
		private int position;

		public void q(int count) { a(new byte[count], count); }

		public void o(int value) { position = value; }

		public void i() { System.Security.Cryptography.RandomNumberGenerator.Fill(new System.Span<byte>(data, 0, length)); }
	}
}
