/*
 * Byte sink built on an EncryptingStream wrapping the given cipher.
 */
namespace ODataProvider
{
	internal sealed class ProtectedKeyWriter : ByteSink
	{
		public ProtectedKeyWriter(StreamCipher cipher)
			: base(new EncryptingStream(cipher))
		{
		}
	}
}
