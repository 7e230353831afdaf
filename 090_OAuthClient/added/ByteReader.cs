namespace OAuthClient
{
	/// <summary>A reader of bytes one at a time (BufferedByteReader): the next byte, -1 at the end, and the count not read yet.</summary>
	internal abstract class ByteReader
	{
		public abstract int ReadByte();

		public abstract int Remaining();
	}
}
