namespace DataAccess
{
	internal sealed partial class ByteBuffer2
	{
		// The size of the random content: SqlModProcessors' RandomBytes(count) and ProviderHelpers' GenerateRandomBytes(length)
		// both call q(count), i(), then Y() for count random bytes.
		public void q(int count)
		{
			a(new byte[count], count);
		}

		// Fills the content with random bytes (the two RandomBytes callers above).
		public void i()
		{
			System.Security.Cryptography.RandomNumberGenerator.Fill(new System.Span<byte>(data, 0, length));
		}
	}
}
