namespace SqlFunctions
{
	internal sealed partial class ByteCodec
	{
		public static byte[] b(byte[] data) { return CopyOf(data); }
	}
}
