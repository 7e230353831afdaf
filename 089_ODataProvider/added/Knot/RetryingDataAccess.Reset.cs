// RetryingDataAccess.X: ODataConnection2.CloseSession resets the first retrying layer of the chain (its Reset).
namespace ODataProvider {
    internal sealed partial class RetryingDataAccess {
        public void X() { Reset(); }
    }
}
