/*
 * Groups a SigningHeader with payload, IV, tag and AAD buffers so that JweEncryptor resets all
 * five through one ResetAll call.
 */
namespace DataAccess
{
	internal sealed class ProtectedBuffers
	{
		public void ResetAll()
		{
			headerState.Reset();
			payloadBuffer.l();
			ivBuffer.l();
			tagBuffer.l();
			aadBuffer.l();
		}

		public SigningHeader headerState = new SigningHeader();
		public ByteBuffer2 payloadBuffer = new ByteBuffer2();
		public ByteBuffer2 ivBuffer = new ByteBuffer2();
		public ByteBuffer2 tagBuffer = new ByteBuffer2();
		public ByteBuffer2 aadBuffer = new ByteBuffer2();
	}
}
