/*
 * Bundles an EncryptionHeader with two byte buffers so that JwsVerifier resets all three through
 * one Reset call.
 */
namespace DataAccess
{
	internal sealed class EncryptionState
	{
		public void Reset()
		{
			header.Reset();
			headerBuffer.l();
			tagBuffer.l();
		}

		public EncryptionHeader header = new EncryptionHeader();
		public ByteBuffer2 headerBuffer = new ByteBuffer2();
		public ByteBuffer2 tagBuffer = new ByteBuffer2();
	}
}
