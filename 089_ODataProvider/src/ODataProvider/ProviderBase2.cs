// ProviderBase2.SyncRoot, the placeholder that an INSERT stores for a value given as an explicit NULL (the
// in-memory tables keep it, the batch writers write it back as NULL and the function resolver's log prints it
// as EXPLICIT_NULL): one object, told apart by reference. Its Connection is in added/Script/StandardProvider.cs,
// RegisterEntries in RequestOperation.cs.
namespace ODataProvider {
    internal partial class ProviderBase2 {
        public static readonly object SyncRoot = new object();
    }
}
