namespace DataAccess
{
	internal sealed partial class StreamManager
	{
		// The connection whose streams it keeps (the constructor's): new streams are made on it, IsServer picks whose limits apply.
		private QuicConnection dbm;
	}
}
