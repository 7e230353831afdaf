namespace DataAccess
{
	internal sealed partial class RetryingDataAccess
	{
		// Reset under the name ProviderConnection.Disconnect2 calls it by (087's RetryingDataAccess2.k, 089's RetryingDataAccess.X)
		public void J() { Reset(); }
	}
}
