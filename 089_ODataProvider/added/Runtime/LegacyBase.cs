// The S3/GCS storage component that StorageClient.cs derives from, held by no part; its caller
// is CloudStorageStore.cs's CloudStorageStore (readable twins: 087's S3TokenStore and 088's ObjectStoreConnector):
// a component built with the listener of its events, IStorageCallbacks (its log lines and the check of a server
// certificate, which CloudStorageStore answers). The listener's members, the component's keeping of it (Listen),
// its settings and object calls, which only CloudStorageStore.cs calls, are in
// src/ODataProvider/LegacyBase.Storage.cs.
namespace ODataProvider {
    internal partial interface IStorageCallbacks { }

    internal partial class LegacyBase {
        public LegacyBase() {
        }

        public LegacyBase(IStorageCallbacks callbacks) {
            Listen(callbacks);
        }

        partial void Listen(IStorageCallbacks callbacks);
    }
}
