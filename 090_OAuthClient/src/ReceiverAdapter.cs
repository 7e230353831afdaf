/*
 * Registers with a request processor through B, clears that with null on detach, and relays
 * received bytes to the base handler.
 */
namespace OAuthClient
{

	internal partial class ReceiverAdapter : ProtocolHandler, IResponseCallback, IOutputStream
	{
		protected internal override void Attach(HttpRequestProcessor paramProcessor)
		{
			paramProcessor.B(this);
		}


		protected internal override void Detach(HttpRequestProcessor paramProcessor)
		{
			paramProcessor.B(null);
		}

		public virtual void ReceiveData(int paramInt1, long paramLong, int paramInt2, byte[] paramArrayOfByte)
		{
			// Only the first int and the array reach DataChunk, always from offset zero for the
			// array's full length.
			base.DataChunk(paramInt1, paramArrayOfByte, 0, paramArrayOfByte.Length);
		}
	}

}
