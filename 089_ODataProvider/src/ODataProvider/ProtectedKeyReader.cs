/*
 * Byte sink built on a DecryptingStream wrapping the given cipher.
 */
namespace ODataProvider
{
	internal sealed class ProtectedKeyReader : ByteSink
	{
		public ProtectedKeyReader(StreamCipher cipher)
			: base(new DecryptingStream(cipher))
		{
		}
	}
}
