// ProviderBase2.SyncRoot, the placeholder that an INSERT stores for a value given as an explicit NULL (the
// in-memory tables keep it, the batch writers write it back as NULL and the function resolver's log prints it
// as EXPLICIT_NULL): one object, told apart by reference. The rest of ProviderBase2 (the engine a provider
// entity runs, its Connection and RegisterEntries) is not written yet.
namespace ODataProvider {
    internal partial class ProviderBase2 {
        public static readonly object SyncRoot = new object();
    }
}
