// RetryingDataAccess.X: ODataConnection2.CloseSession resets the first retrying layer of the chain (its Reset).
// wZ and P: a concurrency failure (PagedResultSet.cs's retrying invokers) asks the retrying layer for a new token and signs
// in again before the next attempt, as 087's twin does at the same place with RetryingDataAccess2.RequestRefresh and
// Authenticate(ExecuteFlags.Refresh): wZ is OAuthManager.ForceRefresh2 (087's RequestRefresh), P(stage) AuthenticateWith.
namespace ODataProvider {
    internal sealed partial class RetryingDataAccess {
        public void X() { Reset(); }

        public void wZ() { ForceRefresh2(); }

        public void P(ConnectionStage stage) { AuthenticateWith(stage); }
    }
}
