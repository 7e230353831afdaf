namespace DataAccess
{
	// The error code under the name DataAccess.PoolAndErrors.cs's response handling reads it by (301 a redirect, the socket codes a lost connection).
	internal partial class ConnectionRefusedException
	{
		public int J() { return GetErrorCode(); }
	}
}
